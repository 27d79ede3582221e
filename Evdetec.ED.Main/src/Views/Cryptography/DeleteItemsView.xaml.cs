using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Cryptography
{
    /// <summary>
    /// Interaction logic for DeleteItemsView.xaml
    /// </summary>
    public partial class DeleteItemsView : UserControl
    {
        public DeleteItemsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.GroupManager
{
    /// <summary>
    /// Interaction logic for GroupDetailView.xaml
    /// </summary>
    public partial class GroupDetailView : UserControl
    {
        public GroupDetailView()
        {
            InitializeComponent();
        }
    }
}

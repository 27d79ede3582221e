using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.GroupManager
{
    /// <summary>
    /// Interaction logic for UserDetailView.xaml
    /// </summary>
    public partial class UserDetailView : UserControl
    {
        public UserDetailView()
        {
            InitializeComponent();
        }
    }
}

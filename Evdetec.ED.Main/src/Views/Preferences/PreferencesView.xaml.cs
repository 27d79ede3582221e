using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Preferences
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : UserControl
    {
        public PreferencesView()
        {
            InitializeComponent();
        }
    }
}

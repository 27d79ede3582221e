/*
 * Wizard panel with no logic of its own beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Cryptography
{
    public partial class DecryptSettingsView : UserControl
    {
        public DecryptSettingsView()
        {
            InitializeComponent();
        }
    }
}

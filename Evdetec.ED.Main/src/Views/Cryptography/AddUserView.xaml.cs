/*
 * Empty wizard panel; its code only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Cryptography
{
    public partial class AddUserView : UserControl
    {
        public AddUserView()
        {
            InitializeComponent();
        }
    }
}

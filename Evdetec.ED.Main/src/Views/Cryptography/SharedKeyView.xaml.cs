/*
 * Empty wizard panel; construction only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Cryptography
{
    public partial class SharedKeyView : UserControl
    {
        public SharedKeyView()
        {
            InitializeComponent();
        }
    }
}

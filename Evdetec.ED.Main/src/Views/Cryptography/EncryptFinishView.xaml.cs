/*
 * Code-behind only initializes the XAML layout of this wizard panel.
 */
using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Cryptography
{
    public partial class EncryptFinishView : UserControl
    {
        public EncryptFinishView()
        {
            InitializeComponent();
        }
    }
}

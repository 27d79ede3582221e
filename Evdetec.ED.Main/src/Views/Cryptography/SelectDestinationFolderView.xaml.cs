/*
 * Wizard panel whose code does nothing beyond building its XAML-defined content.
 */
using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.Cryptography
{
    public partial class SelectDestinationFolderView : UserControl
    {
        public SelectDestinationFolderView()
        {
            InitializeComponent();
        }
    }
}

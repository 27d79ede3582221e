/*
 * Code-behind for a WPF user control that only loads its markup-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.AccountViews
{
    /// <summary>
    /// Interaction logic for RegisterContainerView.xaml
    /// </summary>
    public partial class RegisterContainerView : UserControl
    {
        public RegisterContainerView()
        {
            // Builds the elements declared in the XAML; without this call the control stays empty.
            InitializeComponent();
        }
    }
}

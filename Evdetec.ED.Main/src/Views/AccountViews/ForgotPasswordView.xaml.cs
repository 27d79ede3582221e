using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.AccountViews
{
    /// <summary>
    /// Interaction logic for ForgotPasswordView.xaml
    /// </summary>
    public partial class ForgotPasswordView : UserControl
    {
        public ForgotPasswordView()
        {
            InitializeComponent();
        }
    }
}

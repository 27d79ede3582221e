/*
 * First registration step. A SecureString cannot be bound, so the view copies both passwords into
 * the view model before running its RegisterCommand; the view model checks them.
 */
using System.Windows;
using System.Windows.Controls;
using Evdetec.ED.Main.ViewModels.Account;

namespace Evdetec.ED.Main.Views.AccountViews
{
    /// <summary>
    /// Interaction logic for RegistrationStepView.xaml
    /// </summary>
    public partial class RegistrationStepView : UserControl
    {
        public RegistrationStepView()
        {
            InitializeComponent();
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as RegistrationStepViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.Password = PasswordBox.SecurePassword.Copy();
            viewModel.ConfirmPassword = ConfirmPasswordBox.SecurePassword.Copy();
            viewModel.RegisterCommand.Execute(null);
        }
    }
}

/*
 * Collects the current and the new password (typed twice). A SecureString cannot be bound, so the
 * view checks that each box is filled and that the two new passwords match, copies the passwords
 * into the view model and runs its SubmitCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.ViewModels.Account;

namespace Evdetec.ED.Main.Views.AccountViews
{
    /// <summary>
    /// Interaction logic for ChangePasswordView.xaml
    /// </summary>
    public partial class ChangePasswordView : UserControl
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ValidationHelper.ClearInvalid((PasswordBox)sender, FrameworkElement.TagProperty);
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ChangePasswordViewModel;
            if (viewModel == null || !Validate())
            {
                return;
            }

            viewModel.OldPassword = OldPasswordBox.SecurePassword.Copy();
            viewModel.NewPassword = NewPasswordBox.SecurePassword.Copy();
            viewModel.SubmitCommand.Execute(null);
        }

        /// <summary>
        /// Marks every failing box, so all errors show at once.
        /// </summary>
        private bool Validate()
        {
            bool isValid = true;
            isValid &= ValidateRequired(OldPasswordBox, RegisterStrings.EnterCurrentPassword);
            isValid &= ValidateRequired(NewPasswordBox, RegisterStrings.NewPasswordRequired);
            if (ValidateRequired(ConfirmPasswordBox, RegisterStrings.ConfirmPasswordRequired)
                && NewPasswordBox.SecurePassword.Length != 0
                && !NewPasswordBox.SecurePassword.IsEqual(ConfirmPasswordBox.SecurePassword))
            {
                ValidationHelper.MarkInvalid(ConfirmPasswordBox, FrameworkElement.TagProperty, RegisterStrings.PasswordsNotSame);
                isValid = false;
            }
            return isValid;
        }

        private static bool ValidateRequired(PasswordBox passwordBox, string message)
        {
            if (passwordBox.SecurePassword.Length == 0)
            {
                ValidationHelper.MarkInvalid(passwordBox, FrameworkElement.TagProperty, message);
                return false;
            }
            return true;
        }
    }
}

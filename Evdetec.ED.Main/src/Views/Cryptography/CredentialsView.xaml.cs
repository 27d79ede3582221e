/*
 * Collects an e-mail and password for sign-in, checks them in the view, then passes them to an
 * ICredentialsViewModel and runs its LoginCommand. View and view model are linked both ways:
 * setting the DataContext assigns this view to the view model's View property, and through it the
 * view model can call ClearPassword. ValidationHelper marks or clears each field; errors appear on
 * OK, and the e-mail is also checked when focus moves to the password.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.Utils;

namespace Evdetec.ED.Main.Views.Cryptography
{
    /// <summary>
    /// Interaction logic for CredentialsView.xaml
    /// </summary>
    public partial class CredentialsView : UserControl, ICredentialsView
    {
        public CredentialsView()
        {
            InitializeComponent();
            DataContextChanged += CredentialsView_DataContextChanged;

            LoginTextBox.IsReadOnly = false;
            LoginTextBox.IsReadOnlyCaretVisible = false;
        }

        /// <summary>
        /// Returns null when the DataContext is not an ICredentialsViewModel. Setting it raises
        /// DataContextChanged, which links the view.
        /// </summary>
        public ICredentialsViewModel ViewModel
        {
            get { return DataContext as ICredentialsViewModel; }
            set { DataContext = value; }
        }

        public void ClearPassword()
        {
            PasswordTextBox.Clear();
        }

        /// <summary>
        /// Unlinks the old view model and links the new one, so only the current context refers to
        /// this view.
        /// </summary>
        void CredentialsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ICredentialsViewModel oldViewModel = e.OldValue as ICredentialsViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.View = null;
            }

            ICredentialsViewModel newViewModel = e.NewValue as ICredentialsViewModel;
            if (newViewModel != null)
            {
                newViewModel.View = this;
            }
        }

        private void LoginTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Emptying the login box clears its mark, and other edits leave existing marks in
            // place.
            if(LoginTextBox.Text.Length == 0)
            {
                ValidationHelper.ClearInvalid(LoginTextBox, TextBox.TextProperty);
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Invalid input stops here, before the view model is checked or touched.
            if (!Validate())
            {
                return;
            }

            if (ViewModel == null)
            {
                throw new ArgumentException("DataContext must have CredentialsViewModel type");
            }

            ViewModel.User = LoginTextBox.Text;
            // Copy gives the view model its own SecureString instance, separate from the one read
            // from the box.
            ViewModel.Password = PasswordTextBox.SecurePassword.Copy();
            ViewModel.LoginCommand.Execute(null);
        }

        private void PasswordTextBox_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving from the login to the password checks a non-empty address at once, while an
            // empty one is reported only on OK.
            if (LoginTextBox.Text.Length != 0)
            {
                ValidateUserName();
            }
        }

        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ValidationHelper.ClearInvalid(PasswordTextBox, PasswordBox.TagProperty);
        }

        private bool Validate()
        {
            bool isValid = true;
            // &= runs both checks even after a failure. With an empty login and an empty password,
            // both fields are marked and false is returned.
            isValid &= ValidateUserName();
            isValid &= ValidatePassword();
            return isValid;
        }

        private bool ValidatePassword()
        {
            if (PasswordTextBox.SecurePassword.Length == 0)
            {
                ValidationHelper.MarkInvalid(PasswordTextBox,
                    PasswordBox.TagProperty, LoginStrings.PasswordRequired);
                return false;
            }

            ValidationHelper.ClearInvalid(PasswordTextBox, PasswordBox.TagProperty);

            return true;
        }

        private bool ValidateUserName()
        {
            if (string.IsNullOrEmpty(LoginTextBox.Text))
            {
                ValidationHelper.MarkInvalid(LoginTextBox,
                    TextBox.TextProperty, LoginStrings.UserNameRequired);
                return false;
            }

            // The pattern is tried only after the empty case is handled, so each failure gets its
            // own message.
            if (!RegexRegistry.Instance.Email.IsMatch(LoginTextBox.Text))
            {
                ValidationHelper.MarkInvalid(LoginTextBox,
                    TextBox.TextProperty, LoginStrings.WrongEmail);
                return false;
            }

            ValidationHelper.ClearInvalid(LoginTextBox, TextBox.TextProperty);

            return true;
        }
    }
}

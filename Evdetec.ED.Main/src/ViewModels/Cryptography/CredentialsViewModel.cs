/*
 * Runs the credentials prompt for a hardware-key operation. The user name starts as the logged-in
 * user, and the view supplies the password as a SecureString. ExecuteLoginCommand checks the pair
 * with the account service when a ping succeeds, then passes a SHA-256 hash of them to the
 * supplied HardwareSignatureHandler. Either failure shows an error, clears the password box
 * through View and keeps the dialog open; success sets DialogResult to true.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views.Cryptography;
using Evdetec.UIShared;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Asks for the account's credentials to sign or verify a hardware key. With a server
    /// connection the account is checked first; the signature handler then works on a hash of
    /// the credentials.
    /// </summary>
    public class CredentialsViewModel : ViewModelBase, IDialogViewModel, ICredentialsViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly HardwareSignatureHandler _signatureHandler;
        private RelayCommand _cancelCommand;
        private RelayCommand _loginCommand;
        private string _user;

        public CredentialsViewModel([NotNull] DialogSetting setting, [NotNull] HardwareSignatureHandler signatureHandler)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }
            if (signatureHandler == null)
            {
                throw new ArgumentNullException(nameof(signatureHandler));
            }

            DialogSetting = setting;
            _signatureHandler = signatureHandler;
            _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            // Only a prefill: an edited name is what gets verified and hashed.
            _user = ED.Main.User.Instance.LoginUser;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        public DialogSetting DialogSetting { get; private set; }

        public bool IsNeedCancelAction { get; set; }

        public RelayCommand LoginCommand => _loginCommand ?? (_loginCommand = new RelayCommand(ExecuteLoginCommand));

        public SecureString Password { get; set; }

        public string User
        {
            get { return _user; }
            set
            {
                if (_user == value)
                {
                    return;
                }
                _user = value;
                RaisePropertyChanged(nameof(User));
            }
        }

        /// <summary>
        /// Set from outside and may stay null, in which case ClearPassword does nothing.
        /// </summary>
        public ICredentialsView View { get; set; }

        /// <summary>
        /// The hash is SHA-256 of the lower-cased e-mail and the password, so the same account
        /// always gives the same signature input.
        /// </summary>
        private static byte[] GetCredentialsHash(string user, string password)
        {
            using (var sha = SHA256.Create())
            {
                // The newline between the parts keeps, for example, user "ab" with password "c"
                // from hashing like user "a" with password "bc". A null user hashes as an empty
                // name, and the digest is 32 bytes.
                return sha.ComputeHash(Encoding.UTF8.GetBytes((user ?? string.Empty).ToLowerInvariant() + "\n" + password));
            }
        }

        private void ExecuteLoginCommand()
        {
            // A missing password is treated as an empty one rather than failing.
            string password = Password == null ? string.Empty : Password.ConvertToString();

            // When Ping returns false the server check is skipped, and the signature handler alone
            // decides.
            if (_accountService.Ping() && !_accountService.VerifyCredentials(User, password))
            {
                _messageBoxService.ShowError(LoginStrings.InvalidEmailOrPasswordError);
                ClearPassword();
                return;
            }

            // Reached only after the account check passed or was skipped, so a password the
            // reachable server rejects never gets hashed for the handler.
            if (!_signatureHandler.Execute(GetCredentialsHash(User, password)))
            {
                _messageBoxService.ShowError(CryptographyStrings.HardwareKeyInvalid);
                ClearPassword();
                return;
            }

            DialogSetting.DialogResult = true;
        }

        private void ClearPassword()
        {
            if (View != null)
            {
                View.ClearPassword();
            }
        }
    }
}

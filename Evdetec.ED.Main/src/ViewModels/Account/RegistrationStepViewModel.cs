/*
 * Collects the e-mail, the password twice and a region, checks them locally, then asks the account
 * service to register the account. On success it sends itself as the RegisterStepCompleted
 * message, and the container builds the validation step from its User and Password. A WorkWatcher
 * work item covers the request: it is ended on success and cancelled when the service returns
 * false or throws. Request errors are split by error id: a duplicate e-mail gets its own message,
 * and any other error goes to the application's exception handler.
 */
using System.Collections.Generic;
using System.Security;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.UIShared;
using Evdetec.Utils;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Evdetec.ED.Main.ViewModels.Account {
   /// <summary>
   /// First registration step: e-mail, password twice and region. The server mails a code that
   /// the validation step asks for.
   /// </summary>
   public class RegistrationStepViewModel : ViewModelBase {
      private readonly IAccountService _accountService;
      private readonly IMessageBoxService _messageBoxService;
      private RelayCommand _registerCommand;
      private string _selectedRegion;
      private string _user;

      public RegistrationStepViewModel() {
         _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
         _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
         // The server numbers the regions from 1 in this order.
         Regions = new[] {
            new KeyValuePair<string, string>("1", LoginStrings.RegionAfrica),
            new KeyValuePair<string, string>("2", LoginStrings.RegionAsia),
            new KeyValuePair<string, string>("3", LoginStrings.RegionAustralia),
            new KeyValuePair<string, string>("4", LoginStrings.RegionEurope),
            new KeyValuePair<string, string>("5", LoginStrings.RegionMiddleEast),
            new KeyValuePair<string, string>("6", LoginStrings.RegionNorthAmerica),
            new KeyValuePair<string, string>("7", LoginStrings.RegionSouthAmerica)
         };
      }

      public SecureString ConfirmPassword { get; set; }

      public SecureString Password { get; set; }

      /// <summary>
      /// Region id and its localized name.
      /// </summary>
      public IEnumerable<KeyValuePair<string, string>> Regions { get; private set; }

      public RelayCommand RegisterCommand => _registerCommand ?? (_registerCommand = new RelayCommand(ExecuteRegisterCommand));

      /// <summary>
      /// Region id; none chosen sends no region.
      /// </summary>
      public string SelectedRegion {
         get { return _selectedRegion; }
         set {
            // Setting the same value again raises no change notification.
            if (_selectedRegion == value) {
               return;
            }
            _selectedRegion = value;
            RaisePropertyChanged(nameof(SelectedRegion));
         }
      }

      public string User {
         get { return _user; }
         set {
            if (_user == value) {
               return;
            }
            _user = value;
            RaisePropertyChanged(nameof(User));
         }
      }

      private void ExecuteRegisterCommand() {
         // The checks run in this order: empty e-mail, e-mail pattern, empty password, then
         // mismatch. The first one that fails shows its message and returns before any request is
         // made.
         if (string.IsNullOrEmpty(User)) {
            _messageBoxService.ShowError(RegisterStrings.EmailRequired);
            return;
         }
         if (!RegexRegistry.Instance.Email.IsMatch(User)) {
            _messageBoxService.ShowError(LoginStrings.EmailNotValid);
            return;
         }
         if (Password == null || Password.Length == 0) {
            _messageBoxService.ShowError(RegisterStrings.PasswordRequired);
            return;
         }
         // A null confirmation counts as a mismatch. IsEqual is reached only with a non-empty
         // Password, because the check above has already returned otherwise.
         if (ConfirmPassword == null || !Password.IsEqual(ConfirmPassword)) {
            _messageBoxService.ShowError(RegisterStrings.PasswordsNotSame);
            return;
         }

         var work = WorkWatcher.Default.StartWork(WorkAction.Register);
         try {
            if (_accountService.Register(User, Password.ConvertToString(), SelectedRegion)) {
               work.End();
               // The step sends itself, so the receiver can read User and Password straight from
               // this instance.
               Messenger.Default.Send(this, Constant.RegisterStepCompleted);
            }
            else {
               // A false result only cancels the work item; no message is shown here and the step
               // stays open.
               work.Cancel();
            }
         }
         catch (ErrorRequestException ex) {
            work.Cancel();
            // Error id 13: an account with this e-mail exists already.
            if (ex.ErrorMessageId == 13) {
               _messageBoxService.ShowError(LoginStrings.EmailAlreadyRegistered);
            }
            else {
               // Every other error id goes to the application's exception handler; the exception
               // is logged after either branch.
               MainRegistry.Instance.ExceptionHandler.Handle(ex);
            }
            _logger.LogException(ex);
         }
      }

      private static readonly ILogger _logger = new Logger(typeof(RegistrationStepViewModel));
   }
}

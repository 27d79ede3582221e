/*
 * Confirms the new account by sending the e-mail and the plain-text form of the SecureString from
 * the registration step, with the trimmed code, to RegisterConfirm. On success it sends itself as
 * ValidationStepCompleted, and the container then shows the finish step. A request error other
 * than a wrong code sends ValidationStepFailed, and the container replaces this step with a new
 * registration step.
 */
using System.Security;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.UIShared;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Evdetec.ED.Main.ViewModels.Account {
   /// <summary>
   /// Second registration step: confirms the new account with the code the server e-mailed
   /// (the "customer id").
   /// </summary>
   public class ValidationStepViewModel : ViewModelBase {
      private readonly IAccountService _accountService;
      private readonly IMessageBoxService _messageBoxService;
      private readonly SecureString _password;
      private readonly string _user;
      private string _code;
      private RelayCommand _confirmCommand;

      public ValidationStepViewModel(string user, SecureString password) {
         _user = user;
         // The password stays a SecureString until the confirm request, where it is converted to
         // plain text.
         _password = password;
         _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
         _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
      }

      public string Code {
         get { return _code; }
         set {
            if (_code == value) {
               return;
            }
            _code = value;
            RaisePropertyChanged(nameof(Code));
         }
      }

      public RelayCommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new RelayCommand(ExecuteConfirmCommand));

      public string User => _user;

      /// <summary>
      /// A wrong code keeps this step; any other refusal sends the user back to the
      /// registration.
      /// </summary>
      private void ExecuteConfirmCommand() {
         // A code of only whitespace counts as missing. The code is sent trimmed, so " 1234 " goes
         // out as "1234".
         if (string.IsNullOrWhiteSpace(Code)) {
            _messageBoxService.ShowError(RegisterStrings.CustomerIdRequired);
            return;
         }

         var work = WorkWatcher.Default.StartWork(WorkAction.RegisterConfirm);
         try {
            if (_accountService.RegisterConfirm(_user, _password.ConvertToString(), Code.Trim())) {
               work.End();
               Messenger.Default.Send(this, Constant.ValidationStepCompleted);
               return;
            }
            // A false answer is handled like a wrong code: the step stays open and the user can
            // enter the code again.
            work.Cancel();
            _messageBoxService.ShowError(LoginStrings.InvalidCustomerID);
         }
         catch (ErrorRequestException ex) {
            work.Cancel();
            // The error is logged before the id is checked, so wrong-code errors are logged too.
            _logger.LogException(ex);
            // Error id 14: the code does not match the one mailed.
            if (ex.ErrorMessageId == 14) {
               _messageBoxService.ShowError(LoginStrings.InvalidCustomerID);
               return;
            }
            MainRegistry.Instance.ExceptionHandler.Handle(ex);
            // This is sent after the exception handler has run, and the container then replaces
            // this step with an empty registration step.
            Messenger.Default.Send(this, Constant.ValidationStepFailed);
         }
      }

      private static readonly ILogger _logger = new Logger(typeof(ValidationStepViewModel));
   }
}

/*
 * Backs a forgot-password child window. It holds the entered user name and an error text, both
 * with change notification, and a submit command that asks the account service to restore the
 * password. Each submission is tracked as a RestorePassword work item in WorkWatcher, which is
 * ended on success and cancelled on every other path. A request error decides which localized
 * error is shown; any other exception is logged and rethrown.
 */
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.DAL.Exceptions;
using Evdetec.UIShared;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;

namespace Evdetec.ED.Main.ViewModels.Account {
   public class ForgotPasswordViewModel : ViewModelBase, IChildViewModel {
      private readonly IAccountService _accountService;
      private readonly ChildWindowSetting _childWindowSetting;
      private readonly IMessageBoxService _messageBoxService;
      private string _error;
      private RelayCommand _submitCommand;
      private string _user;

      public ForgotPasswordViewModel(ChildWindowSetting setting) {
         if (setting == null) {
            throw new ArgumentNullException(nameof(setting));
         }
         _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
         _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
         _childWindowSetting = setting;
      }

      public ChildWindowSetting ChildWindowSetting => _childWindowSetting;

      public string Error {
         get { return _error; }
         set {
            if (_error == value) {
               return;
            }
            _error = value;
            RaisePropertyChanged(nameof(Error));
         }
      }

      public RelayCommand SubmitCommand => _submitCommand ?? (_submitCommand = new RelayCommand(ExecuteSubmitCommand));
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

      public void Close() {
         ChildWindowSetting.Close(this);
      }

      private void ExecuteSubmitCommand() {
         // Started before the try so that every branch below can end or cancel the same work item.
         var work = WorkWatcher.Default.StartWork(WorkAction.RestorePassword);
         try {
            var result = _accountService.RestorePassword(User);
            // Success closes the window and then ends the work. A false result cancels it and
            // leaves the window open without a message.
            if (result) {
               Close();
               work.End();
            }
            else {
               work.Cancel();
            }
         }
         catch (ErrorRequestException ex) {
            work.Cancel();
            // Error id 11 with exactly this detail text is treated as an unvalidated e-mail and
            // returns without logging. Every other request error shows the account-not-found
            // message and is logged.
            if (ex.ErrorMessageId == 11 && ex.DetailErrMsg == "Invalid given user state.") {
               _messageBoxService.ShowError(LoginStrings.EmailNotValidated);
               return;
            }
            else {
               _messageBoxService.ShowError(LoginStrings.AccountNotFoundError);
            }
            _logger.LogException(ex);
         }
         catch (Exception ex) {
            work.Cancel();
            _logger.LogException(ex);
            throw;
         }
      }

      private readonly ILogger _logger = new Logger(typeof (ForgotPasswordViewModel));
   }
}

/*
 * Exposes two SecureString password properties and a submit command for a change-password child
 * window. Submitting converts both passwords to plain strings and asks the account service to
 * change the password. On success it shows an info window and closes itself through the
 * ChildWindowSetting it was given. A request error goes to the application exception handler and
 * is logged, leaving the window open; other exceptions are not caught here.
 */
using System;
using System.Security;
using System.Windows.Input;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;
using JetBrains.Annotations;
using Evdetec.ED.Main;
using Evdetec.DAL.Exceptions;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.Account {
   public class ChangePasswordViewModel : ViewModelBase, IChildViewModel {
      private readonly IAccountService _accountService;
      private readonly ChildWindowSetting _childWindowSetting;
      private IMessageBoxService _messageBoxService;
      private ICommand _submitCommand;

      

      /// <summary>
      /// A null setting is rejected up front because Close depends on it. Services are fetched from
      /// the application provider once, at construction.
      /// </summary>
      public ChangePasswordViewModel([NotNull]ChildWindowSetting setting){
         if (setting == null) {
            throw new ArgumentNullException(nameof(setting));
         }
         _childWindowSetting = setting;
         _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
         _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
      }
      public ChildWindowSetting ChildWindowSetting => _childWindowSetting;

      public SecureString NewPassword { get; set; }

      public SecureString OldPassword { get; set; }

      /// <summary>
      /// Created on first access and then reused, so every binding sees the same command.
      /// </summary>
      public ICommand SubmitCommand => _submitCommand ?? (_submitCommand = new RelayCommand(ExecuteSubmitCommand));

      public void Close() {
         ChildWindowSetting.Close(this);
      }

      private void ExecuteSubmitCommand() {
         try {
            var result = _accountService.ChangePassword(SecureStringHelper.ConvertToString(OldPassword), SecureStringHelper.ConvertToString(NewPassword));
            // A false result shows nothing and leaves the window open.
            if (result) {
               _messageBoxService.ShowInfoWindow(RegisterStrings.PasswordSuccessfullyChanged);
               Close();
            }
         }
         catch (ErrorRequestException ex) {
            MainRegistry.Instance.ExceptionHandler.Handle(ex);
            _logger.LogException(ex);
         }
      }

      private static readonly ILogger _logger = new Logger(typeof (ChangePasswordViewModel));
   }
}

using System;
using System.Security;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views.Cryptography;
using Evdetec.UIShared;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.Account {
   /// <summary>
   /// Logs the user in through the account service. Everything that follows a login (user data,
   /// permissions, settings, session timer) is done by the main window on LoginStatusChanged.
   /// </summary>
   public class LoginViewModel : ViewModelBase, IChildViewModel, ICredentialsViewModel {
      private readonly IAccountService _accountService;
      private readonly IMessageBoxService _messageBoxService;
      private readonly IViewModelService _viewModelService;
      private RelayCommand _cancelCommand;
      private RelayCommand _forgotPasswordCommand;
      private RelayCommand _loginCommand;
      private RelayCommand _registerCommand;
      private string _user;

      public LoginViewModel(ChildWindowSetting setting) {
         if (setting == null) {
            throw new ArgumentNullException(nameof(setting));
         }

         ChildWindowSetting = setting;
         _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
         _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
         _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
      }

      public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Close));

      public ChildWindowSetting ChildWindowSetting { get; private set; }

      public RelayCommand ForgotPasswordCommand =>
         _forgotPasswordCommand ?? (_forgotPasswordCommand = new RelayCommand(() => _viewModelService.ShowForgotPassword()));

      public RelayCommand LoginCommand => _loginCommand ?? (_loginCommand = new RelayCommand(ExecuteLoginCommand));

      public SecureString Password { get; set; }

      /// <summary>
      /// Login and registration share one window slot, so this window closes before the
      /// registration opens.
      /// </summary>
      public RelayCommand RegisterCommand => _registerCommand ?? (_registerCommand = new RelayCommand(() => {
         Close();
         _viewModelService.ShowRegister();
      }));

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

      public ICredentialsView View { get; set; }

      public void Close() {
         ChildWindowSetting.Close(this);
      }

      /// <summary>
      /// The work item ends on success and is cancelled on every failure; a failure clears the
      /// password box.
      /// </summary>
      private void ExecuteLoginCommand() {
         if (!_accountService.Ping()) {
            _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
            _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);
            return;
         }

         var work = WorkWatcher.Default.StartWork(WorkAction.Login);
         try {
            string password = Password == null ? string.Empty : Password.ConvertToString();
            if (_accountService.Login(User, password)) {
               work.End();
               Close();
               return;
            }

            work.Cancel();
            _messageBoxService.ShowError(LoginStrings.InvalidEmailOrPasswordError);
         }
         catch (ErrorRequestException ex) {
            work.Cancel();
            // Error id 11 with this detail text: the account exists but its e-mail is not
            // validated yet.
            if (ex.ErrorMessageId == 11 && ex.DetailErrMsg == "Invalid given user state.") {
               _messageBoxService.ShowError(LoginStrings.CantLoginEmailNotValidated);
            }
            else {
               _messageBoxService.ShowError(LoginStrings.InvalidEmailOrPasswordError);
            }
            _logger.LogException(ex);
         }

         if (View != null) {
            View.ClearPassword();
         }
      }

      private static readonly ILogger _logger = new Logger(typeof(LoginViewModel));
   }
}

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Evdetec.ED.Main.ViewModels.Account {
   /// <summary>
   /// Last registration step: the account is created; the user closes the window or goes on to
   /// the login.
   /// </summary>
   public class FinishStepViewModel : ViewModelBase {
      private RelayCommand _closeCommand;
      private RelayCommand _loginCommand;

      public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(() => Complete(false)));

      /// <summary>
      /// True when the user chose to log in with the new account.
      /// </summary>
      public bool IsLoginRequested { get; private set; }

      public RelayCommand LoginCommand => _loginCommand ?? (_loginCommand = new RelayCommand(() => Complete(true)));

      private void Complete(bool login) {
         IsLoginRequested = login;
         Messenger.Default.Send(this, Constant.FinishStepCompleted);
      }
   }
}

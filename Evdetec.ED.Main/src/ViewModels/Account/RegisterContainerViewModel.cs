using System;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace Evdetec.ED.Main.ViewModels.Account {
   /// <summary>
   /// Hosts the registration steps and moves between them on the step messages of Constant:
   /// Registration, then Validation with the e-mailed code, then Finish.
   /// </summary>
   public class RegisterContainerViewModel : ViewModelBase, IChildViewModel {
      private readonly IViewModelService _viewModelService;
      private ViewModelBase _currentViewModel;

      public RegisterContainerViewModel(ChildWindowSetting setting) {
         if (setting == null) {
            throw new ArgumentNullException(nameof(setting));
         }

         ChildWindowSetting = setting;
         _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;

         Messenger.Default.Register<RegistrationStepViewModel>(this, Constant.RegisterStepCompleted, OnRegisterStepCompleted);
         Messenger.Default.Register<ValidationStepViewModel>(this, Constant.ValidationStepCompleted, step => CurrentViewModel = new FinishStepViewModel());
         Messenger.Default.Register<ValidationStepViewModel>(this, Constant.ValidationStepFailed, step => CurrentViewModel = new RegistrationStepViewModel());
         Messenger.Default.Register<FinishStepViewModel>(this, Constant.FinishStepCompleted, OnFinishStepCompleted);

         CurrentViewModel = new RegistrationStepViewModel();
      }

      public ChildWindowSetting ChildWindowSetting { get; private set; }

      /// <summary>
      /// The view model of the current step; the view shows it through its data template.
      /// </summary>
      public ViewModelBase CurrentViewModel {
         get { return _currentViewModel; }
         private set {
            _currentViewModel = value;
            RaisePropertyChanged(nameof(CurrentViewModel));
         }
      }

      public override void Cleanup() {
         Messenger.Default.Unregister(this);
         base.Cleanup();
      }

      public void Close() {
         Cleanup();
         ChildWindowSetting.Close(this);
      }

      /// <summary>
      /// The login window shares this window's slot, so it opens only after this one is closed.
      /// </summary>
      private void OnFinishStepCompleted(FinishStepViewModel step) {
         Close();
         if (step.IsLoginRequested) {
            _viewModelService.ShowLogin();
         }
      }

      private void OnRegisterStepCompleted(RegistrationStepViewModel step) {
         CurrentViewModel = new ValidationStepViewModel(step.User, step.Password);
      }
   }
}

/*
 * Opens the application's windows and dialogs. Each call builds a view model with a title and a
 * fixed size, then hands it to the visualizer service, which is read again from the application
 * services provider every time. Windows that may exist only once are recorded in _openedWindows by
 * WindowType, and their RequestClose events remove the entry so the window can be opened again.
 * Modal dialogs that may be requested off the UI thread run through the main dispatcher and return
 * their view model, with IsNeedCancelAction set from the dialog result. Advertisements appear in a
 * separate window that is kept and replaced on each request.
 */
namespace Evdetec.ED.Main.Services.Impemantation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using Evdetec.ED.Main.Helpers;
    using Evdetec.ED.Main.Localization.Common;
    using Evdetec.ED.Main.Localization.Cryptography;
    using Evdetec.ED.Main.Localization.Tray;
    using Evdetec.ED.Main.Models;
    using Evdetec.ED.Main.Services.Contracts;
    using Evdetec.ED.Main.ViewModels;
    using Evdetec.ED.Main.ViewModels.Account;
    using Evdetec.ED.Main.ViewModels.Cryptography;
    using Evdetec.ED.Main.ViewModels.Dialog;
    using Evdetec.ED.Main.ViewModels.GroupManagerViewModels;
    using Evdetec.ED.Main.ViewModels.Preferences;
    using Evdetec.ED.Main.Views;
    using Evdetec.UIShared.AsyncHelpers;
    using GalaSoft.MvvmLight;

    internal class ViewModelService : IViewModelService
    {
        /// <summary>
        /// Holds at most one view model per WindowType; AddNewViewModel adds entries after a Can...
        /// check, and ChildWindowSettingOnRequestClose removes them.
        /// </summary>
        private readonly IDictionary<WindowType, ViewModelBase> _openedWindows;
        private readonly IPermission _permission;
        /// <summary>
        /// Kept so the next ShowAdvertisement call can close the previous window before opening a
        /// new one.
        /// </summary>
        private AdvertisementWindow _advertisementWindow;
        /// <summary>
        /// Reassigned from the provider at the start of each Show method, so it only holds the
        /// service used by the latest call.
        /// </summary>
        private IUIVisualizerService _visualizerService;

        public ViewModelService()
        {
            _permission = Permission.Instance;
            _openedWindows = new Dictionary<WindowType, ViewModelBase>();
        }

        public IEnumerable<string> ShowAddGroup(IEnumerable<string> existGroups)
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new DialogSetting(TrayStrings.AddGroupTitle, new Size(450, 300));
            var viewModel = new AddGroupViewModel(setting, existGroups);
            // The selected group names are returned only when the dialog result is true; any other
            // result gives an empty sequence.
            if (_visualizerService.ShowDialog(viewModel, false, ResizeMode.NoResize).Value)
            {
                return viewModel.SelectedItems;
            }

            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> ShowAddUser(IEnumerable<string> existUsers)
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new DialogSetting(TrayStrings.AddUserTitle, new Size(450, 350));
            var viewModel = new AddUserViewModel(setting, existUsers);
            // Unlike ShowAddGroup, the dialog result is ignored: whatever SelectedItems holds
            // after the dialog closes is returned, or an empty sequence when it is null.
            _visualizerService.ShowDialog(viewModel, false, ResizeMode.NoResize);
            return viewModel.SelectedItems ?? Enumerable.Empty<string>();
        }

        public void ShowAdvertisement()
        {
            // The previous window is closed before the login and permission checks, so a
            // logged-out user or one without permission ends up with no advertisement window.
            if (_advertisementWindow != null)
            {
                _advertisementWindow.Close();
            }

            IAccountService accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
            if (!accountService.IsLoggined() || !_permission.ShowAdvertisement)
            {
                return;
            }

            IMiscellaneous miscellaneous = ApplicationServicesProvider.Instance.Provider.Miscellaneous;
            // Asks for two advertisements; when none come back the method returns, and
            // _advertisementWindow still refers to the closed window.
            Advertisement[] advertisements = miscellaneous.GetAdvertisements(2);
            if (advertisements.Length == 0)
            {
                return;
            }

            _advertisementWindow = new AdvertisementWindow(advertisements);
            _advertisementWindow.Show();
        }

        public void ShowChangePassword()
        {
            // A second request while this window is open does nothing, and the view model is
            // registered before Show so the close handler can find its entry.
            if (!CanShowWindow(WindowType.ChangePassword))
            {
                return;
            }

            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var viewModel = new ChangePasswordViewModel(new ChildWindowSetting(CryptographyStrings.ChangePassword, new Size(475, 300)));
            AddNewViewModel(WindowType.ChangePassword, viewModel);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public void ShowDecryptionSettings(string inputFilePath)
        {
            // Decryption settings, encryption finish and share-key windows are not tracked, so
            // several of them can be open at once.
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new ChildWindowSetting(TrayStrings.DecryptionProcessTitle, new Size(500, 305));
            var viewModel = new DecryptSettingsViewModel(inputFilePath, setting);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public IEnumerable<string> ShowDeleteItemDialog(IEnumerable<string> items)
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new DialogSetting(CommonStrings.Delete, new Size(450, 300));
            // Each string is wrapped in a StringSelectableItem so the dialog can mark items, and
            // the selected ones are returned only on a true result.
            var viewModel = new DeleteItemsViewModel(setting, items.Select(value => new StringSelectableItem(value)).ToList());
            if (_visualizerService.ShowDialog(viewModel, false, ResizeMode.NoResize).Value)
            {
                return viewModel.SelectedItems;
            }

            return Enumerable.Empty<string>();
        }

        public void ShowEncryptionFinish(EncryptionSettings settings)
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new ChildWindowSetting(TrayStrings.EncryptionProcessCompletedTitle, new Size(550, 450));
            var viewModel = new EncryptFinishViewModel(settings, setting);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public void ShowForgotPassword()
        {
            if (!CanShowWindow(WindowType.ForgotPassword))
            {
                return;
            }

            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var viewModel = new ForgotPasswordViewModel(new ChildWindowSetting(TrayStrings.ForgotPasswordTitle, new Size(515, 320)));
            AddNewViewModel(WindowType.ForgotPassword, viewModel);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public void ShowGroupManager(string groupName = "")
        {
            if (!CanShowGroupManager())
            {
                return;
            }

            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var viewModel = new GroupManagerViewModel(groupName);
            AddNewViewModel(WindowType.GroupManager, viewModel);
            _visualizerService.ShowGroupManager(viewModel);
        }

        public void ShowLogin()
        {
            // Login and register block each other: while either is open, neither can be opened.
            if (!CanShowAccountWindows())
            {
                return;
            }

            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var viewModel = new LoginViewModel(new ChildWindowSetting(TrayStrings.LoginTitle, new Size(740, 660)));
            AddNewViewModel(WindowType.Login, viewModel);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public void ShowRegister()
        {
            if (!CanShowAccountWindows())
            {
                return;
            }

            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var viewModel = new RegisterContainerViewModel(new ChildWindowSetting(TrayStrings.RegistrationTitle, new Size(740, 660)));
            AddNewViewModel(WindowType.Register, viewModel);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public SelectDestinationFolderViewModel ShowSelectDestinationFolder()
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            SelectDestinationFolderViewModel viewModel = null;
            // The dialog is built and shown through the main dispatcher, and the view model
            // captured inside the delegate is returned after Invoke.
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), () =>
            {
                var setting = new DialogSetting(CommonStrings.FileSharing, new Size(500, 300));
                viewModel = new SelectDestinationFolderViewModel(setting);
                _visualizerService.ShowDialog(viewModel, false, ResizeMode.NoResize);
            });
            return viewModel;
        }

        public void ShowSettings()
        {
            if (!CanShowSettings())
            {
                return;
            }

            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new ChildWindowSetting(TrayStrings.SettingsTitle, new Size(735, 525));
            var viewModel = new PreferencesViewModel(setting);
            AddNewViewModel(WindowType.Settings, viewModel);
            _visualizerService.Show(viewModel, ResizeMode.NoResize);
        }

        public void ShowShareKey(string inputFilePath)
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            var setting = new ChildWindowSetting(TrayStrings.SharingEncryptedFileTitle, new Size(400, 500));
            var viewModel = new SharedEncryptedFileViewModel(inputFilePath, setting);
            // The view model's constructor can already mark its window setting as closed, in which
            // case nothing is shown.
            if (!viewModel.ChildWindowSetting.IsClosed)
            {
                _visualizerService.Show(viewModel, ResizeMode.NoResize);
            }
        }

        public ShareSettingsViewModel ShowShareSettings()
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            ShareSettingsViewModel shareSettingsViewModel = null;
            bool? result = null;
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), () =>
            {
                var setting = new DialogSetting(TrayStrings.SharingEncryptedFileTitle, new Size(400, 500));
                shareSettingsViewModel = new ShareSettingsViewModel(setting);
                result = _visualizerService.ShowDialog(shareSettingsViewModel, false, ResizeMode.NoResize);
            });
            // Any result other than true, including null, marks the action to be cancelled, and
            // the caller reads this from the returned view model.
            shareSettingsViewModel.IsNeedCancelAction = result != true;
            return shareSettingsViewModel;
        }

        public CredentialsViewModel ShowCredentials(HardwareSignatureHandler signatureHandler)
        {
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            CredentialsViewModel credentialsViewModel = null;
            bool? result = null;
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), () =>
            {
                var setting = new DialogSetting(CryptographyStrings.Credentials, new Size(400, 250));
                // The signature handler is passed to the credentials view model, and the dialog
                // result sets IsNeedCancelAction the same way as in ShowShareSettings.
                credentialsViewModel = new CredentialsViewModel(setting, signatureHandler);
                result = _visualizerService.ShowDialog(credentialsViewModel, false, ResizeMode.NoResize);
            });
            credentialsViewModel.IsNeedCancelAction = result != true;
            return credentialsViewModel;
        }

        private void AddNewViewModel(WindowType windowType, ViewModelBase viewModel)
        {
            // Dictionary.Add throws ArgumentException for a type already present, which is why
            // each caller first checks with a Can... method.
            _openedWindows.Add(windowType, viewModel);

            // A child view model raises RequestClose from its ChildWindowSetting, while a
            // WindowViewModel raises it from itself; a view model of neither kind gets no handler.
            var childViewModel = viewModel as IChildViewModel;
            if (childViewModel != null)
            {
                childViewModel.ChildWindowSetting.RequestClose += ChildWindowSettingOnRequestClose;
                return;
            }

            var windowViewModel = viewModel as WindowViewModel;
            if (windowViewModel != null)
            {
                windowViewModel.RequestClose += ChildWindowSettingOnRequestClose;
            }
        }

        private bool CanShowAccountWindows()
        {
            return !_openedWindows.ContainsKey(WindowType.Login) && !_openedWindows.ContainsKey(WindowType.Register);
        }

        private bool CanShowGroupManager()
        {
            return !_openedWindows.ContainsKey(WindowType.GroupManager);
        }

        private bool CanShowSettings()
        {
            return !_openedWindows.ContainsKey(WindowType.Settings);
        }

        private bool CanShowWindow(WindowType windowType)
        {
            return !_openedWindows.ContainsKey(windowType);
        }

        private void ChildWindowSettingOnRequestClose(object sender, EventArgs eventArgs)
        {
            // Finds the entry whose view model is the same reference as sender; when none matches,
            // FirstOrDefault yields a default pair whose key is default(WindowType), and nothing
            // is removed.
            WindowType windowType = _openedWindows.FirstOrDefault(keyPair => keyPair.Value == sender).Key;
            if (windowType != default(WindowType))
            {
                _openedWindows.Remove(windowType);
            }
        }
    }
}

/*
 * Drives the tray application's account and file actions. Lazily created commands open the login,
 * register, group manager and settings windows or log out. ParseArgs maps command-line verbs to
 * encrypt, decrypt and share-key actions, which are gated by login state, permissions and user
 * settings. Login status events fill the User and Permission singletons, load user settings and
 * start or stop a 30-minute session check timer. Both login changes and WorkWatcher status changes
 * end in a WorkWatcherNotificator message.
 */
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Tray;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using GalaSoft.MvvmLight.Command;
using Evdetec.UIShared;
using System;
using System.Collections.Generic;
using System.Timers;


namespace Evdetec.ED.Main.ViewModels
{
    public class MainWindowViewModel : WindowViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IViewModelService _viewModelService;
        private bool _isLogined;
        private RelayCommand _loginCommand;
        private RelayCommand _logoutCommand;
        private IPermission _permission;
        private RelayCommand _registerCommand;
        /// <summary>
        /// Started only on a Logined status and stopped on Timedout or Logouted, so expiry polling
        /// runs only while a user is signed in.
        /// </summary>
        private Timer _sessionCheckTimer;
        private RelayCommand _showGroupManagerCommand;
        private RelayCommand _showSettingsCommand;

        public MainWindowViewModel()
        {
            _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
            _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _permission = Models.Permission.Instance;
            // 1800000 ms is 30 minutes; Timer.AutoReset defaults to true, so Elapsed repeats every
            // 30 minutes until Stop is called.
            _sessionCheckTimer = new Timer { Interval = 1800000 };
            _sessionCheckTimer.Elapsed += sessionCheckTimer_Elapsed;

            var hardwareChecker = new HardwareExistenceChecker();
            hardwareChecker.Start();

            // Runs after every field is assigned, so a login event raised right after subscription
            // finds the services and the timer ready.
            Initialize();
        }

        /// <summary>
        /// The setter raises PropertyChanged only on a real change; MainWindow listens for the
        /// "IsLogined" name to switch the tray menu items.
        /// </summary>
        public bool IsLogined
        {
            get { return _isLogined; }
            set
            {
                if (_isLogined == value) return;
                _isLogined = value;
                RaisePropertyChanged(() => IsLogined);
            }
        }

        /// <summary>
        /// Each command here is built on first access and cached, so every binding and tray click
        /// gets the same RelayCommand instance.
        /// </summary>
        public RelayCommand LoginCommand
        {
            get
            {
                return _loginCommand ??
                       (_loginCommand = new RelayCommand(ExecuteShowLoginCommand));
            }
        }

        public RelayCommand LogoutCommand
        {
            get
            {
                return _logoutCommand ??
                       (_logoutCommand = new RelayCommand(Logout));
            }
        }

        public IPermission Permission
        {
            get { return _permission; }
        }

        public RelayCommand RegisterCommand
        {
            get
            {
                return _registerCommand ??
                       (_registerCommand = new RelayCommand(ExecuteShowRegisterCommand));
            }
        }

        /// <summary>
        ///     Gets the command to show the group manager.
        /// </summary>
        /// <value>
        ///     The command to show the group manager.
        /// </value>
        public RelayCommand ShowGroupManagerCommand
        {
            get
            {
                return _showGroupManagerCommand ??
                       (_showGroupManagerCommand = new RelayCommand(ExecuteShowGroupManagerCommand));
            }
        }

        /// <summary>
        ///     Gets the command to show the settings.
        /// </summary>
        /// <value>
        ///     The command to show the settings.
        /// </value>
        public RelayCommand ShowSettingsCommand
        {
            get { return _showSettingsCommand ?? (_showSettingsCommand = new RelayCommand(ExecuteShowSettingsCommand)); }
        }

        /// <summary>
        /// Returns false only for a null or empty list. Each verb takes the following argument as
        /// its file path; for example, ["encdrop", "C:\a.txt"] calls EncryptFile("C:\a.txt",
        /// EncryptAndMove, Dropbox).
        /// </summary>
        public bool ParseArgs(IList<string> args)
        {
            if (args == null || args.Count == 0) return false;
            for (var i = 0; i < args.Count; i++)
            {
                switch (args[i])
                {
                    case "enc":
                        EncryptFile(args[i + 1], EncryptAdditionalAction.Encrypt, DestinationFolder.Default);
                        break;
                    case "encshare":
                        EncryptFile(args[i + 1], EncryptAdditionalAction.EncryptAndShare, DestinationFolder.Default);
                        break;
                    case "encdrop":
                        EncryptFile(args[i + 1], EncryptAdditionalAction.EncryptAndMove, DestinationFolder.Dropbox);
                        break;
                    case "encgdr":
                        EncryptFile(args[i + 1], EncryptAdditionalAction.EncryptAndMove, DestinationFolder.GDrive);
                        break;
                    case "encsend":
                        EncryptFile(args[i + 1], EncryptAdditionalAction.EncryptAndSend, DestinationFolder.CurrentPlace);
                        break;
                    case "decopn":
                        DecryptAndOpen(args[i + 1]);
                        break;
                    case "decsave":
                        DecryptFile(args[i + 1]);
                        break;
                    case "skey":
                        ShareKey(args[i + 1]);
                        break;
                    // The two window verbs return at once, so any arguments after them are not
                    // processed.
                    case "-registration":
                        _viewModelService.ShowRegister();
                        return true;
                    case "-login":
                        _viewModelService.ShowLogin();
                        return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Closes every window tracked by WindowManager before the base close logic runs.
        /// </summary>
        protected override void OnRequestClose()
        {
            WindowManager.Instance.CloseAllWindow();
            base.OnRequestClose();
        }

        /// <summary>
        /// Returns silently when Validate fails; otherwise starts decryption and returns without
        /// waiting for it to finish.
        /// </summary>
        private void DecryptAndOpen(string inputFilePath)
        {
            var manager = new DecryptionManager(inputFilePath, true, DecryptionState.OnlyDecrypt);
            if (!manager.Validate()) return;
            manager.DecryptAsync("", false);
        }

        /// <summary>
        /// Only validates here; the decryption itself is left to the decryption settings window
        /// opened for the same path.
        /// </summary>
        private void DecryptFile(string inputFilePath)
        {
            var manager = new DecryptionManager(inputFilePath, false, DecryptionState.OnlyDecrypt);
            if (!manager.Validate()) return;
            _viewModelService.ShowDecryptionSettings(inputFilePath);
        }

        /// <summary>
        /// Logged in: checks permissions, resolves the folder and checks the key. Logged out: only
        /// redirects the output to MyDocuments. Example: "encdrop" with KeepOriginalFile false and
        /// Dropbox allowed ends as EncryptAndMove | DeleteOriginalFile to Dropbox.
        /// </summary>
        private void EncryptFile(string inputFilePath, EncryptAdditionalAction action, DestinationFolder folder)
        {
            if (IsLogined)
            {
                // Actions that carry the Send flag never get DeleteOriginalFile added, whatever
                // the KeepOriginalFile setting says.
                if (!action.HasFlag(EncryptAdditionalAction.Send) && !UserSettings.Current.KeepOriginalFile)
                {
                    action |= EncryptAdditionalAction.DeleteOriginalFile;
                }

                if (folder == DestinationFolder.Dropbox && !Permission.EncryptFileStoreDropbox)
                {
                    _messageBoxService.ShowError(CryptographyStrings.EncryptToDropboxPermissionError);
                    return;
                }

                if (folder == DestinationFolder.GDrive && !Permission.EncryptFileStoreGDrive)
                {
                    _messageBoxService.ShowError(CryptographyStrings.EncryptToGDrivePermissionError);
                    return;
                }

                // This runs after the Dropbox and GDrive checks, so those checks see only the
                // folder that the verb asked for.
                if (folder == DestinationFolder.Default)
                {
                    folder = UserSettings.Current.DefaultDestinationFolder;
                }

                if (UserSettings.Current.DefaultEncryptionKey == KeyType.NotAvailable)
                {
                    _messageBoxService.ShowError(CryptographyStrings.EncryptionNotAvailable);
                    return;
                }
            }
            else
            {
                // When logged out, the permission checks, folder resolution and key check are all
                // skipped; the action flags pass through unchanged.
                folder = DestinationFolder.MyDocuments;
            }

            // Encryption is started asynchronously and this method does not wait for the result.
            var manager = EncryptionManager.Create(inputFilePath);
            manager.EncryptAsync(action, folder);
        }

        /// <summary>
        /// Connectivity is checked before login state, so an offline user sees the connection
        /// balloon and error even when not logged in.
        /// </summary>
        private void ExecuteShowGroupManagerCommand()
        {
            if (!_accountService.Ping())
            {
                _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
                _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);

                return;
            }

            if (IsLogined)
            {
                _viewModelService.ShowGroupManager("");
            }
            else
            {
                _messageBoxService.ShowInformation(TrayStrings.GroupManagerNotLogged);
            }
        }

        private void ExecuteShowLoginCommand()
        {
            _viewModelService.ShowLogin();
        }

        private void ExecuteShowRegisterCommand()
        {
            _viewModelService.ShowRegister();
        }

        private void ExecuteShowSettingsCommand()
        {
            _viewModelService.ShowSettings();
        }

        private void Initialize()
        {
            _accountService.LoginStatusChanged += OnLoginStatusChanged;
            WorkWatcher.Default.WorkWatcherStatusChanged += OnWorkWatcherStatusChanged;
        }

        private void Logout()
        {
            // The using scope brackets the logout call as a Logout work item for the WorkWatcher.
            using (WorkWatcher.Default.StartWork(WorkAction.Logout))
            {
                _accountService.Logout(false);
            }
        }

        /// <summary>
        /// Takes status and action from a WorkWatcher work item; the overload below takes them as
        /// explicit values for login status changes.
        /// </summary>
        private void NotifyUser(IWork work)
        {
            IWorkWatcherNotificator notificator = new WorkWatcherNotificator(work.Status);
            notificator.ShowMessage(work.Action);
        }

        private void NotifyUser(WorkStatus workStatus, WorkAction workAction)
        {
            IWorkWatcherNotificator notificator = new WorkWatcherNotificator(workStatus);
            notificator.ShowMessage(workAction);
        }

        /// <summary>
        /// IsLogined is set only after the switch, so the user data, permissions and settings are
        /// already loaded when listeners react to the change.
        /// </summary>
        private void OnLoginStatusChanged(object sender, LoginStatusChangedEventArgs eventArgs)
        {
            switch (eventArgs.Status)
            {
                case LoginStatus.Logined:
                {
                    var userData = _accountService.GetUserData(eventArgs.UserId);
                    User.Instance.LoginUser = userData.UserLogin;
                    // LicenseTypeId must match a UserLicense name or numeric value; otherwise
                    // Enum.Parse throws and the rest of the handler, including the IsLogined
                    // update, does not run.
                    User.Instance.License = (UserLicense) Enum.Parse(typeof (UserLicense), userData.LicenseTypeId);
                    User.Instance.LicensedTo = userData.TtlLicense;
                    User.Instance.GoCryptVersion = AssemblyHelper.GetAssemblyStringVersion();

                    // Features are loaded before IsLogined changes, so MainWindow reads a loaded
                    // TeamEncryptionEnabled when it updates the group manager item.
                    Permission.LoadFeatures();

                    // The settings are loaded per login name and then validated before the encrypt
                    // verbs read DefaultDestinationFolder and DefaultEncryptionKey.
                    UserSettings.Current.Load(User.Instance.LoginUser);
                    UserSettings.Current.Validate();

                    var hardwareManager = new HardwareManager();
                    hardwareManager.UpdateDongleInformation();

                    _sessionCheckTimer.Start();
                    NotifyUser(WorkStatus.CancelWork, WorkAction.Login);
                    break;
                }
                case LoginStatus.Timedout:
                    User.Instance.LoginUser = null;
                    // LoginUser is cleared before Logout(true) runs, and the timer stops so that
                    // no further expiry checks happen. EndWork shows the session-timeout notice.
                    _accountService.Logout(true);
                    _sessionCheckTimer.Stop();
                    NotifyUser(WorkStatus.EndWork, WorkAction.SessionTimedout);
                    break;
                // An explicit logout also closes every open window; a timeout does not.
                case LoginStatus.Logouted:
                    User.Instance.LoginUser = null;
                    _sessionCheckTimer.Stop();
                    WindowManager.Instance.CloseAllWindow();
                    NotifyUser(WorkStatus.CancelWork, WorkAction.Logout);
                    break;
            }

            // The value comes from the event arguments rather than from the status case, so a
            // status outside the three cases still updates IsLogined.
            IsLogined = eventArgs.IsLogined;
        }

        private void OnWorkWatcherStatusChanged(object sender, WatcherEventArgs args)
        {
            NotifyUser(args.Work);
        }

        /// <summary>
        /// Needs a login first and a reachable server second; a logged-out user gets an info window
        /// rather than the connection messages.
        /// </summary>
        private void ShareKey(string inputFilePath)
        {
            if (IsLogined)
            {
                if (_accountService.Ping())
                {
                    _viewModelService.ShowShareKey(inputFilePath);
                }
                else
                {
                    _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
                    _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);
                }
            }
            else
            {
                _messageBoxService.ShowInfoWindow(TrayStrings.ShareKeyNotLogged);
            }
        }

        /// <summary>
        /// Runs on each 30-minute tick; only an Expired state calls SessionExpired with the current
        /// login name, and any other state leaves the session alone.
        /// </summary>
        private void sessionCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var state = _accountService.GetSessionState();

            if (state == SessionState.Expired)
            {
                _accountService.SessionExpired(User.Instance.LoginUser);
            }
        }
    }
}

/*
 * Runs the preferences window. Load copies UserSettings.Current into this model's fields and
 * lists, the bound properties are edited, and ExecuteSaveCommand checks them and writes them back;
 * Cancel closes without writing. Shared users and groups change only through the add and delete
 * dialogs of the view-model service. The read-only account properties come from User.Instance.
 * Permission decides both the offered key types and several save checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evdetec.CustomControls.Converters;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.Preferences
{
    /// <summary>
    /// The settings window: edits a copy of the user settings, which Save checks, writes back and
    /// trims to the licence. It also opens the password change and registers a hardware key.
    /// </summary>
    public class PreferencesViewModel : ViewModelBase, IChildViewModel
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly IViewModelService _viewModelService;
        private readonly IUIVisualizerService _visualizerService;
        private RelayCommand _addGroupCommand;
        private RelayCommand _addUserCommand;
        private RelayCommand<string> _browseCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _changePasswordCommand;
        private KeyType _defaultEncryptionKey;
        private DestinationFolder _defaultDestinationFolder;
        private SharedTarget _defaultSharedTarget;
        private string _dropboxFolder;
        private string _gDriveFolder;
        private bool _isShowFinishEncryption;
        private bool _keepOriginalFile;
        private string _localFolder;
        private RelayCommand _registerHardwareKeyCommand;
        private RelayCommand _removeGroupsCommand;
        private RelayCommand _removeUsersCommand;
        private RelayCommand _saveCommand;
        private DateTime? _timeShareLimit;

        public PreferencesViewModel(ChildWindowSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            ChildWindowSetting = setting;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            Load();
        }

        #region Account

        public string GoCryptVersion => User.Instance.GoCryptVersion;

        public string License => User.Instance.License.ToLocalizedString();

        public string LicensedTo => User.Instance.LicensedTo;

        public string LoginUser => User.Instance.LoginUser;

        /// <summary>
        /// Read from the shared instance on each access, so KeyTypes and the save checks see the
        /// current licence.
        /// </summary>
        public IPermission Permission => Models.Permission.Instance;

        #endregion

        #region Settings

        public DestinationFolder DefaultDestinationFolder
        {
            get { return _defaultDestinationFolder; }
            set
            {
                if (_defaultDestinationFolder == value)
                    return;

                _defaultDestinationFolder = value;
                RaisePropertyChanged("DefaultDestinationFolder");
            }
        }

        public KeyType DefaultEncryptionKey
        {
            get { return _defaultEncryptionKey; }
            set
            {
                if (_defaultEncryptionKey == value)
                    return;

                _defaultEncryptionKey = value;
                RaisePropertyChanged("DefaultEncryptionKey");
            }
        }

        public SharedTarget DefaultSharedTarget
        {
            get { return _defaultSharedTarget; }
            set
            {
                if (_defaultSharedTarget == value)
                    return;

                _defaultSharedTarget = value;
                RaisePropertyChanged("DefaultSharedTarget");
            }
        }

        public string DropboxFolder
        {
            get { return _dropboxFolder; }
            set
            {
                if (_dropboxFolder == value)
                    return;

                _dropboxFolder = value;
                RaisePropertyChanged("DropboxFolder");
            }
        }

        public string GDriveFolder
        {
            get { return _gDriveFolder; }
            set
            {
                if (_gDriveFolder == value)
                    return;

                _gDriveFolder = value;
                RaisePropertyChanged("GDriveFolder");
            }
        }

        public bool IsShowFinishEncryption
        {
            get { return _isShowFinishEncryption; }
            set
            {
                if (_isShowFinishEncryption == value)
                    return;

                _isShowFinishEncryption = value;
                RaisePropertyChanged("IsShowFinishEncryption");
            }
        }

        public bool KeepOriginalFile
        {
            get { return _keepOriginalFile; }
            set
            {
                if (_keepOriginalFile == value)
                    return;

                _keepOriginalFile = value;
                RaisePropertyChanged("KeepOriginalFile");
            }
        }

        /// <summary>
        /// The key types the licence allows.
        /// </summary>
        public IEnumerable<KeyType> KeyTypes
        {
            // Built anew on each read, in the order software, hardware, both. Example: a licence
            // with only the software key enabled gives a one-item list.
            get
            {
                var result = new List<KeyType>();
                if (Permission.IsSoftwareKeyEnabled)
                {
                    result.Add(KeyType.SoftwareKey);
                }
                if (Permission.IsHardwareKeyEnabled)
                {
                    result.Add(KeyType.HardwareKey);
                }
                if (Permission.IsSWPlusHWEnabled)
                {
                    result.Add(KeyType.Both);
                }
                return result;
            }
        }

        public string LocalFolder
        {
            get { return _localFolder; }
            set
            {
                if (_localFolder == value)
                    return;

                _localFolder = value;
                RaisePropertyChanged("LocalFolder");
            }
        }

        /// <summary>
        /// Assigned only in Load, so the setter is private and raises no notification; the add and
        /// remove commands edit the collection in place.
        /// </summary>
        public ObservableCollection<string> SharedGroups { get; private set; }

        public ObservableCollection<string> SharedUsers { get; private set; }

        /// <summary>
        /// Date after which shared files can no longer be decrypted; null for no limit.
        /// </summary>
        public DateTime? TimeShareLimit
        {
            get { return _timeShareLimit; }
            set
            {
                if (_timeShareLimit == value)
                    return;

                _timeShareLimit = value;
                RaisePropertyChanged("TimeShareLimit");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// The current list is passed to the add dialog, and whatever comes back goes through
        /// AddItems, so names already present are not added twice.
        /// </summary>
        public RelayCommand AddGroupCommand => _addGroupCommand ?? (_addGroupCommand = new RelayCommand(() => AddItems(SharedGroups, _viewModelService.ShowAddGroup(SharedGroups))));

        public RelayCommand AddUserCommand => _addUserCommand ?? (_addUserCommand = new RelayCommand(() => AddItems(SharedUsers, _viewModelService.ShowAddUser(SharedUsers))));

        /// <summary>
        /// The parameter names the destination whose folder is browsed: LocalDrive, Dropbox or
        /// GDrive.
        /// </summary>
        public RelayCommand<string> BrowseCommand => _browseCommand ?? (_browseCommand = new RelayCommand<string>(ExecuteBrowseCommand));

        /// <summary>
        /// Closing without saving drops every edit, since nothing reaches UserSettings.Current
        /// until ExecuteSaveCommand.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Close));

        public RelayCommand ChangePasswordCommand => _changePasswordCommand ?? (_changePasswordCommand = new RelayCommand(() => _viewModelService.ShowChangePassword()));

        /// <summary>
        /// A new HardwareManager is made for each run, and none of this window's edited values are
        /// passed to it.
        /// </summary>
        public RelayCommand RegisterHardwareKeyCommand => _registerHardwareKeyCommand ?? (_registerHardwareKeyCommand = new RelayCommand(() => new HardwareManager().RegisterHardwareKey()));

        public RelayCommand RemoveGroupsCommand => _removeGroupsCommand ?? (_removeGroupsCommand = new RelayCommand(() => RemoveItems(SharedGroups)));

        public RelayCommand RemoveUsersCommand => _removeUsersCommand ?? (_removeUsersCommand = new RelayCommand(() => RemoveItems(SharedUsers)));

        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(ExecuteSaveCommand));

        #endregion

        public ChildWindowSetting ChildWindowSetting { get; private set; }

        public void Close()
        {
            ChildWindowSetting.Close(this);
        }

        private static void AddItems(ObservableCollection<string> list, IEnumerable<string> items)
        {
            // Except drops items already in list and repeats within items, and ToList finishes the
            // query before list changes. Example: list {a} and items {a, b, b} add only b.
            foreach (string item in items.Except(list).ToList())
            {
                list.Add(item);
            }
        }

        private void ExecuteBrowseCommand(string destination)
        {
            DestinationFolder folder;
            // An unknown or null parameter falls back to the local drive.
            if (!Enum.TryParse(destination, out folder))
            {
                folder = DestinationFolder.LocalDrive;
            }

            // The destination's current folder is the dialog's starting point.
            string root = folder.IsDropbox() ? DropboxFolder : folder.IsGDrive() ? GDriveFolder : LocalFolder;
            string path;
            // A cancelled dialog leaves every folder unchanged.
            if (!_visualizerService.ShowSelectFolderDialog(root, out path))
            {
                return;
            }

            if (folder.IsDropbox())
            {
                DropboxFolder = path;
            }
            else if (folder.IsGDrive())
            {
                GDriveFolder = path;
            }
            else
            {
                LocalFolder = path;
            }
        }

        /// <summary>
        /// Checks the choices, writes them to the user settings, lets the settings trim them to the
        /// licence and saves them for the logged-in user.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            // Checked only when the licence allows file encryption. Example: a stored default of
            // HardwareKey under a software-only licence is refused until another key is picked.
            if (Permission.EncryptFile && !KeyTypes.Contains(DefaultEncryptionKey))
            {
                _messageBoxService.ShowError(CryptographyStrings.KeyTypeMustBeSelectedError);
                return;
            }
            // Empty folders pass; any other folder must be a valid absolute path.
            if (new[] { LocalFolder, DropboxFolder, GDriveFolder }.Any(f => !string.IsNullOrEmpty(f) && !FolderHelper.IsAbsolutePathValid(f)))
            {
                _messageBoxService.ShowError(CryptographyStrings.FolderPathNotValid);
                return;
            }
            // A single shared user always passes; more need CanShareWithManyUsers.
            if (SharedUsers.Count > 1 && !Permission.CanShareWithManyUsers)
            {
                _messageBoxService.ShowError(CryptographyStrings.YouCanShareOnlyWithOneUserError);
                return;
            }

            // All checks pass before anything is written, so a refused save leaves the stored
            // settings untouched. From here the values go into the shared UserSettings.Current
            // instance.
            UserSettings settings = UserSettings.Current;
            settings.DefaultEncryptionKey = DefaultEncryptionKey;
            settings.DefaultDestinationFolder = DefaultDestinationFolder;
            settings.LocalFolder = LocalFolder;
            settings.DropboxFolder = DropboxFolder;
            settings.GDriveFolder = GDriveFolder;
            settings.KeepOriginalFile = KeepOriginalFile;
            settings.IsShowFinishEncryption = IsShowFinishEncryption;
            settings.DefaultSharedTarget = DefaultSharedTarget;
            settings.SharedUsers = EnumerableToStringConverter.Instance.Convert(SharedUsers);
            settings.SharedGroups = EnumerableToStringConverter.Instance.Convert(SharedGroups);
            // No limit is stored as the default DateTime, which ReadTimeShareLimit reads back as
            // null.
            settings.TimeShareLimit = TimeShareLimit ?? default(DateTime);
            // Validate runs before Save, so any value it changes is the one written.
            settings.Validate();
            settings.Save();
            // The window closes only after a successful save; a refused save keeps it open with
            // the edits.
            Close();
        }

        private void Load()
        {
            UserSettings settings = UserSettings.Current;
            // Backing fields are set directly, so loading raises no PropertyChanged.
            _defaultEncryptionKey = settings.DefaultEncryptionKey;
            _defaultDestinationFolder = settings.DefaultDestinationFolder;
            _localFolder = settings.LocalFolder;
            _dropboxFolder = settings.DropboxFolder;
            _gDriveFolder = settings.GDriveFolder;
            _keepOriginalFile = settings.KeepOriginalFile;
            _isShowFinishEncryption = settings.IsShowFinishEncryption;
            _defaultSharedTarget = settings.DefaultSharedTarget;
            // The stored user and group texts are converted into ObservableCollections, which the
            // add and remove commands then edit.
            SharedUsers = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(settings.SharedUsers);
            SharedGroups = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(settings.SharedGroups);
            _timeShareLimit = ReadTimeShareLimit(settings);
        }

        /// <summary>
        /// No limit is stored as an empty value or as the default date.
        /// </summary>
        private static DateTime? ReadTimeShareLimit(UserSettings settings)
        {
            // A FormatException or ArgumentNullException while reading the setting also counts as
            // no limit, so a bad stored value does not stop the window from loading.
            try
            {
                DateTime limit = settings.TimeShareLimit;
                return limit == default(DateTime) ? (DateTime?)null : limit;
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }

        private void RemoveItems(ObservableCollection<string> list)
        {
            // ToList takes the dialog's whole answer before list changes, and Remove drops the
            // first occurrence of each returned name.
            foreach (string item in _viewModelService.ShowDeleteItemDialog(list).ToList())
            {
                list.Remove(item);
            }
        }
    }
}

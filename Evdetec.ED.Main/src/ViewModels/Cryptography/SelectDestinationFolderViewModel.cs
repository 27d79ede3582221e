/*
 * Backs the destination-folder dialog. Picking a destination fills FolderPath from UserSettings,
 * and Browse can replace it. OK checks storage permissions and the folder before setting the
 * dialog result to true, while Cancel sets it to false. The caller can then read GetSelectedFolder
 * and IsNeedCancelAction from the returned instance.
 */
using GalaSoft.MvvmLight.Command;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using System;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Services;
using Evdetec.UIShared;
using GalaSoft.MvvmLight;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Chooses where a shared copy of a file goes: the local folder, Dropbox or Google Drive.
    /// The caller does not read the dialog result, so this view model keeps IsNeedCancelAction
    /// itself: it stays true unless OK accepted a folder.
    /// </summary>
    public class SelectDestinationFolderViewModel : ViewModelBase, IDialogViewModel
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly IUIVisualizerService _visualizerService;
        private RelayCommand _browseCommand;
        private RelayCommand _cancelCommand;
        private DestinationFolder _destinationFolder;
        private string _folderPath;
        private RelayCommand _okCommand;

        public SelectDestinationFolderViewModel(DialogSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            DialogSetting = setting;
            // Starts true, so closing the dialog by any path other than a successful OK counts as
            // cancelled.
            IsNeedCancelAction = true;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            // Assigned through the setter, so FolderPath starts as the local folder from the user
            // settings.
            DestinationFolder = DestinationFolder.LocalDrive;
        }

        public RelayCommand BrowseCommand => _browseCommand ?? (_browseCommand = new RelayCommand(ExecuteBrowseCommand));

        /// <summary>
        /// Cancel only sets the result to false and leaves IsNeedCancelAction true.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        /// <summary>
        /// Choosing a destination shows its folder from the user settings.
        /// </summary>
        public DestinationFolder DestinationFolder
        {
            get { return _destinationFolder; }
            set
            {
                // There is no equality check, so reselecting the same destination still resets
                // FolderPath to its default and discards a browsed path.
                _destinationFolder = value;
                RaisePropertyChanged(nameof(DestinationFolder));
                FolderPath = GetDefaultFolder(value);
            }
        }

        public DialogSetting DialogSetting { get; private set; }

        public string FolderPath
        {
            get { return _folderPath; }
            set
            {
                if (_folderPath == value)
                {
                    return;
                }
                _folderPath = value;
                RaisePropertyChanged(nameof(FolderPath));
            }
        }

        public bool IsNeedCancelAction { get; set; }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(ExecuteOkCommand));

        public IPermission Permission => Models.Permission.Instance;

        public string GetSelectedFolder()
        {
            // Returns whatever FolderPath holds, which is the settings default if the user never
            // browsed.
            return FolderPath;
        }

        private static string GetDefaultFolder(DestinationFolder folder)
        {
            // Only Dropbox and GDrive have their own folders. The other five values (Default,
            // LocalDrive, CurrentPlace, SendByEmail and MyDocuments) all fall back to the local
            // folder.
            switch (folder)
            {
                case DestinationFolder.Dropbox:
                    return UserSettings.Current.DropboxFolder;
                case DestinationFolder.GDrive:
                    return UserSettings.Current.GDriveFolder;
                default:
                    return UserSettings.Current.LocalFolder;
            }
        }

        private void ExecuteBrowseCommand()
        {
            string path;
            // Browsing starts at the current path and replaces it only when the user confirms a
            // folder.
            if (_visualizerService.ShowSelectFolderDialog(FolderPath, out path))
            {
                FolderPath = path;
            }
        }

        private void ExecuteOkCommand()
        {
            // Permission checks come before the path checks, so a Dropbox or Google Drive choice
            // without the matching right is refused even when the folder is valid.
            if (DestinationFolder.IsDropbox() && !Permission.EncryptFileStoreDropbox)
            {
                _messageBoxService.ShowError(CryptographyStrings.EncryptToDropboxPermissionError);
                return;
            }
            if (DestinationFolder.IsGDrive() && !Permission.EncryptFileStoreGDrive)
            {
                _messageBoxService.ShowError(CryptographyStrings.EncryptToGDrivePermissionError);
                return;
            }
            if (string.IsNullOrEmpty(FolderPath))
            {
                _messageBoxService.ShowError(CryptographyStrings.DestinationFolderNotSelected);
                return;
            }
            // The access check runs only when the path is a valid absolute one, because || stops
            // at the first failure.
            if (!FolderHelper.IsAbsolutePathValid(FolderPath) || !FolderHelper.CheckDirectoryAccess(FolderPath))
            {
                _messageBoxService.ShowError(CryptographyStrings.DestinationFolderIsNotValid);
                return;
            }

            // The flag is cleared before DialogResult is set, so it is already false by the time
            // the result takes effect.
            IsNeedCancelAction = false;
            DialogSetting.DialogResult = true;
        }
    }
}

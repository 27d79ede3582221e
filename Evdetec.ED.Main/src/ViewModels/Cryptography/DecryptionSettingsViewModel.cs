/*
 * Backs the decryption settings window. The constructor fills in defaults, and the browse command
 * can replace the folder. The decrypt command validates the folder and name, closes the window
 * through its ChildWindowSetting, and starts decryption at the combined path with the open-after
 * flag. Property setters raise change notifications only when the value actually changes.
 */
using GalaSoft.MvvmLight.Command;
using System.Security;
using System.Windows;
using Evdetec.ED.Main.Cryptography;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;  
using System;
using System.IO;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;
using GalaSoft.MvvmLight;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Decrypts a file into a folder and under a name the user picks; by default the folder of the
    /// encrypted file and its name without the "_gocrypt" suffix.
    /// </summary>
    public class DecryptSettingsViewModel : ViewModelBase, IChildViewModel
    {
        private readonly string _inputFilePath;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IUIVisualizerService _visualizerService;
        private RelayCommand _browseCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _decryptCommand;
        private string _fileName;
        private bool _isOpenAfterDecryption;
        private string _targetFolder;

        public DecryptSettingsViewModel(string inputFilePath, ChildWindowSetting setting)
        {
            // A missing setting fails at once, because Close depends on it.
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            ChildWindowSetting = setting;
            _inputFilePath = inputFilePath;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            // Path.GetDirectoryName gives the folder of the input, so C:\Docs\a.bin gives C:\Docs.
            // For a root path it returns null, which the decrypt command rejects as an empty
            // folder.
            _targetFolder = Path.GetDirectoryName(inputFilePath);
            // A manager with the open flag false is built here only to compute the default target
            // file name; it is not kept.
            _fileName = new DecryptionManager(inputFilePath, false).TargetFileName;
        }

        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        public RelayCommand BrowseCommand => _browseCommand ?? (_browseCommand = new RelayCommand(ExecuteBrowseCommand));

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Close));

        public ChildWindowSetting ChildWindowSetting { get; private set; }

        public RelayCommand DecryptCommand => _decryptCommand ?? (_decryptCommand = new RelayCommand(ExecuteDecryptCommand));

        public string FileName
        {
            get { return _fileName; }
            set
            {
                // Equal values return early, so no redundant change notification is raised.
                if (_fileName == value)
                {
                    return;
                }
                _fileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        public string InputFilePath => _inputFilePath;

        public bool IsOpenAfterDecryption
        {
            get { return _isOpenAfterDecryption; }
            set
            {
                if (_isOpenAfterDecryption == value)
                {
                    return;
                }
                _isOpenAfterDecryption = value;
                RaisePropertyChanged(nameof(IsOpenAfterDecryption));
            }
        }

        public string TargetFolder
        {
            get { return _targetFolder; }
            set
            {
                if (_targetFolder == value)
                {
                    return;
                }
                _targetFolder = value;
                RaisePropertyChanged(nameof(TargetFolder));
            }
        }

        public void Close()
        {
            ChildWindowSetting.Close(this);
        }

        private void ExecuteBrowseCommand()
        {
            string path;
            // The picker starts at the current folder; a cancelled pick leaves TargetFolder
            // unchanged.
            if (_visualizerService.ShowSelectFolderDialog(TargetFolder, out path))
            {
                TargetFolder = path;
            }
        }

        private void ExecuteDecryptCommand()
        {
            // The checks run in order, and each failure shows an error and keeps the window open:
            // first an empty folder, then a folder that is not a valid absolute path, then a blank
            // file name.
            if (string.IsNullOrEmpty(TargetFolder))
            {
                _messageBoxService.ShowError(CryptographyStrings.DestinationFolderNotSelected);
                return;
            }
            if (!FolderHelper.IsAbsolutePathValid(TargetFolder))
            {
                _messageBoxService.ShowError(CryptographyStrings.FolderPathNotValid);
                return;
            }
            if (string.IsNullOrWhiteSpace(FileName))
            {
                _messageBoxService.ShowError(CryptographyStrings.DestinationPathIsEmptyError);
                return;
            }

            // The window closes before decryption begins; this method does not wait for
            // DecryptAsync or read its result.
            Close();
            var manager = new DecryptionManager(_inputFilePath, IsOpenAfterDecryption, DecryptionState.OnlyDecrypt);
            // Path.Combine joins the folder and the name, so C:\Out and a.txt give C:\Out\a.txt. A
            // rooted FileName replaces the folder entirely.
            manager.DecryptAsync(Path.Combine(TargetFolder, FileName));
        }
    }
}

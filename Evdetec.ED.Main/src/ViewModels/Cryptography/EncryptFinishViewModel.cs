using System;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.ViewModels.Dialog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Summary of a finished encryption. "Don't show again" turns the window off in the user
    /// settings when it is closed with OK.
    /// </summary>
    public class EncryptFinishViewModel : ViewModelBase, IChildViewModel
    {
        private bool _dontShowAgain;
        private RelayCommand _okCommand;

        public EncryptFinishViewModel(EncryptionSettings settings, ChildWindowSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            ChildWindowSetting = setting;
            Settings = settings;
        }

        public ChildWindowSetting ChildWindowSetting { get; private set; }

        public bool DontShowAgain
        {
            get { return _dontShowAgain; }
            set
            {
                if (_dontShowAgain == value)
                {
                    return;
                }
                _dontShowAgain = value;
                RaisePropertyChanged(nameof(DontShowAgain));
            }
        }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(ExecuteOkCommand));

        /// <summary>
        /// What was encrypted and where it went; the view shows its values.
        /// </summary>
        public EncryptionSettings Settings { get; private set; }

        public void Close()
        {
            ChildWindowSetting.Close(this);
        }

        private void ExecuteOkCommand()
        {
            if (DontShowAgain)
            {
                UserSettings.Current.IsShowFinishEncryption = false;
                UserSettings.Current.Save();
            }
            Close();
        }
    }
}

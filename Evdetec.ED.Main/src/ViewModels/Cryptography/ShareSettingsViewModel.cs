/*
 * Backs a dialog that collects the users and groups to share with. The constructor requires a
 * DialogSetting and preloads the lists from the saved user settings. The inherited share and
 * cancel commands only write true or false into DialogSetting.DialogResult for the caller to read.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Evdetec.CustomControls.Converters;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    public partial class ShareSettingsViewModel : SharedKeyViewModelBase, IDialogViewModel
    {
        public ShareSettingsViewModel(DialogSetting setting)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");

            DialogSetting = setting;
            Initialize();
        }

        public DialogSetting DialogSetting { get; private set; }

        public bool IsNeedCancelAction { get; set; }

        protected override void ExecuteCancelCommand()
        {
            DialogSetting.DialogResult = false;
        }

        protected override void ExecuteShareCommand()
        {
            DialogSetting.DialogResult = true;
        }

        #region Initialize

        private void Initialize()
        {
            // A list is replaced only when DefaultSharedTarget allows that kind. Otherwise it
            // keeps the empty collection created by the base class, so the dialog can start with
            // users, groups, both or neither.
            if (UserSettings.Current.DefaultSharedTarget.IsUserTarget())
            {
                UserList = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(UserSettings.Current.SharedUsers);
            }

            if (UserSettings.Current.DefaultSharedTarget.IsGroupTarget())
            {
                GroupList = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(UserSettings.Current.SharedGroups);
            }
        }

        #endregion
    }
}

/*
 * Backs a dialog that asks for one group name. OK refuses a blank name with an error message and
 * otherwise closes with DialogResult true; Cancel closes with false.
 */
using System;
using Evdetec.ED.Main.Localization.GroupManager;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels
{
    /// <summary>
    /// Detail dialog of a group item: its name, which may not be empty.
    /// </summary>
    public class GroupDesignerItemData : ViewModelBase, IDialogViewModel
    {
        private readonly IMessageBoxService _messageBoxService;
        private RelayCommand _cancelCommand;
        private string _groupName;
        private RelayCommand _okCommand;

        public GroupDesignerItemData(DialogSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            DialogSetting = setting;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        public DialogSetting DialogSetting { get; private set; }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName == value)
                {
                    return;
                }
                _groupName = value;
                RaisePropertyChanged(nameof(GroupName));
            }
        }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(ExecuteOkCommand));

        private void ExecuteOkCommand()
        {
            // Null, empty or whitespace-only names are refused, and the dialog stays open.
            if (string.IsNullOrWhiteSpace(GroupName))
            {
                _messageBoxService.ShowError(GroupManagerStrings.GroupNameRequired);
                return;
            }

            // Trimming happens only on success, so after OK the name has no surrounding spaces,
            // while after Cancel it stays as typed. Example: "  Team " becomes "Team".
            GroupName = GroupName.Trim();
            DialogSetting.DialogResult = true;
        }
    }
}

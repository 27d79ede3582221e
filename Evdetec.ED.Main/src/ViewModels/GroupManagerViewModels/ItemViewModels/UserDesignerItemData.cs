/*
 * Backs a dialog that picks one user for a group, either from the user's contacts or as a typed
 * e-mail address. Contacts are loaded from the share service during construction. The Email setter
 * drops the picked contact when text is typed. ExecuteOkCommand lets a picked contact win and
 * checks and trims a typed address only when none is picked.
 */
using System;
using System.Collections.ObjectModel;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Localization.GroupManager;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;
using Evdetec.Utils;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels
{
    /// <summary>
    /// Detail dialog of a user item: a contact picked from the list (SelectedEmail) or a new
    /// e-mail typed in (Email). Typing clears the picked contact, so callers can take
    /// SelectedEmail ?? Email.
    /// </summary>
    public class UserDesignerItemData : ViewModelBase, IDialogViewModel
    {
        private const int PageSize = 20;

        private readonly IMessageBoxService _messageBoxService;
        private RelayCommand _cancelCommand;
        private string _email;
        private RelayCommand _okCommand;
        private string _selectedEmail;

        public UserDesignerItemData(DialogSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            DialogSetting = setting;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            Contacts = new ObservableCollection<string>();
            LoadContacts(ApplicationServicesProvider.Instance.Provider.ShareService);
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        public ObservableCollection<string> Contacts { get; private set; }

        public DialogSetting DialogSetting { get; private set; }

        public string Email
        {
            get { return _email; }
            set
            {
                if (_email == value)
                {
                    return;
                }
                _email = value;
                RaisePropertyChanged(nameof(Email));
                // Only non-empty text clears the pick: emptying the box does not bring back an
                // earlier pick, and picking a contact afterwards does not clear Email.
                if (!string.IsNullOrEmpty(value))
                {
                    SelectedEmail = null;
                }
            }
        }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(ExecuteOkCommand));

        public string SelectedEmail
        {
            get { return _selectedEmail; }
            set
            {
                if (_selectedEmail == value)
                {
                    return;
                }
                _selectedEmail = value;
                RaisePropertyChanged(nameof(SelectedEmail));
            }
        }

        private void ExecuteOkCommand()
        {
            // A picked contact is accepted as it is, without looking at Email, even if Email holds
            // text.
            if (SelectedEmail == null)
            {
                if (string.IsNullOrWhiteSpace(Email))
                {
                    _messageBoxService.ShowError(GroupManagerStrings.UserNotSelected);
                    return;
                }
                // The format check runs on the trimmed text, so surrounding spaces do not fail it.
                if (!RegexRegistry.Instance.Email.IsMatch(Email.Trim()))
                {
                    _messageBoxService.ShowError(GroupManagerStrings.EmailNotValid);
                    return;
                }
                // The trimmed value goes through the setter; being non-empty, it would clear
                // SelectedEmail, which is already null on this path.
                Email = Email.Trim();
            }

            DialogSetting.DialogResult = true;
        }

        private void LoadContacts(IShareService shareService)
        {
            try
            {
                int total;
                int skip = 0;
                do
                {
                    // skip advances by 20 per request until it reaches the total from the last
                    // reply. Example: total 45 gives requests at 0, 20 and 40. Unlike the share
                    // dialogs, no contact is filtered out.
                    foreach (string contact in shareService.GetContacts(out total, skip, PageSize))
                    {
                        Contacts.Add(contact);
                    }
                    skip += PageSize;
                } while (skip < total);
            }
            catch (ErrorRequestException ex)
            {
                // A request error is logged; the contacts already added stay, and the constructor
                // still completes.
                _logger.LogException(ex);
            }
        }

        private static readonly ILogger _logger = new Logger(typeof(UserDesignerItemData));
    }
}

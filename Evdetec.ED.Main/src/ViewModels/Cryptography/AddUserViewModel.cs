/*
 * Collects the users to share with, from ticked contacts plus typed addresses, and rejects input
 * that is malformed, empty, duplicated or beyond the licence. The constructor copies the existing
 * users and loads contacts synchronously through the share service. ExecuteOkCommand merges the
 * ticks with the parsed addresses, runs its checks in a fixed order and stops at the first failure
 * with an error message, leaving the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Tray;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;
using Evdetec.Utils;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Picks users to share with: ticked contacts and/or new e-mail addresses (separated by ';' or ',').
    /// SelectedItems stays null unless OK accepted them, because the caller reads it whatever the
    /// dialog result.
    /// </summary>
    public class AddUserViewModel : ViewModelBase, IDialogViewModel
    {
        private const int PageSize = 20;

        private readonly List<string> _existUsers;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IPermission _permission;
        private RelayCommand _cancelCommand;
        private string _newEmails;
        private RelayCommand _okCommand;

        public AddUserViewModel(DialogSetting setting, IEnumerable<string> existUsers)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            DialogSetting = setting;
            // ToList copies the caller's names, so later changes to their collection do not affect
            // the duplicate checks.
            _existUsers = (existUsers ?? Enumerable.Empty<string>()).ToList();
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _permission = Models.Permission.Instance;
            Contacts = new ObservableCollection<StringSelectableItem>();
            // Contacts are fetched before the constructor returns, fully or up to the first logged
            // request error.
            LoadContacts(ApplicationServicesProvider.Instance.Provider.ShareService);
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        /// <summary>
        /// The user's contacts that are not chosen yet.
        /// </summary>
        public ObservableCollection<StringSelectableItem> Contacts { get; private set; }

        public DialogSetting DialogSetting { get; private set; }

        public string NewEmails
        {
            get { return _newEmails; }
            set
            {
                if (_newEmails == value)
                {
                    return;
                }
                _newEmails = value;
                RaisePropertyChanged(nameof(NewEmails));
            }
        }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(ExecuteOkCommand));

        public IEnumerable<string> SelectedItems { get; private set; }

        private void ExecuteOkCommand()
        {
            List<string> emails = (NewEmails ?? string.Empty)
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(email => email.Trim())
                .Where(email => email.Length != 0)
                .ToList();

            // One malformed address rejects the whole input, ticked contacts included.
            if (emails.Any(email => !RegexRegistry.Instance.Email.IsMatch(email)))
            {
                _messageBoxService.ShowError(CryptographyStrings.EmailNotValid);
                return;
            }

            List<string> users = Contacts.Where(c => c.IsSelected).Select(c => c.Value).Concat(emails).ToList();
            if (users.Count == 0)
            {
                _messageBoxService.ShowError(CryptographyStrings.EmailRequiredError);
                return;
            }
            if (users.Distinct(StringComparer.OrdinalIgnoreCase).Count() != users.Count ||
                users.Any(user => _existUsers.Contains(user, StringComparer.OrdinalIgnoreCase)))
            {
                _messageBoxService.ShowError(TrayStrings.IdenticalUsersAdded);
                return;
            }
            // The limit counts existing users too. Example: with one existing user, adding any one
            // more makes two and is refused unless CanShareWithManyUsers is set.
            if (!_permission.CanShareWithManyUsers && _existUsers.Count + users.Count > 1)
            {
                _messageBoxService.ShowError(CryptographyStrings.YouCanShareOnlyWithOneUserError);
                return;
            }

            SelectedItems = users;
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
                    // skip advances by 20 whatever a page returns, and total is taken from each
                    // reply. Example: total 45 gives requests at 0, 20 and 40; total 0 still makes
                    // one request.
                    foreach (string contact in shareService.GetContacts(out total, skip, PageSize))
                    {
                        // List.Contains uses the default ordinal string equality here, so the
                        // comparison is case-sensitive.
                        if (!_existUsers.Contains(contact))
                        {
                            Contacts.Add(new StringSelectableItem(contact));
                        }
                    }
                    skip += PageSize;
                } while (skip < total);
            }
            catch (ErrorRequestException ex)
            {
                // A request error is logged and the contacts already added stay listed.
                _logger.LogException(ex);
            }
        }

        private static readonly ILogger _logger = new Logger(typeof(AddUserViewModel));
    }
}

/*
 * Builds a tickable list of the user's groups, leaving out names the caller already has, and hands
 * back the ticked names through SelectedItems. Nothing is fetched until a message with the
 * "OnControlLoaded" token arrives from the MVVM Light messenger; LoadGroups then pages through the
 * share service into Items. Cleanup must be called to drop the messenger registration made in the
 * constructor, or the instance keeps reacting to that token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evdetec.DAL.Exceptions;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Lists the user's groups that are not chosen yet; OK returns the ticked ones. The list is
    /// loaded once the view has been shown (its "OnControlLoaded" message).
    /// </summary>
    public class AddGroupViewModel : ViewModelBase, IDialogViewModel
    {
        private const uint PageSize = 20;

        private readonly IEnumerable<string> _existGroups;
        private readonly IShareService _shareService;
        private RelayCommand _cancelCommand;
        private RelayCommand _okCommand;

        public AddGroupViewModel(DialogSetting setting, IEnumerable<string> existGroups)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            DialogSetting = setting;
            // A null list of existing groups is treated as empty, so the filter in LoadGroups
            // needs no null check.
            _existGroups = existGroups ?? Enumerable.Empty<string>();
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            Items = new ObservableCollection<StringSelectableItem>();
            // The registration keeps this instance as a recipient until Cleanup unregisters it,
            // and each such message reloads the list.
            Messenger.Default.Register<object>(this, "OnControlLoaded", message => LoadGroups());
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        public DialogSetting DialogSetting { get; private set; }

        public ObservableCollection<StringSelectableItem> Items { get; private set; }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() => DialogSetting.DialogResult = true));

        public IEnumerable<string> SelectedItems
        {
            // Built anew on every read, so it reflects the ticks at that moment; the returned list
            // is a copy and does not follow later ticks.
            get { return Items.Where(item => item.IsSelected).Select(item => item.Value).ToList(); }
        }

        public override void Cleanup()
        {
            Messenger.Default.Unregister(this);
            base.Cleanup();
        }

        /// <summary>
        /// Reads the groups page by page until the server's total is reached.
        /// </summary>
        private void LoadGroups()
        {
            // Clearing first means a repeated OnControlLoaded message rebuilds the list instead of
            // appending duplicates.
            Items.Clear();
            try
            {
                int count;
                uint offset = 0;
                do
                {
                    // Reset for every page because limit is passed by ref and the call may change
                    // it.
                    uint limit = PageSize;
                    List<Group> groups = _shareService.GetGroups(out count, ref limit, offset).ToList();
                    foreach (Group group in groups.Where(g => !_existGroups.Contains(g.Name)))
                    {
                        Items.Add(new StringSelectableItem(group.Name));
                    }
                    // An empty page ends the loop even when count says more exist, so a short
                    // server answer cannot spin forever.
                    if (groups.Count == 0)
                    {
                        break;
                    }
                    // The offset advances by the unfiltered page size, because filtered-out groups
                    // still count toward the server's total. Example: count 45 gives requests at
                    // offsets 0, 20 and 40, and the loop stops at 45.
                    offset += (uint)groups.Count;
                } while (offset < count);
            }
            catch (ErrorRequestException ex)
            {
                // Only ErrorRequestException is caught; groups added before the failure stay in
                // Items.
                _logger.LogException(ex);
            }
        }

        private static readonly ILogger _logger = new Logger(typeof(AddGroupViewModel));
    }
}

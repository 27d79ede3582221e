/*
 * Shows a list of StringSelectableItem entries supplied by the caller for ticking, and
 * SelectedItems returns the values of the ticked ones. OK and Cancel only set DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdetec.ED.Main.ViewModels.Dialog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// Lets the user tick the items to delete; OK returns the ticked ones.
    /// </summary>
    public class DeleteItemsViewModel : ViewModelBase, IDialogViewModel
    {
        private RelayCommand _cancelCommand;
        private RelayCommand _okCommand;

        public DeleteItemsViewModel(DialogSetting setting, List<StringSelectableItem> items)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }

            DialogSetting = setting;
            // The list is kept by reference, so ticks land on the caller's own item objects.
            Items = items;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => DialogSetting.DialogResult = false));

        public DialogSetting DialogSetting { get; private set; }

        public List<StringSelectableItem> Items { get; private set; }

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() => DialogSetting.DialogResult = true));

        public IEnumerable<string> SelectedItems
        {
            // Recomputed into a new list on each read; values keep the order of Items, and
            // repeated values are kept.
            get { return Items.Where(item => item.IsSelected).Select(item => item.Value).ToList(); }
        }
    }
}

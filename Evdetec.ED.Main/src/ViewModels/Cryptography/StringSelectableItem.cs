/*
 * One tickable string for the selection dialogs. The text is fixed at construction, and only
 * IsSelected changes, raising PropertyChanged only when the value really changes.
 */
using GalaSoft.MvvmLight;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    /// <summary>
    /// A text in a list the user ticks items of.
    /// </summary>
    public class StringSelectableItem : ObservableObject
    {
        private bool _isSelected;

        public StringSelectableItem(string value)
        {
            Value = value;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public string Value { get; private set; }
    }
}

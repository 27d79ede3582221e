/*
 * A window setting for modal dialogs that adds a bindable DialogResult. View models such as
 * ShareSettingsViewModel write true or false into it.
 */
using System.Windows;

namespace Evdetec.ED.Main.ViewModels.Dialog
{
    public class DialogSetting : WindowSetting
    {
        private bool? _dialogResult;
        private string _displayName;
        private double _height;
        private double _maxHeight;
        private double _maxWidth;
        private double _minHeight;
        private double _minWidth;
        private double _width;

        public DialogSetting(string displayName)
            : base(displayName)
        {
        }

        public DialogSetting(string displayName, Size minSize)
            : base(displayName, minSize)
        {
        }

        public DialogSetting(string displayName, Size minSize, Size maxSize)
            : base(displayName, minSize, maxSize)
        {
        }

        /// <summary>
        /// Stays null until set. The change event is raised only when the value actually changes,
        /// so writing the same answer twice notifies once.
        /// </summary>
        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                if (_dialogResult == value)
                    return;

                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }
    }
}

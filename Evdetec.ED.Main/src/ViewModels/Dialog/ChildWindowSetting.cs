/*
 * A window setting for non-modal child windows that asks its view to close through the
 * RequestClose event and remembers that it did so.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Evdetec.ED.Main.ViewModels.Dialog
{
    public class ChildWindowSetting : WindowSetting
    {
        private ICommand _closeCommand;
        private bool _isClosed;

        public ChildWindowSetting(string displayName)
            : base(displayName)
        {
        }

        public ChildWindowSetting(string displayName, Size minSize)
            : base(displayName, minSize)
        {
        }

        public ChildWindowSetting(string displayName, Size minSize, Size maxSize)
            : base(displayName, minSize, maxSize)
        {
        }

        public virtual event EventHandler RequestClose;

        public bool IsClosed
        {
            get { return _isClosed; }
        }
        
        public void Close(object sender = null)
        {
            // Handlers run before IsClosed becomes true, so they still see the window as open. The
            // sender falls back to this setting when none is given.
            OnRequestClose(sender);
            _isClosed = true;
        }

        private void OnRequestClose(object sender)
        {
            EventHandler handler = RequestClose;
            if (handler != null)
                handler(sender ?? this, EventArgs.Empty);
        }
    }
}

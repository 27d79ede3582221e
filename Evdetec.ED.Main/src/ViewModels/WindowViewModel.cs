using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels
{
    /// <summary>
    /// View model of a window that asks its view to close by raising RequestClose, with itself as
    /// the sender.
    /// </summary>
    public abstract class WindowViewModel : ViewModelBase
    {
        private RelayCommand _closeCommand;

        public event EventHandler RequestClose;

        /// <summary>
        /// Closes the window; the command parameter is ignored.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(OnRequestClose)); }
        }

        protected virtual void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}

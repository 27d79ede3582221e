/*
 * Hosts a child view model in a dialog window and lets that view model close the window through
 * the RequestClose event of its ChildWindowSetting. The subscription follows the DataContext, so
 * each new IChildViewModel context is subscribed and the previous one is released. Closing the
 * window, whether by request or by the user, unsubscribes and then calls Close on the view model.
 * Unloading runs MVVM Light Cleanup on the context.
 */
using System;
using System.Windows;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.CustomControls.WindowsExtension;

namespace Evdetec.ED.Main.Views
{
    /// <summary>
    /// Interaction logic for ChildWindow.xaml
    /// </summary>
    public partial class ChildWindow
    {
        /// <summary>
        /// Current context cast to IChildViewModel; it is null when the DataContext is of another
        /// type.
        /// </summary>
        IChildViewModel _childViewModel;

        /// <summary>
        /// ChildWindow constructor
        /// </summary>
        public ChildWindow()
        {
            InitializeComponent();
            DataContextChanged += Window_DataContextChanged;
            Loaded += Window_Loaded;
            Unloaded += Window_Unloaded;
        }

        #region Overrided

        /// <summary>
        /// Overrided "OnClosed" method which clean up resources.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The handler is removed before the view model's Close is called, so a close request
            // raised during that call does not reach this window again. A context that is not an
            // IChildViewModel has nothing to close.
            if (_childViewModel != null)
            {
                _childViewModel.ChildWindowSetting.RequestClose -= ChildWindowSettingOnRequestClose;
                _childViewModel.Close();
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        #endregion

        private void ChildWindowSettingOnRequestClose(object sender, EventArgs eventArgs)
        {
            // Detaches first, so the handler is already gone when Close runs OnClosed, which
            // removes it once more.
            _childViewModel.ChildWindowSetting.RequestClose -= ChildWindowSettingOnRequestClose;
            Close();
        }

        #region data context

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moves the close-request subscription from the old context to the new one. A context
            // that is not an IChildViewModel gets no subscription.
            var oldChildViewModel = e.OldValue as IChildViewModel;
            if (oldChildViewModel != null)
            {
                oldChildViewModel.ChildWindowSetting.RequestClose -= ChildWindowSettingOnRequestClose;
            }
            _childViewModel = e.NewValue as IChildViewModel;
            if (_childViewModel != null)
            {
                _childViewModel.ChildWindowSetting.RequestClose += ChildWindowSettingOnRequestClose;
            }
        }

        #endregion
        #region Loaded / unloaded

        /// <summary>
        /// Window loaded event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event args.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.HideMinimizeButton();
        }

        /// <summary>
        /// Window unloaded event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event args.</param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleanup runs on unload only when the context implements MVVM Light's ICleanup.
            if (DataContext is GalaSoft.MvvmLight.ICleanup)
            {
                (DataContext as GalaSoft.MvvmLight.ICleanup).Cleanup();
            }
        }

        #endregion
    }
}

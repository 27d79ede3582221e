/*
 * Hosts a dialog view model (IDialogViewModel) in a modal window. The window follows the view
 * model's DialogSetting: once the view model sets DialogResult to true or false, the window takes
 * that result and closes, so ShowDialog returns it. Closing with the title-bar button returns
 * false. Unloading runs MVVM Light Cleanup on the context.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.CustomControls.WindowsExtension;

namespace Evdetec.ED.Main.Views
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow
    {
        /// <summary>
        /// Current context cast to IDialogViewModel; null when the DataContext is of another type.
        /// </summary>
        IDialogViewModel _dialogViewModel;

        public DialogWindow()
        {
            InitializeComponent();
            DataContextChanged += Window_DataContextChanged;
            Loaded += Window_Loaded;
            Unloaded += Window_Unloaded;
        }

        #region Overrided

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (_dialogViewModel != null)
            {
                _dialogViewModel.DialogSetting.PropertyChanged -= DialogSettingOnPropertyChanged;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IconHelper.RemoveIcon(this);
        }

        #endregion

        private void DialogSettingOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "DialogResult")
            {
                return;
            }

            var result = _dialogViewModel.DialogSetting.DialogResult;
            if (result.HasValue)
            {
                // Setting the window's DialogResult ends ShowDialog with that value.
                DialogResult = result;
            }
        }

        #region data context

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldDialogViewModel = e.OldValue as IDialogViewModel;
            if (oldDialogViewModel != null)
            {
                oldDialogViewModel.DialogSetting.PropertyChanged -= DialogSettingOnPropertyChanged;
            }
            _dialogViewModel = e.NewValue as IDialogViewModel;
            if (_dialogViewModel != null)
            {
                _dialogViewModel.DialogSetting.PropertyChanged += DialogSettingOnPropertyChanged;
            }
        }

        #endregion
        #region Loaded / unloaded

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.HideMinimizeButton();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is GalaSoft.MvvmLight.ICleanup)
            {
                (DataContext as GalaSoft.MvvmLight.ICleanup).Cleanup();
            }
        }

        #endregion
    }
}

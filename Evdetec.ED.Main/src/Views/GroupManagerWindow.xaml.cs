/*
 * The group manager: a toolbox, the diagram canvas and New/Save/Delete. Closing asks the view model
 * whether unsaved changes are to be saved (Cancel keeps the window open). Once closed, the window
 * runs the view model's CloseCommand, so the view model service frees the group manager's slot.
 * A close request from the view model closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Evdetec.ED.Main.ViewModels.GroupManagerViewModels;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Views
{
    /// <summary>
    /// Interaction logic for GroupManagerWindow.xaml
    /// </summary>
    public partial class GroupManagerWindow
    {
        private GroupManagerViewModel _viewModel;

        public GroupManagerWindow()
        {
            InitializeComponent();
            DataContextChanged += Window_DataContextChanged;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel && _viewModel != null && _viewModel.RequestingClose() == CustomDialogResults.Cancel)
            {
                e.Cancel = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_viewModel != null)
            {
                // Unsubscribed first: the close command raises RequestClose, which must not reach
                // this already closed window.
                _viewModel.RequestClose -= ViewModelOnRequestClose;
                _viewModel.CloseCommand.Execute(null);
            }
        }

        private void ViewModelOnRequestClose(object sender, EventArgs e)
        {
            Close();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.RequestClose -= ViewModelOnRequestClose;
            }
            _viewModel = e.NewValue as GroupManagerViewModel;
            if (_viewModel != null)
            {
                _viewModel.RequestClose += ViewModelOnRequestClose;
            }
        }
    }
}

/*
 * Shows the add-group form, broadcasts an "OnControlLoaded" message once the control has been
 * displayed, and cleans up its AddGroupViewModel on unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Evdetec.ED.Main.ViewModels.Cryptography;
using GalaSoft.MvvmLight.Messaging;

namespace Evdetec.ED.Main.Views.Cryptography
{
    /// <summary>
    /// Interaction logic for AddGroupView.xaml
    /// </summary>
    public partial class AddGroupView : UserControl
    {
        public AddGroupView()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;

            // ContextIdle ranks below Render and Loaded priority, so the message goes out after
            // layout and drawing have run.
            Dispatcher.BeginInvoke(new Action(SendShownMessage), DispatcherPriority.ContextIdle);
        }

        private static void SendShownMessage()
        {
            // Carries a null payload, and only recipients registered with this token receive it.
            Messenger.Default.Send<object>(null, "OnControlLoaded");
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AddGroupViewModel).Cleanup();
        }
    }
}

/*
 * Shows the main window's tray icon: it builds an animated notify icon with an eight-item context
 * menu and forwards menu clicks to the MainWindowViewModel commands. It swaps Login/Register and
 * the signed-in items when IsLogined changes. It loops working frames while work runs, then plays
 * the done frames after the running animation stops. The constructor, DataContextChanged and
 * ViewModelPropertyChanged all address menu items by fixed index, so reordering the menu means
 * updating all three.
 */
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.ViewModels;
using Evdetec.CustomControls.ExtendedNotifyIcon;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using Evdetec.UIShared;



namespace Evdetec.ED.Main.Views
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// A single frame equal to the last frame of the done sequence, so the icon at rest looks
        /// like the end of the done animation.
        /// </summary>
        private readonly Icon[] _defaultIcon = { Properties.Resources.done_50 };

        /// <summary>
        /// Fifty frames played after a piece of work finishes; AnimationStopped sets Loop to 1 for
        /// them.
        /// </summary>
        private readonly Icon[] _doneIcons =
        {Properties.Resources.done_01, Properties.Resources.done_02, Properties.Resources.done_03, Properties.Resources.done_04, Properties.Resources.done_05, Properties.Resources.done_06, Properties.Resources.done_07, Properties.Resources.done_08, Properties.Resources.done_09, Properties.Resources.done_10, 
        Properties.Resources.done_11, Properties.Resources.done_12, Properties.Resources.done_13, Properties.Resources.done_14, Properties.Resources.done_15, Properties.Resources.done_16, Properties.Resources.done_17, Properties.Resources.done_18, Properties.Resources.done_19, Properties.Resources.done_20, 
        Properties.Resources.done_21, Properties.Resources.done_22, Properties.Resources.done_23, Properties.Resources.done_24, Properties.Resources.done_25, Properties.Resources.done_26, Properties.Resources.done_27, Properties.Resources.done_28, Properties.Resources.done_29, Properties.Resources.done_30, 
        Properties.Resources.done_31, Properties.Resources.done_32, Properties.Resources.done_33, Properties.Resources.done_34, Properties.Resources.done_35, Properties.Resources.done_36, Properties.Resources.done_37, Properties.Resources.done_38, Properties.Resources.done_39, Properties.Resources.done_40, 
        Properties.Resources.done_41, Properties.Resources.done_42, Properties.Resources.done_43, Properties.Resources.done_44, Properties.Resources.done_45, Properties.Resources.done_46, Properties.Resources.done_47, Properties.Resources.done_48, Properties.Resources.done_49, Properties.Resources.done_50};


        /// <summary>
        /// Fifty frames shown while any work has Work status; they are started with Loop set to 0.
        /// </summary>
        private readonly Icon[] _workingIcons =
        {Properties.Resources.working_01, Properties.Resources.working_02, Properties.Resources.working_03, Properties.Resources.working_04, Properties.Resources.working_05, Properties.Resources.working_06, Properties.Resources.working_07, Properties.Resources.working_08, Properties.Resources.working_09, Properties.Resources.working_10, 
        Properties.Resources.working_11, Properties.Resources.working_12, Properties.Resources.working_13, Properties.Resources.working_14, Properties.Resources.working_15, Properties.Resources.working_16, Properties.Resources.working_17, Properties.Resources.working_18, Properties.Resources.working_19, Properties.Resources.working_20, 
        Properties.Resources.working_21, Properties.Resources.working_22, Properties.Resources.working_23, Properties.Resources.working_24, Properties.Resources.working_25, Properties.Resources.working_26, Properties.Resources.working_27, Properties.Resources.working_28, Properties.Resources.working_29, Properties.Resources.working_30, 
        Properties.Resources.working_31, Properties.Resources.working_32, Properties.Resources.working_33, Properties.Resources.working_34, Properties.Resources.working_35, Properties.Resources.working_36, Properties.Resources.working_37, Properties.Resources.working_38, Properties.Resources.working_39, Properties.Resources.working_40, 
        Properties.Resources.working_41, Properties.Resources.working_42, Properties.Resources.working_43, Properties.Resources.working_44, Properties.Resources.working_45, Properties.Resources.working_46, Properties.Resources.working_47, Properties.Resources.working_48, Properties.Resources.working_49, Properties.Resources.working_50};

        public MainWindow()
        {
            InitializeComponent();
            DataContextChanged += Window_DataContextChanged;
            WorkWatcher.Default.WorkWatcherStatusChanged += WorkWatcherStatusChanged;
            // Menu indices: 0 Login, 1 Logout, 2 Register, 3 separator, 4 Group manager, 5
            // Settings, 6 separator, 7 Exit. The starting visibility matches the logged-out state.
            TaskbarIcon = new AnimatedNotifyIcon
            {
                Text = Localization.Tray.TrayStrings.GoCrypt,
                Visible = true,
                ContextMenu = new ContextMenu(new[]
                {
                    new MenuItem(Localization.Tray.TrayStrings.Login){Visible = true},
                    new MenuItem(Localization.Tray.TrayStrings.Logout){Visible = false},
                    new MenuItem(Localization.Tray.TrayStrings.Register) { Visible = true},
                    new MenuItem("-") { Visible = false},
                    new MenuItem(Localization.Tray.TrayStrings.GroupManager) { Visible = false},
                    new MenuItem(Localization.Tray.TrayStrings.Settings) { Visible = false},
                    new MenuItem("-"),
                    new MenuItem(Localization.Tray.TrayStrings.Exit)
                })
            };

            TaskbarIcon.FrameRate = 8;
            TaskbarIcon.SetAnimationFrames(_defaultIcon, true);
        }

        public AnimatedNotifyIcon TaskbarIcon { get; private set; }

        /// <summary>
        /// Stops the animation and disposes the icon before the base close handling runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (TaskbarIcon != null)
            {
                TaskbarIcon.Stop(false);
                TaskbarIcon.Dispose();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Removes itself first, so each Stop(true) request switches to the done frames only once;
        /// then it plays those frames with Loop set to 1.
        /// </summary>
        private void AnimationStopped(object sender, EventArgs eventArgs)
        {
            TaskbarIcon.AnimationStopped -= AnimationStopped;
            TaskbarIcon.SetAnimationFrames(_doneIcons, true);
            TaskbarIcon.Loop = 1;
            TaskbarIcon.Start();
        }

        /// <summary>
        /// Connects the menu items only when the new DataContext is a MainWindowViewModel; the
        /// separators at indices 3 and 6 get no handlers. The parameterless RelayCommand ignores
        /// the true that is passed to Execute.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is MainWindowViewModel viewModel)
            {
                viewModel.PropertyChanged += ViewModelPropertyChanged;
                TaskbarIcon.ContextMenu.MenuItems[0].Click += (s, ee) => viewModel.LoginCommand.Execute(true);
                TaskbarIcon.ContextMenu.MenuItems[1].Click += (s, ee) => viewModel.LogoutCommand.Execute(true);
                TaskbarIcon.ContextMenu.MenuItems[2].Click += (s, ee) => viewModel.RegisterCommand.Execute(true);
                TaskbarIcon.ContextMenu.MenuItems[4].Click += (s, ee) => viewModel.ShowGroupManagerCommand.Execute(true);
                TaskbarIcon.ContextMenu.MenuItems[5].Click += (s, ee) => viewModel.ShowSettingsCommand.Execute(true);
                TaskbarIcon.ContextMenu.MenuItems[7].Click += (s, ee) => viewModel.CloseCommand.Execute(true);
            }
        }

        /// <summary>
        /// On login, this shows Logout, the separator, Group manager and Settings and hides Login
        /// and Register, and logout does the reverse. Group manager is also enabled only when
        /// TeamEncryptionEnabled is set.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLogined" && sender is MainWindowViewModel)
            {
                var isLogined = (sender as MainWindowViewModel).IsLogined;
                TaskbarIcon.ContextMenu.MenuItems[0].Visible = !isLogined;
                TaskbarIcon.ContextMenu.MenuItems[1].Visible = isLogined;
                TaskbarIcon.ContextMenu.MenuItems[2].Visible = !isLogined;
                TaskbarIcon.ContextMenu.MenuItems[3].Visible = isLogined;
                TaskbarIcon.ContextMenu.MenuItems[4].Visible = isLogined;
                TaskbarIcon.ContextMenu.MenuItems[4].Enabled = Permission.Instance.TeamEncryptionEnabled;
                TaskbarIcon.ContextMenu.MenuItems[5].Visible = isLogined;
            }
        }

        private void WorkWatcherStatusChanged(object sender, WatcherEventArgs args)
        {
            // The icon updates are marshalled onto the main dispatcher, so the icon is changed
            // only on that dispatcher.
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), () =>
            {
                if (args.Work.Status == WorkStatus.Work)
                {
                    // Stop(false) ends the current animation before the looping working frames
                    // replace it.
                    TaskbarIcon.Stop(false);
                    TaskbarIcon.SetAnimationFrames(_workingIcons, true);
                    TaskbarIcon.Loop = 0;
                    TaskbarIcon.Start();
                }
                else
                {
                    // Stop(true) is followed by the AnimationStopped subscription, so the done
                    // frames start only once the icon reports that it has stopped.
                    TaskbarIcon.Stop(true);
                    TaskbarIcon.AnimationStopped += AnimationStopped;
                }
            });
        }
    }
}

/*
 * Starts and stops a single-instance WPF application. On startup it applies the saved culture,
 * clears settings and their temporary folder, can rename the Start menu shortcuts, registers the
 * error handler, sets up permissions and an SSL data connection to the configured server, and does
 * registry housekeeping. It then builds the main window and its view model and passes command-line
 * arguments to the view model. Arguments from a second instance reach the same view model, and
 * exit logs the account out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Evdetec.DAL;
using Evdetec.DAL.Transport;
using Evdetec.DAL.Transport.SSL;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services;
using Evdetec.Utils;
using System.IO;
using Evdetec.Utils.Logger;
using Evdetec.UIShared;
using Evdetec.UIShared.ErrorHandling;
using Evdetec.ED.Main.ViewModels;
using Evdetec.ED.Main.Views;

namespace Evdetec.ED.Main
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ISingleInstanceApp
    {
        /// <summary>
        /// Assigned only in OnStartup; SignalExternalCommandLineArgs dereferences it, so it must be
        /// set before a second instance signals.
        /// </summary>
        public MainWindowViewModel MainViewModel;
        /// <summary>
        /// Not assigned in this class; OnStartup passes this property to ParseArgs instead of
        /// e.Args.
        /// </summary>
        public string[] Arguments { get; set; }
        private readonly ILogger _logger = new Logger(typeof(App));
        private readonly RegisterHelper _registerHelper = new RegisterHelper(ApplicationConfiguration.Default.RegKeyPath);
        private readonly IMessageBoxService _messageBoxService;

        public App()
        {
            InitializeComponent();
            // Captured at construction so OnStartup can pass it to the ExceptionHandler.
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
        }

        #region ISingleInstanceApp Members

        /// <summary>
        /// Gets called when a second instance tries to start up and the 
        /// Handle SingleInstanceApp mixin is in use.
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <returns>True to allow the other instance to signal us, else False</returns>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Whatever ParseArgs returns becomes the answer on whether the other instance may
            // signal this one.
            return MainViewModel.ParseArgs(args);
        }

        #endregion

        protected override void OnExit(ExitEventArgs e)
        {
            // The logout runs before base.OnExit, while the application is still shutting down.
            ApplicationServicesProvider.Instance.Provider.AccountService.Logout(true);
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            var languageSelector = new LanguageSelector(ApplicationConfiguration.Default.RegKeyPath);
            // The culture is applied first, so the translator and the localized shortcut names in
            // RenameShortCut use the selected language.
            languageSelector.SetCulture();

            MessageTranslator.Instance.Initialize();
            DeleteTempFolder();

            // Only the arguments in e.Args are checked for this switch.
            if (e.Args.Contains("-shortcut"))
            {
                RenameShortCut();
            }

            base.OnStartup(e);
            _logger.LogInfoMessage("Application startup");

            var replaceMessageRegistrator = new ReplaceMessageRegistrator();
            // The exception handler is registered before the dispatcher hook below uses it, and
            // before the data layer and main window are created.
            MainRegistry.Instance.ExceptionHandler = new ExceptionHandler(replaceMessageRegistrator.GetErrorMessageReplacer(), _messageBoxService);

            Permission.Instance.Initialize();

            var host = ApplicationConfiguration.Default.ServerHost;
            var port = ApplicationConfiguration.Default.ServerPort;

            DataAccessManager.Instance.Initialize(new SSLTransportFactory { Server = host, Port = port });

            _registerHelper.ClearVerifiedHardwareKey();
            _registerHelper.SetApplicationDirectoryPath();

            // Exceptions thrown on the dispatcher before this point are not routed to the handler.
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            var mainWindow = new MainWindow();
            MainViewModel = new MainWindowViewModel();
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe, which closes the window at most once.
            EventHandler handler = null;
            handler = (sender, _) => {
                MainViewModel.RequestClose -= handler;
                mainWindow.Close();
            };
            MainViewModel.RequestClose += handler;

            mainWindow.DataContext = MainViewModel;
            // Show followed by Hide creates the window once but leaves it invisible; ParseArgs
            // then acts on the arguments.
            mainWindow.Show();
            mainWindow.Hide();
            MainViewModel.ParseArgs(Arguments);
            
        }

        private static void RenameShortCut()
        {
            // The old fixed name is replaced by one built from the localized Registration string,
            // inside the product folder under the user's Programs folder.
            var oldPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "GoCrypt", "GoCrypt-Registration.lnk");
            var newPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "GoCrypt", 
                                       String.Format("GoCrypt-{0}.lnk", Localization.Register.RegisterStrings.Registration));
            if (System.IO.File.Exists(oldPath))
            {
                try
                {
                    // Any failure is ignored, for example when a file with the new name already
                    // exists, so the old shortcut stays.
                    System.IO.File.Move(oldPath, newPath);
                }
                catch (Exception)
                {
                }
            }
            // The same rename is applied to the login shortcut, using the localized Login string.
            oldPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "GoCrypt", "GoCrypt-Login.lnk");
            newPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "GoCrypt", 
                                   String.Format("GoCrypt-{0}.lnk", Localization.Login.LoginStrings.Login));
            if (System.IO.File.Exists(oldPath))
            {
                try
                {
                    System.IO.File.Move(oldPath, newPath);
                }
                catch (Exception)
                {
                }
            }
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MainRegistry.Instance.ExceptionHandler.Handle(e.Exception);
            // Marking the exception handled keeps the application running after the handler has
            // dealt with it.
            e.Handled = true;
        }

        private void DeleteTempFolder()
        {
            try
            {
                // Settings are reset to their defaults before the folder is removed; an exception
                // from either step is only logged, and startup continues.
                Settings.Default.Reset();
                var tempFolder = MainRegistry.Instance.SettingsTempFolderPath;
                if (Directory.Exists(tempFolder))
                {
                    // The delete is recursive, so all contents are removed along with the folder.
                    Directory.Delete(tempFolder, true);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }
    }
}

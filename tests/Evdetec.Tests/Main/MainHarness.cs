// Test harness of the Main tests (not a test file): runs the tray program's view models, services and
// managers under Mono as the program joins them, with the two replaceable services swapped for
// recording ones that answer like a user, a single "UI thread" that runs the program's tasks in turn,
// and stand-ins of the few WPF type names the program's classes carry in their signatures.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Evdetec.ED.Main;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels;
using Evdetec.ED.Main.ViewModels.Account;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views;
using Evdetec.Tests.DAL;
using Evdetec.UIShared;
using Evdetec.UIShared.ErrorHandling;

namespace Evdetec.Tests.Main
{
    /// <summary>
    /// Mono has no PresentationFramework. The program's classes name ResizeMode, Window and
    /// Application in signatures and in a few calls; this hands Mono an in-memory assembly that
    /// declares just those names (an Application with no windows, a Window that closes), so the classes load. No WPF code runs.
    /// </summary>
    internal static class WpfTypeNames
    {
        private static Assembly _framework;
        private static bool _installed;

        /// <summary>
        /// Must run before any class that names these types is loaded.
        /// </summary>
        public static void Install()
        {
            if (_installed)
            {
                return;
            }
            _installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                new AssemblyName(args.Name).Name == "PresentationFramework" ? Framework() : null;
        }

        private static Assembly Framework()
        {
            lock (typeof(WpfTypeNames))
            {
                if (_framework != null)
                {
                    return _framework;
                }
                AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                ModuleBuilder module = assembly.DefineDynamicModule("PresentationFramework");
                EnumBuilder resizeMode = module.DefineEnum("System.Windows.ResizeMode", TypeAttributes.Public, typeof(int));
                string[] modes = { "NoResize", "CanMinimize", "CanResize", "CanResizeWithGrip" };
                for (int i = 0; i < modes.Length; i++)
                {
                    resizeMode.DefineLiteral(modes[i], i);
                }
                resizeMode.CreateType();
                TypeBuilder window = module.DefineType("System.Windows.Window", TypeAttributes.Public, typeof(DependencyObject));
                window.DefineDefaultConstructor(MethodAttributes.Public);
                window.DefineMethod("Close", MethodAttributes.Public, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
                window.CreateType();
                TypeBuilder windows = module.DefineType("System.Windows.WindowCollection", TypeAttributes.Public, typeof(ArrayList));
                ConstructorBuilder windowsCtor = windows.DefineDefaultConstructor(MethodAttributes.Public);
                TypeBuilder application = module.DefineType("System.Windows.Application", TypeAttributes.Public, typeof(DispatcherObject));
                ConstructorBuilder applicationCtor = application.DefineDefaultConstructor(MethodAttributes.Public);
                DefineGetter(application, "Current", application, applicationCtor, true);
                DefineGetter(application, "Windows", windows, windowsCtor, false);
                windows.CreateType();
                application.CreateType();
                return _framework = assembly;
            }
        }

        /// <summary>
        /// A property whose getter returns a new instance of its type.
        /// </summary>
        private static void DefineGetter(TypeBuilder type, string name, Type propertyType, ConstructorInfo ctor, bool isStatic)
        {
            MethodAttributes attributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig | (isStatic ? MethodAttributes.Static : 0);
            MethodBuilder getter = type.DefineMethod("get_" + name, attributes, propertyType, Type.EmptyTypes);
            ILGenerator il = getter.GetILGenerator();
            il.Emit(OpCodes.Newobj, ctor);
            il.Emit(OpCodes.Ret);
            type.DefineProperty(name, PropertyAttributes.None, propertyType, null).SetGetMethod(getter);
        }
    }

    /// <summary>
    /// The program's UI thread: one thread that runs, one after another, every task scheduled on it.
    /// The program's task schedulers and its main dispatcher point here, so work the program hands to
    /// the UI (or starts from it) runs on this thread as it would in the tray program.
    /// </summary>
    internal sealed class UiThread : TaskScheduler
    {
        private readonly BlockingCollection<Task> _queue = new BlockingCollection<Task>();
        private readonly Thread _thread;
        private int _pending;

        public UiThread()
        {
            var ready = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                Dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                foreach (Task task in _queue.GetConsumingEnumerable())
                {
                    TryExecuteTask(task);
                    Interlocked.Decrement(ref _pending);
                }
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
            ready.Wait();
        }

        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Runs the action on the UI thread and waits until it and the UI work it queued are done.
        /// </summary>
        public void Run(Action action)
        {
            Task task = Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, this);
            WaitIdle();
            task.GetAwaiter().GetResult();
        }

        public void WaitIdle()
        {
            DateTime end = DateTime.UtcNow.AddSeconds(60);
            while (Volatile.Read(ref _pending) != 0)
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The UI thread did not become idle.");
                }
                Thread.Sleep(5);
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _queue.ToArray();
        }

        protected override void QueueTask(Task task)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return Thread.CurrentThread == _thread && TryExecuteTask(task);
        }
    }

    /// <summary>
    /// Records every message and answers each question as the user would: with Ok or Yes.
    /// </summary>
    public sealed class RecordingMessageBox : IMessageBoxService
    {
        private readonly List<string> _errors = new List<string>();
        private readonly List<string> _infos = new List<string>();

        public string[] Errors
        {
            get { lock (_errors) return _errors.ToArray(); }
        }

        /// <summary>
        /// Notifications and information boxes.
        /// </summary>
        public string[] Infos
        {
            get { lock (_infos) return _infos.ToArray(); }
        }

        public void Clear()
        {
            lock (_errors) _errors.Clear();
            lock (_infos) _infos.Clear();
        }

        public void ShowError(string message)
        {
            lock (_errors) _errors.Add(message);
        }

        public void ShowInformation(string message)
        {
            lock (_infos) _infos.Add(message);
        }

        public void ShowInfoWindow(string message)
        {
            ShowInformation(message);
        }

        public CustomDialogResults ShowOkCancel(string message, CustomDialogIcons icon)
        {
            ShowInformation(message);
            return CustomDialogResults.Ok;
        }

        public CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon)
        {
            ShowInformation(message);
            return CustomDialogResults.Yes;
        }

        public CustomDialogResults ShowYesNoCancel(string message, CustomDialogIcons icon)
        {
            return ShowYesNo(message, icon);
        }
    }

    /// <summary>
    /// Records the windows the program opens and lets a test act as the user in each: an answer given
    /// for a view model type runs when such a window opens. A dialog nobody answers is closed (false).
    /// It serves IUIVisualizerService through a proxy: a class of the test assembly implementing that
    /// interface could not load under Mono when xunit lists the assembly's types.
    /// </summary>
    public sealed class RecordingVisualizer : RealProxy
    {
        private readonly Dictionary<Type, Action<object>> _answers = new Dictionary<Type, Action<object>>();
        private readonly List<object> _shown = new List<object>();

        public RecordingVisualizer()
            : base(typeof(IUIVisualizerService))
        {
        }

        public string SelectedFolder { get; set; }

        public void Answer<T>(Action<T> user)
        {
            lock (_answers) _answers[typeof(T)] = viewModel => user((T)viewModel);
        }

        public void Clear()
        {
            lock (_answers) _answers.Clear();
            lock (_shown) _shown.Clear();
            SelectedFolder = null;
        }

        public object[] Shown
        {
            get { lock (_shown) return _shown.ToArray(); }
        }

        /// <summary>
        /// The last window shown with a view model of this type, or null.
        /// </summary>
        public T Last<T>() where T : class
        {
            lock (_shown) return _shown.OfType<T>().LastOrDefault();
        }

        /// <summary>
        /// Show and ShowDialog open the view model's window; the folder picker returns
        /// SelectedFolder (or cancels without it).
        /// </summary>
        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            object[] args = call.Args;
            object result = null;
            switch (call.MethodName)
            {
                case "ShowDialog":
                    var dialog = (IDialogViewModel)args[0];
                    if (!Open(dialog) || dialog.DialogSetting.DialogResult == null)
                    {
                        dialog.DialogSetting.DialogResult = false;
                    }
                    result = dialog.DialogSetting.DialogResult;
                    break;
                case "ShowSelectFolderDialog":
                    args[1] = SelectedFolder;
                    result = SelectedFolder != null;
                    break;
                default:
                    Open(args[0]);
                    break;
            }
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }

        private bool Open(object viewModel)
        {
            lock (_shown) _shown.Add(viewModel);
            Action<object> answer;
            lock (_answers)
            {
                if (!_answers.TryGetValue(viewModel.GetType(), out answer))
                {
                    return false;
                }
            }
            answer(viewModel);
            return true;
        }
    }

    /// <summary>
    /// Starts the program's parts once, as App.OnStartup joins them, against the shared stand-in
    /// server; each test class calls Start and works through MainWindow.
    /// </summary>
    public static class MainHarness
    {
        // Held as object: Mono loads the types of static fields with their class, before the WPF
        // type names are installed.
        private static object _mainWindow;
        private static object _visualizer;
        private static bool _started;

        public static ServerFixture Fixture { get; private set; }

        public static string Home { get; private set; }

        public static MainWindowViewModel MainWindow => (MainWindowViewModel)_mainWindow;

        public static RecordingMessageBox Messages { get; private set; }

        internal static UiThread Ui { get; private set; }

        public static RecordingVisualizer Visualizer => (RecordingVisualizer)_visualizer;

        /// <summary>
        /// Starts the program once and clears what the previous test left: the session, the
        /// recorded messages and the answers.
        /// </summary>
        public static void Start(ServerFixture server)
        {
            WpfTypeNames.Install();
            Restart(server);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Restart(ServerFixture server)
        {
            lock (typeof(MainHarness))
            {
                if (!_started)
                {
                    Fixture = server;
                    // Mono keeps its registry and the Documents folder under HOME.
                    Home = Path.Combine(Path.GetTempPath(), "evdetec-main-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(Home);
                    Environment.SetEnvironmentVariable("HOME", Home);
                    Environment.SetEnvironmentVariable("EFCRYPT_DONGLE", null);
                    Environment.SetEnvironmentVariable("MAPI_OUTBOX", Path.Combine(Home, "outbox.txt"));
                    _started = true;
                    StartProgram();
                }
            }
            Ui.Run(() =>
            {
                // A window a failed test left open would keep its slot in the view model service.
                foreach (object viewModel in Visualizer.Shown)
                {
                    var child = viewModel as IChildViewModel;
                    if (child != null && !child.ChildWindowSetting.IsClosed)
                    {
                        child.Close();
                    }
                    var window = viewModel as WindowViewModel;
                    if (window != null)
                    {
                        window.CloseCommand.Execute(null);
                    }
                }
                if (MainWindow.IsLogined)
                {
                    MainWindow.LogoutCommand.Execute(null);
                }
            });
            Messages.Clear();
            Visualizer.Clear();
            Environment.SetEnvironmentVariable("EFCRYPT_DONGLE", null);
        }

        /// <summary>
        /// Logs in through the tray menu's login window.
        /// </summary>
        public static void LogIn(string login, string password = ServerFixture.Password)
        {
            Visualizer.Answer<LoginViewModel>(vm =>
            {
                vm.User = login;
                vm.Password = Secure(password);
                vm.LoginCommand.Execute(null);
            });
            Ui.Run(() => MainWindow.LoginCommand.Execute(null));
        }

        /// <summary>
        /// A new confirmed account, logged in.
        /// </summary>
        public static string LogInNewUser()
        {
            string login = Fixture.RegisterConfirmed();
            LogIn(login);
            return login;
        }

        public static SecureString Secure(string text)
        {
            var result = new SecureString();
            foreach (char c in text)
            {
                result.AppendChar(c);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartProgram()
        {
            Ui = new UiThread();
            DispatcherFactory.Instance.SetMainDispatcher(Ui.Dispatcher);
            TaskSchedulerRegistry.Default.DefaultTaskScheduler = Ui;
            TaskSchedulerRegistry.Default.UITaskScheduler = Ui;

            Messages = new RecordingMessageBox();
            _visualizer = new RecordingVisualizer();
            Evdetec.ED.Main.Services.IServiceProvider provider = ApplicationServicesProvider.Instance.Provider;
            provider.MessageBoxService = Messages;
            provider.VisualizerService = (IUIVisualizerService)Visualizer.GetTransparentProxy();

            Ui.Run(() =>
            {
                MessageTranslator.Instance.Initialize();
                MainRegistry.Instance.ExceptionHandler = new Evdetec.UIShared.ErrorHandling.ExceptionHandler(new ReplaceMessageRegistrator().GetErrorMessageReplacer(), Messages);
                Permission.Instance.Initialize();
                _mainWindow = new MainWindowViewModel();
            });
        }
    }
}

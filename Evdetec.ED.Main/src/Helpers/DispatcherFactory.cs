namespace Evdetec.ED.Main.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Singleton that lets a dispatcher be injected, so code can run where Application.Current is
    /// absent.
    /// </summary>
    public class DispatcherFactory
    {
        private readonly static Lazy<DispatcherFactory> _lazy = new Lazy<DispatcherFactory>(() => new DispatcherFactory());
        private Dispatcher _currentDispatcher;

        public static DispatcherFactory Instance
        {
            get { return _lazy.Value; }
        }

        /// <summary>
        /// Получить основный потоковый диспетчер, для взаимодействия с UI
        /// </summary>
        /// <returns></returns>
        public Dispatcher GetMainDispatcher()
        {
            // An injected dispatcher wins; otherwise Application.Current must exist, or this
            // throws NullReferenceException.
            if (_currentDispatcher != null) return _currentDispatcher;
            return Application.Current.Dispatcher;
        }

        /// <summary>
        /// Установить основный потоковый диспетчер, для взаимодействия с UI
        /// </summary>
        /// <returns></returns>
        public void SetMainDispatcher(Dispatcher dispatcher)
        {
            _currentDispatcher = dispatcher;
        }
    }
}

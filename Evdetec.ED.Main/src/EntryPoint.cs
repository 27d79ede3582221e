/*
 * Starts the WPF application only if no other instance has claimed the fixed identifier; a second
 * launch returns without creating an App.
 */
using System;

namespace Evdetec.ED.Main
{
    /// <summary>
    /// Класс запуска
    /// </summary>
    public static class EntryPoint
    {
        private const string Unique = "UniqueEvdetec.ED.Main";

        [STAThread]
        public static void Main(params string[] args)
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();

                if (args.Length > 0)
                {
                    // Arguments stays untouched when no command-line arguments are given.
                    application.Arguments = args;
                }

                application.Run();

                // Runs after Run returns, once the application has shut down, and releases the
                // single-instance claim.
                SingleInstance<App>.Cleanup();
            }
        }
    }
}

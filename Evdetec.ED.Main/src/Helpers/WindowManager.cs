/*
 * Keeps one shared record of which window the application treats as its main one, and closes every
 * other open window on request.
 */
using Evdetec.ED.Main.Views;
using System;
using System.Linq;
using System.Windows;

namespace Evdetec.ED.Main.Helpers
{
    public class WindowManager
    {
        private static readonly Lazy<WindowManager> _lazy = new Lazy<WindowManager>(() => new WindowManager());
        public static WindowManager Instance
        {
            get
            {
                return _lazy.Value;
            }
        }

        private Window _currentWindow;

        public void CloseAllWindow()
        {
            var windows = Application.Current.Windows
                .Cast<Window>()
                .Where(window => window.GetType() != typeof(MainWindow));
            foreach (Window window in windows)
            {
                window.Close();
            }
        }

        public Window GetMainWindow()
        {
            // Until a window is set, or after null is set, this falls back to the application's
            // MainWindow.
            return _currentWindow ?? Application.Current.MainWindow;
        }

        public void SetMainWindow(Window window)
        {
            _currentWindow = window;
        }
    }
}

// Stand-in for the third-party library MessageBoxUtils (its WPFMessageBox, a styled WPF message
// box), which no package registry serves. It keeps the one member the program calls and hands it
// on to the standard WPF message box.
using System.Windows;

namespace MessageBoxUtils
{
    /// <summary>
    /// Shows a modal message box and returns the button the user pressed.
    /// </summary>
    public static class WPFMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}

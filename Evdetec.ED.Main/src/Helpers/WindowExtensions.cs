/*
 * Removes title-bar buttons from a WPF window by clearing the WS_MINIMIZEBOX or WS_MAXIMIZEBOX
 * bits of its Win32 style with GetWindowLong and SetWindowLong. The window needs a Win32 handle:
 * before its source is created, WindowInteropHelper.Handle is IntPtr.Zero and the calls do not
 * change the window.
 */
namespace Evdetec.ED.Main.Helpers
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    internal static class WindowExtensions
    {
        /// <summary>
        /// GWL_STYLE is the index of the window style value, the value each method reads and
        /// writes.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const long WS_MAXIMIZEBOX = 0x10000L;
        private const long WS_MINIMIZEBOX = 0x20000L;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        
        internal static void HideMaximizeButton(this Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            // The int style widens to long for the mask and is cast back; for 0x16CF0000, clearing
            // 0x10000 gives 0x16CE0000, and a negative style keeps its high bits because of sign
            // extension.
            SetWindowLong(hwnd, GWL_STYLE, (int)(value & ~WS_MAXIMIZEBOX));
        }

        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            // Both bits are cleared in one write, so 0x16CF0000 becomes 0x16CC0000.
            SetWindowLong(hwnd, GWL_STYLE, (int)(value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }

        internal static void HideMinimizeButton(this Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (int)(value & ~WS_MINIMIZEBOX));
        }
    }
}

namespace Evdetec.ED.Main.Helpers
{
    using System.Windows.Input;

    /// <summary>
    /// Sets or clears WPF's application-wide override cursor; ReturnCursor passes null, which gives
    /// every element its own cursor back.
    /// </summary>
    public static class MouseOverrideCursorHelper
    {
        public static void ReturnCursor()
        {
            SetOverrideCursor(null);
        }

        public static void SetCursor(Cursor cursor)
        {
            SetOverrideCursor(cursor);
        }

        private static void SetOverrideCursor(Cursor cursor)
        {
            Mouse.OverrideCursor = cursor;
        }
    }
}

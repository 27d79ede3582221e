namespace Evdetec.UIShared
{
    /// <summary>
    /// The button a dialog was closed with; None when it was closed without one.
    /// </summary>
    public enum CustomDialogResults
    {
        None,
        Ok,
        /// <summary>
        /// Same value as <see cref="Ok"/>: callers use both spellings.
        /// </summary>
        OK = Ok,
        Cancel,
        Yes,
        No
    }
}

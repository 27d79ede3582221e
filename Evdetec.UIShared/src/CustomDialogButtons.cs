namespace Evdetec.UIShared
{
    /// <summary>
    /// The set of buttons a dialog offers.
    /// </summary>
    public enum CustomDialogButtons
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}

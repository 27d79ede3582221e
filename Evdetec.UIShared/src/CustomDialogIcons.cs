namespace Evdetec.UIShared
{
    /// <summary>
    /// The image shown beside a dialog's message.
    /// </summary>
    public enum CustomDialogIcons
    {
        None,
        Error,
        Question,
        Information,
        Warning,
        Exclamation
    }
}

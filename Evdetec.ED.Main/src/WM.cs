namespace Evdetec.ED.Main
{
    /// <summary>
    /// Windows window messages, the message type of NativeMethods.MessageHandler.
    /// </summary>
    internal enum WM
    {
    }
}

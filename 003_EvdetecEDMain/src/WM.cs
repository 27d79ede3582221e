namespace Evdetec.ED.Main
{
    /// <summary>
    /// Windows window messages, the message type of NativeMethods.MessageHandler.
    /// </summary>
    internal enum WM
    {
        NULL = 0x0000,
        CREATE = 0x0001,
        DESTROY = 0x0002,
        MOVE = 0x0003,
        SIZE = 0x0005,
        ACTIVATE = 0x0006,
        SETFOCUS = 0x0007,
        KILLFOCUS = 0x0008,
        CLOSE = 0x0010,
        QUIT = 0x0012,
        SHOWWINDOW = 0x0018,
        COPYDATA = 0x004A,
        NCDESTROY = 0x0082,
        COMMAND = 0x0111,
        SYSCOMMAND = 0x0112,
        USER = 0x0400,
        APP = 0x8000
    }
}

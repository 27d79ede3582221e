namespace Evdetec.UIShared
{
    /// <summary>
    /// Shows messages and questions to the user. Callable from any thread; the question methods
    /// block until the user answers and return the button pressed.
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>
        /// Shows a modal error box.
        /// </summary>
        void ShowError(string message);

        /// <summary>
        /// Shows a non-blocking notification.
        /// </summary>
        void ShowInformation(string message);

        /// <summary>
        /// Shows a modal information box.
        /// </summary>
        void ShowInfoWindow(string message);

        CustomDialogResults ShowOkCancel(string message, CustomDialogIcons icon);

        CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon);

        CustomDialogResults ShowYesNoCancel(string message, CustomDialogIcons icon);
    }
}

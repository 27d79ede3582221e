namespace Evdetec.UIShared.ErrorHandling
{
    /// <summary>
    /// Maps an error text to the text shown to the user.
    /// </summary>
    public interface IErrorMessageReplacer
    {
        string GetMessage(string originalMessage);
    }
}

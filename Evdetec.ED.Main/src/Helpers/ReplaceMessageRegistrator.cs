using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Localization.Register;
using Evdetec.ED.Main.Localization.Tray;

namespace Evdetec.ED.Main.Helpers
{
    using Evdetec.UIShared.ErrorHandling;

    /// <summary>
    /// Builds the replacer that turns the English texts of the server's errors and of the data
    /// layer's connection failures into the user's language. Must run after MessageTranslator is
    /// initialized and the culture is set.
    /// </summary>
    public class ReplaceMessageRegistrator
    {
        public IErrorMessageReplacer GetErrorMessageReplacer()
        {
            var replacer = new ErrorMessageReplacer();

            // Connection failures of the data layer.
            replacer.Register("Can't connect to the server.", CryptographyStrings.NoConnectionWithServer);
            replacer.Register("The server closed the connection without a reply.", CryptographyStrings.NoConnectionWithServer);

            // err_msg texts of the server.
            replacer.Register("Invalid login or password.", MessageTranslator.Instance.GetMessage(LocalizableMessage.InvalidEmailOrPasswordError));
            replacer.Register("User not found.", LoginStrings.AccountNotFoundError);
            replacer.Register("Invalid given user state.", LoginStrings.CantLoginEmailNotValidated);
            replacer.Register("Invalid confirmation code.", LoginStrings.InvalidCustomerID);
            replacer.Register("Current password is invalid.", RegisterStrings.CurrentPasswordisInvalid);
            replacer.Register("The given file does not belong to the user.", CryptographyStrings.GivenFileDoesNotBelongUser);
            replacer.Register("The key is registered to another user.", CryptographyStrings.DongleRegisteredByAnotherUser);
            replacer.Register("A unit with this name already exists.", TrayStrings.GroupAlreadyExists);

            return replacer;
        }
    }
}

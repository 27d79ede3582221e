/*
 * Keys naming user-facing messages and dialog titles about encrypted files, USB dongles, hardware
 * keys, offline mode and login verification.
 */
using System.Resources;

namespace Evdetec.ED.Main.Helpers
{
    public enum LocalizableMessage
    {
        CantDeleteEncryptedFile,
        EncryptNotFoundDongle,
        OfflineMode,
        NoHardwareKeyInDatabase,
        GivenFileDoesNotBelongUser,
        HardwareKeyInvalid,
        DongleNotValid,
        ConfirmTitle,
        InvalidEmailOrPasswordError,
        NeedVerifyUsbKey,
        NeedLoginForVerifyUsbKey,
        ErrorTitle,
        UsbKeyUpdatedSuccessfully,
    }
}

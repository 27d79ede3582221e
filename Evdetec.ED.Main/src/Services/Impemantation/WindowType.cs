/*
 * Names the window kinds used by the services layer, such as login, settings, group manager and
 * decryption settings, with None as the zero default meaning no window.
 */
using System.Windows;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views;
using Evdetec.ED.Main.Views.Cryptography;

namespace Evdetec.ED.Main.Services.Impemantation
{
    public enum WindowType
    {
        None,
        Login,
        Register,
        Advertisement,
        GroupManager,
        ShareEncryptedFile,
        Settings,
        ForgotPassword,
        EncryptionFinish,
        DecryptionSettings,
        ChangePassword
    }
}

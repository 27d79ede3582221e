/*
 * A credentials view linked to its view model, able to clear the password.
 */
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;

namespace Evdetec.ED.Main.Views.Cryptography
{
    public interface ICredentialsView
    {
        ICredentialsViewModel ViewModel { get; set; }

        void ClearPassword();
    }
}

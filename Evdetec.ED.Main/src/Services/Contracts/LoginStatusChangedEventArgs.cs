using System;

namespace Evdetec.ED.Main.Services.Contracts
{
    /// <summary>
    /// The new login status and, after a login, the id of the user the server signed in.
    /// </summary>
    public class LoginStatusChangedEventArgs : EventArgs
    {
        public LoginStatusChangedEventArgs(LoginStatus status, string userId = null)
        {
            Status = status;
            UserId = userId;
        }

        public LoginStatus Status { get; private set; }

        public string UserId { get; private set; }

        public bool IsLogined
        {
            get { return Status == LoginStatus.Logined; }
        }
    }
}

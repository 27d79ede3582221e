using System;

namespace Evdetec.ED.Main.Services.Contracts
{
    /// <summary>
    /// Server account operations; methods that return bool report failure by returning false.
    /// </summary>
    public interface IAccountService
    {
        bool ChangePassword(string oldPassword, string newPassword);

        /// <summary>
        /// Server clock, used where the local time cannot be relied on.
        /// </summary>
        DateTime GetServerTime();

        Evdetec.DAL.Param.UserParam GetUserData(string id);

        SessionState GetSessionState();

        /// <summary>
        /// Checks if the user successfully logined into the server.
        /// </summary>
        /// <returns>true if user logined; otherwise, false.</returns>
        bool IsLoggined();

        /// <summary>
        /// On success, LoginStatusChanged is expected to fire with the new status.
        /// </summary>
        bool Login(string userName, string password);

        /// <summary>
        /// Ends the authorized session on the server.
        /// Doesn't matter if client is logged in, the method will attempt actualy log out.
        /// </summary>
        /// <returns>True if logged out; otherwise, false.</returns>
        bool Logout(bool timedOut = false);

        /// <summary>
        /// Checks if the server is availible for connection.
        /// </summary>
        /// <returns>true if server is availible; otherwise, false.</returns>
        bool Ping();

        /// <summary>
        /// A new account needs RegisterConfirm with the code that was sent before it can be used.
        /// </summary>
        bool Register(string user, string password, string region);

        bool RegisterConfirm(string user, string password, string code);

        bool RestorePassword(string user);

        /// <summary>
        /// Mean that client started a new session; server checks status to autologin the new session.
        /// </summary>
        void SessionExpired(string userName);

        /// <summary>
        /// The server check if user's credentials correct.
        /// </summary>
        /// <returns>true if provided credentials are valid; otherwise, false.</returns>
        bool VerifyCredentials(string user, string password);

        /// <summary>
        /// Raised when the status moves between Logined, Logouted and Timedout.
        /// </summary>
        event System.EventHandler<LoginStatusChangedEventArgs> LoginStatusChanged;

    }
}

namespace Evdetec.ED.Main.Services.Impemantation
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Evdetec.DAL;
    using Evdetec.DAL.Exceptions;
    using Evdetec.DAL.Links;
    using Evdetec.DAL.Param;
    using Evdetec.DAL.Requests.Params;
    using Evdetec.ED.Main.Helpers;
    using Evdetec.ED.Main.Services.Contracts;

    /// <summary>
    /// Account calls through the DAL links. The session id lives in SessionManager: Login sets it,
    /// Logout clears it. Server errors reach the caller as ErrorRequestException except where a
    /// method says otherwise.
    /// </summary>
    internal class AccountService : IAccountService
    {
        /// <summary>
        /// The desktop program's application type on the server.
        /// </summary>
        private const string DesktopAppTypeId = "1";

        public event EventHandler<LoginStatusChangedEventArgs> LoginStatusChanged;

        public bool ChangePassword(string oldPassword, string newPassword)
        {
            var link = new ChangePasswordLink(DataAccessManager.Instance.DataAccess);
            link.Execute(
                SessionManager.Instance.SessionId,
                new ChangePasswordRequestParam { OldPassword = oldPassword, NewPassword = newPassword });

            return link.Response.IsSuccessfull();
        }

        /// <summary>
        /// Local time of the server's clock. Throws when the server cannot be reached or sends no
        /// time; a time without a zone is taken as UTC.
        /// </summary>
        public DateTime GetServerTime()
        {
            var link = new GetServiceInfoLink(DataAccessManager.Instance.DataAccess);
            link.Execute(null, null);

            return DateTime.Parse(
                link.ResponseParam.Date,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
        }

        /// <summary>
        /// Returns null when the server knows no such user.
        /// </summary>
        public UserParam GetUserData(string id)
        {
            var link = new GetUserDataLink(DataAccessManager.Instance.DataAccess);
            link.Execute(SessionManager.Instance.SessionId, new GetUserDataRequestParam(id));

            return link.ResponseParam.Users == null ? null : link.ResponseParam.Users.FirstOrDefault();
        }

        /// <summary>
        /// Never throws: no session, an unknown answer or a failed request all give Invalid.
        /// </summary>
        public SessionState GetSessionState()
        {
            if (!IsLoggined())
            {
                return SessionState.Invalid;
            }

            try
            {
                var link = new GetSessionStateLink(DataAccessManager.Instance.DataAccess);
                link.Execute(SessionManager.Instance.SessionId, null);

                SessionState state;
                if (link.Response.IsSuccessfull() && Enum.TryParse(link.ResponseParam.SessionState, true, out state))
                {
                    return state;
                }
            }
            catch (Exception)
            {
            }

            return SessionState.Invalid;
        }

        public bool IsLoggined()
        {
            return SessionManager.Instance.IsLoggedIn();
        }

        public bool Login(string userName, string password)
        {
            var link = new LoginLink(DataAccessManager.Instance.DataAccess);
            link.Execute(
                null,
                new LoginRequestParam
                {
                    User = userName,
                    Password = password,
                    AppTypeId = DesktopAppTypeId,
                    AppVersion = AssemblyHelper.GetAssemblyStringVersion()
                });

            if (!link.Response.IsSuccessfull() || string.IsNullOrEmpty(link.Response.SessionId))
            {
                return false;
            }

            SessionManager.Instance.SessionId = link.Response.SessionId;
            User.Instance.UserId = link.ResponseParam.UserId;
            RaiseLoginStatusChanged(new LoginStatusChangedEventArgs(LoginStatus.Logined, link.ResponseParam.UserId));

            return true;
        }

        /// <summary>
        /// Never throws, and the local session is cleared whatever the server answers. Only a
        /// logout asked for by the user (timedOut false) raises Logouted: the exit and the time-out
        /// paths call this themselves.
        /// </summary>
        public bool Logout(bool timedOut = false)
        {
            bool result = false;
            try
            {
                var link = new LogoutLink(DataAccessManager.Instance.DataAccess);
                link.Execute(SessionManager.Instance.SessionId, null);
                result = link.Response.IsSuccessfull();
            }
            catch (Exception)
            {
            }

            SessionManager.Instance.SessionId = null;
            User.Instance.UserId = null;

            if (!timedOut)
            {
                RaiseLoginStatusChanged(new LoginStatusChangedEventArgs(LoginStatus.Logouted));
            }

            return result;
        }

        /// <summary>
        /// Never throws: false on any failure.
        /// </summary>
        public bool Ping()
        {
            try
            {
                var link = new GetServiceInfoLink(DataAccessManager.Instance.DataAccess);
                link.Execute(null, null);

                return link.Response.IsSuccessfull();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Register(string user, string password, string region)
        {
            var link = new RegisterLink(DataAccessManager.Instance.DataAccess);
            link.Execute(
                null,
                new RegisterRequestParam
                {
                    User = user,
                    Password = password,
                    RegionId = region,
                    OS = Environment.OSVersion.ToString(),
                    LanguageId = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
                });

            return link.Response.IsSuccessfull();
        }

        public bool RegisterConfirm(string user, string password, string code)
        {
            var link = new RegisterConfirmLink(DataAccessManager.Instance.DataAccess);
            link.Execute(null, new RegisterConfirmRequestParam { User = user, Password = password, Passcode = code });

            return link.Response.IsSuccessfull();
        }

        public bool RestorePassword(string user)
        {
            var link = new RestorePasswordLink(DataAccessManager.Instance.DataAccess);
            link.Execute(null, new RestorePasswordRequestParam { UserLogin = user });

            return link.Response.IsSuccessfull();
        }

        /// <summary>
        /// The session could not be renewed: the user is told it timed out.
        /// </summary>
        public void SessionExpired(string userName)
        {
            RaiseLoginStatusChanged(new LoginStatusChangedEventArgs(LoginStatus.Timedout));
        }

        /// <summary>
        /// A refusal by the server gives false; a failed connection throws.
        /// </summary>
        public bool VerifyCredentials(string user, string password)
        {
            try
            {
                var link = new VerifyCredentialsLink(DataAccessManager.Instance.DataAccess);
                link.Execute(null, new VerifyCredentialsRequestParam { UserLogin = user, Password = password });

                string isValid = link.ResponseParam.IsValid;
                return link.Response.IsSuccessfull() && (isValid == "1" || string.Equals(isValid, "true", StringComparison.OrdinalIgnoreCase));
            }
            catch (ErrorRequestException)
            {
                return false;
            }
        }

        private void RaiseLoginStatusChanged(LoginStatusChangedEventArgs args)
        {
            EventHandler<LoginStatusChangedEventArgs> handler = LoginStatusChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}

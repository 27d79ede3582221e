using System;
using Evdetec.DAL;
using Evdetec.DAL.Links;
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Transport.SSL;
using Evdetec.Server;
using Xunit;

namespace Evdetec.Tests.DAL
{
    /// <summary>
    /// Tests that talk to the stand-in server share one server per run.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
        public const string Name = "Stand-in server";
    }

    /// <summary>
    /// Starts the stand-in server on a free port and points DataAccessManager at it over TLS.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string Password = "Secret-1";

        public ServerFixture()
        {
            Server = new StandInServer();
            Server.Start();
            DataAccessManager.Instance.Initialize(new SSLTransportFactory { Server = "127.0.0.1", Port = Server.Port });
        }

        public StandInServer Server { get; private set; }

        /// <summary>
        /// A new unique login, e.g. for a user that is only registered.
        /// </summary>
        public static string NewLogin()
        {
            return "user" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
        }

        /// <summary>
        /// Registers a fresh account without confirming it.
        /// </summary>
        public string Register()
        {
            string login = NewLogin();
            new RegisterLink(DataAccessManager.Instance.DataAccess).Execute(null, new RegisterRequestParam
            {
                User = login, Password = Password, RegionId = "4", LanguageId = "en", LicenseTypeId = "1", RoleId = "2", OS = "Linux"
            });
            return login;
        }

        /// <summary>
        /// Registers and confirms a fresh account with the code the server "e-mailed".
        /// </summary>
        public string RegisterConfirmed()
        {
            string login = Register();
            new RegisterConfirmLink(DataAccessManager.Instance.DataAccess).Execute(null, new RegisterConfirmRequestParam
            {
                User = login, Password = Password, Passcode = Server.GetMailedText(login)
            });
            return login;
        }

        /// <summary>
        /// Logs in and makes the session current for the models.
        /// </summary>
        public void Login(string login)
        {
            var link = new LoginLink(DataAccessManager.Instance.DataAccess);
            link.Execute(null, new LoginRequestParam { User = login, Password = Password, AppTypeId = "1", AppVersion = "1.0" });
            SessionManager.Instance.SessionId = link.Response.SessionId;
        }

        /// <summary>
        /// A fresh, confirmed and logged-in account; returns its login.
        /// </summary>
        public string LoginNewUser()
        {
            string login = RegisterConfirmed();
            Login(login);
            return login;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}

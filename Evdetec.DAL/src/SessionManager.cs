/*
 * Keeps the current session id in one lazily created, process-wide instance. The models send
 * SessionId with each request, and IsLoggedIn only tests that it is non-empty.
 */
using System;

namespace Evdetec.DAL
{
    public class SessionManager
    {
        #region Singleton

        private static readonly Lazy<SessionManager> _lazy =
            new Lazy<SessionManager>(() => new SessionManager());

        public static SessionManager Instance
        {
            get
            {
                return _lazy.Value;
            }
        }

        #endregion

        public string SessionId { get; set; }

        #region Methods

        public bool IsLoggedIn()
        {
            return !String.IsNullOrEmpty(SessionId);
        }

        #endregion
    }
}

/*
 * Sends logout with the base RequestParam under the session id passed to Execute; the reply is a
 * plain ResponseParam.
 */
using Evdetec.DAL.Requests;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Closes the session.
    /// </summary>
    public class LogoutLink : Link<RequestParam, ResponseParam>
    {
        public LogoutLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Execute copies this into the request envelope.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.Logout;
            }
        }
    }
}

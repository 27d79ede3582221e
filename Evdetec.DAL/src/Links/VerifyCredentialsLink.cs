/*
 * Sends verify_credentials; any err_msg in the reply becomes an ErrorRequestException thrown from
 * Execute.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Checks a login and password pair.
    /// </summary>
    public class VerifyCredentialsLink : Link<VerifyCredentialsRequestParam, ResponseParam>
    {
        public VerifyCredentialsLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Taken from Commands so that the string matches the server.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.VerifyCredentials;
            }
        }
    }
}

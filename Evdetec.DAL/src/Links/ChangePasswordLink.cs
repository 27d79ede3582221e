/*
 * Sends change_password under the session id given to Execute; an err_msg in the reply surfaces as
 * ErrorRequestException.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Changes the password of the session user.
    /// </summary>
    public class ChangePasswordLink : Link<ChangePasswordRequestParam, ResponseParam>
    {
        public ChangePasswordLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Taken from Commands so that the wire string is defined in only one place.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.ChangePassword;
            }
        }
    }
}

/*
 * Sends get_session_state using the base RequestParam and reads the reply into
 * GetSessionStateResponseParam.
 */
using Evdetec.DAL.Requests;
using Evdetec.DAL.Responses.Params;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads the state of the session.
    /// </summary>
    public class GetSessionStateLink : Link<RequestParam, GetSessionStateResponseParam>
    {
        public GetSessionStateLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Comes from Commands, like the command of every other link.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetSessionState;
            }
        }
    }
}

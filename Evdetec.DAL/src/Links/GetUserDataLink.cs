/*
 * Sends get_user_data with a GetUserDataRequestParam; any err_msg in the reply is thrown as
 * ErrorRequestException.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads the data of one user.
    /// </summary>
    public class GetUserDataLink : Link<GetUserDataRequestParam, ResponseParam>
    {
        public GetUserDataLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Execute reads this to fill request_cmd.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetUserData;
            }
        }
    }
}

/*
 * Sends update_user_data with an UpdateUserDataRequestParam and keeps the reply as the plain
 * ResponseParam.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Overwrites user data.
    /// </summary>
    public class UpdateUserDataLink : Link<UpdateUserDataRequestParam, ResponseParam>
    {
        public UpdateUserDataLink(DataAccess dataAccess)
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
                return Commands.UpdateUserData;
            }
        }
    }
}

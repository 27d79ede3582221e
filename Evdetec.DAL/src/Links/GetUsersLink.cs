/*
 * Sends get_users with the filter and paging held in GetUsersRequestParam; the reply lands in the
 * plain ResponseParam.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads a filtered page of users.
    /// </summary>
    public class GetUsersLink : Link<GetUsersRequestParam, ResponseParam>
    {
        public GetUsersLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Shared with the server through the Commands constant.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetUsers;
            }
        }
    }
}

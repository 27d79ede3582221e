using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Has a new password sent to the user.
    /// </summary>
    public class RestorePasswordLink : Link<RestorePasswordRequestParam, ResponseParam>
    {
        public RestorePasswordLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.RestorePassword;
            }
        }
    }
}

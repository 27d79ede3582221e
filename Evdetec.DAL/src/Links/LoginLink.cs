using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses.Params;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Opens a session; the reply envelope carries its id.
    /// </summary>
    public class LoginLink : Link<LoginRequestParam, LoginResponseParam>
    {
        public LoginLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.Login;
            }
        }
    }
}

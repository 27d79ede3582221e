using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses.Params;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Registers an account that waits for its confirmation code.
    /// </summary>
    public class RegisterLink : Link<RegisterRequestParam, RegisterResponseParam>
    {
        public RegisterLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.Register;
            }
        }
    }
}

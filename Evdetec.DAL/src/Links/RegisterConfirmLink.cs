using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Confirms a registration with the code sent by e-mail.
    /// </summary>
    public class RegisterConfirmLink : Link<RegisterConfirmRequestParam, ResponseParam>
    {
        public RegisterConfirmLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.RegisterConfirm;
            }
        }
    }
}

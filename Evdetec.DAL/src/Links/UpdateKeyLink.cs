using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Binds a dongle to the user's key record.
    /// </summary>
    public class UpdateKeyLink : Link<UpdateKeyRequestParam, ResponseParam>
    {
        public UpdateKeyLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.UpdateKey;
            }
        }
    }
}

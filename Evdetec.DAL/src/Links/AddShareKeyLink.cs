using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Shares a file key with users and units.
    /// </summary>
    public class AddShareKeyLink : Link<AddShareKeyRequestParam, ResponseParam>
    {
        public AddShareKeyLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.AddShareKey;
            }
        }
    }
}

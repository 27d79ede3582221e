using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Stops sharing a file key with users and units.
    /// </summary>
    public class DeleteShareKeyLink : Link<DeleteShareKeyRequestParam, ResponseParam>
    {
        public DeleteShareKeyLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.DeleteShareKey;
            }
        }
    }
}

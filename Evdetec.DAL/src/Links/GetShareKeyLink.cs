using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads whom a file key is shared with.
    /// </summary>
    public class GetShareKeyLink : Link<GetShareKeyRequestParam, ResponseParam>
    {
        public GetShareKeyLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.GetShareKey;
            }
        }
    }
}

using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads the list of regions; needs no session.
    /// </summary>
    public class GetRegionLink : Link<GetRegionRequestParam, ResponseParam>
    {
        public GetRegionLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.GetRegion;
            }
        }
    }
}

using Evdetec.DAL.Requests;
using Evdetec.DAL.Responses.Params;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads the server time and version; needs no session.
    /// </summary>
    public class GetServiceInfoLink : Link<RequestParam, GetServiceInfoResponseParam>
    {
        public GetServiceInfoLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.GetServiceInfo;
            }
        }
    }
}

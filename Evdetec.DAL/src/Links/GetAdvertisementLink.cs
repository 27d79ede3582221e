/*
 * Reads advertisements through get_advertisement, using its own request param type, unlike the
 * add, update and delete links.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads a page of advertisements.
    /// </summary>
    public class GetAdvertisementLink : Link<GetAdvertisementRequestParam, ResponseParam>
    {
        public GetAdvertisementLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Execute copies this into request_cmd on each call.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetAdvertisement;
            }
        }
    }
}

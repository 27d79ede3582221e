/*
 * Binds add_advertisement to the advertisement param it shares with the update and delete links,
 * and reads the reply into the plain ResponseParam.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Adds advertisements.
    /// </summary>
    public class AddAdvertisementLink : Link<AddUpdateDelAdvertisementRequestParam, ResponseParam>
    {
        public AddAdvertisementLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Execute puts this string into request_cmd each time it builds a request.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.AddAdvertisement;
            }
        }
    }
}

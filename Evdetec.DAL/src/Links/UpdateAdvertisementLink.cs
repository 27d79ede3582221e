/*
 * Sends update_advertisement with the param type it shares with the add and delete links, so only
 * this command selects the update.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Updates advertisements by id.
    /// </summary>
    public class UpdateAdvertisementLink : Link<AddUpdateDelAdvertisementRequestParam, ResponseParam>
    {
        public UpdateAdvertisementLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Swapping in another advertisement command would still compile and would change the
        /// action.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.UpdateAdvertisement;
            }
        }
    }
}

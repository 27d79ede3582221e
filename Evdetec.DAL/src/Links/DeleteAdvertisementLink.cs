/*
 * Sends delete_advertisement with the same param type as the add and update links; Command is the
 * only thing that differs between the three.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Deletes advertisements by id.
    /// </summary>
    public class DeleteAdvertisementLink : Link<AddUpdateDelAdvertisementRequestParam, ResponseParam>
    {
        public DeleteAdvertisementLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Pointing this at another advertisement command would change the action without a compile
        /// error, because the param type fits all three.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.DeleteAdvertisement;
            }
        }
    }
}

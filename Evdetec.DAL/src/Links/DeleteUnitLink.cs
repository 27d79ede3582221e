/*
 * Sends delete_unit with a DeleteUnitRequestParam; server errors come back as
 * ErrorRequestException from Execute.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Deletes a unit by name.
    /// </summary>
    public class DeleteUnitLink : Link<DeleteUnitRequestParam, ResponseParam>
    {
        public DeleteUnitLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Taken from Commands so that the wire name is shared.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.DeleteUnit;
            }
        }
    }
}

/*
 * Sends update_unit with an UpdateUnitRequestParam; errors surface from Execute as
 * ErrorRequestException.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Renames a unit and replaces its members.
    /// </summary>
    public class UpdateUnitLink : Link<UpdateUnitRequestParam, ResponseParam>
    {
        public UpdateUnitLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Read by Execute each time a request is built.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.UpdateUnit;
            }
        }
    }
}

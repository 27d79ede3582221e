/*
 * Sends add_unit with an AddUnitRequestParam and keeps the reply in the base ResponseParam.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Adds a unit (group) with its members.
    /// </summary>
    public class AddUnitLink : Link<AddUnitRequestParam, ResponseParam>
    {
        public AddUnitLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Execute reads this on each call to fill the request envelope.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.AddUnit;
            }
        }
    }
}

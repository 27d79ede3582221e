using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads units by id, by name or a page of them.
    /// </summary>
    public class GetUnitLink : Link<GetUnitRequestParam, ResponseParam>
    {
        public GetUnitLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.GetUnit;
            }
        }
    }
}

using Evdetec.Communication.RequestData;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads a page of the logins the user can share with.
    /// </summary>
    public class GetContactLink : Link<GetContactRequestData, ResponseParam>
    {
        public GetContactLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        protected override string Command
        {
            get
            {
                return Commands.GetContact;
            }
        }
    }
}

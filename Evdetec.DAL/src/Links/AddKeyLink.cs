/*
 * Binds add_key to AddKeyRequestParam; the reply comes back as the plain ResponseParam.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Adds a key record.
    /// </summary>
    public class AddKeyLink : Link<AddKeyRequestParam, ResponseParam>
    {
        public AddKeyLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// The string must match the server's command name exactly.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.AddKey;
            }
        }
    }
}

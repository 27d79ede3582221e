/*
 * Sends get_key; CryptographyModel.GetKeys reads the Keys of the reply or falls back to an empty
 * array.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads key records.
    /// </summary>
    public class GetKeyLink : Link<GetKeyRequestParam, ResponseParam>
    {
        public GetKeyLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// The string the server expects for key reads.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetKey;
            }
        }
    }
}

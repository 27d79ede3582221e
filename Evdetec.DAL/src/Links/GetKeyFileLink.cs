/*
 * Sends get_key_file with a GetKeyFileRequestParam; the reply is kept as the plain ResponseParam.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads the key of an encrypted file.
    /// </summary>
    public class GetKeyFileLink : Link<GetKeyFileRequestParam, ResponseParam>
    {
        public GetKeyFileLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Read by Execute each time it builds a request.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetKeyFile;
            }
        }
    }
}

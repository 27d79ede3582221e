/*
 * Sends add_key_file for CryptographyModel.AddKeyFile, which reads the new name and data key of
 * the first file in the reply.
 */
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Registers encrypted files and gets their keys.
    /// </summary>
    public class AddKeyFileLink : Link<AddKeyFileRequestParam, ResponseParam>
    {
        public AddKeyFileLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// Read by Link.Execute when it builds the request envelope.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.AddKeyFile;
            }
        }
    }
}

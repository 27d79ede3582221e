/*
 * Asks for one user's data by the id_user key.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class GetUserDataRequestParam : RequestParam
    {
        /// <summary>
        /// The only constructor takes the user id, so there is no parameterless one; the value is
        /// stored as is, including null.
        /// </summary>
        public GetUserDataRequestParam(string id)
        {
            this.UserId = id;
        }

        [DataMember(Name = "id_user")]
        public string UserId { get; set; }
    }
}

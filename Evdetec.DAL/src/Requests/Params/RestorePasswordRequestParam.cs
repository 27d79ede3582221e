/*
 * Carries only the user's login; no password or code is sent in this payload.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class RestorePasswordRequestParam : RequestParam
    {
        [DataMember(Name = "user_login")]
        public string UserLogin { get; set; }
    }
}

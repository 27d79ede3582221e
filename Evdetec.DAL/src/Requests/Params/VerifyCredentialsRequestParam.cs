/*
 * Sends a login and password pair under the same user_login and user_pas keys as
 * LoginRequestParam, without the app type fields.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class VerifyCredentialsRequestParam : RequestParam
    {
        [DataMember(Name = "user_login")]
        public string UserLogin { get; set; }

        [DataMember(Name = "user_pas")]
        public string Password { get; set; }
    }
}

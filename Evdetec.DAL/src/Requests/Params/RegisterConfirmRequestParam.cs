/*
 * Sends the confirmation code (conf_code_user) with the same user_login and user_pas keys that
 * RegisterRequestParam uses.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class RegisterConfirmRequestParam : RequestParam
    {
        [DataMember(Name = "conf_code_user")]
        public string Passcode { get; set; }

        [DataMember(Name = "user_pas")]
        public string Password { get; set; }

        [DataMember(Name = "user_login")]
        public string User { get; set; }
    }
}

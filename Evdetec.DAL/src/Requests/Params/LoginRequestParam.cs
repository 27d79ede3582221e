/*
 * Login payload: the app type id and version, plus login and password strings.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class LoginRequestParam : RequestParam
    {
        [DataMember(Name = "id_app_type")]
        public string AppTypeId { get; set; }

        [DataMember(Name = "version_app_type")]
        public string AppVersion { get; set; }

        [DataMember(Name = "user_pas")]
        public string Password { get; set; }

        /// <summary>
        /// User holds the login name under user_login, as in the other payloads here; it is a
        /// string, not a user object.
        /// </summary>
        [DataMember(Name = "user_login")]
        public string User { get; set; }

    }
}

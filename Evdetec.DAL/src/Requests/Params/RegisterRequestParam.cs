/*
 * Registration payload: login, password, role, license type, region, language and OS, each as a
 * string.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class RegisterRequestParam : RequestParam
    {
        [DataMember (Name = "id_language")]
        public string LanguageId { get; set; }

        [DataMember(Name = "id_license_type")]
        public string LicenseTypeId { get; set; }

        [DataMember(Name = "user_pas")]
        public string Password { get; set; }

        [DataMember(Name = "id_region")]
        public string RegionId { get; set; }

        /// <summary>
        /// RoleId maps to id_user_role, the key that GetUsersRequestParam and UserParam name
        /// UserRoleId.
        /// </summary>
        [DataMember(Name = "id_user_role")]
        public string RoleId { get; set; }

        [DataMember(Name = "user_login")]
        public string User { get; set; }

        /// <summary>
        /// reg_os is also the key UserParam reads into OS.
        /// </summary>
        [DataMember(Name = "reg_os")]
        public string OS { get; set; }
    }
}

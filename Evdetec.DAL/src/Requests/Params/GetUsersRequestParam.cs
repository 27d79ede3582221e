/*
 * Query payload for user lists. It has optional string filters for company name, license ttl,
 * memory value, user id, login, role, state and valid date, and inherits RequestParam's limit,
 * offset and sort fields for paging.
 */
using System.Runtime.Serialization;
using Evdetec.DAL;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class GetUsersRequestParam : RequestParam
    {
        [DataMember(Name = "name_company")]
        public string CompanyName { get; set; }

        /// <summary>
        /// DueTo is sent under ttl_license, which UserParam exposes as TtlLicense.
        /// </summary>
        [DataMember(Name = "ttl_license")]
        public string DueTo { get; set; }

        [DataMember(Name = "mem_value")]
        public string MemoryValue { get; set; }

        [DataMember(Name = "id_user")]
        public string UserId { get; set; }

        [DataMember(Name = "user_login")]
        public string UserLogin { get; set; }

        [DataMember(Name = "id_user_role")]
        public string UserRoleId { get; set; }

        [DataMember(Name = "id_user_state")]
        public string UserStateId { get; set; }

        [DataMember(Name = "valid_date")]
        public string ValidDate { get; set; }
    }
}

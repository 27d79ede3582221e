/*
 * Broadest user record in these payloads, combining company, license, registration, role, state
 * and key fields in one flat contract, plus a nested Keys array of DongleParam. It is reused by
 * the unit, share-key, key lookup and user-update payloads, so any member not set by the caller
 * stays null. Every scalar is a string, so values such as reg_time, valid_date and ttl_license are
 * not parsed here.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [AppendToSerializator]
    public class UserParam
    {
        [DataMember(Name = "id_company")]
        public string CompanyId { get; set; }

        [DataMember(Name = "name_company")]
        public string CompanyName { get; set; }

        [DataMember(Name = "data_key")]
        public string DataKey { get; set; }

        [DataMember(Name = "id_developer")]
        public string DeveloperId { get; set; }

        [DataMember(Name = "id_key")]
        public string KeyId { get; set; }

        [DataMember(Name = "id_key_type")]
        public string KeyTypeId { get; set; }

        /// <summary>
        /// The nested keys use the same JSON names as this class's own key fields, so key data can
        /// appear both flattened here and inside this array.
        /// </summary>
        [DataMember(Name = "key")]
        public DongleParam[] Keys { get; set; }

        [DataMember(Name = "id_license_type")]
        public string LicenseTypeId { get; set; }

        [DataMember(Name = "mem_value")]
        public string MemoryValue { get; set; }

        /// <summary>
        /// OS is sent as reg_os, the key RegisterRequestParam also uses.
        /// </summary>
        [DataMember(Name = "reg_os")]
        public string OS { get; set; }

        [DataMember(Name = "id_product")]
        public string ProductId { get; set; }

        [DataMember(Name = "reg_time")]
        public string RegTime { get; set; }

        [DataMember(Name = "id_region")]
        public string RegionId { get; set; }

        [DataMember(Name = "serial")]
        public string Serial { get; set; }       

        [DataMember(Name = "start_use_product")]
        public string StartUseProduct { get; set; }

        [DataMember(Name = "stop_encrypt")]
        public string StopEncrypt { get; set; }

        /// <summary>
        /// TtlLicense (ttl_license) and ValidDate (valid_date) are separate keys;
        /// GetUsersRequestParam sends the same two keys as DueTo and ValidDate.
        /// </summary>
        [DataMember(Name = "ttl_license")]
        public string TtlLicense { get; set; }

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

        /// <summary>
        /// ValidHardwareDate goes out under ttl, matching DongleParam; the C# name does not appear
        /// in the serialized form.
        /// </summary>
        [DataMember(Name = "ttl")]
        public string ValidHardwareDate { get; set; }

        [DataMember(Name = "valid_key")]
        public string ValidKey { get; set; }
    }
}

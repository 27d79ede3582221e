/*
 * Data contract for one key record, sent as an array by UpdateKeyRequestParam and nested in
 * UserParam.Keys. Every member is a string, and each JSON key here also appears on UserParam
 * itself, so the same key data can be sent either flat on a user or inside this nested array.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    [DataContract]
    public class DongleParam
    {
        [DataMember(Name = "data_key")]
        public string DataKey { get; set; }

        [DataMember(Name = "id_developer")]
        public string DeveloperId { get; set; }

        [DataMember(Name = "id_key")]
        public string KeyId { get; set; }

        [DataMember(Name = "id_key_type")]
        public string KeyTypeId { get; set; }

        [DataMember(Name = "mem_value")]
        public string MemoryValue { get; set; }

        [DataMember(Name = "id_product")]
        public string ProductId { get; set; }

        [DataMember(Name = "serial")]
        public string Serial { get; set; }

        [DataMember(Name = "id_user")]
        public string UserId { get; set; }

        [DataMember(Name = "user_login")]
        public string UserLogin { get; set; }

        /// <summary>
        /// ValidHardwareDate goes out under ttl rather than a date-named key, and it stays an
        /// unparsed string.
        /// </summary>
        [DataMember(Name = "ttl")]
        public string ValidHardwareDate { get; set; }

        /// <summary>
        /// Sent as text; nothing here places a rule on its values.
        /// </summary>
        [DataMember(Name = "valid_key")]
        public string ValidKey { get; set; }
    }
}

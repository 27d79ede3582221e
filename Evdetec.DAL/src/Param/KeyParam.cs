using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    /// <summary>
    /// Strongly-typed parameter for keys
    /// </summary>
    [DataContract]
    public class KeyParam
    {
        /// <summary>
        /// Data key
        /// </summary>
        [DataMember(Name = "data_key")]
        public string DataKey { get; set; }

        /// <summary>
        /// Initialization vector
        /// </summary>
        [DataMember(Name = "init_vector")]
        public string InitVector { get; set; }

        /// <summary>
        /// Key id
        /// </summary>
        [DataMember(Name = "id_key")]
        public string KeyId { get; set; }

        /// <summary>
        /// Key type id
        /// </summary>
        [DataMember(Name = "id_key_type")]
        public string KeyTypeId { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        [DataMember(Name = "id_user")]
        public string UserId { get; set; }
    }
}

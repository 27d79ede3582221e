/*
 * Per-file record used in the share-key add, get and delete payloads. Besides the file's naming
 * and encryption fields, it carries err_msg and item_result strings and nested unit and user
 * arrays. The KnownType attributes register UnitParam and UserParam with the data contract
 * serializer for those arrays.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [KnownType(typeof(UserParam))]
    [KnownType(typeof(UnitParam))]
    [AppendToSerializator]
    public class FileParam
    {
        [DataMember(Name = "data_key")]
        public string DataKey { get; set; }

        /// <summary>
        /// ErrorMessage and ItemResult are plain strings; nothing here gives them a format or a set
        /// of values.
        /// </summary>
        [DataMember(Name = "err_msg")]
        public string ErrorMessage { get; set; }

        [DataMember(Name = "init_vector")]
        public string InitVector { get; set; }

        [DataMember(Name = "item_result")]
        public string ItemResult { get; set; }

        [DataMember(Name = "id_key_type")]
        public string KeyTypeId { get; set; }

        /// <summary>
        /// Serialized as file_name, the key FileCredentialsParam uses for EncryptedFileName.
        /// </summary>
        [DataMember(Name = "file_name")]
        public string NewFileName { get; set; }

        [DataMember(Name = "original_file_name")]
        public string OriginalFileName { get; set; }

        [DataMember(Name = "ttl_encrypt")]
        public string ShareLimitTime { get; set; }

        [DataMember(Name = "unit")]
        public UnitParam[] Units { get; set; }

        [DataMember(Name = "user_data")]
        public UserParam[] Users { get; set; }
    }
}

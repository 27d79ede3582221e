/*
 * Describes one encrypted file for AddKeyFileRequestParam and GetKeyFileRequestParam: its stored
 * name, initialization vector, original name and ttl_encrypt value, all as strings.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [AppendToSerializator]
    public class FileCredentialsParam
    {
        /// <summary>
        /// The JSON key is file_name, the same key FileParam uses for NewFileName.
        /// </summary>
        [DataMember(Name = "file_name")]
        public string EncryptedFileName { get; set; }

        [DataMember(Name = "init_vector")]
        public string InitVector { get; set; }

        [DataMember(Name = "original_file_name")]
        public string OriginalFileName { get; set; }

        [DataMember(Name = "ttl_encrypt")]
        public string ShareLimitTime { get; set; }
    }
}

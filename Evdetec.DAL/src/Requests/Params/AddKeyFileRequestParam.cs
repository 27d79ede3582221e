/*
 * Request payload that registers encrypted files for a key: a FileCredentialsParam array plus
 * filesharing type and key type ids as strings, on top of RequestParam's paging fields.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class AddKeyFileRequestParam : RequestParam
    {
        [DataMember(Name = "file")]
        public FileCredentialsParam[] Files { get; set; }

        [DataMember(Name = "id_filesharing_type")]
        public string FilesharingTypeId { get; set; }

        [DataMember(Name = "id_key_type")]
        public string KeyTypeId { get; set; }
    }
}

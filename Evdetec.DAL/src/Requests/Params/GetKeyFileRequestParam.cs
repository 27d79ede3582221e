/*
 * Requests key files by a FileCredentialsParam array under file; KnownType registers that element
 * type with the data contract serializer.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [KnownType(typeof(FileCredentialsParam))]
    [AppendToSerializator]
    public class GetKeyFileRequestParam : RequestParam
    {
        [DataMember(Name = "file")]
        public FileCredentialsParam[] Files { get; set; }
    }
}

/*
 * Passes a FileParam array under file, with no top-level unit or user lists.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class GetShareKeyRequestParam : RequestParam
    {
        [DataMember(Name = "file")]
        public FileParam[] Files { get; set; }
    }
}

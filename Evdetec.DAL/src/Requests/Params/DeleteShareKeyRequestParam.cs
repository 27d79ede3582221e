/*
 * Has the same members and JSON keys as AddShareKeyRequestParam (file, unit and user_data arrays),
 * so the two payloads differ only in type, not in shape.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;
using Evdetec.DAL.Param;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class DeleteShareKeyRequestParam : RequestParam
    {
        [DataMember(Name = "file")]
        public FileParam[] Files { get; set; }

        [DataMember(Name = "unit")]
        public UnitParam[] Units { get; set; }

        [DataMember(Name = "user_data")]
        public UserParam[] Users { get; set; }
    }
}

/*
 * Share-key add payload with file, unit and user arrays side by side; each FileParam can itself
 * hold units and users, so those arrays can appear both here and inside each file.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class AddShareKeyRequestParam : RequestParam
    {
        [DataMember(Name = "file")]
        public FileParam[] Files { get; set; }

        [DataMember(Name = "unit")]
        public UnitParam[] Units { get; set; }

        [DataMember(Name = "user_data")]
        public UserParam[] Users { get; set; }
    }
}

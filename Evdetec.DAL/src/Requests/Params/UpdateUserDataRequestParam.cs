/*
 * Sends one or more UserParam records under user_data, the key other payloads here also use for
 * user arrays.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class UpdateUserDataRequestParam : RequestParam
    {
        [DataMember(Name = "user_data")]
        public UserParam[] Users { get; set; }
    }
}

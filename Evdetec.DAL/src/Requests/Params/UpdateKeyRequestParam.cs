/*
 * Sends an array of DongleParam key records under key, the same key UserParam uses for its nested
 * keys.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;
using Evdetec.DAL.Param;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class UpdateKeyRequestParam : RequestParam
    {
        [DataMember(Name = "key")]
        public DongleParam[] Keys { get; set; }
    }
}

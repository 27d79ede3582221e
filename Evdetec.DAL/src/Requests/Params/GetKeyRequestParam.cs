/*
 * Key lookup payload with a key id, a key type, a memory value and a user array.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class GetKeyRequestParam : RequestParam
    {
        [DataMember(Name = "id_key")]
        public string Id { get; set; }

        /// <summary>
        /// Serialized as memory_value, unlike the mem_value key that DongleParam, UserParam and
        /// AddKeyRequestParam use for MemoryValue.
        /// </summary>
        [DataMember(Name = "memory_value")]
        public string MemoryValue { get; set; }

        [DataMember(Name = "id_key_type")]
        public string TypeId { get; set; }

        [DataMember(Name = "user_data")]
        public UserParam[] Users { get; set; }
    }
}

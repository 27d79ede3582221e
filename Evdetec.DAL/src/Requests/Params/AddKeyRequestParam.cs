/*
 * Request payload for adding a key. It sends the same key fields as DongleParam (data_key,
 * id_developer, mem_value, id_product, serial, id_key_type, id_user and user_login) flat at the
 * top level, plus a secret_word string.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class AddKeyRequestParam : RequestParam
    {

        [DataMember(Name = "data_key")]
        public string DataKey { get; set; }

        [DataMember(Name = "id_developer")]
        public string DeveloperId { get; set; }

        [DataMember(Name = "mem_value")]
        public string MemoryValue { get; set; }

        [DataMember(Name = "id_product")]
        public string ProductId { get; set; }

        [DataMember(Name = "serial")]
        public string Serial { get; set; }

        /// <summary>
        /// TypeId is the C# name for id_key_type, which DongleParam and UserParam call KeyTypeId.
        /// </summary>
        [DataMember(Name = "id_key_type")]
        public string TypeId { get; set; }

        [DataMember(Name = "id_user")]
        public string UserId { get; set; }

        [DataMember(Name = "user_login")]
        public string UserLogin { get; set; }

        [DataMember(Name = "secret_word")]
        public string SecretWord { get; set; }
    }
}

/*
 * Sends one ttl string, the same key AdvertisementParam uses for its DueTo.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class GetAdvertisementRequestParam : RequestParam
    {
        [DataMember(Name = "ttl")]
        public string DueTo { get; set; }
    }
}

/*
 * Wraps an AdvertisementParam array under the key advertisement; the class has no field that
 * selects add, update or delete.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;
using Evdetec.DAL.Param;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class AddUpdateDelAdvertisementRequestParam : RequestParam
    {
        [DataMember(Name = "advertisement")]
        public AdvertisementParam[] Advertisements { get; set; }
    }
}

/*
 * Request payload that carries a tree of app types, each holding license types that hold features,
 * beside RequestParam's paging fields.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Requests;
using Evdetec.DAL.Param;

namespace Evdetec.Communication.RequestData
{
    [DataContract]
    public class UpdateFeatureProductRequestData : RequestParam
    {
        [DataMember(Name = "app_type")]
        public AppTypeData[] AppTypes { get; set; }
    }
}

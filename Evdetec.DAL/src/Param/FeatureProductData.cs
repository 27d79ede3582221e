/*
 * Wraps the app type array under the key app_type, the same shape UpdateFeatureProductRequestData
 * sends.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [KnownType(typeof(AppTypeData))]
    public class FeatureProductData
    {
        [DataMember(Name = "app_type")]
        public AppTypeData[] AppTypes { get; set; }
    }
}

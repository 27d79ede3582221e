/*
 * Middle level of the app type tree: a license type id with the features under it; Features stays
 * null unless it is set or read in.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [KnownType(typeof(FeatureData))]
    public class LicenseTypeData
    {
        [DataMember(Name = "feature")]
        public FeatureData[] Features { get; set; }

        [DataMember(Name = "id_license_type")]
        public string Id { get; set; }
    }
}

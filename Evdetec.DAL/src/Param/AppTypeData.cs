/*
 * Top level of a nested tree: an app type holds LicenseTypeData entries, and each of those holds
 * FeatureData entries.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [KnownType(typeof(LicenseTypeData))]
    public class AppTypeData
    {
        [DataMember (Name = "id_app_type")]
        public string Id { get; set; }

        [DataMember(Name = "license_type")]
        public LicenseTypeData[] LicenseTypes { get; set; }
    }
}

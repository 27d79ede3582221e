/*
 * Leaf of the app type tree: a feature's id and name, both strings, nested inside
 * LicenseTypeData.Features.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    [DataContract]
    public class FeatureData
    {
        [DataMember(Name = "id_feature")]
        public string Id { get; set; }

        [DataMember(Name = "name_feature")]
        public string Name { get; set; }
    }
}

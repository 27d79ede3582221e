/*
 * Region id and name as strings, keyed id_region and name_region.
 */
using System.Runtime.Serialization;


namespace Evdetec.DAL.Param
{
    [DataContract]
    public class RegionParam
    {
        [DataMember(Name = "id_region")]
        public string Id { get; set; }

        [DataMember(Name = "name_region")]
        public string Name { get; set; }
    }
}

/*
 * Identifies a unit by id_unit and name_unit; both are strings, and nothing here requires either
 * one.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class GetUnitRequestParam : RequestParam
    {
        [DataMember (Name = "id_unit")]
        public string UnitId { get; set; }

        [DataMember(Name = "name_unit")]
        public string UnitName { get; set; }
    }
}

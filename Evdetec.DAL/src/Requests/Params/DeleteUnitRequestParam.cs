/*
 * Names the unit to remove by name_unit only; no unit id is sent.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class DeleteUnitRequestParam : RequestParam
    {
        [DataMember(Name = "name_unit")]
        public string UnitName { get; set; }
    }
}

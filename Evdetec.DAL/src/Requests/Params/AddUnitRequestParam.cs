/*
 * Creates a unit by name with an initial member list; users go under user_unit, the key UnitParam
 * uses for its members.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class AddUnitRequestParam : RequestParam
    {
        [DataMember(Name = "name_unit")]
        public string UnitName { get; set; }

        [DataMember(Name = "user_unit")]
        public UserParam[] Users { get; set; }
    }
}

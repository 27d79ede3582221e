/*
 * A unit with its id, name and member users; each UserParam can nest DongleParam keys, so one unit
 * can carry a whole user and key subtree.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [KnownType(typeof(UserParam))]
    [AppendToSerializator]
    public class UnitParam
    {
        [DataMember(Name = "id_unit")]
        public string Id { get; set; }

        [DataMember(Name = "name_unit")]
        public string Name { get; set; }

        [DataMember(Name = "user_unit")]
        public UserParam[] UnitUser { get; set; }
    }
}

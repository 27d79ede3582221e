/*
 * Unit update payload with the unit's id, current name, a new name and a user list.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class UpdateUnitRequestParam : RequestParam
    {
        /// <summary>
        /// new_name_unit sits beside name_unit, so the current name and the new one can both be
        /// sent.
        /// </summary>
        [DataMember(Name = "new_name_unit")]
        public string NewUnitName { get; set; }

        [DataMember(Name = "id_unit")]
        public string UnitId { get; set; }

        [DataMember(Name = "name_unit")]
        public string UnitName { get; set; }

        [DataMember(Name = "user_unit")]
        public UserParam[] Users { get; set; }
    }
}

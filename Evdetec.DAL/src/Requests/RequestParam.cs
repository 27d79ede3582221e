/*
 * Base payload that every request parameter class here derives from, so each one carries limit,
 * offset, sort type and sort param.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests
{
    [DataContract]
    [AppendToSerializator]
    public class RequestParam
    {
        /// <summary>
        /// These are public fields rather than properties, each starting as null; DataMember
        /// applies to fields as well, so they are serialized like the subclasses' properties.
        /// </summary>
        [DataMember(Name = "data_limit")]
        public string Limit = null;

        [DataMember(Name = "data_offset")]
        public string Offset = null;

        [DataMember(Name = "sort_type")]
        public string SortDirection = null;

        [DataMember(Name = "sort_param")]
        public string SortParam = null;
    }
}

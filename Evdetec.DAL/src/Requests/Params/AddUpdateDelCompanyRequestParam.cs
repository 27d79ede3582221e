/*
 * Wraps a CompanyParam array under company; nothing in the payload itself picks add, update or
 * delete.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class AddUpdateDelCompanyRequestParam : RequestParam
    {
        [DataMember(Name = "company")]
        public CompanyParam[] Companies { get; set; }
    }
}

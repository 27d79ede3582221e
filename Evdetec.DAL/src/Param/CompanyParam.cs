/*
 * Pairs a company id with its name for the company array in AddUpdateDelCompanyRequestParam; both
 * are plain strings.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Param
{
    [DataContract]
    public class CompanyParam
    {
        [DataMember(Name = "id_company")]
        public string CompanyId { get; set; }

        [DataMember(Name = "name_company")]
        public string CompanyName { get; set; }
    }
}

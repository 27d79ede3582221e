/*
 * Holds only a user login string, serialized as user_login.
 */
using System.Runtime.Serialization;


namespace Evdetec.DAL.Param
{
    [DataContract]
    public class ContactParam
    {
        [DataMember(Name = "user_login")]
        public string UserLogin { get; set; }
    }
}

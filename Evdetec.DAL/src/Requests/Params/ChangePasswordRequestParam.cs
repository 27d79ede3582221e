/*
 * Sends old_password and new_password together as plain strings; nothing here compares or checks
 * them.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    [AppendToSerializator]
    public class ChangePasswordRequestParam : RequestParam
    {
        [DataMember(Name = "new_password")]
        public string NewPassword { get; set; }

        [DataMember(Name = "old_password")]
        public string OldPassword { get; set; }
    }
}

/*
 * Adds no members and, unlike the other payloads in this namespace, has no AppendToSerializator
 * attribute.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Requests.Params
{
    [DataContract]
    public class GetRegionRequestParam : RequestParam 
    { }
}

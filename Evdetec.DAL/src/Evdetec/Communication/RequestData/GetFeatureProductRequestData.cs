/*
 * Adds nothing to RequestParam, so only its inherited limit, offset and sort members are
 * serialized.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Requests;

namespace Evdetec.Communication.RequestData
{
    [DataContract]
    public class GetFeatureProductRequestData : RequestParam
    {
    }
}

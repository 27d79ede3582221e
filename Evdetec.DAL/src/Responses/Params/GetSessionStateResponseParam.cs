/*
 * Reply payload type for session state, adding nothing to ResponseParam.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Responses.Params
{
    [DataContract]
    public class GetSessionStateResponseParam : ResponseParam
    {
    }
}

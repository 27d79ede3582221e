/*
 * Reply payload type for errors, adding no members to ResponseParam.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Responses
{
    [DataContract]
    public class ErrorResponseParam : ResponseParam
    {
    }
}

/*
 * Reply payload type for registration, adding nothing to ResponseParam.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Newtonsoft.Json;


namespace Evdetec.DAL.Responses.Params
{
    [DataContract]
    public class RegisterResponseParam : ResponseParam
    {        
    }
}

/*
 * Envelope of a server reply, bound by DataContract names. It carries the command name, the
 * session id, an integer result and a shared ResponseParam payload.
 */
using System.Runtime.Serialization;

namespace Evdetec.DAL.Responses
{
    [DataContract]
    public class Response
    {
        public Response()
        {
        }

        public Response(int result)
        {
            Result = result;
        }

        /// <summary>
        /// Request params
        /// </summary>
        [DataMember(Name = "request_param")]
        public ResponseParam Param { get; set; }

        /// <summary>
        /// Request cmd
        /// </summary>
        [DataMember(Name = "request_cmd")]
        public string RequestCommand { get; set; }

        /// <summary>
        /// Request result
        /// </summary>
        [DataMember(Name = "request_result")]
        public int Result { get; set; }

        /// <summary>
        /// Session id
        /// </summary>
        [DataMember(Name = "session_id")]
        public string SessionId { get; set; }


        /// <summary>
        /// True only when Result equals ResultValid (1), so 0 or any other code counts as failure.
        /// The model methods check this before they read Param data.
        /// </summary>
        public bool IsSuccessfull()
        {
            return ResultValid == Result;
        }        
        
        public static readonly int ResultInvalid = 0;
        public static readonly int ResultValid = 1;
    }
}

/*
 * Envelope that pairs a command string with a RequestParam payload and a session id, serialized as
 * request_cmd, request_param and session_id.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Requests
{
    [DataContract]
    [AppendToSerializator]
    public class Request
    {
        /// <summary>
        /// Sets no session, so SessionId stays null.
        /// </summary>
        public Request(string cmd, RequestParam param)
        {
            this.Command = cmd;
            this.Param = param;
        }

        /// <summary>
        /// Same as the two-argument constructor, but it also sets the session id first.
        /// </summary>
        public Request(string sessionId, string cmd, RequestParam param)
        {
            this.SessionId = sessionId;
            this.Command = cmd;
            this.Param = param;
        }

        [DataMember(Name = "request_cmd")]
        public string Command { get; set; }

        /// <summary>
        /// Declared as the base RequestParam, so any of the payload subclasses can be supplied
        /// here.
        /// </summary>
        [DataMember(Name = "request_param")]
        public RequestParam Param { get; set; }

        [DataMember(Name = "session_id")]
        public string SessionId { get; set; }
    }
}

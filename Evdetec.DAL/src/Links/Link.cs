using Evdetec.DAL.Exceptions;
using Evdetec.DAL.Requests;
using Evdetec.DAL.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// One server command: sends the request as a JSON line and keeps the reply.
    /// </summary>
    public abstract class Link<TRequestParam, TResponseParam>
        where TRequestParam : RequestParam
        where TResponseParam : ResponseParam, new()
    {
        private readonly DataAccess _dataAccess;

        protected Link(DataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// The request_cmd, one of the Commands constants.
        /// </summary>
        protected abstract string Command { get; }

        public Response Response { get; private set; }

        /// <summary>
        /// Never null after Execute returns: an empty param stands in for a reply without one.
        /// </summary>
        public TResponseParam ResponseParam { get; private set; }

        #region Methods

        /// <summary>
        /// Throws ErrorRequestException when the reply carries err_msg.
        /// </summary>
        public void Execute(string sessionId, TRequestParam param)
        {
            string reply = _dataAccess.SendReceive(JsonConvert.SerializeObject(new Request(sessionId, Command, param)));
            JObject json = JObject.Parse(reply);
            JToken responseParam = json["request_param"];
            json.Remove("request_param");

            Response = json.ToObject<Response>();
            ResponseParam = responseParam != null && responseParam.Type == JTokenType.Object
                ? responseParam.ToObject<TResponseParam>()
                : new TResponseParam();
            Response.Param = ResponseParam;

            if (ResponseParam.IsHasError)
            {
                throw new ErrorRequestException(ResponseParam.ErrMsg, ResponseParam.ErrMsgId, ResponseParam.DetailErrMsg);
            }
        }

        #endregion
    }
}

using System;

namespace Evdetec.DAL.Exceptions
{
    /// <summary>
    /// The server answered with an error: err_msg is the message, id_err_msg and detail_err_msg
    /// are kept beside it.
    /// </summary>
    public class ErrorRequestException : Exception
    {
        public ErrorRequestException(string message, int errorMessageId, string detailErrMsg)
            : base(message)
        {
            ErrorMessageId = errorMessageId;
            DetailErrMsg = detailErrMsg;
        }

        public int ErrorMessageId { get; private set; }

        public string DetailErrMsg { get; private set; }
    }
}

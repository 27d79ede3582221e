/*
 * Reports an exception in two steps. The whole exception, still wrapped, goes to the log. Then the
 * message of its innermost cause, mapped by the replacer, goes to the message box service.
 * AsyncHandle queues the same work on the thread pool.
 */
using System;
using System.Reflection;
using Evdetec.UIShared.AsyncHelpers;
using Evdetec.Utils.Logger;

namespace Evdetec.UIShared.ErrorHandling
{
    /// <summary>
    /// Logs an exception and shows its message, passed through the replacer, as an error. Wrapped
    /// exceptions (from tasks and reflection) are unwrapped first, so the user sees the real cause.
    /// </summary>
    public class ExceptionHandler : IExceptionHandler
    {
        private readonly ILogger _logger = new Logger(typeof(ExceptionHandler));
        private readonly IMessageBoxService _messageBoxService;
        private readonly IErrorMessageReplacer _replacer;

        public ExceptionHandler(IErrorMessageReplacer replacer, IMessageBoxService messageBoxService)
        {
            _replacer = replacer;
            _messageBoxService = messageBoxService;
        }

        #region IExceptionHandler Members

        public void Handle(Exception exception)
        {
            _logger.LogException(exception);
            // Logging comes before unwrapping, so the log keeps the full chain while the user sees
            // only the cause.
            var cause = Unwrap(exception);
            _messageBoxService.ShowError(_replacer.GetMessage(cause.Message ?? string.Empty));
        }

        public void AsyncHandle(Exception exception)
        {
            // The task is dropped, so the caller returns at once and an exception thrown inside
            // Handle never reaches it.
            BackgroundAction.Start(() => Handle(exception));
        }

        #endregion

        private static Exception Unwrap(Exception exception)
        {
            // Loops because wrappers nest: an AggregateException holding a
            // TargetInvocationException holding an IOException ends at the IOException after two
            // turns; an empty aggregate is returned itself.
            while (true)
            {
                var aggregate = exception as AggregateException;
                if (aggregate != null && aggregate.InnerExceptions.Count > 0)
                {
                    // Flatten merges nested aggregates; only the first inner exception is kept,
                    // the others are not shown.
                    exception = aggregate.Flatten().InnerExceptions[0];
                }
                else if (exception is TargetInvocationException && exception.InnerException != null)
                {
                    exception = exception.InnerException;
                }
                else
                {
                    return exception;
                }
            }
        }
    }
}

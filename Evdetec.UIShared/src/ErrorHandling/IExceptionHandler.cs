using System;

namespace Evdetec.UIShared.ErrorHandling
{
    /// <summary>
    /// Reports an exception to the user.
    /// </summary>
    public interface IExceptionHandler
    {
        /// <summary>
        /// Shows the error and returns when the user has closed it.
        /// </summary>
        void Handle(Exception exception);

        /// <summary>
        /// Shows the error without blocking the caller.
        /// </summary>
        void AsyncHandle(Exception exception);
    }
}

using System;

namespace Evdetec.Utils.Logger
{
    /// <summary>
    /// Records messages and exceptions under the category of the type that owns the logger.
    /// </summary>
    public interface ILogger
    {
        void LogInfoMessage(string message);

        void LogException(Exception exception);
    }
}

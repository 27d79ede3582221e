using System;
using System.Globalization;
using System.IO;

namespace Evdetec.Utils.Logger
{
    /// <summary>
    /// Writes timestamped lines to Evdetec\Evdetec.log under the user's application-data folder.
    /// It is called from catch blocks and from several threads, so writes are serialized and a
    /// failure to write is swallowed.
    /// </summary>
    public class Logger : ILogger
    {
        private static readonly object _sync = new object();
        private readonly string _category;

        public Logger(Type ownerType)
        {
            _category = ownerType == null ? string.Empty : ownerType.FullName;
        }

        #region ILogger Members

        public void LogInfoMessage(string message)
        {
            Write("INFO", message);
        }

        public void LogException(Exception exception)
        {
            Write("ERROR", exception == null ? string.Empty : exception.ToString());
        }

        #endregion

        private void Write(string level, string text)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evdetec");
                string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}",
                    DateTime.Now, level, _category, text, Environment.NewLine);
                lock (_sync)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "Evdetec.log"), line);
                }
            }
            catch
            {
                // Logging never disturbs the caller.
            }
        }
    }
}

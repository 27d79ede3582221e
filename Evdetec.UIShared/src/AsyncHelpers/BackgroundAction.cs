using System;
using System.Threading.Tasks;

namespace Evdetec.UIShared.AsyncHelpers
{
    /// <summary>
    /// Runs work on a thread-pool thread, whatever task scheduler the caller runs under, and does
    /// not wait for it.
    /// </summary>
    public static class BackgroundAction
    {
        public static Task Start(Action action)
        {
            return Task.Run(action);
        }
    }
}

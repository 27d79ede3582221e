using System;
using System.Windows.Threading;

namespace Evdetec.ED.Main.Helpers
{
    public static class InvokeHelper
    {
        /// <summary>
        /// Runs inline when already on the dispatcher thread; Invoke from that thread would
        /// re-enter instead.
        /// </summary>
        public static void Invoke(Dispatcher dispatcher, Action method)
        {
            if (dispatcher.CheckAccess())
            {
                method();
                return;
            }

            // The (priority, delegate) form is the Invoke(Action) call at its own priority, Send;
            // Mono's WindowsBase has only this form, so the helper also loads there.
            dispatcher.Invoke(DispatcherPriority.Send, method);
        }
    }
}

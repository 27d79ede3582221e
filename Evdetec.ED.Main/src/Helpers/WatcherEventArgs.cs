/*
 * Event data carrying one IWork instance, fixed at construction.
 */
using System;

namespace Evdetec.ED.Main.Helpers
{
    public class WatcherEventArgs :EventArgs
    {
        public WatcherEventArgs(IWork work)
        {
            this.Work = work;
        }

        public IWork Work { get; private set; }
    }
}

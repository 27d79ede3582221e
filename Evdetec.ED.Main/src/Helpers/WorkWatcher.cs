/*
 * Holds at most one running task for the whole application and raises an event whenever that task
 * starts, ends or is cancelled. A task reaches the watcher through its Start, End or Cancel
 * methods, and the watcher calls back into the task only when the task's status does not yet
 * match.
 */
using System;

namespace Evdetec.ED.Main.Helpers
{
    public class WorkWatcher
    {
        /// <summary>
        /// The default constructor builds the shared instance on first use.
        /// </summary>
        private static readonly Lazy<WorkWatcher> _lazy = new Lazy<WorkWatcher>();

        private Work _work;

        public static WorkWatcher Default
        {
            get { return _lazy.Value; }
        }

        public void CancelWork(Work work)
        {
            if (work.Status != WorkStatus.CancelWork)
            {
                work.Cancel();
            }

            // A task that is not the tracked one is brought to its final status, but no event is
            // raised for it.
            if (work == _work)
            {
                _work = null;
                RaiseWorkStatusChanged(work);
            }
        }

        public void EndWork(Work work)
        {
            if (work.Status != WorkStatus.EndWork)
            {
                work.End();
            }

            if (work == _work)
            {
                _work = null;
                RaiseWorkStatusChanged(work);
            }
        }

        public Work StartWork(WorkAction action)
        {
            var work = new Work(action);

            work.Start(this);

            return work;
        }

        public void StartWork(Work work)
        {
            // While another task is tracked, a new one is not recorded and raises no event, so its
            // later End or Cancel stays silent as well.
            if (_work == null)
            {
                _work = work;
                RaiseWorkStatusChanged(work);
            }
        }

        /// <summary>
        /// Listeners read the work's Action and Status from the event arguments.
        /// </summary>
        private void RaiseWorkStatusChanged(Work work)
        {
            if (WorkWatcherStatusChanged != null)
            {
                WorkWatcherStatusChanged(this, new WatcherEventArgs(work));
            }
        }

        public event WorkWatcherEventHandler WorkWatcherStatusChanged;
    }
}

/*
 * Tracks one task: its action, its status, and the watcher it reports to. Start links the task to
 * a watcher, and End, Dispose or Cancel set the status before telling that watcher, so a using
 * block ends the task.
 */
using System;

namespace Evdetec.ED.Main.Helpers
{
    public class Work : IDisposable, IWork
    {
        private readonly WorkAction _action;
        private WorkStatus _status;
        private WorkWatcher _watcher;

        public Work(WorkAction action)
        {
            _action = action;
        }

        public WorkAction Action
        {
            get { return _action; }
        }

        public WorkStatus Status
        {
            get { return _status; }
        }

        public void Cancel()
        {
            _status = WorkStatus.CancelWork;

            // The status is set first, so the watcher's check sees CancelWork and does not call
            // Cancel again.
            _watcher.CancelWork(this);
        }

        public void Dispose()
        {
            End();
        }

        public void End()
        {
            _status = WorkStatus.EndWork;

            _watcher.EndWork(this);
        }

        /// <summary>
        /// Must run before End, Cancel or Dispose, since they report to the watcher stored here.
        /// </summary>
        public void Start(WorkWatcher watcher)
        {
            _watcher = watcher;
            _status = WorkStatus.Work;

            watcher.StartWork(this);
        }
    }
}

/*
 * Describes units of user work. WorkAction names the operation, WorkStatus tells whether it is
 * running, cancelled or ended, and IWork exposes both. IWorkWatcherNotificator shows start, end,
 * error or plain messages keyed by action, and WorkWatcherEventHandler is the event signature for
 * watcher notifications.
 */
using JetBrains.Annotations;
using System;

namespace Evdetec.ED.Main.Helpers
{
    public enum WorkAction
    {
        None,
        Login,
        Logout,
        Register,
        RegisterConfirm,
        RestorePassword,
        SessionTimedout,

        Encrypt,
        Decrypt,
        ShareKey,

        GroupLoad,

        UpdateUsbKey,
        RegisterUsbKey
    }

    public enum WorkStatus
    {
        Work,
        CancelWork,
        EndWork
    }

    public interface IWork
    { 
        WorkAction Action { get; }

        WorkStatus Status { get; }
    }

    public delegate void WorkWatcherEventHandler(object sender, WatcherEventArgs args);

    public interface IWorkWatcherNotificator
    {
        void ShowEndMessage(WorkAction action);

        void ShowErrorMessage(WorkAction action);

        void ShowMessage(WorkAction action);

        void ShowStartMessage(WorkAction action);
    }
}

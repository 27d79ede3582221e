/*
 * Keeps the group manager's list of saved groups and tells listeners when a saved group is picked.
 * The constructor starts LoadGroups on the default scheduler and attaches OnGroupsLoaded on the UI
 * scheduler, so loaded groups enter GroupList only there. AddGroup and DeleteGroup edit the same
 * list later, and AddGroup refuses a second group with a name already listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.UIShared;
using Evdetec.Utils.Logger;
using GalaSoft.MvvmLight;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels
{
    /// <summary>
    /// The group manager's toolbox: the user's saved groups. The groups load in the background;
    /// AllGroupLoaded is raised on the UI scheduler when they are in, also when loading failed.
    /// </summary>
    public class ToolBoxViewModel : ViewModelBase
    {
        private const uint PageSize = 20;

        private readonly IShareService _shareService;
        private string _groupName;

        public ToolBoxViewModel()
        {
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            GroupList = new ObservableCollection<Group>();

            // The task is created unstarted, so the continuation is attached before Start and the
            // fetch runs away from the UI scheduler.
            Task<List<Group>> loadTask = new Task<List<Group>>(LoadGroups);
            // TaskContinuationOptions.None runs the continuation whether the load succeeded or
            // faulted.
            loadTask.ContinueWith(OnGroupsLoaded, CancellationToken.None, TaskContinuationOptions.None,
                TaskSchedulerRegistry.Default.UITaskScheduler);
            loadTask.Start(TaskSchedulerRegistry.Default.DefaultTaskScheduler);
        }

        public event EventHandler AllGroupLoaded;

        public event EventHandler<EventArgs<string>> SavedGroupSelected;

        public ObservableCollection<Group> GroupList { get; private set; }

        /// <summary>
        /// The selected saved group. Choosing a name raises SavedGroupSelected; clearing it does
        /// not.
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName == value)
                {
                    return;
                }
                _groupName = value;
                RaisePropertyChanged(nameof(GroupName));

                // The handler is copied first, so a listener unsubscribing between the check and
                // the call cannot make it a null call.
                EventHandler<EventArgs<string>> handler = SavedGroupSelected;
                // The event follows the property change notification, and clearing the name to
                // null or empty raises nothing.
                if (!string.IsNullOrEmpty(value) && handler != null)
                {
                    handler(this, new EventArgs<string>(value));
                }
            }
        }

        public void AddGroup(Group group)
        {
            // Null groups and names already listed are ignored, so the load and later adds cannot
            // duplicate a name.
            if (group != null && GroupList.All(g => g.Name != group.Name))
            {
                GroupList.Add(group);
            }
        }

        public void DeleteGroup(string name)
        {
            // The matches are copied to a list first, because removing from GroupList while the
            // query enumerates it would throw. Every group with that name is removed.
            foreach (Group group in GroupList.Where(g => g.Name == name).ToList())
            {
                GroupList.Remove(group);
            }
        }

        private List<Group> LoadGroups()
        {
            var result = new List<Group>();
            int count;
            do
            {
                uint limit = PageSize;
                // The offset is the number of groups gathered so far. Example: count 45 gives
                // requests at offsets 0, 20 and 40 and ends at 45.
                List<Group> page = _shareService.GetGroups(out count, ref limit, (uint)result.Count).ToList();
                // An empty page stops the loop even if count promises more.
                if (page.Count == 0)
                {
                    break;
                }
                result.AddRange(page);
            } while (result.Count < count);
            return result;
        }

        private void OnGroupsLoaded(Task<List<Group>> task)
        {
            // Result would rethrow on a faulted task, so it is read only when there is no
            // exception; a failed load adds nothing.
            if (task.Exception != null)
            {
                _logger.LogException(task.Exception);
            }
            else
            {
                foreach (Group group in task.Result)
                {
                    AddGroup(group);
                }
            }

            // Raised after either branch, so listeners learn that loading ended even when it
            // failed.
            EventHandler handler = AllGroupLoaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static readonly ILogger _logger = new Logger(typeof(ToolBoxViewModel));
    }
}

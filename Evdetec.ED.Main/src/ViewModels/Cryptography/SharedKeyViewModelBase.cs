/*
 * Holds the state and commands shared by the key-sharing view models: the user and group lists,
 * the current selections, the send-mail and busy flags, and two pending-deletion lists. Add
 * commands merge names picked in a dialog into the lists. Remove commands move the selected name
 * from a visible list into its deletion list, which derived classes read when they share. Cancel
 * and share are left abstract, and each command is created on first access and reused.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evdetec.CustomControls.Converters;
using Evdetec.ED.Main.Localization.Cryptography;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    public abstract class SharedKeyViewModelBase : ViewModelBase
    {
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Names taken off the visible lists by the remove commands, kept so that a derived share
        /// step can ask the service to drop them.
        /// </summary>
        protected readonly ObservableCollection<string> _deleteGroupList = new ObservableCollection<string>();
        protected readonly ObservableCollection<string> _deleteUserList = new ObservableCollection<string>();
        private readonly Models.Permission _permission;
        private readonly IViewModelService _viewModelService;
        private RelayCommand _addGroupCommand;
        private RelayCommand _addUserCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _editGroupCommand;
        private bool _isBusy;
        private bool _isNeedSendMail;
        /// <summary>
        /// Both lists start as empty collections, so Count can be used before any settings are
        /// loaded.
        /// </summary>
        private ObservableCollection<string> _groupList = new ObservableCollection<string>();
        private RelayCommand _removeGroupCommand;
        private RelayCommand _removeUserCommand;
        private string _selectedGroup;
        private string _selectedUser;
        private RelayCommand _shareCommand;
        private ObservableCollection<string> _userList = new ObservableCollection<string>();

        /// <summary>
        /// The services and Permission.Instance are fetched once at construction and kept for the
        /// object's lifetime.
        /// </summary>
        public SharedKeyViewModelBase()
        {
            _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _permission = Models.Permission.Instance;
        }

        #region Command

        public RelayCommand AddGroupCommand
        {
            // The command is built on the first get and cached, so bindings always receive the
            // same instance.
            get { return _addGroupCommand ?? (_addGroupCommand = new RelayCommand(ExecuteAddGroupCommand)); }
        }

        public RelayCommand AddUserCommand
        {
            get
            {
                return _addUserCommand ?? (_addUserCommand = new RelayCommand(ExecuteAddUserCommand, CanExecuteAddUserCommand));
            }
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(ExecuteCancelCommand)); }
        }

        public RelayCommand EditGroupCommand
        {
            get
            {
                return _editGroupCommand ??
                       (_editGroupCommand = new RelayCommand(ExecuteEditGroupCommand, CanExecuteEditGroupCommand));
            }
        }

        /// <summary>
        /// The setter notifies only when a different collection is assigned. Changes to the items
        /// themselves arrive through the collection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<string> GroupList
        {
            get { return _groupList; }
            set
            {
                if (_groupList == value)
                    return;

                _groupList = value;
                RaisePropertyChanged("GroupList");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public bool IsNeedSendMail
        {
            get { return _isNeedSendMail; }
            set
            {
                if (_isNeedSendMail == value)
                    return;

                _isNeedSendMail = value;
                RaisePropertyChanged("IsNeedSendMail");
            }
        }

        public Models.Permission Permission
        {
            get { return _permission; }
        }

        public RelayCommand RemoveGroupCommand
        {
            get
            {
                return _removeGroupCommand ??
                       (_removeGroupCommand = new RelayCommand(ExecuteRemoveGroupCommand, CanExecuteRemoveGroupCommand));
            }
        }

        public RelayCommand RemoveUserCommand
        {
            get
            {
                return _removeUserCommand ??
                       (_removeUserCommand = new RelayCommand(ExecuteRemoveUserCommand, CanExecuteRemoveUserCommand));
            }
        }

        public string SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (_selectedGroup == value)
                    return;

                _selectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
            }
        }

        public string SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                if (_selectedUser == value)
                    return;

                _selectedUser = value;
                RaisePropertyChanged("SelectedUser");
            }
        }

        public RelayCommand ShareCommand
        {
            get { return _shareCommand ?? (_shareCommand = new RelayCommand(ExecuteShareCommand)); }
        }

        public ObservableCollection<string> UserList
        {
            get { return _userList; }
            set
            {
                if (_userList == value)
                    return;

                _userList = value;
                RaisePropertyChanged("UserList");
            }
        }

        /// <summary>
        /// Disables adding once the list reaches MaxShareUsers. For example, a limit of 5 with 5
        /// names listed returns false.
        /// </summary>
        private bool CanExecuteAddUserCommand()
        {
            return UserList.Count < Permission.MaxShareUsers;
        }

        private bool CanExecuteEditGroupCommand()
        {
            // Edit and remove are enabled for any non-empty list, even when nothing is selected.
            // The execute methods then return early on a null selection.
            return GroupList != null && GroupList.Count != 0;
        }

        private bool CanExecuteRemoveGroupCommand()
        {
            return GroupList != null && GroupList.Count != 0;
        }

        private bool CanExecuteRemoveUserCommand()
        {
            return UserList != null && UserList.Count != 0;
        }

        protected abstract void ExecuteCancelCommand();

        protected abstract void ExecuteShareCommand();

        private void ExecuteAddGroupCommand()
        {
            // ToList takes one snapshot of the dialog's result, so Any and Except below work on
            // the same names.
            IEnumerable<string> pickedGroups = _viewModelService.ShowAddGroup(GroupList).ToList();
            if (!pickedGroups.Any())
                return;

            // Except keeps only names not yet listed and also removes repeats. For example, picks
            // A, B, B against a list holding A add just B.
            var newGroups = pickedGroups.Except(GroupList).ToList();
            if (!newGroups.Any())
                return;

            foreach (string groupName in newGroups)
            {
                GroupList.Add(groupName);
            }

            // Raised once after the loop so that bindings to the property itself refresh.
            RaisePropertyChanged("GroupList");
        }

        private void ExecuteAddUserCommand()
        {
            IEnumerable<string> pickedUsers = _viewModelService.ShowAddUser(UserList).ToList();
            if (!pickedUsers.Any())
                return;
            // Same merge as for groups; the dialog receives the current list.
            List<string> newUsers = pickedUsers.Except(UserList).ToList();
            if (!newUsers.Any())
                return;

            foreach (string userName in newUsers)
            {
                UserList.Add(userName);
            }
            RaisePropertyChanged("UserList");
        }

        private void ExecuteEditGroupCommand()
        {
            if (SelectedGroup == null)
                return;

            // The group manager is opened with the selected group's name, and nothing here reloads
            // the list afterwards.
            _viewModelService.ShowGroupManager(SelectedGroup);
        }

        private void ExecuteRemoveGroupCommand()
        {
            if (SelectedGroup == null)
                return;

            // Recording the name before removing it queues the deletion for the next share.
            // Removing it from the visible list alone would lose it.
            _deleteGroupList.Add(SelectedGroup);
            GroupList.Remove(SelectedGroup);
        }

        private void ExecuteRemoveUserCommand()
        {
            if (SelectedUser == null)
                return;

            // Same pattern for users: the name is queued for deletion, then taken off the visible
            // list.
            _deleteUserList.Add(SelectedUser);
            UserList.Remove(SelectedUser);
        }

        #endregion
    }
}

/*
 * Edits a group of users as a diagram: one group node joined by connectors to user nodes that each
 * carry an email. Saving stores it through the share service as a name plus the emails of the
 * connected users. Construction wires toolbox events and diagram change notifications, and the
 * window stays busy until the toolbox reports all groups loaded. Items the user adds pass through
 * the collection handler, which rejects extra group nodes and opens an email dialog for new user
 * nodes. Follow-up connections or removals run on worker tasks gated by a shared AutoResetEvent,
 * and an unsaved-changes flag drives the save prompts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DiagramDesigner;
using DiagramDesigner.Helpers;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.GroupManager;
using Evdetec.ED.Main.Localization.Login;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Properties;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels;
using Evdetec.UIShared;
using GalaSoft.MvvmLight.Command;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels
{
    /// <summary>
    /// The public surface is the commands, the diagram and toolbox view models, IsBusy and
    /// RequestingClose; everything else reacts to toolbox and diagram events.
    /// </summary>
    public class GroupManagerViewModel : WindowViewModel
    {
        #region Fields

        private readonly IAccountService _accountService;
        /// <summary>
        /// Name of the saved group to open once the toolbox has loaded its list; empty, the
        /// default, opens a fresh diagram instead.
        /// </summary>
        private readonly string _initialGroupName;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IShareService _shareService;
        private readonly IUIVisualizerService _visualizerService;
        /// <summary>
        /// Load tracking started in the constructor and ended in OnAllGroupLoaded, together with
        /// clearing IsBusy.
        /// </summary>
        private readonly Work _work;
        /// <summary>
        /// Starts unsignaled. ItemsOnCollectionChanged resets it on entry and sets it on exit, and
        /// ConnectItem and DeleteItem wait on it from worker tasks, so they act only after the
        /// handler that scheduled them has returned. Being auto-reset, each Set releases a single
        /// waiter.
        /// </summary>
        private readonly AutoResetEvent _onCollectionChangedWaitEventHandle = new AutoResetEvent(false);
        private DiagramViewModel _diagramViewModel = new DiagramViewModel();
        /// <summary>
        /// Saved group shown in the diagram, or null for a diagram not yet saved;
        /// ExecuteSaveCommand adds when null and updates otherwise.
        /// </summary>
        private Group _currentGroup;
        private ICommand _deleteGroupCommand;
        private bool _isBusy;
        /// <summary>
        /// Unsaved-edit flag: set by deletions and by accepted user emails, cleared by saving or by
        /// choosing to discard in a save prompt.
        /// </summary>
        private bool _isCollectionChanged;
        /// <summary>
        /// True while a saved group is rebuilt, so CreateNewDiagram adds no default group node and
        /// ItemsOnCollectionChanged ignores the added items.
        /// </summary>
        private bool _isLoadingDiagram;
        private List<SelectableDesignerItemViewModelBase> _itemsToRemove;
        private RelayCommand _saveCommand;
        #endregion

        #region Constructors

        public GroupManagerViewModel(string groupName = "")
        {
            // Services are taken from the application-wide provider rather than passed in.
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _visualizerService = ApplicationServicesProvider.Instance.Provider.VisualizerService;
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;

            DeleteSelectedItemsCommand = new RelayCommand(ExecuteDeleteSelectedItemsCommand);
            CreateNewDiagramCommand = new RelayCommand(ExecuteCreateNewDiagramCommand);

            // Assigned through the type, so every connector in the diagram routes its path with
            // this orthogonal finder.
            ConnectorViewModel.PathFinder = new OrthogonalPathFinder();

            ToolBoxViewModel = new ToolBoxViewModel();
            // Choosing a saved group in the toolbox loads it; the all-loaded event finishes
            // startup in OnAllGroupLoaded.
            ToolBoxViewModel.SavedGroupSelected += OnSavedGroupSelected;
            ToolBoxViewModel.AllGroupLoaded += OnAllGroupLoaded;

            DiagramViewModel = new DiagramViewModel();
            // Subscribed before any item exists, so every later addition, including the default
            // group node, reaches ItemsOnCollectionChanged.
            DiagramViewModel.Items.CollectionChanged += ItemsOnCollectionChanged;

            _initialGroupName = groupName;

            // Busy state and the load work stay open until OnAllGroupLoaded ends them.
            IsBusy = true;
            _work = WorkWatcher.Default.StartWork(WorkAction.GroupLoad);
        }

        #endregion

        #region Properties

        public ICommand CreateNewDiagramCommand { get; private set; }

        public ICommand DeleteGroupCommand
        {
            get { return _deleteGroupCommand ?? (_deleteGroupCommand = new RelayCommand(ExecuteDeleteGroupCommand)); }
        }

        public ICommand DeleteSelectedItemsCommand { get; private set; }

        public DiagramViewModel DiagramViewModel
        {
            get { return _diagramViewModel; }
            set
            {
                if (_diagramViewModel != value)
                {
                    _diagramViewModel = value;
                    RaisePropertyChanged("DiagramViewModel");
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        public RelayCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(ExecuteSaveCommand)); }
        }

        public ToolBoxViewModel ToolBoxViewModel { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Close check for the window: with unsaved edits the user picks Yes to save first, No to
        /// close without saving, or Cancel, the only answer that returns Cancel; without edits it
        /// returns OK directly.
        /// </summary>
        public CustomDialogResults RequestingClose()
        {
            if (_isCollectionChanged)
            {
                CustomDialogResults result = _messageBoxService.ShowYesNoCancel(GroupManagerStrings.SaveChanges, CustomDialogIcons.Question);
                if (result == CustomDialogResults.Yes)
                {
                    ExecuteSaveCommand();
                }
                else if (result == CustomDialogResults.Cancel)
                {
                    return CustomDialogResults.Cancel;
                }
            }

            return CustomDialogResults.OK;
        }

        private ConnectorViewModel CreateConnector(DesignerItemViewModel from, DesignerItemViewModel to)
        {
            // The connector leaves the bottom of the first item and enters the top of the second,
            // matching the layout with the group node above the user row.
            return new ConnectorViewModel(
                new FullyCreatedConnectorInfo(from, ConnectorOrientation.Bottom),
                new FullyCreatedConnectorInfo(to, ConnectorOrientation.Top));
        }

        /// <summary>
        /// Runs on a worker task after a user node's email was accepted. It attaches the node to
        /// the diagram's first group node and adds the connector through the main dispatcher,
        /// because the items collection is bound to the UI.
        /// </summary>
        private void ConnectItem(UserDesignerItemViewModel item)
        {
            // Wait for adding the group item in the diagram in case it's added.
            _onCollectionChangedWaitEventHandle.WaitOne();

            ObservableCollection<SelectableDesignerItemViewModelBase> diagramItems = DiagramViewModel.Items;
            // First throws InvalidOperationException when the diagram holds no group node.
            GroupDesignerItemViewModel groupItem =
                diagramItems.OfType<GroupDesignerItemViewModel>().First();
            ConnectorViewModel connector = CreateConnector(groupItem, item);

            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), () => diagramItems.Add(connector));
        }

        /// <summary>
        /// Clears the diagram and starts an unsaved group with a free default name. Without a
        /// server connection it shows both messages and leaves the diagram and current group
        /// untouched.
        /// </summary>
        private void CreateNewDiagram()
        {
            if (!_accountService.Ping())
            {
                _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
                _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);
                return;
            }

            // Dropping the current group makes the next save an add instead of an update.
            _currentGroup = null;
            _itemsToRemove = new List<SelectableDesignerItemViewModelBase>();

            DiagramViewModel.CreateNewDiagramCommand.Execute(null);

            string groupName = GetGroupName();
            // The default node sits at (150, 70), above the row where loaded users are placed at y
            // 200.
            GroupDesignerItemViewModel item = new GroupDesignerItemViewModel(0, DiagramViewModel, 150, 70,
                groupName);

            // While a saved group loads, the node built above is discarded, because
            // OnSavedGroupSelected adds its own, centred over the users.
            if (!_isLoadingDiagram)
            {
                // This addition reaches ItemsOnCollectionChanged; as the only group node it raises
                // no error and opens no dialog.
                DiagramViewModel.Items.Add(item);
                ToolBoxViewModel.GroupName = null;
            }
        }

        /// <summary>
        /// Runs on a worker task to take an item back out of the diagram, together with every
        /// connector that has either end on it.
        /// </summary>
        private void DeleteItem(SelectableDesignerItemViewModelBase item)
        {
            // Wait for removing the group item in the diagram in case it's removed.
            _onCollectionChangedWaitEventHandle.WaitOne();
            List<SelectableDesignerItemViewModelBase> itemsToDelete = new List<SelectableDesignerItemViewModelBase> { item };
            List<ConnectorViewModel> connectedConnectors = new List<ConnectorViewModel>();
            // The connectors are listed on the UI thread, which owns the bound collection.
            List<ConnectorViewModel> connectors = null;
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), delegate
            {
                connectors = DiagramViewModel.Items.OfType<ConnectorViewModel>().ToList();
            });
            // A connector with both ends on the item is listed twice; the second Remove finds
            // nothing and returns false, so it has no further effect.
            foreach (ConnectorViewModel connector in connectors)
            {
                if (ItemsToDeleteHasConnector(itemsToDelete, connector.SourceConnectorInfo))
                {
                    connectedConnectors.Add(connector);
                }
                if (ItemsToDeleteHasConnector(itemsToDelete, (FullyCreatedConnectorInfo)connector.SinkConnectorInfo))
                {
                    connectedConnectors.Add(connector);
                }
            }
            itemsToDelete.AddRange(connectedConnectors);
            ObservableCollection<SelectableDesignerItemViewModelBase> diagramItems = DiagramViewModel.Items;
            // Removal also goes through the main dispatcher for the bound collection; the
            // resulting Remove events are ignored by ItemsOnCollectionChanged.
            InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), delegate
            {
                foreach (
                        SelectableDesignerItemViewModelBase itemToDelete in
                            itemsToDelete)
                        diagramItems.Remove(
                            itemToDelete);
            });
        }

        /// <summary>
        /// Command behind starting a new diagram: unsaved edits first prompt to save with Yes,
        /// discard with No, or keep editing with Cancel.
        /// </summary>
        private void ExecuteCreateNewDiagramCommand()
        {
            if (_isCollectionChanged)
            {
                CustomDialogResults result = _messageBoxService.ShowYesNoCancel(GroupManagerStrings.SaveChanges, CustomDialogIcons.Question);
                if (result == CustomDialogResults.Yes)
                {
                    ExecuteSaveCommand();
                }
                else if (result == CustomDialogResults.Cancel)
                {
                    return;
                }
            }

            // Cleared before CreateNewDiagram, so the fresh diagram starts without pending edits
            // whether the old ones were saved or discarded.
            _isCollectionChanged = false;
            CreateNewDiagram();
        }

        /// <summary>
        /// Deletes the loaded group after a connection check and an OK/Cancel confirmation; a
        /// diagram that was never saved has no current group, so nothing happens.
        /// </summary>
        private void ExecuteDeleteGroupCommand()
        {
            if (!_accountService.Ping())
            {
                _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
                _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);
                return;
            }

            if (_currentGroup != null)
            {
                var result = _messageBoxService.ShowOkCancel(GroupManagerStrings.DeleteGroupConfirmMessage,
                    CustomDialogIcons.Question);
                if (result == CustomDialogResults.OK)
                {
                    // The group is removed from the service and from the toolbox list, then a
                    // fresh diagram with a default name replaces it.
                    _shareService.DeleteGroup(_currentGroup.Name);
                    ToolBoxViewModel.DeleteGroup(_currentGroup.Name);
                    CreateNewDiagram();
                    _messageBoxService.ShowInformation(GroupManagerStrings.GroupDeleted);
                }
            }
        }

        /// <summary>
        /// Removes the selected items plus every connector attached to any of them through the
        /// diagram's remove command, and marks the diagram as changed.
        /// </summary>
        private void ExecuteDeleteSelectedItemsCommand()
        {
            _itemsToRemove = DiagramViewModel.SelectedItems;
            List<SelectableDesignerItemViewModelBase> connectedConnectors = new List<SelectableDesignerItemViewModelBase>();

            // When the selection holds a group node and the diagram has exactly one, that node is
            // kept, so this deletion cannot strip the diagram of its only group. Example:
            // selecting the group and two users removes only the users and their connectors.
            bool hasGroupItemsToRemove = _itemsToRemove.OfType<GroupDesignerItemViewModel>().Any();
            bool hasGroupItemJustOne = DiagramViewModel.Items.OfType<GroupDesignerItemViewModel>().Count() == 1;
            if (hasGroupItemsToRemove && hasGroupItemJustOne)
            {
                GroupDesignerItemViewModel itemToRemove = _itemsToRemove.OfType<GroupDesignerItemViewModel>().First();
                _itemsToRemove.Remove(itemToRemove);
            }

            // Connectors are collected first and removed only after the scan, so Items is not
            // changed while it is enumerated.
            foreach (ConnectorViewModel connector in DiagramViewModel.Items.OfType<ConnectorViewModel>())
            {
                if (ItemsToDeleteHasConnector(_itemsToRemove, connector.SourceConnectorInfo))
                {
                    connectedConnectors.Add(connector);
                }
                if (ItemsToDeleteHasConnector(_itemsToRemove, (FullyCreatedConnectorInfo)connector.SinkConnectorInfo))
                {
                    connectedConnectors.Add(connector);
                }
            }
            _itemsToRemove.AddRange(connectedConnectors);

            foreach (SelectableDesignerItemViewModelBase item in _itemsToRemove)
            {
                DiagramViewModel.RemoveItemCommand.Execute(item);
            }
            _isCollectionChanged = true;
        }

        /// <summary>
        /// Saves the diagram after a connection check and a successful TryParseDiagram; a failed
        /// parse has already shown its message and leaves the flag and the stored group untouched.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            if (!_accountService.Ping())
            {
                _messageBoxService.ShowInformation(LoginStrings.NoConnectionBalloonMessage);
                _messageBoxService.ShowError(LoginStrings.NoConnectionMessage);
                return;
            }

            Group group;
            if (TryParseDiagram(out group))
            {
                _isCollectionChanged = false;
                if (_currentGroup == null)
                {
                    // A new group is added, then fetched back by name so _currentGroup and the
                    // toolbox hold the service's copy of it.
                    _shareService.AddGroup(group);
                    _currentGroup = _shareService.GetGroup(string.Empty, group.Name);
                    ToolBoxViewModel.AddGroup(_currentGroup);
                }
                else
                {
                    // The stored id is carried over so the update targets the existing group.
                    group.Id = _currentGroup.Id;
                    if (group.Name == _currentGroup.Name)
                    {
                        // Same name: an empty string is passed as the old name. Renamed: the old
                        // name is passed and the toolbox entry is replaced by the new one.
                        _shareService.UpdateGroup(group, string.Empty);
                    }
                    else
                    {
                        _shareService.UpdateGroup(group, _currentGroup.Name);
                        ToolBoxViewModel.DeleteGroup(_currentGroup.Name);
                        ToolBoxViewModel.AddGroup(group);
                    }
                    // From here on the parsed group is the current one, so a later rename is
                    // compared against this name.
                    _currentGroup = group;
                }
                _messageBoxService.ShowInformation(GroupManagerStrings.GroupSaved);
            }
        }

        /// <summary>
        /// Returns the user at the far end of a connector that touches the group node, or null when
        /// neither end is the group or the far end of a group-sourced connector is not a user.
        /// </summary>
        private UserDesignerItemViewModel GetConnectedUserItem(ConnectorViewModel connection, GroupDesignerItemViewModel ownerGroup)
        {
            FullyCreatedConnectorInfo source = connection.SourceConnectorInfo;
            FullyCreatedConnectorInfo sink = connection.SinkConnectorInfo as FullyCreatedConnectorInfo;
            if (source.DataItem == ownerGroup)
            {
                return sink.DataItem as UserDesignerItemViewModel;
            }
            if (sink.DataItem == ownerGroup)
            {
                return (UserDesignerItemViewModel)source.DataItem;
            }
            return null;
        }

        /// <summary>
        /// Picks the first unused default name by counting up from zero and comparing with the
        /// toolbox's group list. Example: with NewGroup0 and NewGroup2 taken, it returns NewGroup1.
        /// </summary>
        private string GetGroupName()
        {
            for (int i = 0; i < int.MaxValue; i++)
            {
                string result = "NewGroup" + i;
                if (ToolBoxViewModel.GroupList.All(group => group.Name != result))
                {
                    return result;
                }
            }
            throw new Exception(GroupManagerStrings.AllDefaultGroupsResolved);
        }

        /// <summary>
        /// Reacts only to additions made by the user, not to loading or removals. A second group
        /// node is rejected and taken back out; a single added item goes to ShowDetail. Connectors
        /// that ConnectItem adds arrive here too and are passed to ShowDetail, which ignores them.
        /// </summary>
        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isLoadingDiagram)
                return;

            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            if (e.NewItems == null)
                return;

            // Block the detail dialog in case it's a group.
            _onCollectionChangedWaitEventHandle.Reset();
            // When the event is raised, Items already contains the new node, so a count above one
            // means another group node was present before.
            if (e.NewItems.OfType<GroupDesignerItemViewModel>().Any())
            {
                // It shows an error only if the group added is not the first one.
                if (DiagramViewModel.Items.OfType<GroupDesignerItemViewModel>().Count() > 1)
                {
                    _messageBoxService.ShowInfoWindow(GroupManagerStrings.AddSecondGroupItemError);
                    // Removal is deferred to a worker that waits on the event set at the end of
                    // this handler, so the collection is not changed again while it is still
                    // raising this event.
                    Task.Factory.StartNew(() => DeleteItem(e.NewItems.OfType<GroupDesignerItemViewModel>().First()));
                }
            }
            else
            {
                // Additions of several items at once open no dialog.
                if (e.NewItems.Count == 1)
                {
                    SelectableDesignerItemViewModelBase item =
                        (SelectableDesignerItemViewModelBase)e.NewItems[0];
                    ShowDetail(item);
                }
            }

            // Releases one worker waiting in ConnectItem or DeleteItem, including one that
            // ShowDetail has just started.
            _onCollectionChangedWaitEventHandle.Set();
        }

        /// <summary>
        /// Matches by the item that owns the connector end, using the list's Contains.
        /// </summary>
        private bool ItemsToDeleteHasConnector(List<SelectableDesignerItemViewModelBase> itemsToRemove, FullyCreatedConnectorInfo connectorInfo)
        {
            return itemsToRemove.Contains(connectorInfo.DataItem);
        }

        /// <summary>
        /// Finishes startup once the toolbox has its group list: a requested group name is handed
        /// to the toolbox, otherwise a new diagram with a default name is created.
        /// </summary>
        private void OnAllGroupLoaded(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(_initialGroupName))
            {
                ToolBoxViewModel.GroupName = _initialGroupName;
            }
            else
            {
                CreateNewDiagram();
            }

            _work.End();
            IsBusy = false;

        }

        /// <summary>
        /// Loads the saved group chosen in the toolbox, after offering to save or discard pending
        /// edits; Cancel keeps the current diagram.
        /// </summary>
        private void OnSavedGroupSelected(object sender, EventArgs<string> eventArgs)
        {
            if (_isCollectionChanged)
            {
                CustomDialogResults result = _messageBoxService.ShowYesNoCancel(GroupManagerStrings.SaveChanges, CustomDialogIcons.Question);
                if (result == CustomDialogResults.Yes)
                {
                    ExecuteSaveCommand();
                }
                else if (result == CustomDialogResults.Cancel)
                {
                    return;
                }
                // Reached after Yes or No, so pending edits count as handled either way.
                _isCollectionChanged = false;
            }

            // With this flag set, CreateNewDiagram clears the diagram without adding a default
            // group node, and the collection handler skips every node added below, so no email
            // dialog opens and no extra connector is made.
            _isLoadingDiagram = true;
            CreateNewDiagram();

            // If the service returns null, the cleared diagram stays empty and _currentGroup stays
            // null.
            Group group = _shareService.GetGroup(string.Empty, eventArgs.Data);

            if (group != null)
            {
                _currentGroup = group;

                int userLeft = 150;
                ObservableCollection<SelectableDesignerItemViewModelBase> diagramItems = DiagramViewModel.Items;

                int userCount = group.UserEmails.Count();
                // Users are laid out 65 wide with 35 between them, a pitch of 100 starting at 150.
                // For 3 users the row spans 3*65 + 2*35 = 265, and groupLeft = 150 + (265 - 65) /
                // 2 = 250, the left edge of the middle user, so the group sits centred above the
                // row. The integer division drops halves.
                int totalUsersWidth = (userCount * 65) + ((userCount - 1) * 35);
                double groupLeft = userLeft + (totalUsersWidth - 65) / 2;
                GroupDesignerItemViewModel groupItem = new GroupDesignerItemViewModel(0, DiagramViewModel, groupLeft, 70,
                    group.Name);

                diagramItems.Add(groupItem);

                // Each user is placed at y 200 and connected from the group node, mirroring what
                // ConnectItem does for users added by hand.
                foreach (string email in group.UserEmails)
                {
                    UserDesignerItemViewModel emailItem = new UserDesignerItemViewModel(0, DiagramViewModel, userLeft, 200,
                        email);
                    ConnectorViewModel connector = CreateConnector(groupItem, emailItem);

                    diagramItems.Add(emailItem);
                    diagramItems.Add(connector);

                    userLeft += 100;
                }
                // The diagram is widened to fit the last user plus a margin. After n users,
                // userLeft is 150 + 100n.
                DiagramViewModel.Width = userLeft + 130;
            }
            // Cleared only after every node is in, so later user additions go through the handler
            // again.
            _isLoadingDiagram = false;
        }

        /// <summary>
        /// Helper for TryParseDiagram's failure paths: nulls the out parameter and returns false.
        /// </summary>
        private bool ReturnFalseParseDiagram(out Group group)
        {
            group = null;
            return false;
        }

        /// <summary>
        /// Asks for the email of a newly added user node; other item kinds are ignored. The dialog
        /// is modal and opens inside the collection handler, so any worker started here waits until
        /// the handler sets the event.
        /// </summary>
        private void ShowDetail(SelectableDesignerItemViewModelBase item)
        {
            if (item is UserDesignerItemViewModel)
            {
                UserDesignerItemViewModel userItem = item as UserDesignerItemViewModel;

                DialogSetting dialogSetting = new DialogSetting(GroupManagerStrings.UserDetail,
                    new Size(350, 160));

                UserDesignerItemData detail = new UserDesignerItemData(dialogSetting);
                bool? dialogResult = _visualizerService.ShowDialog(detail, false, ResizeMode.NoResize);
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // An email picked from the dialog's selection wins over a typed one.
                    string email = detail.SelectedEmail ?? detail.Email;
                    List<UserDesignerItemViewModel> userItems = DiagramViewModel.Items.OfType<UserDesignerItemViewModel>().ToList();

                    // The list includes the new node itself. An email already present on a user
                    // node is refused and the new node is removed.
                    if (userItems.All(u => u.Text != email))
                    {
                        userItem.Text = email;
                        _isCollectionChanged = true;

                        // Accepted: the node takes the email and is connected to the group node on
                        // a worker once the handler finishes.
                        Task.Factory.StartNew(() => ConnectItem(userItem));
                    }
                    else
                    {
                        _messageBoxService.ShowError(GroupManagerStrings.GroupAlreadyContainsUserWithIdenticalEmail);
                        Task.Factory.StartNew(() => DeleteItem(item));
                    }
                }
                else
                {
                    // A cancelled or closed dialog removes the node again.
                    Task.Factory.StartNew(() => DeleteItem(item));
                }
            }
        }

        /// <summary>
        /// Turns the diagram into a group, checking in order: exactly one group node, at least one
        /// connector, no unconnected user nodes (the user may delete them), a non-empty group name
        /// and non-empty emails. Each failed check shows its message and returns false with group
        /// null.
        /// </summary>
        private bool TryParseDiagram(out Group group)
        {
            DiagramViewModel diagram = DiagramViewModel;
            List<GroupDesignerItemViewModel> groupItems = diagram.Items.OfType<GroupDesignerItemViewModel>().ToList();
            List<UserDesignerItemViewModel> userItems = diagram.Items.OfType<UserDesignerItemViewModel>().ToList();

            // Zero group nodes and two or more share the same message.
            if (groupItems.Count != 1)
            {
                _messageBoxService.ShowError(GroupManagerStrings.MoreThanOneGroupElementError);
                return ReturnFalseParseDiagram(out group);
            }

            GroupDesignerItemViewModel groupItem = groupItems.First();
            string groupName = groupItem.Text;
            List<ConnectorViewModel> connectors = diagram.Items.OfType<ConnectorViewModel>().ToList();

            // Connectors that do not touch the group node pass this check but contribute no users
            // below.
            if (!connectors.Any())
            {
                _messageBoxService.ShowError(GroupManagerStrings.NoConnectionElementsError);
                return ReturnFalseParseDiagram(out group);
            }

            List<UserDesignerItemViewModel> connectedUserItems = new List<UserDesignerItemViewModel>();
            foreach (ConnectorViewModel connector in connectors)
            {
                UserDesignerItemViewModel connectedUserItem = GetConnectedUserItem(connector, groupItem);
                if (connectedUserItem != null)
                {
                    connectedUserItems.Add(connectedUserItem);
                }
            }

            // Validations
            List<UserDesignerItemViewModel> isolatedUserItems = userItems.Except(connectedUserItems).ToList();
            // Example: users A and B are connected and C stands alone; C is isolated, and OK
            // deletes it before the group is built from A and B, while Cancel stops the save.
            if (isolatedUserItems.Any())
            {
                CustomDialogResults result = _messageBoxService.ShowOkCancel(GroupManagerStrings.PresentNoConnectedItemsError,
                    CustomDialogIcons.Question);
                if (result == CustomDialogResults.OK)
                {
                    // The selection is cleared first, so the delete command removes exactly the
                    // unconnected users marked below.
                    DiagramViewModel.ClearSelectedItemsCommand.Execute(null);
                    foreach (UserDesignerItemViewModel isolatedUserItem in isolatedUserItems)
                    {
                        isolatedUserItem.IsSelected = true;
                    }
                    // This also sets the unsaved flag, which ExecuteSaveCommand clears again once
                    // parsing succeeds.
                    ExecuteDeleteSelectedItemsCommand();
                }
                else
                {
                    return ReturnFalseParseDiagram(out group);
                }
            }

            if (groupItems.Any(item => string.IsNullOrEmpty(item.Text)))
            {
                _messageBoxService.ShowError(GroupManagerStrings.NoGroupNameError);
                return ReturnFalseParseDiagram(out group);
            }
            // Only connected users are checked, since isolated ones were either deleted above or
            // have stopped the save.
            if (connectedUserItems.Any(item => string.IsNullOrEmpty(item.Text)))
            {
                _messageBoxService.ShowError(GroupManagerStrings.UserItemHasEmptyEmailError);
                return ReturnFalseParseDiagram(out group);
            }

            // Emails are taken in connector order; the group name comes from the single group
            // node's text.
            group = new Group(groupName, connectedUserItems.Select(item => item.Text));
            return true;
        }

        #endregion
    }
}

using System.Linq;
using DiagramDesigner;
using Evdetec.ED.Main.Localization.GroupManager;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.ViewModels.GroupManagerViewModels;
using Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels;
using Evdetec.Tests.DAL;
using Xunit;
using static Evdetec.Tests.Main.MainHarness;

namespace Evdetec.Tests.Main
{
    [Collection(ServerCollection.Name)]
    public class GroupManagerTests
    {
        public GroupManagerTests(ServerFixture server)
        {
            Start(server);
        }

        /// <summary>
        /// Users dropped on the diagram are connected to its group; a user whose connection was
        /// removed is deleted (the user agrees) before the group is saved, then the group is deleted.
        /// </summary>
        [Fact]
        public void GroupManager_SavesAGroupOfConnectedUsers_AndDeletesIt()
        {
            string friend = Fixture.RegisterConfirmed();
            LogInNewUser();
            // Begins behind the tray's Group manager item, which a Free account sees disabled.
            Ui.Run(() => MainWindow.ShowGroupManagerCommand.Execute(null));
            var manager = Visualizer.Last<GroupManagerViewModel>();
            Assert.False(manager.IsBusy);
            ObservableItems items = new ObservableItems(manager.DiagramViewModel);
            string group = items.Group.Text;

            string email = friend;
            Visualizer.Answer<UserDesignerItemData>(vm =>
            {
                vm.Email = email;
                vm.OkCommand.Execute(null);
            });
            Ui.Run(() => items.AddUser());
            email = "other@example.com";
            Ui.Run(() => items.AddUser());
            Assert.Equal(2, items.Connectors.Length);
            Ui.Run(() => manager.DiagramViewModel.Items.Remove(items.Connectors.Last()));
            // The user last clicked the connected user; saving deletes only the unconnected one.
            items.Users.First().IsSelected = true;

            Ui.Run(() => manager.SaveCommand.Execute(null));

            Assert.Contains(GroupManagerStrings.GroupSaved, Messages.Infos);
            var share = ApplicationServicesProvider.Instance.Provider.ShareService;
            Assert.Equal(new[] { friend }, share.GetGroup("", group).UserEmails.ToArray());
            UserDesignerItemViewModel user = Assert.Single(items.Users);
            Assert.Equal(friend, user.Text);

            // A known contact is preselected; once the text is an unknown address, it is typed in instead.
            string picked = null;
            Visualizer.Answer<UserDesignerItemData>(vm =>
            {
                picked = vm.SelectedEmail;
                vm.OkCommand.Execute(null);
            });
            Ui.Run(() => user.DoubleClickCommand.Execute(null));
            Assert.Equal(friend, picked);
            user.Text = "nobody@example.com";
            Ui.Run(() => user.DoubleClickCommand.Execute(null));
            Assert.Null(picked);

            Ui.Run(() => manager.DeleteGroupCommand.Execute(null));
            Assert.Contains(GroupManagerStrings.GroupDeleted, Messages.Infos);
            int count;
            uint limit = 20;
            Assert.DoesNotContain(share.GetGroups(out count, ref limit).Select(g => g.Name), name => name == group);
            Ui.Run(() => manager.CloseCommand.Execute(null));
        }

        private sealed class ObservableItems
        {
            private readonly DiagramViewModel _diagram;

            public ObservableItems(DiagramViewModel diagram)
            {
                _diagram = diagram;
            }

            public ConnectorViewModel[] Connectors
            {
                get { return _diagram.Items.OfType<ConnectorViewModel>().ToArray(); }
            }

            public UserDesignerItemViewModel[] Users
            {
                get { return _diagram.Items.OfType<UserDesignerItemViewModel>().ToArray(); }
            }

            public GroupDesignerItemViewModel Group
            {
                get { return _diagram.Items.OfType<GroupDesignerItemViewModel>().Single(); }
            }

            /// <summary>
            /// Drops a user item on the diagram, as the toolbox does.
            /// </summary>
            public void AddUser()
            {
                _diagram.Items.Add(new UserDesignerItemViewModel());
            }
        }
    }
}

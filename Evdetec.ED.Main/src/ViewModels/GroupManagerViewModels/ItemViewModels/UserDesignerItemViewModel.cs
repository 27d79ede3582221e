/*
 * A diagram item for a user, identified by the e-mail held in Text. Double-clicking loads the
 * contact list page by page through the share service and checks whether the current e-mail is
 * among the contacts. It then opens a user detail dialog that either preselects that contact or
 * shows the e-mail as free text. A confirmed dialog writes the chosen value back to Text.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using JetBrains.Annotations;
using DiagramDesigner;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.GroupManager;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;

namespace Evdetec.ED.Main.ViewModels.GroupManagerViewModels.ItemViewModels
{
    public class UserDesignerItemViewModel : DesignerItemViewModel
    {
        public const string StaticImageUrl = @"../../Images/user.png";

        private bool _mailInList;
        private IShareService _shareService;
        private List<string> _userList = new List<string>();

        public UserDesignerItemViewModel(int id, IDiagramViewModel parent, double left, double top, string email)
            : base(id, parent, left, top)
        {
            Text = email;
        }

        [UsedImplicitly]
        public UserDesignerItemViewModel()
        {
        }

        private Dispatcher MainDispatcher { get; set; }

        public override string ImageUrl
        {
            get { return StaticImageUrl; }
        }

        protected override void ExecuteDoubleClickCommand()
        {
            // Captures the dispatcher of the thread handling the double-click, which is then used
            // to run UpdateUsers for each page.
            MainDispatcher = Dispatcher.CurrentDispatcher;
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            int totalCount;
            int skip = 0;
            const int take = 20;

            // Pages of 20 are requested until skip reaches totalCount. For example, 45 contacts
            // mean requests at skip 0, 20 and 40. The do-while always makes at least one request,
            // even when totalCount turns out to be 0.
            do
            {
                var contacts = _shareService.GetContacts(out totalCount, skip, take);
                InvokeHelper.Invoke(MainDispatcher, () => UpdateUsers(contacts));
                skip += take;
            } while (skip < totalCount);


            // Contacts accumulate in _userList on every double click; _mailInList is worked out
            // afresh for the current text.
            _mailInList = false;
            int userListCount = _userList.Count;
            for (int i = 0; i < userListCount; i++)
            {
                if (_userList[i] == Text)
                {
                    _mailInList = true;
                }
            }

            var itemData = new UserDesignerItemData(new DialogSetting(GroupManagerStrings.UserDetail, new System.Windows.Size(350, 160)));
            // A known contact is preselected; any other text is offered for editing as a plain
            // e-mail.
            if (_mailInList)
                itemData.SelectedEmail = Text;
            else
                itemData.Email = Text;

            bool? result = UiService.ShowDialog(itemData, false, System.Windows.ResizeMode.NoResize);

            if (result == true)
            {
                // SelectedEmail wins when both are set; Email is used only when no contact was
                // selected.
                Text = itemData.SelectedEmail ?? itemData.Email;
            }
        }

        private void UpdateUsers(IEnumerable<string> contacts)
        {
            foreach (var mail in contacts)
            {
                _userList.Add(mail);
            }
        }
    }
}

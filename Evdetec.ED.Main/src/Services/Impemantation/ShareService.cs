/*
 * Manages sharing groups and share keys by delegating to a ShareModel. It also keeps a list of
 * group names, stored as one string in UserSettings.Current.SharedGroups, in step with deletions
 * and renames. Server units are mapped to Group objects by ConvertToGroup. Settings changes are
 * made and saved before the model call, so they stay in place even when the model call that
 * follows does not succeed.
 */
namespace Evdetec.ED.Main.Services.Impemantation
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Evdetec.CustomControls.Converters;
    using Evdetec.DAL;
    using Evdetec.DAL.Param;
    using Evdetec.ED.Main.Models;
    using Evdetec.ED.Main.Services.Contracts;
    using JetBrains.Annotations;

    public class ShareService : IShareService
    {
        private readonly ShareModel _model;

        public ShareService()
        {
            _model = new ShareModel();
        }

        public bool AddGroup(Group group)
        {
            // The login check short-circuits: when logged out, false is returned and the model is
            // not asked to add anything.
            return _model.IsLoggedIn() && _model.AddUnitKey(group.Name, group.UserEmails);
        }

        public bool AddShareKey(string fileName, IEnumerable<string> users, IEnumerable<string> groups)
        {
            return _model.AddShareKey(fileName, users, groups);
        }

        public bool DeleteGroup(string groupName)
        {
            // The name is removed from the saved settings first, whether or not the model's delete
            // then succeeds.
            DeleteGroupFromSettings(groupName);
            return _model.DeleteGroup(groupName);
        }

        public bool DeleteShareKey(string fileName, IEnumerable<string> users = null, IEnumerable<string> groups = null)
        {
            return _model.DeleteShareKey(fileName, users, groups);
        }

        public IEnumerable<string> GetContacts(out int count, int offset = 0, int limit = 20)
        {
            return _model.GetContacts(out count, offset, limit);
        }

        [CanBeNull]
        public Group GetGroup(string groupId = "", string groupName = "")
        {
            UnitParam unit = _model.GetUnit(groupId, groupName);
            return ConvertToGroup(unit);
        }

        [NotNull]
        public IEnumerable<Group> GetGroups(out int count, ref uint limit, uint? offset = null)
        {
            // limit is passed on by reference, so any value the model assigns reaches the caller;
            // units are mapped lazily, and a null unit maps to a null group.
            UnitParam[] units = _model.GetUnits(out count, ref limit, offset);
            return units.Select(ConvertToGroup);
        }

        public FileParam GetShareKey(string fileName)
        {
            return _model.GetShareKey(fileName);
        }

        public void UpdateGroup(Group group, string oldGroupName = "")
        {
            // newGroupName stays null unless an old name is given, and only then is the group
            // renamed in settings and the new name passed to the model.
            string newGroupName = null;
            if (!string.IsNullOrEmpty(oldGroupName))
            {
                newGroupName = group.Name;
                RenameGroupInSettings(oldGroupName, newGroupName);
            }

            _model.UpdateUnit(group.Id, newGroupName, group.UserEmails);
        }

        private static void DeleteGroupFromSettings(string groupName)
        {
            // The stored string is converted to a collection, edited and converted back, and
            // settings are saved only when the name was present.
            var groups = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(UserSettings.Current.SharedGroups);
            if (groups != null && groups.Contains(groupName))
            {
                groups.Remove(groupName);
                UserSettings.Current.SharedGroups = EnumerableToStringConverter.Instance.Convert(groups);
                UserSettings.Current.Save();
            }
        }

        private static void RenameGroupInSettings(string oldGroupName, string newGroupName)
        {
            var groups = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(UserSettings.Current.SharedGroups);
            if (groups != null && groups.Contains(oldGroupName))
            {
                // The old name is removed and the new one appended, so a renamed group moves to
                // the end of the stored list.
                groups.Remove(oldGroupName);
                groups.Add(newGroupName);
                UserSettings.Current.SharedGroups = EnumerableToStringConverter.Instance.Convert(groups);
                UserSettings.Current.Save();
            }
        }

        [CanBeNull]
        private Group ConvertToGroup(UnitParam unit)
        {
            if (unit == null)
            {
                return null;
            }

            var group = new Group(unit.Name) { Id = unit.Id };
            // Without unit users the Group keeps whatever UserEmails its constructor set;
            // otherwise the emails are projected lazily from each user's login.
            if (unit.UnitUser != null)
            {
                group.UserEmails = unit.UnitUser.Select(u => u.UserLogin);
            }

            return group;
        }
    }
}

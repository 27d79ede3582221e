/*
 * Manages groups and per-file share keys. Groups are added, updated, fetched and deleted, and a
 * file's key is granted to or revoked from lists of users and groups.
 */
using System.Collections.Generic;
using System.Windows;
using Evdetec.DAL.Param;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Models;

namespace Evdetec.ED.Main.Services.Contracts
{
    public interface IShareService
    {
        bool AddGroup(Group group);

        bool AddShareKey(string fileName, IEnumerable<string> users, IEnumerable<string> groups);

        bool DeleteGroup(string groupName);

        bool DeleteShareKey(string fileName, IEnumerable<string> users = null, IEnumerable<string> groups = null);

        /// <summary>
        /// Paged reads: contacts default to offset 0 and limit 20, and GetGroups takes its limit by
        /// reference, so the implementation can change it.
        /// </summary>
        IEnumerable<string> GetContacts(out int count, int offset = 0, int limit = 20);

        Group GetGroup(string groupId = "", string groupName = "");

        IEnumerable<Group> GetGroups(out int count, ref uint limit, uint? offset = null);

        DAL.Param.FileParam GetShareKey(string fileName);

        void UpdateGroup(Group group, string oldGroupName = "");
    }
}

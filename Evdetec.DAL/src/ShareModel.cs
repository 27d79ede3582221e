/*
 * Wraps file key sharing and group requests. Files are named through a single FileParam's
 * NewFileName, users by login and groups by name or id, and these are turned into UserParam or
 * UnitParam arrays. Every method runs its link with the current session id. Queries return null,
 * an empty array or a count of -1 when the reply is not valid, and most commands return whether it
 * was valid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Evdetec.DAL.Links;
using Evdetec.DAL.Param;
using Evdetec.DAL.Requests.Params;
using JetBrains.Annotations;

namespace Evdetec.DAL
{
    public class ShareModel : ModelBase
    {
        #region Методы

        /// <summary>
        /// Shares the named file's key with the given users and groups, and a null list leaves that
        /// part of the request unset.
        /// </summary>
        public bool AddShareKey(string fileName, IEnumerable<string> users, IEnumerable<string> groups)
        {
            var link = new AddShareKeyLink(DAL);
            var param = new AddShareKeyRequestParam
                            {
                                Files = new[] {new FileParam {NewFileName = fileName}},
                            };
            // Groups become UnitParam entries that carry only a name.
            if (groups != null)
            {
                param.Units = groups.Select(s => new UnitParam { Name = s }).ToArray();
            }
            if(users != null)
            {
                param.Users = users.Select(s => new UserParam {UserLogin = s}).ToArray();
            }
            link.Execute(SessionManager.SessionId, param);

            if(link.Response.IsSuccessfull())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a group holding the given logins. Users is enumerated at once, so it must not be
        /// null.
        /// </summary>
        public bool AddUnitKey([NotNull]string groupName, [NotNull]IEnumerable<string> users)
        {
            var link = new AddUnitLink(DAL);
            var param = new AddUnitRequestParam
                            {
                                UnitName = groupName,
                                Users = users.Select(s => new UserParam {UserLogin = s}).ToArray()
                            };
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes a group by name and returns whether the server accepted the request.
        /// </summary>
        public bool DeleteGroup(string groupName)
        {
            var link = new DeleteUnitLink(DAL);
            var param = new DeleteUnitRequestParam { UnitName = groupName };
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Revokes the file's key from users and groups; with both left null, the request names
        /// only the file.
        /// </summary>
        public bool DeleteShareKey(string fileName, IEnumerable<string> users = null, IEnumerable<string> groups = null)
        {
            var link = new DeleteShareKeyLink(DAL);
            var param = new DeleteShareKeyRequestParam {Files = new []{new FileParam{NewFileName = fileName}}};

            if (users != null)
            {
                param.Users = users.Select(u => new UserParam { UserLogin = u }).ToArray();
            }
            if (groups != null)
            {
                param.Units = groups.Select(group => new UnitParam { Name = group }).ToArray();
            }

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Request server's data about contacts
        /// </summary>
        /// <returns>Collection of contact logins</returns>
        public IEnumerable<string> GetContacts(out int count, int offset = 0, int limit = 20)
        {
            // Limit and offset go as decimal strings through a Communication request data type
            // rather than a DAL request param.
            var link = new GetContactLink(DAL);
            var param = new Communication.RequestData.GetContactRequestData
                            {
                                Limit = limit.ToString(),
                                Offset = offset.ToString()
                            };

            link.Execute(SessionManager.SessionId, param);

            // A successful reply without a contact list is handled like a failure, giving count -1
            // and an empty array.
            if (link.Response.IsSuccessfull() && link.ResponseParam.Contacts != null)
            {
                count = (int)link.ResponseParam.Count;
                // The result is lazy, so logins are projected from the stored contacts only when
                // the caller enumerates them.
                return link.ResponseParam.Contacts.Select(s => s.UserLogin);
            }

            count = -1;
            return new string[0];
        }

        /// <summary>
        /// Request data about specified key share of file
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <returns>File params</returns>
        public FileParam GetShareKey(string fileName)
        {
            // Returns the reply's first FileParam, or null if the request failed or listed no
            // files.
            var link = new GetShareKeyLink(DAL);
            var param = new GetShareKeyRequestParam {Files = new[] {new FileParam {NewFileName = fileName}}};

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Files != null)
            {
                return link.ResponseParam.Files.FirstOrDefault();
            }
            
            return null;
        }

        /// <summary>
        ///     Запрос данных об отдельной группе
        /// </summary>
        /// <param name="groupId">Идентификатор группы</param>
        /// <param name="groupName">Name of the group</param>
        /// <returns>Параметры запрошенной группы</returns>
        [CanBeNull]
        public UnitParam GetUnit([NotNull] string groupId = "", [NotNull] string groupName = "")
        {
            // Looks up one group by id or name, both defaulting to empty strings, and returns the
            // first unit in the reply or null.
            var link = new GetUnitLink(DAL);
            var param = new GetUnitRequestParam { UnitId = groupId, UnitName = groupName };

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Unit != null)
            {
                return link.ResponseParam.Unit.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        ///     Запрос данных о группах
        /// </summary>
        /// <returns>Параметры запрошенных групп</returns>
        [NotNull]
        public UnitParam[] GetUnits(out int count, ref uint limit, uint? offset = null)
        {
            // A null offset is sent as an empty string; otherwise both values go as decimal
            // strings.
            var link = new GetUnitLink(DAL);
            var param = new GetUnitRequestParam { Offset = offset != null ? ((uint)offset).ToString() : String.Empty, Limit = limit.ToString() };

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Unit != null)
            {
                // On success, limit is overwritten with the server's data_limit, which may differ
                // from the value asked for. On failure, limit keeps the caller's value and count
                // is -1.
                limit = link.ResponseParam.Limit;
                count = (int)link.ResponseParam.Count;
                return link.ResponseParam.Unit;
            }

            count = -1;
            return new UnitParam[0];
        }

        /// <summary>
        ///     Запрос на обновление информации о группе
        /// </summary>
        /// <param name="groupId">Идентификатор группы</param>
        public void UpdateUnit([NotNull] string groupId, string newGroupName, [NotNull]IEnumerable<string> users)
        {
            // Sends the new name and the member logins for the group with this id.
            var link = new UpdateUnitLink(DAL);
            var param = new UpdateUnitRequestParam
                            {
                                UnitId = groupId,
                                NewUnitName = newGroupName,
                                Users = users.Select(s => new UserParam { UserLogin = s }).ToArray()
                            };

            // Nothing is returned, and the method ends after Execute without reading the response.
            link.Execute(SessionManager.SessionId, param);
        }

        #endregion
    }
}

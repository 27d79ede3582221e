// Stand-in of the remote Evdetec server: the command handlers and the in-memory state they work on
// (accounts, sessions, keys, key files with shares, units, adverts, regions, feature catalogue).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Evdetec.Communication.RequestData;
using Evdetec.DAL.Links;
using Evdetec.DAL.Param;
using Evdetec.DAL.Requests;
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evdetec.Server
{
    public partial class StandInServer
    {
        #region Constants

        private const string FreeLicense = "1";
        private const string DesktopAppType = "1";
        private const string StateUnconfirmed = "1";
        private const string StateActive = "2";
        private const string DongleKeyType = "1";
        private const string SoftwareKeyType = "2";
        private const string InvalidUserState = "Invalid given user state.";

        private static readonly RegionParam[] _regions =
            new[] { "Africa", "Asia", "Australia", "Europe", "Middle East", "North America", "South America" }
                .Select((name, i) => new RegionParam { Id = (i + 1).ToString(CultureInfo.InvariantCulture), Name = name })
                .ToArray();

        private static readonly Dictionary<string, string> _featureNames = new Dictionary<string, string>
        {
            { "1", "Software key" }, { "4", "Encrypt file" }, { "5", "Keep original file" }, { "6", "Google Drive" },
            { "7", "Dropbox" }, { "8", "Show advertisement" }, { "9", "Share with users" }
        };

        /// <summary>
        /// Licence type -> feature ids of the desktop app. Nothing grants Pro ("2") or Enterprise ("3").
        /// </summary>
        private static readonly Dictionary<string, string[]> _catalogue = new Dictionary<string, string[]>
        {
            { FreeLicense, new[] { "1", "4", "5", "6", "7", "8", "9" } }
        };

        #endregion

        #region State

        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly List<DongleParam> _keys = new List<DongleParam>();
        private readonly List<KeyFile> _files = new List<KeyFile>();
        private readonly List<Unit> _units = new List<Unit>();
        private readonly List<AdvertisementParam> _adverts = new List<AdvertisementParam>();
        private readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        private int _nextId;

        private class Account
        {
            public UserParam Data;
            public string Password;
            public string Code;
        }

        private class Session
        {
            public Account User;
            public DateTime LastUse;
        }

        private class KeyFile
        {
            public string OwnerId, Name, OriginalName, InitVector, TtlEncrypt, KeyTypeId, DataKey;
            public readonly HashSet<string> Users = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly HashSet<Unit> Units = new HashSet<Unit>();
        }

        private class Unit
        {
            public string Id, OwnerId, Name;
            public List<string> Members = new List<string>();
        }

        #endregion

        #region Dispatch table

        private void On<T>(string command, bool needsSession, Func<T, Call, ResponseParam> run) where T : RequestParam
        {
            _handlers[command] = new Handler { ParamType = typeof(T), NeedsSession = needsSession, Run = (p, call) => run((T) p, call) };
        }

        private void RegisterCommands()
        {
            On<RequestParam>(Commands.GetServiceInfo, false, GetServiceInfo);
            On<RegisterRequestParam>(Commands.Register, false, Register);
            On<RegisterConfirmRequestParam>(Commands.RegisterConfirm, false, RegisterConfirm);
            On<LoginRequestParam>(Commands.Login, false, Login);
            On<RequestParam>(Commands.Logout, false, Logout);
            On<RequestParam>(Commands.GetSessionState, false, GetSessionState);
            On<VerifyCredentialsRequestParam>(Commands.VerifyCredentials, false, VerifyCredentials);
            On<RestorePasswordRequestParam>(Commands.RestorePassword, false, RestorePassword);
            On<ChangePasswordRequestParam>(Commands.ChangePassword, true, ChangePassword);
            On<GetUserDataRequestParam>(Commands.GetUserData, true, GetUserData);
            On<GetUsersRequestParam>(Commands.GetUsers, true, GetUsers);
            On<UpdateUserDataRequestParam>(Commands.UpdateUserData, true, UpdateUserData);
            On<AddKeyRequestParam>(Commands.AddKey, true, AddKey);
            On<GetKeyRequestParam>(Commands.GetKey, true, GetKey);
            On<UpdateKeyRequestParam>(Commands.UpdateKey, true, UpdateKey);
            On<AddKeyFileRequestParam>(Commands.AddKeyFile, true, AddKeyFile);
            On<GetKeyFileRequestParam>(Commands.GetKeyFile, true, GetKeyFile);
            On<AddShareKeyRequestParam>(Commands.AddShareKey, true, (p, c) => ChangeShares(c, p.Files, p.Units, p.Users, true));
            On<DeleteShareKeyRequestParam>(Commands.DeleteShareKey, true, (p, c) => ChangeShares(c, p.Files, p.Units, p.Users, false));
            On<GetShareKeyRequestParam>(Commands.GetShareKey, true, GetShareKey);
            On<AddUnitRequestParam>(Commands.AddUnit, true, AddUnit);
            On<GetUnitRequestParam>(Commands.GetUnit, true, GetUnit);
            On<UpdateUnitRequestParam>(Commands.UpdateUnit, true, UpdateUnit);
            On<DeleteUnitRequestParam>(Commands.DeleteUnit, true, DeleteUnit);
            On<GetContactRequestData>(Commands.GetContact, true, GetContact);
            On<GetRegionRequestParam>(Commands.GetRegion, false, (p, c) => new ResponseParam { Regions = _regions });
            On<GetAdvertisementRequestParam>(Commands.GetAdvertisement, true, GetAdvertisement);
            On<AddUpdateDelAdvertisementRequestParam>(Commands.AddAdvertisement, true, AddAdvertisement);
            On<AddUpdateDelAdvertisementRequestParam>(Commands.UpdateAdvertisement, true, UpdateAdvertisement);
            On<AddUpdateDelAdvertisementRequestParam>(Commands.DeleteAdvertisement, true, DeleteAdvertisement);
            On<GetFeatureProductRequestData>(Commands.GetFeatureProduct, true, GetFeatureProduct);
        }

        #endregion

        #region Accounts and sessions

        private ResponseParam GetServiceInfo(RequestParam p, Call call)
        {
            return new ResponseParam { Date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
        }

        private ResponseParam Register(RegisterRequestParam p, Call call)
        {
            Require(p.User, "USER_LOGIN");
            Require(p.Password, "USER_PAS");
            if (FindAccount(p.User) != null)
            {
                throw new ServerException(13, "User with this login is already registered.");
            }
            if (!Empty(p.RegionId) && _regions.All(r => r.Id != p.RegionId))
            {
                throw new ServerException(4, "Invalid ID_REGION value.");
            }

            var account = new Account
                          {
                              Password = p.Password,
                              Code = RandomDigits(6),
                              Data = new UserParam
                                     {
                                         UserId = NewId(), UserLogin = p.User, LicenseTypeId = FreeLicense, TtlLicense = String.Empty,
                                         RegionId = p.RegionId, OS = p.OS, UserRoleId = Empty(p.RoleId) ? "1" : p.RoleId,
                                         UserStateId = StateUnconfirmed, RegTime = Now()
                                     }
                          };
            _accounts.Add(account);
            _keys.Add(new DongleParam
                      {
                          KeyId = NewId(), KeyTypeId = SoftwareKeyType, DataKey = RandomHex(16), ValidKey = "1",
                          UserId = account.Data.UserId, UserLogin = account.Data.UserLogin
                      });
            Mail(p.User, "registration code", account.Code);
            return new ResponseParam();
        }

        private ResponseParam RegisterConfirm(RegisterConfirmRequestParam p, Call call)
        {
            Account account = CheckPassword(p.User, p.Password);
            if (account.Data.UserStateId != StateUnconfirmed)
            {
                throw new ServerException(11, InvalidUserState);
            }
            if (Empty(p.Passcode) || p.Passcode != account.Code)
            {
                throw new ServerException(14, "Invalid confirmation code.");
            }
            account.Data.UserStateId = StateActive;
            account.Code = null;
            return new ResponseParam();
        }

        private ResponseParam Login(LoginRequestParam p, Call call)
        {
            Account account = CheckPassword(p.User, p.Password);
            if (account.Data.UserStateId != StateActive)
            {
                throw new ServerException(11, InvalidUserState);
            }
            call.SessionId = RandomHex(16);
            _sessions[call.SessionId] = new Session { User = account, LastUse = DateTime.UtcNow };
            return new ResponseParam { UserId = account.Data.UserId };
        }

        private ResponseParam Logout(RequestParam p, Call call)
        {
            if (call.SessionId != null)
            {
                _sessions.Remove(call.SessionId);
            }
            call.SessionId = null;
            return new ResponseParam();
        }

        private ResponseParam GetSessionState(RequestParam p, Call call)
        {
            Session session;
            string state = call.SessionId == null || !_sessions.TryGetValue(call.SessionId, out session)
                               ? "Invalid"
                               : DateTime.UtcNow - session.LastUse > _sessionTimeout ? "Expired" : "Active";
            return new ResponseParam { SessionState = state };
        }

        /// <summary>
        /// The session's user; an unknown or idle-expired session is refused. Use renews the session.
        /// </summary>
        private Account CheckSession(Call call)
        {
            Session session;
            if (Empty(call.SessionId) || !_sessions.TryGetValue(call.SessionId, out session))
            {
                throw new ServerException(1, "Invalid session.");
            }
            if (DateTime.UtcNow - session.LastUse > _sessionTimeout)
            {
                throw new ServerException(1, "Session expired.");
            }
            session.LastUse = DateTime.UtcNow;
            return session.User;
        }

        private ResponseParam VerifyCredentials(VerifyCredentialsRequestParam p, Call call)
        {
            Account account = FindAccount(p.UserLogin);
            bool valid = account != null && !Empty(p.Password) && account.Password == p.Password;
            return new ResponseParam { IsValid = valid ? "1" : "0" };
        }

        private ResponseParam RestorePassword(RestorePasswordRequestParam p, Call call)
        {
            Account account = GetAccount(p.UserLogin);
            if (account.Data.UserStateId != StateActive)
            {
                throw new ServerException(11, InvalidUserState);
            }
            account.Password = RandomHex(4);
            Mail(account.Data.UserLogin, "new password", account.Password);
            return new ResponseParam();
        }

        private ResponseParam ChangePassword(ChangePasswordRequestParam p, Call call)
        {
            if (call.User.Password != p.OldPassword)
            {
                throw new ServerException(12, "Current password is invalid.");
            }
            Require(p.NewPassword, "NEW_PASSWORD");
            call.User.Password = p.NewPassword;
            return new ResponseParam();
        }

        private ResponseParam GetUserData(GetUserDataRequestParam p, Call call)
        {
            Account account = Empty(p.UserId) ? call.User : _accounts.FirstOrDefault(a => a.Data.UserId == p.UserId);
            if (account == null)
            {
                throw new ServerException(10, "User not found.");
            }
            return new ResponseParam { Users = new List<UserParam> { Copy(account.Data) } };
        }

        private ResponseParam GetUsers(GetUsersRequestParam p, Call call)
        {
            var filters = new Dictionary<string, string>
            {
                { "id_user", p.UserId }, { "user_login", p.UserLogin }, { "id_user_role", p.UserRoleId }, { "id_user_state", p.UserStateId },
                { "name_company", p.CompanyName }, { "valid_date", p.ValidDate }, { "ttl_license", p.DueTo }, { "mem_value", p.MemoryValue }
            };
            IEnumerable<UserParam> users = _accounts.Select(a => a.Data)
                .Where(u => filters.All(f => Empty(f.Value) || String.Equals(Field(u, f.Key), f.Value, StringComparison.OrdinalIgnoreCase)));
            var result = new ResponseParam();
            result.Users = Page(Sort(users, p), p, result).Select(Copy).ToList();
            return result;
        }

        /// <summary>
        /// Overwrites the given non-null fields; the id, login and licence fields stay as they are.
        /// </summary>
        private ResponseParam UpdateUserData(UpdateUserDataRequestParam p, Call call)
        {
            var fixedFields = new[] { "id_user", "user_login", "id_license_type", "ttl_license", "ttl", "valid_key", "key" };
            foreach (UserParam user in p.Users ?? new UserParam[0])
            {
                Account account = Empty(user.UserId) ? GetAccount(user.UserLogin) : _accounts.FirstOrDefault(a => a.Data.UserId == user.UserId);
                if (account == null)
                {
                    throw new ServerException(10, "User not found.");
                }
                JObject changes = JObject.FromObject(user, JsonSerializer.Create(_jsonSettings));
                foreach (string name in fixedFields)
                {
                    changes.Remove(name);
                }
                JsonSerializer.CreateDefault().Populate(changes.CreateReader(), account.Data);
            }
            return new ResponseParam();
        }

        #endregion

        #region Keys and key files

        private ResponseParam AddKey(AddKeyRequestParam p, Call call)
        {
            Require(p.TypeId, "ID_KEY_TYPE");
            Account owner = call.User;
            if (!Empty(p.UserId) || !Empty(p.UserLogin))
            {
                owner = (Empty(p.UserId) ? FindAccount(p.UserLogin) : _accounts.FirstOrDefault(a => a.Data.UserId == p.UserId));
                if (owner == null)
                {
                    throw new ServerException(10, "User not found.");
                }
            }
            var key = new DongleParam
                      {
                          KeyId = NewId(), KeyTypeId = p.TypeId, DataKey = p.DataKey ?? String.Empty, DeveloperId = p.DeveloperId,
                          ProductId = p.ProductId, Serial = p.Serial, MemoryValue = p.MemoryValue, ValidKey = "1",
                          UserId = owner.Data.UserId, UserLogin = owner.Data.UserLogin
                      };
            _keys.Add(key);
            return new ResponseParam();
        }

        private ResponseParam GetKey(GetKeyRequestParam p, Call call)
        {
            IEnumerable<DongleParam> keys = _keys.Where(k => k.UserId == call.User.Data.UserId
                                                             && (Empty(p.Id) || k.KeyId == p.Id)
                                                             && (Empty(p.TypeId) || k.KeyTypeId == p.TypeId)
                                                             && (Empty(p.MemoryValue) || k.MemoryValue == p.MemoryValue));
            var result = new ResponseParam();
            DongleParam[] page = Page(Sort(keys, p), p, result);
            // No key is a success without a "key" field.
            result.Keys = page.Length == 0 ? null : page.Select(Copy).ToList();
            return result;
        }

        /// <summary>
        /// Binds the plugged dongle to the caller's dongle record; never sets an expiry (ttl).
        /// </summary>
        private ResponseParam UpdateKey(UpdateKeyRequestParam p, Call call)
        {
            foreach (DongleParam dongle in p.Keys ?? new DongleParam[0])
            {
                DongleParam record = _keys.FirstOrDefault(k => k.UserId == call.User.Data.UserId && k.KeyTypeId == DongleKeyType);
                if (record == null)
                {
                    throw new ServerException(20, "Key not found.");
                }
                if (!Empty(dongle.Serial) && _keys.Any(k => k.UserId != call.User.Data.UserId && k.Serial == dongle.Serial))
                {
                    throw new ServerException(21, "The key is registered to another user.");
                }
                record.DeveloperId = dongle.DeveloperId ?? record.DeveloperId;
                record.ProductId = dongle.ProductId ?? record.ProductId;
                record.Serial = dongle.Serial ?? record.Serial;
                record.MemoryValue = dongle.MemoryValue ?? record.MemoryValue;
                record.DataKey = dongle.DataKey ?? record.DataKey;
                record.ValidKey = "1";
            }
            return new ResponseParam();
        }

        /// <summary>
        /// Stores each file under the client's name with its IV; the file's key is the owner's key
        /// of the requested type (software key, else the dongle record).
        /// </summary>
        private ResponseParam AddKeyFile(AddKeyFileRequestParam p, Call call)
        {
            string keyType = Empty(p.KeyTypeId) ? SoftwareKeyType : p.KeyTypeId;
            DongleParam key = _keys.Where(k => k.UserId == call.User.Data.UserId && !Empty(k.DataKey))
                .OrderBy(k => k.KeyTypeId == keyType ? 0 : 1)
                .FirstOrDefault(k => k.KeyTypeId == keyType || (keyType != SoftwareKeyType && k.KeyTypeId == DongleKeyType));
            if (key == null)
            {
                throw new ServerException(20, "Key not found.");
            }
            if (p.Files == null || p.Files.Length == 0)
            {
                throw new ServerException(3, "Can't find mandatory FILE parameter.");
            }

            var result = new ResponseParam();
            var files = new List<FileParam>();
            foreach (FileCredentialsParam entry in p.Files)
            {
                var file = new KeyFile
                           {
                               OwnerId = call.User.Data.UserId, OriginalName = entry.OriginalFileName, InitVector = entry.InitVector,
                               TtlEncrypt = entry.ShareLimitTime, KeyTypeId = keyType, DataKey = key.DataKey, Name = entry.EncryptedFileName
                           };
                KeyFile old = FindFile(file.Name);
                if (old != null && old.OwnerId != file.OwnerId)
                {
                    throw new ServerException(31, "A file with this name belongs to another user.");
                }
                // The owner encrypting a file of the same name again replaces the old record.
                _files.Remove(old);
                _files.Add(file);
                files.Add(new FileParam { NewFileName = file.Name, DataKey = file.DataKey });
            }
            result.Files = files.ToArray();
            return result;
        }

        /// <summary>
        /// The key of a file for its owner, its direct share users and the members of its shared
        /// units; recipients lose access after ttl_encrypt. No access: item_result "0".
        /// </summary>
        private ResponseParam GetKeyFile(GetKeyFileRequestParam p, Call call)
        {
            FileCredentialsParam asked = (p.Files ?? new FileCredentialsParam[0]).FirstOrDefault();
            if (asked == null || Empty(asked.EncryptedFileName))
            {
                throw new ServerException(3, "Can't find mandatory FILE_NAME parameter.");
            }
            KeyFile file = FindFile(asked.EncryptedFileName);
            var reply = new FileParam { NewFileName = asked.EncryptedFileName, ItemResult = "0" };
            if (file == null)
            {
                reply.ErrorMessage = "File not found.";
            }
            else if (!Empty(file.InitVector) && !Empty(asked.InitVector) && !String.Equals(file.InitVector, asked.InitVector, StringComparison.OrdinalIgnoreCase))
            {
                reply.ErrorMessage = "Init vector does not match.";
            }
            else if (!CanRead(file, call.User.Data))
            {
                reply.ErrorMessage = "The file is not shared with the user.";
            }
            else
            {
                reply.ItemResult = "1";
                reply.DataKey = file.DataKey;
                reply.KeyTypeId = file.KeyTypeId;
                reply.InitVector = file.InitVector;
                reply.OriginalFileName = file.OriginalName;
                reply.ShareLimitTime = file.TtlEncrypt;
            }
            return new ResponseParam { Files = new[] { reply } };
        }

        private bool CanRead(KeyFile file, UserParam user)
        {
            if (file.OwnerId == user.UserId)
            {
                return true;
            }
            bool shared = file.Users.Contains(user.UserLogin)
                          || file.Units.Any(u => u.Members.Contains(user.UserLogin, StringComparer.OrdinalIgnoreCase));
            DateTime until;
            bool expired = !Empty(file.TtlEncrypt) && DateTime.TryParse(file.TtlEncrypt, CultureInfo.InvariantCulture, DateTimeStyles.None, out until)
                           && DateTime.Today > until.Date;
            return shared && !expired;
        }

        #endregion

        #region Shares, units, contacts

        private KeyFile OwnFile(FileParam[] files, Call call)
        {
            FileParam asked = (files ?? new FileParam[0]).FirstOrDefault();
            KeyFile file = asked == null ? null : FindFile(asked.NewFileName);
            if (file == null || file.OwnerId != call.User.Data.UserId)
            {
                throw new ServerException(30, "The given file does not belong to the user.");
            }
            return file;
        }

        private ResponseParam ChangeShares(Call call, FileParam[] files, UnitParam[] units, UserParam[] users, bool add)
        {
            KeyFile file = OwnFile(files, call);
            List<Unit> shareUnits = (units ?? new UnitParam[0]).Select(u => GetOwnUnit(call, null, u.Name)).ToList();
            List<string> logins = (users ?? new UserParam[0]).Select(u => u.UserLogin).Where(l => !Empty(l)).ToList();
            foreach (Unit unit in shareUnits)
            {
                if (add)
                {
                    file.Units.Add(unit);
                }
                else
                {
                    file.Units.Remove(unit);
                }
            }
            foreach (string login in logins)
            {
                if (add)
                {
                    file.Users.Add(login);
                }
                else
                {
                    file.Users.Remove(login);
                }
            }
            return new ResponseParam();
        }

        /// <summary>
        /// user_data always holds the owner first; unit is left out when no unit shares the file.
        /// </summary>
        private ResponseParam GetShareKey(GetShareKeyRequestParam p, Call call)
        {
            KeyFile file = OwnFile(p.Files, call);
            var users = new List<UserParam> { new UserParam { UserId = call.User.Data.UserId, UserLogin = call.User.Data.UserLogin } };
            users.AddRange(file.Users.OrderBy(l => l).Select(l => new UserParam { UserLogin = l }));
            var reply = new FileParam
                        {
                            NewFileName = file.Name, OriginalFileName = file.OriginalName, ItemResult = "1", Users = users.ToArray(),
                            Units = file.Units.Count == 0 ? null : file.Units.Select(ToParam).ToArray()
                        };
            return new ResponseParam { Files = new[] { reply } };
        }

        private Unit GetOwnUnit(Call call, string id, string name)
        {
            Unit unit = _units.FirstOrDefault(u => u.OwnerId == call.User.Data.UserId && (Empty(id) ? u.Name == name : u.Id == id));
            if (unit == null)
            {
                throw new ServerException(40, "Unit not found.");
            }
            return unit;
        }

        private ResponseParam AddUnit(AddUnitRequestParam p, Call call)
        {
            Require(p.UnitName, "NAME_UNIT");
            if (_units.Any(u => u.OwnerId == call.User.Data.UserId && u.Name == p.UnitName))
            {
                throw new ServerException(41, "A unit with this name already exists.");
            }
            _units.Add(new Unit { Id = NewId(), OwnerId = call.User.Data.UserId, Name = p.UnitName, Members = Logins(p.Users) });
            return new ResponseParam();
        }

        private ResponseParam GetUnit(GetUnitRequestParam p, Call call)
        {
            IEnumerable<Unit> units = _units.Where(u => u.OwnerId == call.User.Data.UserId
                                                        && (Empty(p.UnitId) ? Empty(p.UnitName) || u.Name == p.UnitName : u.Id == p.UnitId));
            var result = new ResponseParam();
            result.Unit = Page(units, p, result).Select(ToParam).ToArray();
            return result;
        }

        private ResponseParam UpdateUnit(UpdateUnitRequestParam p, Call call)
        {
            Unit unit = GetOwnUnit(call, p.UnitId, p.UnitName);
            if (!Empty(p.NewUnitName) && p.NewUnitName != unit.Name)
            {
                if (_units.Any(u => u.OwnerId == unit.OwnerId && u.Name == p.NewUnitName))
                {
                    throw new ServerException(41, "A unit with this name already exists.");
                }
                unit.Name = p.NewUnitName;
            }
            if (p.Users != null)
            {
                unit.Members = Logins(p.Users);
            }
            return new ResponseParam();
        }

        private ResponseParam DeleteUnit(DeleteUnitRequestParam p, Call call)
        {
            Unit unit = GetOwnUnit(call, null, p.UnitName);
            _units.Remove(unit);
            foreach (KeyFile file in _files)
            {
                file.Units.Remove(unit);
            }
            return new ResponseParam();
        }

        /// <summary>
        /// Every other registered user, the members of the caller's units and whoever shared a
        /// file with the caller.
        /// </summary>
        private ResponseParam GetContact(GetContactRequestData p, Call call)
        {
            UserParam me = call.User.Data;
            IEnumerable<string> logins = _accounts.Select(a => a.Data.UserLogin)
                .Concat(_units.Where(u => u.OwnerId == me.UserId).SelectMany(u => u.Members))
                .Concat(_files.Where(f => f.OwnerId != me.UserId && CanRead(f, me))
                            .Select(f => _accounts.First(a => a.Data.UserId == f.OwnerId).Data.UserLogin));
            var result = new ResponseParam();
            result.Contacts = Page(logins.Where(l => !String.Equals(l, me.UserLogin, StringComparison.OrdinalIgnoreCase))
                                       .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(l => l, StringComparer.OrdinalIgnoreCase), p, result)
                .Select(l => new ContactParam { UserLogin = l }).ToArray();
            return result;
        }

        private static List<string> Logins(UserParam[] users)
        {
            return (users ?? new UserParam[0]).Select(u => u.UserLogin).Where(l => !Empty(l)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static UnitParam ToParam(Unit unit)
        {
            return new UnitParam { Id = unit.Id, Name = unit.Name, UnitUser = unit.Members.Select(m => new UserParam { UserLogin = m }).ToArray() };
        }

        #endregion

        #region Adverts and features

        private ResponseParam GetAdvertisement(GetAdvertisementRequestParam p, Call call)
        {
            // With a ttl filter only the adverts still valid on that day (or with no ttl) are listed.
            DateTime from;
            if (!DateTime.TryParse(p.DueTo, CultureInfo.InvariantCulture, DateTimeStyles.None, out from))
            {
                from = DateTime.MinValue;
            }
            IEnumerable<AdvertisementParam> ads = _adverts.Where(a => Empty(a.DueTo) || DateTime.Parse(a.DueTo, CultureInfo.InvariantCulture).Date >= from.Date);
            var result = new ResponseParam();
            result.Advertisements = Page(Sort(ads, p), p, result).Select(Copy).ToArray();
            result.Limit = (uint) result.Advertisements.Length;
            return result;
        }

        private ResponseParam AddAdvertisement(AddUpdateDelAdvertisementRequestParam p, Call call)
        {
            var added = new List<AdvertisementParam>();
            foreach (AdvertisementParam ad in Validate(p.Advertisements))
            {
                AdvertisementParam stored = Copy(ad);
                stored.AddId = NewId();
                _adverts.Add(stored);
                added.Add(Copy(stored));
            }
            return new ResponseParam { Advertisements = added.ToArray() };
        }

        private ResponseParam UpdateAdvertisement(AddUpdateDelAdvertisementRequestParam p, Call call)
        {
            foreach (AdvertisementParam ad in Validate(p.Advertisements))
            {
                _adverts[_adverts.IndexOf(FindAdvert(ad))] = Copy(ad);
            }
            return new ResponseParam();
        }

        private ResponseParam DeleteAdvertisement(AddUpdateDelAdvertisementRequestParam p, Call call)
        {
            if (p.Advertisements == null)
            {
                throw new ServerException(3, "Can't find TBL_ADVERTISEMENT mandatory parameter.");
            }
            foreach (AdvertisementParam ad in p.Advertisements)
            {
                _adverts.Remove(FindAdvert(ad));
            }
            return new ResponseParam();
        }

        private AdvertisementParam FindAdvert(AdvertisementParam ad)
        {
            AdvertisementParam found = _adverts.FirstOrDefault(a => !Empty(ad.AddId) && a.AddId == ad.AddId);
            if (found == null)
            {
                throw new ServerException(50, "Advertisement not found.");
            }
            return found;
        }

        /// <summary>
        /// The checks in the order the client maps their texts; links must be absolute URIs.
        /// </summary>
        private AdvertisementParam[] Validate(AdvertisementParam[] ads)
        {
            if (ads == null || ads.Length == 0)
            {
                throw new ServerException(3, "Can't find TBL_ADVERTISEMENT mandatory parameter.");
            }
            Uri uri;
            DateTime ttl;
            foreach (AdvertisementParam ad in ads)
            {
                if (!Uri.TryCreate(ad.ScreenAddLink, UriKind.Absolute, out uri))
                {
                    throw new ServerException(3, "Can't find mandatory SCREEN_ADD_LINK parameter.");
                }
                if (!Uri.TryCreate(ad.HomePageLink, UriKind.Absolute, out uri))
                {
                    throw new ServerException(3, "Can't find mandatory HOME_PAGE_LINK parameter.");
                }
                if (Empty(ad.RegionId))
                {
                    throw new ServerException(3, "Can't find mandatory ID_REGION parameter.");
                }
                if (_regions.All(r => r.Id != ad.RegionId))
                {
                    throw new ServerException(4, "Invalid ID_REGION value.");
                }
                if (!Empty(ad.DueTo) && (!DateTime.TryParse(ad.DueTo, CultureInfo.InvariantCulture, DateTimeStyles.None, out ttl) || ttl.Date <= DateTime.Today))
                {
                    throw new ServerException(4, "TTL parameter should be in future only.");
                }
            }
            return ads;
        }

        /// <summary>
        /// The catalogue narrowed to the caller: the desktop app and the caller's licence type.
        /// </summary>
        private ResponseParam GetFeatureProduct(GetFeatureProductRequestData p, Call call)
        {
            string license = call.User.Data.LicenseTypeId;
            var features = _catalogue[license].Select(id => new FeatureData { Id = id, Name = _featureNames[id] }).ToArray();
            return new ResponseParam
                   {
                       FeatureProduct = new FeatureProductData
                                        {
                                            AppTypes = new[]
                                                       {
                                                           new AppTypeData
                                                           {
                                                               Id = DesktopAppType,
                                                               LicenseTypes = new[] { new LicenseTypeData { Id = license, Features = features } }
                                                           }
                                                       }
                                        }
                   };
        }

        #endregion

        #region Helpers

        private static bool Empty(string value)
        {
            return String.IsNullOrEmpty(value);
        }

        private static void Require(string value, string name)
        {
            if (Empty(value))
            {
                throw new ServerException(3, "Can't find mandatory " + name + " parameter.");
            }
        }

        private Account FindAccount(string login)
        {
            return _accounts.FirstOrDefault(a => String.Equals(a.Data.UserLogin, login, StringComparison.OrdinalIgnoreCase));
        }

        private Account GetAccount(string login)
        {
            Account account = Empty(login) ? null : FindAccount(login);
            if (account == null)
            {
                throw new ServerException(10, "User not found.");
            }
            return account;
        }

        private Account CheckPassword(string login, string password)
        {
            Account account = GetAccount(login);
            if (account.Password != password)
            {
                throw new ServerException(12, "Invalid login or password.");
            }
            return account;
        }

        private KeyFile FindFile(string name)
        {
            return Empty(name) ? null : _files.FirstOrDefault(f => f.Name == name);
        }

        private string NewId()
        {
            return (++_nextId).ToString(CultureInfo.InvariantCulture);
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private string RandomHex(int bytes)
        {
            var data = new byte[bytes];
            _random.GetBytes(data);
            return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
        }

        private string RandomDigits(int count)
        {
            var data = new byte[count];
            _random.GetBytes(data);
            return new string(data.Select(b => (char) ('0' + b % 10)).ToArray());
        }

        /// <summary>
        /// A detached copy, so replies never share objects with the state.
        /// </summary>
        private static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, _jsonSettings),
                                                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        private static string Field(object item, string name)
        {
            return (string) JObject.FromObject(item)[name];
        }

        private static IEnumerable<T> Sort<T>(IEnumerable<T> items, RequestParam p)
        {
            if (Empty(p.SortParam))
            {
                return items;
            }
            Func<T, string> key = item => Field(item, p.SortParam);
            return p.SortDirection != null && p.SortDirection.StartsWith("desc", StringComparison.OrdinalIgnoreCase)
                       ? items.OrderByDescending(key, StringComparer.OrdinalIgnoreCase)
                       : items.OrderBy(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// One page by data_offset/data_limit; sets data_count (all matches) and data_limit (the
        /// limit asked for, or the number returned when none was).
        /// </summary>
        private static T[] Page<T>(IEnumerable<T> items, RequestParam p, ResponseParam result)
        {
            T[] all = items.ToArray();
            int offset, limit;
            Int32.TryParse(p.Offset, out offset);
            Int32.TryParse(p.Limit, out limit);
            T[] page = all.Skip(Math.Max(offset, 0)).Take(limit > 0 ? limit : Int32.MaxValue).ToArray();
            result.Count = (uint) all.Length;
            result.Limit = (uint) (limit > 0 ? limit : page.Length);
            return page;
        }

        #endregion
    }
}

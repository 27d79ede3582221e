/*
 * Encrypts one file from start to finish. It checks that the input can be read, decides online or
 * offline from the login state and a ping, gets a key, and builds the target folder and name. It
 * then writes the file through CryptographyManager, moves it out of Temp if asked, registers it
 * and its share keys on the server, and optionally mails the file and deletes the original.
 * SelectShareTargets fills the recipient fields that GetShareLimitTime, SendMail and the result
 * settings read later, so it must run before them. Callers use Create, then either Encrypt on
 * their own thread or EncryptAsync, whose UI continuation reads _settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Tray;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Models
{
    /// <summary>
    /// Encrypts one file. Online the key follows the user's settings and permissions and the file
    /// is registered on the server; offline the plugged USB key encrypts and the name ends in "_f".
    /// The result is named "&lt;name&gt;_gocrypt[_yyyy-MM-dd][_f]&lt;ext&gt;", as DecryptionManager
    /// parses it.
    /// </summary>
    public class EncryptionManager
    {
        /// <summary>
        /// Both suffixes go between the base name and the extension, so the extension stays last
        /// and the file keeps its type.
        /// </summary>
        private const string EncryptedSuffix = "_gocrypt";
        private const string OfflineSuffix = "_f";

        private IMessageBoxService _messageBoxService;
        private IAccountService _accountService;
        private ICryptographyService _cryptographyService;
        private string _inputFileName;
        /// <summary>
        /// Only SelectShareTargets sets this; when true, Encrypt mails the file even if the Send
        /// action was not requested.
        /// </summary>
        private bool _isNeedSendMail;
        private IPermission _permission;
        /// <summary>
        /// Filled only at the end of a successful Encrypt, and read only by OnEncryptionFinish.
        /// </summary>
        private EncryptionSettings _settings;
        /// <summary>
        /// These start empty, so when sharing is not chosen, GetShareLimitTime, SendMail and the
        /// result settings all see no recipients; SelectShareTargets replaces both lists.
        /// </summary>
        private List<string> _sharedGroups = new List<string>();
        private List<string> _sharedUsers = new List<string>();
        private IShareService _shareService;
        private IViewModelService _viewModelService;

        /// <summary>
        /// Private, so Create is the only way to get an instance.
        /// </summary>
        private EncryptionManager(string inputFileName)
        {
            // Every service is fetched once here, so an instance keeps using the services that
            // were registered when it was created.
            Initialize(inputFileName);
        }

        /// <summary>
        /// Key type to encrypt with when online; None takes the user's default.
        /// </summary>
        public KeyType KeyType { get; set; }

        /// <summary>
        /// Full path of the encrypted file, set when Encrypt succeeds.
        /// </summary>
        public string TargetFileName { get; private set; }

        public static EncryptionManager Create(string inputFilePath)
        {
            return new EncryptionManager(inputFilePath);
        }

        /// <summary>
        /// Runs on the calling thread; dialogs and messages marshal themselves. False when the user
        /// cancelled or a check refused, after the message that tells why.
        /// </summary>
        public bool Encrypt(EncryptAdditionalAction action, DestinationFolder folder)
        {
            // Stays null until the crypto step begins, which lets the catch block tell whether
            // there is a work item to cancel.
            Work work = null;
            // Holds the path of a written file that must be deleted if a later step fails; null
            // means there is nothing to remove, or the file must be kept.
            string unregisteredFileName = null;
            try
            {
                if (!CanReadInputFile())
                {
                    return false;
                }

                bool isLoggined = _accountService.IsLoggined();
                // Online needs both a login and a server that answers the ping; a logged-in user
                // whose ping fails gets the offline notice and goes on with the USB key.
                bool online = isLoggined && _accountService.Ping();
                if (isLoggined && !online)
                {
                    _messageBoxService.ShowInformation(MessageTranslator.Instance.GetMessage(LocalizableMessage.OfflineMode));
                }

                bool share = action.HasFlag(EncryptAdditionalAction.Share);
                // Sharing and sending both need the server, so they stop here when offline; the
                // message depends on whether the user is logged in at all.
                if (!online && (share || action.HasFlag(EncryptAdditionalAction.Send)))
                {
                    _messageBoxService.ShowError(isLoggined ? CryptographyStrings.NoConnectionWithServer : CryptographyStrings.EncryptNotLogged);
                    return false;
                }

                Key key = online ? GetOnlineKey() : GetOfflineKey(isLoggined);
                // The share dialog opens only after a key has been obtained, and it must come
                // before GetShareLimitTime, which reads the groups it selects.
                if (key == null || (share && !SelectShareTargets()))
                {
                    return false;
                }

                DateTime? shareLimitTime = share ? GetShareLimitTime() : null;
                string folderPath = GetFolderPath(folder);
                if (folderPath == null)
                {
                    return false;
                }

                // With the name "report.pdf", an offline run gives "report_gocrypt_f.pdf", and an
                // online group share with a limit gives "report_gocrypt_<date>.pdf".
                string targetFileName = Path.Combine(folderPath, GetEncryptedFileName(shareLimitTime, !online));
                // If the user confirms with Ok, the same path is used and the new output replaces
                // the existing file.
                if (File.Exists(targetFileName) &&
                    _messageBoxService.ShowOkCancel(CryptographyStrings.FileAlreadyExistsDoYouWantToReplaceIt, CustomDialogIcons.Question) != CustomDialogResults.Ok)
                {
                    return false;
                }

                // A file bound for a synchronized folder is written in Temp and then moved, so a
                // half-written file is never synchronized.
                bool move = action.HasFlag(EncryptAdditionalAction.Move);
                // The Temp copy keeps the final file name, so the move only changes the folder.
                unregisteredFileName = move ? Path.Combine(GetTempFolderPath(), Path.GetFileName(targetFileName)) : targetFileName;

                // Work starts only at this point, so the earlier returns leave no work to cancel.
                work = WorkWatcher.Default.StartWork(WorkAction.Encrypt);
                // Nothing is deleted on this path; Cancel gets null for the file.
                if (!new CryptographyManager(_inputFileName, unregisteredFileName).Encrypt(key))
                {
                    _messageBoxService.ShowError(CryptographyStrings.KeyForEncryptionNotValid);
                    return Cancel(work, null);
                }

                if (move)
                {
                    // If the move fails, the copy left in Temp is deleted.
                    if (!MoveFile(unregisteredFileName, targetFileName))
                    {
                        return Cancel(work, unregisteredFileName);
                    }
                    // From here on, a failure removes the file at its final place.
                    unregisteredFileName = targetFileName;
                }

                // Offline files are never registered, so they stay on disk without a server
                // record.
                if (online && !Register(targetFileName, key, folder, shareLimitTime))
                {
                    return Cancel(work, unregisteredFileName);
                }
                // Once the server knows the file, it is kept even if sharing or mailing fails
                // later.
                unregisteredFileName = null;

                // Share keys are added under the bare file name, the same name Register derives
                // from the target path.
                if (share && !_shareService.AddShareKey(Path.GetFileName(targetFileName), _sharedUsers, _sharedGroups))
                {
                    return Cancel(work, null);
                }

                if (action.HasFlag(EncryptAdditionalAction.Send) || _isNeedSendMail)
                {
                    // With SendByEmail the file sits in Temp only so it can be mailed, so the
                    // sender is told to delete it afterwards.
                    SendMail(targetFileName, folder == DestinationFolder.SendByEmail);
                }

                if (action.HasFlag(EncryptAdditionalAction.DeleteOriginalFile))
                {
                    // The original is deleted only after every earlier step has succeeded; a
                    // failed delete shows a message but still counts as success.
                    DeleteOriginalFile();
                }

                TargetFileName = targetFileName;
                // Users and Groups share the same list instances as the fields.
                _settings = new EncryptionSettings
                {
                    FileName = _inputFileName,
                    EncryptedFileName = targetFileName,
                    KeyType = key.KeyType,
                    SaveToFolder = folderPath,
                    Users = _sharedUsers,
                    Groups = _sharedGroups,
                    ShareTimeLimit = shareLimitTime
                };
                // Ending the work marks it as done; every failure path cancels it instead.
                work.End();
                return true;
            }
            catch
            {
                if (work != null)
                {
                    // An exception cleans up like a refusal would, then propagates; under
                    // EncryptAsync it reaches the faulted continuation.
                    Cancel(work, unregisteredFileName);
                }
                throw;
            }
        }

        public void EncryptAsync(EncryptAdditionalAction action, DestinationFolder folder)
        {
            // The task is created without starting, so both continuations are attached before it
            // can finish.
            Task<bool> encryptionTask = new Task<bool>(() => Encrypt(action, folder));
            // It runs only when Encrypt returned normally, so reading Result cannot throw here; it
            // runs on the UI scheduler because it opens dialogs.
            encryptionTask.ContinueWith(
                completedEncryptionTask => OnEncryptionFinish(completedEncryptionTask.Result),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskSchedulerRegistry.Default.UITaskScheduler);
            // An exception thrown by Encrypt arrives here as the task's AggregateException and is
            // handled on the UI scheduler.
            encryptionTask.ContinueWith(
                faultedEncryptionTask => MainRegistry.Instance.ExceptionHandler.Handle(faultedEncryptionTask.Exception),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskSchedulerRegistry.Default.UITaskScheduler);
            // Starting on the default scheduler keeps the encryption off the UI thread.
            encryptionTask.Start(TaskSchedulerRegistry.Default.DefaultTaskScheduler);
        }

        /// <summary>
        /// Removes a file that was written but is not registered (no one could decrypt it), and
        /// ends the work as cancelled.
        /// </summary>
        private static bool Cancel(Work work, string unregisteredFileName)
        {
            // The existence check matters because a failure can come before the file was ever
            // written.
            if (unregisteredFileName != null && File.Exists(unregisteredFileName))
            {
                File.Delete(unregisteredFileName);
            }
            work.Cancel();
            return false;
        }

        private bool CanReadInputFile()
        {
            try
            {
                // The stream is opened only to test access and is closed straight away; exceptions
                // that are not IOExceptions, such as UnauthorizedAccessException, reach Encrypt's
                // caller.
                using (File.OpenRead(_inputFileName))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                _messageBoxService.ShowError(TrayStrings.FileUsedByAnotherProcess);
                return false;
            }
        }

        /// <summary>
        /// The USB key must be in date; then it records its use and, where the handler asks for it,
        /// the user proves the key with the account's credentials.
        /// </summary>
        private bool CheckHardwareKey(Key hardwareKey)
        {
            IDateTimeHelper dateTimeHelper = new DateTimeHelper();
            // Only dates are compared, so a key whose DueTo falls on day D works through all of
            // day D and is refused from day D+1; a key with no DueTo is always refused.
            if (!hardwareKey.DueTo.HasValue || hardwareKey.DueTo.Value.Date < dateTimeHelper.GetVerifyWithServerDateTime().Date)
            {
                _messageBoxService.ShowError(CryptographyStrings.KeyForEncryptionNotValid);
                return false;
            }
            // The last-used date is written before any credential prompt, so it is recorded even
            // if the user cancels that prompt.
            hardwareKey.WriteLastUsedDate();

            HardwareSignatureHandler signatureHandler = HardwareSignatureHandler.Create(hardwareKey);
            if (signatureHandler == null)
            {
                // No handler means no credential prompt, and the key is accepted.
                return true;
            }

            // An uninitialized signature first asks the user to agree to log in; an initialized
            // one goes straight to the credentials dialog.
            if (!signatureHandler.IsSignatureInitialized)
            {
                CustomDialogResults answer = _messageBoxService.ShowYesNo(MessageTranslator.Instance.GetMessage(LocalizableMessage.NeedLoginForVerifyUsbKey), CustomDialogIcons.Question);
                if (answer != CustomDialogResults.Yes)
                {
                    return false;
                }
            }

            CredentialsViewModel credentials = _viewModelService.ShowCredentials(signatureHandler);
            return !credentials.IsNeedCancelAction;
        }

        private void DeleteOriginalFile()
        {
            try
            {
                File.Delete(_inputFileName);
            }
            catch (Exception)
            {
                _messageBoxService.ShowError(CryptographyStrings.CanotDeleteOriginalFileError);
            }
        }

        private string GetEncryptedFileName(DateTime? shareLimitTime, bool offline)
        {
            string name = Path.GetFileNameWithoutExtension(_inputFileName) + EncryptedSuffix;
            if (shareLimitTime.HasValue)
            {
                // The invariant culture keeps this part as digits in year-month-day order whatever
                // the user's culture is.
                name += "_" + shareLimitTime.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            if (offline)
            {
                name += OfflineSuffix;
            }
            return name + Path.GetExtension(_inputFileName);
        }

        /// <summary>
        /// Null after an error message when the chosen folder cannot be used.
        /// </summary>
        private string GetFolderPath(DestinationFolder folder)
        {
            string folderPath;
            switch (folder)
            {
                case DestinationFolder.CurrentPlace:
                    // GetFullPath resolves a relative input path against the current directory
                    // before its folder is taken.
                    return Path.GetDirectoryName(Path.GetFullPath(_inputFileName));
                case DestinationFolder.MyDocuments:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case DestinationFolder.SendByEmail:
                    // The file is placed in Temp because it exists only to be mailed and is
                    // removed after sending.
                    return GetTempFolderPath();
                case DestinationFolder.Dropbox:
                    folderPath = UserSettings.Current.DropboxFolder;
                    break;
                case DestinationFolder.GDrive:
                    folderPath = UserSettings.Current.GDriveFolder;
                    break;
                default:
                    folderPath = UserSettings.Current.LocalFolder;
                    break;
            }

            if (string.IsNullOrEmpty(folderPath))
            {
                // A folder that is not set falls back to My Documents with a notice rather than an
                // error, and that fallback path is not validated.
                _messageBoxService.ShowInformation(CryptographyStrings.FolderNotSetDirectToMyDocuments);
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            if (!FolderHelper.IsAbsolutePathValid(folderPath) || !FolderHelper.CheckDirectoryAccess(folderPath))
            {
                _messageBoxService.ShowError(CryptographyStrings.DestinationFolderIsNotValid);
                return null;
            }
            return folderPath;
        }

        /// <summary>
        /// The physical USB key; null after a message when none is plugged or it was never
        /// registered.
        /// </summary>
        private Key GetHardwareKey(bool isLoggined)
        {
            try
            {
                // Exceptions other than the two below pass up to Encrypt.
                return new HardwareManager().GetHardwareKey();
            }
            catch (KeyNotFoundException)
            {
                // A user who is not logged in is told to log in instead of being told the dongle
                // is missing.
                _messageBoxService.ShowError(isLoggined
                    ? MessageTranslator.Instance.GetMessage(LocalizableMessage.EncryptNotFoundDongle)
                    : CryptographyStrings.EncryptNotLogged);
                return null;
            }
            catch (NoInitializedException)
            {
                _messageBoxService.ShowError(CryptographyStrings.DongleNotInitializedError);
                return null;
            }
        }

        /// <summary>
        /// Without the server only the USB key can encrypt; the file is then marked "_f".
        /// </summary>
        private Key GetOfflineKey(bool isLoggined)
        {
            Key hardwareKey = GetHardwareKey(isLoggined);
            if (hardwareKey == null || !CheckHardwareKey(hardwareKey))
            {
                return null;
            }
            return hardwareKey;
        }

        /// <summary>
        /// The software key is the one the server hands back for the file. A hardware (or
        /// software plus hardware) file is encrypted with the plugged USB key, which must match the
        /// account's key record, as decryption checks it.
        /// </summary>
        private Key GetOnlineKey()
        {
            // A key type set on the manager overrides the user's default.
            KeyType keyType = KeyType != KeyType.None ? KeyType : UserSettings.Current.DefaultEncryptionKey;
            if (keyType == KeyType.None)
            {
                _messageBoxService.ShowError(CryptographyStrings.KeyTypeMustBeSelectedError);
                return null;
            }

            if (!IsKeyTypeEnabled(keyType))
            {
                _messageBoxService.ShowError(CryptographyStrings.EncryptionNotAvailable);
                return null;
            }

            if (keyType == KeyType.SoftwareKey)
            {
                // The software key comes from the server and needs no USB device.
                Key softwareKey = _cryptographyService.GetKey(KeyType.SoftwareKey);
                if (softwareKey == null)
                {
                    _messageBoxService.ShowError(CryptographyStrings.NoSoftwareKeyError);
                }
                return softwareKey;
            }

            // Both the HardwareKey and Both types look up the account's Both record.
            Key registeredKey = _cryptographyService.GetKey(KeyType.Both);
            if (registeredKey == null)
            {
                _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.NoHardwareKeyInDatabase));
                return null;
            }

            if (!registeredKey.ValidKey)
            {
                _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.HardwareKeyInvalid));
                return null;
            }

            Key hardwareKey = GetHardwareKey(true);
            if (hardwareKey == null)
            {
                return null;
            }

            // Key.Equals decides whether the plugged key is the registered one.
            if (!registeredKey.Equals(hardwareKey))
            {
                _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.DongleNotValid));
                return null;
            }

            // The expiry the server holds is the one that counts; the USB key takes it over.
            if (registeredKey.DueTo != hardwareKey.DueTo)
            {
                hardwareKey.DueTo = registeredKey.DueTo;
                hardwareKey.WriteDueTo();
            }

            if (!CheckHardwareKey(hardwareKey))
            {
                return null;
            }
            // The requested type goes onto the key so that Register records HardwareKey or Both
            // instead of whatever the device reports.
            hardwareKey.KeyType = keyType;
            return hardwareKey;
        }

        /// <summary>
        /// The user's time limit applies to group shares only, and only where the licence has
        /// time-limited encryption.
        /// </summary>
        private DateTime? GetShareLimitTime()
        {
            // default(DateTime) stands for a limit that was never set.
            if (!_permission.TimeEncryptionEnabled || UserSettings.Current.TimeShareLimit == default(DateTime))
            {
                return null;
            }

            if (_sharedGroups.Count == 0)
            {
                _messageBoxService.ShowInformation(CryptographyStrings.TimeLimitEncryptionAvailableForGroupSharingOnly);
                return null;
            }
            // Only the date is kept, which matches the yyyy-MM-dd part of the file name.
            return UserSettings.Current.TimeShareLimit.Date;
        }

        private static string GetTempFolderPath()
        {
            string tempFolderPath = MainRegistry.Instance.SettingsTempFolderPath;
            // The Temp folder is created when first needed, since MainRegistry only computes its
            // path.
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }
            return tempFolderPath;
        }

        private void Initialize(string inputFileName)
        {
            _inputFileName = inputFileName;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
            _cryptographyService = ApplicationServicesProvider.Instance.Provider.CryptographyService;
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
            _permission = Permission.Instance;
        }

        private bool IsKeyTypeEnabled(KeyType keyType)
        {
            // Without the general encrypt permission, no key type is allowed.
            if (!_permission.EncryptFile)
            {
                return false;
            }

            switch (keyType)
            {
                case KeyType.SoftwareKey:
                    return _permission.IsSoftwareKeyEnabled;
                case KeyType.HardwareKey:
                    return _permission.IsHardwareKeyEnabled;
                case KeyType.Both:
                    return _permission.IsSWPlusHWEnabled;
                default:
                    // None, or any other value, is never enabled.
                    return false;
            }
        }

        private bool MoveFile(string sourceFileName, string targetFileName)
        {
            try
            {
                // The existing target is deleted first, because File.Move throws when the
                // destination exists; the user already agreed to replace it in Encrypt.
                if (File.Exists(targetFileName))
                {
                    File.Delete(targetFileName);
                }
                File.Move(sourceFileName, targetFileName);
                return true;
            }
            catch (IOException)
            {
                _messageBoxService.ShowError(CryptographyStrings.CannotCopyFileError);
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                _messageBoxService.ShowError(CryptographyStrings.CannotCopyFileError);
                return false;
            }
        }

        private void OnEncryptionFinish(bool result)
        {
            if (!result)
            {
                // Failed runs have already shown their own message.
                return;
            }

            if (UserSettings.Current.IsShowFinishEncryption)
            {
                _viewModelService.ShowEncryptionFinish(_settings);
            }
            else
            {
                _messageBoxService.ShowInformation(CryptographyStrings.FileWasEncrypted);
            }
            // The advertisement follows either kind of finish notice.
            _viewModelService.ShowAdvertisement();
        }

        /// <summary>
        /// Registers the file name and the IV at the file's start. The server hands its key back to
        /// whoever may decrypt the file, so that key must be the one the file was encrypted with.
        /// </summary>
        private bool Register(string targetFileName, Key key, DestinationFolder folder, DateTime? shareLimitTime)
        {
            // A null answer is treated as not logged in.
            Tuple<string, string> fileKey = _cryptographyService.AddKeyFile(targetFileName, key.KeyType, folder.GetStringNumber(), shareLimitTime);
            if (fileKey == null)
            {
                _messageBoxService.ShowError(CryptographyStrings.EncryptNotLogged);
                return false;
            }

            // The hex comparison ignores case, so "AB12" and "ab12" match; any other difference
            // means the server would hand out a key that cannot decrypt this file.
            if (!string.Equals(fileKey.Item2, key.HexKey, StringComparison.OrdinalIgnoreCase))
            {
                _messageBoxService.ShowError(CryptographyStrings.KeyForEncryptionNotValid);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the share settings (prefilled from the user settings); false when cancelled or the
        /// choice is not allowed.
        /// </summary>
        private bool SelectShareTargets()
        {
            ShareSettingsViewModel shareSettings = _viewModelService.ShowShareSettings();
            if (shareSettings.IsNeedCancelAction)
            {
                return false;
            }

            // The owner is never listed as a recipient.
            _sharedUsers = shareSettings.UserList.Where(user => user != User.Instance.LoginUser).Distinct().ToList();
            // Groups are only deduplicated; unlike users, the owner filter does not apply to them.
            _sharedGroups = shareSettings.GroupList.Distinct().ToList();
            _isNeedSendMail = shareSettings.IsNeedSendMail;
            if (_sharedUsers.Count == 0 && _sharedGroups.Count == 0)
            {
                _messageBoxService.ShowError(CryptographyStrings.MustBeAtLeastOneUserOrGroupError);
                return false;
            }

            // One user and any number of groups are always allowed; more than one user needs the
            // many-users permission.
            if (_sharedUsers.Count > 1 && !_permission.CanShareWithManyUsers)
            {
                _messageBoxService.ShowError(CryptographyStrings.YouCanShareOnlyWithOneUserError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hands the encrypted file to the e-mail sender, addressed to the shared users and the
        /// members of the shared groups; a copy made only for mailing is deleted after sending.
        /// </summary>
        private void SendMail(string targetFileName, bool deleteAfterSending)
        {
            var emailAddresses = new List<string>(_sharedUsers);
            foreach (string groupName in _sharedGroups)
            {
                // Groups are looked up by name with an empty first argument, and a group that is
                // not found adds no addresses.
                Group group = _shareService.GetGroup("", groupName);
                if (group != null)
                {
                    emailAddresses.AddRange(group.UserEmails);
                }
            }
            // The owner is removed after merging, so an owner who belongs to a shared group does
            // not get the mail either.
            emailAddresses = emailAddresses.Distinct().Where(address => address != User.Instance.LoginUser).ToList();

            var args = new List<string>
                           {
                               "-i",
                               string.Format("\"{0}\"", targetFileName)
                           };
            // When there are no addresses, for example a send without sharing, only the file
            // argument is passed.
            if (emailAddresses.Any())
            {
                args.Add("-u");
                args.Add(string.Join(";", emailAddresses));
            }

            if (deleteAfterSending)
            {
                args.Add("--deleteOriginal");
            }
            ProcessHelper.StartProcess("Evdetec.EmailSender.exe", args, false);
        }
    }
}

/*
 * Decrypts one encrypted file, chosen by path, to a target file, working out the key in one of
 * three ways: a per-file key from the service when online, a stored key, or a key read from the
 * USB dongle. Validate checks an expiry date in the file name and whether a key can be found.
 * Decrypt then adds a hardware-signature login when needed and hands the work to
 * CryptographyManager. DecryptAsync runs Decrypt off the UI thread and continues on the UI
 * scheduler with OnDecryptionFinish, which can open the result and delete the encrypted source.
 * The constructor parses the name and gets every service before any of these run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Evdetec.DAL.Param;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Tray;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Cryptography;
using Evdetec.UIShared;
using Evdetec.Utils.Logger;

namespace Evdetec.ED.Main.Models
{
    public class DecryptionManager
    {
        /// <summary>
        /// Static, but assigned by each instance's Initialize, so the static GetInitVectorFromFile
        /// can only report errors after some DecryptionManager has been constructed.
        /// </summary>
        private static IMessageBoxService _messageBoxService;
        private IAccountService _accountService;
        private ICryptographyService _cryptographyService;
        private DecryptionState _decryptionState;
        private bool _deleteEncryptedFile;
        /// <summary>
        /// File name with extension, without the folder; OnDecryptionFinish uses it to look up the
        /// share key.
        /// </summary>
        private string _encryptedFileName;
        private string _inputFileName;
        private bool _isOpen;
        private IShareService _shareService;
        /// <summary>
        /// Holds the plain name from ParseName until Decrypt replaces it with the full output path.
        /// </summary>
        private string _targetFileName;
        private IViewModelService _viewModelService;

        /// <summary>
        /// Parses the name and gets all services at once, so every later call sees set fields.
        /// </summary>
        public DecryptionManager(string inputFileName, bool isOpen, DecryptionState decryptionState = DecryptionState.OnlyDecrypt)
        {
            Initialize(inputFileName, isOpen, decryptionState);
        }

        public string TargetFileName
        {
            get { return _targetFileName; }
        }

        /// <summary>
        /// Reads the first 16 bytes and returns them as 32 lowercase hex digits with no dashes, for
        /// example bytes 0x0A 0xFF giving "0aff". On IOException it shows an error and returns
        /// null, which GetKey treats as no key.
        /// </summary>
        public static string GetInitVectorFromFile(string inputFile)
        {
            try
            {
                FileStream stream = File.OpenRead(inputFile);
                byte[] initVector = new byte[16];
                stream.Read(initVector, 0, 16);
                stream.Close();
                return BitConverter.ToString(initVector).Replace("-", string.Empty).ToLower();
            }
            catch (IOException)
            {
                _messageBoxService.ShowError(TrayStrings.FileUsedByAnotherProcess);
                return null;
            }
        }

        public bool Decrypt(string targetFileName = "")
        {
            Work work = null;
            try
            {
                // A name containing "_f" followed by a dot or the end of the path, for example
                // "report_gocrypt_f.docx", marks a file encrypted offline; GetKey then skips the
                // server lookup.
                bool encryptedInOfflineMode = Regex.IsMatch(_inputFileName, "_f(\\.|$)");
                Key key = GetKey(encryptedInOfflineMode);
                if (key == null)
                {
                    return false;
                }

                // Keys from the offline branches are also typed HardwareKey, so they too pass
                // through the signature login below.
                if (key.KeyType == KeyType.HardwareKey)
                {
                    HardwareSignatureHandler signatureHandler = HardwareSignatureHandler.Create(key);
                    if (signatureHandler != null)
                    {
                        // An uninitialized signature needs the user's consent first; any answer
                        // but Yes stops without decrypting.
                        if (!signatureHandler.IsSignatureInitialized)
                        {
                            CustomDialogResults answer = _messageBoxService.ShowYesNo(MessageTranslator.Instance.GetMessage(LocalizableMessage.NeedLoginForVerifyUsbKey), CustomDialogIcons.Question);
                            if (answer != CustomDialogResults.Yes)
                            {
                                return false;
                            }
                        }

                        CredentialsViewModel credentials = _viewModelService.ShowCredentials(signatureHandler);
                        if (credentials.IsNeedCancelAction)
                        {
                            return false;
                        }
                    }
                }

                // Work starts only after all dialogs are done, so a cancelled login leaves no open
                // work; it is ended on success and cancelled on failure or exception.
                work = WorkWatcher.Default.StartWork(WorkAction.Decrypt);
                // With no target given, output goes to the settings temp folder under the parsed
                // name.
                _targetFileName = string.IsNullOrEmpty(targetFileName) ? GetTargetFileName() : targetFileName;
                CryptographyManager cryptographyManager = new CryptographyManager(_inputFileName, TargetFileName);
                bool decrypted = cryptographyManager.Decrypt(key);
                if (decrypted)
                {
                    work.End();
                }
                else
                {
                    work.Cancel();
                }
                return decrypted;
            }
            catch
            {
                if (work != null)
                {
                    work.Cancel();
                }
                throw;
            }
        }

        public void DecryptAsync(string targetFileName = "", bool deleteEncryptedFile = false)
        {
            // Stored in a field because OnDecryptionFinish reads it later in the continuation.
            _deleteEncryptedFile = deleteEncryptedFile;
            // Created cold so both continuations are attached before Start, and neither can miss
            // the result.
            Task<bool> decryptionTask = new Task<bool>(() => Decrypt(targetFileName));
            decryptionTask.ContinueWith(
                completedDecryptionTask => OnDecryptionFinish(completedDecryptionTask.Result),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskSchedulerRegistry.Default.UITaskScheduler);
            decryptionTask.ContinueWith(
                faultedDecryptionTask => MainRegistry.Instance.ExceptionHandler.Handle(faultedDecryptionTask.Exception),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskSchedulerRegistry.Default.UITaskScheduler);
            decryptionTask.Start(TaskSchedulerRegistry.Default.DefaultTaskScheduler);
        }

        /// <summary>
        /// Checks the expiry date first, then tries to get the key, so an expired file gives one
        /// error and the key lookup (with its dongle and server checks) is skipped.
        /// </summary>
        public bool Validate()
        {
            bool encryptedInOfflineMode = Regex.IsMatch(_inputFileName, "_f(\\.|$)");
            // Only the last "_gocrypt_YYYY-MM-DD" part counts when a name contains several.
            MatchCollection dateMatches = Regex.Matches(_inputFileName, "_gocrypt_20\\d\\d-(0[1-9]|1[012])-(0[1-9]|[12][0-9]|3[01])");
            Match lastDateMatch = dateMatches.Cast<Match>().LastOrDefault();
            if (lastDateMatch != null && lastDateMatch.Success)
            {
                // Removing the prefix leaves "YYYY-MM-DD", parsed invariantly and compared by date
                // only with the server time, so the limit day itself still passes.
                string limitDate = _inputFileName.Substring(lastDateMatch.Index, lastDateMatch.Length).Replace("_gocrypt_", string.Empty);
                IDateTimeHelper dateTimeHelper = new DateTimeHelper();
                DateTime serverDateTime = dateTimeHelper.GetVerifyWithServerDateTime();
                if (DateTime.Parse(limitDate, CultureInfo.InvariantCulture).Date < serverDateTime.Date)
                {
                    _messageBoxService.ShowError(CryptographyStrings.LimitDecryptionDateExpired);
                    return false;
                }
            }

            Key key = GetKey(encryptedInOfflineMode);
            if (key == null)
            {
                return false;
            }
            return true;
        }

        private Key GetKey(bool encryptedInOfflineMode)
        {
            Key key;
            // The online branch needs a session, a successful ping and a file not marked offline;
            // otherwise the decryption state picks between the stored key and the dongle.
            if (_accountService.IsLoggined() && _accountService.Ping() && !encryptedInOfflineMode)
            {
                string initVector = GetInitVectorFromFile(_inputFileName);
                if (string.IsNullOrEmpty(initVector))
                {
                    return null;
                }

                key = _cryptographyService.GetFullKeyForFile(_inputFileName, initVector);
                if (key == null)
                {
                    _messageBoxService.ShowError(CryptographyStrings.ThisFileNotSharedForYou);
                    return null;
                }

                // A per-file hardware key is swapped for the stored key, which must equal the key
                // on the plugged-in dongle.
                if (key.KeyType == KeyType.HardwareKey)
                {
                    if (!Permission.Instance.IsHardwareKeyEnabled)
                    {
                        _messageBoxService.ShowError(CryptographyStrings.DecryptionByHardwareKeyNotAvailable);
                        return null;
                    }

                    HardwareManager hardwareManager = new HardwareManager();
                    key = _cryptographyService.GetKey(KeyType.Both);
                    if (key == null)
                    {
                        _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.NoHardwareKeyInDatabase));
                        return null;
                    }

                    try
                    {
                        Key hardwareKey = hardwareManager.GetHardwareKey();
                        if (!key.Equals(hardwareKey))
                        {
                            _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.DongleNotValid));
                            return null;
                        }

                        // Writes the due date when the stored and dongle dates differ, then
                        // records the last use.
                        if (key.DueTo != hardwareKey.DueTo)
                        {
                            key.WriteDueTo();
                        }
                        key.WriteLastUsedDate();
                    }
                    catch (KeyNotFoundException)
                    {
                        _messageBoxService.ShowError(CryptographyStrings.NotFoundDongleError);
                        return null;
                    }
                    catch (NoInitializedException)
                    {
                        _messageBoxService.ShowError(CryptographyStrings.DongleNotInitializedError);
                        return null;
                    }
                }
            }
            else if (_decryptionState == DecryptionState.OnlyDecrypt)
            {
                key = _cryptographyService.GetKey(KeyType.Both);
                if (key == null)
                {
                    _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.GivenFileDoesNotBelongUser));
                    return null;
                }

                if (!key.ValidKey)
                {
                    _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.HardwareKeyInvalid));
                    return null;
                }

                // Marks the stored key as hardware so Decrypt asks for the signature login.
                key.KeyType = KeyType.HardwareKey;
            }
            else
            {
                // Any state other than OnlyDecrypt takes the key straight from the dongle, with no
                // server or stored key.
                HardwareManager hardwareManager = new HardwareManager();
                try
                {
                    key = hardwareManager.GetHardwareKey();
                }
                catch (KeyNotFoundException)
                {
                    _messageBoxService.ShowError(CryptographyStrings.NotFoundDongleError);
                    return null;
                }
                catch (NoInitializedException)
                {
                    _messageBoxService.ShowError(CryptographyStrings.DongleNotInitializedError);
                    return null;
                }
            }
            return key;
        }

        /// <summary>
        /// Must run before _targetFileName is overwritten, since it reads the parsed name through
        /// TargetFileName.
        /// </summary>
        private string GetTargetFileName()
        {
            string tempFolderPath = MainRegistry.Instance.SettingsTempFolderPath;
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }
            return Path.Combine(tempFolderPath, TargetFileName);
        }

        private void Initialize(string inputFileName, bool isOpen, DecryptionState decryptionState)
        {
            _inputFileName = inputFileName;
            ParseName(inputFileName);
            _isOpen = isOpen;
            _decryptionState = decryptionState;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
            _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
            _cryptographyService = ApplicationServicesProvider.Instance.Provider.CryptographyService;
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
        }

        private void OnDecryptionFinish(bool result)
        {
            if (!result)
            {
                return;
            }

            if (_isOpen)
            {
                ProcessHelper.StartProcess(TargetFileName, true);
            }
            _messageBoxService.ShowInformation(CryptographyStrings.TheFileDecrypted);
            _viewModelService.ShowAdvertisement();
            if (!_deleteEncryptedFile)
            {
                return;
            }

            // A failed share-key lookup is logged and leaves shareKey null, so the file is kept.
            IShareService shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            FileParam shareKey = null;
            try
            {
                shareKey = shareService.GetShareKey(_encryptedFileName);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception);
            }

            // Deletes only when a share key exists with no Units and at most one user; a key
            // shared with, say, two users keeps the encrypted file.
            if (shareKey == null || shareKey.Units != null || (shareKey.Users != null && shareKey.Users.Length > 1))
            {
                return;
            }

            try
            {
                File.Delete(_inputFileName);
            }
            catch (Exception)
            {
                _messageBoxService.ShowError(MessageTranslator.Instance.GetMessage(LocalizableMessage.CantDeleteEncryptedFile));
            }
        }

        /// <summary>
        /// Cuts from the last "_gocrypt" on, ignoring case, and keeps the extension, for example
        /// "report_gocrypt_f.docx" becomes "report.docx"; a name without the marker keeps its full
        /// name.
        /// </summary>
        private void ParseName(string fullPath)
        {
            _encryptedFileName = Path.GetFileName(fullPath);
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath);
            string extension = Path.GetExtension(fullPath);
            int suffixIndex = nameWithoutExtension.ToLower().LastIndexOf("_gocrypt");
            _targetFileName = (suffixIndex >= 0 ? nameWithoutExtension.Remove(suffixIndex) : nameWithoutExtension) + extension;
        }

        private static readonly ILogger _logger = new Logger(typeof(DecryptionManager));
    }
}

/*
 * Drives the child window that shares an encrypted file's key with users and groups. Construction
 * takes services from the application provider and loads the lists. A path matching the
 * re-encryption pattern is first re-encrypted in the background, and its lists are loaded only
 * when ReEncryptionEnd reports the new file name. The share command checks the user limit, closes
 * the window and asks for a destination folder. It then copies the file there, sends pending
 * deletions and additions to the share service, and can start an external mail sender with the
 * recipients.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Evdetec.CustomControls.Converters;
using Evdetec.DAL.Exceptions;
using Evdetec.DAL.Param;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Models;
using Evdetec.ED.Main.Services;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.ViewModels.Cryptography
{
    public class SharedEncryptedFileViewModel : SharedKeyViewModelBase, IChildViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IShareService _shareService;
        private string _inputFilePath;
        private string _fileName;
        private IViewModelService _viewModelService;

        public SharedEncryptedFileViewModel(string inputFilePath, [NotNull] ChildWindowSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException("setting");
            }

            ChildWindowSetting = setting;
            _inputFilePath = inputFilePath;
            _fileName = Path.GetFileName(inputFilePath);

            _viewModelService = ApplicationServicesProvider.Instance.Provider.ViewModelService;
            _accountService = ApplicationServicesProvider.Instance.Provider.AccountService;
            _shareService = ApplicationServicesProvider.Instance.Provider.ShareService;
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;

            Initialize();
        }

        public ChildWindowSetting ChildWindowSetting { get; private set; }

        public void Close()
        {
            ChildWindowSetting.Close(this);
        }

        protected override void ExecuteCancelCommand()
        {
            Close();
        }

        protected override void ExecuteShareCommand()
        {
            Work work = null;
            try
            {
                // Both start true, so a call skipped because it has nothing to send counts as
                // success.
                bool sharesAdded = true;
                bool sharesDeleted = true;

                // Checked before Close, so the window stays open and the user can trim the list.
                // Without the many-users permission, two or more users are refused.
                if (UserList.Count > 1 && !Permission.CanShareWithManyUsers)
                {
                    _messageBoxService.ShowError(CryptographyStrings.SharedUserCountExceeded);
                    return;
                }

                // From here the share window is gone, so a cancel in the folder or replace prompts
                // ends the whole operation. After StartWork, each return path calls End or Cancel
                // on the work item.
                Close();

                work = WorkWatcher.Default.StartWork(WorkAction.ShareKey);

                SelectDestinationFolderViewModel dialogVm = _viewModelService.ShowSelectDestinationFolder();
                // Cancelling the folder picker cancels the work and shares nothing.
                if (dialogVm.IsNeedCancelAction)
                {
                    work.Cancel();
                    return;
                }

                string destinationFolder = dialogVm.GetSelectedFolder();
                string destinationPath = Path.Combine(destinationFolder, _fileName);

                // Copying is skipped when the target is the source itself, in whatever case or form
                // the path is given; otherwise a Delete followed by Copy would destroy the input file.
                if (!string.Equals(Path.GetFullPath(destinationPath), Path.GetFullPath(_inputFilePath),
                        StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(destinationPath))
                    {
                        CustomDialogResults result =
                            _messageBoxService.ShowOkCancel(
                                CryptographyStrings.FileAlreadyExistsDoYouWantToReplaceIt,
                                CustomDialogIcons.Question);
                        if (result != CustomDialogResults.Ok)
                        {
                            work.Cancel();
                            return;
                        }

                        // File.Copy without an overwrite flag throws when the target exists, so
                        // the old file is removed once the user confirms.
                        File.Delete(destinationPath);
                    }

                    File.Copy(_inputFilePath, destinationPath);
                }

                // Deletions are sent before additions, so for a name that was removed and then
                // added again the add request comes last.
                if (_deleteGroupList.Count != 0 || _deleteUserList.Count != 0)
                {
                    sharesDeleted = _shareService.DeleteShareKey(_fileName, _deleteUserList, _deleteGroupList);
                }

                if (UserList.Count != 0 || GroupList.Count != 0)
                {
                    sharesAdded = _shareService.AddShareKey(_fileName, UserList, GroupList);
                }

                // If either request reports failure, the work is cancelled and no message or mail
                // follows.
                if (sharesAdded && sharesDeleted)
                {
                    work.End();
                    _messageBoxService.ShowInformation(CryptographyStrings.TheFileHasBeenShared);

                    if (IsNeedSendMail)
                    {
                        var dstEmailAddresses = new List<string>();
                        if (UserList != null)
                        {
                            dstEmailAddresses.AddRange(UserList);
                        }

                        // Group members' addresses are fetched only with a logged-in account that
                        // answers Ping. Otherwise the mail goes to the listed users alone.
                        if (_accountService.IsLoggined() && _accountService.Ping() && GroupList != null)
                        {
                            foreach (string groupName in GroupList)
                            {
                                Group group = _shareService.GetGroup("", groupName);
                                dstEmailAddresses.AddRange(group.UserEmails);
                            }
                        }

                        // Duplicates and the current login are dropped. For example, users A and B
                        // plus a group holding B and the login user give the list A;B.
                        dstEmailAddresses = dstEmailAddresses.Distinct().Where(r => r != User.Instance.LoginUser).ToList();

                        // The input path is quoted so spaces survive on the command line. The -u
                        // switch is added only when at least one recipient remains.
                        var args = new List<string>
                                       {
                                           "-i", 
                                           string.Format("\"{0}\"", _inputFilePath)
                                       };

                        if (dstEmailAddresses.Any())
                        {
                            args.Add("-u");
                            args.Add(String.Join(";", dstEmailAddresses));
                        }

                        ProcessHelper.StartProcess("Evdetec.EmailSender.exe", args, false);
                    }
                }
                else
                {
                    work.Cancel();
                }
            }
            catch
            {
                // Any exception cancels the work item and is then rethrown unchanged.
                if (work != null)
                {
                    work.Cancel();
                }

                throw;
            }
        }

        #region Job

        private void Initialize()
        {
            // Matches _f followed by a dot or by the end of the string anywhere in the path, for
            // example plan_f.enc or plan_f. A match selects the re-encryption route.
            bool isReEncrypt = Regex.IsMatch(_inputFilePath, @"_f(\.|$)");
            if (isReEncrypt)
            {
                var manager = new ReEncryptionManager(_inputFilePath);
                manager.ReEncryptionEnd += ReEncryptionEnd;
                // IsBusy stays true until ReEncryptionEnd runs, and the lists are not loaded
                // before then.
                IsBusy = true;
                manager.ReEncryptAsync();
            }
            else
            {
                InitializeShareKey();
            }
        }

        /// <summary>
        /// Builds the lists in two steps: defaults from the saved settings first, then the users
        /// and groups already on the file's share key, skipping duplicates. An
        /// ErrorRequestException from the lookup is shown as the file not belonging to the user and
        /// closes the window.
        /// </summary>
        private void InitializeShareKey()
        {
            try
            {
                if (UserSettings.Current.DefaultSharedTarget.IsUserTarget())
                {
                    UserList = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(UserSettings.Current.SharedUsers);

                    // A loop rather than a single Remove, because Remove drops only the first
                    // match and the saved list can hold the login more than once.
                    while (UserList.Contains(User.Instance.LoginUser))
                    {
                        UserList.Remove(User.Instance.LoginUser);
                    }
                }

                if (UserSettings.Current.DefaultSharedTarget.IsGroupTarget())
                {
                    GroupList = EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(UserSettings.Current.SharedGroups);
                }

                FileParam fileParam = _shareService.GetShareKey(_fileName);
                if (fileParam != null)
                {
                    if (fileParam.Units != null)
                    {
                        foreach (UnitParam unitParam in fileParam.Units)
                        {
                            // Contains keeps names already loaded from settings from appearing
                            // twice.
                            if (!GroupList.Contains(unitParam.Name))
                            {
                                GroupList.Add(unitParam.Name);
                            }
                        }
                    }

                    if (fileParam.Users != null)
                    {
                        foreach (UserParam userParam in fileParam.Users)
                        {
                            // The logged-in user is skipped here as well as in the removal above.
                            if (User.Instance.LoginUser != userParam.UserLogin && !UserList.Contains(userParam.UserLogin))
                            {
                                UserList.Add(userParam.UserLogin);
                            }
                        }
                    }
                }
            }
            catch (ErrorRequestException)
            {
                _messageBoxService.ShowError(CryptographyStrings.GivenFileDoesNotBelongUser);
                Close();
            }
        }

        /// <summary>
        /// A null Data closes the window without loading the lists. Otherwise the new name replaces
        /// _fileName and is placed in the original folder before InitializeShareKey runs, because
        /// the share key lookup uses _fileName.
        /// </summary>
        private void ReEncryptionEnd(object sender, EventArgs<string> eventArgs)
        {
            if (eventArgs.Data == null)
            {
                Close();
                return;
            }

            string inputFileFolder = Path.GetDirectoryName(_inputFilePath);
            _fileName = eventArgs.Data;
            _inputFilePath = Path.Combine(inputFileFolder, _fileName);

            InitializeShareKey();
            IsBusy = false;
        }
        #endregion
    }
}

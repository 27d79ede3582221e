namespace Evdetec.ED.Main.Localization.Tray
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class TrayStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TrayStrings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evdetec.ED.Main.Localization.Tray.TrayStrings", typeof(TrayStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AddGroupTitle
        {
            get { return ResourceManager.GetString("AddGroupTitle", resourceCulture); }
        }

        public static string AddUserTitle
        {
            get { return ResourceManager.GetString("AddUserTitle", resourceCulture); }
        }

        public static string AreYouSureYouWantToDeleteFolder
        {
            get { return ResourceManager.GetString("AreYouSureYouWantToDeleteFolder", resourceCulture); }
        }

        public static string ConfirmTitle
        {
            get { return ResourceManager.GetString("ConfirmTitle", resourceCulture); }
        }

        public static string Create
        {
            get { return ResourceManager.GetString("Create", resourceCulture); }
        }

        public static string DecryptionProcessTitle
        {
            get { return ResourceManager.GetString("DecryptionProcessTitle", resourceCulture); }
        }

        public static string DecryptNotLogged
        {
            get { return ResourceManager.GetString("DecryptNotLogged", resourceCulture); }
        }

        public static string EmailIsNotValid
        {
            get { return ResourceManager.GetString("EmailIsNotValid", resourceCulture); }
        }

        public static string EncryptionProcessCompletedTitle
        {
            get { return ResourceManager.GetString("EncryptionProcessCompletedTitle", resourceCulture); }
        }

        public static string EncryptNotLogged
        {
            get { return ResourceManager.GetString("EncryptNotLogged", resourceCulture); }
        }

        public static string Exit
        {
            get { return ResourceManager.GetString("Exit", resourceCulture); }
        }

        public static string FileUsedByAnotherProcess
        {
            get { return ResourceManager.GetString("FileUsedByAnotherProcess", resourceCulture); }
        }

        public static string FolderAlreadyExists
        {
            get { return ResourceManager.GetString("FolderAlreadyExists", resourceCulture); }
        }

        public static string FolderNameEmpty
        {
            get { return ResourceManager.GetString("FolderNameEmpty", resourceCulture); }
        }

        public static string FolderNameIsInvalid
        {
            get { return ResourceManager.GetString("FolderNameIsInvalid", resourceCulture); }
        }

        public static string ForgotPasswordTitle
        {
            get { return ResourceManager.GetString("ForgotPasswordTitle", resourceCulture); }
        }

        public static string GoCrypt
        {
            get { return ResourceManager.GetString("GoCrypt", resourceCulture); }
        }

        public static string GoCryptErrorTitle
        {
            get { return ResourceManager.GetString("GoCryptErrorTitle", resourceCulture); }
        }

        public static string GoCryptInformationBaloonTitle
        {
            get { return ResourceManager.GetString("GoCryptInformationBaloonTitle", resourceCulture); }
        }

        public static string GoCryptInformationTitle
        {
            get { return ResourceManager.GetString("GoCryptInformationTitle", resourceCulture); }
        }

        public static string GoCryptWarningTitle
        {
            get { return ResourceManager.GetString("GoCryptWarningTitle", resourceCulture); }
        }

        public static string GroupAlreadyAdded
        {
            get { return ResourceManager.GetString("GroupAlreadyAdded", resourceCulture); }
        }

        public static string GroupAlreadyExists
        {
            get { return ResourceManager.GetString("GroupAlreadyExists", resourceCulture); }
        }

        public static string GroupContainUserName
        {
            get { return ResourceManager.GetString("GroupContainUserName", resourceCulture); }
        }

        public static string GroupManager
        {
            get { return ResourceManager.GetString("GroupManager", resourceCulture); }
        }

        public static string GroupManagerNotLogged
        {
            get { return ResourceManager.GetString("GroupManagerNotLogged", resourceCulture); }
        }

        public static string GroupManagerTitle
        {
            get { return ResourceManager.GetString("GroupManagerTitle", resourceCulture); }
        }

        public static string GroupNameIsNotValid
        {
            get { return ResourceManager.GetString("GroupNameIsNotValid", resourceCulture); }
        }

        public static string IdenticalGroupAdded
        {
            get { return ResourceManager.GetString("IdenticalGroupAdded", resourceCulture); }
        }

        public static string IdenticalUsersAdded
        {
            get { return ResourceManager.GetString("IdenticalUsersAdded", resourceCulture); }
        }

        public static string Login
        {
            get { return ResourceManager.GetString("Login", resourceCulture); }
        }

        public static string LoginTitle
        {
            get { return ResourceManager.GetString("LoginTitle", resourceCulture); }
        }

        public static string Logout
        {
            get { return ResourceManager.GetString("Logout", resourceCulture); }
        }

        public static string NewFolderCannotBeCreated
        {
            get { return ResourceManager.GetString("NewFolderCannotBeCreated", resourceCulture); }
        }

        public static string NewFolderName
        {
            get { return ResourceManager.GetString("NewFolderName", resourceCulture); }
        }

        public static string PleaseUpdateVersion
        {
            get { return ResourceManager.GetString("PleaseUpdateVersion", resourceCulture); }
        }

        public static string Register
        {
            get { return ResourceManager.GetString("Register", resourceCulture); }
        }

        public static string RegistrationTitle
        {
            get { return ResourceManager.GetString("RegistrationTitle", resourceCulture); }
        }

        public static string RenameFolder
        {
            get { return ResourceManager.GetString("RenameFolder", resourceCulture); }
        }

        public static string SelectedFolderCannotBeDeleted
        {
            get { return ResourceManager.GetString("SelectedFolderCannotBeDeleted", resourceCulture); }
        }

        public static string Settings
        {
            get { return ResourceManager.GetString("Settings", resourceCulture); }
        }

        public static string SettingsTitle
        {
            get { return ResourceManager.GetString("SettingsTitle", resourceCulture); }
        }

        public static string ShareKeyNotLogged
        {
            get { return ResourceManager.GetString("ShareKeyNotLogged", resourceCulture); }
        }

        public static string SharingEncryptedFileTitle
        {
            get { return ResourceManager.GetString("SharingEncryptedFileTitle", resourceCulture); }
        }

        public static string SomeProblemWhenAddNewHardwareKeyError
        {
            get { return ResourceManager.GetString("SomeProblemWhenAddNewHardwareKeyError", resourceCulture); }
        }
    }
}

namespace Evdetec.ED.Main.Localization.Tray_Notifications
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class TrayNotifications
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TrayNotifications()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evdetec.ED.Main.Localization.Tray_Notifications.TrayNotifications", typeof(TrayNotifications).Assembly);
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

        public static string DecryptionProcessStarted
        {
            get { return ResourceManager.GetString("DecryptionProcessStarted", resourceCulture); }
        }

        public static string DongleRegistered
        {
            get { return ResourceManager.GetString("DongleRegistered", resourceCulture); }
        }

        public static string EncryptProcessStarted
        {
            get { return ResourceManager.GetString("EncryptProcessStarted", resourceCulture); }
        }

        public static string HasRegisteredDongle
        {
            get { return ResourceManager.GetString("HasRegisteredDongle", resourceCulture); }
        }

        public static string LoginEnded
        {
            get { return ResourceManager.GetString("LoginEnded", resourceCulture); }
        }

        public static string LoginStarted
        {
            get { return ResourceManager.GetString("LoginStarted", resourceCulture); }
        }

        public static string LogoutEnded
        {
            get { return ResourceManager.GetString("LogoutEnded", resourceCulture); }
        }

        public static string LogoutStarted
        {
            get { return ResourceManager.GetString("LogoutStarted", resourceCulture); }
        }

        public static string RegisterConfirmEnded
        {
            get { return ResourceManager.GetString("RegisterConfirmEnded", resourceCulture); }
        }

        public static string SessionTimedout
        {
            get { return ResourceManager.GetString("SessionTimedout", resourceCulture); }
        }

        public static string ShareKeyEnded
        {
            get { return ResourceManager.GetString("ShareKeyEnded", resourceCulture); }
        }
    }
}

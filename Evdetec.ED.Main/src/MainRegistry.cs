/*
 * Builds one process-wide registry on first use, computing fixed settings paths under the user's
 * Documents folder once in the constructor.
 */
namespace Evdetec.ED.Main
{
    public class MainRegistry
    {
        #region Singleton

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first reads of Instance
        /// build only one registry.
        /// </summary>
        private static readonly System.Lazy<MainRegistry> _lazy =
            new System.Lazy<MainRegistry>(() => new MainRegistry());

        public static MainRegistry Instance { get { return _lazy.Value; } }

        private MainRegistry()
        {
            // Runs before Instance returns, and the private setters mean the paths never change
            // afterwards.
            Initialize();
        }
        #endregion

        /// <summary>
        /// Initialize does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public Evdetec.UIShared.ErrorHandling.IExceptionHandler ExceptionHandler { get; set; }

        #region Initialization

        public string SettingsCredentialPath { get; private set; }
        public string SettingsFolderName { get; private set; }
        public string SettingsFolderPath { get; private set; }
        public string SettingsTempFolderPath { get; private set; }
        public string SettingsUserSettingsFolderPath { get; private set; }


        private void Initialize()
        {
            string myDocuments = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            SettingsFolderName = "GoCrypt";
            SettingsFolderPath = System.IO.Path.Combine(myDocuments, SettingsFolderName);
            // All three paths nest inside SettingsFolderPath; nothing here creates these folders
            // or files.
            SettingsCredentialPath = System.IO.Path.Combine(myDocuments, SettingsFolderName, "credentials.sec");
            SettingsTempFolderPath = System.IO.Path.Combine(myDocuments, SettingsFolderName, "Temp");
            SettingsUserSettingsFolderPath = System.IO.Path.Combine(myDocuments, SettingsFolderName, "Settings");
        }
        #endregion

    }

}

/*
 * Exposes application settings from the config file's appSettings section through one shared
 * instance that is created lazily on first use. Each property reads its value again on every
 * access instead of keeping a copy.
 */
namespace Evdetec.ED.Main
{
    using System;
    using System.Configuration;

    public class ApplicationConfiguration
    {
        protected ApplicationConfiguration()
        {
        }

        public static ApplicationConfiguration Default
        {
            get { return _default.Value; }
        }

        public string RegKeyPath
        {
            get { return ConfigurationManager.AppSettings["RegKeyPath"]; }
        }

        public string ServerHost
        {
            get { return ConfigurationManager.AppSettings["Server"]; }
        }

        public int ServerPort
        {
            get
            {
                // int.Parse throws when the "ServerPort" entry is missing or is not a whole
                // number, so a bad config fails on first access to this property and not at
                // startup.
                return int.Parse(ConfigurationManager.AppSettings["ServerPort"]);
            }
        }

        private static readonly object SyncRoot = new object();

        private static Lazy<ApplicationConfiguration> _default = new Lazy<ApplicationConfiguration>(
            () => new ApplicationConfiguration());
    }
}

using System;

namespace Evdetec.ED.Main.Services
{
    /// <summary>
    /// Process-wide holder of the one service provider; the provider and every service in it are
    /// created on first use of Instance.
    /// </summary>
    public class ApplicationServicesProvider
    {
        #region Singleton

        private static readonly Lazy<ApplicationServicesProvider> _lazy =
            new Lazy<ApplicationServicesProvider>(() => new ApplicationServicesProvider());

        public static ApplicationServicesProvider Instance
        {
            get { return _lazy.Value; }
        }

        private ApplicationServicesProvider()
        {
            _provider = new ServiceProvider();
        }

        #endregion

        private readonly IServiceProvider _provider;

        public IServiceProvider Provider
        {
            get { return _provider; }
        }
    }
}

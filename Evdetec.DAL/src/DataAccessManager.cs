/*
 * Holds one process-wide DataAccessManager, created lazily on the first read of Instance, which
 * keeps the DataAccess built from a transport factory by Initialize.
 */
using System;
using Evdetec.DAL.Transport;

namespace Evdetec.DAL
{
    public class DataAccessManager
    {
        #region Singleton

        private static readonly Lazy<DataAccessManager> _lazy = new Lazy<DataAccessManager>(() => new DataAccessManager());
        
        public static DataAccessManager Instance
        {
            get
            {
                return _lazy.Value;
            }
        }

        private DataAccessManager()
        {
        }
        
        #endregion

        #region DataAccess
        public DataAccess DataAccess { get; private set; }

        #endregion

        #region Methods
        /// <summary>
        /// DataAccess stays null until this runs, and each call replaces it with a new instance.
        /// </summary>
        public void Initialize(ITransportFactory factory)
        {
            DataAccess = new DataAccess(factory);
        }

        #endregion
    }
}

namespace Evdetec.DAL
{
    /// <summary>
    /// Common part of the models: the data access and the session they run against.
    /// </summary>
    public abstract class ModelBase
    {
        /// <summary>
        /// Read on every access, because models are built before DataAccessManager is initialised.
        /// </summary>
        protected DataAccess DAL
        {
            get
            {
                return DataAccessManager.Instance.DataAccess;
            }
        }

        protected SessionManager SessionManager
        {
            get
            {
                return SessionManager.Instance;
            }
        }

        public bool IsLoggedIn()
        {
            return SessionManager.IsLoggedIn();
        }
    }
}

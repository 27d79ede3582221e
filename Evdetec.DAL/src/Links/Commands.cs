/*
 * Holds the command names that the Link subclasses return from Command. Link.Execute serializes
 * the chosen name into every request, so changing a value here changes what the server receives
 * from every link that uses it.
 */
namespace Evdetec.DAL.Links
{
    /// <summary>
    /// The request_cmd names of the wire protocol, kept in one place so that every Link and the
    /// server use the same strings.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Sent before a session exists; LoginLink's reply envelope carries the session id that
        /// later calls use.
        /// </summary>
        public const string Login = "login";
        public const string Logout = "logout";
        public const string Register = "register";
        public const string RegisterConfirm = "register_confirm";
        public const string RestorePassword = "restore_password";
        public const string ChangePassword = "change_password";
        public const string VerifyCredentials = "verify_credentials";
        /// <summary>
        /// get_session_state and get_service_info both go out with the base RequestParam type.
        /// </summary>
        public const string GetSessionState = "get_session_state";
        public const string GetServiceInfo = "get_service_info";
        public const string GetUserData = "get_user_data";
        public const string GetUsers = "get_users";
        public const string UpdateUserData = "update_user_data";
        public const string AddKey = "add_key";
        public const string GetKey = "get_key";
        public const string UpdateKey = "update_key";
        /// <summary>
        /// The command CryptographyModel.AddKeyFile sends to register an encrypted file.
        /// </summary>
        public const string AddKeyFile = "add_key_file";
        public const string GetKeyFile = "get_key_file";
        public const string AddShareKey = "add_share_key";
        public const string DeleteShareKey = "delete_share_key";
        public const string GetShareKey = "get_share_key";
        public const string AddUnit = "add_unit";
        public const string GetUnit = "get_unit";
        public const string UpdateUnit = "update_unit";
        public const string DeleteUnit = "delete_unit";
        public const string GetContact = "get_contact";
        public const string GetRegion = "get_region";
        public const string GetAdvertisement = "get_advertisement";
        /// <summary>
        /// Add, update and delete advertisement share one request param type, so only these names
        /// tell the three calls apart.
        /// </summary>
        public const string AddAdvertisement = "add_advertisement";
        public const string UpdateAdvertisement = "update_advertisement";
        public const string DeleteAdvertisement = "delete_advertisement";
        public const string GetFeatureProduct = "get_feature_product";
    }
}

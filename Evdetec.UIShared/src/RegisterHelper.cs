using System;
using Microsoft.Win32;

namespace Evdetec.UIShared
{
    /// <summary>
    /// Reads and writes the application's values under HKEY_CURRENT_USER\&lt;regKeyPath&gt;: the
    /// serial of the hardware key whose signature was verified last, and the program's folder.
    /// </summary>
    public class RegisterHelper
    {
        private const string VerifiedHardwareKeyName = "VerifiedHardwareKey";
        private const string ApplicationDirectoryPathName = "ApplicationDirectoryPath";
        private readonly string _regKeyPath;

        public RegisterHelper(string regKeyPath)
        {
            _regKeyPath = regKeyPath;
        }

        /// <summary>
        /// Returns null when no serial is stored.
        /// </summary>
        public string GetVerifiedHardwareKey()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(_regKeyPath))
            {
                return key?.GetValue(VerifiedHardwareKeyName) as string;
            }
        }

        public void SetVerifiedHardwareKey(string serial)
        {
            SetValue(VerifiedHardwareKeyName, serial);
        }

        /// <summary>
        /// Removes the stored serial; does nothing when none is stored.
        /// </summary>
        public void ClearVerifiedHardwareKey()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(_regKeyPath, true))
            {
                key?.DeleteValue(VerifiedHardwareKeyName, false);
            }
        }

        /// <summary>
        /// Stores the folder the program runs from, so other parts of the product can find it.
        /// </summary>
        public void SetApplicationDirectoryPath()
        {
            SetValue(ApplicationDirectoryPathName, AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'));
        }

        private void SetValue(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_regKeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}

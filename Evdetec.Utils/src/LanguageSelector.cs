using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace Evdetec.Utils
{
    /// <summary>
    /// Sets the UI culture from the "Language" value (a culture name such as "de-DE") stored under
    /// HKEY_CURRENT_USER\&lt;regKeyPath&gt;. Without a usable value the system culture stays.
    /// </summary>
    public class LanguageSelector
    {
        private const string LanguageValueName = "Language";
        private readonly string _regKeyPath;

        public LanguageSelector(string regKeyPath)
        {
            _regKeyPath = regKeyPath;
        }

        /// <summary>
        /// Sets the UI culture of the calling thread and of every thread started afterwards.
        /// </summary>
        public void SetCulture()
        {
            CultureInfo culture;
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(_regKeyPath))
                {
                    var name = key?.GetValue(LanguageValueName) as string;
                    if (string.IsNullOrEmpty(name))
                    {
                        return;
                    }
                    culture = CultureInfo.GetCultureInfo(name);
                }
            }
            catch (ArgumentException)
            {
                // No such culture (CultureNotFoundException) or no usable key path.
                return;
            }
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}

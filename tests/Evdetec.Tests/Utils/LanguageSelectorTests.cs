using System;
using System.Globalization;
using System.Threading;
using Evdetec.Tests.EmailSender;
using Evdetec.Utils;
using Microsoft.Win32;
using Xunit;

namespace Evdetec.Tests.Utils
{
    /// <summary>
    /// The program starts by setting the UI culture from the registry. Mono's registry emulation
    /// keeps its HOME from process start, so the test uses a key of its own and removes it.
    /// </summary>
    [Collection(ProcessStateCollection.Name)]
    public class LanguageSelectorTests
    {
        [Fact]
        public void TheStoredLanguagePicksTheUICultureAndWithoutOneTheSystemCultureStays()
        {
            string keyPath = @"Software\Evdetec.Tests." + Guid.NewGuid().ToString("N");
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo defaultUICulture = CultureInfo.DefaultThreadCurrentUICulture;
            var selector = new LanguageSelector(keyPath);
            try
            {
                selector.SetCulture();
                Assert.Same(uiCulture, Thread.CurrentThread.CurrentUICulture);

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    key.SetValue("Language", "de-DE");
                }
                selector.SetCulture();

                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                CultureInfo.DefaultThreadCurrentUICulture = defaultUICulture;
                Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
            }
        }
    }
}

using System.Text.RegularExpressions;

namespace Evdetec.Utils
{
    /// <summary>
    /// The patterns the program validates input with.
    /// </summary>
    public class RegexRegistry
    {
        private static readonly RegexRegistry _instance = new RegexRegistry();

        private RegexRegistry()
        {
            Email = new Regex(@"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9](?:[A-Za-z0-9\-]*[A-Za-z0-9])?(?:\.[A-Za-z0-9](?:[A-Za-z0-9\-]*[A-Za-z0-9])?)*\.[A-Za-z]{2,}$",
                RegexOptions.CultureInvariant);
        }

        public static RegexRegistry Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// A whole e-mail address: local part, '@', a domain with at least one dot.
        /// </summary>
        public Regex Email { get; private set; }
    }
}

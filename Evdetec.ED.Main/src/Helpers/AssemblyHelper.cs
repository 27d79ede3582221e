/*
 * Reads the version of the assembly that contains this helper, either as a Version object or as a
 * dotted string.
 */
using System;
using System.Reflection;

namespace Evdetec.ED.Main.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// Получить строковую версию для сборки
        /// </summary>
        /// <returns></returns>
        public static String GetAssemblyStringVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            return String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
        }

        /// <summary>
        /// Получить версию сборки.
        /// </summary>
        /// <returns></returns>
        public static Version GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

    }
}

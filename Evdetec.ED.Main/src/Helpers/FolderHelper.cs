/*
 * Tests whether a folder is writable by creating it if it is missing, then writing and deleting a
 * one-byte probe file. Any exception makes the test fail. A second check tells whether a path
 * string is absolute and already in the normalized form that Path.GetFullPath would return.
 */
using System;
using System.IO;

namespace Evdetec.ED.Main.Helpers
{
    public static class FolderHelper
    {
        private const string TEMP_FILE = "\\tempFile.tmp";

        /// <summary>
        /// Проверить доступ к папке.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static bool CheckDirectoryAccess(string directory)
        {
            var isAccessOk = false;

            // The probe name is appended as a plain string, so the directory is expected without a
            // trailing separator.
            var tempFile = directory + TEMP_FILE;

            try
            {
                if (Directory.Exists(directory) == false)
                {
                    // A missing folder is created as a side effect, so a true result can leave a
                    // new empty folder behind.
                    Directory.CreateDirectory(directory);
                }

                // CreateNew throws if a file with the probe name already exists, and the check
                // then returns false.
                using (var file = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write))
                {
                    file.WriteByte(byte.MaxValue);
                }

                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                    // True is set only after the write and the delete have both succeeded; a
                    // failing delete falls into the catch.
                    isAccessOk = true;
                }
            }
            catch (Exception)
            {
                // Missing rights, an invalid path or a null directory all end here as false.
                isAccessOk = false;
            }

            return isAccessOk;
        }

        /// <summary>
        /// Проверить корректность строки пути.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsAbsolutePathValid(string path)
        {
            try
            {
                if (!Path.IsPathRooted(path))
                {
                    return false;
                }
                string fullPath = Path.GetFullPath(path);

                // The comparison is ordinal, so "C:\a\..\b" is rooted but expands to "C:\b" and is
                // reported invalid.
                return (fullPath == path);
            }
            catch
            {
                // Malformed paths, for example ones with invalid characters, make GetFullPath
                // throw, and they are reported as invalid.
                return false;
            }
        }
    }
}

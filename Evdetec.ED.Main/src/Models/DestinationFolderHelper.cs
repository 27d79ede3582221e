/*
 * Extension methods on DestinationFolder that give its number as int or string and test for each
 * destination kind.
 */
namespace Evdetec.ED.Main.Models
{
    public static class DestinationFolderHelper
    {
        public static int GetNumber(this DestinationFolder folder)
        {
            return (int)folder;
        }

        /// <summary>
        /// Only Dropbox and GDrive give their own number; every other destination gives "2".
        /// </summary>
        public static string GetStringNumber(this DestinationFolder folder)
        {
            if (folder != DestinationFolder.Dropbox && folder != DestinationFolder.GDrive)
            {
                return 2.ToString();
            }
            return ((int)folder).ToString();
        }

        public static bool IsDropbox(this DestinationFolder folder)
        {
            return folder == DestinationFolder.Dropbox;
        }

        public static bool IsGDrive(this DestinationFolder folder)
        {
            return folder == DestinationFolder.GDrive;
        }

        public static bool IsLocalDrive(this DestinationFolder folder)
        {
            return folder == DestinationFolder.LocalDrive;
        }
    }
}

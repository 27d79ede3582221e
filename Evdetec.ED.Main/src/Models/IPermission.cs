/*
 * Per-user feature switches exposed as settable flags, plus a read-only MaxShareUsers limit and a
 * LoadFeatures method. SelectDestinationFolderViewModel refuses a Dropbox or Google Drive target
 * when the matching store flag is false.
 */
namespace Evdetec.ED.Main.Models
{
    public interface IPermission
    {
        bool CanShareWithManyUsers { get; set; }

        bool EncryptFile { get; set; }

        bool EncryptFileKeepOriginal { get; set; }

        bool EncryptFileStoreDropbox { get; set; }

        bool EncryptFileStoreGDrive { get; set; }

        bool IsHardwareKeyEnabled { get; set; }

        bool IsSoftwareKeyEnabled { get; set; }

        bool IsSWPlusHWEnabled { get; set; }

        int MaxShareUsers { get; }

        bool ShareWithUsers { get; set; }

        bool ShowAdvertisement { get; set; }

        bool TeamEncryptionEnabled { get; set; }

        bool TimeEncryptionEnabled { get; set; }

        void LoadFeatures();
    }
}

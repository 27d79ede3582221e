/*
 * Chooses whether decryption serves sharing or only decrypts; DecryptSettingsViewModel uses
 * OnlyDecrypt.
 */
namespace Evdetec.ED.Main.Models
{
    public enum DecryptionState
    {
        DecryptForShare,
        OnlyDecrypt
    }
}

/*
 * Key kinds, with NotAvailable at -1 below None at 0.
 */
namespace Evdetec.ED.Main.Models
{
    public enum KeyType
    {
        NotAvailable = -1,
        None = 0,
        Both = 1,
        SoftwareKey = 2,
        HardwareKey = 3,
        PkiToken = 4,
        SmartCard = 5
    }
}

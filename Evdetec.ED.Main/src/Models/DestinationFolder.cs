/*
 * Output destinations; the numeric values are explicit and do not follow declaration order.
 */
namespace Evdetec.ED.Main.Models
{
    public enum DestinationFolder
    {
        Default = 0,
        Dropbox = 2,
        GDrive = 1,
        LocalDrive = 3,
        CurrentPlace = 4,
        SendByEmail = 5,
        MyDocuments = 6
    }
}

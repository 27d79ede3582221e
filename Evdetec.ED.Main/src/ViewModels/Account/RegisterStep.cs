/*
 * Registration wizard stages in order: registration, validation, finish.
 */
namespace Evdetec.ED.Main.ViewModels.Account
{
    public enum RegisterStep
    {
        Registration,
        Validation,
        Finish
    }
}

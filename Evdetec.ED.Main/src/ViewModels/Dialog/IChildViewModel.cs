/*
 * A child-window view model that closes itself through its ChildWindowSetting.
 */
namespace Evdetec.ED.Main.ViewModels.Dialog
{
    public interface IChildViewModel
    {
        ChildWindowSetting ChildWindowSetting { get; }

        void Close();
    }
}

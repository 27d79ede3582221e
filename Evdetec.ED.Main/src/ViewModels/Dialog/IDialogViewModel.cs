/*
 * A dialog view model whose DialogSetting carries the dialog result.
 */
using Evdetec.ED.Main.ViewModels;

namespace Evdetec.ED.Main.ViewModels.Dialog
{
    public interface IDialogViewModel
    {
        DialogSetting DialogSetting { get; }
    }
}

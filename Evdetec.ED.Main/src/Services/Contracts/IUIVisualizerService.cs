/*
 * Opens windows and file or folder pickers for view models. ShowSelectFolderDialog starts at the
 * given folder and reports a pick through its return value; both view models shown here assign the
 * out path only when it returns true.
 */
using JetBrains.Annotations;
using System;
using System.Windows;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views;

namespace Evdetec.ED.Main.Services.Contracts
{
    public interface IUIVisualizerService
    {
        void Show(object dataContextForPopup, ResizeMode resizeMode = ResizeMode.NoResize);

        [NotNull]
        Nullable<bool> ShowDialog([NotNull] IDialogViewModel dataContextForPopup, bool setOwner = false,
            ResizeMode resizeMode = ResizeMode.NoResize);

        GroupManagerWindow ShowGroupManager(object dataContext);

        bool ShowSaveFileDialog(out string selectedPath, 
            string rootFolder = "", string filter = "", string defaultFileName = "");

        bool ShowSelectFolderDialog(string rootFolder, out string selectedPath);
    }
}

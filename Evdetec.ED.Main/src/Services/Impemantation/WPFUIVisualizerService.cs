/*
 * Opens the application's windows and pickers from view-model data: modeless ChildWindow and
 * GroupManagerWindow instances, a modal DialogWindow, a Win32 save dialog and a custom folder
 * picker. Each call builds a fresh window with the given object as its DataContext. The picker
 * methods report confirmation through their bool result and set the out path only when the user
 * confirmed.
 */
using System.Windows;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.Views;
using Evdetec.ED.Main.ViewModels.Dialog;
using Evdetec.ED.Main.Views.CustomControls.FolderPicker;
namespace Evdetec.ED.Main.Services.Impemantation {
   public class WPFUIVisualizerService : IUIVisualizerService {
      /// <summary>
      /// Modeless, so the window is shown and the call moves on. Making the main window its owner
      /// keeps the child above that window and closes it along with it.
      /// </summary>
      public void Show(object dataContextForPopup, ResizeMode resizeMode = ResizeMode.NoResize) {
         var childView = new ChildWindow { DataContext = dataContextForPopup, Owner = Application.Current.MainWindow, ResizeMode = resizeMode };
         childView.Show();
      }

      /// <summary>
      /// Blocks until the dialog closes and returns its DialogResult. The owner is set only on
      /// request, so by default the dialog has no owner.
      /// </summary>
      public bool? ShowDialog(IDialogViewModel dataContextForPopup, bool setOwner = false, ResizeMode resizeMode = ResizeMode.NoResize) {
         var dialogView = new DialogWindow { DataContext = dataContextForPopup };
         if (setOwner) {
            dialogView.Owner = Application.Current.MainWindow;
         }
         dialogView.ResizeMode = resizeMode;
         return dialogView.ShowDialog();
      }

      /// <summary>
      /// Shows the window modelessly and hands it back to the caller.
      /// </summary>
      public GroupManagerWindow ShowGroupManager(object dataContext) {
         var groupManagerWindow = new GroupManagerWindow {DataContext = dataContext};
         groupManagerWindow.Show();
         return groupManagerWindow;
      }

      public bool ShowSaveFileDialog(out string selectedPath, string rootFolder = "", string filter = "", string defaultFileName = "") {
         var saveFileDialog = new Microsoft.Win32.SaveFileDialog {InitialDirectory = rootFolder, AddExtension = true, Filter = filter, FileName = defaultFileName};
         // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed.
         // Cancelling or closing the dialog yields false and a null path.
         if (saveFileDialog.ShowDialog() == true) {
            selectedPath = saveFileDialog.FileName;
            return true;
         }
         selectedPath = null;
         return false;
      }

      public bool ShowSelectFolderDialog(string rootFolder, out string selectedPath) {
         // The picker is kept at least 400 wide and 500 high.
         var folderPickerDialog = new FolderPickerDialog {InitialPath = rootFolder, MinHeight = 500, MinWidth = 400};
         if (folderPickerDialog.ShowDialog() == true) {
            selectedPath = folderPickerDialog.SelectedPath;
            return true;
         }
         selectedPath = null;
         return false;
      }
   }
}

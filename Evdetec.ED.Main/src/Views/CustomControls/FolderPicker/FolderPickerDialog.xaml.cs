/*
 * A folder picker: a tree of the ready drives and their folders (children load when a node is
 * expanded), opened at InitialPath. The user can make a folder in the selected one, rename or
 * delete the selected folder, and reload the tree. OK returns the selected folder in SelectedPath.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Evdetec.ED.Main.Localization.Tray;
using Evdetec.ED.Main.Services;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Views.CustomControls.FolderPicker
{
    /// <summary>
    /// Interaction logic for FolderPickerDialog.xaml
    /// </summary>
    public partial class FolderPickerDialog
    {
        /// <summary>
        /// Placeholder child that makes a not yet loaded node expandable.
        /// </summary>
        private const string NotLoaded = "";

        private readonly IMessageBoxService _messageBoxService;

        public FolderPickerDialog()
        {
            InitializeComponent();
            _messageBoxService = ApplicationServicesProvider.Instance.Provider.MessageBoxService;
        }

        /// <summary>
        /// The folder the tree opens at; a path that does not exist opens the nearest existing parent.
        /// </summary>
        public string InitialPath { get; set; }

        /// <summary>
        /// The folder chosen with OK; null before that.
        /// </summary>
        public string SelectedPath { get; private set; }

        /// <summary>
        /// Null when nothing is selected or when the selected entry is not a TreeViewItem, such as
        /// the placeholder of a node that is not loaded yet.
        /// </summary>
        private TreeViewItem SelectedItem
        {
            get { return FolderTree.SelectedItem as TreeViewItem; }
        }

        #region Tree

        /// <summary>
        /// The Tag holds the folder's full path, and every handler reads it back from there. The
        /// placeholder child makes the node show an expander before its subfolders are read.
        /// </summary>
        private static TreeViewItem CreateItem(string header, string path)
        {
            var item = new TreeViewItem { Header = header, Tag = path };
            item.Items.Add(NotLoaded);
            item.Expanded += Item_Expanded;
            return item;
        }

        private static void Item_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles, so expanding a child also runs this for each ancestor; the guard
            // in LoadChildren makes those calls return at once.
            LoadChildren((TreeViewItem)sender, false);
        }

        /// <summary>
        /// Fills a node with its subfolders once, or again when forced. A folder that cannot be read
        /// shows no children.
        /// </summary>
        private static void LoadChildren(TreeViewItem item, bool force)
        {
            // Unless forced, this loads only when the placeholder is the sole child. A node
            // already filled with three subfolders returns here, and so does a loaded folder with
            // no subfolders or one that could not be read, since its item count is zero.
            if (!force && !(item.Items.Count == 1 && NotLoaded.Equals(item.Items[0])))
            {
                return;
            }

            // Cleared before reading, so a folder that throws is left empty rather than keeping
            // its placeholder, and it is not read again until it is forced or the tree is rebuilt.
            item.Items.Clear();
            try
            {
                // Hidden and system folders are skipped and the rest are sorted by name. Each
                // child gets its own placeholder, so only one level is read per expansion.
                foreach (var directory in new DirectoryInfo((string)item.Tag).GetDirectories()
                    .Where(d => (d.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                    .OrderBy(d => d.Name))
                {
                    item.Items.Add(CreateItem(directory.Name, directory.FullName));
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }

        private void LoadDrives()
        {
            // This drops the whole tree, including what was expanded and selected, so callers
            // select a path again afterwards.
            FolderTree.Items.Clear();
            // A drive that is not ready, such as an empty disc drive, is left out.
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady))
            {
                FolderTree.Items.Add(CreateItem(drive.Name, drive.RootDirectory.FullName));
            }
        }

        /// <summary>
        /// Expands the tree along the path and selects the deepest folder of it that exists.
        /// </summary>
        private void SelectPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // The walk goes down one level per pass. Setting IsExpanded raises Expanded, which
            // loads the children that the next pass searches.
            ItemsControl parent = FolderTree;
            TreeViewItem found = null;
            while (true)
            {
                var next = parent.Items.OfType<TreeViewItem>().FirstOrDefault(i => IsSameOrParent((string)i.Tag, path));
                // The loop stops when no child matches: either the path itself was reached, or the
                // next folder is missing, hidden or unreadable. In both cases found holds the
                // deepest match.
                if (next == null)
                {
                    break;
                }
                found = next;
                found.IsExpanded = true;
                parent = found;
            }

            if (found != null)
            {
                found.IsSelected = true;
                found.BringIntoView();
            }
        }

        private static bool IsSameOrParent(string folder, string path)
        {
            // A trailing separator is added to both paths so that C:\Data is not taken as a parent
            // of C:\Database (C:\Data\ is not a prefix of C:\Database\). A root such as C:\ is
            // trimmed and becomes C:\ again.
            var normalizedFolder = folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var normalizedPath = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return normalizedPath.StartsWith(normalizedFolder, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDrives();
            SelectPath(InitialPath);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Read before LoadDrives clears the tree; with nothing selected the tree reopens at
            // InitialPath.
            var path = SelectedItem != null ? (string)SelectedItem.Tag : InitialPath;
            LoadDrives();
            SelectPath(path);
        }

        private void NewFolder_Click(object sender, RoutedEventArgs e)
        {
            var parent = SelectedItem;
            var name = FolderNameTextBox.Text.Trim();
            if (parent == null || !ValidateName(name))
            {
                return;
            }

            var path = Path.Combine((string)parent.Tag, name);
            // Checked first so the user gets a specific message, because CreateDirectory does not
            // fail on a folder that already exists.
            if (Directory.Exists(path))
            {
                _messageBoxService.ShowError(TrayStrings.FolderAlreadyExists);
                return;
            }

            try
            {
                Directory.CreateDirectory(path);
            }
            catch (IOException)
            {
                _messageBoxService.ShowError(TrayStrings.NewFolderCannotBeCreated);
                return;
            }
            catch (UnauthorizedAccessException)
            {
                _messageBoxService.ShowError(TrayStrings.NewFolderCannotBeCreated);
                return;
            }

            // Forced, so the new folder shows even when the parent was already loaded. The old
            // items are replaced, so SelectPath walks down from the drives again.
            LoadChildren(parent, true);
            parent.IsExpanded = true;
            SelectPath(path);
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            var item = SelectedItem;
            var name = FolderNameTextBox.Text.Trim();
            // A drive root has no parent TreeViewItem.
            var parentItem = item == null ? null : item.Parent as TreeViewItem;
            // A drive has no parent node and cannot be renamed.
            if (parentItem == null || !ValidateName(name))
            {
                return;
            }

            // The target stays in the same parent folder; only the name changes.
            var path = Path.Combine((string)parentItem.Tag, name);
            if (Directory.Exists(path))
            {
                _messageBoxService.ShowError(TrayStrings.FolderAlreadyExists);
                return;
            }

            try
            {
                Directory.Move((string)item.Tag, path);
            }
            catch (IOException)
            {
                _messageBoxService.ShowError(TrayStrings.FolderNameIsInvalid);
                return;
            }
            catch (UnauthorizedAccessException)
            {
                _messageBoxService.ShowError(TrayStrings.FolderNameIsInvalid);
                return;
            }

            // Reloading the parent replaces the renamed item, which collapses its subtree.
            LoadChildren(parentItem, true);
            SelectPath(path);
        }

        /// <summary>
        /// Deletes the selected folder after a question. Only an empty folder is deleted; a drive,
        /// a folder with content or a failure gives an error.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var item = SelectedItem;
            if (item == null)
            {
                return;
            }

            var parentItem = item.Parent as TreeViewItem;
            if (parentItem == null)
            {
                _messageBoxService.ShowError(TrayStrings.SelectedFolderCannotBeDeleted);
                return;
            }

            if (_messageBoxService.ShowYesNo(TrayStrings.AreYouSureYouWantToDeleteFolder, CustomDialogIcons.Question) != CustomDialogResults.Yes)
            {
                return;
            }

            try
            {
                // Not recursive, so a folder with content throws IOException and ends in the error
                // below.
                Directory.Delete((string)item.Tag, false);
            }
            catch (IOException)
            {
                _messageBoxService.ShowError(TrayStrings.SelectedFolderCannotBeDeleted);
                return;
            }
            catch (UnauthorizedAccessException)
            {
                _messageBoxService.ShowError(TrayStrings.SelectedFolderCannotBeDeleted);
                return;
            }

            LoadChildren(parentItem, true);
            // The deleted item is gone, so the selection moves to its parent.
            parentItem.IsSelected = true;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem == null)
            {
                return;
            }

            SelectedPath = (string)SelectedItem.Tag;
            // Setting DialogResult closes the dialog, and ShowDialog returns true.
            DialogResult = true;
        }

        private bool ValidateName(string name)
        {
            // Callers pass trimmed text, so a name made only of spaces arrives here empty.
            if (string.IsNullOrEmpty(name))
            {
                _messageBoxService.ShowError(TrayStrings.FolderNameEmpty);
                return false;
            }

            // The invalid characters include the path separators, so a name cannot reach into
            // another folder. The names . and .. would point to the folder itself or to its
            // parent.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name == "." || name == "..")
            {
                _messageBoxService.ShowError(TrayStrings.FolderNameIsInvalid);
                return false;
            }

            return true;
        }

        #endregion
    }
}

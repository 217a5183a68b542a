/*
 * Hosts the explorer's navigation tree and keeps it in step with the disk. CreateTreeView adds a
 * file-system root and, when allowed, a second content root. It also puts a FileSystemWatcher on
 * every drive and subscribes to drive arrival and removal. Watcher events are filtered by
 * IsExcludePath and mapped to a folder path. UpdateExplorerItem then runs on the UI Dispatcher to
 * refresh the matching tree item. Selection changes scroll the item into view, add it to History
 * and raise SelectedItemChanged. Quit saves settings, cleans up and clears the tree, and disposes
 * the file-system wrapper, so it must be the last call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.Vegas.Storyblocks;


namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Interaction logic for ExplorerNavigation.xaml
    /// </summary>
    public partial class ExplorerNavigationView : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Created in the constructor with this control's Dispatcher. It supplies the root item,
        /// tree building, navigation and drive items. Quit sets it to null.
        /// </summary>
        private FileSystemWrapper m_fileSystemWrapper;
        /// <summary>
        /// Only created when IsStoryblocksAlowed returns true for the host, so it stays null
        /// otherwise and every use checks for null first.
        /// </summary>
        private StoryblocksWrapper m_storyblocksWrapper;
        #region "Properties"
        /// <summary>
        /// Built over the tree's item collection. Each non-null selection change adds the newly
        /// selected item.
        /// </summary>
        public NavigationHistory History { get; private set; }
        /// <summary>
        /// One watcher per drive, added by RegisterFileSystemWatchers.
        /// </summary>
        private List<FileSystemWatcher> FileSystemWatchers { get; set; } = new List<FileSystemWatcher>();
        /// <summary>
        /// Path fragments. Any watcher event whose full path contains one of them is ignored.
        /// Entries are appended each time watchers are registered.
        /// </summary>
        private List<string> ExcludeList { get; set; } = new List<string>();
        /// <summary>
        /// Raises the drive arrival and removal events that RegisterDeviceChangedEvent subscribes
        /// to.
        /// </summary>
        private ExplorerDeviceMonitor m_explorerDeviceMonitor = new ExplorerDeviceMonitor();
        #endregion
        /// <summary>
        /// ctor
        /// </summary>
        public ExplorerNavigationView()
        {
            // Must run first: LocalNaviListView, used for History below, comes from the XAML.
            InitializeComponent();

            m_fileSystemWrapper = new FileSystemWrapper(Dispatcher);
            if (StoryblocksWrapper.IsStoryblocksAlowed(ExplorerUserControl.Windows.Vegas)) {
                m_storyblocksWrapper = new StoryblocksWrapper(Dispatcher, m_fileSystemWrapper.FileSystem, m_fileSystemWrapper.IconLoader, ExplorerUserControl.Windows.Vegas);
            }
            // Publishes this instance as the shared navigation view. FindAndUpdateExplorerItem
            // calls back through it for RefreshTreeView and NavigateToAsync.
            ExplorerUserControl.Windows.Navigation = this;
            History = new NavigationHistory(LocalNaviListView.Items);
        }

        #region "Event"
        /// <summary>
        /// Raised only when the new selection is an ExplorerItem, after it has been brought into
        /// view and recorded in History.
        /// </summary>
        public event Action<ExplorerItem>? SelectedItemChanged;
        #endregion
        #region "Event Handler"
        /// <summary>
        /// NameEditor_Refresh
        /// </summary>
        private void NameEditor_Refresh(object sender)
        {
            // Commits the inline name editor. It is shared by LostFocus, LostKeyboardFocus and the
            // Return key. Senders that are not a TextBox, or whose DataContext is not an
            // ExplorerItem, are ignored.
            var textBox = sender as TextBox;
            if (textBox == null) {
                return;
            }

            var explorerItem = textBox.DataContext as ExplorerItem;
            if (explorerItem != null) {
                // The toolbar location box is updated only when CommitNameEdit reports success,
                // because the rename can change the item's Location. The toolbar is dereferenced
                // with ! and must exist.
                if (explorerItem.CommitNameEdit(textBox.Text) == true) {
                    ExplorerUserControl.Windows.Toolbar!.LocationTextBox.Text = explorerItem.Location;
                }
            }
        }
        /// <summary>
        /// NameEditor_LostFocus
        /// </summary>
        private void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            NameEditor_Refresh(sender);
        }
        /// <summary>
        /// NameEditor_LostKeyboardFocus
        /// </summary>
        private void NameEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            NameEditor_Refresh(sender);
        }
        /// <summary>
        /// NameEditor_KeyDown
        /// </summary>
        private void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Return:
					// Marked handled so Return does not also reach the tree.
					NameEditor_Refresh(sender);
					e.Handled = true;
					break;

                // Escape discards the edit through CancelNameEdit. The key is marked handled even
                // when the sender is not a bound TextBox.
                case Key.Escape:
                    var textBox = sender as TextBox; 
                    if (textBox != null) {
                        var explorerItem = textBox.DataContext as ExplorerItem;
                        if (explorerItem != null) {
                            explorerItem.CancelNameEdit();
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }
        /// <summary>
        /// NameEditor_GotFocus
        /// </summary>
        private void NameEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            // This runs as a class handler for every TextBox (see OnLoaded), so it acts only when
            // the DataContext is an ExplorerItem. It then loads the item's Title and selects it
            // all, so typing replaces the whole name.
            var textBox = sender as TextBox;
            if (textBox != null) {
                var explorerItem = textBox.DataContext as ExplorerItem;
                if (explorerItem != null) {
                    textBox.Text = explorerItem.Title;
                    textBox?.SelectAll();
                }
            }
        }
        /// <summary>
        /// OnLoaded
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Class handlers apply to every TextBox instance, not only the name editors inside
            // this control. That is why NameEditor_GotFocus checks the DataContext.
            EventManager.RegisterClassHandler(typeof(TextBox), GotFocusEvent, new RoutedEventHandler(NameEditor_GotFocus));
        }
        /// <summary>
        /// TreeView Item comtext menu event handler
        /// </summary>
        public void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the shared menu handler owned by the explorer window.
            ExplorerUserControl.Windows.Explorer.MenuItems.MoreButton_Click(sender, e);
        }
        /// <summary>
        /// TreeView Item comtext menu event handler
        /// </summary>
        private void Base_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The sender must be the row's Grid with an ExplorerItem DataContext, since both casts
            // use !. The row is selected before the menu is set up, so menu actions apply to the
            // row that was right-clicked.
            var target = (sender as System.Windows.Controls.Grid)!.DataContext as ExplorerItem;
            target!.IsSelected = true;
            IExplorerItemMenu? iExplorerItemMenu = target.Menu as IExplorerItemMenu;
            iExplorerItemMenu?.SetupMenu(target);
        }
        #endregion
        #region "Methodes"
        /// <summary>
        /// UpdateFavorites
        /// </summary>
        private void UpdateFavorites()
        {
            m_fileSystemWrapper.UpdateFavorites();
        }
        /// <summary>
        /// Quit
        /// </summary>
        public void Quit()
        {
            // Both content-view settings are saved before the tree is cleared, and favorites are
            // saved before enumeration stops. The wrapper is disposed last, after nothing else
            // needs it.
            ExplorerSettings.Save(FileSystemWrapper.ContentView);
            if (m_storyblocksWrapper != null) {
                ExplorerSettings.Save(m_storyblocksWrapper.Config.ContentView);
            }
            // Snapshot with ToList, so CleanUp runs over a fixed list before Items.Clear empties
            // the collection. Only top-level items are cleaned here.
            var items = LocalNaviListView.Items.OfType<ExplorerItem>().ToList();
            foreach (var item in items) {
                item.CleanUp();
            }
            LocalNaviListView.Items.Clear();
            Favorites.Instance.Save();
            EnumerationWork.Quit();
            // UpdateTreeView sets this again if it is null, so a later refresh can restore it.
            EnumerationWork.UIDispatcher = null;
            m_fileSystemWrapper?.Dispose();
            // After this, NavigateToAsync becomes a no-op through its ?. call. Methods that
            // dereference the field directly, such as BuildTreeAsync, CreateTreeView and the drive
            // handlers, must not run.
            m_fileSystemWrapper = null;
        }
        /// <summary>
        /// Is it a Filesystem item
        /// </summary>
        private bool IsFileSystemItem(ExplorerItem? selectedItem)
        {
            // Only these three Type strings count. For example, "Folder" gives true, and a null
            // item gives false before Type is read.
            return (selectedItem != null) && (selectedItem.Type == "File" || selectedItem.Type == "Folder" || selectedItem.Type == "Explorer");
        }
        /// <summary>
        /// BuildTreeAsync
        /// </summary>
        public void BuildTreeAsync(ExplorerItem? selectedItem)
        {
            // Items that are not file-system items are ignored, so no enumeration starts for them.
            if (IsFileSystemItem(selectedItem)) {
                m_fileSystemWrapper.BuildTreeAsync(selectedItem!, (EnumerationWork.PathEnumeratedEventArgs args) => {
                    // The node is selected and expanded only in two cases: the enumeration reports
                    // the path as a child, or it parsed the path and returned a result path. Other
                    // results leave the selection as it is.
                    if (args.Result == EnumerationWork.PathEnumeratedResult.ResultPathIsChild || (args.Result == EnumerationWork.PathEnumeratedResult.PathParsed && args.ResultPath != null)) {
                        var explorerItem = FindExplorerItem(args.Node);
                        if (explorerItem != null) {
                            explorerItem.IsSelected = true;
                            explorerItem.IsExpanded = true;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Is it allowed to navigate to the given path 
        /// </summary>
        private bool IsNavigationAllowed(string path) {
            // Returns false only when the selected item's Location equals the path exactly, using
            // ordinal, case-sensitive string equality. It returns true when nothing is selected.
            var explorerItem = LocalNaviListView.SelectedItem as ExplorerItem;
            if (explorerItem == null) {
                return true;
            }
            return explorerItem.Location != path;
        }
        /// <summary>
        /// NavigateToAsync
        /// </summary>
        public void NavigateToAsync(string path)
        {
            // This runs before the empty check, so an empty path reaches the second test only when
            // it differs from the selected location.
            if (IsNavigationAllowed(path) == false) {
                return;
            }
            if (string.IsNullOrEmpty(path)) {
                return;
            }
            // If the target node already has a tree item, it is expanded and selected. If not, the
            // code walks up the node's parents to the nearest one with a tree item. It clears that
            // item's children and expands and selects it, then looks for the target once more. If
            // the target is still missing, nothing further happens.
            m_fileSystemWrapper?.NavigateToAsync(path, (EnumerationWork.PathEnumeratedEventArgs args) => {
                var explorerItem = FindExplorerItem(args.Node);
                if (explorerItem != null) {
                    ExplorerNavigation.ExpandAndSelectItem(explorerItem);
                } else {
                    FileSystemNode? node = args.Node.Parent;
                    while (node != null) {
                        explorerItem = FindExplorerItem(node);
                        if (explorerItem != null) {
                            break;
                        }
                        node = node.Parent;
                    }
                    if (explorerItem != null) {
                        explorerItem.Items.Clear();
                        ExplorerNavigation.ExpandAndSelectItem(explorerItem);
                        explorerItem = FindExplorerItem(args.Node);
                        if (explorerItem != null) {
                            ExplorerNavigation.ExpandAndSelectItem(explorerItem);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// IsDirectory
        /// </summary>
        private bool IsDirectory(string path)
        {
            // Any exception, such as a missing path or denied access, yields false. A path that
            // was just deleted therefore counts as not a directory.
            try {
                var attrs = System.IO.File.GetAttributes(path);
                return ((attrs & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory);
            } catch {
            }
            return false;
        }
        /// <summary>
        /// GetParentPath 
        /// </summary>
        private string GetParentPath(string path)
        {
            try {
                // For a directory the result is two levels up: "C:\a\b" gives GetDirectoryName
                // "C:\a", whose parent is "C:\". For a file, "C:\a\x.txt" gives "C:\a". If the
                // parent is null, the ! dereference throws, and the catch returns the path
                // unchanged.
                return IsDirectory(path) ? System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(path)!)!.FullName : System.IO.Path.GetDirectoryName(path)!;
            } catch {
            }
            return path;
        }
        /// <summary>
        /// GetPath
        /// </summary>
        private string GetPath(string path)
        {
            try {
                // Returns the containing folder, so "C:\a\new.txt" gives "C:\a". When
                // GetDirectoryName gives null or empty, as for a drive root, the path itself is
                // returned.
                var directory = System.IO.Path.GetDirectoryName(path);
                return string.IsNullOrEmpty(directory) ? path : directory;
            } catch {
            }
            return path;
        }
        /// <summary>
        /// OnCreated event handler
        /// </summary>
        private void OnCreated(object sender, System.IO.FileSystemEventArgs e)
        {
            // Watcher events arrive on worker threads. UpdateExplorerItem marshals the tree work
            // onto the UI Dispatcher.
            if (IsExcludePath(e.FullPath)) {
                return;
            }
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"Created: {e.FullPath}");
            // A new entry refreshes the folder that contains it.
            UpdateExplorerItem(GetPath(e.FullPath));
        }
        /// <summary>
        /// OnDeleted event handler
        /// </summary>
        private void OnDeleted(object sender, System.IO.FileSystemEventArgs e)
        {
            if (IsExcludePath(e.FullPath)) {
                return;
            }
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"Deleted: {e.FullPath}");
            // The deleted entry no longer exists, so IsDirectory returns false and GetParentPath
            // returns the folder that held it.
            UpdateExplorerItem(GetParentPath(e.FullPath));
        }
        /// <summary>
        /// OnRenamed event handler
        /// </summary>
        private void OnRenamed(object sender, System.IO.RenamedEventArgs e)
        {
            // Only the new path is filtered. Reading OldFullPath is wrapped so that an exception
            // changes only the logged text.
            if (IsExcludePath(e.FullPath)) {
                return;
            }
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"Renamed:");
            try {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"    Old: {e.OldFullPath}");
            } catch (Exception) {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"    Old: Exceeds the maximum path length");
            }
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"    New: {e.FullPath}");
            // A rename refreshes the folder holding the new name. The old location is not
            // refreshed separately.
            UpdateExplorerItem(GetPath(e.FullPath));
        }
        /// <summary>
        /// OnError event handler
        /// </summary>
        private void OnError(object sender, System.IO.ErrorEventArgs e)
        {
            // Errors are only logged. The watcher is left as it is.
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, e.ToString());
        }
        /// <summary>
        /// RegisterFileSystemWatcher
        /// </summary>
        private FileSystemWatcher RegisterFileSystemWatcher(string driveName) {
            // The path is a drive root such as "C:\", so with subdirectories enabled below, one
            // watcher covers the whole drive.
            FileSystemWatcher watcher = new FileSystemWatcher(driveName);

            watcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.CreationTime | NotifyFilters.DirectoryName | NotifyFilters.FileName | NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.Security | NotifyFilters.Size;
            watcher.Created += new FileSystemEventHandler(OnCreated);
            watcher.Deleted += new FileSystemEventHandler(OnDeleted);
            watcher.Renamed += new RenamedEventHandler(OnRenamed);
            watcher.Error += new ErrorEventHandler(OnError);

            // The handlers are attached before EnableRaisingEvents, so no event is raised without
            // a handler.
            watcher.Filter = "*.*";				// Watch all files
            watcher.IncludeSubdirectories = true;
            watcher.EnableRaisingEvents = true;

            return watcher;
        }
        /// <summary>
        /// UnregisterFileSystemWatchers
        /// </summary>
        private void UnregisterFileSystemWatchers() {
            // Only empties the list. CreateTreeView calls this before registering a fresh set.
            FileSystemWatchers.Clear();
        }
        /// <summary>
        /// RegisterFileSystemWatchers
        /// </summary>
        private void RegisterFileSystemWatchers() {
            try {
                // Returns early only when the preference is explicitly false. If the host is null,
                // the comparison is null == false, which is false, so watchers are still
                // registered.
                if (ExplorerUserControl.Windows.Vegas?.GetPreference(TPreferenceBOOLType.ExplorerFileSystemWatcherEnabled) == false) {
                    return;
                }
                // The exclude list is filled before any watcher starts, so the first events are
                // already filtered.
                InitializeExcludeList();

                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (var drive in drives) {
                    // Each drive has its own try block, so a drive that fails, such as one that is
                    // not ready, is logged and skipped while the other drives still get watchers.
                    try {
                        FileSystemWatchers.Add(RegisterFileSystemWatcher(drive.Name));
                    } catch (Exception driveEx) {
                        AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, driveEx.ToString());
                    }
                }
            } catch (Exception ex) {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, ex.ToString());
            }
        }
        /// <summary>
        /// FindAndUpdateExplorerItem
        /// </summary>
        private bool FindAndUpdateExplorerItem(Func<ExplorerItem, bool> predicate, bool force = false)
        {
            // Returns true whenever an item matches, even one that is not a folder and so is not
            // refreshed. False means no item has a matching Location.
            var item = ExplorerNavigation.FindExplorerItem(LocalNaviListView.Items, predicate, false);
            if (item != null) {
                if (item.IsFolder) {
                    // A selected item, or any item when force is set, goes through
                    // RefreshTreeView. Otherwise the item refreshes in place and navigation is
                    // retried to the previously selected location. If the selection survives the
                    // refresh, IsNavigationAllowed sees the same location and that call does
                    // nothing.
                    if (item.IsSelected || force) {
                        ExplorerUserControl.Windows.Navigation.RefreshTreeView(item);
                    } else {
                        string? navigationLocation = null;
                        var explorerItem = LocalNaviListView.SelectedItem as ExplorerItem;
                        if (explorerItem != null) {
                            navigationLocation = explorerItem.Location;
                        }
                        item.Refresh();
                        if (string.IsNullOrEmpty(navigationLocation) == false) {
                            ExplorerUserControl.Windows.Navigation?.NavigateToAsync(navigationLocation);
                        }
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// UpdateExplorerItem
        /// </summary>
        public void UpdateExplorerItem(string path)
        {
            try {
                // Invoke is synchronous, so the watcher thread waits for the UI work. Exceptions
                // thrown by that work, or by the Dispatcher, are caught and logged.
                Dispatcher.Invoke(new Action(() => {
                    if (string.IsNullOrEmpty(path)) {
                        return;
                    }
                    AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, $"UpdateExplorerItem {path}");
                    Func<ExplorerItem, bool> predicate = (element =>
                    {
                        return element.Location == path;
                    });
                    // If no item has exactly this Location, the path is looked up as part of a
                    // library, and the library's own item is refreshed instead.
                    if (FindAndUpdateExplorerItem(predicate) == false) {
                        var library = CalsaVel.RaldaVo.FileExplorer.LibraryDiscovery.FindLibrary(path);
                        if (library != null) {
                            Func<ExplorerItem, bool> predicate2 = (element =>
                            {
                                return element.Location == library.Path;
                            });
                            FindAndUpdateExplorerItem(predicate2);
                        }
                    }
                }));
            } catch (Exception ex) {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, ex.ToString());
            }
        }
        /// <summary>
        /// RegisterDeviceChangedEvent
        /// </summary>
        private void RegisterDeviceChangedEvent()
        {
            // CreateTreeView unsubscribes before subscribing, so calling it again does not attach
            // these handlers twice.
            m_explorerDeviceMonitor.DeviceArrivalEvent += DeviceArrivalAction;
            m_explorerDeviceMonitor.DeviceRemovedEvent += DeviceRemovedAction;
        }
        /// <summary>
        /// UnregisterDeviceChangedEvent
        /// </summary>
        private void UnregisterDeviceChangedEvent()
        {
            m_explorerDeviceMonitor.DeviceArrivalEvent -= DeviceArrivalAction;
            m_explorerDeviceMonitor.DeviceRemovedEvent -= DeviceRemovedAction;
        }
        /// <summary>
        /// DeviceArrivalAction
        /// </summary>
        public void DeviceArrivalAction(object? sender, DriveInfo driveInfo)
        {
            // A new drive is added under the item whose PathPartName is "Computer". If that item
            // is not in the tree yet, the event is ignored. No watcher is added here, so only
            // drives present at CreateTreeView are watched.
            Func<ExplorerItem, bool> predicate = (element =>
            {
                return element.PathPartName == "Computer";
            });
            var item = ExplorerNavigation.FindExplorerItem(LocalNaviListView.Items, predicate, false);
            if (item != null) {
                m_fileSystemWrapper.AddDriveItem(driveInfo, item);
            }
        }
        /// <summary>
        /// DeviceRemovedAction
        /// </summary>
        public void DeviceRemovedAction(object? sender, DriveInfo driveInfo)
        {
            // Removes the drive's item from under the "Computer" item. If that item is not
            // present, nothing happens.
            Func<ExplorerItem, bool> predicate = (element =>
            {
                return element.PathPartName == "Computer";
            });
            var item = ExplorerNavigation.FindExplorerItem(LocalNaviListView.Items, predicate, false);
            if (item != null) {
                m_fileSystemWrapper.RemoveDriveItem(driveInfo, item);
            }
        }
        /// <summary>
        /// InitializeExcludeList
        /// </summary>
        private void InitializeExcludeList()
        {
            // Avoid monitoring of files written by preference saving
            ExcludeList.Add(ExplorerSettings.SettingsPath.TrimEnd(Path.DirectorySeparatorChar));
            // Trailing separators are trimmed. For example, "C:\Temp\" becomes "C:\Temp", which
            // matches both the folder itself and anything below it in the substring test of
            // IsExcludePath.
            ExcludeList.Add(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd(Path.DirectorySeparatorChar));            
            ExcludeList.Add(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).TrimEnd(Path.DirectorySeparatorChar));            
            ExcludeList.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).TrimEnd(Path.DirectorySeparatorChar));
            ExcludeList.Add(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));            
        }
        /// <summary>
        /// IsExcludePath
        /// </summary>
        private bool IsExcludePath(string path)
        {
            try {
                // The test is an ordinal substring match, so any path containing an excluded
                // folder is dropped. A path with an extension is then also dropped unless its
                // lower-cased extension is in ExplorerUserControl.FileExtensions. For example,
                // "D:\clips\a.mp4" is kept only if ".mp4" is listed, while "D:\clips\New folder"
                // is kept. Any exception yields false, so the event is processed.
                if (ExcludeList.Find (item => path.Contains(item)) != null) {
                    return true;
                }
                var ext = Path.GetExtension(path).ToLower();
                return (string.IsNullOrEmpty(ext) == false) && ExplorerUserControl.FileExtensions.Contains(ext) == false;
            } catch {
            }
            return false;
        }
        /// <summary>
        /// CreateTreeView
        /// </summary>
        public void CreateTreeView()
        {
            // Detaches the old watchers and device handlers, adds the roots, then attaches fresh
            // ones. The Items collection is not cleared here, so a second call without a Quit in
            // between appends another set of roots.
            UnregisterFileSystemWatchers();
            UnregisterDeviceChangedEvent();

            LocalNaviListView.Items.IsLiveSorting = true;
            LocalNaviListView.Items.Add(m_fileSystemWrapper.CreateRootItem(null));
            if (m_storyblocksWrapper != null) {
                // Loads the saved content-view settings before the root is created. Quit writes
                // them back.
                ExplorerSettings.Read(m_storyblocksWrapper.Config.ContentView);
                LocalNaviListView.Items.Add(m_storyblocksWrapper.CreateRootItem());                
            }

            RegisterFileSystemWatchers();
            RegisterDeviceChangedEvent();
        }
        /// <summary>
        /// UpdateTreeView
        /// </summary>
        private void UpdateTreeView(ExplorerItem selectedItem)
        {
            // The item is collapsed and deselected before Refresh. A favorites item also has the
            // favorites list rebuilt first.
            selectedItem.IsExpanded = false;
            selectedItem.IsSelected = false;
            if (IsFavorite(selectedItem)) {
                UpdateFavorites();
                selectedItem.Refresh();
            } else {
                // Restores the dispatcher that Quit clears, so enumeration started by Refresh can
                // reach the UI thread.
                if (EnumerationWork.UIDispatcher == null) {
                    EnumerationWork.UIDispatcher = Dispatcher;
                }
                selectedItem.Refresh();
            }
        }
        /// <summary>
        /// Is it a favorite action
        /// </summary>
        private bool IsFavorite(ExplorerItem selectedItem)
        {
            return selectedItem.IsFavorite;
        }
        /// <summary>
        /// RefreshTreeView
        /// </summary>
        public void RefreshTreeView(ExplorerItem? selectedItem = null)
        {
            // A null argument falls back to the current selection. Nothing happens if neither
            // exists.
            selectedItem = selectedItem ?? (LocalNaviListView.SelectedItem as ExplorerItem);
            if (selectedItem != null) {
                UpdateTreeView(selectedItem);
            }
        }
        /// <summary>
        /// Refreshs the favorites.
        /// </summary>
        public void RefreshFavorites()
        {
            Func<ExplorerItem, bool> predicate = (element =>
            {
                // The favorites item is found by comparing Location with the full path of the
                // wrapper's favorites node.
                return element.Location == m_fileSystemWrapper.FavoritesNode.FullPath;
            });
            var item = ExplorerNavigation.FindExplorerItem(LocalNaviListView.Items, predicate, false);
            if (item != null) {
                ExplorerNavigation.ExpandAndSelectItem(item);
                RefreshTreeView(item);
            }
        }
        /// <summary>
        /// Brings the explorer item into view.
        /// </summary>
        /// <param name="explorerItem">The explorer item.</param>
        private void BringExplorerItemIntoView(ExplorerItem explorerItem) {
            // Only generated containers can be found, so an item whose container is not realized,
            // for example under a collapsed parent, is not scrolled into view.
            var item = FindTreeViewItem(LocalNaviListView, explorerItem);
            item?.BringIntoView();            
        }
        private void LocalNaviListView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var explorerItem = LocalNaviListView.SelectedItem as ExplorerItem;
            if (explorerItem == null) {
                return;
            }
            BringExplorerItemIntoView(explorerItem);
            History.Add(explorerItem);
            SelectedItemChanged?.Invoke(explorerItem);
        }
        /// <summary>
        /// FindTreeViewItem
        /// </summary>
        private TreeViewItem? FindTreeViewItem(System.Windows.Controls.ItemsControl? ic, object o)
        {
            // Depth-first search over generated containers. It checks this level's generator
            // first, then recurses into each child container. A child without a container gives
            // null and is skipped.
            if (ic == null || o == null) {
                return null;
            }
            var item = ic.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItem;
            if (item != null) {
                return item;
            }

            foreach (var o1 in ic.Items) {
                TreeViewItem? child = ic.ItemContainerGenerator.ContainerFromItem(o1) as TreeViewItem;
                item = FindTreeViewItem(child, o);
                if (item != null) {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// SelectExplorerItem
        /// </summary>
        public void SelectExplorerItem(ExplorerItem explorerItem)
        {
            // Selects through the container, so it has no effect when the item's container has not
            // been generated.
            var item = FindTreeViewItem(LocalNaviListView, explorerItem);
            if (item != null) {
                item.IsSelected = true; 
            }
        }
        /// <summary>
        /// FindExplorerItem
        /// </summary>
        public ExplorerItem? FindExplorerItem(FileSystemNode node)
        {
            // Looks up a tree item by FileSystemNode. The overload below looks one up by its path
            // relation to another item.
            return ExplorerNavigation.FindExplorerItem(LocalNaviListView.Items, node);
        }
        public ExplorerItem? FindExplorerItem(ExplorerItem item)
        {
            return ExplorerNavigation.FindRelatedExplorerItemByPath(LocalNaviListView.Items, item);
        }
        /// <summary>
        /// IsUnionKeyMod
        /// </summary>
        private bool IsUnionKeyMod() {
            // Holding Shift or Ctrl turns off type-ahead search.
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }
        /// <summary>
        /// IsNameEditorOpen
        /// </summary>
        private bool IsNameEditorOpen()
        {
            var explorerItem = LocalNaviListView.SelectedItem as ExplorerItem;
            if (explorerItem == null) {
                return false;
            }
            return (explorerItem.NameEditorVisibility == System.Windows.Visibility.Visible);
        }
        private void LocalNaviListView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a name is being edited, keys go to the text box rather than to type-ahead
            // search.
            if (IsNameEditorOpen()) {
                return;
            }
            if (ExplorerNavigation.IsAlphabetOrDigit(e) && !IsUnionKeyMod()) {
                // For letters and digits, the virtual-key code equals the uppercase character, so
                // Key.A gives 0x41, which is "A".
                char key = (char)KeyInterop.VirtualKeyFromKey(e.Key);
                GotoNextVisibleItem(key.ToString());
                e.Handled = true;
            }
        }
        private void GotoNextVisibleItem(string searchChar, bool autoExpand = false)
        {
            // The search runs over the currently visible items only. The keyboard path never sets
            // autoExpand.
            var items = GetVisibleTreeViewItems();
            var item = ExplorerNavigation.GetNextSearchItem(items, searchChar);
            if (item != null) {
                item.IsSelected = true;
                if (autoExpand) {
                    item.IsExpanded = true;
                }
            }
        }
        private List<ExplorerItem> GetVisibleTreeViewItems()
        {
            // Collects the items currently visible in the tree, in the order that
            // GetNextSearchItem searches them.
            return ExplorerNavigation.GetVisibleItems(LocalNaviListView.Items);
        }
        #endregion
    }
}

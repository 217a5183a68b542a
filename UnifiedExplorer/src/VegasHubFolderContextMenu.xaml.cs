/*
 * Drives the right-click menu for hub folders and the hub root. SetupMenu stores the item as
 * DataContext, and RefreshMenu labels the tagged entries and enables each from the item's flags,
 * its folder kind (HubDefaultId) and its sync state before hiding unused entries. CanExecute
 * refreshes and reports an entry's enabled flag, and ExecuteCommand runs a command only when that
 * check passes. Most commands hand a callback to a hub operation that triggers the synchronization
 * service and then refreshes the tree view. Removal deletes the folder's files first and deletes
 * the folder itself only when none of those files existed on disk.
 */
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;
using CalsaVel.Vegas.VegasUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public partial class VegasHubFolderContextMenu : ContextMenu, IExplorerItemMenu
    {
        public ExplorerMenuItems MenuItems { get; private set; }
        public VegasHubFolderContextMenu()
        {
            MenuItems = new ExplorerMenuItems();
            InitializeComponent();
        }

        public void SetupMenu(ExplorerItem context)
        {
            // Every other method reads the item back from DataContext and does nothing, or returns
            // false, when it isn't an ExplorerItem.
            DataContext = context;
            RefreshMenu();
        }

        public void RefreshMenu()
        {
            ExplorerItem explorerItem = DataContext as ExplorerItem;
            if (explorerItem == null)
                return;

            // Each entry is found by tag and given a localized header on every refresh.
            var CreateEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Create");
            CreateEntry.Header = Vegas.LRZ("HubExplorer.CreateNewFileDrop");

            var ManageMediaShareEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "ManageMediaShare");
            ManageMediaShareEntry.Header = Vegas.LRZ("HubExplorer.ManageFileDrop");

            var RemoveEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Remove");
            RemoveEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Remove");

            var RemoveLocalEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "RemoveLocal");
            RemoveLocalEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.RemoveLocal");

            var RemoveOnlineEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "RemoveOnline");
            RemoveOnlineEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.RemoveOnline");

            var UploadEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Upload");
            UploadEntry.Header = Vegas.LRZ("HubExplorer.UploadFile");

            var SyncMediaEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "SyncMedia");
            SyncMediaEntry.Header = Vegas.LRZ("HubExplorer.Sync");

            var RefreshEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Refresh");
            RefreshEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Refresh");

            var RenameEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Rename");
            RenameEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Rename");

            var AutoArchiveEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "AutoArchive");
            AutoArchiveEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.AutoArchive");

            var ArchiveEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Archive");
            ArchiveEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Archive");

            var ExplorerEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Explorer");
            ExplorerEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Explorer");

            var ResolveDownEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "ResolveDown");
            ResolveDownEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.ResolveDown");

            var ResolveUpEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "ResolveUp");
            ResolveUpEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.ResolveUp");

            CreateEntry.IsEnabled = explorerItem.CanCreate;
            // The as-cast with ?. yields null when Impl isn't a VegasHubFolder, and null never
            // equals an enum value, so the folder-kind entries are disabled for any other impl,
            // including the root. Upload and ManageMediaShare need a media-share subfolder,
            // AutoArchive needs the projects folder, Archive needs a projects subfolder, and
            // Explorer needs the content folder or the root.
            UploadEntry.IsEnabled = (explorerItem.Impl as VegasHubFolder)?.HubDefaultId == HubContainerId.MediaShareSubFolder;
            ManageMediaShareEntry.IsEnabled = (explorerItem.Impl as VegasHubFolder)?.HubDefaultId == HubContainerId.MediaShareSubFolder;
            RemoveEntry.IsEnabled = explorerItem.IsDeletable;
            RemoveLocalEntry.IsEnabled = explorerItem.IsDeletable;
            RemoveOnlineEntry.IsEnabled = explorerItem.IsDeletable;
            SyncMediaEntry.IsEnabled = true;
            RefreshEntry.IsEnabled = true;
            // DownloadLocation is used as a named field rather than looked up by tag. It gets no
            // header here and is enabled only on the hub root.
            DownloadLocation.IsEnabled = explorerItem.Impl is VegasHubRoot;
            RenameEntry.IsEnabled = explorerItem.IsRenamable;
            AutoArchiveEntry.IsEnabled = (explorerItem.Impl as VegasHubFolder)?.HubDefaultId == HubContainerId.VEGASProjects;
            ArchiveEntry.IsEnabled = (explorerItem.Impl as VegasHubFolder)?.HubDefaultId == HubContainerId.VEGASProjectsSubFolder;
            ExplorerEntry.IsEnabled = (explorerItem.Impl as VegasHubFolder)?.HubDefaultId == HubContainerId.VEGASContent || (explorerItem.Impl is VegasHubRoot);
            // Both resolve directions are offered only while the folder is Conflicted.
            ResolveDownEntry.IsEnabled = explorerItem.SyncState == HubSyncState.Conflicted;
            ResolveUpEntry.IsEnabled =  explorerItem.SyncState == HubSyncState.Conflicted;


            ExplorerMenuItems.HideAllUnusedEntries(explorerItem);
        }

        public bool CanExecute(string tag)
        {
            ExplorerItem explorerItem = DataContext as ExplorerItem;
            if (explorerItem == null)
                return false;
            // Re-running RefreshMenu makes the answer follow the item's current state. An unknown
            // tag yields false.
            RefreshMenu();
            var menuItem = ExplorerMenuItems.FindMenuItem(explorerItem, tag);
            if (menuItem == null)
                return false;
            return menuItem.IsEnabled;
        }

        public void ExecuteCommand(string tagOrCommand)
        {
            ExplorerItem explorerItem = DataContext as ExplorerItem;
            if (explorerItem == null)
                return;
            // This guard makes a direct call obey the same enabling rules as the visible menu.
            if (!CanExecute(tagOrCommand))
                return;
            switch (tagOrCommand)
            {
                case "Rename":
                    // Only makes both name editors visible. No name is changed here.
                    explorerItem.NameEditorVisibility = Visibility.Visible;
                    explorerItem.NameEditorVisibilityLV = Visibility.Visible;
                    break;
                case "Upload":
                    // The callback awaits a synchronization-service run and then refreshes the
                    // tree at this folder. The folder is selected before Upload is called.
                    Action callBack = async delegate
                    {
                        await HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.SynchronizationService);
                        ExplorerUserControl.Windows.Navigation.RefreshTreeView(explorerItem);
                    };
                    explorerItem.IsSelected = true;
                    explorerItem.Upload(callBack);
                    break;
                case "Create":
                    {
                        // The new folder starts with the localized default name. OpenRename later
                        // uses that name to find the created child by title and put it into rename
                        // mode.
                        string name = Vegas.LRZ("New Folder");
                        Action OpenRename = delegate
                        {
                            // Expands the folder and clears its children. The title lookup below
                            // runs only if Items holds entries at that point.
                            explorerItem.IsExpanded = true;
                            explorerItem.Items.Clear();
                            {
                                if (explorerItem.Items.Count > 0)
                                {
                                    var newItem = ExplorerNavigation.FindExplorerItem(explorerItem, delegate (ExplorerItem element)
                                    {
                                        return element.Title == name;
                                    }, true);
                                    if (newItem != null)
                                    {
                                        newItem.IsSelected = true;
                                        newItem.NameEditorVisibility = Visibility.Visible;
                                    }
                                }
                            }
                        };
                        ExplorerActions.Create(explorerItem, name, OpenRename);
                        break;
                    }
                case "ManageMediaShare":
                    // The folder is selected, and its Properties call gets a callback that
                    // refreshes the tree at this folder.
                    Action editCallback = delegate
                    {
                        ExplorerUserControl.Windows.Navigation.RefreshTreeView(explorerItem);
                    };
                    explorerItem.IsSelected = true;
                    explorerItem.Properties(editCallback);
                    break;
                case "SyncMedia":
                    if (ExplorerItemImpls.VegasHubService.IsLoggedIn())
                    {
                        // Unlike the file menu, this path syncs the clicked folder in one call.
                        // Its non-synced file children are flagged IsSyncing first, then
                        // Synchronize runs once on the folder with a no-op callback.
                        foreach (ExplorerItem item in explorerItem.FileItems)
                        {
                            if (item.SyncState != HubSyncState.Synced)
                                item.SyncState = HubSyncState.IsSyncing;
                        }
                        Action callBackRef = delegate
                        {
                            return;
                        };
                        explorerItem.Synchronize(callBackRef);
                    }
                    else
                    {
                        // Without a hub login the user is only offered a login. No sync starts in
                        // this branch.
                        var noAccount = Vegas.LRZ("BELRINOR.Hub.Client.Service.Message");
                        var title = Vegas.LRZ("BELRINOR.Hub.Client.Service");
                        if (InformationDialog.ShowDialogYesNo(title, noAccount))
                        {
                            HubIntegration.Authentication.Login();
                        }
                    }
                    break;
                case "RemoveOnline":
                    Remove(explorerItem, true);
                    break;
                case "RemoveLocal":
                    Remove(explorerItem, false);
                    break;
                case "Refresh":
                    ExplorerUserControl.Windows.Navigation.RefreshTreeView(explorerItem);
                    break;
                case "DownloadLocation":
                    // The dialog opens at the stored hub download path, and a new path is saved
                    // only on OK with a non-blank choice. If no Vegas instance is available, the
                    // null-conditional calls skip reading and writing the preference. The root's
                    // download folder is updated only when the item is the hub root. The using
                    // block disposes the WinForms dialog.
                    using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        var vegas = DomainManager.VegasDomainManager?.GetVegas();

                        dlg.SelectedPath = vegas?.GetPreference(TPreferenceStringType.MAGIXHUBDOWNLOADPATH);
                        var result = dlg.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dlg.SelectedPath))
                        {
                            vegas?.SetPreference(TPreferenceStringType.MAGIXHUBDOWNLOADPATH, dlg.SelectedPath);

                            if (explorerItem.Impl is VegasHubRoot root) 
                            {
                                root.SetHubDownloadFolder(dlg.SelectedPath);
                            }
                        }
                    }
                    break;
                case "AutoArchive":
                    // Copies the item's own IsAutoArchiveEnabled into the global settings. The
                    // menu does not flip the value itself.
                    ExplorerSettings.Instance.IsAutoArchiveEnabled = explorerItem.IsAutoArchiveEnabled;
                    break;
                case "Archive":
                    // The archive and resolve cases act only when Impl has the expected type and
                    // otherwise do nothing.
                    if (explorerItem.Impl is VEGASProjectsSubFolder subFolder) // ArchiveProject
                        subFolder.ArchiveProject();
                    break;
                case "Explorer":
                    ExplorerActions.OpenInExplorer(explorerItem);
                    break;
                case "ResolveUp":
                    if (explorerItem.Impl is VegasHubFolder hubFolderUP)
                        hubFolderUP.ResolveUp();
                    break;
                case "ResolveDown":
                    if (explorerItem.Impl is VegasHubFolder hubFolderDown)
                        hubFolderDown.ResolveDown();
                    break;
                default:
                    // A tag with no case shows its text next to the folder title.
                    InformationDialog.ShowDialogOk(explorerItem.Title, string.Format("{0} : {1}", explorerItem.Title, tagOrCommand));
                    break;
            }
        }

        /// <summary>
        /// Removes the clicked folder or the selected items after a yes/no prompt. A clicked item
        /// missing from the content view selection means the call came from the tree view, and only
        /// that item is targeted.
        /// </summary>
        private void Remove(ExplorerItem explorerItem, bool online)
        {
            var selected = new List<ExplorerItem>(ExplorerUserControl.Windows.ExplorerContentView.SelectedItems);
            bool treeviewClicked = !selected.Contains(explorerItem);
            if (treeviewClicked)
            {
                selected.Clear();
                selected.Add(explorerItem);
            }
            string message = online ? Vegas.LRZ("UnifiedExplorer.MessageConfirmRemoveOnline") : Vegas.LRZ("UnifiedExplorer.MessageConfirmRemoveLocal");

            if (selected.Count == 1)
            {
                message += string.Format("\r\n{0}", selected.First().IsFile ? selected.First().Title : selected.First().Location);
            }
            if (!InformationDialog.ShowDialogYesNo(ExplorerUserControl.Windows.Vegas.LongAppName, message))
            {
                return;
            }
            // Sets the refresh target: an online removal from the tree view refreshes the parent,
            // and every other case refreshes the clicked item. The callback captures this variable
            // itself, so a later change below alters where it refreshes.
            bool updateParent = treeviewClicked && online;
            // Collapses and deselects the clicked item, awaits a synchronization-service run, then
            // refreshes. Being async, it returns to its invoker at the first await.
            Action callBack = async delegate
            {
                explorerItem.IsExpanded = false;
                explorerItem.IsSelected = false;
                await HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.SynchronizationService);
                ExplorerUserControl.Windows.Navigation.RefreshTreeView(updateParent ? explorerItem.Parent : explorerItem);
            };

            foreach (var item in selected)
            {
                if (item.Impl is IHubItemImpl impl)
                {
                    // Each hub file child is deleted with a no-op callback. fileExist records
                    // whether any of them still had a file on disk, and that check runs before the
                    // file's own Delete. Once fileExist is true, File.Exists is no longer called.
                    bool fileExist = false;
                    foreach (var file in item.FileItems)
                    {
                        if (file.Impl is IHubItemImpl fileImpl)
                        {
                            if (!fileExist)
                                fileExist = System.IO.File.Exists((fileImpl as IExplorerItemImpl).Location);
                            fileImpl.Delete(online, delegate { });
                        }
                    }
                    // The folder is deleted only when no child had a local file. Otherwise the
                    // folder is kept, updateParent is cleared and the callback runs directly, so
                    // the tree refreshes at the clicked item. For example, an online removal from
                    // the tree of a folder with one file on disk refreshes that folder instead of
                    // its parent.
                    if (!fileExist)
                    {
                        impl.Delete(online, callBack);
                    }
                    else
                    {
                        updateParent = false;
                        callBack();
                    }
                }
            }
        }

        #region Command
        /// <summary>
        /// Both the click handler and the routed-command handler forward to the same
        /// MenuItems.Click.
        /// </summary>
        private void ExplorerMenuItems_Click(object sender, RoutedEventArgs e)
        {
            MenuItems.Click(sender, e);
        }

        private void MenuItem_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            MenuItems.Click(sender, e);
        }
        #endregion Command
    }
}

/*
 * Drives the right-click menu for a single hub file in the explorer. SetupMenu stores the item as
 * DataContext, and RefreshMenu gives each tagged entry a localized header and enables it from the
 * item's hub sync state before hiding unused entries. CanExecute re-runs RefreshMenu and reports
 * the entry's enabled flag, and ExecuteCommand checks it first, so a command runs only when its
 * entry is enabled for the item's current state. Batch commands read the content view's selection,
 * while removal falls back to the clicked item alone when that item isn't part of the selection.
 */
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.VegasUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public partial class VegasHubFileContextMenu : ContextMenu, IExplorerItemMenu
    {
        /// <summary>
        /// Created in the constructor ahead of InitializeComponent, so it is set before any
        /// markup-wired handler can forward to it.
        /// </summary>
        public ExplorerMenuItems MenuItems { get; private set; }

        public VegasHubFileContextMenu()
        {
            MenuItems = new ExplorerMenuItems();
            InitializeComponent();
        }

        public void SetupMenu(ExplorerItem context)
        {
            // DataContext is the only state the menu keeps. RefreshMenu, CanExecute and
            // ExecuteCommand read the item back from it and do nothing when it isn't an
            // ExplorerItem.
            DataContext = context;
            RefreshMenu();
        }

        public void RefreshMenu()
        {
            ExplorerItem explorerItem = DataContext as ExplorerItem;
            if (explorerItem == null)
                return;

            // Entries are found by tag through ExplorerMenuItems, and their headers are reassigned
            // on every refresh.
            var AddToTimelineEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "AddToTimeline");
            AddToTimelineEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToTimeline");

            var AddToProject = ExplorerMenuItems.FindMenuItem(explorerItem, "AddToProject");
            AddToProject.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToProject");

            var OpenProjectEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "OpenProject");
            OpenProjectEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.OpenProject");

            var PlayEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Play");
            PlayEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Play");

            var TrimEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Trim");
            TrimEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Trim");

            var RemoveEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "Remove");
            RemoveEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.Remove");

            var RemoveLocalEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "RemoveLocal");
            RemoveLocalEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.RemoveLocal");

            var RemoveOnlineEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "RemoveOnline");
            RemoveOnlineEntry.Header = Vegas.LRZ("UnifiedExplorer.Menu.RemoveOnline");


            var SyncMediaEntry = ExplorerMenuItems.FindMenuItem(explorerItem, "SyncMedia");
            SyncMediaEntry.Header = Vegas.LRZ("HubExplorer.Sync");

            // Synced or Local means a usable local copy exists, so the media actions are enabled
            // only then. RemoveOnline is enabled in every state except Local. For example, a Local
            // item gets RemoveLocal but not RemoveOnline, and OpenProject also needs the item to
            // be a project file. When Impl is not an IHubItemImpl, these flags keep their current
            // values.
            if (explorerItem.Impl is IHubItemImpl impl)
            {
                RemoveLocalEntry.IsEnabled = impl.SyncState == HubSyncState.Synced || impl.SyncState == HubSyncState.Local;
                RemoveOnlineEntry.IsEnabled = impl.SyncState != HubSyncState.Local;
                OpenProjectEntry.IsEnabled = (impl.SyncState == HubSyncState.Synced || impl.SyncState == HubSyncState.Local) && ExplorerMenuItems.IsProjectFile(explorerItem);
                AddToTimelineEntry.IsEnabled = impl.SyncState == HubSyncState.Synced || impl.SyncState == HubSyncState.Local;
                AddToProject.IsEnabled = impl.SyncState == HubSyncState.Synced || impl.SyncState == HubSyncState.Local;
                PlayEntry.IsEnabled = impl.SyncState == HubSyncState.Synced || impl.SyncState == HubSyncState.Local;
                TrimEntry.IsEnabled = impl.SyncState == HubSyncState.Synced || impl.SyncState == HubSyncState.Local;
                SyncMediaEntry.IsEnabled = true;
            }

            ExplorerMenuItems.HideAllUnusedEntries(explorerItem);
        }

        public bool CanExecute(string tag)
        {
            ExplorerItem explorerItem = DataContext as ExplorerItem;
            if (explorerItem == null)
                return false;

            // Refreshing first makes the answer follow the item's current sync state rather than
            // its state when the menu opened. An unknown tag yields false.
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
                case "AddToTimeline":
                    // With nothing selected in the content view, the clicked item is wrapped in a
                    // one-element list. Otherwise the whole selection is passed as it is.
                    if (ExplorerUserControl.Windows.ExplorerContentView.SelectedItems.Count == 0)
                    {
                        List<ExplorerItem> single = new List<ExplorerItem>();
                        single.Add(explorerItem);
                        ExplorerActions.AddToTimeline(single);
                    }
                    else
                    {
                        ExplorerActions.AddToTimeline(ExplorerUserControl.Windows.ExplorerContentView.SelectedItems);
                    }
                    break;
                case "AddToProject":
                    if (ExplorerUserControl.Windows.ExplorerContentView.SelectedItems.Count == 0)
                    {
                        List<ExplorerItem> single = new List<ExplorerItem>();
                        single.Add(explorerItem);
                        ExplorerActions.AddToProject(single);
                    }
                    else
                    {
                        ExplorerActions.AddToProject(ExplorerUserControl.Windows.ExplorerContentView.SelectedItems);
                    }
                    break;
                case "OpenProject":
                    ExplorerActions.OpenProject(explorerItem);
                    break;
                case "Trim":
                    ExplorerActions.OpenInTrimmer(explorerItem);
                    break;
                case "Play":
                    ExplorerActions.PreviewStart(explorerItem);
                    break;
                case "SyncMedia":
                    // Only the content view selection is synced, copied into a list so the loop
                    // walks a fixed snapshot. Unsynced items are flagged IsSyncing before
                    // Synchronize is called with a no-op callback. An empty selection syncs
                    // nothing.
                    if (ExplorerItemImpls.VegasHubService.IsLoggedIn())
                    {
                        Action callBackRef = delegate
                        {
                            return;
                        };
                        List<ExplorerItem> sel = new List<ExplorerItem>(ExplorerUserControl.Windows.ExplorerContentView.SelectedItems);
                        foreach (var item in sel)
                        {
                            if (item.SyncState != HubSyncState.Synced)
                            { 
                                item.SyncState = HubSyncState.IsSyncing;
                                item.Synchronize(callBackRef);
                            }
                        }
                    }
                    else
                    {
                        // Without a hub login the user is only asked whether to log in, and Login
                        // runs on Yes. No sync starts in this branch.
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
                default:
                    // A tag with no case shows its text next to the title: title "Clip" and tag
                    // "X" give "Clip : X".
                    InformationDialog.ShowDialogOk(explorerItem.Title, string.Format("{0} : {1}", explorerItem.Title, tagOrCommand));
                    break;
            }
        }

        /// <summary>
        /// Removes the clicked item or the selection, locally or online, after a yes/no prompt. If
        /// the clicked item isn't in the content view selection, the call counts as coming from the
        /// tree view, and only that item is removed.
        /// </summary>
        private void Remove(ExplorerItem explorerItem, bool online)
        {
            var selected = new List<ExplorerItem>(ExplorerUserControl.Windows.ExplorerContentView.SelectedItems);
            bool usedFromTreeView = !selected.Contains(explorerItem);
            if (usedFromTreeView)
            {
                selected.Clear();
                selected.Add(explorerItem);
            }
            // This completion callback is handed to every Delete call. It collapses and deselects
            // the clicked item, awaits a synchronization-service run, then refreshes the tree at
            // the item's parent in the tree-view case and with null otherwise. As an async
            // delegate it returns to its invoker at the first await.
            Action callBack = async delegate
            {
                explorerItem.IsExpanded = false;
                explorerItem.IsSelected = false;
                await HubIntegration.ServicesConnector.TriggerServiceExecution(CalsaVel.Vegas.BelrinorHubIntegration.Enum.ServiceType.SynchronizationService);
                ExplorerUserControl.Windows.Navigation.RefreshTreeView(usedFromTreeView ? explorerItem.Parent : null);
            };
            string message = online ? Vegas.LRZ("UnifiedExplorer.MessageConfirmRemoveOnline") : Vegas.LRZ("UnifiedExplorer.MessageConfirmRemoveLocal");
            // A single target has its name appended to the prompt: the title for a file, the
            // location otherwise.
            if (selected.Count == 1)
            {
                message += string.Format("\r\n{0}", selected.First().IsFile ? selected.First().Title : selected.First().Location);
            }
            if (!InformationDialog.ShowDialogYesNo(ExplorerUserControl.Windows.Vegas.LongAppName, message))
            {
                return;
            }
            foreach (var item in selected)
            {
                if (item.Impl is IHubItemImpl impl)
                {
                    impl.Delete(online, callBack);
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

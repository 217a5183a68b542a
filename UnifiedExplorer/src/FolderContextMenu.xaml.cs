/*
 * Runs the context menu for a folder item in the explorer: SetupMenu binds the menu to an
 * ExplorerItem, and each entry is then found by its tag through ExplorerMenuItems, given a
 * localized header and enabled from the item's own flags, the favorites list and the paste state,
 * before unused entries are hidden. CanExecute rebuilds that state before answering, and
 * ExecuteCommand runs a command only when CanExecute allows it, carrying it out through
 * ExplorerActions, Favorites or the navigation tree. Menu clicks and routed command executions are
 * both handed to the shared ExplorerMenuItems instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaVel.RaldaVo.FileExplorer;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Interaction logic for FolderContextMenu.xaml
    /// </summary>
    public partial class FolderContextMenu : ContextMenu, IExplorerItemMenu
    {
        /// <summary>
        /// Created in the constructor; both the click handler and the command-executed handler
        /// forward to it.
        /// </summary>
        public ExplorerMenuItems MenuItems { get; private set; }

        public FolderContextMenu() : base()
        {
            MenuItems = new ExplorerMenuItems();

            InitializeComponent();
        }

        /// <summary>
        /// Must be called with the item the menu is for; CanExecute and ExecuteCommand do nothing
        /// when the DataContext is null or not an ExplorerItem.
        /// </summary>
        public void SetupMenu(ExplorerItem context)
        {
            // update context menu
            this.DataContext = context;

            RefreshMenu();
        }

        /// <summary>
        /// Each entry is looked up by tag for the bound item, relabelled and re-enabled on every
        /// call, so its state follows the item, the favorites list and what can be pasted at the
        /// moment of the call.
        /// </summary>
        private void RefreshMenu()
        {
            ExplorerItem context = this.DataContext as ExplorerItem;
            if (context == null)
            {
                return;
            }

            System.Windows.Controls.MenuItem createMI = ExplorerMenuItems.FindMenuItem(context, "Create");
            createMI.Header = "UnifiedExplorer.Menu.Create".LRZ();
            System.Windows.Controls.MenuItem refreshMI = ExplorerMenuItems.FindMenuItem(context, "Refresh");
            refreshMI.Header = "UnifiedExplorer.Menu.Refresh".LRZ();
            System.Windows.Controls.MenuItem renameMI = ExplorerMenuItems.FindMenuItem(context, "Rename");
            renameMI.Header = "UnifiedExplorer.Menu.Rename".LRZ();
            System.Windows.Controls.MenuItem cutMI = ExplorerMenuItems.FindMenuItem(context, "Cut");
            cutMI.Header = "UnifiedExplorer.Menu.Cut".LRZ();
            System.Windows.Controls.MenuItem copyMI = ExplorerMenuItems.FindMenuItem(context, "Copy");
            copyMI.Header = "UnifiedExplorer.Menu.Copy".LRZ();
            System.Windows.Controls.MenuItem pasteMI = ExplorerMenuItems.FindMenuItem(context, "Paste");
            pasteMI.Header = "UnifiedExplorer.Menu.Paste".LRZ();
            System.Windows.Controls.MenuItem removeMI = ExplorerMenuItems.FindMenuItem(context, "Remove");
            removeMI.Header = "UnifiedExplorer.Menu.Remove".LRZ();
            System.Windows.Controls.MenuItem explorerMI = ExplorerMenuItems.FindMenuItem(context, "Explorer");
            explorerMI.Header = "UnifiedExplorer.Menu.Explorer".LRZ();
            System.Windows.Controls.MenuItem addToFavoritesMI = ExplorerMenuItems.FindMenuItem(context, "AddToFavorites");
            addToFavoritesMI.Header = "UnifiedExplorer.Menu.AddToFavorites".LRZ();
            System.Windows.Controls.MenuItem removeFromFavoritesMI = ExplorerMenuItems.FindMenuItem(context, "RemoveFromFavorites");
            removeFromFavoritesMI.Header = "UnifiedExplorer.Menu.RemoveFromFavorites".LRZ();

            // The two favorite entries are set as opposites, so exactly one of them is enabled for
            // any location.
            removeFromFavoritesMI.IsEnabled = Favorites.Instance.IsFavorite(context.Location);
            addToFavoritesMI.IsEnabled = !Favorites.Instance.IsFavorite(context.Location);

            refreshMI.IsEnabled = true;
            createMI.IsEnabled = context.CanCreate;
            renameMI.IsEnabled = context.IsRenamable;
            cutMI.IsEnabled = context.IsDeletable;
            copyMI.IsEnabled = true;
            pasteMI.IsEnabled = ExplorerActions.CanPaste;
            removeMI.IsEnabled = context.IsDeletable;
            explorerMI.IsEnabled = true;

            ExplorerMenuItems.HideAllUnusedEntries(context);
        }

        /// <summary>
        /// Returns false when no item is bound or no entry carries the tag; otherwise the menu is
        /// refreshed first, so the answer is the entry's current enabled state and not one left
        /// over from when the menu was last opened.
        /// </summary>
        public bool CanExecute(string tag)
        {
            ExplorerItem context = this.DataContext as ExplorerItem;
            if (context == null)
            {
                return false;
            }

            RefreshMenu();

            System.Windows.Controls.MenuItem mi = ExplorerMenuItems.FindMenuItem(context, tag);
            if (mi == null)
            {
                return false;
            }

            return mi.IsEnabled;
        }

        public void ExecuteCommand(string tagOrCommand)
        {
            ExplorerItem explorerItem = DataContext as ExplorerItem;
            if (explorerItem == null)
            {
                return;
            }

            // Commands are gated by the same enabled states the menu shows, so a disabled entry
            // cannot run through a direct call either.
            if (!CanExecute(tagOrCommand))
            {
                return;
            }

            switch (tagOrCommand)
            {
                case "Rename":
                    // Rename only makes both name-editor visibility flags visible; nothing on disk
                    // is changed here.
                    explorerItem.NameEditorVisibility = Visibility.Visible;
                    explorerItem.NameEditorVisibilityLV = Visibility.Visible;
                    break;

                case "Cut":
                    // Acts on the whole content-view selection when the clicked item is part of
                    // it, and otherwise only on the clicked item. For example, with A and B
                    // selected, cutting from A cuts both, while cutting from an unselected folder
                    // C cuts only C. Copy and Remove follow the same rule.
                    List<ExplorerItem> items = new List<ExplorerItem>(FileSystemWrapper.ContentView.SelectedItems);
                    bool usedFromTreeView = !items.Contains(explorerItem);
                    if (usedFromTreeView)
                    {
                        items.Clear();
                        items.Add(explorerItem);
                    }

                    ExplorerActions.CutFilesOrFolder(items);
                    break;

                case "Copy":
                    List<ExplorerItem> items2 = new List<ExplorerItem>(FileSystemWrapper.ContentView.SelectedItems);
                    bool usedFromTreeView2 = !items2.Contains(explorerItem);
                    if (usedFromTreeView2)
                    {
                        items2.Clear();
                        items2.Add(explorerItem);
                    }

                    ExplorerActions.CopyFilesOrFolder(items2);
                    break;

                case "Paste":
                    ExplorerItem source = null;
                    // The callback captures the local source variable itself, so it reads whatever
                    // the out parameter has written by the time it runs, and refreshes both the
                    // source and the target folder in the tree.
                    ExplorerActions.PasteFilesOrFolder(explorerItem, out source,
                        () =>
                        {
                            ExplorerUserControl.Windows.Navigation.RefreshTreeView(source);
                            ExplorerUserControl.Windows.Navigation.RefreshTreeView(explorerItem);
                        });
                    break;

                case "Create":
                    // The localized default name is kept so the created folder can be found again
                    // by its title after the refresh.
                    string name = "New Folder".LRZ();
                    ExplorerActions.Create(explorerItem, name,
                        () =>
                        {
                            // Reset
                            explorerItem.Items.Clear();
                            // The children were cleared just above, so the Count check only
                            // searches when this refresh has filled them again.
                            ExplorerUserControl.Windows.Navigation.RefreshTreeView(explorerItem);
                            if (explorerItem.Items.Count > 0)
                            {
                                // The new folder is matched by a title equal to the default name,
                                // and when one is found its name editors open so it can be renamed
                                // straight away.
                                Func<ExplorerItem, bool> selector = (element) => element.Title == name;
                                ExplorerItem createdItem = ExplorerNavigation.FindExplorerItem(explorerItem, selector);
                                if (createdItem != null)
                                {
                                    // Start RenameMode when item is created
                                    createdItem.NameEditorVisibility = System.Windows.Visibility.Visible;
                                    createdItem.NameEditorVisibilityLV = System.Windows.Visibility.Visible;
                                }
                            }
                        });
                    break;

                case "Explorer":
                    ExplorerActions.OpenInExplorer(explorerItem);
                    break;

                case "AddToFavorites":
                    // The favorite state is checked again here, and the favorites list is
                    // refreshed only when an entry was actually added.
                    if (!Favorites.Instance.IsFavorite(explorerItem.Location))
                    {
                        Favorites.Instance.AddUnique(explorerItem.Title, explorerItem.Location);

                        // Refresh favorites list
                        ExplorerUserControl.Windows.Navigation.RefreshFavorites();
                    }
                    break;

                case "RemoveFromFavorites":
                    // Removal goes by location, the same key IsFavorite checks.
                    if (Favorites.Instance.IsFavorite(explorerItem.Location))
                    {
                        Favorites.Instance.DeleteByPath(explorerItem.Location);

                        // Refresh favorites list
                        ExplorerUserControl.Windows.Navigation.RefreshFavorites();
                    }
                    break;

                case "Remove":
                    List<ExplorerItem> items3 = new List<ExplorerItem>(FileSystemWrapper.ContentView.SelectedItems);
                    bool usedFromTreeView3 = !items3.Contains(explorerItem);
                    if (usedFromTreeView3)
                    {
                        items3.Clear();
                        items3.Add(explorerItem);
                    }

                    ExplorerActions.DeleteFilesOrFolder(items3,
                        () =>
                        {
                            // After deletion the item is collapsed and deselected; its parent is
                            // refreshed only when the command came from outside the selection, and
                            // null is passed otherwise.
                            explorerItem.IsExpanded = false;
                            explorerItem.IsSelected = false;
                            ExplorerUserControl.Windows.Navigation.RefreshTreeView(usedFromTreeView3 ? explorerItem.Parent : null);
                        });
                    break;

                case "Refresh":
                    ExplorerUserControl.Windows.Navigation.RefreshTreeView(explorerItem);
                    break;

                default:
                    // Reached by an enabled entry whose tag has no case above; it shows the item
                    // title and the tag in a dialog instead of acting.
                    VegasUtilities.InformationDialog.ShowDialogOk(explorerItem.Title, string.Format("{0} : {1}", explorerItem.Title, tagOrCommand));
                    break;
            }

        }

        /// <summary>
        /// Clicks and command executions both go through MenuItems.Click, so the two ways of
        /// invoking an entry share one handler.
        /// </summary>
        private void ExplorerMenuItems_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItems.Click(sender, e);
        }

        private void MenuItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MenuItems.Click(sender, e);
        }
    }
}

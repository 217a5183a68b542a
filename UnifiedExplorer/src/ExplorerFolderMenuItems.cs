/*
 * Drives the context menu for folder items in the same pattern as the file menu: CanExecute sets
 * up the folder entries for the clicked item and reports whether the requested entry exists and is
 * enabled, and ExecuteCommand runs only the commands that pass. Unlike the file menu, Cut, Copy
 * and Remove act on the current selection only when it includes the clicked folder, and otherwise
 * on that folder alone. Favourite commands update the shared Favorites instance and refresh its
 * list. Changes to the file system end with a tree refresh that is limited to the affected node
 * where the code can do so.
 */
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.SonyPluginUI;
using System;
using System.Collections.Generic;
using System.Windows;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Holds no state; all members are static.
    /// </summary>
    public class ExplorerFolderMenuItems
    {
        /// <summary>
        /// Returns without action for a null item or for a tag that CanExecute rejects; a tag whose
        /// entry is enabled but has no case ends in a message box showing the title and the tag.
        /// </summary>
        public static void ExecuteCommand(ExplorerItem explorerItem, string tagOrCommand)
        {
            if (explorerItem == null)
            {
                return;
            }

            // SP15 Build 40 (?): Fix crash because mouse click on treeview after "Cut" from treeview
            if (!CanExecute(explorerItem, tagOrCommand))
            {
                return;
            }

            switch (tagOrCommand)
            {
                case "Rename":
                    // Shows both the tree and the list name editors; no rename is performed here.
                    explorerItem.NameEditorVisibility = System.Windows.Visibility.Visible;
                    explorerItem.NameEditorVisibilityLV = Visibility.Visible;

                    break;
                case "Cut":
                    // The selection is copied into a new list, so clearing it below never alters
                    // ExplorerContentView.SelectedItems. With folders A and B selected, cutting A
                    // cuts both A and B, while cutting folder C from the tree cuts only C.
                    List<ExplorerItem> cutList = new List<ExplorerItem>(ExplorerContentView.SelectedItems);
                    bool containsItem = cutList.Contains(explorerItem);
                    if (!containsItem)
                    {
                        // explorerItem is not in selection
                        cutList.Clear();  // clear selection and set item as selected like in windows explorer
                        cutList.Add(explorerItem);
                    }
                    ExplorerActions.CutFilesOrFolder(cutList);
                    break;
                case "Copy":
                    // Same rule as Cut: the selection is used only if it contains the clicked
                    // folder.
                    List<ExplorerItem> copyList = new List<ExplorerItem>(ExplorerContentView.SelectedItems);
                    bool containsItem2 = copyList.Contains(explorerItem);
                    if (!containsItem2)
                    {
                        // explorerItem is not in selection
                        copyList.Clear();  // clear selection and set item as selected like in windows explorer
                        copyList.Add(explorerItem);
                    }
                    ExplorerActions.CopyFilesOrFolder(copyList);
                    break;
                case "Paste":
                    ExplorerItem pasteDestination = null;
                    // On success, refreshes both the destination reported by the paste and the
                    // clicked folder.
                    bool hasPasted = ExplorerActions.PasteFilesOrFolder(explorerItem, out pasteDestination);
                    if (hasPasted)
                    {
                        Navigation.RefreshTreeView(pasteDestination);
                        Navigation.RefreshTreeView(explorerItem);
                    }
                    break;
                case "Properties":
                    ExplorerActions.OpenProperties(explorerItem);
                    break;
                case "Explorer":
                    ExplorerActions.OpenInExplorer(explorerItem);
                    break;
                case "AddToFavorites":
                    // Guarded by IsFavorite, so a location that is already a favourite causes
                    // neither an add nor a refresh of the favourites list.
                    if(!Favorites.Instance.IsFavorite(explorerItem.Location))
                    {
                        Favorites.Instance.AddUnique(explorerItem.Title, explorerItem.Location);
                        Navigation.RefreshFavorites();
                    }
                    break;
                case "RemoveFromFavorites":
                    // Acts, and refreshes the favourites list, only when the location is currently
                    // a favourite.
                    if (Favorites.Instance.IsFavorite(explorerItem.Location))
                    {
                        Favorites.Instance.DeleteByPath(explorerItem.Location);
                        Navigation.RefreshFavorites();
                    }
                    break;
                case "Remove":
                    List<ExplorerItem> removeList = new List<ExplorerItem>(ExplorerContentView.SelectedItems);
                    // SP15 Build 40 : Remove also Parent if focused item is in treeview, like windows does it
                    bool refreshFromParent = !removeList.Contains(explorerItem);
                    // refreshFromParent is true exactly when the clicked folder lies outside the
                    // selection. In that case only that folder is deleted, and afterwards only its
                    // parent node is refreshed rather than the whole tree.
                    if(refreshFromParent)
                    {
                        // explorerItem is not in selection
                        removeList.Clear();  // clear selection and set item as selected like in windows explorer
                        removeList.Add(explorerItem);
                    }
                    bool hasDeleted = ExplorerActions.DeleteFilesOrFolder(removeList, false);
                    if (hasDeleted)
                    {
                        // Collapses and deselects the node of the deleted folder before the tree
                        // is refreshed.
                        explorerItem.IsExpanded = false;
                        explorerItem.IsSelected = false;
                        if(refreshFromParent)
                        {
                            // SP15 Build 40: Remove also Parent if focused item is in treeview, like windows does it
                            Navigation.RefreshTreeView(explorerItem.Parent);
                        }
                        else
                        {
                            // A delete based on the selection may cover several branches, so the
                            // whole tree is refreshed.
                            Navigation.RefreshTreeView();
                        }
                    }
                    break;
                case "Refresh":
                    // Only this folder's node is refreshed.
                    Navigation.RefreshTreeView(explorerItem);
                    break;
                case "Create":
                    break;
                default:
                    MessageBox.Show(string.Format("{0} : {1}", explorerItem.Title, tagOrCommand));
                    break;
            }
        }

        /// <summary>
        /// Sets up the folder menu for this item first, so IsEnabled reflects its current flags,
        /// favourite state and paste availability; a missing entry gives false.
        /// </summary>
        public static bool CanExecute(ExplorerItem explorerItem, string tag)
        {
            SetupFolderMenu(explorerItem);
            System.Windows.Controls.MenuItem menuitem = ExplorerMenuItems.FindMenuItem(explorerItem, tag);
            return (menuitem == null) ? false : menuitem.IsEnabled;
        }

        /// <summary>
        /// Labels and enables the folder-menu entries for one item. Each lookup is dereferenced
        /// directly, so the menu must contain every tag used here.
        /// </summary>
        public static void SetupFolderMenu(ExplorerItem item)
        {
            System.Windows.Controls.MenuItem snapMenuItem = ExplorerMenuItems.FindMenuItem(item, "AddToTimeline");
            snapMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToTimeline");

            // The folder menu's entry uses the tag AddToProjectMedia, while its header comes from
            // the same key as the file menu's AddToProject entry.
            System.Windows.Controls.MenuItem addToProjectMediaMenuItem = ExplorerMenuItems.FindMenuItem(item, "AddToProjectMedia");
            addToProjectMediaMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToProject");

            System.Windows.Controls.MenuItem createMenuItem = ExplorerMenuItems.FindMenuItem(item, "Create");
            createMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Create");

            System.Windows.Controls.MenuItem refreshMenuItem = ExplorerMenuItems.FindMenuItem(item, "Refresh");
            refreshMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Refresh");

            System.Windows.Controls.MenuItem renameMenuItem = ExplorerMenuItems.FindMenuItem(item, "Rename");
            renameMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Rename");

            System.Windows.Controls.MenuItem cutMenuItem = ExplorerMenuItems.FindMenuItem(item, "Cut");
            cutMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Cut");

            System.Windows.Controls.MenuItem copyMenuItem = ExplorerMenuItems.FindMenuItem(item, "Copy");
            copyMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Copy");

            System.Windows.Controls.MenuItem PasteMenuItem = ExplorerMenuItems.FindMenuItem(item, "Paste");
            PasteMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Paste");

            System.Windows.Controls.MenuItem RemoveMenuItem = ExplorerMenuItems.FindMenuItem(item, "Remove");
            RemoveMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Remove");

            System.Windows.Controls.MenuItem OpenInExplorerMenuItem = ExplorerMenuItems.FindMenuItem(item, "Explorer");
            OpenInExplorerMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Explorer");

            System.Windows.Controls.MenuItem PropertiesMenuItem = ExplorerMenuItems.FindMenuItem(item, "Properties");
            PropertiesMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Properties");

            System.Windows.Controls.MenuItem addToFavoritesMenuItem = ExplorerMenuItems.FindMenuItem(item, "AddToFavorites");
            addToFavoritesMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToFavorites");
            System.Windows.Controls.MenuItem removeFromFavoritesMenuItem = ExplorerMenuItems.FindMenuItem(item, "RemoveFromFavorites");
            removeFromFavoritesMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.RemoveFromFavorites");

            // Exactly one of the two favourite entries is enabled, depending on whether this
            // folder's location is already a favourite.
            removeFromFavoritesMenuItem.IsEnabled = Favorites.Instance.IsFavorite(item.Location);
            addToFavoritesMenuItem.IsEnabled = !Favorites.Instance.IsFavorite(item.Location);

            // AddToTimeline, AddToProjectMedia, Create and Properties are off for folders. Paste
            // follows ExplorerActions.CanPaste, and Rename, Cut and Remove follow the item's
            // flags.
            snapMenuItem.IsEnabled = false;
            addToProjectMediaMenuItem.IsEnabled = false;
            refreshMenuItem.IsEnabled = true;
            createMenuItem.IsEnabled = false;
            renameMenuItem.IsEnabled = item.IsRenamable;
            cutMenuItem.IsEnabled = item.IsDeletable;
            copyMenuItem.IsEnabled = true;
            PasteMenuItem.IsEnabled = ExplorerActions.CanPaste;
            RemoveMenuItem.IsEnabled = item.IsDeletable;
            OpenInExplorerMenuItem.IsEnabled = true;
            PropertiesMenuItem.IsEnabled = false;

            ExplorerMenuItems.HideAllUnusedEntries(item);
        }
    }
}

/*
 * Drives the context menu for file items in the explorer: before any command runs, the entries for
 * the clicked item are relabelled and enabled or disabled according to its type and flags, and a
 * command runs only if its entry exists and is enabled. ExecuteCommand always goes through
 * CanExecute, which rebuilds the menu state with SetupFileMenu and then reads the entry's
 * IsEnabled, so the enabled rules there gate every command. Commands act either on the clicked
 * item or on the content view's current selection, and those that change the file system end by
 * refreshing the tree.
 */
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.SonyPluginUI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Holds no fields of its own; every member is static and works on the item's menu and on
    /// shared explorer state.
    /// </summary>
    public class ExplorerFileMenuItems
    {
        /// <summary>
        /// Entry point for a file-menu command named by its tag. It returns silently for a null
        /// item or for a tag that CanExecute rejects, so callers need no checks of their own; a tag
        /// whose entry is enabled but has no case below ends in a message box.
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
                case "AddToTimeline":
                    // The clicked item is used only when nothing is selected; with two other files
                    // selected, those two are added and the clicked item is ignored.
                    if (ExplorerContentView.SelectedItems.Count == 0)
                    {
                        List<ExplorerItem> items = new List<ExplorerItem>();
                        items.Add(explorerItem);
                        ExplorerActions.AddToTimeline(items);
                    }
                    else
                    {
                        ExplorerActions.AddToTimeline(ExplorerContentView.SelectedItems);
                    }
                    break;
                case "AddToProject":
                    // Same selection rule as AddToTimeline, with the items handed to
                    // ExplorerActions.AddToProject instead.
                    if (ExplorerContentView.SelectedItems.Count == 0)
                    {
                        List<ExplorerItem> items = new List<ExplorerItem>();
                        items.Add(explorerItem);
                        ExplorerActions.AddToProject(items);
                    }
                    else
                    {
                        ExplorerActions.AddToProject(ExplorerContentView.SelectedItems);
                    }
                    break;
                case "OpenProject":
                    ExplorerActions.OpenProject(explorerItem);
                    break;
                case "Rename":
                    // Only reveals the inline name editor in the list view; no rename is performed
                    // here.
                    explorerItem.NameEditorVisibilityLV = System.Windows.Visibility.Visible;
                    break;
                case "Remove":
                    // Deletes the whole current selection, not the clicked item on its own.
                    bool hasDeleted = ExplorerActions.DeleteFilesOrFolder(ExplorerContentView.SelectedItems, false);
                    if (hasDeleted)
                    {
                        // SP15 Build 40 (?) : Because this is not done from treeview, refresh entire control if one no folder is deleted, like windows explorer does it
                        Navigation.RefreshTreeView();
                    }
                    break;
                case "Cut":
                    ExplorerActions.CutFilesOrFolder(ExplorerContentView.SelectedItems);
                    break;
                case "Copy":
                    ExplorerActions.CopyFilesOrFolder(ExplorerContentView.SelectedItems);
                    break;
                case "Paste":
                    ExplorerItem pasteDestination = null;
                    // On success, both the destination returned through the out parameter and the
                    // clicked node are refreshed, so both show the result of the paste.
                    bool hasPasted = ExplorerActions.PasteFilesOrFolder(explorerItem, out pasteDestination);
                    if (hasPasted)
                    {
                        Navigation.RefreshTreeView(pasteDestination);
                        Navigation.RefreshTreeView(explorerItem);
                    }
                    break;
                case "Explorer":
                    ExplorerActions.OpenInExplorer(explorerItem);
                    break;
                case "Trim":
                    ExplorerActions.OpenInTrimmer(explorerItem);
                    break;
                case "Replay":
                    ExplorerActions.OpenInPlayer(explorerItem);
                    break;
                case "Properties":
                    ExplorerActions.OpenProperties(explorerItem);
                    break;
                case "Play":
                    ExplorerActions.PreviewStart(explorerItem);
                    break;
                case "Refresh":
                    // Refreshes the entire tree, whereas the folder menu's Refresh reloads only
                    // its own node.
                    Navigation.RefreshTreeView();
                    break;
                default:
                    // Shows the item's title and the tag in the form "Title : Tag".
                    MessageBox.Show(string.Format("{0} : {1}", explorerItem.Title, tagOrCommand));
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the menu state for this item before looking up the tag, so the answer reflects
        /// this item's current flags rather than those of whatever item the menu was last set up
        /// for. A tag with no menu entry yields false.
        /// </summary>
        public static bool CanExecute(ExplorerItem explorerItem, string tag)
        {
            SetupFileMenu(explorerItem);
            System.Windows.Controls.MenuItem menuitem = ExplorerMenuItems.FindMenuItem(explorerItem, tag);
            return (menuitem == null) ? false : menuitem.IsEnabled;
        }

        /// <summary>
        /// True when ".veg" occurs anywhere in the location, compared case-insensitively under the
        /// current culture, so "D:\Edit\Cut.VEG" matches; the test is a substring search, not an
        /// extension check.
        /// </summary>
        public static bool IsProjectFile(ExplorerItem item)
        {
            // SP14 Build 6 : Improve project loading, offer open project menu item, restore project media
            return item.Location.LastIndexOf(".veg", StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Relabels and sets the enabled state of every file-menu entry for the given item, then
        /// hides unused entries. Each FindMenuItem result is dereferenced without a null check, so
        /// the item's menu must contain all of these tags.
        /// </summary>
        public static void SetupFileMenu(ExplorerItem item)
        {
            System.Windows.Controls.MenuItem snapMenuItem = ExplorerMenuItems.FindMenuItem(item, "AddToTimeline");
            snapMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToTimeline");

            System.Windows.Controls.MenuItem addToProjectMediaMenuItem = ExplorerMenuItems.FindMenuItem(item, "AddToProject");
            addToProjectMediaMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.AddToProject");

            System.Windows.Controls.MenuItem openProjectMenuItem = ExplorerMenuItems.FindMenuItem(item, "OpenProject");
            openProjectMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.OpenProject");

            System.Windows.Controls.MenuItem detectScenesMenuItem = ExplorerMenuItems.FindMenuItem(item, "DetectScenesTimeline");
            detectScenesMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.DetectScenesTimeline");

            System.Windows.Controls.MenuItem detectScenesClipsMenuItem = ExplorerMenuItems.FindMenuItem(item, "DetectScenesClips");
            detectScenesClipsMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.DetectScenesClips");

            System.Windows.Controls.MenuItem swapMenuItem = ExplorerMenuItems.FindMenuItem(item, "Swap");
            swapMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Swap");

            System.Windows.Controls.MenuItem PlayMenuItem = ExplorerMenuItems.FindMenuItem(item, "Play");
            PlayMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Play");

            System.Windows.Controls.MenuItem trimMenuItem = ExplorerMenuItems.FindMenuItem(item, "Trim");
            trimMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.Trim");

            System.Windows.Controls.MenuItem FXMenuItem = ExplorerMenuItems.FindMenuItem(item, "MediaFX");
            FXMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.MediaFX");

            System.Windows.Controls.MenuItem rotateRightMenuItem = ExplorerMenuItems.FindMenuItem(item, "RotateRight");
            rotateRightMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.RotateRight");

            System.Windows.Controls.MenuItem rotateLeftMenuItem = ExplorerMenuItems.FindMenuItem(item, "RotateLeft");
            rotateLeftMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.RotateLeft");

            System.Windows.Controls.MenuItem ColorGradingMenuItem = ExplorerMenuItems.FindMenuItem(item, "ColorGrading");
            ColorGradingMenuItem.Header = Vegas.LRZ("UnifiedExplorer.Menu.ColorGrading");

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

            // Baseline for every file: the common actions are on; Swap, both scene detections,
            // MediaFX, both rotations, ColorGrading and Paste are off; Open Project, Rename, Cut
            // and Remove follow the item's own properties.
            snapMenuItem.IsEnabled = true;
            addToProjectMediaMenuItem.IsEnabled = true;
            // Enabled only for items that IsProjectFile accepts.
            openProjectMenuItem.IsEnabled = IsProjectFile(item);
            trimMenuItem.IsEnabled = true;
            swapMenuItem.IsEnabled = false;
            detectScenesMenuItem.IsEnabled = false;
            detectScenesClipsMenuItem.IsEnabled = false;
            FXMenuItem.IsEnabled = false;
            rotateRightMenuItem.IsEnabled = false;
            rotateLeftMenuItem.IsEnabled = false;
            ColorGradingMenuItem.IsEnabled = false;
            refreshMenuItem.IsEnabled = true;
            renameMenuItem.IsEnabled = item.IsRenamable;
            // Cut is tied to IsDeletable, the same flag that controls Remove.
            cutMenuItem.IsEnabled = item.IsDeletable;
            copyMenuItem.IsEnabled = true;
            PasteMenuItem.IsEnabled = false;
            RemoveMenuItem.IsEnabled = item.IsDeletable;
            PlayMenuItem.IsEnabled = true;
            OpenInExplorerMenuItem.IsEnabled = true;
            PropertiesMenuItem.IsEnabled = true;

            // The type checks below only ever set entries to false, so they can narrow the
            // baseline but never enable anything. Type names must match exactly; "audio" would not
            // match "Audio".
            if (item.Type == "Audio")
            {
                detectScenesMenuItem.IsEnabled = false;
                detectScenesClipsMenuItem.IsEnabled = false;
                rotateRightMenuItem.IsEnabled = false;
                rotateLeftMenuItem.IsEnabled = false;
                ColorGradingMenuItem.IsEnabled = false;
            }

            if (item.Type == "Image")
            {
                detectScenesMenuItem.IsEnabled = false;
                detectScenesClipsMenuItem.IsEnabled = false;
            }

            if (item.Type == "File")
            {
                detectScenesMenuItem.IsEnabled = false;
                detectScenesClipsMenuItem.IsEnabled = false;
                rotateRightMenuItem.IsEnabled = false;
                rotateLeftMenuItem.IsEnabled = false;
            }

            ExplorerMenuItems.HideAllUnusedEntries(item);
        }
    }
}

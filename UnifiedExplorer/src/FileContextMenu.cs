/*
 * Runs the right-click menu for one explorer item. SetupMenu stores the item as DataContext and
 * calls RefreshMenu, which sets each entry's localized header and its enabled state from that
 * item. CanExecute runs the refresh again before it reads an entry's IsEnabled. ExecuteCommand
 * checks CanExecute first, then routes the tag string to ExplorerActions or to a tree refresh;
 * many branches act on the content view's current selection rather than on the bound item. Every
 * public path returns early or returns false until SetupMenu has bound an ExplorerItem, so
 * SetupMenu must be called first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Threading;


using CalsaVel.Vegas;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public partial class FileContextMenu : System.Windows.Controls.ContextMenu, IExplorerItemMenu
    {
        /// <summary>
        /// Created before InitializeComponent, so the Click and Executed handlers below always have
        /// a target to forward to.
        /// </summary>
        public ExplorerMenuItems MenuItems { get; private set; }

        public FileContextMenu()
        {
            this.MenuItems = new ExplorerMenuItems();
            InitializeComponent();
        }

        public void SetupMenu(ExplorerItem context)
        {
            // DataContext is the only place the item is kept; RefreshMenu, CanExecute and
            // ExecuteCommand all read it back from here.
            this.DataContext = context;
            RefreshMenu();
        }
        private void RefreshMenu()
        {

            // With no ExplorerItem bound, headers and enabled flags keep their last values.
            if (!(this.DataContext is ExplorerItem context))
            {
                return;
            }

            // Add To Timeline
            MenuItem menuItem = ExplorerMenuItems.FindMenuItem(context, @"AddToTimeline");
            // The result is used directly, so every tag in this method must resolve through
            // FindMenuItem for the bound item.
            menuItem.Header = @"UnifiedExplorer.Menu.AddToTimeline".LRZ();

            // Add To Project
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"AddToProject");
            menuItem.Header = @"UnifiedExplorer.Menu.AddToProject".LRZ();

            // Open Project
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"OpenProject");
            menuItem.Header = @"UnifiedExplorer.Menu.OpenProject".LRZ();

            // Play
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Play");
            menuItem.Header = @"UnifiedExplorer.Menu.Play".LRZ();

            // Trim
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Trim");
            menuItem.Header = @"UnifiedExplorer.Menu.Trim".LRZ();

            // Refresh
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Refresh");
            menuItem.Header = @"UnifiedExplorer.Menu.Refresh".LRZ();

            // Rename
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Rename");
            menuItem.Header = @"UnifiedExplorer.Menu.Rename".LRZ();

            // Cut
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Cut");
            menuItem.Header = @"UnifiedExplorer.Menu.Cut".LRZ();

            // Copy
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Copy");
            menuItem.Header = @"UnifiedExplorer.Menu.Copy".LRZ();

            // Paste
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Paste");
            menuItem.Header = @"UnifiedExplorer.Menu.Paste".LRZ();

            // Remove
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Remove");
            menuItem.Header = @"UnifiedExplorer.Menu.Remove".LRZ();

            // Show In Explorer
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Explorer");
            menuItem.Header = @"UnifiedExplorer.Menu.Explorer".LRZ();

            // Properties
            menuItem = ExplorerMenuItems.FindMenuItem(context, @"Properties");
            menuItem.Header = @"UnifiedExplorer.Menu.Properties".LRZ();

            // Enable or disable items in list.
            ExplorerMenuItems.FindMenuItem(context, @"AddToTimeline").IsEnabled = true;
            ExplorerMenuItems.FindMenuItem(context, @"AddToProject").IsEnabled = true;
            // The item's own properties decide four entries: OpenProject depends on IsProjectFile,
            // Rename on IsRenamable, and both Cut and Remove on IsDeletable. Paste is set to false
            // here whatever the item.
            ExplorerMenuItems.FindMenuItem(context, @"OpenProject").IsEnabled = ExplorerMenuItems.IsProjectFile(context);
            ExplorerMenuItems.FindMenuItem(context, @"Trim").IsEnabled = true;
            ExplorerMenuItems.FindMenuItem(context, @"Refresh").IsEnabled = true;
            ExplorerMenuItems.FindMenuItem(context, @"Rename").IsEnabled = context.IsRenamable;
            ExplorerMenuItems.FindMenuItem(context, @"Cut").IsEnabled = context.IsDeletable;
            ExplorerMenuItems.FindMenuItem(context, @"Copy").IsEnabled = true;
            ExplorerMenuItems.FindMenuItem(context, @"Paste").IsEnabled = false;
            ExplorerMenuItems.FindMenuItem(context, @"Remove").IsEnabled = context.IsDeletable;
            ExplorerMenuItems.FindMenuItem(context, @"Play").IsEnabled = true;
            ExplorerMenuItems.FindMenuItem(context, @"Explorer").IsEnabled = true;
            ExplorerMenuItems.FindMenuItem(context, @"Properties").IsEnabled = true;
            // Runs last, after every enabled flag has been set for this item.
            ExplorerMenuItems.HideAllUnusedEntries(context);
        }

        public bool CanExecute(string tag)
        {

            if (!(this.DataContext is ExplorerItem context))
            {
                return false;
            }
            // Refreshing here makes the answer follow the item's current IsRenamable and
            // IsDeletable values, not the values it had when SetupMenu ran.
            this.RefreshMenu();
            var menuItem = ExplorerMenuItems.FindMenuItem(context, tag);
            // A tag with no matching entry counts as not executable, so unknown tags are turned
            // away here.
            if (menuItem == null)
            {
                return false;
            }
            return menuItem.IsEnabled;
        }

        public void ExecuteCommand(string tagOrCommand)
        {
            if (!(this.DataContext is ExplorerItem context))
            {
                return;
            }

            // CanExecute refreshes the menu and returns false for unresolved or disabled tags. The
            // default branch below therefore runs only for a tag that resolves to an enabled entry
            // but has no case of its own.
            if (!this.CanExecute(tagOrCommand)) { return; }

            switch (tagOrCommand)
            {
                case "AddToTimeline":
                    // If nothing is selected, the action gets a one-element list holding the
                    // right-clicked item. If, say, three items are selected, those three are
                    // passed and the right-clicked item is not added on its own.
                    if (FileSystemWrapper.ContentView.SelectedItems.Count == 0)
                    {
                        var items = new List<ExplorerItem>();
                        items.Add(context);
                        ExplorerActions.AddToTimeline(items);
                    }
                    else
                    {
                        ExplorerActions.AddToTimeline(FileSystemWrapper.ContentView.SelectedItems);
                    }
                    break;
                case "AddToProject":
                    if (FileSystemWrapper.ContentView.SelectedItems.Count == 0)
                    {
                        var items = new List<ExplorerItem>();
                        items.Add(context);
                        ExplorerActions.AddToProject(items);
                    }
                    else
                    {
                        ExplorerActions.AddToProject(FileSystemWrapper.ContentView.SelectedItems);
                    }
                    break;
                case "OpenProject":
                    ExplorerActions.OpenProject(context);
                    break;
                case "Rename":
                    context.NameEditorVisibilityLV = Visibility.Visible;
                    break;
                case "Remove":
                    // Once the delete has finished, the tree is refreshed with null, the same call
                    // the Refresh entry makes.
                    Action actionRefresh = new Action(() =>
                    {
                        ExplorerUserControl.Windows.Navigation.RefreshTreeView(null);
                    });
                    // Like Cut and Copy, this acts on the whole selection rather than on the bound
                    // item.
                    ExplorerActions.DeleteFilesOrFolder(FileSystemWrapper.ContentView.SelectedItems, actionRefresh, false);
                    break;
                case "Cut":
                    ExplorerActions.CutFilesOrFolder(FileSystemWrapper.ContentView.SelectedItems);
                    break;
                case "Copy":
                    ExplorerActions.CopyFilesOrFolder(FileSystemWrapper.ContentView.SelectedItems);
                    break;
                case "Paste":
                    // The lambda captures this variable, not its value. When the action runs it
                    // reads whatever PasteFilesOrFolder has written through the out parameter,
                    // then refreshes both the old location and the paste target.
                    ExplorerItem oldSelected = null;
                    Action actionRefreshOld = new Action(() =>
                    {
                        ExplorerUserControl.Windows.Navigation.RefreshTreeView(oldSelected);
                        ExplorerUserControl.Windows.Navigation.RefreshTreeView(context);
                    });
                    ExplorerActions.PasteFilesOrFolder(context, out oldSelected, actionRefreshOld);
                    break;
                case "Explorer":
                    ExplorerActions.OpenInExplorer(context);
                    break;
                case "Trim":
                    ExplorerActions.OpenInTrimmer(context);
                    break;
                case "Replay":
                    ExplorerActions.OpenInPlayer(context);
                    break;
                case "Properties":
                    // Uses the same fallback as the add actions, but copies the selection into a
                    // new list instead of passing it on.
                    var items4 = new List<ExplorerItem>();
                    if (FileSystemWrapper.ContentView.SelectedItems.Count == 0)
                    {
                        items4.Add(context);
                    }
                    else
                    {
                        items4.AddRange(FileSystemWrapper.ContentView.SelectedItems);
                    }
                    ExplorerActions.OpenProperties(items4);
                    break;
                case "Play":
                    ExplorerActions.PreviewStart(context);
                    break;
                case "Refresh":
                    ExplorerUserControl.Windows.Navigation.RefreshTreeView(null);

                    break;
                default:
                    // For any other enabled tag, shows a dialog with the item title and the tag,
                    // for example "Clip : SomeTag".
                    VegasUtilities.InformationDialog.ShowDialogOk(context.Title, string.Format(@"{0} : {1}", context.Title, tagOrCommand));
                    break;
            }
        }

        private void ExplorerMenuItems_Click(object sender, RoutedEventArgs e)
        {
            // Click events from the menu entries go to the shared MenuItems helper.
            this.MenuItems.Click(sender, e);
        }

        private void MenuItem_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Routed command executions take the same path as clicks, so both kinds of input end
            // in MenuItems.Click.
            MenuItems.Click(sender, e);
        }
    }
}

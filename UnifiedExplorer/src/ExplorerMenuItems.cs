/*
 * Drives an explorer item's popup menu: it finds entries by Tag, collapses disabled entries,
 * tidies separators, and routes button clicks, context-menu commands and keyboard shortcuts to the
 * item's menu. Both click handlers first resolve a target item from whichever pane has focus. They
 * then call SetupMenu on menus that implement IExplorerItemMenu, and either open the menu or run
 * one command named by its tag string.
 */
using CalsaVel.RaldaVo.FileExplorer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ExplorerMenuItems
    {
        /// <summary>
        /// Searches the top-level menu entries and one level of their submenus, and returns the
        /// first entry whose Tag text equals tag. Deeper entries are never reached, and null means
        /// no match.
        /// </summary>
        public static MenuItem FindMenuItem(ExplorerItem explorerItem, string tag)
        {
            foreach (MenuItem mi in explorerItem.Menu.Items.OfType<MenuItem>())
            {
                if (mi.Tag.ToString() == tag)
                {
                    return mi;
                }

                // A parent entry is tested before its own children, so when a parent and a child
                // share a tag, the parent is returned.
                if (mi.HasItems)
                {
                    MenuItem foundChild = mi.Items.OfType<MenuItem>().FirstOrDefault(i => i.Tag.ToString() == tag);
                    if (foundChild != null)
                    {
                        return foundChild;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Only top-level entries are touched: enabled ones become visible and disabled ones are
        /// collapsed, and then the separators are recomputed.
        /// </summary>
        public static void HideAllUnusedEntries(ExplorerItem explorerItem)
        {
            foreach (MenuItem item in explorerItem.Menu.Items.OfType<MenuItem>())
            {
                item.Visibility = item.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
            UpdateSeperators(explorerItem);
        }
        
        /// <summary>
        /// Collapses separators that would sit at the start or end of the menu, or next to another
        /// separator, once hidden entries are skipped.
        /// </summary>
        private static void UpdateSeperators(ExplorerItem explorerItem)
        {
            // Every separator is made visible again first, so collapses from an earlier call are
            // recomputed from scratch.
            List<Separator> hiddenSeparators = explorerItem.Menu.Items.OfType<Separator>().Where(item => item.Visibility == Visibility.Collapsed).ToList();
            foreach (Separator seperator in hiddenSeparators)
            {
                seperator.Visibility = Visibility.Visible;
            }

            List<UIElement> visibleItems = explorerItem.Menu.Items.OfType<UIElement>().Where(item => item.Visibility == Visibility.Visible).ToList();
            if (!visibleItems.Any())
            {
                return;
            }

            // Starting as true collapses a leading separator, and any separator right after
            // another is collapsed too. For example, visible [Sep, A, Sep, Sep, B, Sep] becomes
            // [A, Sep, B, Sep] here, and [A, Sep, B] after the trailing check.
            bool lastWasSeparator = true;
            foreach (var item in visibleItems)
            {
                if ((item is Separator) && lastWasSeparator)
                {
                    item.Visibility = Visibility.Collapsed;
                }
                lastWasSeparator = (item is Separator);
            }

            // The list is rebuilt because the pass above changed visibility.
            visibleItems = explorerItem.Menu.Items.OfType<UIElement>().Where(item => item.Visibility == Visibility.Visible).ToList();
            if (!visibleItems.Any())
            {
                return;
            }

            if (visibleItems.First() is Separator)
            {
                visibleItems.First().Visibility = Visibility.Collapsed;
            }

            if (visibleItems.Last() is Separator)
            {
                visibleItems.Last().Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Uses a case-insensitive substring match, so ".veg" anywhere in Location counts, not only
        /// as the final extension.
        /// </summary>
        public static bool IsProjectFile(ExplorerItem item)
        {
            return item.Location.LastIndexOf(".veg", StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Opens the item's menu from its More button, anchored to that button. When the sender is
        /// not a button, it falls back to the content view's first selected item, or else its
        /// current item, provided that view has keyboard focus.
        /// </summary>
        public void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            ExplorerItem explorerItem = null;

            Button more = sender as Button;
            if (more != null)
            {
                explorerItem = more.DataContext as ExplorerItem;
                explorerItem.Menu.PlacementTarget = sender as Button;
            }

            if (explorerItem == null)
            {
                if (FileSystemWrapper.ContentView.IsKeyboardFocusWithin)
                {
                    explorerItem = FileSystemWrapper.ContentView.SelectedItems.FirstOrDefault();
                    if (explorerItem == null)
                    {
                        explorerItem = FileSystemWrapper.ContentView.CurrentItem;
                    }
                    if (explorerItem != null)
                    {
                        explorerItem.Menu.DataContext = explorerItem;
                    }
                }
            }

            if (explorerItem == null)
            {
                return;
            }

            // When the navigation pane has focus, the item is also selected there.
            if (ExplorerUserControl.Windows.Navigation.IsKeyboardFocusWithin)
            {
                explorerItem.IsSelected = true;
            }

            // SetupMenu is called with this item before the menu is opened.
            IExplorerItemMenu explorerItemMenu = explorerItem.Menu as IExplorerItemMenu;
            if (explorerItemMenu != null)
            {
                explorerItemMenu.SetupMenu(explorerItem);
            }
            explorerItem.Menu.IsOpen = true;
            e.Handled = true;

        }

        /// <summary>
        /// The command id comes from the MenuItem Tag, or from the RoutedUICommand (CommandTag) when run
        /// through a context menu or a keyboard shortcut.
        /// </summary>
        /// <summary>
        /// The menu tag a routed command stands for: its (culture-independent) name, except Open and Delete,
        /// whose menu items are tagged OpenProject and Remove.
        /// </summary>
        private static string CommandTag(System.Windows.Input.RoutedUICommand command)
        {
            string name = command?.Name;
            return name == "Open" ? "OpenProject" : name == "Delete" ? "Remove" : name;
        }

        /// <summary>
        /// Runs one menu command. The tag comes from the clicked MenuItem or, for context menus and
        /// shortcuts on the control, from the routed command via CommandTag; an empty tag ends the
        /// call.
        /// </summary>
        public void Click(object sender, RoutedEventArgs e)
        {
            string commandStr = string.Empty;

            // check for sender type an then get the command ID of the menu
            if (sender is MenuItem)
            {
                commandStr =  (sender as MenuItem).Tag.ToString();
            }
            else if (sender is ContextMenu)
            {
                commandStr = CommandTag((e as System.Windows.Input.ExecutedRoutedEventArgs)?.Command as System.Windows.Input.RoutedUICommand);
            }
            else if(sender is ExplorerUserControl)
            {
                // command executed via keyboard shortcut
                commandStr = CommandTag((e as System.Windows.Input.ExecutedRoutedEventArgs)?.Command as System.Windows.Input.RoutedUICommand);
            }

            if (string.IsNullOrEmpty(commandStr))
            {
                return;
            }

            // Target item priority is: the content view if it has focus (first selected, else
            // current), then the navigation pane if it has focus (its selected entry), then any
            // selection in the content view, then the content view's current item. Handled is set
            // in whichever branch is taken, even if that branch yields null.
            ExplorerItem explorerItem = null;
            if(FileSystemWrapper.ContentView.IsKeyboardFocusWithin)
            {
                explorerItem = FileSystemWrapper.ContentView.SelectedItems.FirstOrDefault();
                if (explorerItem == null)
                {
                    explorerItem = FileSystemWrapper.ContentView.CurrentItem;
                }
                e.Handled = true;
            } else if (ExplorerUserControl.Windows.Navigation.IsKeyboardFocusWithin)
            {
                explorerItem = ExplorerUserControl.Windows.Navigation.LocalNaviListView.SelectedItem as ExplorerItem;
                e.Handled = true;
            }
            else if (FileSystemWrapper.ContentView.SelectedItems.Any())
            {
                explorerItem = FileSystemWrapper.ContentView.SelectedItems.FirstOrDefault();
                e.Handled = true;
            }
            else if (explorerItem == null)
            {
                explorerItem = FileSystemWrapper.ContentView.CurrentItem;
                e.Handled = true;
            }
            // Nothing runs when the item is null or its menu does not implement IExplorerItemMenu;
            // otherwise the menu is set up for the item before the command executes.
            if (explorerItem?.Menu is IExplorerItemMenu explorerItemMenu)
            {
                explorerItemMenu.SetupMenu(explorerItem);
                explorerItemMenu.ExecuteCommand(commandStr);
            }
        }
    }
}

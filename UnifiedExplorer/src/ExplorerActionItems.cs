/*
 * Turns a click on an explorer item's action button into a menu command. Click takes the item from
 * the DataContext of the button's StackPanel parent and the action from the button's Name. Action
 * maps that name to a command ID, sets the item's menu up for that item, and then runs the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ExplorerActionItems
    {
        private Dictionary<string, string> m_mapActionToMenuID = new Dictionary<string, string>() { { "Play", "Play"}, { "Add", "AddToTimeline"}, {"Trim", "Trim"}, {"Create","Create" } };
        /// <summary>
        /// Execute the associated action
        /// </summary>
        public void Click(object sender, RoutedEventArgs e)
        {
            ExplorerItem item = null;
            string action = string.Empty;

            FrameworkElement fromElement = sender as FrameworkElement;
            if (fromElement != null)
            {
                item = (fromElement.Parent as StackPanel).DataContext as ExplorerItem;
                action = fromElement.Name;
            }

            Action(item, action);
        }

        private void Action(ExplorerItem item, string action)
        {
            string commandID;
            // Unknown names do nothing, including the empty string left when the sender is not a
            // FrameworkElement.
            if (m_mapActionToMenuID.TryGetValue(action, out commandID))
            {
                var itemMenu = item.Menu as IExplorerItemMenu;
                if (itemMenu != null)
                {
                    itemMenu.SetupMenu(item);
                    itemMenu.ExecuteCommand(commandID);
                }
            }
        }
    }
}

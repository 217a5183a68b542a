/*
 * A context menu for a Storyblocks media item: SetupMenu binds it to the item's MediaNode, and
 * ExecuteCommand ignores every command.
 */
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public partial class StoryblocksItemContextMenu : ContextMenu, IExplorerItemMenu
    {
        public StoryblocksItemContextMenu()
        {
            InitializeComponent();
        }

        public void SetupMenu(ExplorerItem context)
        {
            // If Impl is not a MediaNode, the cast gives null and the menu has no data to bind.
            DataContext = context.Impl as MediaNode;
        }

        public void ExecuteCommand(string tagOrCommand)
        {
        }
    }
}

/*
 * A context menu for a downloads item in the explorer: SetupMenu binds it to the item's
 * DownloadsNode, and ExecuteCommand ignores every command.
 */
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public partial class DownloadsNodeContextMenu : ContextMenu, IExplorerItemMenu
    {
        public DownloadsNodeContextMenu()
        {
            InitializeComponent();
        }

        public void SetupMenu(ExplorerItem context)
        {
            // If Impl is not a DownloadsNode, the cast gives null and the menu has no data to
            // bind.
            DataContext = context.Impl as DownloadsNode;
        }

        public void ExecuteCommand(string tagOrCommand)
        {
        }
    }
}

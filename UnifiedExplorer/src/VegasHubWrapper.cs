/*
 * Builds the hub's top-level explorer node: a VegasHubRoot item under the given parent, already
 * expanded.
 */
using CalsaVel.Vegas;
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
	public partial class VegasHubWrapper
	{
		public ExplorerItem CreateRootItem(ExplorerItem parent)
		{
            ExplorerItem explorerItem = new ExplorerItem(new VegasHubRoot(), parent);
            explorerItem.IsExpanded = true;
            return explorerItem;
		}
	}
}

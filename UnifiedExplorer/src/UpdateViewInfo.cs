/*
 * Pairs an item's Guid with its HubSyncState; both stay settable.
 */
using CalsaVel.Vegas;
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;
using System;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class UpdateViewInfo
    {
        public Guid Id { get; set; }
        public HubSyncState SyncState { get; set; }
    }
}

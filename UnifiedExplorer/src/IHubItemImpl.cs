/*
 * Defines hub sync states and a hub item contract: content id, sync state, container update,
 * deletion and clean-up.
 */
using System;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public enum HubSyncState
    {
        None,
        Local,
        Online,
        IsSyncing,
        Synced,
        Conflicted
    }

    public interface IHubItemImpl
    {
        Guid ContentId { get; }
        HubSyncState SyncState { get; }
        void UpdateContainer(Action onFinished);
        void Delete(bool online, Action onFinished);
        void CleanUp();
    }
}

/*
 * Presents a hub collection set as a folder whose children are its collections and its nested
 * collection sets, both fetched from the hub asset manager on the hub wrapper's worker.
 * EnqueueEnumeration queues one job that runs the two queries in turn, caches the lists, marks
 * success and then runs the caller's callback on the UI dispatcher. Populate builds child items
 * from the cached lists and nests further VegasHubCollectionSet instances, so the tree can go as
 * deep as the hub's sets do. The completion and in-flight flags follow the same rules as in
 * VegasHubCollection. Rename goes to the set itself, while the other operations that change data
 * only invoke their callbacks.
 */
using Belrinor.Hub.Sdk;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.SdkInterface;
using CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas.VegasUtilities;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    // SP17 : Support /shared and /private Hub collections
    public class VegasHubCollectionSet : IExplorerItemImpl
    {
        private VegasHubWrapper m_hubWrapper;
        private MxAssetCollectionSet m_collectionSet;
        /// <summary>
        /// Null until the collections query first returns; Populate skips it while it is null.
        /// </summary>
        private List<MxAssetCollection> m_childCollections;
        /// <summary>
        /// Null until the collection-set query first returns. If that query throws after the
        /// collections query has succeeded, this list keeps its previous value while
        /// m_childCollections has already been updated.
        /// </summary>
        private List<MxAssetCollectionSet> m_childCollectionSets;
        /// <summary>
        /// Set only when both queries succeed.
        /// </summary>
        private bool m_enumerationHasCompleted = false;
        private bool m_isEnumerating = false;

        public VegasHubCollectionSet(VegasHubWrapper hubWrapper, MxAssetCollectionSet collectionSet)
        {
            m_hubWrapper = hubWrapper;
            m_collectionSet = collectionSet;
        }

        string IExplorerItemImpl.PathPartName
        {
            get => m_collectionSet.Name;
        }

        string IExplorerItemImpl.DisplayName
        {
            get => m_collectionSet.Name;
        }

        ExplorerUserControl.FileType IExplorerItemImpl.FileType
        {
            get => ExplorerUserControl.FileType.Folder;
        }

        string IExplorerItemImpl.TypeName
        {
            get => "Collection";
        }

        bool IExplorerItemImpl.IsRenamable
        {
            get => false;
        }

        bool IExplorerItemImpl.IsDeletable
        {
            get => false;
        }

        DateTime IExplorerItemImpl.Date
        {
            get => DateTime.Now;
        }

        long IExplorerItemImpl.FileSize
        {
            get => -1;
        }

        string IExplorerItemImpl.FileFormat
        {
            get => "Collection";
        }

        string IExplorerItemImpl.Location
        {
            // The set's name is used as its location, not a path.
            get => m_collectionSet.Name;
        }

        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            return null;
        }

        IExplorerItemIcon IExplorerItemImpl.ItemIcon
        {
            get => VegasHubIcons.Instance.CollectionSet;
        }

        bool IExplorerItemImpl.IsFavorite
        {
            get => false;
        }

        bool IExplorerItemImpl.Rename(string value, out string newName)
        {
            m_collectionSet.RenameTo(value);
            newName = value;
            return true;
        }

        /// <summary>
        /// Collections are appended before nested sets. Each call builds new wrappers, so a nested
        /// set starts with no cached children and fetches them again when it is enumerated.
        /// </summary>
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            if (m_childCollections != null)
            {
                foreach (var it in m_childCollections)
                {
                    // Children share this set's hub wrapper, so all of their fetches go through
                    // the same worker queue.
                    append(new ExplorerItem(new VegasHubCollection(m_hubWrapper, it), item));
                }
            }

            if (m_childCollectionSets != null)
            {
                foreach (var it in m_childCollectionSets)
                {
                    append(new ExplorerItem(new VegasHubCollectionSet(m_hubWrapper, it), item));
                }
            }
        }

        /// <summary>
        /// Fetches the child collections as the logged-in user if there is one, falling back once
        /// to a query with no user on a connection exception; a failing retry propagates.
        /// </summary>
        private async Task EnumerateCollectionsAsync()
        {
            // SP20 Assets : Improve loading of /private and /shared folders
            MxHubUser hubUser = HubLoginState.Instance.IsLoggedIn() ? MxHubUser.Instance : null;

            try
            {
                m_childCollections = await m_hubWrapper.AssetManager.GetCollections(hubUser, m_collectionSet);
            }
            catch (MxHubConnectionException)
            {
                hubUser = null;
                m_childCollections = await m_hubWrapper.AssetManager.GetCollections(hubUser, m_collectionSet);
            }
        }

        /// <summary>
        /// Same user and fallback rule as EnumerateCollectionsAsync, applied to the nested sets.
        /// </summary>
        private async Task EnumerateCollectionSetsAsync()
        {
            // SP20 Assets : Improve loading of /private and /shared folders
            MxHubUser hubUser = HubLoginState.Instance.IsLoggedIn() ? MxHubUser.Instance : null;

            try
            {
                m_childCollectionSets = await m_hubWrapper.AssetManager.GetCollectionSets(hubUser, m_collectionSet);
            }
            catch (MxHubConnectionException)
            {
                hubUser = null;
                m_childCollectionSets = await m_hubWrapper.AssetManager.GetCollectionSets(hubUser, m_collectionSet);
            }
        }

        /// <summary>
        /// A set that has finished and is idle answers by calling onFinished directly. Otherwise a
        /// new job is queued, even while one is already running, and the worker runs the jobs one
        /// after another.
        /// </summary>
        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
        {
            if(!m_enumerationHasCompleted || m_isEnumerating)
            {
                // enqueue a new enumeration if it hasn't enumerated or is enumerating at the moment
                m_isEnumerating = true;
                m_hubWrapper.HubWorker.Enqueue(async () =>
                {
                    try
                    {
                        await EnumerateCollectionsAsync();
                        // Runs sequentially after the collections query. If the first query
                        // throws, this one is skipped and the set is not marked completed.
                        await EnumerateCollectionSetsAsync();
                        // Not reached if either query throws; WorkerThread swallows the exception,
                        // and a later request fetches again.
                        m_enumerationHasCompleted = true;
                    }
                    finally
                    {
                        // Runs on failure too. Awaiting the dispatcher operation keeps the worker
                        // from starting its next job until onFinished has returned.
                        m_isEnumerating = false;
                        // Invoke finished on main thread
                        await Application.Current.Dispatcher.BeginInvoke(onFinished);
                    }
                });
            }
            else
            {
                if (m_enumerationHasCompleted)
                {
                    // simply invoke finished if it has enumerated
                    onFinished();
                }
            }
        }

        /// <summary>
        /// Leaves both cached lists and the completion flag untouched.
        /// </summary>
        void IExplorerItemImpl.Refresh()
        {
        }

        bool IExplorerItemImpl.CanCreate => false;

        System.Windows.FrameworkElement IExplorerItemImpl.ContentView => FileSystemWrapper.ContentView;

        void IExplorerItemImpl.PrepareForContentView(ExplorerItem holder)
        {
            FileSystemWrapper.ContentView.CurrentItem = holder;
        }

        void IExplorerItemImpl.Delete(Action onFinished)
        {
            onFinished();
        }

        void IExplorerItemImpl.Create(string name, Action onFinished)
        {
            onFinished();
        }

        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished)
        {
            onFinished();
        }

        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished)
        {
            onFinished();
        }

        System.Windows.Controls.ContextMenu IExplorerItemImpl.Menu => null;

        System.Windows.DataTemplate IExplorerItemImpl.Buttons => null;

        bool IExplorerItemImpl.Represents(object item)
        {
            return false;
        }

        object IExplorerItemImpl.RawData
        {
            get => null;
        }
    }
}

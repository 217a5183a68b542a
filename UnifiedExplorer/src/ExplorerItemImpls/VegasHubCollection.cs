/*
 * Presents a hub asset collection as a folder whose children are the collection's asset files,
 * fetched asynchronously. EnqueueEnumeration queues the fetch on the hub wrapper's worker, which
 * stores the result in m_assetFiles and then runs the caller's callback on the UI dispatcher.
 * Populate later turns whatever is cached into VegasHubAssetFile children. Two flags track whether
 * a fetch has succeeded and whether one is in flight. Rename goes straight to the collection,
 * while the other operations that change data only invoke their callbacks.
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
    public class VegasHubCollection : IExplorerItemImpl
    {
        private VegasHubWrapper m_hubWrapper;
        private MxAssetCollection m_collection;
        /// <summary>
        /// Null until the first fetch succeeds; Populate appends nothing while it is null.
        /// </summary>
        private List<MxAssetFile> m_assetFiles;
        /// <summary>
        /// Set only after a fetch finishes without throwing, so a failed fetch leaves it false and
        /// the next request tries again.
        /// </summary>
        private bool m_enumerationHasCompleted = false;
        /// <summary>
        /// True from the moment a fetch is queued until its job finishes, whether it succeeds or
        /// fails.
        /// </summary>
        private bool m_isEnumerating = false;

        public VegasHubCollection(VegasHubWrapper hubWrapper, MxAssetCollection collection)
        {
            m_hubWrapper = hubWrapper;
            m_collection = collection;
        }

        string IExplorerItemImpl.PathPartName
        {
            get => m_collection.Name;
        }

        string IExplorerItemImpl.DisplayName
        {
            get => m_collection.Name;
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
            // The collection name doubles as the location, so the location is not a file-system
            // path.
            get => m_collection.Name;
        }

        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            return null;
        }

        IExplorerItemIcon IExplorerItemImpl.ItemIcon
        {
            get => VegasHubIcons.Instance.Collection;
        }

        bool IExplorerItemImpl.IsFavorite
        {
            get => false;
        }

        bool IExplorerItemImpl.Rename(string value, out string newName)
        {
            m_collection.RenameTo(value);
            newName = value;
            return true;
        }

        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            if (m_assetFiles != null)
            {
                foreach (var it in m_assetFiles)
                {
                    // Each call creates new child wrappers from the cached list and does not
                    // contact the hub.
                    append(new ExplorerItem(new VegasHubAssetFile(it), item));
                }
            }
        }

        /// <summary>
        /// Queries the assets as the logged-in hub user when there is one, otherwise with no user.
        /// If the first query throws a connection exception, it retries once with no user; an
        /// exception from the retry, or an exception of any other type, propagates to the caller.
        /// </summary>
        private async Task EnumerateAssetFilesAsync()
        {
            // SP20 Assets : Improve loading of /private and /shared folders
            MxHubUser hubUser = HubLoginState.Instance.IsLoggedIn() ? MxHubUser.Instance : null;

            try
            {
                m_assetFiles = await m_hubWrapper.AssetManager.GetAssets(hubUser, m_collection);
            }
            catch (MxHubConnectionException)
            {
                hubUser = null;
                m_assetFiles = await m_hubWrapper.AssetManager.GetAssets(hubUser, m_collection);
            }
        }

        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
        {
            // When a fetch has completed and none is running, onFinished runs synchronously on the
            // calling thread instead of being queued.
            if(!m_enumerationHasCompleted || m_isEnumerating)
            {
                // enqueue a new enumeration if it hasn't enumerated or is enumerating at the moment
                m_isEnumerating = true;
                m_hubWrapper.HubWorker.Enqueue(async () =>
                {
                    try
                    {
                        await EnumerateAssetFilesAsync();
                        // Skipped when the fetch throws; the exception leaves the job after the
                        // finally block runs, and the WorkerThread loop swallows it.
                        m_enumerationHasCompleted = true;
                    }
                    finally
                    {
                        // This block runs on failure too, so onFinished is still delivered.
                        // Awaiting the dispatcher operation keeps the job open until onFinished
                        // has returned, so the worker does not start its next job before then.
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
        /// Does nothing: the cached list and the completion flag stay as they are, so later
        /// EnqueueEnumeration calls still answer from the cache.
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

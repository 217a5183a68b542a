/*
 * Acts as the hub's root node in the explorer tree. The constructor syncs the download-folder
 * preference with the hub settings and subscribes to hub and Vegas events. Transfer, database and
 * status events become UpdateViewInfo entries in a shared UpdateViewFiFo, which hands them one at
 * a time, on thread-pool threads, to every ExplorerItem that Populate attached. EnqueueEnumeration
 * fetches folder and file containers and, when logged in, creates any missing default containers;
 * Populate turns that cache into child items; Refresh clears it so the next enumeration fetches
 * again. CleanUp removes the event subscriptions.
 */
using ExplorerUserControl;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Connector;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.BelrinorHubIntegration.HubDelegates;
using CalsaVel.Vegas.BelrinorHubIntegration.HubEventArgs;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;
using CalsaVel.Vegas.UnifiedExplorer.Core.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class VegasHubRoot : IExplorerItemImpl, IHubItemImpl
    {
        public event EventHandler ProjectSavedEvent;
        /// <summary>
        /// One queue per root, fed by every event handler below; Populate attaches each populated
        /// item's UpdateViewAction to it.
        /// </summary>
        private UpdateViewFiFo updateViewFiFo = new UpdateViewFiFo();
        /// <summary>
        /// Looked up from DomainManager on every access rather than cached.
        /// </summary>
        protected Vegas Vegas
        {
            get
            {
                return DomainManager.VegasDomainManager.GetVegas();
            }
        }

        /// <summary>
        /// Reads the preference again on every access, so it reflects a value written by
        /// InitializeDownloadDir; it yields null when Vegas is null.
        /// </summary>
        protected string DownloadLocation
        {
            get
            {
                return Vegas?.GetPreference(TPreferenceStringType.ts138_HubTransferDir);
            }
        }
        #region Events Handling
        /// <summary>
        /// InitializeDownloadDir is async void, so it runs only up to its first await before the
        /// buttons template and event handlers are set up. The rest of that method finishes later.
        /// The template lookup is deferred until Buttons is first read.
        /// </summary>
        void Initialize()
        {
            InitializeDownloadDir();
            m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["HubRootButtons"] as DataTemplate);

            RegisterEventHandler();
        }

        /// <summary>
        /// Reconciles the application preference with the hub's DefaultDownloadFolder, then makes
        /// sure the folder exists. An empty application value takes the hub value. A non-empty one
        /// that differs ignoring case is pushed to the hub. Example: app "C:\Hub\" trims to
        /// "C:\Hub" and hub "c:/hub/" becomes "c:\hub", so they compare equal and nothing is
        /// written.
        /// </summary>
        async void InitializeDownloadDir()
        {
            // Any exception in these steps ends the method silently in the empty catch, skipping
            // the directory creation.
            try
            {
                // Trailing separators are trimmed so "C:\Hub\" and "C:\Hub" compare as equal.
                string appSettingsHubFolder = Vegas.GetPreference(TPreferenceStringType.ts138_HubTransferDir).TrimEnd(Path.DirectorySeparatorChar);
                // A missing hub settings object or configuration value becomes an empty string.
                string hubSettingsHubFolder = ((await HubIntegration.Settings?.GetHubSettingsAsync())?.GetConfigurationValue("TransferConfiguration", "DefaultDownloadFolder") ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar);
                // Environment variables are expanded and forward slashes converted, so the hub
                // value has the same form as the application path before comparing.
                hubSettingsHubFolder = Environment.ExpandEnvironmentVariables(hubSettingsHubFolder).Replace('/', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
                if (string.IsNullOrEmpty(appSettingsHubFolder))
                {
                    if (!string.IsNullOrEmpty(hubSettingsHubFolder))
                    {
                        Vegas?.SetPreference(TPreferenceStringType.ts138_HubTransferDir, hubSettingsHubFolder);
                    }
                }
                else
                    if (string.Compare(appSettingsHubFolder, hubSettingsHubFolder, true) != 0)
                    {
                        // On a mismatch the application setting wins and overwrites the hub
                        // setting.
                        SetHubDownloadFolder(appSettingsHubFolder);
                    }
                // Uses DownloadLocation rather than the local variable, so a value just copied
                // from the hub settings above is the one created.
                if (!string.IsNullOrEmpty(DownloadLocation))
                { 
                    if(!Directory.Exists(DownloadLocation))
                    {
                        Directory.CreateDirectory(DownloadLocation);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes the hub configuration first. It then queues the same Guid.Empty/None entry that a
        /// hub status change produces, so the update is not tied to one container.
        /// </summary>
        async public void SetHubDownloadFolder(string folderPath)
        {
           await HubIntegration.Settings?.SetConfigurationPropertyAsync("TransferConfiguration", "DefaultDownloadFolder", folderPath);
           updateViewFiFo.QueueUpdateViewInfo(new UpdateViewInfo {Id = Guid.Empty, SyncState = HubSyncState.None });
        }

        /// <summary>
        /// Each subscription here has a matching removal in UnregisterEventHandler; the two lists
        /// must stay in step, because CleanUp depends on it.
        /// </summary>
        private void RegisterEventHandler()
        {
            HubIntegration.Container.ErrorEvent += ErrorEventHandler;
            HubIntegration.Container.DatabaseChangedEventInvoked += EventsConnector_DatabaseChangedEventInvoked;

            HubIntegration.BaseEvents.MirroringEventInvoked += BaseEvents_MirroringEventInvoked;
            HubIntegration.BaseEvents.TransferProgressEventInvoked += BaseEvents_TransferProgressEventInvoked;
            HubIntegration.BaseEvents.TransferFinishEventInvoked += BaseEvents_TransferFinishEventInvoked;
            HubIntegration.BaseEvents.TransferErrorEventInvoked += BaseEvents_TransferErrorEventInvoked;
            HubIntegration.BaseEvents.TransferCancelEventInvoked += BaseEvents_TransferCancelEventInvoked;
            Vegas.ProjectSavedHubCollection += ProjectSavedHubCollectionHandler;
            Vegas.VegasHubStatusChanged += HandleVegasHubStatusChanged;
        }

        /// <summary>
        /// Cancellations and errors from transfers are only logged; unlike finish and progress,
        /// they queue no view update.
        /// </summary>
        private void BaseEvents_TransferCancelEventInvoked(object sender, ITransferCancelEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "BaseEvents_TransferCancelEventInvoked " + e.ContainerId.ToString());
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "\t" + e.CancelMessage);
        }

        private void BaseEvents_TransferErrorEventInvoked(object sender, ITransferErrorEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "BaseEvents_TransferErrorEventInvoked " + e.ContainerId.ToString());
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "\t" + e.ErrorMessage);
        }

        /// <summary>
        /// A finished transfer marks its container as Synced.
        /// </summary>
        private void BaseEvents_TransferFinishEventInvoked(object sender, ITransferFinishEventArgs e)
        {
            updateViewFiFo.QueueUpdateViewInfo(new UpdateViewInfo { Id = e.ContainerId, SyncState = HubSyncState.Synced });
        }

        /// <summary>
        /// Each progress event queues its own entry, so a busy transfer produces one delivery per
        /// event through the FIFO.
        /// </summary>
        private void BaseEvents_TransferProgressEventInvoked(object sender, ITransferProgressEventArgs  e)
        {
            updateViewFiFo.QueueUpdateViewInfo(new UpdateViewInfo { Id = e.ContainerId, SyncState = HubSyncState.IsSyncing });
        }

        void BaseEvents_MirroringEventInvoked(object sender, IMirroringEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "BaseEvents_MirroringEventInvoked is running: " + e.Running.ToString());
        }

        /// <summary>
        /// Called from IHubItemImpl.CleanUp to undo RegisterEventHandler.
        /// </summary>
        protected void UnregisterEventHandler()
        {
            HubIntegration.Container.ErrorEvent -= ErrorEventHandler;
            HubIntegration.Container.DatabaseChangedEventInvoked -= EventsConnector_DatabaseChangedEventInvoked;

            HubIntegration.BaseEvents.MirroringEventInvoked -= BaseEvents_MirroringEventInvoked;
            HubIntegration.BaseEvents.TransferProgressEventInvoked -= BaseEvents_TransferProgressEventInvoked;
            HubIntegration.BaseEvents.TransferFinishEventInvoked -= BaseEvents_TransferFinishEventInvoked;
            HubIntegration.BaseEvents.TransferErrorEventInvoked -= BaseEvents_TransferErrorEventInvoked;
            HubIntegration.BaseEvents.TransferCancelEventInvoked -= BaseEvents_TransferCancelEventInvoked;

            Vegas.ProjectSavedHubCollection -= ProjectSavedHubCollectionHandler;
            Vegas.VegasHubStatusChanged -= HandleVegasHubStatusChanged;
        }
        /// <summary>
        /// Relays Vegas project saves to ProjectSavedEvent, which Populate wires to each
        /// VEGASProjects child and Refresh clears.
        /// </summary>
        private void ProjectSavedHubCollectionHandler(object sender, SaveProjectEventArgs e)
        {
            ProjectSavedEvent?.Invoke(sender, e);
        }
         private void HandleVegasHubStatusChanged(object sender, EventArgs args)
        {
            updateViewFiFo.QueueUpdateViewInfo(new UpdateViewInfo { Id = Guid.Empty, SyncState = HubSyncState.None });
        }

        /// <summary>
        /// A database change queues the changed container id with state None.
        /// </summary>
        private void EventsConnector_DatabaseChangedEventInvoked(object sender, IContainerChangedEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "EventsConnector_DatabaseChangedEventInvoked " + e.ContainerId.ToString());
            updateViewFiFo.QueueUpdateViewInfo(new UpdateViewInfo { Id = e.ContainerId, SyncState = HubSyncState.None });
        }

        /// <summary>
        /// One-shot flag: after the first prompt, this instance never shows the service dialog
        /// again.
        /// </summary>
        private bool m_showMessage = true;

        /// <summary>
        /// Every error is logged. The dialog appears only when the service process is not running
        /// and no prompt has been shown yet. The lock serializes concurrent error events so at most
        /// one of them gets past the flag. Answering yes opens the Windows services console.
        /// </summary>
        public void ErrorEventHandler(object sender, IErrorArgs args)
        {
            lock (this)
            {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, args.Exception.Message);
                if (VegasHubService.IsRunning())
                {
                    return;
                }
                if (!m_showMessage)
                {
                    return;
                }
                m_showMessage = false;
                string sMessage = String.Format(CalsaVel.Vegas.Vegas.LRZ("BELRINOR.Hub.Client.Service.Error"), VegasHubService.ServicesName());

                string sTitle = CalsaVel.Vegas.Vegas.LRZ("BELRINOR.Hub.Client.Service");

                if (CalsaVel.Vegas.VegasUtilities.InformationDialog.ShowDialogYesNo(sTitle, sMessage))
                {
                    VegasHubService.ShowServices();
                }
            }
        }
        #endregion

        #region Container Setup
        /// <summary>
        /// The three containers expected under the root. The list is built once per instance and
        /// Refresh does not reset it, so a HasContainer set to true stays true.
        /// </summary>
        List<DefaultContainer> DefaultContainers { get; } = new List<DefaultContainer>
        {
            new DefaultContainer(HubContainerId.VEGASProjects),
            new DefaultContainer(HubContainerId.MediaShare),
            new DefaultContainer(HubContainerId.VEGASContent),
        };

        public VegasHubRoot()
        {
            Initialize();
        }

        /// <summary>
        /// Marks a default as present when any fetched folder container has its GUID. Nothing
        /// happens before the first fetch, and no flag is ever set back to false.
        /// </summary>
        private void CheckDefaultContainer()
        {
            if (m_folderContainers == null)
            {
                return;
            }

            foreach (var folderContainer in m_folderContainers)
            {
                foreach (var defaultContainer in DefaultContainers)
                {
                    if (folderContainer.ContainerId == defaultContainer.GUID)
                    {
                        defaultContainer.HasContainer = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Where is lazy, so the filter is evaluated once by Count() and again by the foreach.
        /// Creations run one after another. Each non-null result is appended to the folder cache,
        /// which RetrieveChildren has already set. The mirroring service is triggered once, after
        /// the loop, and only when there was at least one candidate.
        /// </summary>
        private async Task CreateDefaultContainer()
        {
            var candidates = DefaultContainers.Where((element) => !element.HasContainer && !element.IsOnCreating);
            if (candidates?.Count() != 0)
            {
                foreach (var candidate in candidates)
                {
                    var container = await candidate.Create(this);
                    if (container != null)
                    {
                        m_folderContainers.Add(container);
                    }
                }
                await HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.ContainerMirroringService);
            }
        }
        #endregion

        /// <summary>
        /// Defaults are checked and created only for a logged-in user; otherwise the fetched lists
        /// are used as they are.
        /// </summary>
        private async Task MergeDefaultContainer()
        {
            var loggedIn = await HubIntegration.Authentication.LoggedIn();
            {
                if (loggedIn)
                {
                    CheckDefaultContainer();
                    await CreateDefaultContainer();
                }
            }
        }

        #region IExplorerItemImpl Implementation

        /// <summary>
        /// Identity and capability members below are constants, apart from Date and Location.
        /// </summary>
        string IExplorerItemImpl.PathPartName
        {
            get { return "VegasHub"; }
        }

        string IExplorerItemImpl.DisplayName
        {
            get { return "VEGAS Hub"; }
        }

        ExplorerUserControl.FileType IExplorerItemImpl.FileType
        {
            get { return FileType.Folder; }
        }

        string IExplorerItemImpl.TypeName
        {
            get { return "VegasHub"; }
        }

        bool IExplorerItemImpl.IsRenamable
        {
            get { return false; }
        }

        bool IExplorerItemImpl.IsDeletable
        {
            get { return false; }
        }

        bool IExplorerItemImpl.CanCreate
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the current time on each read rather than a stored date.
        /// </summary>
        DateTime IExplorerItemImpl.Date
        {
            get { return DateTime.Now; }
        }

        long IExplorerItemImpl.FileSize
        {
            get { return -1; }
        }

        string IExplorerItemImpl.FileFormat
        {
            get { return null; }
        }

        /// <summary>
        /// VegasHubUtils.Move and Copy read this as source.Location and destination.Location, so
        /// operations involving the root use the download folder path.
        /// </summary>
        string IExplorerItemImpl.Location
        {
            get { return DownloadLocation; }
        }

        CalsaVel.RaldaVo.MediaInfo.MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            return null;
        }

        IExplorerItemIcon IExplorerItemImpl.ItemIcon
        {
            get { return VegasHubIcons.Instance.Root; }
        }
        
        bool IExplorerItemImpl.IsFavorite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Guid.Empty matches the default parent used by VegasHubUtils.RetrieveChildren.
        /// VegasHubUtils.Create passes it as the parent id for containers created on the root.
        /// </summary>
        Guid IExplorerItemImpl.Id
        {
            get
            {
                return Guid.Empty;
            }
        }

        Guid IExplorerItemImpl.ParentId
        {
            get
            {
                return Guid.Empty;
            }
        }

        System.Windows.Controls.ContextMenu IExplorerItemImpl.Menu
        {
            get
            {
                return S_Menu;
            }
        }

        /// <summary>
        /// Reading Value performs the resource lookup deferred in Initialize.
        /// </summary>
        System.Windows.DataTemplate IExplorerItemImpl.Buttons
        {
            get
            {
                return m_Buttons.Value;
            }
        }

        #endregion

        #region IHubItemImpl Implementation

        public HubContainerId HubDefaultId
        {
            get
            {
                return HubContainerId.HubRoot;
            }
        }

        Guid IHubItemImpl.ContentId
        {
            get
            {
                return Guid.Empty;
            }
        }

        HubSyncState IHubItemImpl.SyncState
        {
            get
            {
                return HubSyncState.Local;
            }
        }

        /// <summary>
        /// UpdateContainer and Delete make no hub call; they only complete the callback.
        /// </summary>
        void IHubItemImpl.UpdateContainer(Action onFinished)
        {
            onFinished();
        }

        void IHubItemImpl.Delete(bool online, Action onFinished)
        {
            onFinished();
        }

        /// <summary>
        /// Only the event subscriptions are removed; items attached to updateViewFiFo and
        /// ProjectSavedEvent handlers stay in place.
        /// </summary>
        void IHubItemImpl.CleanUp()
        {
            UnregisterEventHandler();
        }
        #endregion

        #region IExplorerItemImpl Implementation

        void IExplorerItemImpl.Rename(string value)
        {
            // NOOP
        }

        /// <summary>
        /// Static, so one context menu is shared by all root instances.
        /// </summary>
        static ContextMenu S_Menu = new VegasHubFolderContextMenu();

        /// <summary>
        /// The handler is removed before it is added, so populating the same item again does not
        /// subscribe it twice. Each cached folder is mapped by id to its specialised type, and
        /// unknown ids become a plain VegasHubFolder. Files are appended after folders. If the
        /// caches are still null, nothing is appended.
        /// </summary>
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            updateViewFiFo.UpdateViewEvent -= item.UpdateViewAction;
            updateViewFiFo.UpdateViewEvent += item.UpdateViewAction;
            m_folderContainers?.ForEach(container =>
            {
                IExplorerItemImpl impl = null;
                switch ( DefaultContainer.GetContainerIdByGuid(container.ContainerId))
                {
                    default:
                        impl = new VegasHubFolder(container, Guid.Empty);
                        break;

                    case HubContainerId.VEGASProjects:
                        {
                            var projects = new VEGASProjects(container, Guid.Empty);
                            // Each Populate adds another subscription for the new VEGASProjects
                            // child; Refresh sets the event to null, dropping all of them.
                            ProjectSavedEvent += projects.ProjectSavedHandler;
                            impl = projects;
                            break;
                        }

                    case HubContainerId.MediaShare:
                        impl = new MediaShare(container, Guid.Empty);
                        break;

                    case HubContainerId.VEGASContent:
                        impl = new VEGASContent(container, Guid.Empty);
                        break;
                }

                append(new ExplorerItem(impl, item));
            });

            m_fileContainers?.ForEach(container =>
            {
                append(new ExplorerItem(new VegasHubFile(container, Guid.Empty), item));
            });
        }

        /// <summary>
        /// Folders and files are fetched one after the other at the default parent. The fields are
        /// replaced with new lists, not filled in place.
        /// </summary>
        private async Task RetrieveChildren()
        {
            var folderContainers = await VegasHubUtils.RetrieveChildren(ContainerType.Folder );
            m_folderContainers = folderContainers;

            var fileContainers = await VegasHubUtils.RetrieveChildren(ContainerType.File );
            m_fileContainers = fileContainers;
        }

        /// <summary>
        /// The call has three outcomes. If the cache is neither loaded nor loading, it fetches,
        /// merges defaults and then calls onFinished, even after a failure. If the cache is already
        /// loaded, it calls onFinished at once. If an enumeration is running, it returns without
        /// ever calling its onFinished. A failure is logged and leaves m_enumerationHasCompleted
        /// false, so the next call tries again.
        /// </summary>
        async void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
        {
            if (!m_enumerationHasCompleted && !m_isEnumerating)
            {
                m_isEnumerating = true;
                try
                {
                    await RetrieveChildren();
                    await MergeDefaultContainer();
                    m_enumerationHasCompleted = true;
                }
                catch (Exception e)
                {
                    AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, e.Message);
                }

                // Reset on both success and failure, so a failed enumeration does not block later
                // ones.
                m_isEnumerating = false;

                onFinished();
            }
            else if (m_enumerationHasCompleted)
            {
                onFinished();
            }
        }

        /// <summary>
        /// Clearing the caches and both flags makes the next EnqueueEnumeration fetch again.
        /// Nulling ProjectSavedEvent drops the subscriptions made by earlier Populate calls; the
        /// next Populate adds them back.
        /// </summary>
        void IExplorerItemImpl.Refresh()
        {
            m_folderContainers?.Clear();
            m_fileContainers?.Clear();
            m_enumerationHasCompleted = false;
            m_isEnumerating = false;
            ProjectSavedEvent = null;
        }

        void IExplorerItemImpl.Delete(Action onFinished)
        {
            onFinished();
        }

        /// <summary>
        /// Create, Move and Copy hand off to VegasHubUtils with this root as the destination, so
        /// its Id (Guid.Empty) and Location are used.
        /// </summary>
        void IExplorerItemImpl.Create(string sourcePath, Action onFinished)
        {
            VegasHubUtils.Create(sourcePath, this, onFinished);
        }

        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished)
        {
            VegasHubUtils.Move(source, this, onFinished);
        }

        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished)
        {
            VegasHubUtils.Copy(source, this, onFinished);
        }

        /// <summary>
        /// Synchronize, Properties and Upload do nothing for the root except complete the callback.
        /// </summary>
        void IExplorerItemImpl.Synchronize(Action onFinished)
        {
            onFinished();
        }
        void IExplorerItemImpl.Properties(Action onFinished)
        {
            onFinished();
        }

        void IExplorerItemImpl.Upload(Action onFinished)
        {
            onFinished();
        }

        /// <summary>
        /// The root never claims to represent an outside object.
        /// </summary>
        bool IExplorerItemImpl.Represents(object item)
        {
            return false;
        }

        object IExplorerItemImpl.RawData
        {
            get { return null; }
        }
        #endregion
        #region Data cache of container children

        /// <summary>
        /// The cache is null before the first enumeration. RetrieveChildren sets it,
        /// CreateDefaultContainer appends to the folder list, and Refresh clears it.
        /// </summary>
        List<IContainer> m_folderContainers;
        List<IContainer> m_fileContainers;
        bool m_enumerationHasCompleted = false;
        bool m_isEnumerating = false;
        Lazy<DataTemplate> m_Buttons;

        #endregion
    }

    /// <summary>
    /// Delivers queued updates in order, one at a time, on thread-pool threads. At most one
    /// processing work item is queued or running at once. It handles one entry and then schedules
    /// itself again. When it finds the queue empty, it clears the flag and stops. Example: A, B and
    /// C are queued quickly; one worker delivers A, then B, then C; a fourth run finds the queue
    /// empty and ends.
    /// </summary>
    public class UpdateViewFiFo
    {
        Queue<UpdateViewInfo> _workItems = new Queue<UpdateViewInfo>();
        /// <summary>
        /// True from the moment a worker is scheduled until a worker finds the queue empty; read
        /// and written only under the _workItems lock.
        /// </summary>
        bool _delegateQueuedOrRunning = false;
        public event EventHandler<UpdateViewInfo> UpdateViewEvent;

        public void QueueUpdateViewInfo(UpdateViewInfo info)
        {
            lock (_workItems)
            {
                _workItems.Enqueue(info);
                if (!_delegateQueuedOrRunning)
                {
                    _delegateQueuedOrRunning = true;
                    // UnsafeQueueUserWorkItem does not carry the caller's execution context to the
                    // worker.
                    ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
                }
            }
        }

        void ProcessQueuedItems(object ignored)
        {
            UpdateViewInfo updateView;
            lock (_workItems)
            {
                // This check and the enqueue share one lock. An entry added concurrently is either
                // seen here, or its caller sees the flag false and schedules a new worker, so no
                // entry is left behind.
                if (_workItems.Count == 0)
                {
                    _delegateQueuedOrRunning = false;
                    return;
                }
                updateView = _workItems.Dequeue();
            }

            try
            {
                // Handlers run outside the lock, so they may queue further updates without
                // blocking on it.
                UpdateViewEvent?.Invoke(this, updateView);
            }
            finally
            {
                // The worker reschedules itself even when a handler throws, so the remaining
                // entries still drain.
                ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
            }
        }
    }
}

/*
 * Keeps the local "VEGAS Content" folder under the Vegas data folder in step with its hub
 * container and tells the view when its contents change. Initialize sets fixed item flags, starts
 * a recursive FileSystemWatcher unless a preference disables it, and subscribes to Storyblocks
 * download events. File creations, deletions and finished downloads raise UpdateViewEvent with the
 * container id. Changes, renames and watcher errors are only logged. MergeDirectory ensures the
 * folder exists, merges its top-level files through MergeNotOnline, and then triggers a Sync
 * service run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CalsaVel.Vegas.Browser;
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class VEGASContent : VegasHubFolder
    {
        /// <summary>
        /// Stays null when the DisableFilesystemwatcher preference is set, because
        /// RegisterFileSystemWatcher returns before creating it.
        /// </summary>
        private FileSystemWatcher m_fileSystemWatcher = null;
        /// <summary>
        /// Guards MergeDirectory against overlapping runs. An early return from the guard skips
        /// both the flag reset and the Sync trigger at the end of that method.
        /// </summary>
        private bool m_mergeDirectoryIsRunning;

        public override event EventHandler<UpdateViewInfo> UpdateViewEvent;

        protected Vegas Vegas { get { return DomainManager.VegasDomainManager.GetVegas(); } }
        /// <summary>
        /// If Vegas is null, the first argument to Path.Combine is null and it throws
        /// ArgumentNullException.
        /// </summary>
        protected override string TargetDirectory { get { return Path.Combine(Vegas?.GetPreference(TPreferenceStringType.DataFolder), "VEGAS Content"); } }

        public VEGASContent(IContainer container, Guid parentGuid) : base(container, parentGuid)
        {
        }

        ~VEGASContent()
        {
            m_fileSystemWatcher = null;
        }

        public override void RefreshInternal()
        {
            base.RefreshInternal();
            // Drops every subscriber after the base refresh, so listeners must subscribe again to
            // get later view updates.
            UpdateViewEvent = null;
        }

        protected override void RegisterEventHandler()
        {
            base.RegisterEventHandler();
            // Finished Storyblocks downloads trigger a view refresh even when no watcher is
            // running.
            Storyblocks.HubDownloadEvent += Storyblocks_HubDownloadEvent;
        }

        protected override void UnregisterEventHandler()
        {
            base.UnregisterEventHandler();
            Storyblocks.HubDownloadEvent -= Storyblocks_HubDownloadEvent;
        }

        public override void Initialize()
        {
            m_hubContainerId = HubContainerId.VEGASContent;
            m_itemIcon = VegasHubIcons.Instance.VEGASContentCollection;
            m_isRenamable = false;
            m_isDeletable = false;
            m_canCreate = false;
            // Lazy postpones the resource lookup until the buttons template is first read.
            m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["VegasHubButtons"] as DataTemplate);

            RegisterFileSystemWatcher();
            RegisterEventHandler();
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // The watcher also raises Changed for other event kinds only through their own
            // handlers, so anything other than a Changed notification is ignored here.
            if (e.ChangeType != WatcherChangeTypes.Changed)
            {
                return;
            }

            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "VEGASContent changed: " + e.FullPath);
        }

        private void Storyblocks_HubDownloadEvent(object sender, HubDownloadEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "Created: " + e.DownloadedFile);
            // Refreshes the view for this container, the same way OnCreated does.
            UpdateViewEvent?.Invoke(this, new UpdateViewInfo { Id = m_container.ContainerId });
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "Created: " + e.FullPath);
            UpdateViewEvent?.Invoke(this, new UpdateViewInfo { Id = m_container.ContainerId });
        }

        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "Deleted: " + e.FullPath);
            UpdateViewEvent?.Invoke(this, new UpdateViewInfo { Id = m_container.ContainerId });
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "Renamed:");
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "    Old: " + e.OldFullPath);
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, "    New: " + e.FullPath);
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, e.ToString());
        }

        private void RegisterFileSystemWatcher()
        {
            // A null Vegas instance counts as false, so the watcher is still created.
            var disableFilesystemwatcher = ExplorerUserControl.Windows.Vegas?.GetPreference(TPreferenceBOOLType.DisableFilesystemwatcher) ?? false;
            if (disableFilesystemwatcher)
            {
                return;
            }

            // Create a new FileSystemWatcher and set its properties.
            m_fileSystemWatcher = new FileSystemWatcher(TargetDirectory);
            // Includes attribute, access-time and security changes, so OnChanged can fire often
            // for files that were only read.
            m_fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes
                                         | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess
                                         | NotifyFilters.CreationTime | NotifyFilters.Security;

            // Add event handlers.
            m_fileSystemWatcher.Changed += new FileSystemEventHandler(OnChanged);
            m_fileSystemWatcher.Created += new FileSystemEventHandler(OnCreated);
            m_fileSystemWatcher.Deleted += new FileSystemEventHandler(OnDeleted);
            m_fileSystemWatcher.Renamed += new RenamedEventHandler(OnRenamed);
            m_fileSystemWatcher.Error += new ErrorEventHandler(OnError);

            m_fileSystemWatcher.Filter = "*.*";
            // Subdirectories are watched too, so a file created in a nested folder also refreshes
            // the view.
            m_fileSystemWatcher.IncludeSubdirectories = true;

            // Begin watching.
            m_fileSystemWatcher.EnableRaisingEvents = true;
        }

        protected override async Task MergeDirectory()
        {
            try
            {
                if (m_mergeDirectoryIsRunning)
                {
                    return;
                }

                m_mergeDirectoryIsRunning = true;

                // Read once, so the Vegas preference is not looked up again within the same run.
                var directory = TargetDirectory;
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Directory.GetFiles lists only top-level files, unlike the watcher, so files in
                // subfolders are not merged.
                var localFiles = Directory.GetFiles(directory).ToList();
                var hasMerged = await MergeNotOnline(localFiles);
            }
            catch (Exception e)
            {
            }

            // Runs after normal completion and after a caught exception, so a failure does not
            // leave the guard set.
            m_mergeDirectoryIsRunning = false;
            // Sync is triggered whether or not MergeNotOnline reported a merge.
            await HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.Sync);
        }
    }
}

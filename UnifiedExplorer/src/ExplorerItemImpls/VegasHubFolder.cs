/*
 * Presents a hub container as a folder in the explorer, reading children from the hub service and
 * turning them into explorer items. EnqueueEnumeration fills the folder and file child lists, then
 * MergeDirectory runs; Populate then wraps each child in an ExplorerItem. Refresh clears that
 * state so the next enumeration fetches again. Rename, delete, sync and upload calls go to the hub
 * integration API and report back through onFinished callbacks. MediaShare, MediaShareSubFolder
 * and VEGASProjects change flags, icons and button templates in an Initialize override, and
 * VEGASProjects also creates project folders on the hub when a project is saved.
 */
using ExplorerUserControl;
using ExplorerUserControl.Windows;
using CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.BelrinorHubIntegration.HubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.HubIntegration.Service.ContainerService;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Action = System.Action;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    /// <summary>
    /// Wraps one hub IContainer plus the id of its parent; m_container is replaced in place after a
    /// rename or refresh, while the parent id stays fixed for the life of the object.
    /// </summary>
    public class VegasHubFolder : IExplorerItemImpl, IHubItemImpl
    {
        #region Properties
        protected IContainer m_container;
        private Guid m_parentGuid;

        /// <summary>
        /// Children split by ContainerType; both stay null until the first enumeration and are
        /// cleared, not nulled, by a refresh.
        /// </summary>
        protected List<IContainer> m_folderContainers;
        protected List<IContainer> m_fileContainers;
        /// <summary>
        /// Together these make EnqueueEnumeration a one-shot: completed means the lists are
        /// current, enumerating means a fetch is already running.
        /// </summary>
        private bool m_enumerationHasCompleted;
        private bool m_isEnumerating;

        protected Lazy<DataTemplate> m_Buttons;
        /// <summary>
        /// Replaced by each ResolveUp or ResolveDown call; only the latest source is kept.
        /// </summary>
        private CancellationTokenSource m_cancellationToken;

        protected bool m_canCreate;
        /// <summary>
        /// Chooses which child type Populate creates; subclasses set it in Initialize and the base
        /// class leaves it at the enum's default.
        /// </summary>
        protected HubContainerId m_hubContainerId;
        #endregion

        /// <summary>
        /// Virtual so VEGASProjects can supply its own backing event; Populate then attaches item
        /// callbacks to that subclass event.
        /// </summary>
        public virtual event EventHandler<UpdateViewInfo> UpdateViewEvent;

        /// <summary>
        /// Runs from the base constructor, so a subclass override runs before the subclass
        /// constructor body and sees only field initializers. Overrides replace this body rather
        /// than call it, so each sets its own button template.
        /// </summary>
        public virtual void Initialize()
        {
            m_Buttons = new Lazy<DataTemplate>(() => Explorer.Resources["HubFolderButtons"] as DataTemplate);
        }

        #region Constructors
        /// <summary>
        /// These initializers run before the base constructor calls Initialize, so values assigned
        /// in an override win over them.
        /// </summary>
        protected bool m_isRenamable = true;
        protected bool m_isDeletable = true;
        protected IExplorerItemIcon m_itemIcon = VegasHubIcons.Instance.Collection;

        public VegasHubFolder(IContainer container, Guid parentGuid)
        {
            m_container = container;
            m_parentGuid = parentGuid;
            Initialize();
        }

        protected virtual void RegisterEventHandler()
        {
        }

        protected virtual void UnregisterEventHandler()
        {
        }
        #endregion

        #region IExplorerItemImpl implementation
        string IExplorerItemImpl.PathPartName => m_container.Name;

        string IExplorerItemImpl.DisplayName => m_container.Name;

        FileType IExplorerItemImpl.FileType => FileType.Folder;

        string IExplorerItemImpl.TypeName => "Collection";

        bool IExplorerItemImpl.IsRenamable => m_isRenamable;
        bool IExplorerItemImpl.IsDeletable => m_isDeletable;

        bool IExplorerItemImpl.CanCreate => m_canCreate;

        DateTime IExplorerItemImpl.Date => m_container.ModifiedDate;

        /// <summary>
        /// -1 and the null format and media info stand for "not a file"; a folder has no size or
        /// format.
        /// </summary>
        long IExplorerItemImpl.FileSize => -1;

        string IExplorerItemImpl.FileFormat => null;

        /// <summary>
        /// Subclasses may give a local directory; the base folder has none, so Location is null.
        /// </summary>
        protected virtual string TargetDirectory => null;

        string IExplorerItemImpl.Location => TargetDirectory;

        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            return null;
        }

        IExplorerItemIcon IExplorerItemImpl.ItemIcon => m_itemIcon;

        bool IExplorerItemImpl.IsFavorite => false;

        Guid IExplorerItemImpl.Id => m_container.ContainerId;
        Guid IExplorerItemImpl.ParentId => m_parentGuid;

        /// <summary>
        /// One static context menu is shared by every hub folder instance.
        /// </summary>
        private static ContextMenu S_Menu = new VegasHubFolderContextMenu();
        ContextMenu IExplorerItemImpl.Menu => S_Menu;
        DataTemplate IExplorerItemImpl.Buttons => m_Buttons.Value;
        #endregion

        #region IHubItemImpl implementation
        /// <summary>
        /// A conflicted state or a dirty container both show as Conflicted; otherwise the structure
        /// location decides, e.g. Synchronized maps to Synced and an unmapped location to None.
        /// </summary>
        HubSyncState IHubItemImpl.SyncState
        {
            get
            {
                switch (m_container.SyncState)
                {
                    case SyncState.Conflicted: return HubSyncState.Conflicted;
                    default:
                        if (m_container.IsDirty) return HubSyncState.Conflicted;
                        switch (m_container.StructureLocation)
                        {
                            case Location.Local: return HubSyncState.Local;
                            case Location.Online: return HubSyncState.Online;
                            case Location.Synchronized: return HubSyncState.Synced;
                            default: return HubSyncState.None;
                        }
                }
            }
        }

        /// <summary>
        /// onFinished runs only when the service returns at least one container; a null or empty
        /// reply leaves m_container unchanged and the callback is never called.
        /// </summary>
        async void IHubItemImpl.UpdateContainer(Action onFinished)
        {
            IList<IContainer> containers = await BelrinorHubIntegration.HubIntegration.Container.Get(new List<Guid> { m_container.ContainerId });
            if (containers != null)
            {
                var iContainer = containers.FirstOrDefault();
                if (iContainer != null)
                {
                    m_container = iContainer;
                    onFinished();
                }
            }
        }

        /// <summary>
        /// With online false nothing is deleted on the hub, but onFinished still runs so the caller
        /// can drop the item.
        /// </summary>
        async void IHubItemImpl.Delete(bool online, Action onFinished)
        {
            if (online) await BelrinorHubIntegration.HubIntegration.Container.Delete(m_container.ContainerId, m_parentGuid, true);
            onFinished();
        }

        public HubContainerId HubDefaultId => m_hubContainerId;

        Guid IHubItemImpl.ContentId => default;

        void IHubItemImpl.CleanUp()
        {
            UnregisterEventHandler();
        }
        #endregion

        /// <summary>
        /// The container is replaced only when the service returns one, yet the playlist service is
        /// triggered either way.
        /// </summary>
        async void IExplorerItemImpl.Rename(string value)
        {
            var renamedContainer = await BelrinorHubIntegration.HubIntegration.Container.Rename(m_container.ContainerId, value);
            if (renamedContainer != null)
            {
                m_container = renamedContainer;
            }

            await BelrinorHubIntegration.HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.PlaylistService);
        }

        /// <summary>
        /// Uses the child lists from the last enumeration; if they are null or were cleared by a
        /// refresh, nothing is appended.
        /// </summary>
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            // Removing the view callback first keeps exactly one subscription per item across
            // repeated populates, also after a refresh dropped the subscribers.
            UpdateViewEvent -= item.UpdateViewAction;
            UpdateViewEvent += item.UpdateViewAction;

            m_folderContainers?.ForEach(container =>
            {
                IExplorerItemImpl explorerItem = null;

                // The parent's HubDefaultId picks the child type: under VEGASProjects children
                // become project subfolders, under MediaShare they become MediaShareSubFolder. A
                // MediaShareSubFolder has its own id, so its children fall to the default case and
                // become plain VegasHubFolder items.
                switch (HubDefaultId)
                {
                    case HubContainerId.Default: explorerItem = new VegasHubFolder(container, m_container.ContainerId); break;
                    case HubContainerId.VEGASProjects:
                        // Each project subfolder subscribes to this folder's ProjectSavedEvent, so
                        // a save handled here is forwarded to every listed subfolder;
                        // VEGASProjects.RefreshInternal drops these subscriptions.
                        var vegasProject = new VEGASProjectsSubFolder(container, m_container.ContainerId);
                        var subProject = (this as VEGASProjects);
                        subProject.ProjectSavedEvent += vegasProject.ProjectSavedHandler;
                        explorerItem = vegasProject;
                        break;
                    case HubContainerId.MediaShare: explorerItem = new MediaShareSubFolder(container, m_container.ContainerId); break;
                    default: explorerItem = new VegasHubFolder(container, m_container.ContainerId); break;
                }

                append(new ExplorerItem(explorerItem, item));
            });

            // Every file child becomes a VegasHubFile whose parent is this container.
            m_fileContainers?.ForEach(container => append(new ExplorerItem(new VegasHubFile(container, m_container.ContainerId), item)));
        }

        /// <summary>
        /// Folders are fetched before files, one request after the other, both keyed by this
        /// container's id.
        /// </summary>
        private async Task RetrieveChildren()
        {
            m_folderContainers = await VegasHubUtils.RetrieveChildren(ContainerType.Folder, m_container.ContainerId);
            m_fileContainers = await VegasHubUtils.RetrieveChildren(ContainerType.File, m_container.ContainerId);
        }

        /// <summary>
        /// The first call fetches, merges and then calls back. Later calls call back at once, and a
        /// call made while a fetch is running returns without calling its onFinished.
        /// </summary>
        async void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
        {
            if (!m_enumerationHasCompleted && !m_isEnumerating)
            {
                m_isEnumerating = true;
                await RetrieveChildren();
                await MergeDirectory();
                m_enumerationHasCompleted = true;
                m_isEnumerating = false;
                onFinished();
            }
            else if (m_enumerationHasCompleted)
            {
                onFinished();
            }
        }

        /// <summary>
        /// Clearing instead of nulling keeps the lists usable by MergeNotOnline and MergeNotLocal;
        /// resetting both flags lets the next EnqueueEnumeration fetch again.
        /// </summary>
        public virtual void RefreshInternal()
        {
            m_folderContainers?.Clear();
            m_fileContainers?.Clear();
            m_enumerationHasCompleted = false;
            m_isEnumerating = false;
        }

        void IExplorerItemImpl.Refresh()
        {
            RefreshInternal();
        }

        /// <summary>
        /// Unlike the hub Delete, this always removes the container online before calling back.
        /// </summary>
        async void IExplorerItemImpl.Delete(Action onFinished)
        {
            await BelrinorHubIntegration.HubIntegration.Container.Delete(m_container.ContainerId, m_parentGuid, true);
            onFinished();
        }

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

        #region Synchronize methods
        /// <summary>
        /// The observation service is resumed before the sync and triggered after it, so the new
        /// state is picked up; onFinished runs only after all three awaits.
        /// </summary>
        private async void SynchronizeUp(Action onFinished)
        {
            await BelrinorHubIntegration.HubIntegration.ServicesConnector.ResumeService(ServiceType.ObservationService);
            await BelrinorHubIntegration.HubIntegration.Container.Synchronize(m_container.ContainerId, SyncDirection.Up, SyncDepth.SyncAll);
            await BelrinorHubIntegration.HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.ObservationService);

            onFinished();
        }

        private async void SynchronizeDown(Action onFinished)
        {
            await BelrinorHubIntegration.HubIntegration.ServicesConnector.ResumeService(ServiceType.ObservationService);
            await BelrinorHubIntegration.HubIntegration.Container.Synchronize(m_container.ContainerId, SyncDirection.Down, SyncDepth.SyncAll);
            await BelrinorHubIntegration.HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.ObservationService);

            onFinished();
        }
        #endregion

        /// <summary>
        /// Local pushes up and Online pulls down. Synchronized pulls down only when no type-0
        /// content has an existing local file; if that file is present, or the location is none of
        /// the three, onFinished is not called.
        /// </summary>
        void IExplorerItemImpl.Synchronize(Action onFinished)
        {
            switch (m_container.StructureLocation)
            {
                case Location.Local:
                    SynchronizeUp(onFinished);
                    break;
                case Location.Online:
                    SynchronizeDown(onFinished);
                    break;
                case Location.Synchronized:
                    var contentInfo = m_container.ContentInfo.Where(info => info.ContentType == 0)
                            ?.FirstOrDefault();

                    // A null entry, empty Uri or missing file on disk all count as absent local
                    // content and lead to a download.
                    if (contentInfo == null || string.IsNullOrEmpty(contentInfo.Uri) || !File.Exists(contentInfo.Uri))
                    {
                        SynchronizeDown(onFinished);
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds the request from the app culture and product key and version; a null response
        /// gives a null URL.
        /// </summary>
        private async Task<string> GetShareAdminUrl()
        {
            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
            var productInfo = new ProductInfo(vegas);
            var request = new BelrinorHubIntegration.Option.ContainerUrlRequest()
            {
                ContainerGuid = m_container.ContainerId.ToString(),
                Culture = vegas.AppCultureInfo.ToString(),
                ProductId = productInfo.ProductKey,
                Version = new BelrinorHubIntegration.Option.Version()
                {
                    Major = productInfo.MajorVersion,
                    Minor = productInfo.MinorVersion,
                    Patch = productInfo.PatchVersion,
                },
            };
            var response = await BelrinorHubIntegration.HubIntegration.Container.GetShareAdminUrl(request);
            return response?.Url;
        }

        /// <summary>
        /// ShowBrowser is modal, so onFinished runs only after the browser dialog closes.
        /// </summary>
        async void IExplorerItemImpl.Properties(Action onFinished)
        {
            string title = Vegas.LRZ("HubExplorer.ManageFileDrop");
            var url = await GetShareAdminUrl();
            ShowBrowser(title, url, 37564);
            onFinished();
        }

        /// <summary>
        /// Returns the dialog result; the initial false is always overwritten by ShowDialog.
        /// </summary>
        private bool? ShowBrowser(string title, string url, int helpId)
        {
            bool? result = false;
            VegasHubBrowser vegasHubBrowser = new VegasHubBrowser(title, url, helpId);
            result = vegasHubBrowser.ShowDialog();
            return result;
        }

        #region File Upload methods
        /// <summary>
        /// Returns false when the dialog is cancelled, without creating anything or calling
        /// onFinished.
        /// </summary>
        private bool UploadFiles(Action onFinished)
        {
            using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
            {
                ofd.InitialDirectory = "";
                ofd.Filter = "All files (*.*)|*.*";
                ofd.FilterIndex = 1;
                ofd.RestoreDirectory = true;

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var files = ofd.FileNames;
                    int countItems = 0;
                    Action action = () =>
                    {
                        // Each Create callback bumps a shared counter, and only the last one
                        // starts one upward sync; with three files the third callback makes the
                        // count 3 and syncs.
                        if (Interlocked.Increment(ref countItems) == files.Length) SynchronizeUp(onFinished);
                    };

                    // Every selected file is created through this folder's own Create, which hands
                    // off to VegasHubUtils.Create.
                    foreach (string file in files)
                    {
                        ((IExplorerItemImpl)this).Create(file, action);
                    }

                    return true;
                }
            }
            return false;
        }
        private async Task<string> GetQuickUploadUrl()
        {
            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
            var productInfo = new ProductInfo(vegas);
            var request = new BelrinorHubIntegration.Option.ContainerUrlRequest()
            {
                ContainerGuid = m_container.ContainerId.ToString(),
                Culture = vegas.AppCultureInfo.ToString(),
                ProductId = productInfo.ProductKey,
                Version = new BelrinorHubIntegration.Option.Version()
                {
                    Major = productInfo.MajorVersion,
                    Minor = productInfo.MinorVersion,
                    Patch = productInfo.PatchVersion,
                },
            };
            var response = await BelrinorHubIntegration.HubIntegration.Container.GetQuickUploadUrl(request);
            return response?.Url;
        }

        async void IExplorerItemImpl.Upload(Action onFinished)
        {
            string title = Vegas.LRZ("HubExplorer.UploadDialogTitle");
            var url = await GetQuickUploadUrl();
            ShowBrowser(title, url, 37565);
            onFinished();
        }

        bool IExplorerItemImpl.Represents(object item) => false;
        object IExplorerItemImpl.RawData => null;

        /// <summary>
        /// Same version and culture payload as the container requests but with no container id,
        /// since the login URL does not depend on a folder.
        /// </summary>
        private async Task<string> GetAutoLoginUrl()
        {
            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
            var productInfo = new ProductInfo(vegas);
            var request = new BelrinorHubIntegration.Option.UrlRequest()
            {
                Culture = vegas.AppCultureInfo.ToString(),
                ProductId = productInfo.ProductKey,
                Version = new BelrinorHubIntegration.Option.Version()
                {
                    Major = productInfo.MajorVersion,
                    Minor = productInfo.MinorVersion,
                    Patch = productInfo.PatchVersion,
                },
            };
            var response = await BelrinorHubIntegration.HubIntegration.Authentication.GetAutoLoginUrl(request);
            return response?.Url;
        }

        #endregion

        /// <summary>
        /// Hook run after RetrieveChildren during enumeration; the base class has nothing to merge.
        /// </summary>
        protected virtual Task MergeDirectory()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uploads local files whose names have no online counterpart and returns true if at least
        /// one container was created. Needs m_fileContainers to be loaded first. For local a.txt
        /// and b.txt with online b.txt, only a.txt is created.
        /// </summary>
        protected async Task<bool> MergeNotOnline(List<string> localFiles)
        {
            var hasMerged = false;
            // Only file names are compared, so two local paths with the same name in different
            // folders count as one entry.
            var localFileNames = localFiles.Select(x => Path.GetFileName(x)).ToList();
            var onlineFileNames = m_fileContainers.Select(x => x.Name).ToList();

            if (localFiles.Any())
            {
                // Except also removes duplicate names, so each missing name is uploaded at most
                // once.
                var fileNamesToUpload = localFileNames.Except(onlineFileNames).ToList();

                if (fileNamesToUpload.Any())
                {
                    foreach (var fileName in fileNamesToUpload)
                    {
                        foreach (var localPath in localFiles)
                        {
                            // The first local path whose file name matches exactly is used.
                            if (Path.GetFileName(localPath).Equals(fileName))
                            {
                                // A null result leaves the search going, so a later path with the
                                // same name can still be tried.
                                var content = await BelrinorHubIntegration.HubIntegration.Container.Create(fileName, Guid.NewGuid(), ((IExplorerItemImpl)this).Id, localPath);
                                if (content != null)
                                {
                                    hasMerged = true;
                                    // Adding the new container keeps the file list in step with
                                    // the hub without fetching it again.
                                    m_fileContainers.Add(content);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return hasMerged;
        }


        /// <summary>
        /// Deletes online file containers whose names are missing from the local list and returns
        /// true if any delete succeeded.
        /// </summary>
        protected async Task<bool> MergeNotLocal(List<string> localFiles)
        {
            bool hasMerged = false;
            var localFileNames = localFiles.Select(x => Path.GetFileName(x)).ToList();
            var onlineFileNames = m_fileContainers.Select(x => x.Name).ToList();

            // An empty local list skips all deletion, so an empty local folder never removes every
            // online file.
            if (localFiles.Any())
            {
                var fileNamesToDelete = onlineFileNames.Except(localFileNames).ToList();

                if (fileNamesToDelete.Any())
                {
                    foreach (var fileName in fileNamesToDelete)
                    {

                        foreach (var file in m_fileContainers)
                        {
                            if (file.Name.Equals(fileName))
                            {
                                // Deletion goes through the hub with this folder as parent; the
                                // loop stops at the first container with that name that is
                                // deleted.
                                var deleted = await BelrinorHubIntegration.HubIntegration.Container.Delete(file.ContainerId, m_container.ContainerId, true);
                                if (deleted)
                                {
                                    hasMerged = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return hasMerged;
        }

        /// <summary>
        /// Starts conflict resolution toward the hub; the awaited task ends when the service
        /// finishes or the stored token is cancelled.
        /// </summary>
        public async void ResolveUp()
        {
            m_cancellationToken = new CancellationTokenSource();
            await BelrinorHubIntegration.HubIntegration.Container.Resolve(m_container.ContainerId, SyncDirection.Up, m_cancellationToken.Token);
        }

        public async void ResolveDown()
        {
            m_cancellationToken = new CancellationTokenSource();
            await BelrinorHubIntegration.HubIntegration.Container.Resolve(m_container.ContainerId, SyncDirection.Down, m_cancellationToken.Token);
        }
    }

    #region MediaShare
    /// <summary>
    /// Top-level media share folder: fixed in place, not renamable or deletable, allows Create, and
    /// uses its own button template.
    /// </summary>
    public class MediaShare : VegasHubFolder
    {
        public MediaShare(IContainer container, Guid parentGuid)
            : base(container, parentGuid) { }

        public override void Initialize()
        {
            m_hubContainerId = HubContainerId.MediaShare;
            m_itemIcon = VegasHubIcons.Instance.CollectionSet;
            m_isRenamable = false;
            m_isDeletable = false;
            m_canCreate = true;
            m_Buttons = new Lazy<DataTemplate>(() => Explorer.Resources["MediaShareButtons"] as DataTemplate);
        }
    }

    /// <summary>
    /// Child of a media share; it reverses the parent's flags so it can be renamed and deleted but
    /// not created into, and shows the normal folder buttons.
    /// </summary>
    public class MediaShareSubFolder : MediaShare
    {
        public MediaShareSubFolder(IContainer container, Guid parentGuid) : base(container, parentGuid) { }

        public override void Initialize()
        {
            m_hubContainerId = HubContainerId.MediaShareSubFolder;
            m_itemIcon = VegasHubIcons.Instance.Collection;
            m_isRenamable = true;
            m_isDeletable = true;
            m_canCreate = false;
            m_Buttons = new Lazy<DataTemplate>(() => Explorer.Resources["HubFolderButtons"] as DataTemplate);
        }
    }
    #endregion

    #region VEGASProjects
    /// <summary>
    /// Root folder for project archives: locked against rename, delete and create, and it raises
    /// ProjectSavedEvent and its own UpdateViewEvent.
    /// </summary>
    public class VEGASProjects : VegasHubFolder
    {
        /// <summary>
        /// Overrides the base event, so Populate attaches item callbacks here and MergeProject's
        /// calls reach them.
        /// </summary>
        public override event EventHandler<UpdateViewInfo> UpdateViewEvent;
        protected Vegas Vegas => DomainManager.VegasDomainManager.GetVegas();

        public event EventHandler ProjectSavedEvent;

        public VEGASProjects(IContainer container, Guid parentGuid)
            : base(container, parentGuid) { }

        /// <summary>
        /// Clearing ProjectSavedEvent drops the subscriptions of subfolders built by earlier
        /// Populate calls; the next Populate adds the new ones.
        /// </summary>
        public override void RefreshInternal()
        {
            base.RefreshInternal();
            ProjectSavedEvent = null;
        }

        public override void Initialize()
        {
            m_hubContainerId = HubContainerId.VEGASProjects;
            m_itemIcon = VegasHubIcons.Instance.ProjectCollectionSet;
            m_isRenamable = false;
            m_isDeletable = false;
            m_canCreate = false;
            m_Buttons = new Lazy<DataTemplate>(() => Explorer.Resources["VEGASProjectButtons"] as DataTemplate);
        }

        /// <summary>
        /// After updating the archive, the save is forwarded to subscribed subfolders; any
        /// exception ends the handler quietly.
        /// </summary>
        public async void ProjectSavedHandler(object sender, EventArgs e)
        {
            try
            {
                await UpdateVegasProjects();
                ProjectSavedEvent?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// Task.Run only queues the merge on the UI dispatcher, and it merges only when auto
        /// archive is enabled in ExplorerSettings.
        /// </summary>
        private async Task UpdateVegasProjects()
        {
            try
            {
                await Task.Run(() =>
                {
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        if (ExplorerSettings.Instance.IsAutoArchiveEnabled)
                        {
                            await MergeProject();
                        }
                    });
                });
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Creates a Container for the project, if none exists yet.
        /// </summary>
        protected virtual async Task MergeProject()
        {
            // Errors from the project lookup, the hub calls or the child merge are caught here, so
            // a failed archive step ends this method without throwing.
            try
            {
                string projectPath = Vegas.Project.FilePath;
                // The folder name is the project file name without its extension, so a project
                // saved as Trip with any extension maps to a folder named Trip.
                string projectName = Path.GetFileNameWithoutExtension(projectPath);

                // Fetches the folder list if enumeration has not run yet, so a save before the
                // folder was opened still finds existing children.
                if (m_folderContainers == null)
                {
                    m_folderContainers = await VegasHubUtils.RetrieveChildren(ContainerType.Folder, m_container.ContainerId);
                }

                // Name matching is exact and case-sensitive; an existing folder means there is
                // nothing to create.
                var child = m_folderContainers.FirstOrDefault(x => x.Name == projectName);

                if (child == null)
                {
                    // A null path creates an empty folder container under this root with a new id.
                    var container = await BelrinorHubIntegration.HubIntegration.Container.Create(projectName, Guid.NewGuid(), ((IExplorerItemImpl)this).Id, null);
                    if (container != null)
                    {
                        m_folderContainers.Add(container);
                        await BelrinorHubIntegration.HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.PlaylistService);
                        UpdateViewEvent?.Invoke(this, new UpdateViewInfo() { Id = m_container.ContainerId });

                        // After the view refresh for the root, the new subfolder runs its own
                        // MergeProject, then the view for the new folder is refreshed as well.
                        var vegasProject = new VEGASProjectsSubFolder(container, m_container.ContainerId);
                        await vegasProject.MergeProject();
                        await BelrinorHubIntegration.HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.PlaylistService);
                        UpdateViewEvent?.Invoke(this, new UpdateViewInfo() { Id = container.ContainerId });
                    }
                }
            }
            catch (Exception e)
            {
            }

        }
    }
    #endregion
}

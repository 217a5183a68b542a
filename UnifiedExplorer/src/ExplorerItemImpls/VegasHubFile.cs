/*
 * Wraps a hub container as a file item in the explorer. Location, size, sync state and button
 * template are all derived from the container's first Silver content entry. Operations that change
 * the hub call the static Container API asynchronously, then report back through the caller's
 * onFinished callback. UpdateContainer and Rename swap in a new container object, and every
 * property reads it afresh. Initialize must run whenever the sync state may have changed, because
 * the button template is fixed when it runs.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.HubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;
using CalsaVel.Vegas.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Enum = CalsaVel.Vegas.BelrinorHubIntegration.Enum;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class VegasHubFile : IExplorerItemImpl, IHubItemImpl
    {
        /// <summary>
        /// This is replaced by UpdateContainer and Rename, so every property reflects the latest
        /// container returned by the hub.
        /// </summary>
        IContainer m_container;
        Guid m_parentGuid;

        /// <summary>
        /// A single context menu instance is shared by every file item.
        /// </summary>
        static ContextMenu S_Menu = new VegasHubFileContextMenu();

        /// <summary>
        /// The value is recreated by each Initialize call, so the resource lookup is deferred until
        /// Buttons is first read.
        /// </summary>
        private System.Lazy<System.Windows.DataTemplate> m_Buttons;

        /// <summary>
        /// The template is chosen from SyncState: Local or Synced gets "FileButtons", while Online,
        /// None and any other state get "HubFileButtons". For Synced content, SyncState checks the
        /// disk.
        /// </summary>
        void Initialize()
        {
            if (((IHubItemImpl)this).SyncState == HubSyncState.Local || ((IHubItemImpl)this).SyncState == HubSyncState.Synced)
                m_Buttons = new Lazy<System.Windows.DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FileButtons"] as System.Windows.DataTemplate);
            else if (((IHubItemImpl)this).SyncState == HubSyncState.Online)
                m_Buttons = new Lazy<System.Windows.DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["HubFileButtons"] as System.Windows.DataTemplate);
            else
                m_Buttons = new Lazy<System.Windows.DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["HubFileButtons"] as System.Windows.DataTemplate);
        }

        public VegasHubFile(IContainer container, Guid parentGuid) 
        { 
            m_container = container;
            m_parentGuid = parentGuid;
            // Initialize must follow the field assignments, because SyncState reads m_container.
            Initialize();
        }

        string IExplorerItemImpl.PathPartName => m_container.Name;
        string IExplorerItemImpl.DisplayName => m_container.Name;
        ExplorerUserControl.FileType IExplorerItemImpl.FileType => ExplorerUserControl.FileType.File;
        string IExplorerItemImpl.TypeName => "File";
        bool IExplorerItemImpl.IsRenamable => true;
        bool IExplorerItemImpl.IsDeletable => true;
        bool IExplorerItemImpl.CanCreate => false;
        DateTime IExplorerItemImpl.Date => m_container.ModifiedDate;
        long IExplorerItemImpl.FileSize
        {
            get
            {
                try
                {
                    // Location is re-evaluated on each access. If it is empty, or if
                    // FileInfo.Length throws (for example, the file is gone), the size is reported
                    // as -1.
                    if (!string.IsNullOrEmpty(((IExplorerItemImpl)this).Location))
                        return new FileInfo(((IExplorerItemImpl)this).Location).Length;
                }
                catch { }
                return -1;
            }
        }
        string IExplorerItemImpl.FileFormat => FileSystem.GetShellFileType(((IExplorerItemImpl)this).Location);
        string IExplorerItemImpl.Location 
        { 
            get
            {
                try
                {
                    // Only Local or Synced structures can have a local path; any other structure
                    // yields "".
                    if (m_container.StructureLocation == Enum.Location.Local || m_container.StructureLocation == Enum.Location.Synced)
                    {
                        var firstOrDefault = m_container.ContentInfo.Where(info => info.ContentType == Enum.ContentType.Silver).FirstOrDefault();
                        // If there is no Silver entry, new Uri(null) throws ArgumentNullException,
                        // and the catch turns that into "".
                        var uri = new Uri(firstOrDefault?.Uri);
                        // A non-file URI, such as an http address, yields "". A file URI returns
                        // the original Uri string, not LocalPath.
                        if (uri?.IsFile == true)
                            return firstOrDefault?.Uri;
                    }
                }
                catch(Exception) { }
                return "";
            }
        }
        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            // Without a local path, there is no media info to build, so null is returned.
            if (!string.IsNullOrEmpty(((IExplorerItemImpl)this).Location))
                return MediaInfoCreator.Create(((IExplorerItemImpl)this).Location);
            return null;
        }
        /// <summary>
        /// A new icon object is built on every read.
        /// </summary>
        IExplorerItemIcon IExplorerItemImpl.ItemIcon => new VegasHubFileIcon(m_container);
        bool IExplorerItemImpl.IsFavorite => false;
        Guid IExplorerItemImpl.Id => m_container.ContainerId;
        Guid IExplorerItemImpl.ParentId => m_parentGuid;
        ContextMenu IExplorerItemImpl.Menu => S_Menu;
        System.Windows.DataTemplate IExplorerItemImpl.Buttons => m_Buttons.Value;
        HubSyncState IHubItemImpl.SyncState
        {
            get
            {
                // Worked case: the structure is Synced and the Silver entry is Synced, but its
                // file has been deleted. This returns Online. A missing Silver entry, or an
                // unlisted ContentLocation, falls through to None.
                if (m_container.StructureLocation == Enum.Location.Local || m_container.StructureLocation == Enum.Location.Synced)
                {
                    var firstOrDefault = m_container.ContentInfo.Where(info => info.ContentType == Enum.ContentType.Silver).FirstOrDefault();
                    switch (firstOrDefault?.ContentLocation)
                    {
                        case Enum.Location.Local:
                            return HubSyncState.Local;

                        case Enum.Location.Online:
                            return HubSyncState.Online;

                        case Enum.Location.Synced:
                            string location = ((IExplorerItemImpl)this).Location;
                            if (!string.IsNullOrEmpty(location) && File.Exists(location))
                                return HubSyncState.Synced;
                            else
                                return HubSyncState.Online;
                    }
                }
                return HubSyncState.None;
            }
        }
        /// <summary>
        /// Returns Guid.Empty when the container has no Silver entry.
        /// </summary>
        Guid IHubItemImpl.ContentId => m_container.ContentInfo.Where(info => info.ContentType == Enum.ContentType.Silver)?.FirstOrDefault() is IContentInfo c ? c.ContentId : default;
        async void IHubItemImpl.UpdateContainer(Action onFinished)
        {
            // onFinished is invoked only when the lookup returns at least one container. Otherwise
            // the caller is never called back.
            if (await Container.Get(new List<Guid>() { m_container.ContainerId }) is List<IContainer> list && list.FirstOrDefault() is IContainer container)
            {
                m_container = container;
                // Runs again so the button template follows the refreshed sync state.
                Initialize();
                onFinished();
            }
        }

        void IHubItemImpl.CleanUp()
        {
        }

        /// <summary>
        /// Removes the local file of the first Preview entry, if there is one; any IO failure is
        /// ignored.
        /// </summary>
        private void DeletePreview()
        {
            IContentInfo contentInfo = m_container.ContentInfo.Where(info => info.ContentType == Enum.ContentType.Preview)?.FirstOrDefault();
            if (contentInfo != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(contentInfo.Uri) && File.Exists(contentInfo.Uri))
                        File.Delete(contentInfo.Uri);
                }
                catch(Exception) { }
            }
        }

        async void IHubItemImpl.Delete(bool online, Action onFinished)
        {
            if (online)
            {
                var result = await Container.Delete(m_container.ContainerId, m_parentGuid, false);
                // If we delete container of a synced file, we have to recreate it
                if (result)
                {
                    // The new container gets a fresh id under the same parent and points at the
                    // same local file, so the surviving local copy stays listed in the hub.
                    if (File.Exists(((IExplorerItemImpl)this).Location))
                        await Container.Create(((IExplorerItemImpl)this).DisplayName, Guid.NewGuid(), m_parentGuid, ((IExplorerItemImpl)this).Location);
                }
            }
            else
            {
                // The offline branch removes only the local copy; nothing happens if no file is
                // found at Location.
                if (File.Exists(((IExplorerItemImpl)this).Location))
                {
                    try
                    {
                        File.Delete(((IExplorerItemImpl)this).Location);
                        // This is evaluated after the file is gone. Local content still reports
                        // Local, so its container is removed too. Synced content now reports
                        // Online, so its container is kept.
                        if (((IHubItemImpl)this).SyncState == HubSyncState.Local)
                        {
                            await Container.Delete(m_container.ContainerId, m_parentGuid, false);
                        }
                    }
                    catch (Exception) { }
                    // Runs even if the deletion above threw, but only when the file existed at the
                    // start.
                    DeletePreview();
                }
            }
            // Reached on both branches, whatever the hub calls returned.
            onFinished();
        }

        async void IExplorerItemImpl.Rename(string value)
        {
            // The item keeps its old container when Rename returns nothing; no callback is made
            // either way.
            if (await Container.Rename(m_container.ContainerId, value) is IContainer container)
                m_container = container;
        }
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
        }

        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
        {
        }
        void IExplorerItemImpl.Refresh()
        {
        }
        async void IExplorerItemImpl.Delete(Action onFinished)
        {
            // Unlike IHubItemImpl.Delete, this passes true as the last argument and does no local
            // file handling.
            await Container.Delete(m_container.ContainerId, m_parentGuid, true);
            onFinished();
        }

        void IExplorerItemImpl.Create(string sourcePath, Action onFinished)
        {
        }
        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished)
        {
        }
        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished)
        {
        }

        async void IExplorerItemImpl.Synchronize(Action onFinished)
        {
            if (m_container.StructureLocation == Enum.Location.Local || m_container.StructureLocation == Enum.Location.Synced)
            {
                var syncDirection = Enum.SyncDirection.Undefined;

                var firstOrDefault = m_container.ContentInfo.Where(info => info.ContentType == Enum.ContentType.Silver).FirstOrDefault();
                // Without a Silver entry no case matches and the direction stays Undefined.
                switch (firstOrDefault?.ContentLocation)
                {
                    case Enum.Location.Local:
                        syncDirection = Enum.SyncDirection.Upload;
                        break;
                    case Enum.Location.Online:
                        syncDirection = Enum.SyncDirection.Download;
                        break;
                    case Enum.Location.Synced:
                        // When a Synced entry's file is still on disk, no case assigns a
                        // direction, so it stays Undefined.
                        if (string.IsNullOrEmpty(firstOrDefault.Uri) || !File.Exists(firstOrDefault.Uri))
                            syncDirection = Enum.SyncDirection.Download;
                        break;
                }
                // The order matters: resume the synchronization service, queue this container at
                // CurrentFolder depth, then trigger execution.
                await HubIntegration.ServicesConnector.ResumeService(Enum.ServiceType.Synchronization);
                await Container.Synchronize(m_container.ContainerId, syncDirection, Enum.SyncDepth.CurrentFolder);
                await HubIntegration.ServicesConnector.TriggerServiceExecution(Enum.ServiceType.Synchronization);
            }
            // Also called when the structure is neither Local nor Synced, in which case nothing
            // was synchronized.
            onFinished();
        }
        void IExplorerItemImpl.Properties(Action onFinished)
        {
            // There is no properties dialog; the callback fires immediately.
            onFinished();
        }
        void IExplorerItemImpl.Upload(Action onFinished)
        {
            onFinished();
        }
        bool IExplorerItemImpl.Represents(object item)
        {
            // Never matches any object, so lookups by raw item do not find hub files.
            return false;
        }
        object IExplorerItemImpl.RawData => null;
    }
}

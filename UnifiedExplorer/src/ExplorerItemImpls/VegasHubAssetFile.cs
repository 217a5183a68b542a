/*
 * Adapts a hub asset file to the explorer item interface as a leaf entry of type File. Its name
 * and location come from the wrapped asset. It reports no size (-1), the current time as its date,
 * and no media info, menu or children, and its IsRenamable and IsDeletable flags are false.
 * Create, Delete, Copy and Move do nothing except invoke their callback at once, so callers
 * waiting on them carry on immediately.
 */
using Belrinor.Hub.Sdk.SdkInterface;
using CalsaVel.RaldaVo.MediaInfo;
using System;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class VegasHubAssetFile : IExplorerItemImpl
    {
        /// <summary>
        /// The wrapped asset; it is set once in the constructor and never reassigned.
        /// </summary>
        private MxAssetFile m_assetFile;

        public VegasHubAssetFile(MxAssetFile assetFile)
        {
            m_assetFile = assetFile;
        }

        string IExplorerItemImpl.PathPartName
        {
            get => m_assetFile.FileName;
        }

        string IExplorerItemImpl.DisplayName
        {
            get => m_assetFile.FileName;
        }

        ExplorerUserControl.FileType IExplorerItemImpl.FileType
        {
            get => ExplorerUserControl.FileType.File;
        }

        string IExplorerItemImpl.TypeName
        {
            get => "File";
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
            // Evaluated on every read, so each query returns a new time.
            get => DateTime.Now;
        }

        long IExplorerItemImpl.FileSize
        {
            get => -1;
        }

        string IExplorerItemImpl.FileFormat
        {
            get => "File";
        }

        string IExplorerItemImpl.Location
        {
            get => m_assetFile.FilePath;
        }

        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            return null;
        }

        IExplorerItemIcon IExplorerItemImpl.ItemIcon
        {
            get => VegasHubIcons.Instance.AssetFile;
        }

        bool IExplorerItemImpl.IsFavorite
        {
            get => false;
        }

        /// <summary>
        /// Calls the asset's Rename with a second argument of true, reports the requested value as
        /// the new name, and returns true in every case.
        /// </summary>
        bool IExplorerItemImpl.Rename(string value, out string newName)
        {
            m_assetFile.Rename(value, true);
            newName = value;
            return true;
        }

        /// <summary>
        /// A file has no children, so nothing is appended.
        /// </summary>
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
        }

        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
        {
        }

        void IExplorerItemImpl.Refresh()
        {
        }

        bool IExplorerItemImpl.CanCreate => false;

        System.Windows.FrameworkElement IExplorerItemImpl.ContentView => FileSystemWrapper.ContentView;

        /// <summary>
        /// Uses the content view owned by FileSystemWrapper and points it at this holder.
        /// </summary>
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

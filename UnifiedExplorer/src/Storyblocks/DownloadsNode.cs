/*
 * Shows a downloads folder in the stock-media tree whose only children are the Video and Audio
 * subfolders of the configured content directory. Populate hands each folder to the general
 * file-system node, so browsing below them runs through the file-system explorer code with the
 * config's file system and file-icon loader. Nothing here creates those folders. The node cannot
 * be renamed or deleted and allows nothing to be created under it; its edit operations only report
 * completion. All DownloadsNode objects share one context menu, built on first use.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MediaInfoNet = CalsaVel.RaldaVo.MediaInfo;
using Strings = CalsaVel.Vegas.UnifiedExplorer.Localization.Storyblocks;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// The downloaded stock media: the Video and Audio folders of the content folder (where FilenameBuilder puts
    /// downloads), shown as file-system folders.
    /// </summary>
    public class DownloadsNode : IExplorerItemImpl
    {
        private readonly StoryblocksIntegrationConfig _config;
        private readonly Icon _icon;
        /// <summary>
        /// Static, so every DownloadsNode shares one menu instance, created the first time any
        /// node's Menu is read.
        /// </summary>
        private static readonly Lazy<DownloadsNodeContextMenu> S_Menu = new Lazy<DownloadsNodeContextMenu>(() => new DownloadsNodeContextMenu());

        public DownloadsNode(StoryblocksIntegrationConfig config)
        {
            _config = config;
            _icon = Icons.Request(IconType.Downloads);
        }

        /// <summary>
        /// Recomputed on each read from VegasContentDir, e.g. "D:\Content" gives
        /// "D:\Content\Video".
        /// </summary>
        public string VideoFolder => Path.Combine(_config.VegasContentDir, "Video");
        public string AudioFolder => Path.Combine(_config.VegasContentDir, "Audio");

        private ExplorerItem FolderItem(string folder, IconType iconType, ExplorerItem parent)
        {
            // GetFileName takes the last segment, so the node is named "Video" or "Audio".
            var fsNode = new CalsaVel.RaldaVo.FileExplorer.FileSystemNode(Path.GetFileName(folder))
            {
                SpecialType = CalsaVel.RaldaVo.FileExplorer.FileSystemNodeType.Directory,
                FullPath = folder,
                IsStorage = true,
                HasStorage = true,
                NoDelete = true,
                NoRename = true,
                System = _config.FileSystem
            };
            // Wraps the raw file-system node in the explorer's implementation, giving it the
            // download-specific icon in place of a plain folder icon.
            return new ExplorerItem(new ExplorerItemImpls.FileSystemNode(_config.FileIconsLoader, fsNode, Icons.Request(iconType)), parent);
        }

        string IExplorerItemImpl.PathPartName => Strings.DownloadsNodeTitle;
        string IExplorerItemImpl.DisplayName => Strings.DownloadsNodeTitle;
        ExplorerUserControl.FileType IExplorerItemImpl.FileType => ExplorerUserControl.FileType.Folder;
        string IExplorerItemImpl.TypeName => "Downloads";
        bool IExplorerItemImpl.IsRenamable => false;
        bool IExplorerItemImpl.IsDeletable => false;
        bool IExplorerItemImpl.CanCreate => false;
        DateTime IExplorerItemImpl.Date => DateTime.Now;
        long IExplorerItemImpl.FileSize => -1;
        string IExplorerItemImpl.FileFormat => "";
        /// <summary>
        /// Points at the content directory, the parent of both subfolders.
        /// </summary>
        string IExplorerItemImpl.Location => _config.VegasContentDir;
        MediaInfoNet.MediaInfo IExplorerItemImpl.RequestMediaInfo() => null;
        IExplorerItemIcon IExplorerItemImpl.ItemIcon => _icon;
        bool IExplorerItemImpl.IsFavorite => false;
        ContextMenu IExplorerItemImpl.Menu => S_Menu.Value;
        DataTemplate IExplorerItemImpl.Buttons => null;

        bool IExplorerItemImpl.Rename(string value, out string newName)
        {
            newName = null;
            return false;
        }

        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            // Video is always listed before Audio.
            append(FolderItem(VideoFolder, IconType.DownloadsVideo, item));
            append(FolderItem(AudioFolder, IconType.DownloadsAudio, item));
        }

        /// <summary>
        /// Nothing loads in the background; the two children are known at once, so completion is
        /// reported straight away.
        /// </summary>
        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished) { onFinished(); }

        public FrameworkElement ContentView => _config.ContentView;
        public void PrepareForContentView(ExplorerItem holder) { _config.ContentView.CurrentItem = holder; }

        void IExplorerItemImpl.Refresh() { }
        void IExplorerItemImpl.Delete(Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Create(string name, Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished) { onFinished(); }
        /// <summary>
        /// Any DownloadsNode matches, so two instances count as the same item.
        /// </summary>
        bool IExplorerItemImpl.Represents(object item) { return item is DownloadsNode; }
        object IExplorerItemImpl.RawData => this;
    }
}

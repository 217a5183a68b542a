/*
 * Explorer leaf that stands for one stock item. The constructor gets an icon carrying the item's
 * thumbnail URL and creates two commands for the item's buttons. The download command hands the
 * chosen download info to the configured download manager. The preview command caches the preview
 * file under the content directory and asks the host to play it. Most explorer operations do
 * nothing: the node cannot be renamed, deleted or created in, and operations that take callbacks
 * call them at once. Identity is decided by item ID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas;
using System.Net.Http;
using System.Drawing;
using System.IO;
using CalsaVel.Vegas.Storyblocks.Request;
using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public class MediaNode : IExplorerItemImpl
    {
        private Icon                         _icon = null;
        private IStoryblocksItem             _storyblocksItem = null;
        private StoryblocksIntegrationConfig _config = null;
        private Lazy<DataTemplate>           _buttons = null;
        /// <summary>
        /// One context menu instance is shared by every media node.
        /// </summary>
        private static StoryblocksItemContextMenu S_ContextMenu = new StoryblocksItemContextMenu();

        public MediaNode(IStoryblocksItem storyblocksItem, StoryblocksIntegrationConfig config)
        {
            _storyblocksItem = storyblocksItem;
            _icon = Icons.Request(_storyblocksItem.IconType, _storyblocksItem.ThumbnailUrl);
            _config = config;
            // The resource lookup is deferred until Buttons is first read, then cached for this
            // node.
            _buttons = new Lazy<DataTemplate>(() => _config.ResourceDictionary["StoryblocksItemButtons"] as DataTemplate);

            // The command parameter is passed on with an as-cast, so a parameter that is not an
            // IDownloadInfo arrives as null.
            DownloadCommand = new GenericCommand((object param) =>
            {
                OnDownload(param as IDownloadInfo);
            });

            PlayPreviewCommand = new GenericCommand((object param) =>
            {
                OnPlayPreview();
            });
        }

        public GenericCommand DownloadCommand { get; }
        public GenericCommand PlayPreviewCommand { get; }
        public List<IDownloadInfo> DownloadInfos { get => _storyblocksItem?.DownloadInfos; }

        /// <summary>
        /// async void has no Task a caller could observe, so every exception from the download
        /// request or its task ends in the catch below.
        /// </summary>
        private async void OnDownload(IDownloadInfo downloadInfo)
        {
            try
            {
                var downloadHandler = await _config.DownloadManager.Download(_storyblocksItem, downloadInfo);

                await downloadHandler?.DownloadTask;
            }
            catch (Exception)
            {
            }
        }

        private async void OnPlayPreview()
        {
            try
            {
                var previewUrl = _storyblocksItem.PreviewUrl;
                if (string.IsNullOrEmpty(previewUrl))
                    return;
                // The query string is cut off before the extension is read; for example,
                // ".../clip.mp4?sig=abc" with ID 123 gives "<dir>\previews\123.mp4".
                var queryIndex = previewUrl.IndexOf('?');
                var previewFileExtension = Path.GetExtension(queryIndex >= 0 ? previewUrl.Substring(0, queryIndex) : previewUrl);
                var previewFilePath = string.Format("{0}\\previews\\{1}{2}", _config.VegasContentDir, _storyblocksItem.ID, previewFileExtension);
                // An existing preview file is reused without downloading again. After a download,
                // existence is checked again, and playback starts only if the file is now on disk.
                if (!File.Exists(previewFilePath))
                {
                    await _config.FileDownloader.BeginDownload(previewUrl, previewFilePath).DownloadTask;
                    if (!File.Exists(previewFilePath))
                        return;
                }

                _config.Vegas.PreviewStart(previewFilePath);
            }
            catch (Exception)
            {
            }
        }

        string IExplorerItemImpl.PathPartName { get { return _storyblocksItem?.Name ?? ""; } }
        string IExplorerItemImpl.DisplayName { get { return _storyblocksItem?.Name ?? ""; } }
        ExplorerUserControl.FileType IExplorerItemImpl.FileType { get { return ExplorerUserControl.FileType.File; } }
        string IExplorerItemImpl.TypeName { get { return ""; } }
        bool IExplorerItemImpl.IsRenamable { get { return false; } }
        bool IExplorerItemImpl.IsDeletable { get { return false; } }
        bool IExplorerItemImpl.CanCreate { get { return false; } }
        /// <summary>
        /// Reports the current time on every read.
        /// </summary>
        DateTime IExplorerItemImpl.Date { get { return System.DateTime.Now; } }
        long IExplorerItemImpl.FileSize { get { return -1; } }
        string IExplorerItemImpl.FileFormat { get { return ""; } }
        string IExplorerItemImpl.Location { get { return ""; } }
        MediaInfo IExplorerItemImpl.RequestMediaInfo() { return null; }

        IExplorerItemIcon IExplorerItemImpl.ItemIcon { get { return _icon; } }
        bool IExplorerItemImpl.IsFavorite { get { return false; } }
        System.Windows.Controls.ContextMenu IExplorerItemImpl.Menu { get { return S_ContextMenu; } }
        System.Windows.DataTemplate IExplorerItemImpl.Buttons { get { return _buttons.Value; } }
        bool IExplorerItemImpl.Rename(string value, out string newName) { newName = null; return false; }
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append) { }
        /// <summary>
        /// A leaf has nothing to enumerate, so the callback runs immediately.
        /// </summary>
        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished) { onFinished(); }

        public FrameworkElement ContentView { get { return null; } }
        public void PrepareForContentView(ExplorerItem holder) { }

        void IExplorerItemImpl.Refresh() { }
        void IExplorerItemImpl.Delete(Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Create(string name, Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished) { onFinished(); }
        /// <summary>
        /// Two nodes for the same item ID match; a null item here means the ID comparison is
        /// against null.
        /// </summary>
        bool IExplorerItemImpl.Represents(object item)
        {
            var otherItem = item as IStoryblocksItem;
            return otherItem != null && otherItem.ID == _storyblocksItem?.ID;
        }
        object IExplorerItemImpl.RawData { get => _storyblocksItem; }
    }
}

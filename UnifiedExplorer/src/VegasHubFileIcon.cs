/*
 * Supplies the bitmaps and template for a hub file container. At construction a fallback bitmap
 * path is chosen from the container's MIME type, taken from its Main content info or else from the
 * registry entry for its name's extension, and mapped to an audio, video, image, project or
 * unknown thumbnail. LoadIconLarge uses the Main content's local file when it exists, trying the
 * file explorer thumbnail, ThumbnailLoader and the shell file icon in turn. Without such a file it
 * asks the hub for preview info and downloads the preview image, falling back to the default
 * bitmap. The small icon is always that fallback bitmap.
 */
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.BelrinorHubIntegration.HubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media.Imaging;
using CalsaVel.RaldaVo.FileExplorer;
using Microsoft.Win32;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class VegasHubFileIcon : IExplorerItemIcon
    {
        private string m_iconFilePath;

        private System.Windows.DataTemplate m_xamlIcon;

        private IContainer m_container;

        private IContentInfo GetContentInfo()
        {
            lock (this)
            {
                // Null when the structure is neither offline nor online; otherwise the first Main
                // content entry, or null if there is none.
                if (this.m_container.StructureLocation == Location.OffLine ||
                   this.m_container.StructureLocation == Location.OnLine)
                {
                    IEnumerable<IContentInfo> contentInfos = this.m_container.ContentInfo.Where(info => info.ContentType == ContentType.Main);
                    IContentInfo contentInfo = contentInfos.FirstOrDefault();
                    return contentInfo;
                }
                return null;
            }
        }

        private IContentInfo GetPreviewInfo()
        {
            lock (this)
            {
                if (this.m_container.StructureLocation == Location.OffLine ||
                    this.m_container.StructureLocation == Location.OnLine)
                {
                    // Same rule as GetContentInfo, but for the first Preview entry.
                    IEnumerable<IContentInfo> contentInfos = this.m_container.ContentInfo.Where(info => info.ContentType == ContentType.Preview);
                    IContentInfo contentInfo = contentInfos.FirstOrDefault();
                    return contentInfo;
                }
                return null;
            }
        }

        private string GetMimeType()
        {
            // The MIME type recorded on the Main content wins; the extension lookup runs only when
            // that is null.
            string mimetype = this.GetContentInfo()?.MimeType;
            if (mimetype == null)
            {
                mimetype = GetMimeType(m_container.Name);
            }
            return mimetype;
        }

        private string GetMimeType(string filename)
        {
            // Kept when the extension has no registry key or the key holds neither value name.
            string mime = "application/unknown";
            // Lower-casing makes "clip.MP4" look up ".mp4" under HKEY_CLASSES_ROOT.
            string ext = System.IO.Path.GetExtension(filename).ToLower();

            RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            // "ContentType" is checked before "Content Type"; the first present value is used.
            if (regKey != null && regKey.GetValue("ContentType") != null)
            {
                mime = regKey.GetValue("ContentType").ToString();
            }
            else if (regKey != null && regKey.GetValue("Content Type") != null)
            {
                mime = regKey.GetValue("Content Type").ToString();
            }
            return mime;
        }

        private string GetDefaultIconFromExtension(string filename)
        {
            string ext = System.IO.Path.GetExtension(filename).ToLower();
            // Contains, not equality, so any extension holding ".veg", such as ".veg" or ".vegx",
            // gets this thumbnail.
            if (ext.Contains(".veg")) return "Images/thumb_veg.png";
            return "Images/thumb_unknown.png";
        }

        private string GetDefaultIcon()
        {
            string iconPath = "Images/thumb_unknown.png";

            var mimetype = GetMimeType();
            // A generic application/ type is replaced by the registry lookup on the name; e.g.
            // content reporting application/octet-stream for song.mp3 becomes audio/mpeg if the
            // registry lists that.
            if (string.IsNullOrEmpty(mimetype) || mimetype.Contains("application/")) { mimetype = GetMimeType(this.m_container.Name); }

            // Checked in order audio, video, image; an application/ type falls to the extension
            // test, and any other type keeps the unknown thumbnail.
            if (mimetype.Contains("audio/")) iconPath = "Images/thumb_audio.png";
            else if (mimetype.Contains("video/")) iconPath = "Images/thumb_video.png";
            else if (mimetype.Contains("image/")) iconPath = "Images/thumb_image.png";
            else if (mimetype.Contains("application/")) iconPath = GetDefaultIconFromExtension(this.m_container.Name);

            return iconPath;
        }

        public VegasHubFileIcon(IContainer container)
        {
            m_container = container;
            // The fallback path is computed once here and never refreshed.
            m_iconFilePath = GetDefaultIcon();
            m_xamlIcon = ExplorerUserControl.Windows.Explorer.Resources["ic_file"] as System.Windows.DataTemplate;
        }

        System.Windows.Media.Imaging.BitmapSource IExplorerItemIcon.GetDefaultIconLarge()
        {
            System.Uri iconLargeUri = new System.Uri(m_iconFilePath, System.UriKind.Relative);
            return new System.Windows.Media.Imaging.BitmapImage(iconLargeUri);
        }

        private System.Windows.Media.Imaging.BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bm)
        {
            try
            {
                System.IO.MemoryStream memory = new System.IO.MemoryStream();
                // Re-encoding as PNG gives BitmapFrame a stream it can decode.
                bm.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // The stream must be rewound after saving, or BitmapFrame would read from its end.
                memory.Seek(0, System.IO.SeekOrigin.Begin);

                System.Windows.Media.Imaging.BitmapFrame bitmap = System.Windows.Media.Imaging.BitmapFrame.Create(memory);
                // Freezing makes the frame usable from threads other than the one that built it.
                bitmap.Freeze();

                return bitmap;
            } catch
            {
                // Null tells the caller to move on to the next thumbnail source.
                return null;
            }
        }

        private System.Windows.Media.Imaging.BitmapSource RequestThumbnail(string filename)
        {
            try
            {
                // 512 by 288 is a 16:9 box, since 512 / 288 = 16 / 9.
                System.Drawing.Size _size = new System.Drawing.Size(512, 288);
                System.Drawing.Bitmap thumbnail = ThumbnailLoader.RequestThumbnail(filename, _size, -1);
                if (thumbnail != null)
                {
                    return this.BitmapToBitmapSource(thumbnail);
                }
            }
            catch
            {
            }
            return null;
        }

        private System.Windows.Media.Imaging.BitmapSource LoadThumbnailFromSource(string filename)
        {
            // An empty or null name skips every loader and returns the default bitmap.
            if (string.IsNullOrEmpty(filename)) return ((CalsaVel.RaldaVo.FileExplorer.IExplorerItemIcon)this).GetDefaultIconLarge();

            System.Windows.Media.Imaging.BitmapSource bitmap = null;
            try
            {
                // Sources are tried in order; an exception from any of them ends the chain and
                // leads to the default bitmap.
                bitmap = CalsaVel.RaldaVo.FileExplorer.FileIconsLoader.LoadFileThumbnail(filename);
                if (bitmap == null)
                {
                    bitmap = this.RequestThumbnail(filename);
                    if (bitmap == null)
                    {
                        bitmap = CalsaVel.RaldaVo.FileExplorer.FileIconsLoader.LoadFileIcon(filename);
                    }
                }
            }
            catch
            {
            }
            // The default fallback means this method does not return null.
            return bitmap ?? ((CalsaVel.RaldaVo.FileExplorer.IExplorerItemIcon)this).GetDefaultIconLarge();
        }

        private void LoadOnlinePreview(Action<System.Windows.Media.Imaging.BitmapSource> completed)
        {
            Action<IPreviewInfo> getPreviewInfoCompleted = new Action<IPreviewInfo>(previewInfo =>
            {
                // A null previewInfo passes a null URL, which makes the download fail so the
                // callback receives the default bitmap.
                LoadBitmapSourceFromWebAsync(previewInfo?.Uri, completed);
            });

            this.GetPreviewInfoAsync(getPreviewInfoCompleted);
        }

        void IExplorerItemIcon.LoadIconLarge(System.Action<System.Windows.Media.Imaging.BitmapSource> completed)
        {
            var contenInfo = GetContentInfo();

            // File.Exists returns false for a null Uri. Because LoadThumbnailFromSource falls back
            // to the default bitmap, the online preview is reached only when this test fails.
            if ((contenInfo?.ContentLocation == Location.OnLine ||
                contenInfo?.ContentLocation == Location.OffLine) && 
                System.IO.File.Exists(contenInfo?.Uri))
            {
                var bitmap = LoadThumbnailFromSource(contenInfo?.Uri);
                if (bitmap != null)
                {
                    completed(bitmap);
                    return;
                }
            }
            LoadOnlinePreview(completed);
        }

        /// <summary>
        /// Gets the preview info for the container from the server
        /// </summary>
        public async void GetPreviewInfoAsync(Action<IPreviewInfo> completed)
        {
            IPreviewInfo previewInfo = null;
            try
            {
                // A failed request leaves previewInfo null; the callback is still invoked once
                // either way.
                previewInfo = await HubIntegration.PreviewInfoConnector.Get(this.m_container.ContainerId);
            }
            catch (Exception)
            {
            }
            completed(previewInfo);
        }

        /// <summary>
        /// async void, so callers cannot await it; the result arrives only through completed,
        /// exactly once.
        /// </summary>
        public async void LoadBitmapSourceFromWebAsync(string url, Action<System.Windows.Media.Imaging.BitmapSource> completed)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    byte[] bytes;
                    byte[] buffer = await webClient.DownloadDataTaskAsync(url);
                    bytes = buffer;
                    using (MemoryStream memoryStream = new MemoryStream(bytes))
                    {
                        System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                        image.BeginInit();
                        // OnLoad decodes the pixels during EndInit, so the image stays valid after
                        // the using block disposes the stream.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = memoryStream;
                        image.EndInit();
                        // Frozen so the image can be handed to code on another thread.
                        image.Freeze();
                        completed(image);
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached after any download or decode exception, so completed always gets a bitmap.
            completed(((CalsaVel.RaldaVo.FileExplorer.IExplorerItemIcon)this).GetDefaultIconLarge());
        }

        void IExplorerItemIcon.LoadIconSmall(System.Action<System.Windows.Media.Imaging.BitmapSource> completed)
        {
            lock (this)
            {
                // The small icon never uses thumbnails or previews, only the type-based default
                // path.
                System.Uri uri = new System.Uri(m_iconFilePath, System.UriKind.Relative);
                System.Windows.Media.Imaging.BitmapImage iconSmall = new System.Windows.Media.Imaging.BitmapImage(uri);
                completed(iconSmall);
            }
        }

        System.Windows.DataTemplate CalsaVel.RaldaVo.FileExplorer.IExplorerItemIcon.GetXamlIcon()
        {
            return m_xamlIcon;
        }

        void CalsaVel.RaldaVo.FileExplorer.IExplorerItemIcon.ClearPendingThumbnailJobs()
        {
        }

    }
}

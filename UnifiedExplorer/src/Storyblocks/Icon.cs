/*
 * Supplies an explorer item's icons: a default image from a packaged URI, a XAML template, and an
 * optional web thumbnail. For the large icon, LoadIconLarge reports the cached bitmap if there is
 * one. Otherwise it first reports the default icon, then downloads the thumbnail and turns it into
 * a frozen BitmapSource that fits within 256x144. It caches that bitmap and reports it a second
 * time, so the callback can run twice for one call. Any failure while loading the thumbnail is
 * swallowed, and the default icon stays as the result.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Net.Http;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    class Icon : IExplorerItemIcon
    {
        private System.Windows.DataTemplate _xamlIcon = null;
        private Uri _iconUri = null;
        private string _thumbnailUrl = null;
        private BitmapSource _bitmapSource = null;
        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap returns, since garbage collection
        /// does not release it.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Guards the reads of _bitmapSource and its replacement by the downloaded thumbnail.
        /// </summary>
        private object _bitmapSourceLock = new object();
        private readonly BitmapSizeOptions _thumbnailSize = BitmapSizeOptions.FromWidthAndHeight(256, 144);

        public Icon(System.Windows.DataTemplate xamlIcon, Uri iconUri, string thumbnailUrl)
        {
            _xamlIcon = xamlIcon;
            _iconUri = iconUri;
            _thumbnailUrl = thumbnailUrl;
        }

        public void ClearPendingThumbnailJobs() { }

        BitmapSource IExplorerItemIcon.GetDefaultIconLarge()
        {
            return new BitmapImage(_iconUri);
        }

        private Action<BitmapSource> CompletedIconLargeLoaded { get; set; }
        async void IExplorerItemIcon.LoadIconLarge(Action<BitmapSource> completed)
        {
            bool alreadyAvailable = false;
            lock (_bitmapSourceLock)
            {
                alreadyAvailable = _bitmapSource != null;
            }

            // Cached path: the callback runs synchronously with no download.
            if (alreadyAvailable)
            {
                completed(_bitmapSource);
                return;
            }

            // The default icon is reported at once and also stored as the cache, so any later call
            // sees a non-null bitmap and returns without starting another download.
            _bitmapSource = ((IExplorerItemIcon)this).GetDefaultIconLarge();
            completed(_bitmapSource);

            if (!string.IsNullOrEmpty(_thumbnailUrl))
            {
                try
                {
                    var client = new HttpClient();
                    using (var stream = await client.GetStreamAsync(_thumbnailUrl))
                    {
                        using (var bitmap = new Bitmap(stream))
                        {
                            lock (_bitmapSourceLock)
                            {
                                var hBitmap = IntPtr.Zero;
                                try
                                {
                                    hBitmap = bitmap.GetHbitmap();

                                    // keep ratio -> make bounding box fit into 256x144 (16:9)
                                    int thumbnailWidthTargetSize = 256;
                                    int thumbnailHeightTargetSize = 144;
                                    // Fits by aspect ratio with integer division: 1920x800 (ratio
                                    // 2.4, wider than 16:9) keeps width 256 and gets height
                                    // 800*256/1920 = 106; 640x480 (1.33) keeps height 144 and gets
                                    // width 640*144/480 = 192.
                                    if (bitmap.Width / (float)bitmap.Height > 16.0f/9.0f)
                                    {
                                        thumbnailHeightTargetSize = bitmap.Height * thumbnailWidthTargetSize / bitmap.Width;
                                    }
                                    else
                                    {
                                        thumbnailWidthTargetSize = bitmap.Width * thumbnailHeightTargetSize / bitmap.Height;
                                    }

                                    _bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                        IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(thumbnailWidthTargetSize, thumbnailHeightTargetSize));
                                    // Freezing makes the bitmap read-only and usable from threads
                                    // other than the one that created it.
                                    _bitmapSource.Freeze();
                                }
                                finally
                                {
                                    // Runs even if the conversion throws, so the GDI handle is
                                    // released in every case.
                                    if (hBitmap != IntPtr.Zero)
                                        DeleteObject(hBitmap);
                                }
                            }
                        }
                    }

                    // Second report of the same call, this time with the thumbnail; it runs after
                    // the await.
                    completed(_bitmapSource);
                }
                catch
                {
                }
            }
        }

        private Action<BitmapSource> CompletedIconSmallLoaded { get; set; }
        void IExplorerItemIcon.LoadIconSmall(Action<BitmapSource> completed)
        {
            // Builds a new BitmapImage from the packaged URI on every call and never uses the
            // thumbnail; the callback runs synchronously.
            lock (this)
            {
                var bitmapImage = new BitmapImage(_iconUri);
                completed(bitmapImage);
            }
        }

        System.Windows.DataTemplate IExplorerItemIcon.GetXamlIcon()
        {
            return _xamlIcon;
        }
    }
}

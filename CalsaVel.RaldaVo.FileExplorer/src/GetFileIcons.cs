/*
 * Turns file paths into shell icons and thumbnails, mainly as frozen WPF BitmapSource images, with
 * a parallel System.Drawing Bitmap path. Small icons and null names go through GetIconIndex, which
 * asks the shell for a system image list index and caches it per lowercased path. The icon is then
 * read from the small system image list, with a per-index cache. Large requests with a name go to
 * GetShellObjectIcon, trying a thumbnail before a plain icon. Callers can queue requests on one
 * shared worker thread; each WorkItem runs GetIcon and posts the result through UIDispatcher. Quit
 * stops the worker and sets the caches to null, so it has to come after all other use.
 */
using System;
using System.Drawing;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using System.Windows.Threading;

namespace CalsaVel.RaldaVo.FileExplorer
{
    public class GetFileIcons
    {
        /// <summary>
        /// Small System.Drawing icons keyed by system image list index, so every file type sharing
        /// an index shares one Bitmap; BitmapToBitmapSource also locks on this object.
        /// </summary>
        private static Dictionary<int, Bitmap> smallIconCache = new Dictionary<int, Bitmap>();
        /// <summary>
        /// Maps a lowercased path, or ":NULL:" for a null or empty name, to its system image list
        /// index, so paths differing only in case share one entry.
        /// </summary>
        private static Dictionary<string, int> m_IconIndexCache = new Dictionary<string, int>();

        /// <summary>
        /// One worker shared by every caller; AddWorkItem, ClearWorkItems and Quit all act on it.
        /// </summary>
        private static SimpleWorkerThread WorkerThread = new SimpleWorkerThread();
        /// <summary>
        /// The application has to set this; while it is null, work items still load their image but
        /// never run the callback.
        /// </summary>
        public static System.Windows.Threading.Dispatcher UIDispatcher = null;
        /// <summary>
        /// WPF counterpart of smallIconCache; the stored sources are frozen, so they can be handed
        /// to any thread.
        /// </summary>
        static Dictionary<int, BitmapSource> smallIconCacheBitmapSource = new Dictionary<int, BitmapSource>();

        /// <summary>
        /// Asks SHGetFileInfo for an icon handle with the Icon flag plus LargeIcon or SmallIcon,
        /// then converts that handle to a Bitmap.
        /// </summary>
        private static Bitmap GetIconBitmap_simple(string filename, bool large)
        {
            Win32.SHFILEINFO shfi = new Win32.SHFILEINFO();
            Win32.SHGFI flags = (large) ? Win32.SHGFI.Icon | Win32.SHGFI.LargeIcon : Win32.SHGFI.Icon | Win32.SHGFI.SmallIcon;
            IntPtr retval = Win32.SHGetFileInfo(filename,
                                        0,
                                        ref shfi,
                                        (uint)Marshal.SizeOf(shfi),
                                        (uint)flags);
            Icon ico = Icon.FromHandle(shfi.hIcon);
            return ico.ToBitmap();
        }

        /// <summary>
        /// Returns null when ImageList_GetIcon gives back no icon handle for the index.
        /// </summary>
        public static Bitmap GetIconBitmapFromImageList(IntPtr himl, int iIcon)
        {
            IntPtr hIcon = Win32.ImageList_GetIcon(himl, iIcon, 0);
            if (hIcon == IntPtr.Zero)
                return null;
            Icon ico = Icon.FromHandle(hIcon);
            return ico.ToBitmap();
        }

        /// <summary>
        /// A large request reads the jumbo list (SHIL_JUMBO), not the ordinary large list; small
        /// reads SHIL_SMALL.
        /// </summary>
        private static Bitmap GetIconBitmapFromSystemImageList(bool large, int iIcon)
        {
            Guid iidImageList = Win32.IID_ISystemImageList;
            IntPtr hSysImgList;
            Win32.SHGetImageList(large ? Win32.SHIL_JUMBO : Win32.SHIL_SMALL,
                ref iidImageList,
                out hSysImgList);

            return GetIconBitmapFromImageList(hSysImgList, iIcon);
        }
        private static Bitmap GetIconBitmap_imagelistcached(int iIcon)
        {
            // The lookup and the store are locked separately, so the slow shell call runs outside
            // the lock. Two threads may both build a Bitmap for the same index. The re-check below
            // keeps the first one stored, and the other thread returns its own copy.
            lock (smallIconCache)
            {
                if (smallIconCache.ContainsKey(iIcon))
                {
                    return smallIconCache[iIcon];
                }
            }
            Bitmap bmp = GetIconBitmapFromSystemImageList(false, iIcon);

            lock (smallIconCache)
            {
                if (!smallIconCache.ContainsKey(iIcon))
                    smallIconCache[iIcon] = bmp;
            }
            return bmp;
        }
        private static int GetIconIndex(string filename)
        {
            int nIconIndex = 0;
            lock (m_IconIndexCache)
            {
                // Forms the cache key: "C:\A.TXT" and "c:\a.txt" both become "c:\a.txt".
                string key = (string.IsNullOrEmpty(filename)) ? ":NULL:" : filename.ToLower();
                if (m_IconIndexCache.ContainsKey(key))
                    nIconIndex = m_IconIndexCache[key];
                else
                {
                    Win32.SHFILEINFO shfi = new Win32.SHFILEINFO();
                    Win32.SHGFI flags = Win32.SHGFI.SysIconIndex;
                    // SysIconIndex asks only for the index, not an icon handle; the call stays
                    // inside the lock, so concurrent lookups run one at a time.
                    Win32.SHGetFileInfo(filename,
                                                0,
                                                ref shfi,
                                                (uint)Marshal.SizeOf(typeof(Win32.SHFILEINFO)),
                                                (uint)flags);
                    nIconIndex = (shfi.iIcon);
                    m_IconIndexCache[key] = nIconIndex;
                }
            }
            return nIconIndex;
        }
        /// <summary>
        /// Only small icons are cached by index; every large request fetches the jumbo icon again.
        /// </summary>
        private static Bitmap GetIconBitmap_imagelist(string filename, bool large)
        {
            int nIconIndex = GetIconIndex(filename);

            if (large)
            {
                return (GetIconBitmapFromSystemImageList(true, nIconIndex));
            }
            else
                return GetIconBitmap_imagelistcached(nIconIndex);
        }


        /// <summary>
        /// A null name or a small request uses the system image list. A large request with a name
        /// tries a shell thumbnail and, if that throws, retries as icon-only.
        /// </summary>
        private static Bitmap GetIconBitmap(string filename, bool large)
        {
            if (filename == null || !large)
            {
                return GetIconBitmap_imagelist(filename, large);
            }
           
            if (large)
            {
                Bitmap bmp = null;

                try
                {
                    bmp = GetShellObjectIcon.GetBitmap(filename, GetShellObjectIcon.ShellThumbnailFormatOption.ThumbnailOnly);
                }
                catch
                {
                    bmp = GetShellObjectIcon.GetBitmap(filename, GetShellObjectIcon.ShellThumbnailFormatOption.IconOnly);
                }
                return bmp;
            }
            else
                return GetIconBitmap_imagelist(filename, large);
        }

        public static BitmapSource GetIconBitmapSourceFromImageList(IntPtr himl, int iIcon)
        {
            IntPtr hIcon = Win32.ImageList_GetIcon(himl, iIcon, 0);
            if (hIcon == IntPtr.Zero)
                return null;
            // The icon handle is destroyed only after the BitmapSource has been built and frozen.
            BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(hIcon,
                                                                       System.Windows.Int32Rect.Empty,
                                                                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            Win32.DestroyIcon(hIcon);
            return source;
        }

        private static BitmapSource GetIconBitmapSourceFromSystemImageList(bool large, int iIcon)
        {
            Guid iidImageList = Win32.IID_ISystemImageList;
            IntPtr hSysImgList;
            Win32.SHGetImageList(large ? Win32.SHIL_JUMBO : Win32.SHIL_SMALL,
                ref iidImageList,
                out hSysImgList);

            return GetIconBitmapSourceFromImageList(hSysImgList, iIcon);
        }

        /// <summary>
        /// Unlike the Bitmap version, the second lock overwrites without re-checking, so the last
        /// thread to finish wins; a null result is cached too.
        /// </summary>
        private static BitmapSource GetIconBitmapSource_imagelistcached(int iIcon)
        {
            lock (smallIconCacheBitmapSource)
            {
                if (smallIconCacheBitmapSource.ContainsKey(iIcon))
                {
                    return smallIconCacheBitmapSource[iIcon];
                }
            }
            BitmapSource bmp = GetIconBitmapSourceFromSystemImageList(false, iIcon);

            lock (smallIconCacheBitmapSource)
            {
                smallIconCacheBitmapSource[iIcon] = bmp;
            }
            return bmp;
        }
        private static BitmapSource GetIconBitmapSource_imagelist(string filename, bool large)
        {
            int nIconIndex = GetIconIndex(filename);

            if (large)
            {
                return (GetIconBitmapSourceFromSystemImageList(true, nIconIndex));
            }
            else
                return GetIconBitmapSource_imagelistcached(nIconIndex);
        }
        /// <summary>
        /// Same routing as GetIconBitmap, but a null thumbnail also falls back to icon-only, and
        /// any exception is swallowed, so the result may be null.
        /// </summary>
        private static BitmapSource GetIconBitmapSource(string filename, bool large)
        {
            if (filename == null || !large)
            {
                return GetIconBitmapSource_imagelist(filename, large);
            }

            if (large)
            {
                BitmapSource bmp = null;

                try
                {
                    bmp = GetShellObjectIcon.GetBitmapSourceQuiet(filename, GetShellObjectIcon.ShellThumbnailFormatOption.ThumbnailOnly);
                    if (bmp == null)
                        bmp = GetShellObjectIcon.GetBitmapSourceQuiet(filename, GetShellObjectIcon.ShellThumbnailFormatOption.IconOnly);
                }
                catch
                {
                }
                return bmp;
            }
            else
                return GetIconBitmapSource_imagelist(filename, large);

        }

        /// <summary>
        /// A null name becomes an empty string before the shell call; any failure returns null
        /// rather than throwing.
        /// </summary>
        public static BitmapSource GetFileThumbnailOnlyBitmapSource(string filename)
        {
            BitmapSource bmp = null;
            if (filename == null)
                filename = string.Empty;
            try
            {
                bmp = GetShellObjectIcon.GetBitmapSourceQuiet(filename, GetShellObjectIcon.ShellThumbnailFormatOption.ThumbnailOnly);
            }
            catch
            {
            }
            return bmp;
        }
        /// <summary>
        /// Same handling as the thumbnail-only method, but asks the shell for the icon only.
        /// </summary>
        public static BitmapSource GetFileIconOnlyBitmapSource(string filename)
        {
            BitmapSource bmp = null;
            if (filename == null)
                filename = string.Empty;
            try
            {
                bmp = GetShellObjectIcon.GetBitmapSourceQuiet(filename, GetShellObjectIcon.ShellThumbnailFormatOption.IconOnly);
            }
            catch
            {
            }
            return bmp;
        }

        /// <summary>
        /// Encodes the Bitmap as PNG into memory, rewinds the stream and decodes it as a frozen
        /// BitmapFrame. The work runs under the smallIconCache lock, and any exception, including a
        /// null bitmap, yields null.
        /// </summary>
        public static BitmapSource BitmapToBitmapSource(Bitmap bm)
        {
            BitmapFrame bms = null;

            try
            {
                lock (smallIconCache)
                {
                    MemoryStream imageMemoryStream;
                    imageMemoryStream = new MemoryStream();
                    bm.Save(imageMemoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    imageMemoryStream.Seek(0, SeekOrigin.Begin);

                    bms = BitmapFrame.Create(imageMemoryStream);
                    bms.Freeze();
                    return bms;
                }
            }
            catch
            {
                return null;
            }
        }



        /// <summary>
        /// Synchronous public entry point; it runs the same routing as GetIconBitmapSource on the
        /// caller's thread.
        /// </summary>
        public static BitmapSource GetIcon(string filename, bool large)
        {
            return GetIconBitmapSource(filename, large);
        }

        /// <summary>
        /// Queues an asynchronous load; the callback arrives later on the UIDispatcher thread, if
        /// one is set.
        /// </summary>
        public static void AddWorkItem(string filename, bool large, IconLoaded completed)
        {
            WorkItem item = new WorkItem(filename, large, completed);
            WorkerThread.AddWorkItem(item);
        }

        public static void ClearWorkItems()
        {
            WorkerThread.ClearWorkItems();
        }

        /// <summary>
        /// The worker is stopped first, so no queued item touches the caches while they are
        /// cleared.
        /// </summary>
        public static void Quit()
        {
            WorkerThread.Quit();

            if (smallIconCache != null)
            {
                // Only the Bitmap cache is disposed entry by entry; BitmapSource objects have no
                // Dispose, so that cache is just cleared.
                foreach (int nIconIndex in smallIconCache.Keys)
                {
                    if (smallIconCache[nIconIndex] != null)
                        smallIconCache[nIconIndex].Dispose();
                }
                smallIconCache.Clear();
                smallIconCache = null;
            }

            if (smallIconCacheBitmapSource != null)
                smallIconCacheBitmapSource.Clear();
            smallIconCacheBitmapSource = null;

            if (m_IconIndexCache != null)
                m_IconIndexCache.Clear();
            m_IconIndexCache = null;

            UIDispatcher = null;
        }

        /// <summary>
        /// Receives the requested path and the loaded image, which may be null when the shell gave
        /// nothing back.
        /// </summary>
        public delegate void IconLoaded(string filename, BitmapSource img);

        private class WorkItem : SimpleWorkItem
        {
            IconLoaded Finished;
            BitmapSource Image;
            string FileName;
            bool Large;

            public WorkItem(string filename, bool large, IconLoaded callback)
            {
                FileName = filename;
                Finished = callback;
                Large = large;
            }

            /// <summary>
            /// Runs on the worker thread. BeginInvoke posts the callback without waiting, so the
            /// worker moves on to the next item while the UI thread handles this one.
            /// </summary>
            public override void DoIt()
            {
                Image = GetFileIcons.GetIcon(FileName, Large);

                if (Finished != null && UIDispatcher != null)
                {
                    UIDispatcher.BeginInvoke(Finished, FileName, Image);
                }
            }
        }
    }
}

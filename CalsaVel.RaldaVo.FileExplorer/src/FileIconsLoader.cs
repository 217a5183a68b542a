using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// Background file icon loader for the file explorer.
    /// </summary>
    public class FileIconsLoader
    {
        /// <summary>
        /// Half the logical processors, but at least one, so a single-core machine still gets a
        /// worker.
        /// </summary>
        private SimpleWorkerThreadPool WorkerThreadPool = new SimpleWorkerThreadPool(
                Math.Max(1, Environment.ProcessorCount / 2), "FileExplorer Icons Worker");

        public Dispatcher UIDispatcher = null;

        /// <summary>
        /// Loads an icon from and image list.
        /// </summary>
        /// <param name="himl">Handle to the image list.</param>
        /// <param name="iIcon">Zero based index in the image list.</param>
        /// <returns>Returns a Bitmap object.</returns>
        public static System.Drawing.Bitmap GetIconBitmapFromImageList(IntPtr himl, int iIcon)
        {
            // Get icon from image list
            IntPtr hIcon = Win32.ImageList_GetIcon(himl, iIcon, Win32.ILD.NORMAL);
            if (hIcon == IntPtr.Zero)
            {
                return null;
            }

            // Load icon (w/o copying it)
            System.Drawing.Icon win32Icon = System.Drawing.Icon.FromHandle(hIcon);

            // ToBitmap copies the pixels, which is why the handle can be destroyed right after.
            System.Drawing.Bitmap bitmap = win32Icon.ToBitmap();

            // The bitmap holds its own copy, free the icon handle.
            Win32.DestroyIcon(hIcon);

            return bitmap;
        }

        // To improve performance we cache the icon indices as simple ints.
        private Dictionary<string, int> m_IconIndexCache = new Dictionary<string, int>();

        /// <summary>
        /// Maps a file name to its index in the system image list, caching per lower-cased name; a
        /// null or empty name shares the ":NULL:" key.
        /// </summary>
        private int GetIconIndex(string filename)
        {
            int iIcon = 0;
            // The whole shell lookup runs under the lock, so worker threads asking for icons wait
            // on each other here.
            lock (m_IconIndexCache)
            {
                // use lower case name, system is case insensitive.
                string canonicalName = (string.IsNullOrEmpty(filename) ? ":NULL:" : filename.ToLower());
                if (!m_IconIndexCache.ContainsKey(canonicalName))
                {
                    // Not cached, load from Windows
                    Win32.SHFILEINFO shInfo = new Win32.SHFILEINFO();
                    Win32.SHGFI flags = Win32.SHGFI.SysIconIndex;

                    Win32.SHGetFileInfo(filename,
                        0,                  //file attributes = 0 (normal)
                        ref shInfo,
                        (uint)Marshal.SizeOf(shInfo),
                        (uint)flags);

                    iIcon = shInfo.iIcon;

                    // Store in index cache
                    m_IconIndexCache[canonicalName] = iIcon;
                }
                else
                {
                    // Get from cache
                    iIcon = m_IconIndexCache[canonicalName];
                }
            }
            return iIcon;
        }


        /// <summary>
        /// Loads an icon from image list and converts it to a BitmapSource
        /// which can be displayed by image controls.
        /// </summary>
        /// <param name="himl">Handle of image list</param>
        /// <param name="iIcon">Index of icon in image list.</param>
        /// <returns>Returns a BitmapSource object or null if something goes wrong.</returns>
        public static BitmapSource GetIconFromImageList(IntPtr himl, int iIcon)
        {
            // Get image from image list
            IntPtr hIcon = Win32.ImageList_GetIcon(himl, iIcon, Win32.ILD.NORMAL);
            if (hIcon == IntPtr.Zero)
            {
                return null;
            }

            BitmapSource bsource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon,
                    Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // Freezing lets the image built on a worker thread be used on the UI thread.
            bsource.Freeze();

            // The bitmap source holds its own copy, free the icon handle.
            Win32.DestroyIcon(hIcon);

            return bsource;
        }

        /// <summary>
        /// Retrieves a small icon of 16x16 pixels from one of 4 system image lists.
        /// </summary>
        /// <param name="systemImageListId">
        /// ID of system image list, usually 1 (SHIL_SMALL) in our case.
        /// </param>
        /// <param name="iIcon">Index of icon in the image list.</param>
        /// <returns>A bitmap source or null (the latter will probaly never happen).</returns>
        private static BitmapSource RequestSmallIconFromSystemCache(int systemImageListId, int iIcon)
        {
            // SHGetImageList needs the interface id by reference, hence the local copy of the
            // field.
            Guid iidISystemImageList = Win32.IID_ISystemImageList;

            // Retrieve handle to system image list (cached by Windows).
            Win32.SHGetImageList(systemImageListId, ref iidISystemImageList, out IntPtr handle);

            // Load icon from image list and convert it into a bitmap image.
            return GetIconFromImageList(handle, iIcon);
        }

        /// <summary>
        /// Caches BitmapSource instances of small icons. Used to optimize scrolling performance.
        /// </summary>
        private Dictionary<int, BitmapSource> m_smallIconBitmapSourceCache =
            new Dictionary<int, BitmapSource>();

        /// <summary>
        /// Small icon loader and image cache.
        /// </summary>
        /// <param name="iIcon">Icon index.</param>
        /// <returns>BitmapSource of the icon requested.</returns>
        private BitmapSource RequestCachedSmallIcon(int iIcon)
        {
            // The lock is released during the load, so two threads may both build the same icon;
            // the later write simply replaces the earlier one.
            lock (m_smallIconBitmapSourceCache)
            {
                if (m_smallIconBitmapSourceCache.ContainsKey(iIcon))
                {
                    return m_smallIconBitmapSourceCache[iIcon];
                }
            }

            // The small list matches the cache of 16x16 icons.
            BitmapSource bm = RequestSmallIconFromSystemCache(Win32.SHIL_SMALL, iIcon);

            lock (m_smallIconBitmapSourceCache)
            {
                m_smallIconBitmapSourceCache[iIcon] = bm;
            }

            return bm;
        }


        /// <summary>
        /// Null becomes an empty string before the shell call; exceptions yield null instead of
        /// propagating.
        /// </summary>
        private static BitmapSource LoadFileBitmapSourceFromShellObject(string filename, GetShellObjectIcon.ShellThumbnailFormatOption formatOption)
        {
            BitmapSource img = null;
            if (filename == null)
                filename = string.Empty;
            try
            {
                 img = GetShellObjectIcon.GetBitmapSourceQuiet(filename, formatOption);
            }
            catch
            {
                // We are not going to bother for this (shellise) cruft
            }
            return img;
        }


        public static BitmapSource LoadFileThumbnail(string filename)
        {
            return LoadFileBitmapSourceFromShellObject(filename, GetShellObjectIcon.ShellThumbnailFormatOption.ThumbnailOnly);
        }

        public static BitmapSource LoadFileIcon(string filename)
        {
            return LoadFileBitmapSourceFromShellObject(filename, GetShellObjectIcon.ShellThumbnailFormatOption.IconOnly);
        }

        public static BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bm)
        {
            try
            {
                // Round-tripping through PNG gives a frame independent of the GDI+ bitmap, and
                // freezing makes it usable across threads.
                var stream = new MemoryStream();
                bm.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Seek(0, SeekOrigin.Begin);
                BitmapFrame bitmapFrame = BitmapFrame.Create(stream);
                bitmapFrame.Freeze();
                return bitmapFrame;
            }
            catch
            {
                //Fails: type of image conflt 
                return null;
            }
        }

        public BitmapSource RequestSmallIcon(string filename)
        {
            int iIcon = GetIconIndex(filename);
            return RequestCachedSmallIcon(iIcon);
        }

        /// <summary>
        /// Requests larger icon (96x96 or shell thumbnail).
        /// </summary>
        /// <param name="filename">Full path to file.</param>
        /// <returns>BitmapSource icon object.</returns>
        public BitmapSource RequestBigIcon(string filename)
        {
            if (filename == null)
            {
                // Do a quick and dirty
                // NOTE: should never happen, IS here for safety
                int iIcon = GetIconIndex(filename);
                // The jumbo list is used as the large fallback when there is no file name.
                return RequestSmallIconFromSystemCache(Win32.SHIL_JUMBO, iIcon);
            }

            BitmapSource img = null;
            try
            {
                img = GetShellObjectIcon.GetBitmapSourceQuiet(filename, GetShellObjectIcon.ShellThumbnailFormatOption.ThumbnailOnly);
                // Falls back to the plain icon when the shell has no thumbnail for the file.
                if (img == null)
                {
                    img = GetShellObjectIcon.GetBitmapSourceQuiet(filename, GetShellObjectIcon.ShellThumbnailFormatOption.IconOnly);
                }
            }
            catch
            {
                // We are not going to bother for this (shellise) cruft
            }
            return img;
        }

        public delegate void IconLoaded(string filename, BitmapSource img);

        /// <summary>
        /// Runs on a pool thread; the callback is marshalled to the UI dispatcher and skipped if no
        /// dispatcher is set.
        /// </summary>
        private void DoLoadIcon(string filename, bool large, IconLoaded completed)
        {
            // Load icon
            BitmapSource img = large ? RequestBigIcon(filename) : RequestSmallIcon(filename);

            // Call completed, if we got a callback and an UI dispatcher.
            if (completed != null && UIDispatcher != null)
            {
                // BeginInvoke queues without waiting, so a result may arrive after Quit has
                // cleared the dispatcher field.
                UIDispatcher.BeginInvoke(completed, filename, img);
            }
        }


        public void AddWorkItem(string filename, bool large, IconLoaded completed)
        {
            WorkerThreadPool.AddWorkItem(() => DoLoadIcon(filename, large, completed));
        }

        /// <summary>
        /// Stops the workers first, then drops caches and dispatcher; the object cannot be used
        /// again since the pool is null.
        /// </summary>
        public void Quit()
        {
            WorkerThreadPool.Quit();
            WorkerThreadPool = null;
            
            m_smallIconBitmapSourceCache?.Clear();
            m_smallIconBitmapSourceCache = null;
            
            m_IconIndexCache?.Clear();
            m_IconIndexCache = null;

            UIDispatcher = null;
        }
    }
}

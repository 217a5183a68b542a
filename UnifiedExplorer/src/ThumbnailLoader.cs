/*
 * Produces thumbnails for the file system's GetFileThumbnail event. FS_GetFileThumbnail filters
 * out names without a usable extension, and LoadFileThumbnail skips non-previewable types and
 * directories. RequestThumbnail sizes the image with GetFileDimension and CalculateThumbnailSize,
 * then asks the host to render into a locked 32-bit bitmap.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using System.Drawing;
using System.Drawing.Imaging;
using CalsaVel.Vegas.UnifiedExplorer;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ThumbnailLoader
    {
        /// <summary>
        /// Holds the pixel size and the display aspect ratio. An instance with default values is
        /// invalid.
        /// </summary>
        public class FileDimension
        {
            public System.Drawing.Size size = Size.Empty;
            public double displayAspectRatio = 0;

            public bool IsValid
            {
                get
                {
                    return !(size == Size.Empty || 0 == displayAspectRatio);
                }
            }
        }

        private FileIconsLoader m_fileIconsLoader;

        public ThumbnailLoader(FileIconsLoader fileIconsLoader)
        {
            m_fileIconsLoader = fileIconsLoader;
        }

        /// <summary>
        /// Tries MediaInfo first and falls back to asking the host for the video resolution. If
        /// both fail, the returned dimension stays invalid.
        /// </summary>
        public static FileDimension GetFileDimension(string filename)
        {
            FileDimension dimension = new FileDimension();

            CalsaVel.RaldaVo.MediaInfo.MediaInfo mi = new CalsaVel.RaldaVo.MediaInfo.MediaInfo(filename);

            if ((mi.Width ?? 0) != 0 && (mi.Height ?? 0) != 0)
            {
                dimension.size = new Size(mi.Width ?? 0, mi.Height ?? 0);
                // When MediaInfo has no display aspect ratio, the pixel ratio is used; for
                // example, 2000 by 1000 gives 2.0.
                dimension.displayAspectRatio = mi.DisplayAspectRatio ?? ((double)mi.Width / (double)mi.Height);
                return dimension;
            }

            try
            {
                uint width = 0;
                uint height = 0;
                // COM and cast errors from the host are ignored, so the file simply gets no
                // dimension.
                ExplorerUserControl.Windows.Vegas.GetVideoResolution(filename, ref width, ref height);

                if (width != 0 && height != 0)
                {
                    dimension.size = new Size((int)width, (int)height);
                    dimension.displayAspectRatio = width / (double)height;
                }
            }
            catch (Exception ex) when (ex is COMException || ex is InvalidCastException)
            {
            }
            
            return dimension;
        }

        /// <summary>
        /// Shrinks the size to fit maxSize while keeping the display aspect ratio, and never
        /// enlarges it. With a 512 by 288 box, 2000x1000 at ratio 2.0 becomes 512x256. Portrait
        /// 1000x2000 at 0.5 first becomes 512x1024 and then 144x288.
        /// </summary>
        public static Size CalculateThumbnailSize(FileDimension fileDimension, Size maxSize)
        {
            if (!fileDimension.IsValid)
            {
                return Size.Empty;
            }
            Size size = fileDimension.size;
            if (size.Width > maxSize.Width)
            {
                size.Width = maxSize.Width;
                size.Height = (int)(size.Width / fileDimension.displayAspectRatio);
            }
            if (size.Height > maxSize.Height)
            {
                size.Height = maxSize.Height;
                size.Width = (int)(size.Height * fileDimension.displayAspectRatio);
            }

            return size;
        }

        public static Size CalculateThumbnailSize(string filename, Size maxSize)
        {
            FileDimension dimension = GetFileDimension(filename);
            return CalculateThumbnailSize(dimension, maxSize);
        }

        public static Bitmap RequestThumbnail(string filename, Size maxSize, long frame)
        {
            Bitmap bitmap = null;
            try
            {
                Size size = CalculateThumbnailSize(filename, maxSize);
                // An empty size means the file's dimension could not be determined.
                if (size == Size.Empty)
                {
                    return null;
                }

                System.Drawing.Imaging.PixelFormat format = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                bitmap = new Bitmap(size.Width, size.Height, format);
                Point empty = Point.Empty;
                Rectangle rect = new Rectangle(empty, size);
                BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, format);
                int hr;
                // The host writes pixels straight into the locked buffer at the computed size, and
                // a negative result code marks failure.
                ExplorerUserControl.Windows.Vegas.GetBestThumbForFile(filename, bitmapData.Scan0, size.Width, size.Height, out hr);
                bitmap.UnlockBits(bitmapData);

                if (hr < 0)
                {
                    bitmap = null;
                }
            }
            catch
            {
                bitmap = null;
            }
            return bitmap;
        }

        public void LoadFileThumbnail(FileSystem.GetFileThumbnailArgs args)
        {
            string ext = Path.GetExtension(args.FileName).ToLower();
            string[] noPreview = new string[]
            {
                ".txt",
                ".veg",
                ".acd",
                ".acd-zip",
                ".cda"
            };
            if (noPreview.Contains(ext))
            {
                return;
            }

            FileAttributes attr = File.GetAttributes(args.FileName);

            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                return;
            }

            try
            {
                // This is the largest allowed thumbnail box; the actual size keeps the file's
                // aspect ratio inside it.
                Size size = new Size(512, 288);

                Bitmap bmp = RequestThumbnail(args.FileName, size, -1);

                if (null != bmp)
                {
                    // Handled is set only when a bitmap was produced; otherwise the args are left
                    // untouched.
                    args.Image = FileIconsLoader.BitmapToBitmapSource(bmp);
                    args.Handled = true;
                }
            }
            catch
            {
            }
        }

        public void FS_GetFileThumbnail(object sender, FileSystem.GetFileThumbnailArgs args)
        {
            if (string.IsNullOrEmpty(args.FileName))
            {
                return;
            }

            string ext = Path.GetExtension(args.FileName).ToLower();

            if (string.IsNullOrEmpty(ext))
            {
                return;
            }

            // When the explorer has an extension list, only files with one of those extensions get
            // thumbnails. A null list lets every extension through.
            if (ExplorerUserControl.FileExtensions != null && !ExplorerUserControl.FileExtensions.Contains(ext))
            {
                return;
            }

            if (ext == ".lnk")
            {
                return;
            }

            LoadFileThumbnail(args);
        }
    }
}

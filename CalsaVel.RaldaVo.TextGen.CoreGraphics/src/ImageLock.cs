/*
 * Describes blocks of premultiplied BGRA pixels and moves them between byte and float forms. An
 * ImageLock either wraps memory someone else owns or, through the internal constructor, allocates
 * and owns zeroed memory that Dispose frees. ImageManager builds new owned locks and converts
 * between formats. It does this by reading any image into a packed float array (B, G, R, A per
 * pixel, 0..1) and writing that array into another image.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    public enum PixelFormat
    {
        /// <summary>Premultiplied BGRA, one byte a channel.</summary>
        PArgb32bpp,
        /// <summary>Premultiplied BGRA, one float (0..1) a channel.</summary>
        PArgbFloat
    }

    public enum ImageLockType
    {
        /// <summary>Read-only pixels owned by someone else; filters copy before writing.</summary>
        Locked,
        /// <summary>Pixels allocated by the ImageManager and owned by this lock.</summary>
        Allocated
    }

    /// <summary>
    /// A block of pixels in memory, rows Stride bytes apart from Scan0.
    /// </summary>
    public class ImageLock : IDisposable
    {
        private IntPtr scan0;
        /// <summary>
        /// True only for locks made by the internal constructor; Dispose frees memory only then.
        /// </summary>
        private readonly bool owned;

        public ImageLock(IntPtr scan0, int stride, int width, int height, PixelFormat format, ImageLockType lockType)
        {
            this.scan0 = scan0;
            Stride = stride;
            Width = width;
            Height = height;
            PixelFormat = format;
            LockType = lockType;
        }

        internal ImageLock(int width, int height, PixelFormat format)
            : this(IntPtr.Zero, width * BytesFor(format), width, height, format, ImageLockType.Allocated)
        {
            int size = Stride * height;
            scan0 = Marshal.AllocHGlobal(size);
            // AllocHGlobal does not clear memory, so a zero array is copied in to start every
            // pixel at transparent black.
            Marshal.Copy(new byte[size], 0, scan0, size);
            owned = true;
        }

        public IntPtr Scan0 { get { return scan0; } }
        public int Stride { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public PixelFormat PixelFormat { get; private set; }
        public ImageLockType LockType { get; private set; }
        public int BytesPerPixel { get { return BytesFor(PixelFormat); } }

        internal static int BytesFor(PixelFormat format)
        {
            // A float pixel is four 4-byte floats.
            return format == PixelFormat.PArgbFloat ? 16 : 4;
        }

        public void Dispose()
        {
            if (owned && scan0 != IntPtr.Zero)
                Marshal.FreeHGlobal(scan0);
            // Clearing the pointer makes a second Dispose do nothing.
            scan0 = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Makes, copies and converts ImageLocks.
    /// </summary>
    public class ImageManager
    {
        public static readonly ImageManager Instance = new ImageManager();

        public ImageLock GetFilledImageLock(int width, int height, PixelFormat format, Color color)
        {
            var image = new ImageLock(width, height, format);
            Composite.Fill(image, color);
            return image;
        }

        public ImageLock Clone(ImageLock source)
        {
            // Returns a new owned lock that the caller must dispose, even when the format is
            // unchanged.
            return Convert(source, source.PixelFormat);
        }

        public ImageLock Convert(ImageLock source, PixelFormat format)
        {
            var image = new ImageLock(source.Width, source.Height, format);
            WritePixels(image, ReadPixels(source));
            return image;
        }

        /// <summary>
        /// All pixels as B, G, R, A floats 0..1, row by row.
        /// </summary>
        internal static float[] ReadPixels(ImageLock image)
        {
            int w = image.Width * 4;
            var px = new float[w * image.Height];
            var row = new byte[w];
            for (int y = 0; y < image.Height; y++)
            {
                // Rows are found through Stride, so any padding beyond Width*4 channels is
                // skipped; the float array itself has no padding.
                IntPtr p = image.Scan0 + y * image.Stride;
                if (image.PixelFormat == PixelFormat.PArgbFloat)
                {
                    Marshal.Copy(p, px, y * w, w);
                    continue;
                }
                Marshal.Copy(p, row, 0, w);
                for (int i = 0; i < w; i++)
                    px[y * w + i] = row[i] / 255f;
            }
            return px;
        }

        internal static void WritePixels(ImageLock image, float[] px)
        {
            int w = image.Width * 4;
            var row = new byte[w];
            for (int y = 0; y < image.Height; y++)
            {
                IntPtr p = image.Scan0 + y * image.Stride;
                if (image.PixelFormat == PixelFormat.PArgbFloat)
                {
                    Marshal.Copy(px, y * w, p, w);
                    continue;
                }
                for (int i = 0; i < w; i++)
                    row[i] = (byte)Math.Round(Math.Max(0f, Math.Min(1f, px[y * w + i])) * 255f);
                Marshal.Copy(row, 0, p, w);
            }
        }
    }
}

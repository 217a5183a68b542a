/*
 * Wraps a native OpenCL image handle together with the width and height it was created with. All
 * calls go through CoreGraphics.Native.dll and take the shared context or command queue from
 * OpenCLContext.Instance. Pixel data enters from raw scanlines or a locked Bitmap. It leaves into
 * a caller buffer or into a new premultiplied 32-bit ARGB Bitmap, and both reads use the stored
 * dimensions. Dispose releases the handle and zeroes it, and the wrapper treats any handle given
 * to its constructor as its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    public class OpenCLImage : IDisposable
    {
		[DllImport("CoreGraphics.Native.dll")]
		private static extern UInt32 CopyOpenCLImageToMemory(IntPtr clContext, IntPtr clImage, IntPtr ptrSrc, Int32 cbSrc, Int32 width, Int32 height);
		[DllImport("CoreGraphics.Native.dll")]
		private static extern IntPtr CreateCLImage(IntPtr clContext, Int32 width, Int32 height);
		[DllImport("CoreGraphics.Native.dll")]
		private static extern UInt32 CopyMemoryToOpenCLImage(IntPtr clImage, IntPtr clCommandQueue, IntPtr ptrSrc, Int32 cbSrc, Int32 width, Int32 height);
        [DllImport("CoreGraphics.Native.dll")]
        private static extern UInt32 FlipCopyMemoryToOpenCLImage(IntPtr clImage, IntPtr clCommandQueue, IntPtr clContext, IntPtr ptrSrc, Int32 cbSrc, Int32 width, Int32 height);
		[DllImport("CoreGraphics.Native.dll")]
		private static extern void ReleaseOpenCLImage(IntPtr clImage);

        public IntPtr clImage
        {
            get
            {
                return m_clImage;
            }
        }

        private int m_width;
        private int m_height;

        private IntPtr m_clImage = IntPtr.Zero;

        /// <summary>
        /// The handle passed here is released by Dispose. The stored width and height are later
        /// used for every read back and are not compared with the handle.
        /// </summary>
        public OpenCLImage(IntPtr clImage, int width, int height)
        {
            m_clImage = clImage;
            m_width = width;
            m_height = height;
        }

        public static OpenCLImage CreateNew(int width, int height)
        {
            IntPtr clImage = CreateCLImage(OpenCLContext.Instance.Context, width, height);
            return new OpenCLImage(clImage, width, height);
        }

        /// <summary>
        /// Creates a width by height image, then uploads the source rows into it through the
        /// command queue.
        /// </summary>
        public static OpenCLImage FromMemory(IntPtr scanSrc, int cbScanSrc, int width, int height)
        {
            IntPtr clImage = CreateCLImage(OpenCLContext.Instance.Context, width, height);
            CopyMemoryToOpenCLImage(clImage, OpenCLContext.Instance.CommandQueue, scanSrc, cbScanSrc, width, height);
            return new OpenCLImage(clImage, width, height);
        }

        /// <summary>
        /// The width and height passed here describe only the source. The stored dimensions stay as
        /// they were.
        /// </summary>
        public void CopyFromMemory(IntPtr scanSrc, int cbScanSrc, int width, int height)
        {
            CopyMemoryToOpenCLImage(m_clImage, OpenCLContext.Instance.CommandQueue, scanSrc, cbScanSrc, width, height);
        }
        
        /// <summary>
        /// Unlike CopyFromMemory, the native flip variant also receives the context along with the
        /// queue.
        /// </summary>
        public void FlipCopyFromMemory(IntPtr scanSrc, int cbScanSrc, int width, int height)
        {
            FlipCopyMemoryToOpenCLImage(m_clImage, OpenCLContext.Instance.CommandQueue, OpenCLContext.Instance.Context, scanSrc, cbScanSrc, width, height);
        }
        
        public void CopyFromMemory(System.Drawing.Bitmap src)
        {
            // Locks the whole bitmap read-only in its own pixel format. Its Stride is passed as
            // the byte-count argument, and the bits are unlocked after the copy returns.
            BitmapData srcData = src.LockBits(new System.Drawing.Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);	  
			CopyFromMemory(srcData.Scan0, srcData.Stride, srcData.Width, srcData.Height);
			src.UnlockBits(srcData);
        }

        /// <summary>
        /// The caller's buffer must hold m_height rows of stride bytes, since the stored size
        /// drives the copy.
        /// </summary>
        public void CopyToMemory(IntPtr scan0, int stride)
        {
            CopyOpenCLImageToMemory(OpenCLContext.Instance.Context, m_clImage, scan0, stride, m_width, m_height);
        }

        public System.Drawing.Bitmap CopyToMemory()
        {
            // Format32bppPArgb means the result is a premultiplied-alpha bitmap.
            Bitmap bmp = new Bitmap(m_width, m_height, PixelFormat.Format32bppPArgb);
            ImageLockMode writeMode = ImageLockMode.ReadWrite;
            BitmapData bits = bmp.LockBits(new System.Drawing.Rectangle(0, 0, m_width, m_height), writeMode, bmp.PixelFormat);
            CopyOpenCLImageToMemory(OpenCLContext.Instance.Context, m_clImage, bits.Scan0, bits.Stride, m_width, m_height);
            bmp.UnlockBits(bits);
            return bmp;
        }

        public void Dispose()
		{
			// Zeroing the handle makes a second Dispose do nothing.
			if (m_clImage != IntPtr.Zero )
			{
				ReleaseOpenCLImage(m_clImage);
				m_clImage = IntPtr.Zero;
			}
		}
    }
}

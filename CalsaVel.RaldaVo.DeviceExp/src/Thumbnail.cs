/*
 * One cached thumbnail of a clip: its size without border, its frame index and its image. The
 * image either comes from a video reader, which renders into a locked 32-bit bitmap, or is loaded,
 * saved and deleted through the cache primitives given at construction. Frame starts at 1; a Frame
 * of -1 makes GenerateImage ask the reader for its best frame and store that index.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Imaging;

using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Kernel;

using log4net;

namespace CalsaVel.RaldaVo.DeviceExp
{
	public class Thumbnail
	{
		private IThumbnailFileCachePrimatives m_primative;

		public Size Size;   // This size is the size of the cached thumb.  Should not include the border.
		public DeviceClip TheClip;
		public long Frame;
		public bool AutoDetected;

		public System.Drawing.Image Image;

		public Thumbnail(DeviceClip clip, Size size, IThumbnailFileCachePrimatives primative)
		{
			TheClip = clip;
			Size = size;
			Frame = 1;
			AutoDetected = false;
			Image = null;
			m_primative = primative;
		}

		public System.Drawing.Image GenerateImage(IVideoReader reader)
		{
			int actualFrame;

			ILog log = LogManager.GetLogger(GetType());
			log.Info("Thumbnail.GenerateImage trying to create thumbnail for " + TheClip.FilePath + " with size " + Size);

			// Create a bitmap of size and copy the image into it.
			int width = this.Size.Width;
			int height = this.Size.Height;

			PixelFormat pixelFormat = PixelFormat.Format32bppRgb;

			Bitmap tweenBM = new Bitmap(width, height, pixelFormat);
			Rectangle lockRectangle = new Rectangle(0, 0, width, height);
			// The reader writes pixels straight into the bitmap's memory through Scan0, so the
			// bits stay locked until both reader calls return.
			BitmapData bmpData = tweenBM.LockBits(lockRectangle, ImageLockMode.ReadWrite, pixelFormat);

			// A Frame of -1 means "let the reader choose"; the chosen index replaces it, so later
			// calls reuse that frame.
			if(Frame == -1)
			{
				long best;
				reader.GetBestThumb(out best, bmpData.Scan0, width, height, out actualFrame);
				Frame = best;
			}
			else
			{
				reader.GetThumbForIndex(Frame, bmpData.Scan0, width, height, out actualFrame);
			}

			// Keeps the reader reachable until the calls that write through the raw pointer have
			// returned.
			GC.KeepAlive(reader);

			tweenBM.UnlockBits(bmpData);

			Image = null;
			// A negative actualFrame means no frame was produced, so Image stays null and callers
			// see null.
			if(actualFrame >= 0)
			{
				Image = tweenBM;
			}
			return Image;
		}

		public System.Drawing.Image LoadImage()
		{
			System.DateTime dateTime;
			Image = m_primative.Load(this, out dateTime);
			return Image;
		}

		public void SaveImage()
		{
			m_primative.Save(this);
		}

		public void DeleteImage()
		{
			m_primative.Delete(this);
		}
	}
}

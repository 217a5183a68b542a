/*
 * Builds the thumbnail collection for one clip: the clip's aspect ratio picks a base width and
 * height, which are scaled so the longer side is 194 pixels, and the result becomes a single
 * Thumbnail wired to the shared cache primitives. If the scaled size can't be converted, the error
 * is logged and an empty collection is returned.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using log4net;

namespace CalsaVel.RaldaVo.DeviceExp
{
	public class ThumbThinker
	{
		private IThumbnailFileCachePrimatives m_primative;

		public ThumbThinker(IThumbnailFileCachePrimatives primative)
		{
			m_primative = primative;
		}

		public ThumbnailCollection GetShallowThumbnailCollection(DeviceClip theClip)
		{
			ThumbnailCollection tc = new ThumbnailCollection();

			int width = 160;
			int height = 90;

			// Aspect ratios other than the two listed keep the 160x90 default set above.
			switch (theClip.AspectRatio)
			{
				case DeviceClip.AspectRatioEnum.AR16x9:
					width = 160;
					height = 90;
					break;

				case DeviceClip.AspectRatioEnum.AR4x3:
					width = 200;
					height = 150;
					break;
			}

			Size base194 = Size.Empty;
			double scaleFactor = 1;
			try
			{
				if(width == 0 || height == 0)
				{
					base194.Width = base194.Height = 194;
				}
				else if(width >= height)
				{
					base194.Width = 194;
					// For 16x9, 160/194 gives about 0.8247, and 90 divided by that is about 109.1,
					// so the thumbnail is 194x109; Math.Max keeps each side at least 1.
					scaleFactor = (double) width / (double) base194.Width;
					base194.Height = Math.Max(1, Convert.ToInt32(height / scaleFactor));
				}
				else
				{
					base194.Height = 194;
					scaleFactor = (double) height / (double) base194.Height;
					base194.Width = Math.Max(1, Convert.ToInt32(width / scaleFactor));
				}

				Thumbnail thumb = new Thumbnail(theClip, base194, m_primative);
				tc.AddThumbnail(thumb);
			}
			catch (OverflowException oe)
			{
				ILog log = LogManager.GetLogger(GetType());
				log.Error("Overflow exception trying to figure out thumbnail size for " + theClip.FilePath + "  scaleFactor was " + scaleFactor, oe);

				tc = new ThumbnailCollection();
			}
			return tc;
		}
	}
}

using System;
using System.Drawing;
using System.Collections;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Thumbnails in the order they were added. GetLargest treats the last one added as the
	/// largest, so callers must add them smallest first.
	/// </summary>
	public class ThumbnailCollection: IEnumerable, IDisposable
	{
		private ArrayList m_Collection;

		public ThumbnailCollection()
		{
			m_Collection = new ArrayList();
		}

		public IEnumerator GetEnumerator()
		{
			return m_Collection.GetEnumerator();
		}

		/// <summary>
		/// Frees only the images. The thumbnails stay in the list with Image set to null, so they
		/// can be loaded again later.
		/// </summary>
		public void Dispose()
		{
			foreach(Thumbnail thumb in m_Collection)
			{
				if(thumb.Image != null)
				{
					thumb.Image.Dispose();
					thumb.Image = null;
				}
			}
		}

		// 
		// Get a thumbnail that is either the same size as desiredSize or larger.
		// Get the closest thumbnail.
		//
		public Thumbnail GetClosestSize(Size desiredSize)
		{
			Thumbnail result = null;
			// An empty collection gives null.
			if(m_Collection.Count > 0)
			{
				int closestFit = int.MaxValue;
				foreach(Thumbnail tn in m_Collection)
				{
					if(tn.Size.Width >= desiredSize.Width && tn.Size.Height >= desiredSize.Height)
					{
                        // criteria here isn't entirely accurate.   Consider 0-width by 100 height and a desired of 125x100
                        // that will currently have a "higher" fit than a 0-width 194-height, despite the fact that both have
                        // nothing to do with the requested size.
                        // not sure that ignoring dimensions  that aren't at all specified would be a Good Thing though.
                        int fit = (tn.Size.Width - desiredSize.Width) + (tn.Size.Height - desiredSize.Height);
						if(fit < closestFit)
						{
							closestFit = fit;
							result = tn;
						}
					}
				}

				// If nothing is at least as large in both dimensions, the largest one available is
				// used.
				if(result == null)
				{
					result = GetLargest();
				}
			}
			return result;
		}

		public Thumbnail GetLargest()
		{
			Thumbnail tn = null;
			if(m_Collection.Count > 0)
			{
				tn = (Thumbnail) m_Collection[m_Collection.Count - 1];
			}
			return tn;
		}

		public void AddThumbnail(Thumbnail thumbNail)
		{
			m_Collection.Add(thumbNail);
		}

		public int Count
		{
			get { return m_Collection.Count; }
		}
	}
}

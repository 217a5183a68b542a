using System.Collections.Generic;
using System.Drawing;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
	/// <summary>
	/// The colours picked last, newest first, shared by every colorizer in the process. The alpha
	/// is kept in the A byte.
	/// </summary>
	public static class RecentColorStore
	{
		public const int MaxCount = 6;
		private static readonly List<Color> recent = new List<Color>();

		public static void Add(Color color)
		{
			lock (recent) {
				recent.RemoveAll(c => c.ToArgb() == color.ToArgb());
				recent.Insert(0, color);
				if (recent.Count > MaxCount) recent.RemoveRange(MaxCount, recent.Count - MaxCount);
			}
		}

		public static Color[] Colors
		{
			get { lock (recent) return recent.ToArray(); }
		}
	}
}

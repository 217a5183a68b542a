using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Thumbnails kept as PNG files in the common thumbnail cache folder, one a clip, size and
	/// frame. When the folder grows over its size limit the oldest files go first.
	/// </summary>
	public class ThumbnailFileCache : IThumbnailFileCachePrimatives
	{
		private readonly UIState m_state;

		public ThumbnailFileCache(UIState state)
		{
			m_state = state;
		}

		private string FilePath(Thumbnail tb)
		{
			// One file per clip ID, size and frame, e.g. ID_160x120_5.png; characters not allowed
			// in file names become '_'.
			string name = String.Format("{0}_{1}x{2}_{3}.png", tb.TheClip.ID, tb.Size.Width, tb.Size.Height, tb.Frame);
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return Path.Combine(m_state.CommonThumbnailCacheLocation, name);
		}

		public Image Load(Thumbnail tb, out DateTime created)
		{
			string path = FilePath(tb);
			created = DateTime.MinValue;
			if (!File.Exists(path))
				return null;
			created = File.GetLastWriteTime(path);
			// The bytes are read first and the image copied into a new Bitmap, so the file is not
			// held open after loading.
			using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
				return new Bitmap(Image.FromStream(stream));
		}

		public void Save(Thumbnail tb)
		{
			if (tb.Image == null)
				return;
			Directory.CreateDirectory(m_state.CommonThumbnailCacheLocation);
			tb.Image.Save(FilePath(tb), ImageFormat.Png);
			if (m_state.LimitCommonThumbnailCacheSize)
				TrimToLimit();
		}

		public void Delete(Thumbnail tb)
		{
			string path = FilePath(tb);
			if (File.Exists(path))
				File.Delete(path);
		}

		private void TrimToLimit()
		{
			// Megabytes to bytes in long, so a limit such as 4096 MB does not overflow int.
			long limit = (long)m_state.CommonThumbnailCacheSizeLimitMB * 1024 * 1024;
			FileInfo[] files = new DirectoryInfo(m_state.CommonThumbnailCacheLocation).GetFiles("*.png")
				.OrderBy(f => f.LastWriteTimeUtc).ToArray();
			long total = files.Sum(f => f.Length);
			// Deletes oldest first and never the newest file, which stays even if it alone exceeds
			// the limit.
			for (int i = 0; i < files.Length - 1 && total > limit; i++)
			{
				total -= files[i].Length;
				files[i].Delete();
			}
		}
	}
}

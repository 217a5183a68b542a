/*
 * Builds destination names as a base name plus an optional index, and checks only that the
 * extensions match.
 */
using System.IO;

namespace CalsaVel.RaldaVo.Archive
{
	public class DefaultFileNamer : IFileNamer
	{
		private string m_separator;

		public DefaultFileNamer() : this(" - ")
		{
		}

		public DefaultFileNamer(string separator)
		{
			m_separator = separator;
		}

		/// <summary>
		/// E.g. "out", "clip", 2, ".mov" gives "out\clip - 2.mov"; index 0 gives "out\clip.mov".
		/// </summary>
		public string MakeName(string outDir, string baseName, int index, string ext)
		{
			string path = Path.Combine(outDir, baseName);
			if (index == 0)
			{
				return path + ext;
			}
			return path + m_separator + index.ToString() + ext;
		}

		public bool CheckName(string srcPath, string destPath)
		{
			// Exact, case-sensitive comparison, so ".MOV" and ".mov" do not match.
			return Path.GetExtension(srcPath) == Path.GetExtension(destPath);
		}
	}
}

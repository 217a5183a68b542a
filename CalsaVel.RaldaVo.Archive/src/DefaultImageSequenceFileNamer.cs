using System;
using System.IO;
using System.Text.RegularExpressions;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Inserts the index before the trailing frame number so the frame digits stay at the end of
	/// the name.
	/// </summary>
	public class DefaultImageSequenceFileNamer : IFileNamer
	{
		public string MakeName(string outDir, string baseName, int index, string ext)
		{
			// try to find the frame number in the name
			// and insert an index in between the frame number and the base name

			if (index == 0)
			{
				return Path.Combine(outDir, baseName + ext);
			}

			string realBase = baseName;
			string frame = "";
			Match match = Regex.Match(baseName, @"\d+$");
			if (match.Success)
			{
				// For "shot_0012", the base is "shot_" and the frame is "0012", with leading zeros
				// kept.
				realBase = baseName.Substring(0, match.Index);
				frame = baseName.Substring(match.Index);
			}
			// Avoids a double underscore: "shot_0012" at index 3 gives "shot_3_0012"; "shot0012"
			// gives the same. With no trailing digits the frame is empty, so "clip" becomes
			// "clip_3_".
			if (realBase.EndsWith("_"))
			{
				return Path.Combine(outDir, realBase + index.ToString() + "_" + frame + ext);
			}
			return Path.Combine(outDir, realBase + "_" + index.ToString() + "_" + frame + ext);
		}

		public bool CheckName(string srcPath, string destPath)
		{
			// frame must be in sources names and must match destination name
			// (could possibly be weaker consistency check, i.e. just check extension)
			Match srcRes = Regex.Match(srcPath, @"\d+\.\w+$");
			if (!srcRes.Success)
			{
				return false;
			}

			Match destRes = Regex.Match(destPath, @"\d+\.\w+$");

			if (!destRes.Success)
			{
				return false;
			}

			if (srcRes.Value != destRes.Value)
			{
				return false;
			}

			return true;
		}
	}
}

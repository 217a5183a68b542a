/*
 * Queues one CopyFileStep per mapped file whose new path differs from its old one. Files the namer
 * flags as custom copies are left out; SaveProjectStep marks project paths as custom copies done
 * when it writes them.
 */
using System.Collections.Generic;
using System;

namespace CalsaVel.RaldaVo.Archive
{
	public class CopyAllMedia : SinglethreadStep
	{
		public CopyAllMedia()
		{
			m_text = String.Format(LocalizedStrings.Label_Progress_Copying, "...");
			DoWork += CopyAllMedia_DoWork;
		}

		void CopyAllMedia_DoWork()
		{
			Dictionary<string, string> pathsMap;
			List<string> oldPaths;

			lock (Steps.Namer)
			{
				pathsMap = Steps.Namer.Paths;
				oldPaths = new List<string>(pathsMap.Count);
				foreach (string oldPath in pathsMap.Keys)
				{
					if (Steps.Namer.IsCustomCopyFile(oldPath))
						continue;
					oldPaths.Add(oldPath);
				}
			}

			// Sorting gives the queued copies a deterministic order regardless of dictionary
			// order.
			oldPaths.Sort();
			foreach (string oldPath in oldPaths)
			{
				string newPath = pathsMap[oldPath];

				if (oldPath != newPath)
					Steps.Queue(new CopyFileStep(oldPath, newPath));
			}
		}
	}
}

/*
 * For one project, takes each group's Replacement that belongs to it and swaps the old pool entry
 * for media added at the file's new path. The path map and group list are fetched under the namer
 * lock and read afterwards without it.
 */
using System.Collections.Generic;
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class ApplyReplacements : SinglethreadStep
	{
		private readonly SaveProject m_project;

		public ApplyReplacements(SaveProject sp, string newPath)
		{
			m_project = sp;
			m_text = string.Format(LocalizedStrings.Label_Progress_Updating, Path.GetFileName(newPath));

			DoWork += ApplyReplacements_DoWork;
		}

		void ApplyReplacements_DoWork()
		{
			Dictionary<string, string> pathsMap;
			List<MediaFileGroup<Replacement>> groups;
			lock (Steps.Namer)
			{
				pathsMap = Steps.Namer.Paths;
				groups = Steps.Namer.Groups;
			}

			foreach (MediaFileGroup<Replacement> group in groups)
			{
				Replacement replacement = group.UserData;
				// Groups from every analyzed project share the namer, so only those whose
				// Replacement points at this project are applied.
				if (replacement.project == m_project.project)
				{
					ApplyReplacement(pathsMap, replacement);
				}
			}
		}

		void ApplyReplacement(Dictionary<string, string> pathsMap, Replacement r)
		{
			// Sometimes a media pool item has more than one MediaFile member group,
			// so this function will be called more than once.
			if (r.applied)
				return;
			r.applied = true;

			string oldPath = r.oldPath;
			// The indexer throws if the old path was never mapped.
			string newPath = pathsMap[oldPath];
			// An unchanged path needs no new media, so the pool entry is left as is.
			if (oldPath == newPath)
				return;

			Media oldMedia = r.oldMedia;
			Media newMedia;
			var mediaPool = r.project.MediaPool;
			// A sequence is re-added with the old frame count and the frame rate of its first
			// stream, which is cast to VideoStream.
			if (oldMedia.IsImageSequence())
			{
				ImageSequence oldImseq = oldMedia as ImageSequence;
				int frames = oldImseq.ImageFilePaths.Length;
				double fps = ((VideoStream)oldImseq.Streams[0]).FrameRate;
				newMedia = mediaPool.AddImageSequence(newPath, frames, fps);
			}
			else
			{
				newMedia = mediaPool.AddMedia(newPath);
			}

			oldMedia.ReplaceWith(newMedia);
		}
	}
}

/*
 * Removes unused media from one project's pool and adds to the namer's RemovedMedia the file paths
 * that disappeared, found by comparing the pool's path sets before and after the removal.
 */
using System;
using System.Collections.Generic;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class PurgePool : SinglethreadStep
	{
		SaveProject m_project;

		public PurgePool(SaveProject sp)
		{
			m_project = sp;
			m_text = String.Format(LocalizedStrings.Label_Progress_RemovingMedia, System.IO.Path.GetFileName(sp.oldPath));
			DoWork += PurgePool_DoWork;
		}

		void PurgePool_DoWork()
		{
			var pool = m_project.project.MediaPool;
			var oldPoolState = new PoolState(pool);
			pool.RemoveUnusedMedia();
			var newPoolState = new PoolState(pool);
			var removedPoolState = oldPoolState.WhatsRemoved(newPoolState);
			lock (Steps.Namer)
				Steps.Namer.RemovedMedia.UnionWith(removedPoolState.files);
		}

		class PoolState
		{
			/// <summary>
			/// A set, so pool entries sharing one file path count once.
			/// </summary>
			internal HashSet<string> files = new HashSet<string>();

			internal PoolState(MediaPool pool)
			{
				foreach (Media media in pool)
					files.Add(media.FilePath);
			}

			PoolState()
			{
			}

			/// <summary>
			/// Set difference: with paths {a, b, c} before and {a, c} after, the result holds {b}.
			/// </summary>
			internal PoolState WhatsRemoved(PoolState newer)
			{
				PoolState removed = new PoolState();
				foreach (string file in files)
					if (!newer.files.Contains(file))
						removed.files.Add(file);
				return removed;
			}
		}
	}
}

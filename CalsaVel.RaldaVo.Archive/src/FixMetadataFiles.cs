/*
 * Snapshots the metadata files registered during analysis and, when there are any, queues a
 * multithreaded step that rewrites each copied metadata file against the new path of its media.
 * The copy is taken under the namer lock; the deep step reads the path map afterwards.
 */
using System;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class FixMetadataFiles : SinglethreadStep
	{
		public FixMetadataFiles()
		{
			m_text = LocalizedStrings.Label_Progress_UpdatingMetadata;
			DoWork += FixMetadataFiles_DoWork;
		}

		void FixMetadataFiles_DoWork()
		{
			MetadataFile[] mdFiles;
			lock (Steps.Namer)
			{
				mdFiles = Steps.Namer.MetadataFiles.ToArray();
			}
			// With no metadata files nothing is queued.
			if (mdFiles.Length > 0)
				Steps.Queue(new FixMetadataFilesDeep(mdFiles));
		}

		class FixMetadataFilesDeep : MultithreadStep
		{
			private readonly MetadataFile[] files;

			public FixMetadataFilesDeep(MetadataFile[] metadataFiles)
			{
				files = metadataFiles;
				m_worker.ProgressText = LocalizedStrings.Label_Progress_UpdatingMetadata;
				m_worker.DoWork += FixMetadataFilesDeep_DoWork;
				m_worker.ProgressMax = files.Length;
			}

			void FixMetadataFilesDeep_DoWork(ProgressWorker worker, ProgressEventArgs args)
			{
				System.Collections.Generic.Dictionary<string, string> pathsMap;
				lock (Steps.Namer)
				{
					pathsMap = Steps.Namer.Paths;
				}
				foreach (MetadataFile mdf in files)
				{
					// Cancellation returns at once, leaving progress below its maximum.
					if (Steps.IsCancelled())
						return;

					string mdPath, mediaPath;
					// Both old paths must be mapped and both new files must exist; otherwise the
					// entry is skipped but still counted in progress.
					if (pathsMap.TryGetValue(mdf.OldMetaPath, out mdPath) &&
						pathsMap.TryGetValue(mdf.OldMediaPath, out mediaPath) &&
						System.IO.File.Exists(mdPath) &&
						System.IO.File.Exists(mediaPath))
					{
						try
						{
							MediaFile.FixMetadataFile(mdPath, mediaPath);
						}
						catch (Exception)
						{
							// Failures are logged only for .sfl files; any other failure is
							// swallowed silently.
							if (mdPath.EndsWith(".sfl"))
								Steps.Logger.AddLogEntry("Failed to update metadata file " + mdPath);
						}
					}
					m_worker.Progress++;
				}
			}
		}
	}
}

/*
 * Walks one project's media pool and records in the shared namer which files to copy and how each
 * pool entry will later be repointed. Offline, generated and subclip media are skipped, image
 * sequences and plain media become Replacements only when media is included, and a nested project
 * is registered once and queued for its own analysis. Each Replacement's files are filtered by the
 * proxy and RAW companion choices and by existence, then added as one group whose target names are
 * resolved by later steps. Every read or write of Steps.Namer here happens under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class AnalyzeMediaPool : SinglethreadStep
	{
		SaveProject m_project;
		IFileNamer m_mediaFileNamer;
		IFileNamer m_imseqFileNamer;

		public AnalyzeMediaPool(SaveProject sp, IFileNamer mediaFileNamer, IFileNamer imseqFileNamer)
		{
			m_mediaFileNamer = mediaFileNamer;
			m_imseqFileNamer = imseqFileNamer;
			m_project = sp;
			m_text = String.Format(LocalizedStrings.Label_Progress_Analyzing, System.IO.Path.GetFileName(sp.oldPath));

			DoWork += AnalyzeMediaPool_DoWork;
		}

		void AnalyzeMediaPool_DoWork()
		{
			MediaPool pool = m_project.project.MediaPool;
			// The directory of the chosen archive project file, passed as the output directory for
			// every file added to a group.
			string outDir = Path.GetDirectoryName(Steps.Choices.ProjectFile);
			foreach (Media media in pool)
			{
				if (media.IsOffline())
				{
					Steps.Logger.AddLogEntry("Ignored offline media " + media.FilePath);
					continue;
				}

				string oldPath = media.FilePath;
				Replacement replacement = null;
				IFileNamer namer = m_mediaFileNamer;
				// An image sequence is keyed on its first frame's path and named with the sequence
				// namer instead of the media namer.
				if (media.IsImageSequence())
				{
					if (Steps.Choices.IncludeMedia)
					{
						ImageSequence imseq = media as ImageSequence;
						string[] images = imseq.ImageFilePaths;
						replacement = new Replacement(m_project.project, images[0], media);
						namer = m_imseqFileNamer;
					}
				}
				else if (media.IsGenerated() || media.IsSubclip())
				{
					continue;
				}
				else
				{
					NestedProject nestedProject = media as NestedProject;
					if (nestedProject == null)
					{
						if (Steps.Choices.IncludeMedia)
						{
							replacement = new Replacement(m_project.project, oldPath, media);
						}
					}
					else if (Steps.Choices.IncludeNested)
					{
						SaveProject child = null;
						// Find-or-register runs under one lock, so a nested project reached from
						// several parents is registered and queued for AnalyzeProject only once,
						// while each parent is still linked to it.
						lock (Steps.Namer)
						{
							child = Steps.Namer.FindProjectForPath(oldPath);
							if (child == null)
							{
								child = Steps.Namer.RegisterNestedProject(nestedProject);
								Steps.Queue(new AnalyzeProject(child));
							}
							Steps.Namer.MarkChildProject(m_project, child);
						}
						replacement = new Replacement(m_project.project, oldPath, media, child);
					}
				}

				if (replacement != null)
				{
					List<MediaFile> mediaFiles = new List<MediaFile>();
					foreach (MediaFile mf in media.MediaFiles)
					{
						if (!Steps.Choices.IncludeProxy && mf.IsProxy)
							continue;
						if (!Steps.Choices.IncludeRAWCompanions && mf.IsRAWCompanion)
							continue;

						// A missing non-proxy file empties the list, so no group is created for
						// this item and ApplyReplacements never repoints it; a missing proxy is
						// simply dropped.
						if (!File.Exists(mf.FilePath))
						{
							if (mf.IsProxy)
								continue;
							Steps.Logger.AddLogEntry("Unexpected missing file, skipping copy: " + mf.FilePath);
							mediaFiles.Clear();
							break;
						}
						mediaFiles.Add(mf);
						if (mf.Type == MediaFileType.Metadata)
						{
							lock (Steps.Namer)
							{
								Steps.Namer.RegisterMetadataFile(new MetadataFile(mf.FilePath, oldPath));
							}
						}
					}

					// An empty list, from filtering or a missing file, adds no group.
					if (mediaFiles.Count > 0)
					{
						lock (Steps.Namer)
						{
							MediaFileGroup<Replacement> group = Steps.Namer.AddGroup(replacement, namer);
							foreach (MediaFile mf in mediaFiles)
								AddToGroup(group, outDir, mf);
						}
					}
				}
			}
		}

		/// <summary>
		/// Splits a file's name for the namer when its PathPattern ends in "{2}" plus an extension;
		/// for pattern "...{2}.sfl" and file "clip.wav.sfl", ext is ".sfl", the base becomes "clip"
		/// and the extension passed is ".wav.sfl".
		/// </summary>
		void AddToGroup(MediaFileGroup<Replacement> group, string outDir, MediaFile mf)
		{
			string files = mf.FilePath;
			Match m = Regex.Match(mf.PathPattern, @"\{2\}(\.[^\/{}]+)$");
			if (m.Success)
			{
				string name = Path.GetFileName(files);
				string ext = m.Groups[1].Value;
				if (name.EndsWith(ext))
				{
					name = name.Substring(0, name.Length - ext.Length);
					string subext = Path.GetExtension(name);
					name = name.Substring(0, name.Length - subext.Length);
					group.Add(files, outDir, name, subext + ext);
				}
				else
				{
					// The file does not end with the pattern's extension, so it is logged and
					// added under its full file name.
					Steps.Logger.AddLogEntry("Unexpected media file that does not match its own pattern: " + mf.PathPattern + " vs. " + name);
				group.Add(files, outDir, name);
				}
			}
			else
			{
				// Without a matching pattern the whole file name is passed with no separate
				// extension.
				group.Add(files, outDir, Path.GetFileName(files));
			}
		}
	}
}

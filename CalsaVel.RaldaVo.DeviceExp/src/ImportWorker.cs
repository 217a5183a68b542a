using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Copies clips from their device into the capture folder (LocalFilePath) with their auxiliary
	/// files. A clip made of several video files is joined by the host: transport streams by
	/// ImportM2TFiles, AVI sequences by ImportMergeAVIFiles. A canceled copy leaves no partial file.
	/// </summary>
	public class ImportWorker : WorkerBase, IImportStatus
	{
		/// <summary>
		/// One MiB per block; progress is reported once per block, so a 10 MiB file gives ten
		/// reports.
		/// </summary>
		private const int BufferSize = 1024 * 1024;

		private readonly List<DeviceClip> m_clips;
		private readonly Controller m_controller;
		private readonly ILog m_log;
		private WorkerCompleteEventArgs m_completeEventArgs;
		private long m_total;
		private long m_done;
		private long m_clipBytes;

		public ImportWorker(List<DeviceClip> clipList, Controller c, ILog log)
		{
			m_clips = clipList;
			m_controller = c;
			m_log = log;
			// The outcome is kept for CompleteEventArgs, and a failure is logged here once.
			Complete += delegate(object sender, WorkerCompleteEventArgs e)
			{
				m_completeEventArgs = e;
				if (e.WorkerException != null)
					m_log.Error("Import failed", e.WorkerException);
			};
		}

		/// <summary>
		/// How the import ended; set once the worker has completed.
		/// </summary>
		public WorkerCompleteEventArgs CompleteEventArgs
		{
			get { return m_completeEventArgs; }
		}

		/// <summary>
		/// A clip with no listed device files is the single file at FilePath.
		/// </summary>
		private static List<string> VideoFiles(DeviceClip clip)
		{
			return clip.VideoFilesOnDevice.Count > 0 ? clip.VideoFilesOnDevice : new List<string> { clip.FilePath };
		}

		protected override WorkerCompleteEventArgs DoWork(bool cancelRequested, object genericArg)
		{
			// Every source byte is counted first so percentages cover the whole import. Absent
			// auxiliary files are skipped in both passes, so the total and the copied bytes agree.
			foreach (DeviceClip clip in m_clips)
			{
				foreach (string file in VideoFiles(clip))
					m_total += new FileInfo(file).Length;
				foreach (AuxFileAssociation aux in clip.AuxFiles)
					if (File.Exists(aux.FilePathOnDevice))
						m_total += new FileInfo(aux.FilePathOnDevice).Length;
			}

			foreach (DeviceClip clip in m_clips)
			{
				if (IsCancelRequested())
					break;
				m_log.Info("Importing " + clip.FilePath + " to " + clip.LocalFilePath);
				Directory.CreateDirectory(Path.GetDirectoryName(clip.LocalFilePath));
				List<string> files = VideoFiles(clip);
				// Several parts are joined by the host, not copied; the host calls back through
				// GetCancel and SetProgress.
				if (files.Count > 1)
				{
					ImportFileInfo[] infos = new ImportFileInfo[files.Count];
					for (int i = 0; i < files.Count; i++)
					{
						// Each name goes into a zeroed MAX_PATH buffer, cut short so at least one
						// trailing zero char remains.
						infos[i].fileName = new char[ImportFileInfo.MAX_PATH];
						files[i].CopyTo(0, infos[i].fileName, 0, Math.Min(files[i].Length, ImportFileInfo.MAX_PATH - 1));
					}
					m_clipBytes = 0;
					foreach (string file in files)
						m_clipBytes += new FileInfo(file).Length;
					if (Path.GetExtension(clip.LocalFilePath).ToLower() == ".avi")
						m_controller.FileIOHost.ImportMergeAVIFiles(infos.Length, infos, clip.LocalFilePath, this);
					else
						m_controller.FileIOHost.ImportM2TFiles(infos.Length, infos, clip.LocalFilePath, this);
					// The host's progress is reported relative to this clip; the whole clip is
					// added to the running total once the host returns.
					m_done += m_clipBytes;
				}
				else
				{
					CopyFile(files[0], clip.LocalFilePath);
				}
				foreach (AuxFileAssociation aux in clip.AuxFiles)
				{
					if (IsCancelRequested())
						break;
					if (File.Exists(aux.FilePathOnDevice))
					{
						Directory.CreateDirectory(Path.GetDirectoryName(aux.ImportedFilePath));
						CopyFile(aux.FilePathOnDevice, aux.ImportedFilePath);
					}
				}
			}
			return new WorkerCompleteEventArgs(null);
		}

		/// <summary>
		/// Cancel is checked before each block is written. A canceled copy is deleted; a finished
		/// one keeps the source's last write time.
		/// </summary>
		private void CopyFile(string source, string destination)
		{
			byte[] buffer = new byte[BufferSize];
			bool canceled = false;
			using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write))
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (IsCancelRequested())
					{
						canceled = true;
						break;
					}
					output.Write(buffer, 0, read);
					m_done += read;
					ReportProgress(m_done);
				}
			}
			if (canceled)
				File.Delete(destination);
			else
				File.SetLastWriteTime(destination, File.GetLastWriteTime(source));
		}

		private void ReportProgress(long done)
		{
			WorkerProgressEventArgs args = new WorkerProgressEventArgs();
			// Percentage of all bytes, e.g. 250 MB done of 1000 MB gives 25. With nothing to copy
			// it reports 100.
			args.PercentageDone = m_total > 0 ? (int)(done * 100 / m_total) : 100;
			args.Description = ResourceFactory.GetInstance().GetString("importProgressDescription");
			DispatchProgressEvent(args);
		}

		#region IImportStatus Members

		/// <summary>
		/// Host callback: 1 asks the host to stop, 0 lets it go on.
		/// </summary>
		public void GetCancel(out int canceled)
		{
			canceled = IsCancelRequested() ? 1 : 0;
		}

		public void SetProgress(long progress, long total)
		{
			// Scales the host's progress to this clip's bytes: 30 of 60 on a 400 MB clip adds 200
			// MB to the bytes done before it.
			ReportProgress(m_done + (total > 0 ? m_clipBytes * progress / total : 0));
		}

		#endregion
	}
}

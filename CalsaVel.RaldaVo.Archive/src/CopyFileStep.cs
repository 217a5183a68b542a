/*
 * Copies one file on a worker, reporting bytes transferred and stopping when the run is cancelled.
 * A failure is logged and aborts all steps only when IsFailureTolerable is false.
 */
using System;
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class CopyFileStep : MultithreadStep
	{
		private readonly string m_oldPath;
		private readonly string m_newPath;
		private long m_oldFilesize;

		public CopyFileStep(string oldPath, string newPath)
		{
			m_oldPath = oldPath;
			m_newPath = newPath;
			// Defaults to true, so a failed copy is logged and the remaining steps go on.
			IsFailureTolerable = true;
			m_worker.ProgressText = String.Format(LocalizedStrings.Label_Progress_Copying, System.IO.Path.GetFileName(m_oldPath));
			// The size is read on a best-effort basis; if FileInfo throws, the exception is
			// swallowed and ProgressMax is left unset.
			try
			{
				m_oldFilesize = new FileInfo(m_oldPath).Length;
				m_worker.ProgressMax = m_oldFilesize;
			}
			catch (Exception)
			{
			}
			m_worker.DoWork += CopyFileStep_DoWork;
		}

		public bool IsFailureTolerable { get; set; }

		void CopyFileStep_DoWork(ProgressWorker worker, ProgressEventArgs args)
		{
			try
			{
				if (Steps.IsCancelled())
					return;

				// The callback is invoked with running byte totals and can cancel the copy part
				// way through.
				FileRoutines.CopyFile(new FileInfo(m_oldPath), new FileInfo(m_newPath), CopyFileOptions.All, CopyFileExCallback);
				Steps.Logger.AddLogEntry("Copied " + m_oldPath);
				Steps.Logger.AddLogEntry("\tto " + m_newPath);
				// Progress is forced to the maximum once the copy returns.
				m_worker.Progress = m_worker.ProgressMax;
			}
			catch (Exception)
			{
				Steps.Logger.AddLogEntry("Failed to copy " + m_oldPath + " to " + m_newPath);
				if (!IsFailureTolerable)
					Steps.Abort();
			}
		}

		/// <summary>
		/// Feeds transferred bytes into progress and returns Cancel as soon as Steps reports
		/// cancellation.
		/// </summary>
		CopyFileCallbackAction CopyFileExCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred)
		{
			m_worker.Progress = totalBytesTransferred;
			if (Steps.IsCancelled())
				return CopyFileCallbackAction.Cancel;
			return CopyFileCallbackAction.Continue;
		}
	}
}

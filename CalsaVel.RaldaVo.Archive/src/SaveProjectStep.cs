/*
 * Saves one project to its new path, falling back to the namer's mapped path, and disposes the
 * project in a finally block whether the save succeeds or throws. The undo object is released
 * before saving.
 */
using System;
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class SaveProjectStep : SinglethreadStep
	{
		private readonly SaveProject m_project;

		public SaveProjectStep(SaveProject sp, string newPath)
		{
			m_project = sp;
			m_text = string.Format(LocalizedStrings.Label_Progress_Saving, Path.GetFileName(newPath));

			DoWork += SaveProjectStep_DoWork;
		}

		void SaveProjectStep_DoWork()
		{
			try
			{
				// Marked as saved before the attempt, so it stays true even when saving fails.
				m_project.saved = true;
				string oldPath = m_project.oldPath;
				string newPath = m_project.newPath;
				if (newPath == null)
				{
					// With neither path set there is nothing to resolve, so the step throws.
					if (oldPath == null)
						throw new ApplicationException("Failed to save project, unexpectedly");
					lock (Steps.Namer)
					{
						newPath = Steps.Namer.Paths[oldPath];
						// The project's own path is marked as a custom copy done, since it is
						// written by saving rather than by a copy step.
						Steps.Namer.MarkCustomCopyFileDone(oldPath);
					}
				}

				if (m_project.undo != null)
				{
					m_project.undo.Dispose();
					m_project.undo = null;
				}

				// The save runs inside the background active-state scope, which is disposed as
				// soon as it returns.
				using (m_project.project.CreateBackgroundProjectActiveState())
				{
					if (!m_project.project.SaveProject(newPath))
						throw new ApplicationException("Failed to save project " + oldPath + " to " + newPath);
				}

				Steps.Logger.AddLogEntry("Saved project " + oldPath);
				Steps.Logger.AddLogEntry("\tto " + newPath);
			}
			finally
			{
				// Disposing and nulling the project means it cannot be saved or used again by
				// later steps.
				if (m_project.project != null)
				{
					m_project.project.Dispose();
					m_project.project = null;
				}
			}
		}
	}
}

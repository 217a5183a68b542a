/*
 * Takes the projects in the order SortProjectGraph returns and queues, for each, ApplyReplacements
 * followed by SaveProjectStep, so its pool is repointed before it is saved.
 */
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class SaveAllProjects : SinglethreadStep
	{
		public SaveAllProjects(ArchiveChoices choices)
		{
			m_text = string.Format(LocalizedStrings.Label_Progress_Saving, Path.GetFileName(choices.ProjectFile));
			DoWork += SaveAllProjects_DoWork;
		}

		void SaveAllProjects_DoWork()
		{
			SaveProject[] projects;
			lock (Steps.Namer)
			{
				projects = Steps.Namer.SortProjectGraph();
			}
			foreach (SaveProject project in projects)
			{
				string newPath = project.newPath;
				// A project without its own new path uses the namer's mapping of its old path; the
				// indexer throws if that is missing.
				if (newPath == null)
				{
					lock (Steps.Namer)
					{
						newPath = Steps.Namer.Paths[project.oldPath];
					}
				}
				Steps.Queue(new ApplyReplacements(project, newPath));
				Steps.Queue(new SaveProjectStep(project, newPath));
			}
		}
	}
}

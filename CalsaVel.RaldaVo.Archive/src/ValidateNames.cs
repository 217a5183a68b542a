/*
 * Asks the namer, under its lock, to make its naming valid; if it is still invalid afterwards, the
 * step logs this and throws ApplicationException.
 */
using System;

namespace CalsaVel.RaldaVo.Archive
{
	public class ValidateNames : SinglethreadStep
	{
		public ValidateNames(ArchiveChoices choices)
		{
			m_text = String.Format(LocalizedStrings.Label_Progress_Analyzing, System.IO.Path.GetFileName(choices.ProjectFile));
			DoWork += ValidateNames_DoWork;
		}

		void ValidateNames_DoWork()
		{
			lock (Steps.Namer)
			{
				Steps.Namer.MakeValid();
				if (Steps.Namer.IsValid)
					return;
			}
			Steps.Logger.AddLogEntry("Failed to achieve a valid name solution");
			throw new ApplicationException("Failed to achieve a valid name solution");
		}
	}
}

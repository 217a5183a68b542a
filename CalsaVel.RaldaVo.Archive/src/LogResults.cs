/*
 * Writes the namer's summary to the log and then disposes the namer under its lock, so no later
 * step can use Steps.Namer.
 */
namespace CalsaVel.RaldaVo.Archive
{
	public class LogResults : SinglethreadStep
	{
		public LogResults(ArchiveChoices choices)
		{
			m_text = LocalizedStrings.Label_Progress_Finishing;
			DoWork += LogResults_DoWork;
		}

		void LogResults_DoWork()
		{
			lock (Steps.Namer)
			{
				Steps.Namer.LogResults(Steps.Logger);
				Steps.Namer.Dispose();
			}
		}
	}
}

/*
 * Wraps a LogFile so archive types can log without null checks; built without one, it drops every
 * entry.
 */
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class ArchiveLogger
	{
		private readonly LogFile _logger;

		public LogFile LogFile
		{
			get { return _logger;  }
		}

		public ArchiveLogger()
		{
			_logger = null;
		}

		public ArchiveLogger(LogFile logger)
		{
			_logger = logger;
		}

		public void AddLogEntry(string entry)
		{
			if (_logger != null)
			{
				_logger.AddLogEntry(entry);
			}
		}
	}
}

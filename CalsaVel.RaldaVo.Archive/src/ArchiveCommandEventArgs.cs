/*
 * Lets a caller pass an archive type that overrides the command's own.
 */
using System;

namespace CalsaVel.RaldaVo.Archive
{
	public class ArchiveCommandEventArgs : EventArgs
	{
		public IArchiveType ArchiveType;
	}
}

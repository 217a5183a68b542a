/*
 * Shared namers: Media adds " - N" suffixes, and ImageSequence inserts the index before a trailing
 * frame number.
 */
namespace CalsaVel.RaldaVo.Archive
{
	public sealed class DefaultFileNamers
	{
		public DefaultFileNamers()
		{
		}

		public static IFileNamer Media = new DefaultFileNamer();
		public static IFileNamer ImageSequence = new DefaultImageSequenceFileNamer();
	}
}

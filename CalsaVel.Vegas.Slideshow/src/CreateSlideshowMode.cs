/*
 * Internal enum of three modes, where an unassigned field defaults to
 * InsertEmptyEventsForBadFiles, value 0.
 */
namespace CalsaVel.Vegas.Slideshow
{
	internal enum CreateSlideshowMode
	{
		InsertEmptyEventsForBadFiles,
		SkipBadFiles,
		PromptForBadFiles
	}
}

/*
 * Internal enum of eleven icon identifiers, numbered 0 for Open through 10 for Shuffle.
 */
namespace CalsaVel.Vegas.Slideshow
{
	internal enum IconID
	{
		Open,
		Delete,
		RotateLeft,
		RotateRight,
		Increment,
		Decrement,
		Alphabetical,
		ReverseAlphabetical,
		Chronological,
		ReverseChronological,
		Shuffle
	}
}

/*
 * Six-value enum, internal by default, where Unknown is 0, the value an unassigned field holds.
 */
using System;

namespace CalsaVel.Vegas.Slideshow
{
	enum SortOrder
	{
		Unknown,
		Alphabetical,
		ReverseAlphabetical,
		Chronological,
		ReverseChronological,
		Random
	}
}

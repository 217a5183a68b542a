/*
 * Internal two-value enum in which FileNotFound is 0 and therefore the default.
 */
using System.Security;

namespace CalsaVel.Vegas.Slideshow
{
	internal enum PictureErrorCode
	{
		FileNotFound,
		CouldNotRead
	}
}

/*
 * Internal three-value enum whose default, value 0, is None.
 */
namespace CalsaVel.Vegas.Slideshow
{
	internal enum DragTargetStyle
	{
		None ,
		Left ,
		Right
	}
}

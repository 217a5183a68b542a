/*
 * Internal enum where None is set to 0 and the other four values run from 1 to 4.
 */
namespace CalsaVel.Vegas.Slideshow
{
	internal enum ScrollMode
	{
		None = 0,
		UpLarge,
		UpSmall,
		DownSmall,
		DownLarge,
	}
}

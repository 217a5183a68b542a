/*
 * Declares an empty class Main whose only member is a constructor that does nothing.
 */
namespace CalsaVel.RaldaVo.Skins
{
	public class Main
	{
		public Main()
		{
		}
	}
}

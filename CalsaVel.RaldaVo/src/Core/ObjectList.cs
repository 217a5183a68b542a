using System.Collections;

namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// A list the host and the devices fill with objects (devices, sub-devices, property pages).
	/// </summary>
	public class ObjectList : ArrayList, IObjectList
	{
		public void AddObject(object obj)
		{
			Add(obj);
		}
	}
}

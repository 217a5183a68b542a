/*
 * Import callback: SetProgress reports progress against total, and GetCancel returns a cancel flag
 * as an int.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Import status callback interface
	/// </summary>
	[ComVisible(true) , 
		Guid("22A371AA-A7A7-44ca-98EA-172A784D19E1") ,  
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImportStatus
	{
		void GetCancel(out int canceled);
		void SetProgress(Int64 progress, Int64 total);
	}
}

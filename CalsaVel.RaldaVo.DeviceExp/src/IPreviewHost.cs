/*
 * Host-side preview control for a file, either whole or from ntStart for ntLength, plus Stop and a
 * status query.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// IPreviewHost interface
	/// </summary>
	[ComVisible(true) , 
		Guid("C62F7672-70FF-4b29-8113-6B8A760D3F91"),  
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPreviewHost
	{
		[PreserveSig]bool Start([MarshalAs(UnmanagedType.LPWStr)]string fileName, bool listMode);
		/// <summary>
		/// The overloads keep separate vtable slots in declaration order.
		/// </summary>
		[PreserveSig]bool Start([MarshalAs(UnmanagedType.LPWStr)]string fileName, bool listMode,
			Int64 ntStart, Int64 ntLength);
		[PreserveSig]bool Stop();
		[PreserveSig]bool IsPreviewing();
	}
}

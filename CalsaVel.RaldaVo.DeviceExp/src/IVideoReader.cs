/*
 * COM interface that renders video thumbnails into a caller-supplied cx by cy pixel buffer, either
 * at a best frame it reports back or at a given frameIndex.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// IVideoReader interface
	/// </summary>
	[ComVisible(true) , 
		Guid("4E84A73C-588A-4e32-A3F8-CC1E38E0B878") , 
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVideoReader
	{
		void GetBestThumb(out Int64 frameIndex, IntPtr ptrScan0, int cx, int cy, out int realHR);
		void GetThumbForIndex(Int64 frameIndex, IntPtr ptrScan0, int cx, int cy, out int realHR);
	}
}

/*
 * Declares a COM interface through which native code hands a managed filter raw pixel buffers and
 * IStream-held parameter state.
 */
namespace CalsaVel.RaldaVo.TextGen.OFXInterop {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using CalsaVel.RaldaVo.TextGen.CoreGraphics;

	/// <summary>
	/// Native callers bind by this GUID and, because the interface is IUnknown-based, by member
	/// order, so changing either breaks them.
	/// </summary>
	[ComVisible(true)]
	[Guid("2E5CA8A0-B79E-4976-9119-389DF7BFECD1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFilterObject {
    
		/// <summary>
		/// Each buffer pointer comes with its own byte count, separate from width and height.
		/// </summary>
		void Execute(IntPtr scanDst, int cbScanDst, IntPtr scanSrc, int cbScanSrc, int width, int height, double pixelAspect, double progress);

		void Deserialize(
			[MarshalAs(UnmanagedType.Interface)] IStream stream,
			int cbStream);

		void Serialize(
			[MarshalAs(UnmanagedType.Interface)] IStream stream);

		void Interpolate(
			[MarshalAs(UnmanagedType.Interface)] IStream strmOut, 
			[MarshalAs(UnmanagedType.Interface)] IStream strmFrom, 
			int cbStreamFrom, 
			[MarshalAs(UnmanagedType.Interface)] IStream strmTo, 
			int cbStreamTo, 
			double progress);
	}
}

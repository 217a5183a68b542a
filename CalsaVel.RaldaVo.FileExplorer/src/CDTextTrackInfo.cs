using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	/// <summary>
	/// I don't use the SDKMetadataTrackInfo object defined in
	/// Audio.Engine.cs because of marshaling issues:
	/// marshaling the char array to "Unicode" is 
	/// not supported on all platforms (e.g Windows 9x).
	/// </summary>
	[Guid("2958E302-9475-4313-8CB6-7395D5E2FAEC"),
	StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode),
	ComVisible(true)]
	public struct CDTextTrackInfo
	{
		/// <summary>
		/// Each field marshals as exactly 260 UTF-16 chars inline in the struct, so the layout must
		/// match the native side; shorter text is padded with nulls, read with
		/// InterfaceTools.CharArrayToString.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public System.Char[] Title;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public System.Char[] Artist;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public System.Char[] Album;

		// copy needed because the memory is allocated from C++ and 
		// the runtime will try to release it when the parent object
		// is released.  This allows the runtime to allocate its
		// own memory so it can be freed safely.
		public static CDTextTrackInfo Copy(CDTextTrackInfo copy)
		{
			// Only the array references are copied into a fresh struct; the returned value shares
			// the same char arrays as the argument.
			CDTextTrackInfo info = new CDTextTrackInfo();
			info.Title = copy.Title;
			info.Artist = copy.Artist;
			info.Album = copy.Album;
			return info;
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	/// <summary>
	/// A list of strings that the host fills (file extensions, associated files) or reads (files to delete,
	/// drag warnings); the caller owns the list object.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IStringList
	{
		void Add([MarshalAs(UnmanagedType.LPWStr)] string item);
		Int32 GetCount();
		void GetItem(Int32 index, [MarshalAs(UnmanagedType.BStr)] out string item);
	}

	/// <summary>
	/// Pairs of file names (from, to) that the host fills when a rename must also move associated files.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IRenameFileList
	{
		void Add([MarshalAs(UnmanagedType.LPWStr)] string fromFileName, [MarshalAs(UnmanagedType.LPWStr)] string toFileName);
		Int32 GetCount();
		void GetItem(Int32 index, [MarshalAs(UnmanagedType.BStr)] out string fromFileName, [MarshalAs(UnmanagedType.BStr)] out string toFileName);
	}

	/// <summary>
	/// Reads thumbnails of a media file into a caller-owned cx by cy pixel buffer.
	/// </summary>
	[ComVisible(true), Guid("4E84A73C-588A-4e32-A3F8-CC1E38E0B878"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVideoReader
	{
		void GetBestThumb(out Int64 frameIndex, IntPtr ptrScan0, int cx, int cy, out int realHR);
		void GetThumbForIndex(Int64 frameIndex, IntPtr ptrScan0, int cx, int cy, out int realHR);
	}

	/// <summary>
	/// One of the host's application fonts (GetAppFont with an AppFontID).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), ComVisible(true)]
	public struct AppFontInfo
	{
		public const int LF_FACESIZE = 32;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = LF_FACESIZE)]
		public char[] faceName;
		public Int32 height;
		public Int32 weight;
	}

	/// <summary>
	/// A region (marker range) of a media file: start and length in nanoseconds and its name.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), ComVisible(true)]
	public struct MediaRegionInfo
	{
		public const int MAX_NAME = 260;

		public Int64 ntStart;
		public Int64 ntLength;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_NAME)]
		public char[] name;
	}
}

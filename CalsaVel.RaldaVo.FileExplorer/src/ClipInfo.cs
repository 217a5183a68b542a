/*
 * Describes one media clip for COM calls: a file name inlined as a fixed 260-character Unicode
 * array, followed by two 64-bit values, ntStart and ntLength.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("9008F81B-6A08-41af-9D0F-863280E0ABAF"),
	StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode),
	ComVisible(true)]
	public struct ClipInfo
	{
		public const int MAX_PATH = 260;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PATH)]
		public char[] fileName;

		public long ntStart;
		public long ntLength;
	}
}

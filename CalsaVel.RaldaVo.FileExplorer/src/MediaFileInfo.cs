/*
 * Two sequential 64-bit fields, Length and StartingTimeCode, laid out for COM interop.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("16D5C088-7BDF-4D8F-BEF6-F2BE410D79F2"),
	StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode),
	ComVisible(true)]
	public struct MediaFileInfo
	{
		public Int64 Length;
		public Int64 StartingTimeCode;
	}
}

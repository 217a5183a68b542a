/*
 * Sequential COM struct of 16-bit flags describing what a selection allows, followed by a fixed
 * 260-character Unicode text buffer. It is the out result of IFileExplorerHost.QueryCapabilities.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("2A296C0E-DA95-40C7-8328-952AA7F5E1BE"),
	StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode),
	ComVisible(true)]
	public struct SelectionCapabilities
	{
		public short CanOpenProject;

		public short CanEditInVegas;

		public short CanOpenInTrimmer;

		public short CanAddToMediaPool;

		public short CanOpenInSoundEditor;

		public short CanOpenInViscosity;

		public short CanPlayMedia;

		public short CanAddToTimeLine;

		public short CanEditSourceProject;

		public short CanOpenProperties;

		public short CanRename;

		public short CanDelete;

		/// <summary>
		/// The buffer is null-padded; InterfaceTools.CharArrayToString cuts it at the first null.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public char[] OpenProjectText;
	}
}

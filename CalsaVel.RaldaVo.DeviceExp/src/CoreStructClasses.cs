using System;

using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// The ClipViewChoice enumeration defines which clips the user loaded in the Device Explorer Clip view.
	/// </summary>
	[Serializable]
	public enum ClipViewChoice
	{
		/// <summary>
		/// All clips on the device.
		/// </summary>
 		AllClips = 1,

		/// <summary>
		/// Only clips that were imported into the Project.
		/// </summary>
		JustImported,

		/// <summary>
		/// Only clips that weren't imported into the Project.
		/// </summary>
		JustNew
	}

	/// <summary>
	/// The ClipInfo structure is populated via DirectShow for File-Based capture devices.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	[Guid("9008F81B-6A08-41af-9D0F-863280E0ABAF"), ComVisible(true)]
	public struct ClipInfo
	{
		// Maximum number of characters in a path = 260
		public const int MAX_PATH = 260;
		/// <summary>
		/// A C-Style string containing the name of an available clip on a File-Based device.
		/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray,
		 SizeConst=MAX_PATH)]
		public char[] fileName;

		/// <summary>
		/// Sequential layout fixes the native field order as fileName, then ntStart, then ntLength,
		/// so reordering or resizing these fields breaks marshaling against the native definition.
		/// </summary>
		public long ntStart;

		/// <summary>
		/// Paired with ntStart to give the clip's length, as a 64-bit value.
		/// </summary>
		public long ntLength;
	}
}

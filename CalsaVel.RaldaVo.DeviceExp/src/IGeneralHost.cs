/*
 * Declares general host services the device explorer calls: adding media, formatting nanosecond
 * values as text, opening clips, reading media info and custom colors. Win32COLOR lists system
 * color indices in the Win32 GetSysColor numbering.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// IGeneralHost interface
	/// </summary>
	[ComVisible(true) , 
		Guid("6FAA7CAB-D04D-41c1-A224-A3EBA815FBFC") ,  
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGeneralHost
	{
		void AddMedia([MarshalAs(UnmanagedType.LPWStr)]string fileName);
		/// <summary>
		/// The callee writes into formattedNanos, and cch passes the buffer size in characters,
		/// which the StringBuilder's capacity must cover.
		/// </summary>
		void FormatNanosAsPosition(long nanos, StringBuilder formattedNanos, int cch);
		void FormatNanosAsLength(long nanos, StringBuilder formattedNanos, int cch);
		void OpenMediaInTrimmer(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ClipInfo[] mediaClips);
		void AddMediaToProjectMedia([MarshalAs(UnmanagedType.LPWStr)] string fileName);
		void GetMediaInfo([MarshalAs(UnmanagedType.LPWStr)]string fileName,
			StringBuilder info, int cch);
		void OpenMediaByHostAppPreference(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ClipInfo[] mediaClips);
		void GetUsingCustomAppColors(out uint val);
		/// <summary>
		/// syscolor is a uint, the same underlying type as Win32COLOR.
		/// </summary>
		void GetCustomAppColor(uint syscolor, out uint argb);
		void ShowDeviceExplorer();
	}

	public enum Win32COLOR : uint
	{
		COLOR_SCROLLBAR         = 0,
		COLOR_BACKGROUND,
		COLOR_ACTIVECAPTION,
		COLOR_INACTIVECAPTION,
		COLOR_MENU,
		COLOR_WINDOW,
		COLOR_WINDOWFRAME,
		COLOR_MENUTEXT,
		COLOR_WINDOWTEXT,
		COLOR_CAPTIONTEXT,
		COLOR_ACTIVEBORDER,
		COLOR_INACTIVEBORDER,
		COLOR_APPWORKSPACE,
		COLOR_HIGHLIGHT,
		COLOR_HIGHLIGHTTEXT,
		COLOR_BTNFACE,
		COLOR_BTNSHADOW,
		COLOR_GRAYTEXT,
		COLOR_BTNTEXT,
		COLOR_INACTIVECAPTIONTEXT,
		COLOR_BTNHIGHLIGHT,
		COLOR_3DDKSHADOW,
		COLOR_3DLIGHT,
		COLOR_INFOTEXT,
		COLOR_INFOBK,

		/// <summary>
		/// Implicit values run from 0 up to COLOR_INFOBK at 24, so the explicit 26 skips index 25.
		/// </summary>
		COLOR_HOTLIGHT          = 26,
		COLOR_GRADIENTACTIVECAPTION,
		COLOR_GRADIENTINACTIVECAPTION,
		COLOR_MENUHILIGHT,
		COLOR_MENUBAR,
	}
}

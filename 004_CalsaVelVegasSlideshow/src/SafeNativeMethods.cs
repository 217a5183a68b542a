using System;
using System.Runtime.InteropServices;
using System.Security;

namespace CalsaVel.Vegas.Slideshow
{
	[SuppressUnmanagedCodeSecurity]
	static class SafeNativeMethods
	{
		/// <summary>
		/// Compares strings the way Windows Explorer sorts, so "2" comes before "10".
		/// </summary>
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern int StrCmpLogicalW(String psz1, String psz2);
	}
}

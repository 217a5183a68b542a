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
		public static int StrCmpLogicalW(String psz1, String psz2)
		{
			// shlwapi is not there off Windows: the same order is made in managed code there.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return CompareLogical(psz1, psz2);
			return NativeStrCmpLogicalW(psz1, psz2);
		}

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrCmpLogicalW")]
		private static extern int NativeStrCmpLogicalW(String psz1, String psz2);

		/// <summary>
		/// Runs of digits compare by their value, everything else without regard to case.
		/// </summary>
		private static int CompareLogical(string x, string y)
		{
			int i = 0, j = 0;
			while (i < x.Length && j < y.Length)
			{
				if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
				{
					int si = i, sj = j;
					while (i < x.Length && char.IsDigit(x[i])) i++;
					while (j < y.Length && char.IsDigit(y[j])) j++;
					string nx = x.Substring(si, i - si).TrimStart('0'), ny = y.Substring(sj, j - sj).TrimStart('0');
					int c = nx.Length != ny.Length ? nx.Length.CompareTo(ny.Length) : string.CompareOrdinal(nx, ny);
					if (c != 0)
						return c;
				}
				else
				{
					int c = string.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
					if (c != 0)
						return c < 0 ? -1 : 1;
					i++;
					j++;
				}
			}
			return (x.Length - i).CompareTo(y.Length - j);
		}
	}
}

using System;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public static class InterfaceTools
	{
		// Internal helper function to find the length of a char array
		// being used as a string.  This is something the runtime can
		// do automatically when deserializing a string on method
		// return, but not when it's an element (non-byref) of a struct.
		private static int StrLen(System.Char[] str)
		{
			// Returns the index of the first null, or the full array length when no null is
			// present, so a full 260-char buffer stays whole.
			int i = 0;
			for (i = 0; i < str.Length; i++)
			{
				if (str[i] == 0) break;
			}
			return i;
		}

		// Remove any extraneous null or non-printing characters
		// from arrays created from text in unmanaged code.
		public static System.String CharArrayToString(System.Char[] arr)
		{
			// Cuts at the first null; a null array throws here and an empty array gives an empty
			// string.
			return new System.String(arr, 0, StrLen(arr));
		}
	}
}

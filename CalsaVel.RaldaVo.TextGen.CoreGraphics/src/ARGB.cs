/*
 * Builds colour values in fixed-layout structs for interop. The 4-byte form holds one byte per
 * channel and the 16-byte form holds one float per channel. Both put blue at the lowest offset and
 * alpha at the highest.
 */
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    [StructLayoutAttribute(LayoutKind.Explicit, Size = 4)]
    public struct ARGBPACKED
    {
        [FieldOffset(0)]
        public byte b;
        [FieldOffset(1)]
        public byte g;
        [FieldOffset(2)]
        public byte r;
        [FieldOffset(3)]
        public byte a;
        public static ARGBPACKED FromArgb(int alpha, int red, int green, int blue)
        {
            ARGBPACKED color;
            // Each channel goes through Macro.bound with the range 0 to 255 before the narrowing
            // cast to byte.
            color.b = (byte)Macro.bound(blue, 0, 255);
            color.g = (byte)Macro.bound(green, 0, 255);
            color.r = (byte)Macro.bound(red, 0, 255);
            color.a = (byte)Macro.bound(alpha, 0, 255);
            return color;
        }
    }

     [StructLayoutAttribute(LayoutKind.Explicit, Size = 16)]
    public struct ARGBFLOATPACKED
	{
		[FieldOffset(0)]
		public float b;
		[FieldOffset(4)]
		public float g;
		[FieldOffset(8)]
		public float r;
		[FieldOffset(12)]
		public float a;
		
		public static ARGBFLOATPACKED FromArgb(int alpha, int red, int green, int blue)
		{
			ARGBFLOATPACKED color;
			// There is no scaling and no bounds check, so alpha 255 becomes 255.0f rather than
			// 1.0f, and 300 stays 300.0f.
			color.b = (float)(blue); 
			color.g = (float)(green);
			color.r = (float)(red);
			color.a = (float)(alpha);
			return color;
		}
	}
}

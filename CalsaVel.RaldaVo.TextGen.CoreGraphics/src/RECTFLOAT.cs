/*
 * A 16-byte explicit-layout rectangle of four floats for interop. It is filled from a RectangleF
 * by copying left, top, width and height, so right and bottom are not stored.
 */
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
	[StructLayoutAttribute(LayoutKind.Explicit, Size = 16)]
	public struct RECTFLOAT
	{
		[FieldOffset(0)]
		public float left;
		[FieldOffset(4)]
		public float top;
		[FieldOffset(8)]
		public float width;
		[FieldOffset(12)]
		public float height;
		
		/// <summary>
		/// RectangleF(2, 3, 10, 5) gives left 2, top 3, width 10, height 5.
		/// </summary>
		public static RECTFLOAT FromRectangleF(System.Drawing.RectangleF rectf)
		{
			RECTFLOAT rc;
			rc.left = rectf.Left;
			rc.top = rectf.Top;
			rc.width = rectf.Width;
			rc.height = rectf.Height;
			
			return rc;
		}	
	}
}

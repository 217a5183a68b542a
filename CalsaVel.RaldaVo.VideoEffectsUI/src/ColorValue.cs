using System;
using System.Drawing;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
	/// <summary>
	/// A colour with red, green, blue and alpha each from 0 to 1.
	/// </summary>
	public struct ColorValue
	{
		public double R;
		public double G;
		public double B;
		public double A;

		public ColorValue(double r, double g, double b, double a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		/// <summary>The colour with its alpha in the A byte.</summary>
		public Color ToColor()
		{
			return Color.FromArgb(ColorTools.ValueToByte(A), ColorTools.ValueToByte(R),
				ColorTools.ValueToByte(G), ColorTools.ValueToByte(B));
		}
	}

	/// <summary>
	/// The channels a colour picker offers.
	/// </summary>
	public enum ColorSpace
	{
		RGBA,
		HSVA
	}
}

/*
 * Holds the formatting attributes that apply to one span of text: font, size, weight, slant,
 * codepage, alignment, optional colours, alpha values and direction. The default constructor
 * supplies the values for text that appears before any control word, and Copy gives an independent
 * snapshot through the copy constructor. AreEquivalent decides whether two runs of text can share
 * a single span.
 */
using System;
using System.Drawing;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf
{
	public class TextState
	{
		public TextState()
		{
			FontFamily = "Tahoma";
			FontSize = 9.0;
			Bold = false;
			Italic = false;
			Codepage = 1252;

			Alignment = TextAlignment.LeftAligned;

			ForegroundColor = null;
			BackgroundColor = null;

			ForegroundAlpha = 1.0;
			BackgroundAlpha = 1.0;

			RightToLeft = false;
		}

		/// <summary>
		/// Every property must be copied here; a property that is missed would reset in each copy.
		/// Colour values are nullable structs and strings are immutable, so the copy shares nothing
		/// that can change.
		/// </summary>
		public TextState(TextState ts)
		{
			FontFamily = ts.FontFamily;
			FontSize = ts.FontSize;
			Bold = ts.Bold;
			Italic = ts.Italic;
			Codepage = ts.Codepage;

			Alignment = ts.Alignment;

			ForegroundColor = ts.ForegroundColor;
			BackgroundColor = ts.BackgroundColor;

			ForegroundAlpha = ts.ForegroundAlpha;
			BackgroundAlpha = ts.BackgroundAlpha;

			RightToLeft = ts.RightToLeft;
		}

		public TextState Copy()
		{
			return new TextState(this);
		}

		public string FontFamily { get; set; }
		public double FontSize { get; set; }
		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public int Codepage { get; set; }

		public TextAlignment Alignment { get; set; }

		/// <summary>
		/// Null means that no colour was set, or that it was cleared by \cf0 or by an unknown
		/// index.
		/// </summary>
		public Nullable<Color> ForegroundColor { get; set; }
		public Nullable<Color> BackgroundColor { get; set; }

		public double ForegroundAlpha { get; set; }
		public double BackgroundAlpha { get; set; }

		public bool RightToLeft { get; set; }

		/// <summary>
		/// Doubles are compared exactly, so 0.5 and 0.5000001 stay in separate spans. Nullable
		/// colours are equal when both are null or when their values compare equal. Any new
		/// property must also be added here, or spans that differ in it would be merged.
		/// </summary>
		public static bool AreEquivalent(TextState left, TextState right)
		{
			return (left.FontFamily == right.FontFamily &&
					left.FontSize == right.FontSize &&
					left.Bold == right.Bold &&
					left.Italic == right.Italic &&
					left.Codepage == right.Codepage &&
					left.Alignment == right.Alignment &&
					left.ForegroundColor == right.ForegroundColor &&
					left.BackgroundColor == right.BackgroundColor &&
					left.ForegroundAlpha == right.ForegroundAlpha &&
					left.BackgroundAlpha == right.BackgroundAlpha &&
					left.RightToLeft == right.RightToLeft);
		}
	}
}

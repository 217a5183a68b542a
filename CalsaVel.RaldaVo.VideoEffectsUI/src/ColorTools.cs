using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
	public static class ColorTools
	{
		/// <summary>Maps 0..1 to 0..255, clamped and rounded.</summary>
		public static byte ValueToByte(double value)
		{
			if (Double.IsNaN(value) || value <= 0.0) return 0;
			if (value >= 1.0) return 255;
			return (byte)Math.Round(value * 255.0);
		}
	}

	public static class DrawTools
	{
		/// <summary>
		/// A tiled brush of light and dark checks, cellWidth by cellHeight each, with color painted
		/// over them, so a translucent colour shows its transparency.
		/// </summary>
		public static Brush CreateCheckboard(int cellWidth, int cellHeight, Color color)
		{
			Bitmap tile = new Bitmap(cellWidth * 2, cellHeight * 2);
			using (Graphics g = Graphics.FromImage(tile))
			{
				g.Clear(Color.White);
				g.FillRectangle(Brushes.LightGray, 0, 0, cellWidth, cellHeight);
				g.FillRectangle(Brushes.LightGray, cellWidth, cellHeight, cellWidth, cellHeight);
				using (Brush b = new SolidBrush(color))
					g.FillRectangle(b, 0, 0, tile.Width, tile.Height);
			}
			return new TextureBrush(tile, WrapMode.Tile);
		}
	}

	/// <summary>
	/// Settings the host hands to the library.
	/// </summary>
	public static class Controller
	{
		/// <summary>The host's UI scale; zero or less means the screen DPI decides.</summary>
		public static double ScaleFactor = 0;
	}
}

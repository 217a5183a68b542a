/*
 * Exposes one static skin palette as WPF colors and brushes. Initialize fills the shared
 * SkinColors instance with the skin's default values. Every property then reads that instance on
 * each access and converts its System.Drawing color to a System.Windows.Media color, so later
 * changes to the instance show up on the next read.
 */
using System.Windows.Media;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.RaldaVo.Archive
{
	public class AppColors
	{
		/// <summary>
		/// Every getter reads this instance, and only Initialize writes into it here.
		/// </summary>
		static SkinColors mySkinColors = new SkinColors();

		public static void Initialize()
		{
			Skins.Skins.SetupDefaultColorsSony(mySkinColors);
		}

		#region Colors

		/// <summary>
		/// Copies all four channels, alpha included, so an opaque skin color stays opaque.
		/// </summary>
		private static System.Windows.Media.Color CC(System.Drawing.Color c)
		{
			return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
		}

		/// <summary>
		/// Keeps red, green and blue but replaces alpha, so a = 0 gives a fully transparent color
		/// of the same hue.
		/// </summary>
		private static System.Windows.Media.Color CCA(System.Drawing.Color c, byte a)
		{
			return System.Windows.Media.Color.FromArgb(a, c.R, c.G, c.B);
		}

		public static System.Windows.Media.Color WindowBackground
		{
			get
			{
				return CC(mySkinColors.WindowBackground);
			}
		}

		public static System.Windows.Media.Color MenuBackground
		{
			get
			{
				return CC(mySkinColors.MenuBackground);
			}
		}

		public static System.Windows.Media.Color ControlLight
		{
			get
			{
				return CC(mySkinColors.ControlLight);
			}
		}

		public static System.Windows.Media.Color ControlLightLight
		{
			get
			{
				return CC(mySkinColors.ControlLightLight);
			}
		}

		public static System.Windows.Media.Color ControlDarkDark
		{
			get
			{
				return CC(mySkinColors.ControlDarkDark);
			}
		}

		public static System.Windows.Media.Color ControlHighlight
		{
			get
			{
				return CC(mySkinColors.Highlight);
			}
		}

		public static System.Windows.Media.Color ControlHighlightText
		{
			get
			{
				return CC(mySkinColors.HighlightText);
			}
		}

		public static System.Windows.Media.Color GrayText
		{
			get
			{
				return CC(mySkinColors.GrayText);
			}
		}

		public static System.Windows.Media.Color WindowBackgroundTransparent
		{
			get
			{
				return CCA(mySkinColors.WindowBackground, 0);
			}
		}

		#endregion Colors

		#region Brushes

		/// <summary>
		/// Builds a new brush on every call, so each property read returns a separate, unfrozen
		/// brush object.
		/// </summary>
		private static SolidColorBrush B(System.Drawing.Color c)
		{
			return new SolidColorBrush(CC(c));
		}

		public static System.Windows.Media.SolidColorBrush WindowBackgroundBrush
		{
			get
			{
				return B(mySkinColors.WindowBackground);
			}
		}

		public static System.Windows.Media.SolidColorBrush MenuBackgroundBrush
		{
			get
			{
				return B(mySkinColors.MenuBackground);
			}
		}

		public static System.Windows.Media.SolidColorBrush ControlDarkDarkBrush
		{
			get
			{
				return B(mySkinColors.ControlDarkDark);
			}
		}

		#endregion Brushes
	}
}

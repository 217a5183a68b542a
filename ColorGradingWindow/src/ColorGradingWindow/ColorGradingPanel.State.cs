/*
 * Holds the panel's shared state: the effect target, which starts at event level with all four
 * target references null, static per-channel command lists, static camera and look LUT
 * collections, step sizes for key modifiers, and a tolerance constant. It also declares a small
 * four-value struct, a temperature and tint pair, and the undo and redo delegate signatures.
 */
using System;
using System.Collections.ObjectModel;
using CalsaVel.Vegas;

namespace ColorGradingWindow
{
public partial class ColorGradingPanel : System.Windows.Controls.UserControl
{
    public FxLevels _fxLevels = FxLevels.Event;
		public VideoEvent _VideoEvent = null;
		public Track _Track = null;
		public Media _Media = null;
		public BusTrack _BusTrack = null;
    private static bool isExtendedCurvesView = false;
    private static string scriptName = "Color Grading";
    /// <summary>
    /// These command lists and the two LUT collections below are static, so every panel instance
    /// reads and changes the same contents.
    /// </summary>
    public static ObservableCollectionEx<String> RGB_Command = new ObservableCollectionEx<string>();
		public static ObservableCollectionEx<String> R_Command = new ObservableCollectionEx<string>();
		public static ObservableCollectionEx<String> G_Command = new ObservableCollectionEx<string>();
		public static ObservableCollectionEx<String> B_Command = new ObservableCollectionEx<string>();
		
    public static ObservableCollection<LUT> cameraLuts = new ObservableCollection<LUT>();
    public static ObservableCollection<LUT> lookLuts = new ObservableCollection<LUT>();
		
		private static double leftKeyModifier = 0.1;
		private static double controlKeyModifier = 0.1;
		private static double leftKeyModifierPrinterLights = 0.1;
		private static double controlKeyModifierPrinterLights = 0.1;
		/// <summary>
		/// 1.0E-15 is far below any visible change in a double in the 0 to 1 range.
		/// </summary>
		private static double Tolerance = 1.0E-15;

		private struct Ruvt
		{
			public double r;

			public double u;

			public double v;

			public double t;

			public Ruvt(double r, double u, double v, double t)
			{
				this.r = r;
				this.u = u;
				this.v = v;
				this.t = t;
			}
		}

		public class TemperatureTint
		{
			public double Temperature
			{
				get;
				set;
			}

			public double Tint
			{
				get;
				set;
			}
		}

    public delegate void PerformRedoEventHandler();
		public delegate void PerformUndoEventHandler();

	} // ColorGradingPanel
} // Namespace ColorGradingWindow

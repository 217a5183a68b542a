/*
 * Describes a ribbon menu item that carries an AutoAdjust mode alongside its header text, plus
 * four curve strings that a caller can fill in later.
 */
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace ColorGradingWindow
{
    public class AutoModeMenuItem : RibbonMenuItem
    {
        internal AutoAdjust Mode { get; set; }
        internal string CurveY { get; set; }
        internal string CurveR { get; set; }
        internal string CurveG { get; set; }
        internal string CurveB { get; set; }

        internal AutoModeMenuItem()
        {
            // The chained assignment gives the header and all four curve strings the same empty
            // string, so none of them starts out null.
            this.Header = CurveY = CurveR = CurveG = CurveB = "";
            this.Mode = AutoAdjust.None;
        }

        public AutoModeMenuItem(string name, AutoAdjust mode) : this()
        {
            this.Header = name;
            this.Mode = mode;
        }
    }
}

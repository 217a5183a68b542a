/*
 * Models a curve control point: a position, start and end colors, four handle values (BezHOut,
 * BezVOut, BezHIn, BezVIn), and selection and lock flags.
 */
using System.Windows.Media;

namespace ColorGradingWindow
{
    public class Dot
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public System.Windows.Media.Color StartColor { get; set; }
        public System.Windows.Media.Color EndColor { get; set; }
        public double BezHOut { get; set; }
        public double BezVOut { get; set; }
        public double BezHIn { get; set; }
        public double BezVIn { get; set; }
        public bool IsSelected { get; set; }
        public bool IsLocked { get; set; }


        public Dot()
        {

        }

        /// <summary>
        /// Copies each property field by field, so later edits to either Dot leave the other
        /// unchanged because Color is a struct. A null x throws a NullReferenceException on the
        /// first read.
        /// </summary>
        public Dot(Dot x)
        {
            this.Left = x.Left;
            this.Top = x.Top;
            this.StartColor = x.StartColor;
            this.EndColor = x.EndColor;
            this.BezHOut = x.BezHOut;
            this.BezVOut = x.BezVOut;
            this.BezHIn = x.BezHIn;
            this.BezVIn = x.BezVIn;
            this.IsSelected = x.IsSelected;
            this.IsLocked = x.IsLocked;

        }

    }
}

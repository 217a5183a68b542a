/*
 * Draws Bezier tangent handles for each curve point onto TangentLinesCanvas, rebuilding the canvas
 * on each call. PaintTangentLines picks a drawing routine from
 * ColorGradingWindow.Modes.currentMode. Point positions and handle offsets come from
 * ColorGradingWindow.DotsList as fractions of the canvas size and are scaled by ActualWidth and
 * ActualHeight, so the canvas must already be laid out with a real size. Each point yields two
 * Paths: a thick ColorBG stroke under a thin TextColor stroke. Their visibility follows the
 * current line setting, and their dash pattern follows the point's lock state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace HueVSHue {
    public partial class TangentLinesControl : UserControl {
        public TangentLinesControl() {
            InitializeComponent();
        }

        public void PaintTangentLines() {
            // The three H-prefixed modes use the routine that draws both handles on every point.
            // The S- and L-prefixed groups both use the finite routine. For any other mode value
            // none of the branches run, so the canvas keeps whatever it last showed.
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH ||
                ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS ||
                ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL) {
                PaintAroundTheWorldTangentLines();
            }

            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvH ||
                ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvS ||
                ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvL) {
                PaintFiniteTangentLines();
            }

            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvH ||
                ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvS ||
                ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvL) {
                PaintFiniteTangentLines();
            }
        }

        public void PaintFiniteTangentLines() {
            // Clearing first makes each call replace the previous drawing instead of stacking on
            // it. The loop then adds exactly two Paths per point, so n points give 2n children.
            TangentLinesCanvas.Children.Clear();
            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++) {
                // Left and Top are fractions of the canvas. For example, Left 0.25 on a 400-wide
                // canvas gives x = 100. If layout has not happened yet, ActualWidth is 0 and every
                // point collapses to the origin.
                double xPos = TangentLinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                double yPos = TangentLinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top;

                double bezHIn = TangentLinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHIn;
                double bezVIn = TangentLinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVIn;
                double bezHOut = TangentLinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHOut;
                double bezVOut = TangentLinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVOut;

                Point pp = new Point(xPos, yPos);
                // The incoming handle subtracts its horizontal offset and the outgoing one adds
                // it, while both add their vertical offset. With the point at x = 100 on a
                // 400-wide canvas and BezHIn = BezHOut = 0.1, the incoming end sits at x = 60 and
                // the outgoing end at x = 140. Vertical direction comes only from the sign of
                // BezVIn and BezVOut.
                Point pTangI = new Point(xPos - bezHIn, yPos + bezVIn);
                Point pTangO = new Point(xPos + bezHOut, yPos + bezVOut);

                LineGeometry bezI = new LineGeometry();
                bezI.StartPoint = pp;
                bezI.EndPoint = pTangI;


                LineGeometry bezO = new LineGeometry();
                bezO.StartPoint = pp;
                bezO.EndPoint = pTangO;

                GeometryGroup gc = new GeometryGroup();

                // The first point gets no incoming handle and the last point gets no outgoing one.
                // A list with a single point therefore gets an empty group and draws nothing
                // visible.
                if (i > 0) {
                    gc.Children.Add(bezI);
                }

                if (i < ColorGradingWindow.DotsList.Items.Count - 1) {
                    gc.Children.Add(bezO);
                }

                Path bezLines = new Path();
                // This wide background-coloured stroke is added before the thin handle line of the
                // same point, so the thin line renders on top of it.
                bezLines.Stroke = (SolidColorBrush)Resources["ColorBG"];
                bezLines.StrokeThickness = 3;
                bezLines.Data = gc;
                // Each Path carries its point as DataContext, which ties the drawn line to the
                // item it came from.
                bezLines.DataContext = ColorGradingWindow.DotsList.Items[i];
                // Smooth and Selected hide the line, Show makes it visible, and any other setting
                // leaves the default visibility. The later check must follow the hiding one,
                // because under Selected it re-shows only the selected points.
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth ||
                    ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) { bezLines.Visibility = Visibility.Hidden; }
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Show) { bezLines.Visibility = Visibility.Visible; }
                if (ColorGradingWindow.DotsList.Items[i].IsSelected == true && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) {
                    bezLines.Visibility = Visibility.Visible;
                }

                TangentLinesCanvas.Children.Add(bezLines);

                // The handle line reuses the same endpoints as the background stroke but needs its
                // own LineGeometry instances, because it belongs to a separate Path.
                LineGeometry HandleI = new LineGeometry();
                HandleI.StartPoint = pp;
                HandleI.EndPoint = pTangI;


                LineGeometry HandleO = new LineGeometry();
                HandleO.StartPoint = pp;
                HandleO.EndPoint = pTangO;

                GeometryGroup gh = new GeometryGroup();

                // The same first-point and last-point exclusions as the background group keep the
                // two strokes matched.
                if (i > 0) {
                    gh.Children.Add(HandleI);
                }

                if (i < ColorGradingWindow.DotsList.Items.Count - 1) {
                    gh.Children.Add(HandleO);
                }

                Path HandleLines = new Path();
                HandleLines.Stroke = (SolidColorBrush)Resources["TextColor"];
                HandleLines.StrokeThickness = 1;
                HandleLines.Data = gh;
                HandleLines.DataContext = ColorGradingWindow.DotsList.Items[i];
                // Unlocked points get a dashed handle with 3 units on and 2 off. These units scale
                // by StrokeThickness, which is 1 here, so the pattern is 3 px on and 2 px off.
                // Locked points keep a solid line.
                if (ColorGradingWindow.DotsList.Items[i].IsLocked == false) {
                    DoubleCollection DashArray = new DoubleCollection();
                    DashArray.Add(3);
                    DashArray.Add(2);
                    HandleLines.StrokeDashArray = DashArray;
                }

                // The visibility rules match those of the background stroke, so both strokes of a
                // point always show or hide together.
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth ||
                    ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) { HandleLines.Visibility = Visibility.Hidden; }
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Show) { HandleLines.Visibility = Visibility.Visible; }
                if (ColorGradingWindow.DotsList.Items[i].IsSelected == true && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) {
                    HandleLines.Visibility = Visibility.Visible;
                }

                TangentLinesCanvas.Children.Add(HandleLines);
            }
        }

        /// <summary>
        /// This routine works like PaintFiniteTangentLines except that no point is exempt from
        /// either handle. The first and last points draw both an incoming and an outgoing line.
        /// </summary>
        public void PaintAroundTheWorldTangentLines() {
            TangentLinesCanvas.Children.Clear();
            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++) {
                double xPos = TangentLinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                double yPos = TangentLinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top;

                double bezHIn = TangentLinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHIn;
                double bezVIn = TangentLinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVIn;
                double bezHOut = TangentLinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHOut;
                double bezVOut = TangentLinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVOut;

                Point pp = new Point(xPos, yPos);
                Point pTangI = new Point(xPos - bezHIn, yPos + bezVIn);
                Point pTangO = new Point(xPos + bezHOut, yPos + bezVOut);

                LineGeometry bezI = new LineGeometry();
                bezI.StartPoint = pp;
                bezI.EndPoint = pTangI;


                LineGeometry bezO = new LineGeometry();
                bezO.StartPoint = pp;
                bezO.EndPoint = pTangO;

                GeometryGroup gc = new GeometryGroup();
                // Both handles are added whatever the index, unlike the index checks in the finite
                // routine.
                gc.Children.Add(bezI);
                gc.Children.Add(bezO);

                Path bezLines = new Path();
                bezLines.Stroke = (SolidColorBrush)Resources["ColorBG"];
                bezLines.StrokeThickness = 3;
                bezLines.Data = gc;
                bezLines.DataContext = ColorGradingWindow.DotsList.Items[i];
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth ||
                    ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) { bezLines.Visibility = Visibility.Hidden; }
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Show) { bezLines.Visibility = Visibility.Visible; }
                if (ColorGradingWindow.DotsList.Items[i].IsSelected == true && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) {
                    bezLines.Visibility = Visibility.Visible;
                }

                TangentLinesCanvas.Children.Add(bezLines);

                LineGeometry HandleI = new LineGeometry();
                HandleI.StartPoint = pp;
                HandleI.EndPoint = pTangI;


                LineGeometry HandleO = new LineGeometry();
                HandleO.StartPoint = pp;
                HandleO.EndPoint = pTangO;

                GeometryGroup gh = new GeometryGroup();
                // The thin handle group likewise keeps both lines for every point, which keeps it
                // in step with the background group above.
                gh.Children.Add(HandleI);
                gh.Children.Add(HandleO);

                Path HandleLines = new Path();
                HandleLines.Stroke = (SolidColorBrush)Resources["TextColor"];
                HandleLines.StrokeThickness = 1;
                HandleLines.Data = gh;
                HandleLines.DataContext = ColorGradingWindow.DotsList.Items[i];
                // The dash rule matches the finite routine: unlocked points are dashed and locked
                // points stay solid.
                if (ColorGradingWindow.DotsList.Items[i].IsLocked == false) {
                    DoubleCollection DashArray = new DoubleCollection();
                    DashArray.Add(3);
                    DashArray.Add(2);
                    HandleLines.StrokeDashArray = DashArray;
                }

                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth ||
                    ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) { HandleLines.Visibility = Visibility.Hidden; }
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Show) { HandleLines.Visibility = Visibility.Visible; }
                if (ColorGradingWindow.DotsList.Items[i].IsSelected == true && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) {
                    HandleLines.Visibility = Visibility.Visible;
                }

                // This is added after the background stroke, so it renders above it, just as in
                // the finite routine.
                TangentLinesCanvas.Children.Add(HandleLines);
            }
        }
    }
}

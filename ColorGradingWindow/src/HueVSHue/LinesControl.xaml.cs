/*
 * Draws the editable curve of the color grading view as cubic Bezier segments on LinesCanvas. Dot
 * positions and handle lengths come from the shared ColorGradingWindow.DotsList, where Left, Top
 * and the handle values are fractions of the canvas size. PaintLines clears the canvas and picks a
 * layout: one flat default line when there are no dots, otherwise one segment per gap between
 * neighbouring dots plus a lead-in and a lead-out segment. Each segment is stacked as three paths:
 * a wide transparent one that takes the mouse, then a background stroke and a thin visible stroke
 * that ignore hit testing. Double-clicking the wide path inserts a dot into DotsList at the index
 * held in its Tag, then calls the panel's repaint methods.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace HueVSHue
{
    /// <summary>
    /// Interaction logic for LinesControl.xaml
    /// </summary>
    public partial class LinesControl : UserControl
    {
        /// <summary>
        /// Smallest horizontal gap, as a fraction of canvas width, that AddDot keeps between a new
        /// dot and any existing one. With .01 on a 400-pixel canvas, a double click closer than 4
        /// pixels to a dot's x position adds nothing. Being public and static, a change applies to
        /// every instance.
        /// </summary>
        public static double barrier = .01;
        public LinesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole curve in absolute pixels computed from ActualWidth and ActualHeight
        /// at the moment of the call. Drawn lines therefore do not follow later changes to
        /// DotsList, the mode or the canvas size until this runs again.
        /// </summary>
        public void PaintLines()
        {
            // Clearing first keeps each call from stacking new paths on top of those from the
            // previous call.
            LinesCanvas.Children.Clear();
            // Both segment painters read Items[0] on their first pass even when the list is empty,
            // so an empty list is routed to the default line instead.
            if(ColorGradingWindow.DotsList.Items.Count >=1)
            {
                PaintInbetweenLines();
            }
            else
            {
                PaintDefaultLine();
            }
        }

        /// <summary>
        /// Draws a flat line across the middle of the canvas from the left edge to the right edge.
        /// Its Tag is -1, which AddDot replaces with 0 because the list is empty at that point.
        /// </summary>
        void PaintDefaultLine()
        {
            double x1 = LinesCanvas.ActualWidth * (0);
            double y1 = LinesCanvas.ActualHeight * (.5);

            double x2 = LinesCanvas.ActualWidth * (1.0);
            double y2 = LinesCanvas.ActualHeight * (.5);

            // Both handle offsets are half the width with no vertical part, so the two control
            // points meet at the centre and the Bezier is a straight horizontal line. On a 200x100
            // canvas the points are (0,50), (100,50), (100,50) and (200,50).
            double x3In = LinesCanvas.ActualWidth * (.5);
            double y3In = LinesCanvas.ActualHeight * (0);

            double x3Out = LinesCanvas.ActualWidth * (.5);
            double y3Out = LinesCanvas.ActualHeight * (0);


            Point startPoint1 = new Point(x1, y1);
            Point intboxPoint1 = new Point(x1 + x3Out, y1 + y3Out);

            Point intboxPoint2 = new Point(x2 - x3In, y2 + y3In);
            Point endPoint2 = new Point(x2, y2);

            // The same start, control and end points are used below to build three separate
            // geometries, one for each stacked path.
            PathFigure pathFigure = new PathFigure();
            BezierSegment bezierSegment = new BezierSegment();

            pathFigure.StartPoint = startPoint1;
            bezierSegment.Point1 = intboxPoint1;
            bezierSegment.Point2 = intboxPoint2;
            bezierSegment.Point3 = endPoint2;

            PathSegmentCollection Segments = new PathSegmentCollection
            {
                bezierSegment
    };
            pathFigure.Segments = Segments;

            PathFigureCollection pathFigureCollection = new PathFigureCollection
            {
                pathFigure
            };

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            // Hit target: a 10-pixel stroke with a Transparent brush stays hit-testable in WPF
            // while remaining invisible, giving the thin line a wider area for mouse enter, leave
            // and down events.
            Path path = new Path()
            {
                Stroke = new SolidColorBrush(Colors.Transparent),
                StrokeThickness = 10,
                Data = pathGeometry,
                Tag = Convert.ToInt32(-1)
            };
            // Handlers sit only on this path. The two strokes added after it have IsHitTestVisible
            // off, so clicks over them reach this path even though it lies below them.
            path.MouseEnter += (o, s) =>
            {
                OverLine(o, s);
            };

            path.MouseLeave += (o, s) =>
            {
                LeaveLine(o, s);
            };

            path.MouseDown += (o, s) =>
            {
                AddDot(o, s);
            };
            path.Data = pathGeometry;

            LinesCanvas.Children.Add(path);

            //BORDER

            PathFigure pathFigurebg = new PathFigure();
            // Outline stroke, 3 pixels wide in the ColorBG resource brush, drawn under the 1-pixel
            // line. The cast expects that resource to be a SolidColorBrush.
            BezierSegment bezierSegmentbg = new BezierSegment();

            pathFigurebg.StartPoint = startPoint1;
            bezierSegmentbg.Point1 = intboxPoint1;
            bezierSegmentbg.Point2 = intboxPoint2;
            bezierSegmentbg.Point3 = endPoint2;

            PathSegmentCollection Segmentsbg = new PathSegmentCollection();

            Segmentsbg.Add(bezierSegmentbg);

            pathFigurebg.Segments = Segmentsbg;

            PathFigureCollection pathFigureCollectionbg = new PathFigureCollection();

            pathFigureCollectionbg.Add(pathFigurebg);

            PathGeometry pathGeometrybg = new PathGeometry();
            pathGeometrybg.Figures = pathFigureCollectionbg;

            Path pathbg = new Path();
            pathbg.Stroke = (SolidColorBrush)Resources["ColorBG"];
            pathbg.StrokeThickness = 3;
            pathbg.Data = pathGeometrybg;
            pathbg.IsHitTestVisible = false;
            LinesCanvas.Children.Add(pathbg);

            // The visible line, 1 pixel wide in the TextColor resource brush, is added last so it
            // is drawn on top.
            PathFigure pathFigureM = new PathFigure();
            BezierSegment bezierSegmentM = new BezierSegment();

            pathFigureM.StartPoint = startPoint1;
            bezierSegmentM.Point1 = intboxPoint1;
            bezierSegmentM.Point2 = intboxPoint2;
            bezierSegmentM.Point3 = endPoint2;

            PathSegmentCollection SegmentsM = new PathSegmentCollection();

            SegmentsM.Add(bezierSegmentM);

            pathFigureM.Segments = SegmentsM;

            PathFigureCollection pathFigureCollectionM = new PathFigureCollection();

            pathFigureCollectionM.Add(pathFigureM);

            PathGeometry pathGeometryM = new PathGeometry();
            pathGeometryM.Figures = pathFigureCollectionM;

            Path pathM = new Path();
            pathM.Stroke = (SolidColorBrush)Resources["TextColor"];
            pathM.StrokeThickness = 1;
            pathM.Data = pathGeometryM;
            pathM.IsHitTestVisible = false;
            LinesCanvas.Children.Add(pathM);
        }

        /// <summary>
        /// Modes whose names start with H get the wrapping layout, and those starting with S or L
        /// get the open-ended one. A mode outside these nine draws nothing, leaving the canvas
        /// empty after PaintLines cleared it.
        /// </summary>
        void PaintInbetweenLines()
        {
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
            {
                PaintAroundTheWorldLines();
            }
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvL)
            {
                PaintFiniteLines();
            }
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvL)
            {
                PaintFiniteLines();
            }
        }
        /// <summary>
        /// Draws Count + 1 segments. n = -1 is a lead-in from a ghost point one width left of the
        /// first dot, and each n from 0 to Count-2 joins dot n to dot n+1. n = Count-1 is a
        /// lead-out to a ghost point one width right of the last dot. Both ghosts share the height
        /// of their neighbouring dot and both end segments have zero handles, so the curve runs
        /// flat before the first dot and after the last.
        /// </summary>
        void PaintFiniteLines()
        {
            // These carry over between passes, but exactly one branch below sets each of them on
            // every pass, so no value from a previous segment is reused.
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0, x3In = 0, y3In = 0, x3Out = 0, y3Out = 0;

            for (int n = -1; n < ColorGradingWindow.DotsList.Items.Count; n++) {
                if (n < 0)
                {
                    // Ghost start: Left - 1 places it one canvas width left of the first dot. For
                    // example, Left 0.3 on a 200-pixel canvas gives x = -140.
                    x1 = LinesCanvas.ActualWidth * (ColorGradingWindow.DotsList.Items[0].Left-1);
                    y1 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[0].Top;
                }
                if (n >= 0)
                {
                    x1 = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n].Left;
                    y1 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n].Top;
                }

                if (n < 0)
                {
                    x2 = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[0].Left;
                    y2 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[0].Top;
                }
                // Interior segment: ending at the next dot means segment n spans dots n and n+1.
                if (n < ColorGradingWindow.DotsList.Items.Count - 1 && n >= 0)
                {
                    x2 = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n + 1].Left;
                    y2 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n + 1].Top;
                }
                // Left + 1 puts the end one width to the right of the last dot. For example, Left
                // 0.8 on 200 pixels gives x = 360.
                if (n == ColorGradingWindow.DotsList.Items.Count - 1)//last dot, create ghost dot
                {
                    x2 = LinesCanvas.ActualWidth * (1 + ColorGradingWindow.DotsList.Items[n].Left);
                    y2 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n].Top;
                }

                if (n < 0)
                {
                    x3Out = 0;
                    y3Out = 0;
                }
                // The start dot's out handle shapes how the segment leaves dot n.
                if (n >= 0)
                {
                    x3Out = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n].BezHOut;
                    y3Out = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n].BezVOut;
                }

                if (n < 0)
                {
                    x3In = 0;
                    y3In = 0;
                }
                // The in handle is read from dot n+1, where the segment arrives.
                if (n < ColorGradingWindow.DotsList.Items.Count - 1 && n >= 0)
                {
                    x3In = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n + 1].BezHIn;
                    y3In = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n + 1].BezVIn;
                }
                // The lead-out clears all four offsets, including the out handle just read from
                // the last dot, so it is a straight line.
                if (n == ColorGradingWindow.DotsList.Items.Count - 1)
                {
                    x3Out = 0;
                    y3Out = 0;
                    x3In = 0;
                    y3In = 0;
                }

                // The out handle is added to the start point, while the horizontal in handle is
                // subtracted from the end point, so a positive BezHIn pulls the second control
                // point back toward the start. Vertical offsets are added in both cases. On
                // 200x100, a dot at (0.25,0.5) with BezHOut 0.1 and BezVOut 0 gives a first
                // control point of (70,50).
                Point startPoint1 = new Point(x1, y1);
                Point intboxPoint1 = new Point(x1 + x3Out, y1 + y3Out);

                Point intboxPoint2 = new Point(x2 - x3In, y2 + y3In);
                Point endPoint2 = new Point(x2, y2);

                PathFigure pathFigure = new PathFigure();
                BezierSegment bezierSegment = new BezierSegment();

                pathFigure.StartPoint = startPoint1;
                bezierSegment.Point1 = intboxPoint1;
                bezierSegment.Point2 = intboxPoint2;
                bezierSegment.Point3 = endPoint2;

                PathSegmentCollection Segments = new PathSegmentCollection
                {
                    bezierSegment
    };
                pathFigure.Segments = Segments;

                PathFigureCollection pathFigureCollection = new PathFigureCollection
                {
                    pathFigure
                };

                PathGeometry pathGeometry = new PathGeometry
                {
                    Figures = pathFigureCollection
                };

                // Tag n+1 is the DotsList index a new dot takes when this segment is
                // double-clicked: 0 for the lead-in, n+1 between dots n and n+1, and Count for the
                // lead-out, which appends.
                Path path = new Path()
                {
                    Stroke = new SolidColorBrush(Colors.Transparent),
                    StrokeThickness = 10,
                    Data = pathGeometry,
                    Tag = Convert.ToInt32(n + 1)
                };
                path.MouseEnter += (o, s) =>
                {
                    OverLine(o, s);
                };

                path.MouseLeave += (o, s) =>
                {
                    LeaveLine(o, s);
                };

                path.MouseDown += (o, s) =>
                {
                    AddDot(o, s);
                };

                LinesCanvas.Children.Add(path);

                //BORDER

                PathFigure pathFigurebg = new PathFigure();
                // Same outline and visible stroke as in PaintDefaultLine, rebuilt from this
                // segment's four points.
                BezierSegment bezierSegmentbg = new BezierSegment();

                pathFigurebg.StartPoint = startPoint1;
                bezierSegmentbg.Point1 = intboxPoint1;
                bezierSegmentbg.Point2 = intboxPoint2;
                bezierSegmentbg.Point3 = endPoint2;

                PathSegmentCollection Segmentsbg = new PathSegmentCollection();

                Segmentsbg.Add(bezierSegmentbg);

                pathFigurebg.Segments = Segmentsbg;

                PathFigureCollection pathFigureCollectionbg = new PathFigureCollection();

                pathFigureCollectionbg.Add(pathFigurebg);

                PathGeometry pathGeometrybg = new PathGeometry();
                pathGeometrybg.Figures = pathFigureCollectionbg;

                Path pathbg = new Path();
                pathbg.Stroke = (SolidColorBrush)Resources["ColorBG"];
                pathbg.StrokeThickness = 3;
                pathbg.Data = pathGeometrybg;
                pathbg.IsHitTestVisible = false;
                LinesCanvas.Children.Add(pathbg);

                PathFigure pathFigureM = new PathFigure();
                BezierSegment bezierSegmentM = new BezierSegment();

                pathFigureM.StartPoint = startPoint1;
                bezierSegmentM.Point1 = intboxPoint1;
                bezierSegmentM.Point2 = intboxPoint2;
                bezierSegmentM.Point3 = endPoint2;

                PathSegmentCollection SegmentsM = new PathSegmentCollection();

                SegmentsM.Add(bezierSegmentM);

                pathFigureM.Segments = SegmentsM;

                PathFigureCollection pathFigureCollectionM = new PathFigureCollection();

                pathFigureCollectionM.Add(pathFigureM);

                PathGeometry pathGeometryM = new PathGeometry();
                pathGeometryM.Figures = pathFigureCollectionM;

                Path pathM = new Path();
                pathM.Stroke = (SolidColorBrush)Resources["TextColor"];
                pathM.StrokeThickness = 1;
                // Only the two end segments, which lie outside the range of real dots, get a 3-on,
                // 2-off dash pattern.
                if(n < 0 || n == ColorGradingWindow.DotsList.Items.Count - 1)
                {
                    DoubleCollection myCollection = new DoubleCollection();
                    myCollection.Add(3.0);
                    myCollection.Add(2.0);

                    pathM.StrokeDashArray = myCollection;
                }
                pathM.Data = pathGeometryM;
                pathM.IsHitTestVisible = false;
                
                LinesCanvas.Children.Add(pathM);
            }
        }

        /// <summary>
        /// Draws Count + 1 segments whose ends wrap horizontally. The lead-in runs from a copy of
        /// the last dot shifted one width left to the first dot. The lead-out runs from the last
        /// dot to a copy of the first dot shifted one width right. With dots at Left 0.2 and 0.7,
        /// the segments span -0.3 to 0.2, 0.2 to 0.7 and 0.7 to 1.2, so the lead-in is the lead-out
        /// moved one width left. With one dot, both ends join that dot to its own copies.
        /// </summary>
        void PaintAroundTheWorldLines()
        {
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0, x3In = 0, y3In = 0, x3Out = 0, y3Out = 0;

            for (int n = -1; n < ColorGradingWindow.DotsList.Items.Count; n++)
            {
                if (n < 0)
                {
                    // The last dot moved left by one width, at the last dot's height; for example,
                    // Left 0.7 becomes -0.3.
                    x1 = LinesCanvas.ActualWidth * (ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count-1].Left - 1);
                    y1 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].Top;
                }
                if (n >= 0)
                {
                    x1 = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n].Left;
                    y1 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n].Top;
                }

                if (n < 0)
                {
                    x2 = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[0].Left;
                    y2 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[0].Top;
                }
                if (n < ColorGradingWindow.DotsList.Items.Count - 1 && n >= 0)
                {
                    x2 = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n + 1].Left;
                    y2 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n + 1].Top;
                }
                if (n == ColorGradingWindow.DotsList.Items.Count - 1)//last dot, create ghost dot
                {
                    // The target is the first dot, not the last, moved right by one width. This
                    // puts the lead-out's end exactly one width right of the lead-in's end.
                    x2 = LinesCanvas.ActualWidth * (1 + ColorGradingWindow.DotsList.Items[0].Left);
                    y2 = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[0].Top;
                }

                // The lead-in keeps the last dot's out handle and the first dot's in handle, the
                // same pair the lead-out uses, so both copies of the wrapped gap have the same
                // shape.
                if (n < 0)
                {
                    x3Out = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].BezHOut;
                    y3Out = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].BezVOut;
                }
                if (n >= 0)
                {
                    x3Out = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n].BezHOut;
                    y3Out = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n].BezVOut;
                }

                if (n < 0)
                {
                    x3In = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[0].BezHIn;
                    y3In = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[0].BezVIn;
                }
                if (n < ColorGradingWindow.DotsList.Items.Count - 1 && n >= 0)
                {
                    x3In = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[n + 1].BezHIn;
                    y3In = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[n + 1].BezVIn;
                }
                if (n == ColorGradingWindow.DotsList.Items.Count - 1)
                {
                    x3In = LinesCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[0].BezHIn;
                    y3In = LinesCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[0].BezVIn;
                }

                Point startPoint1 = new Point(x1, y1);
                Point intboxPoint1 = new Point(x1 + x3Out, y1 + y3Out);

                Point intboxPoint2 = new Point(x2 - x3In, y2 + y3In);
                Point endPoint2 = new Point(x2, y2);

                PathFigure pathFigure = new PathFigure();
                BezierSegment bezierSegment = new BezierSegment();

                pathFigure.StartPoint = startPoint1;
                bezierSegment.Point1 = intboxPoint1;
                bezierSegment.Point2 = intboxPoint2;
                bezierSegment.Point3 = endPoint2;

                PathSegmentCollection Segments = new PathSegmentCollection
                {
                    bezierSegment
    };
                pathFigure.Segments = Segments;

                PathFigureCollection pathFigureCollection = new PathFigureCollection
                {
                    pathFigure
                };

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures = pathFigureCollection;

                Path path = new Path();
                path.Stroke = new SolidColorBrush(Colors.Transparent);
                path.StrokeThickness = 10;
                path.Data = pathGeometry;
                // A dot added on the lead-in goes first and one added on the lead-out is appended,
                // although both lie in the same wrapped gap.
                path.Tag = Convert.ToInt32(n + 1);
                path.MouseEnter += (o, s) =>
                {
                    OverLine(o, s);
                };

                path.MouseLeave += (o, s) =>
                {
                    LeaveLine(o, s);
                };

                path.MouseDown += (o, s) =>
                {
                    AddDot(o, s);
                };
                LinesCanvas.Children.Add(path);

                //BORDER

                PathFigure pathFigurebg = new PathFigure();
                BezierSegment bezierSegmentbg = new BezierSegment();

                pathFigurebg.StartPoint = startPoint1;
                bezierSegmentbg.Point1 = intboxPoint1;
                bezierSegmentbg.Point2 = intboxPoint2;
                bezierSegmentbg.Point3 = endPoint2;

                PathSegmentCollection Segmentsbg = new PathSegmentCollection();

                Segmentsbg.Add(bezierSegmentbg);

                pathFigurebg.Segments = Segmentsbg;

                PathFigureCollection pathFigureCollectionbg = new PathFigureCollection();

                pathFigureCollectionbg.Add(pathFigurebg);

                PathGeometry pathGeometrybg = new PathGeometry();
                pathGeometrybg.Figures = pathFigureCollectionbg;

                Path pathbg = new Path();
                pathbg.Stroke = (SolidColorBrush)Resources["ColorBG"];
                pathbg.StrokeThickness = 3;
                pathbg.Data = pathGeometrybg;
                pathbg.IsHitTestVisible = false;
                LinesCanvas.Children.Add(pathbg);

                PathFigure pathFigureM = new PathFigure();
                BezierSegment bezierSegmentM = new BezierSegment();

                pathFigureM.StartPoint = startPoint1;
                bezierSegmentM.Point1 = intboxPoint1;
                bezierSegmentM.Point2 = intboxPoint2;
                bezierSegmentM.Point3 = endPoint2;

                PathSegmentCollection SegmentsM = new PathSegmentCollection();

                SegmentsM.Add(bezierSegmentM);

                pathFigureM.Segments = SegmentsM;

                PathFigureCollection pathFigureCollectionM = new PathFigureCollection();

                pathFigureCollectionM.Add(pathFigureM);

                PathGeometry pathGeometryM = new PathGeometry();
                pathGeometryM.Figures = pathFigureCollectionM;

                Path pathM = new Path();
                pathM.Stroke = (SolidColorBrush)Resources["TextColor"];
                // The end segments stay solid here, unlike the dashed ends of PaintFiniteLines.
                pathM.StrokeThickness = 1;
                pathM.Data = pathGeometryM;
                pathM.IsHitTestVisible = false;
                LinesCanvas.Children.Add(pathM);
            }
        }

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the cross shows anywhere until
        /// LeaveLine assigns the override again.
        /// </summary>
        void OverLine(object o, MouseEventArgs s)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
        }
        /// <summary>
        /// Leaving a line forces the arrow cursor application-wide; the override stays set until
        /// OverrideCursor is assigned again.
        /// </summary>
        void LeaveLine(object o, MouseEventArgs s)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Turns the click position into canvas fractions and takes the insertion index from the
        /// path's Tag. The dot is refused when it lies horizontally closer than barrier to an
        /// existing dot.
        /// </summary>
        void AddDot(object o, MouseButtonEventArgs s)
        {
            // Single clicks and other buttons return at once, skipping even the panel calls at the
            // end.
            if(s.ChangedButton == MouseButton.Left && s.ClickCount == 2)
            {
                Path path = o as Path;
                // The painters stored this as n + 1, or -1 on the default line.
                int index = Convert.ToInt32(path.Tag);
                var point = s.GetPosition(LinesCanvas);
                double y = point.Y;
                double x = point.X;
                // For example, a click at (150,25) on a 300x100 canvas gives Left 0.5 and Top
                // 0.25.
                double xx = x / LinesCanvas.ActualWidth;
                double yy = y / LinesCanvas.ActualHeight;

                double bezHIn, bezHOut;
                // The panel fills both handle widths for this position; on the default line it
                // receives the raw index -1.
                ColorGradingWindow.ColorGradingPanel.Instance.GetmaxInOut(xx, index, LinesCanvas.ActualWidth, out bezHIn, out bezHOut);

                if (ColorGradingWindow.DotsList.Items.Count < 1)
                {
                    index = 0;
                }
                //check if close to another dot
                bool proceed = true;
                // Every dot is deselected during this scan, even when the insertion is then
                // refused.
                for (var i = 0; i< ColorGradingWindow.DotsList.Items.Count();i++)
                {
                    var item = ColorGradingWindow.DotsList.Items[i];
                    item.IsSelected = false;
                    // A click is blocked only when its distance to an existing Left is strictly
                    // less than barrier. With .01 and a dot at 0.50, a click at 0.505 is refused
                    // and one at 0.515 is accepted.
                    if (item.Left + barrier > xx && item.Left - barrier < xx)
                    {
                        proceed = false;
                    }
                }

                if (proceed == true)
                {
                    // Each width is capped at 0.25 and then halved, so a stored handle is at most
                    // 0.125; for example, 0.4 becomes 0.125 and 0.1 becomes 0.05.
                    if (bezHIn > 0.25)
                    {
                        bezHIn = 0.25;
                    }
                    if (bezHOut > 0.25)
                    {
                        bezHOut = 0.25;
                    }
                    bezHOut /= 2;
                    bezHIn /= 2;

                    // The in handle takes the adjusted bezHOut and the out handle takes bezHIn.
                    // Vertical handles start at zero, so the new dot's tangents are flat, and the
                    // dot is inserted selected and locked.
                    ColorGradingWindow.DotsList.Items.Insert(index, new ColorGradingWindow.Dot() { Top = yy, Left = xx, BezHIn = bezHOut, BezVIn = 0, BezHOut = bezHIn, BezVOut = 0, IsSelected = true, IsLocked = true });
                }

                // Both panel calls run whether or not a dot was inserted.
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);

            }
        }
    }
}

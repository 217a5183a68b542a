/*
 * Draws one vertical strip, one pixel wide, on MarkCanvas for each dot in
 * ColorGradingWindow.DotsList, at the dot's Left fraction of the canvas width. PaintMarks rebuilds
 * all strips from scratch on each call and takes fill, height and top offset from
 * ColorGradingWindow.Modes.currentMode. Some modes slide a gradient taller than the canvas so that
 * its visible part follows the dot. Others stack translucent black, white or gray strips over the
 * base strip, with opacity derived from Left.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;


namespace HueVSHue
{
    public partial class MarksControl : UserControl
	{
        public MarksControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads ActualWidth and ActualHeight, so before layout both are 0 and every strip lands at
        /// 0. Strips keep fixed pixel positions and don't follow a resize until this is called
        /// again.
        /// </summary>
        public void PaintMarks()
        {
            // Each call adds new rectangles for every dot, so clearing first stops strips from
            // piling up across repaints; an empty list leaves the canvas empty.
            MarkCanvas.Children.Clear();

            double OffsetTop;

            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
            {
                Rectangle grid = new Rectangle();

                // Reset to 0 for each dot; every branch that uses it pins the strip to the top
                // edge.
                OffsetTop = 0;

                // Pixel x from the Left fraction: Left 0.25 on a 400-px canvas puts the strip at x
                // = 100.
                double OffsetWindow = MarkCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                // Left shifted by the view offset; only the HvH, SvS and LvL branches use it, to
                // slide their tall gradients vertically.
                double SlierPos = ColorGradingWindow.DotsList.Items[i].Left - ColorGradingWindow.Current.ViewOffset;

                // Lifts a strip three heights tall by one height plus SlierPos heights. With
                // height 100 and SlierPos 0.2 the result is -120, so gradient rows 120 to 220 of
                // 300 show. Above 1 the extra height is dropped, so SlierPos 1.2 also gives -120.
                double posOffs = SlierPos * MarkCanvas.ActualHeight / -1 - MarkCanvas.ActualHeight;
                if (SlierPos > 1) { posOffs = SlierPos * MarkCanvas.ActualHeight / -1; }
                
                // A one-pixel hairline; the matching mode branch below sets its top, fill and
                // height after it is on the canvas.
                grid.Width = 1;
                MarkCanvas.Children.Add(grid);
                Canvas.SetLeft(grid, OffsetWindow);

                // These are separate ifs, but currentMode holds one value, so at most one branch
                // runs per dot; a mode not listed leaves the strip with no fill or height.
                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH)
                {
                    Canvas.SetTop(grid, OffsetTop + posOffs); 
                    //Paint Double Hue
                    grid.Fill = (LinearGradientBrush)Resources["DoubleHueVert"];
                    // Three heights tall, so an offset between -100 and -200 on a 100-px canvas
                    // still covers the whole canvas.
                    grid.Height = MarkCanvas.ActualHeight * 3;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS)
                {
                    Canvas.SetTop(grid, OffsetTop);
                    //Paint HSlum
                    LinearGradientBrush gradient = new LinearGradientBrush();
                    // A vertical ramp from the dot's StartColor at the top to gray at the bottom.
                    gradient.StartPoint = new System.Windows.Point(0, 0);
                    gradient.EndPoint = new System.Windows.Point(0, 1);
                    GradientStop gSt = new GradientStop();
                    gSt.Color = ColorGradingWindow.DotsList.Items[i].StartColor;
                    gSt.Offset = 0;
                    gradient.GradientStops.Add(gSt);
                    GradientStop gSt2 = new GradientStop();
                    gSt2.Color = Colors.Gray;
                    gSt2.Offset = 1;
                    gradient.GradientStops.Add(gSt2);
                    grid.Fill = gradient;
                    grid.Height = MarkCanvas.ActualHeight;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
                {
                    Canvas.SetTop(grid, OffsetTop);
                    //Paint HLum
                    LinearGradientBrush grBr = new LinearGradientBrush();
                    // White at the top, StartColor in the middle, black at the bottom.
                    grBr.StartPoint = new System.Windows.Point(0, 0);
                    grBr.EndPoint = new System.Windows.Point(0, 1);
                    GradientStop gSt = new GradientStop();
                    gSt.Color = Colors.White;
                    gSt.Offset = 0;
                    grBr.GradientStops.Add(gSt);
                    GradientStop gSt2 = new GradientStop();
                    gSt2.Color = ColorGradingWindow.DotsList.Items[i].StartColor;
                    gSt2.Offset = 0.5;
                    grBr.GradientStops.Add(gSt2);
                    GradientStop gSt3 = new GradientStop();
                    gSt3.Color = Colors.Black;
                    gSt3.Offset = 1;
                    grBr.GradientStops.Add(gSt3);
                    grid.Fill = grBr;
                    grid.Height = MarkCanvas.ActualHeight;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvH)
                {
                    Canvas.SetTop(grid, OffsetTop);
                    //Paint SHue
                    grid.Fill = (LinearGradientBrush)Resources["HueVert"];
                    grid.Height = MarkCanvas.ActualHeight;
                    // A gray strip at the same x, added after the hue strip so the canvas draws it
                    // on top.
                    Rectangle grid2 = new Rectangle();
                    MarkCanvas.Children.Add(grid2);
                    Canvas.SetLeft(grid2, OffsetWindow);
                    // Opacity is 1 - Left, so Left 0.25 gives 0.75 and the hue is greyed more the
                    // further left the dot sits.
                    grid2.Opacity = (ColorGradingWindow.DotsList.Items[i].Left - 1) * -1;
                    grid2.Fill = new SolidColorBrush(Colors.Gray);
                    grid2.Height = MarkCanvas.ActualHeight;
                    grid2.Width = 1;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvS)
                {
                    // Two heights tall, lifted by one height less half a height per unit of
                    // SlierPos. With height 100 and SlierPos 0.2 the result is 10 - 100 = -90, so
                    // the strip spans -90 to 110.
                    posOffs = SlierPos * MarkCanvas.ActualHeight / 2 - MarkCanvas.ActualHeight;
                    Canvas.SetTop(grid, posOffs);
                    //Paint Double Sat
                    grid.Fill = (LinearGradientBrush)Resources["SatVert"];
                    grid.Height = MarkCanvas.ActualHeight * 2;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvL)
                {
                    Canvas.SetTop(grid, OffsetTop);
                    //Paint SatLum
                    LinearGradientBrush grBr = new LinearGradientBrush();
                    // The same white, StartColor and black ramp as in the HvL branch.
                    grBr.StartPoint = new System.Windows.Point(0, 0);
                    grBr.EndPoint = new System.Windows.Point(0, 1);
                    GradientStop gSt = new GradientStop();
                    gSt.Color = Colors.White;
                    gSt.Offset = 0;
                    grBr.GradientStops.Add(gSt);
                    GradientStop gSt2 = new GradientStop();
                    gSt2.Color = ColorGradingWindow.DotsList.Items[i].StartColor;
                    gSt2.Offset = 0.5;
                    grBr.GradientStops.Add(gSt2);
                    GradientStop gSt3 = new GradientStop();
                    gSt3.Color = Colors.Black;
                    gSt3.Offset = 1;
                    grBr.GradientStops.Add(gSt3);
                    grid.Fill = grBr;
                    grid.Height = MarkCanvas.ActualHeight;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvH)
                {
                    Canvas.SetTop(grid, OffsetTop);

                    //Paint LHue                                                      
                    grid.Fill = (LinearGradientBrush)Resources["HueVert"];
                    grid.Height = MarkCanvas.ActualHeight;

                    //Black Saturate
                    Rectangle grid2 = new Rectangle();
                    // The overlays are added after the hue strip, so they are drawn over it.
                    MarkCanvas.Children.Add(grid2);
                    Canvas.SetLeft(grid2, OffsetWindow);

                    // Black overlay for the lower half: alpha = 1 - 2*Left. Left 0.2 gives 0.6,
                    // and any Left from 0.5 up falls to 0 or below and is clamped to 0.
                    double alpha = (ColorGradingWindow.DotsList.Items[i].Left * 2 - 1) * -1;
                    if (alpha < 0) { alpha = 0; }

                    grid2.Opacity = alpha;
                    grid2.Fill = new SolidColorBrush(Colors.Black);
                    grid2.Height = MarkCanvas.ActualHeight;
                    grid2.Width = 1;

                    //White Saturate
                    Rectangle grid3 = new Rectangle();
                    MarkCanvas.Children.Add(grid3);
                    Canvas.SetLeft(grid3, OffsetWindow);

                    // The white overlay mirrors it: alpha = 2*(Left - 0.5). Left 0.8 gives 0.6,
                    // Left 0.2 gives -0.6, which is clamped to 0. At Left 0.5 both overlays vanish
                    // and only the hue shows.
                    alpha = (ColorGradingWindow.DotsList.Items[i].Left - 0.5) * 2;
                    if (alpha < 0) { alpha = 0; }

                    grid3.Opacity = alpha;
                    grid3.Fill = new SolidColorBrush(Colors.White);
                    grid3.Height = MarkCanvas.ActualHeight;
                    grid3.Width = 1;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvS)
                {
                    Canvas.SetTop(grid, OffsetTop);

                    //Paint LatSat                                                      
                    grid.Fill = (LinearGradientBrush)Resources["LumSatVert"];
                    grid.Height = MarkCanvas.ActualHeight;
                    //Darker
                    Rectangle grid2 = new Rectangle();
                    MarkCanvas.Children.Add(grid2);
                    Canvas.SetLeft(grid2, OffsetWindow);

                    // The same black and white overlay rule as in the LvH branch, laid over
                    // LumSatVert instead of the hue gradient.
                    double alpha = (ColorGradingWindow.DotsList.Items[i].Left * 2 - 1) * -1;
                    if (alpha < 0) { alpha = 0; }

                    grid2.Opacity = alpha;
                    grid2.Fill = new SolidColorBrush(Colors.Black);
                    grid2.Height = MarkCanvas.ActualHeight;
                    grid2.Width = 1;
                    //Lighter
                    Rectangle grid3 = new Rectangle();
                    MarkCanvas.Children.Add(grid3);
                    Canvas.SetLeft(grid3, OffsetWindow);

                    alpha = (ColorGradingWindow.DotsList.Items[i].Left - 0.5) * 2;
                    if (alpha < 0) { alpha = 0; }

                    grid3.Opacity = alpha;
                    grid3.Fill = new SolidColorBrush(Colors.White);
                    grid3.Height = MarkCanvas.ActualHeight;
                    grid3.Width = 1;
                }

                if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvL)
                {
                    // The same sliding, double-height placement as in the SvS branch, filled with
                    // LumLumVert.
                    posOffs = SlierPos * MarkCanvas.ActualHeight / 2 - MarkCanvas.ActualHeight;
                    Canvas.SetTop(grid, posOffs);
                    //Paint Double Lum
                    grid.Fill = (LinearGradientBrush)Resources["LumLumVert"];
                    grid.Height = MarkCanvas.ActualHeight * 2;
                }
            }
        }
    }
}

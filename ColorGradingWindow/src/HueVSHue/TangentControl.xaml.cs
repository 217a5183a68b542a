/*
 * Draws and edits the Bezier tangent handles of the colour-grading curve's dots on TangentCanvas,
 * reading and writing the dot list and mode state held by ColorGradingWindow. Dot positions (Left,
 * Top) and handle extents (BezHIn, BezHOut, BezVIn, BezVOut) are fractions of the canvas size, so
 * the code multiplies by ActualWidth or ActualHeight to get pixels and divides to store values
 * back. PaintTangentDots rebuilds the handle grids, using a wrap-around layout for the hue modes
 * and a bounded layout for the saturation and lightness modes. The Check methods shorten or reset
 * handle lengths against neighbouring dots, and LockTangents makes locked handles collinear. A
 * drag runs StartDragDot, then DragDot or DragOutDot on each move, then FinishedDragDot, whose
 * capture release ends in LostCapture clearing the drag state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace HueVSHue
{
    /// <summary>
    /// Interaction logic for TangentControl.xaml
    /// </summary>
    public partial class TangentControl : UserControl
    {      

        public TangentControl()
        {
            // Builds the XAML tree, which supplies TangentCanvas, the canvas every other method
            // reads its size from and paints into.
            InitializeComponent();            
        }
        /// <summary>
        /// Shortens each dot's horizontal handle lengths so that a handle end cannot pass the
        /// neighbouring dot; list index neighbours are treated as horizontal neighbours. Only
        /// BezHIn and BezHOut change, and only when they are too long, so shorter handles keep
        /// their length. In the hue modes the first and last dots also limit each other across the
        /// wrap-around seam; in other modes the first dot's in-handle and the last dot's out-handle
        /// are not limited here.
        /// </summary>
        public void CheckTangentDots() //prevents dragging out dots in/out to the point where it overlaps other dots
        {
            // With a single dot there is no neighbour to clamp against, so nothing changes; this
            // guard also keeps the i + 1 and i - 1 lookups below in range.
            if (ColorGradingWindow.DotsList.Items.Count > 1)
            {
                for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                {
                    
                    // Pixel x of the in-handle end (dot x minus handle length), and on the next
                    // line of the out-handle end (dot x plus handle length).
                    double BezLimitLeft = (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left) - (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHIn);
                    double BezLimitRight = (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left) + (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHOut);

                    //first
                    if (i == 0)
                    {
                        // Distance in pixels from the last dot to the right edge; when the curve
                        // wraps, the last dot sits at -LastDotLoop relative to the left edge.
                        // Example: width 200 and last Left 0.9 give 20, so the first dot's
                        // in-handle may reach x = -20.
                        double LastDotLoop = TangentCanvas.ActualWidth - (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].Left);

                        // Only the hue-based modes wrap around, so only they clamp the first dot's
                        // in-handle against the wrapped last dot.
                        if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
                        {
                            //check Left             
                            if (BezLimitLeft < LastDotLoop * -1)
                            {
                                // The clamped length is the full gap to the wrapped last dot. With
                                // first Left 0.1, last Left 0.9 and width 200 this is 20 + 20 = 40
                                // px, stored as BezHIn 0.2; a BezHIn of 0.3 (end at -40) is cut to
                                // that.
                                double NewLimitXLeft = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left + LastDotLoop;
                                ColorGradingWindow.DotsList.Items[i].BezHIn = NewLimitXLeft / TangentCanvas.ActualWidth;
                            }
                        }
                        //check Right    
                        if (BezLimitRight > TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i + 1].Left)
                        {
                            // The out-handle reaches at most the next dot: the new length is the
                            // pixel gap between the two dots, converted back to a fraction of the
                            // width.
                            double NewLimitXRight = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i + 1].Left - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                            ColorGradingWindow.DotsList.Items[i].BezHOut = NewLimitXRight / TangentCanvas.ActualWidth;
                        }
                    }
                    //last
                    else if (i == ColorGradingWindow.DotsList.Items.Count - 1)
                    {                        
                        //check left
                        if (BezLimitLeft < (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i - 1].Left))
                        {
                            // Caps the last dot's in-handle at the gap to the previous dot.
                            double NewLimitXLeft = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i - 1].Left;
                            ColorGradingWindow.DotsList.Items[i].BezHIn = NewLimitXLeft / TangentCanvas.ActualWidth;
                        }

                        // Pixel x of the first dot wrapped past the right edge. Example: width 200
                        // and first Left 0.1 give 220; with the last dot at 0.9 (x 180) and
                        // BezHOut 0.3 the end is at 240, so BezHOut is cut to (220 - 180) / 200 =
                        // 0.2.
                        double FirstDotLoop = TangentCanvas.ActualWidth + (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[0].Left);

                        //check Right
                        if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
                        {
                            if (BezLimitRight > FirstDotLoop)
                            {
                                double NewLimitXRight = FirstDotLoop - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                                ColorGradingWindow.DotsList.Items[i].BezHOut = NewLimitXRight / TangentCanvas.ActualWidth;
                            }
                        }
                    }                    
                    //middle    
                    else if (i > 0 && i < ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        //check Left             
                        if (BezLimitLeft < (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i - 1].Left))
                        {
                            // Same rule as at the ends: the in-handle is capped at the gap to the
                            // previous dot and the out-handle at the gap to the next dot.
                            double newLimitXLeft = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i - 1].Left;
                            ColorGradingWindow.DotsList.Items[i].BezHIn = newLimitXLeft / TangentCanvas.ActualWidth;
                        }
                        //check Right 
                        if (BezLimitRight > (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i + 1].Left))
                        {
                            double newLimitXRight = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i + 1].Left - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                            ColorGradingWindow.DotsList.Items[i].BezHOut = newLimitXRight / TangentCanvas.ActualWidth;
                        }
                    }                    
                }
            }
        }
        /// <summary>
        /// For each locked dot, makes the two handles one straight line through the dot by
        /// recomputing one vertical extent from the other handle's slope. The handle with the
        /// shorter horizontal length drives; the other keeps its horizontal length and gets the
        /// mirrored slope. Runs only when there are at least two dots, so a lone locked dot is left
        /// as it is.
        /// </summary>
        public void LockTangents()
        {
            if (ColorGradingWindow.DotsList.Items.Count > 1)
            {
                for(int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                {
                    if(ColorGradingWindow.DotsList.Items[i].IsLocked)
                    {
                        double BezHIn = ColorGradingWindow.DotsList.Items[i].BezHIn;
                        double BezHOut = ColorGradingWindow.DotsList.Items[i].BezHOut;
                        double BezVIn = ColorGradingWindow.DotsList.Items[i].BezVIn;
                        double BezVOut = ColorGradingWindow.DotsList.Items[i].BezVOut;

                        // Example: BezHIn 0.1, BezVIn 0.05 and BezHOut 0.2 give factor 0.5 and
                        // BezVOut -0.1, so the out end lies on the line through the in end and the
                        // dot, on the opposite vertical side.
                        if(BezHIn < BezHOut)
                        {
                            double factor = BezVIn / BezHIn;
                            // The quotient is applied only when the driving horizontal length is
                            // positive; a zero length leaves the other handle untouched.
                            if(BezHIn > 0)
                            {
                                ColorGradingWindow.DotsList.Items[i].BezVOut = BezHOut * factor * -1;
                            }                            
                        }
                        else
                        {
                            // Equal horizontal lengths also land in this branch, so the out-handle
                            // drives.
                            double factor = BezVOut / BezHOut;
                            if(BezHOut > 0)
                            {
                                ColorGradingWindow.DotsList.Items[i].BezVIn = BezHIn * factor * -1;
                            }                          
                        }
                       
                    }
                }
            }
        }
        /// <summary>
        /// Unlike CheckTangentDots, which only shortens handles that are too long, this sets each
        /// horizontal handle length to half the gap to the neighbouring dot, so neighbouring
        /// handles meet halfway; vertical extents are not touched. Example: dots at Left 0.2 and
        /// 0.6 each get a 0.2 handle on the side facing the other.
        /// </summary>
        public void CheckTangentDotsSmooth()    // prevents dragging out dots in/out to the point where it overlaps other dots
        {
            if (ColorGradingWindow.DotsList.Items.Count > 1)
            {
                for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                {
                    //first
                    if (i == 0)
                    {
                        // Pixel x of this dot and of the next dot, used for the half-gap of the
                        // out-handle.
                        double DotLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                        double nextDotLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i + 1].Left;
                        double LastDotLoop = TangentCanvas.ActualWidth - (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].Left);
                        if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
                        {
                            // Half of the wrap-around gap: first Left 0.1, last Left 0.9 and width
                            // 200 give (20 + 20) / 2 = 20 px, BezHIn 0.1. Set only in the hue
                            // modes; otherwise the first in-handle keeps its value.
                            double newLimitXleft = (DotLeftX + LastDotLoop) / 2;
                            ColorGradingWindow.DotsList.Items[i].BezHIn = newLimitXleft / TangentCanvas.ActualWidth;
                        }

                        double newLimitXright = (nextDotLeftX - DotLeftX) / 2;
                        ColorGradingWindow.DotsList.Items[i].BezHOut = newLimitXright / TangentCanvas.ActualWidth;
                    }
                    //last
                    else if (i == ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        double DotLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                        double DotPreviousLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i - 1].Left;
                        // The same wrap-around distance as for the first dot, taken from the last
                        // dot's own Left; nextDotLeftX is the first dot, which follows the last
                        // one around the seam.
                        double LastDotLoop = TangentCanvas.ActualWidth - (TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].Left);
                        double nextDotLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[0].Left;

                        double newLimitXleft = (DotLeftX - DotPreviousLeftX) / 2;
                        ColorGradingWindow.DotsList.Items[i].BezHIn = newLimitXleft / TangentCanvas.ActualWidth;

                        if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
                        {
                            // Half the wrap-around gap, the same value the first dot's in-handle
                            // gets, so the two handles meet in the middle of the seam.
                            double newLimitXright = (LastDotLoop + nextDotLeftX) / 2;
                            ColorGradingWindow.DotsList.Items[i].BezHOut = newLimitXright / TangentCanvas.ActualWidth;
                        }

                    }
                    //middle
                    else if (i > 0 && i < ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        double DotPreviousLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i - 1].Left;
                        double nextDotLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i + 1].Left;
                        double DotLeftX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                        // Half the gaps to the previous and next dots, so adjacent handles cannot
                        // overlap.
                        double newLimitX = (DotLeftX - DotPreviousLeftX) / 2;
                        ColorGradingWindow.DotsList.Items[i].BezHIn = newLimitX / TangentCanvas.ActualWidth;
                        double newLimitXRight = (nextDotLeftX - DotLeftX) / 2;
                        ColorGradingWindow.DotsList.Items[i].BezHOut = newLimitXRight / TangentCanvas.ActualWidth;
                    }
                }
            }
        }
        /// <summary>
        /// Picks the handle layout for the current mode: wrap-around for the three hue modes,
        /// bounded for the saturation and lightness modes. In any other mode nothing is called, so
        /// the canvas keeps what it last showed.
        /// </summary>
        public void PaintTangentDots()
        { 
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
            {
               PaintAroundTheWorldTangentDots();
            }
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvL)
            {
                PaintFiniteTangentDots();
            }
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvL)
            {
                PaintFiniteTangentDots();
            }
        }
        /// <summary>
        /// Rebuilds the canvas from scratch: for each dot it adds an in-handle grid and then an
        /// out-handle grid, so TangentCanvas.Children alternates in, out, in, out in list order.
        /// The drag handlers rely on that order to find a handle's partner at the neighbouring
        /// child index. The handles that would point past the ends of the range, the first dot's
        /// in-handle and the last dot's out-handle, are hidden.
        /// </summary>
        public void PaintFiniteTangentDots()
        {            
            // Clearing drops the previous grids together with the handlers wired to them, since
            // each repaint attaches new lambdas to new grids.
            TangentCanvas.Children.Clear();
            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
            {
                // A 20 px hit area around an 8 px visible dot; the -10 offsets below centre it on
                // the handle end.
                Grid gridDotIn = new Grid();
                gridDotIn.Width = 20;
                gridDotIn.Height = 20;                
                // The drag handlers read the dot back from DataContext.
                gridDotIn.DataContext = ColorGradingWindow.DotsList.Items[i];

                // The in-handle end lies BezHIn to the left of the dot and BezVIn below it (canvas
                // y grows downward), matching how DragDot stores these values.
                double BezLimitX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHIn;
                double BezLimitY = TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top + TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVIn;
                Canvas.SetLeft(gridDotIn, BezLimitX - 10);
                Canvas.SetTop(gridDotIn, BezLimitY - 10);


                // A transparent rather than null background makes the whole 20 px square respond
                // to the mouse, not just the ellipse.
                gridDotIn.Background = new SolidColorBrush(Colors.Transparent);
                // In-handle grids move through DragDot, out-handle grids through DragOutDot; the
                // other handlers are shared.
                gridDotIn.MouseEnter += (object o, MouseEventArgs s) => { OverDragDot(o, s); };
                gridDotIn.MouseLeave += (object o, MouseEventArgs s) => { LeaveDragDot(o, s); };
                gridDotIn.MouseDown += (object o, MouseButtonEventArgs s) => { StartDragDot(o, s); };
                gridDotIn.MouseMove += (object o, MouseEventArgs s) => { DragDot(o, s); };
                gridDotIn.MouseUp += (object o, MouseButtonEventArgs s) => { FinishedDragDot(o, s); };
                gridDotIn.LostMouseCapture += (object o, MouseEventArgs s) => { LostCapture(o, s); };

               
                // Smooth and Selected hide handles by default and Polyline shows them; any other
                // setting leaves the grid at its default Visible. In Selected mode the next check
                // shows the selected dot's handles again.
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth || ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotIn.Visibility = Visibility.Hidden;
                }
                else if(ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Polyline)
                {
                    gridDotIn.Visibility = Visibility.Visible;
                }              
                if (ColorGradingWindow.DotsList.Items[i].IsSelected && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotIn.Visibility = Visibility.Visible;
                }
                // The first dot has nothing to its left in this bounded layout, so its in-handle
                // is hidden whatever the settings above chose. Hidden grids are still added, which
                // keeps the in/out order of the children.
                if (i == 0)
                {
                    gridDotIn.Visibility = Visibility.Hidden;
                }  

                TangentCanvas.Children.Add(gridDotIn);
                Ellipse ellipseIn = new Ellipse();
                // Fill and outline brushes are looked up by key in this control's resources.
                ellipseIn.Fill = (SolidColorBrush)Resources["TextColor"];
                ellipseIn.Stroke = (SolidColorBrush)Resources["ColorBG"];
                ellipseIn.StrokeThickness = 1;               
                ellipseIn.Width = 8;
                ellipseIn.Height = 8;              
                gridDotIn.Children.Add(ellipseIn);

                Grid gridDotOut = new Grid();
                gridDotOut.Width = 20;
                gridDotOut.Height = 20; 
                gridDotOut.DataContext = ColorGradingWindow.DotsList.Items[i];
                // The out-handle end lies BezHOut to the right of the dot and BezVOut below it.
                BezLimitX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left + TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHOut;
                BezLimitY = TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top + TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVOut;
                Canvas.SetLeft(gridDotOut, BezLimitX - 10);
                Canvas.SetTop(gridDotOut, BezLimitY - 10);

                gridDotOut.Background = new SolidColorBrush(Colors.Transparent);
                gridDotOut.MouseEnter += (object o, MouseEventArgs s) => { OverDragDot(o, s); };
                gridDotOut.MouseLeave += (object o, MouseEventArgs s) => { LeaveDragDot(o, s); };
                gridDotOut.MouseDown += (object o, MouseButtonEventArgs s) => { StartDragDot(o, s); };
                gridDotOut.MouseMove += (object o, MouseEventArgs s) => { DragOutDot(o, s); };
                gridDotOut.MouseUp += (object o, MouseButtonEventArgs s) => { FinishedDragDot(o, s); };
                gridDotOut.LostMouseCapture += (object o, MouseEventArgs s) => { LostCapture(o, s); };


                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth || ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotOut.Visibility = Visibility.Hidden;
                }
                else if(ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Polyline)
                {
                    gridDotOut.Visibility = Visibility.Visible;
                }                
                if (ColorGradingWindow.DotsList.Items[i].IsSelected && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotOut.Visibility = Visibility.Visible;
                }
                // The last dot's out-handle would point past the end of the range, so it is
                // hidden.
                if (i == ColorGradingWindow.DotsList.Items.Count - 1)
                {
                    gridDotOut.Visibility = Visibility.Hidden;
                }      

                TangentCanvas.Children.Add(gridDotOut);
                Ellipse ellipseOut = new Ellipse();
                ellipseOut.Fill = (SolidColorBrush)Resources["TextColor"];
                ellipseOut.Stroke = (SolidColorBrush)Resources["ColorBG"];
                ellipseOut.StrokeThickness = 1;                
                ellipseOut.Width = 8;
                ellipseOut.Height = 8;
               
                gridDotOut.Children.Add(ellipseOut);
            }
        }
        /// <summary>
        /// Builds the same in/out handle grids as PaintFiniteTangentDots, in the same child order,
        /// for the wrap-around hue modes. The first dot's in-handle and the last dot's out-handle
        /// are not forced hidden here, since they reach across the seam to the other end of the
        /// curve.
        /// </summary>
        public void PaintAroundTheWorldTangentDots()
        {
            TangentCanvas.Children.Clear();
            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
            {
                Grid gridDotIn = new Grid();
                gridDotIn.Width = 20;
                gridDotIn.Height = 20;                
                gridDotIn.DataContext = ColorGradingWindow.DotsList.Items[i];

                double BezLimitX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left - TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHIn;
                double BezLimitY = TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top + TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVIn;
                Canvas.SetLeft(gridDotIn, BezLimitX - 10);
                Canvas.SetTop(gridDotIn, BezLimitY - 10);


                gridDotIn.Background = new SolidColorBrush(Colors.Transparent);
                gridDotIn.MouseEnter += (object o, MouseEventArgs s) => { OverDragDot(o, s); };
                gridDotIn.MouseLeave += (object o, MouseEventArgs s) => { LeaveDragDot(o, s); };
                gridDotIn.MouseDown += (object o, MouseButtonEventArgs s) => { StartDragDot(o, s); };
                gridDotIn.MouseMove += (object o, MouseEventArgs s) => { DragDot(o, s); };
                gridDotIn.MouseUp += (object o, MouseButtonEventArgs s) => { FinishedDragDot(o, s); };
                gridDotIn.LostMouseCapture += (object o, MouseEventArgs s) => { LostCapture(o, s); };

               
                // Same visibility rules as the bounded layout, without the end-dot overrides.
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth || ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotIn.Visibility = Visibility.Hidden;
                }
                else if(ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Polyline)
                {
                    gridDotIn.Visibility = Visibility.Visible;
                }              
                if (ColorGradingWindow.DotsList.Items[i].IsSelected && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotIn.Visibility = Visibility.Visible;
                }        

                TangentCanvas.Children.Add(gridDotIn);
                Ellipse ellipseIn = new Ellipse();
                ellipseIn.Fill = (SolidColorBrush)Resources["TextColor"];
                ellipseIn.Stroke = (SolidColorBrush)Resources["ColorBG"];
                ellipseIn.StrokeThickness = 1;
               
                ellipseIn.Width = 8;
                ellipseIn.Height = 8;
               
                gridDotIn.Children.Add(ellipseIn);

                Grid gridDotOut = new Grid();
                gridDotOut.Width = 20;
                gridDotOut.Height = 20; 
                gridDotOut.DataContext = ColorGradingWindow.DotsList.Items[i];
                BezLimitX = TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left + TangentCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].BezHOut;
                BezLimitY = TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top + TangentCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].BezVOut;
                Canvas.SetLeft(gridDotOut, BezLimitX - 10);
                Canvas.SetTop(gridDotOut, BezLimitY - 10);

                gridDotOut.Background = new SolidColorBrush(Colors.Transparent);
                gridDotOut.MouseEnter += (object o, MouseEventArgs s) => { OverDragDot(o, s); };
                gridDotOut.MouseLeave += (object o, MouseEventArgs s) => { LeaveDragDot(o, s); };
                gridDotOut.MouseDown += (object o, MouseButtonEventArgs s) => { StartDragDot(o, s); };
                gridDotOut.MouseMove += (object o, MouseEventArgs s) => { DragOutDot(o, s); };
                gridDotOut.MouseUp += (object o, MouseButtonEventArgs s) => { FinishedDragDot(o, s); };
                gridDotOut.LostMouseCapture += (object o, MouseEventArgs s) => { LostCapture(o, s); };


                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth || ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotOut.Visibility = Visibility.Hidden;
                }
                else if(ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Polyline)
                {
                    gridDotOut.Visibility = Visibility.Visible;
                }                
                if (ColorGradingWindow.DotsList.Items[i].IsSelected && ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
                {
                    gridDotOut.Visibility = Visibility.Visible;
                }
              
                TangentCanvas.Children.Add(gridDotOut);
                Ellipse ellipseOut = new Ellipse();
                ellipseOut.Fill = (SolidColorBrush)Resources["TextColor"];
                ellipseOut.Stroke = (SolidColorBrush)Resources["ColorBG"];
                ellipseOut.StrokeThickness = 1;
               
                ellipseOut.Width = 8;
                ellipseOut.Height = 8;
                
                gridDotOut.Children.Add(ellipseOut);
            }
        }
        /// <summary>
        /// Mouse.OverrideCursor changes the cursor for the whole application; LeaveDragDot sets it
        /// back to the arrow.
        /// </summary>
        void OverDragDot(object o, MouseEventArgs s)
        {
            Mouse.OverrideCursor = Cursors.SizeAll;
        }
        void LeaveDragDot(object o, MouseEventArgs s)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
        /// <summary>
        /// Opens an undo block named after the text of the selected item in the colour selection
        /// combo box, marks the tangent as the current drag object so the move handlers act, and
        /// captures the mouse so moves keep arriving after the cursor leaves the 20 px grid. The
        /// undo block is closed in FinishedDragDot.
        /// </summary>
        void StartDragDot(object o, MouseButtonEventArgs s)
        {
            ColorGradingWindow.ColorGradingPanel.Instance.StartUndoBlock(((ContentControl)ColorGradingWindow.ColorGradingPanel.Instance.Toolbar_HSL.ComboBox_ColorSelection.SelectedItem).Content.ToString());
            var t = (o as Grid).DataContext as ColorGradingWindow.Dot;
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.Tangent;
            (o as Grid).CaptureMouse();
        }
        /// <summary>
        /// Moves an in-handle to the mouse. The horizontal length is clamped between the dot and
        /// the previous dot, or the wrapped last dot for the first dot; the vertical offset is
        /// taken as is. Values are stored as fractions and the grid is moved directly rather than
        /// repainting all handles.
        /// </summary>
        private void DragDot(object o, MouseEventArgs s)
        {
            // Moves without a tangent drag in progress, such as plain hovering, do nothing.
            if (ColorGradingWindow.Current.currentDragObject == ColorGradingWindow.DragObject.Tangent)
            { 
                Point pos = s.GetPosition(TangentCanvas);
                double y = pos.Y;
                double x = pos.X;

                var t = (o as Grid).DataContext as ColorGradingWindow.Dot;
                // index is the dot's position in the shared list; writes go through it while reads
                // use t, the same dot.
                int index = ColorGradingWindow.DotsList.Items.IndexOf(t);

                // Positive when the mouse is left of the dot. Example: width 200, Left 0.5 and
                // mouse x 80 give 20 px, BezHIn 0.1; a mouse right of the dot gives a negative
                // value, clamped to 0 below.
                double deltaX = TangentCanvas.ActualWidth * (t.Left) - x;
                double newDelta = deltaX / TangentCanvas.ActualWidth;

                double left = 0;
                double right = 1;
                if (ColorGradingWindow.DotsList.Items.Count > 1)
                {
                    // Finds the longest allowed in-length: for the first dot the wrap-around gap,
                    // Left0 + (1 - last Left), for any other dot the gap to the previous dot. With
                    // one dot the loop is skipped and the limit stays 1, the full width. In the
                    // bounded layout the first dot's in-handle is hidden and receives no mouse
                    // input, so its branch is reached only in the hue modes.
                    for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                    {                        
                        if (i == 0 && ColorGradingWindow.DotsList.Items[i] == t)
                        {
                            right = ColorGradingWindow.DotsList.Items[i].Left + (1.0 - ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].Left);
                            break;
                        }
                        
                        else if (ColorGradingWindow.DotsList.Items[i] == t)
                        {
                            right = ColorGradingWindow.DotsList.Items[i].Left - ColorGradingWindow.DotsList.Items[i - 1].Left;
                            break;
                        }
                    }
                }
                // A mouse past either limit pins the handle at that limit.
                if (newDelta <= left)
                {
                    newDelta = left;
                }
                if (newDelta >= right)
                {
                    newDelta = right;
                }

                ColorGradingWindow.DotsList.Items[index].BezHIn = newDelta;
                // The grid is centred on the clamped end, so it stops at the limit even when the
                // mouse goes further.
                Canvas.SetLeft((o as Grid), (t.Left - newDelta) * TangentCanvas.ActualWidth - 10);

                // Works out to (y - dot y) / height, positive when the mouse is below the dot.
                // Example: height 100, Top 0.4 and mouse y 50 give BezVIn 0.1. This value is not
                // clamped, so the handle can leave the canvas vertically.
                double deltaY = TangentCanvas.ActualHeight *(t.Top) - y;
                double newDeltaY = deltaY / TangentCanvas.ActualHeight *-1 ;
                ColorGradingWindow.DotsList.Items[index].BezVIn = newDeltaY;
                Canvas.SetTop((o as Grid), (t.Top + newDeltaY) * TangentCanvas.ActualHeight - 10);

                // For a locked dot the out-handle is re-slanted to stay collinear, as in
                // LockTangents but driven by the handle being dragged. The newDelta > 0 guard
                // avoids dividing by a zero horizontal length. The partner grid is the next canvas
                // child, following the in/out order the paint methods use.
                if (t.IsLocked && newDelta > 0)
                {
                    double factor = t.BezVIn / t.BezHIn;
                    t.BezVOut = t.BezHOut * factor * -1;

                    int i = TangentCanvas.Children.IndexOf((o as Grid));
                    Grid g = TangentCanvas.Children[i + 1] as Grid;
                    Canvas.SetTop(g, (t.Top + t.BezVOut) * TangentCanvas.ActualHeight - 10);
                }
                //RE-PAINT
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);

                // Runs on each mouse move during the drag, after the panel repaint for the Tangent
                // drag object.
                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(true);

                
            }
        }
        /// <summary>
        /// Mirror of DragDot for out-handles: the length is measured to the right of the dot and
        /// clamped to the gap to the next dot, or for the last dot to the wrapped first dot. With
        /// one dot the limit stays 1.
        /// </summary>
        void DragOutDot(object o, MouseEventArgs s)
        {
            if (ColorGradingWindow.Current.currentDragObject == ColorGradingWindow.DragObject.Tangent)
            {
                Point pos = s.GetPosition(TangentCanvas);
                double y = pos.Y;
                double x = pos.X;

                var t = (o as Grid).DataContext as ColorGradingWindow.Dot;
                int index = ColorGradingWindow.DotsList.Items.IndexOf(t);

                // Positive when the mouse is right of the dot. Example: width 200, Left 0.5 and
                // mouse x 140 give 40 px, BezHOut 0.2.
                double deltaX = x - TangentCanvas.ActualWidth * (t.Left);
                double newDelta = deltaX / TangentCanvas.ActualWidth;

                double left = 0;
                double right = 1;
                if (ColorGradingWindow.DotsList.Items.Count > 1)
                {
                    for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                    {                       
                        // The last-dot test comes first, so the i + 1 lookup in the other branch
                        // never runs past the end of the list. Example: first Left 0.1 and last
                        // Left 0.9 give a limit of 0.2.
                        if (i == ColorGradingWindow.DotsList.Items.Count - 1 && ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1] == t)
                        {
                            right = ColorGradingWindow.DotsList.Items[0].Left + (1.0 - ColorGradingWindow.DotsList.Items[i].Left);
                            break;
                        }
                        
                        else if (ColorGradingWindow.DotsList.Items[i] == t)
                        {
                            right = ColorGradingWindow.DotsList.Items[i + 1].Left - ColorGradingWindow.DotsList.Items[i].Left;
                            break;
                        }
                    }
                }
                if (newDelta <= left)
                {
                    newDelta = left;
                }
                if (newDelta >= right)
                {
                    newDelta = right;
                }

                ColorGradingWindow.DotsList.Items[index].BezHOut = newDelta;
                Canvas.SetLeft((o as Grid), (t.Left + newDelta) * TangentCanvas.ActualWidth - 10);

                double deltaY = TangentCanvas.ActualHeight * (t.Top) - y;
                double newDeltaY = deltaY / TangentCanvas.ActualHeight * -1;
                ColorGradingWindow.DotsList.Items[index].BezVOut = newDeltaY;
                Canvas.SetTop((o as Grid), (t.Top + newDeltaY) * TangentCanvas.ActualHeight - 10);

                // For a locked dot the in-handle's vertical extent is recomputed from the
                // out-handle's slope, and its grid, the previous canvas child, is moved to match.
                if (t.IsLocked && newDelta > 0)
                {
                    double factor = t.BezVOut / t.BezHOut;
                    t.BezVIn = t.BezHIn * factor * -1;

                    int i = TangentCanvas.Children.IndexOf((o as Grid));
                    Grid g = TangentCanvas.Children[i - 1] as Grid;
                    Canvas.SetTop(g, (t.Top + t.BezVIn) * TangentCanvas.ActualHeight - 10);
                }

                //RE-PAINT
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject );

                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(true);

                
            }
        }
        /// <summary>
        /// Releasing capture raises LostMouseCapture on the grid, so LostCapture then clears the
        /// drag state; the undo block opened in StartDragDot is closed here.
        /// </summary>
        void FinishedDragDot(object o, MouseButtonEventArgs s)
        {            
            (o as Grid).ReleaseMouseCapture();
            ColorGradingWindow.ColorGradingPanel.Instance.EndUndoBlock(false);
        }
        /// <summary>
        /// Runs on any loss of capture, including the release in FinishedDragDot; clearing the drag
        /// object stops DragDot and DragOutDot from acting on later moves, and the repaint is then
        /// requested with DragObject.None.
        /// </summary>
        void LostCapture(object o, MouseEventArgs s)
        {           
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
        }
    }
}

/*
 * Draws the curve control points as hit-testable dots and turns mouse input on them into edits of
 * the shared dot list. PaintDots rebuilds one 20x20 grid per dot, and each grid routes its mouse
 * events to the handlers below. A left press snapshots the dot's and its neighbours' horizontal
 * handles and the grab offset into static fields. Each move then clamps the position, writes it
 * back, restores those handles and asks the panel to repaint and update the curve. Releasing
 * capture closes the undo block and clears the drag state, and the context menu changes line
 * display, axis lock, tangent lock, reset and delete.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace HueVSHue
{
		public partial class DotsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Minimum gap kept between neighbouring dots as a fraction of width. With neighbours at
        /// 0.3 and 0.5, a dragged dot stays within 0.31 to 0.49.
        /// </summary>
        public static readonly double Barrier = 0.01;

        public DotsControl()
        {
            InitializeComponent();
            SetupStrings();
        }
        
        /// <summary>
        /// Menu headers come from LRZ lookups by key, so the text follows whatever those keys
        /// resolve to.
        /// </summary>
        private void SetupStrings(){
        		this.MenuLockedTangent.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuLockedTangent");
        		this.MenuSmoothCurves.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuSmoothCurves");
        		this.MenuShowAllTangents.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuShowAllTangents");
        		this.MenuShowSelectedTangents.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuShowSelectedTangents");
        		this.MenuLockAxis.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuLockAxis");
        		this.MenuResetDot.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuReset");
        		this.MenuDeleteDot.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuDelete");
        }

				/// <summary>
				/// Handle values captured in StartDragDot and written back on every DragDot, so
				/// moving a dot leaves its own and its neighbours' horizontal handles unchanged.
				/// </summary>
				private static double PrevDragBezHOut = 0.0;
				private static double CurrentDragBezHIn = 0.0;
				private static double CurrentDragBezHOut = 0.0;
				private static double NextDragBezHIn = 0.0;
				
        /// <summary>
        /// Clears the canvas and rebuilds every dot, so any grid from an earlier paint is
        /// discarded. Each grid is centred on (Left × width, Top × height) by subtracting half its
        /// 20-pixel size.
        /// </summary>
        public void PaintDots()
        {   
            int i = 0;
            
            this.DotCanvas.Children.Clear();
            while (i < ColorGradingWindow.DotsList.Items.Count)
            {
                Grid grid = new Grid();
                grid.Width  = 20;
                grid.Height = 20;
                grid.DataContext = ColorGradingWindow.DotsList.Items[i];
                
                double x = (this.DotCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left);
                double y = (this.DotCanvas.ActualHeight * ColorGradingWindow.DotsList.Items[i].Top);
                
                
                Canvas.SetLeft(grid, x-10);
                Canvas.SetTop(grid,  y-10);
                
                grid.Background = new SolidColorBrush(Colors.Transparent); //Must be in order to even be hit Tested
                grid.MouseEnter += delegate (System.Object o, System.Windows.Input.MouseEventArgs s)
                {
                    OverDragDot(o,s);
                };
                
                grid.MouseLeave += delegate (System.Object o, System.Windows.Input.MouseEventArgs s)
                {
                    LeaveDragDot(o,s);
                };
                
                grid.MouseDown += delegate (System.Object o, System.Windows.Input.MouseButtonEventArgs s)
                {
                    StartDragDot(o,s);
                };
                
                grid.MouseMove += delegate (System.Object o, System.Windows.Input.MouseEventArgs s)
                {
                    DragDot(o,s);
                }; 
                
                grid.MouseUp += delegate (System.Object o, System.Windows.Input.MouseButtonEventArgs s)
                {
                    FinishedDragDot(o,s);
                };
                
                grid.LostMouseCapture += delegate (System.Object o, System.Windows.Input.MouseEventArgs s)
                {
                    LostCapture(o,s);
                };
                
                this.DotCanvas.Children.Add(grid);

                // Child order matters: DragDot takes Children[0] as the selection ring and
                // Children[1] as the coloured dot.
                Ellipse back = new Ellipse();;
                back.Fill = new SolidColorBrush(Colors.Transparent);
                back.Stroke = new SolidColorBrush(Colors.Transparent);
                
                if (ColorGradingWindow.DotsList.Items[i].IsSelected)
                {
                    back.Fill = (System.Windows.Media.SolidColorBrush)this.Resources["TextColor"];
                    back.Stroke = (System.Windows.Media.SolidColorBrush)this.Resources["ColorBG"];
                }
                back.StrokeThickness = 1;
                back.Width = 16;
                back.Height = 16;
                grid.Children.Add(back);
                
                Ellipse ellipse = new Ellipse();
                SolidColorBrush brush = new SolidColorBrush(ColorGradingWindow.DotsList.Items[i].EndColor);
                ellipse.Fill = brush;
                ellipse.Stroke = (System.Windows.Media.SolidColorBrush)this.Resources["ColorBG"];
                ellipse.StrokeThickness = 1;
                ellipse.Width = 12;
                ellipse.Height = 12;
                grid.Children.Add(ellipse);
                
                i++;
            }
        }
				
				/// <summary>
				/// Offset from the pointer to the grid's top-left corner at press time, which keeps
				/// the dot from jumping to the pointer while dragging.
				/// </summary>
				private static double leftO;
				private static double topO;
				
        private void OverDragDot(object o, System.Windows.Input.MouseEventArgs s) {
            if (ColorGradingWindow.Current.AxisLocked) {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeNS;
            } else {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeAll;
            }
        }
        
        
        private void LeaveDragDot(object o, System.Windows.Input.MouseEventArgs s) {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
    
        /// <summary>
        /// Middle click deletes the dot, right click opens the context menu, and a left double
        /// click resets its handles. Any other press starts an undo block and a capture-based drag.
        /// </summary>
        private void StartDragDot(object o, System.Windows.Input.MouseButtonEventArgs s) {
    
            ColorGradingWindow.Dot dot = (o as Grid).DataContext as ColorGradingWindow.Dot;
            // The DataContext was set in PaintDots, and the null and index checks return early,
            // before any list access.
            if (dot == null) return;
            int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);
            if (index == -1) return; //Not sure what could cause this
            
            // A grid at left 90 (centre 100) pressed at x 103 gives leftO -13. DragDot adds 10
            // back to get the centre.
            leftO = Canvas.GetLeft(o as Grid) - s.GetPosition(DotCanvas).X;
            topO  = Canvas.GetTop(o as Grid)  - s.GetPosition(DotCanvas).Y;
            
            ColorGradingWindow.ColorGradingPanel parent = ColorGradingWindow.ColorGradingPanel.Instance;
            
            // The middle-button delete repaints and updates the curve with false, and opens no
            // undo block here.
            if (s.ChangedButton == MouseButton.Middle) {
                ColorGradingWindow.DotsList.Items.RemoveAt(index);
                ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
                parent.RePaint(ColorGradingWindow.Current.currentDragObject);
                parent.HSLcurve_Update(false);
            }
            else if (s.ChangedButton == MouseButton.Right)
            {
                MenuSmoothCurves.IsChecked = false;
                MenuShowSelectedTangents.IsChecked = false;
                MenuShowAllTangents.IsChecked = false;

                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth) MenuSmoothCurves.IsChecked = true;
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) MenuShowSelectedTangents.IsChecked = true;
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.All) MenuShowAllTangents.IsChecked = true;

                MenuLockAxis.IsChecked = ColorGradingWindow.Current.AxisLocked;
                MenuLockedTangent.IsChecked = dot.IsLocked;

                // Menu items inherit this DataContext, which is how the lock, reset and delete
                // handlers find the clicked dot.
                DotCanvas.ContextMenu.DataContext = dot;
                DotCanvas.ContextMenu.PlacementTarget = o as Grid;
                DotCanvas.ContextMenu.IsOpen = true;
            }
            else if (s.ChangedButton == MouseButton.Left && s.ClickCount == 2)
            {
                // The dot is out of the list while GetmaxInOut runs and goes back in at the same
                // index, so list order is kept. Each limit is capped at 0.25 and then halved, so a
                // limit of 0.4 becomes a handle of 0.125.
                ColorGradingWindow.DotsList.Items.RemoveAt(index);
                double maxLeft;
                double maxRight;
                parent.GetmaxInOut(dot.Left, index, DotCanvas.ActualWidth, out maxLeft, out maxRight);
                if (maxLeft > 0.25) maxLeft = 0.25;
                if (maxRight > 0.25) maxRight = 0.25;
                maxRight /= 2.0;
                maxLeft /= 2.0;
                dot.BezHIn  = maxRight;
                dot.BezHOut = maxLeft;
                dot.BezVIn = 0.0;
                dot.BezVOut = 0.0;
                ColorGradingWindow.DotsList.Items.Insert(index, dot);
                parent.SelectDot(ColorGradingWindow.DotsList.Items[index]);
                parent.RePaint(ColorGradingWindow.Current.currentDragObject);
                // The undo block is named by the text of the selected colour in the HSL toolbar
                // combo box.
                parent.StartUndoBlock(((ContentControl)ColorGradingWindow.ColorGradingPanel.Instance.Toolbar_HSL.ComboBox_ColorSelection.SelectedItem).Content.ToString());
                parent.HSLcurve_Update(true);
                parent.EndUndoBlock(false);
            }
            else
            {
                // This undo block stays open until FinishedDragDot ends it on mouse up.
                parent.StartUndoBlock(((ContentControl)ColorGradingWindow.ColorGradingPanel.Instance.Toolbar_HSL.ComboBox_ColorSelection.SelectedItem).Content.ToString());
                parent.SelectDot(ColorGradingWindow.DotsList.Items[index]);
                ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.Dot;
                
                //Because LeftLock, we need previous bez values
                if (ColorGradingWindow.DotsList.Items.Count > 1)
                {
                  // Neighbours wrap: the first dot's previous is the last dot, and the last dot's
                  // next is the first. With a single dot, no neighbour handles are saved.
                  if (index == 0)
                  {
                    PrevDragBezHOut = ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count-1].BezHOut;
                    NextDragBezHIn = ColorGradingWindow.DotsList.Items[1].BezHIn;
                  }
                  else if (index == (ColorGradingWindow.DotsList.Items.Count-1))
                  {
                    PrevDragBezHOut = ColorGradingWindow.DotsList.Items[index-1].BezHOut;
                    NextDragBezHIn = ColorGradingWindow.DotsList.Items[0].BezHIn;
                  }
                  else
                  {
                    PrevDragBezHOut = ColorGradingWindow.DotsList.Items[index-1].BezHOut;
                    NextDragBezHIn = ColorGradingWindow.DotsList.Items[index+1].BezHIn;
                  }
                }
                
                CurrentDragBezHIn = dot.BezHIn;
                CurrentDragBezHOut = dot.BezHOut;
                
                (o as Grid).CaptureMouse();
            }
        }
    
        /// <summary>
        /// Runs only while a dot drag is active, since a mouse move over a dot that is not being
        /// dragged does nothing.
        /// </summary>
        private void DragDot(object o, System.Windows.Input.MouseEventArgs s) {
        
            if (ColorGradingWindow.Current.currentDragObject == ColorGradingWindow.DragObject.Dot) {
                ColorGradingWindow.Dot dot = (o as Grid).DataContext as ColorGradingWindow.Dot;
                int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);
            
                Point point = s.GetPosition(DotCanvas);
                // Adding 10 turns the top-left-based offset into the dot centre. With leftO -13
                // and the pointer at 150, x is 147.
                double y = point.Y + topO + 10;
                double x = point.X + leftO + 10;
                // Vertical position is clamped to the canvas, so Top always stays within 0 to 1.
                if (y > DotCanvas.ActualHeight) y = DotCanvas.ActualHeight;
                if (y < 0) y = 0;
                
                // Horizontal limits are the neighbours' Left values, or 0 and 1 at the ends,
                // without wrapping.
                double min = 0.0;
                if (index > 0) min = ColorGradingWindow.DotsList.Items[index - 1].Left;
                double max = 1.0;
                
                if (index < (ColorGradingWindow.DotsList.Items.Count - 1))
                    max = ColorGradingWindow.DotsList.Items[index + 1].Left;
                
                double newX = x / DotCanvas.ActualWidth;
                
                if (newX > (max - Barrier)) newX = max - Barrier;
                if (newX < (min + Barrier)) newX = min + Barrier;
            
                // With the axis locked, only Top changes and the grid keeps its horizontal place.
                if (!ColorGradingWindow.Current.AxisLocked) {
                    ColorGradingWindow.DotsList.Items[index].Left = newX;
                    Canvas.SetLeft(o as Grid, (newX * DotCanvas.ActualWidth)-10);
                }
                    ColorGradingWindow.DotsList.Items[index].Top = (y / DotCanvas.ActualHeight);
                    Canvas.SetTop(o as Grid, y - 10);
                ((o as Grid).Children[0] as Ellipse).Fill = new SolidColorBrush(Colors.White);
                ((o as Grid).Children[0] as Ellipse).Stroke = (System.Windows.Media.SolidColorBrush)this.Resources["ColorBG"];
                ((o as Grid).Children[1] as Ellipse).Fill = new SolidColorBrush(ColorGradingWindow.DotsList.Items[index].EndColor);
                // Restores the handles saved at drag start, using the same wrap-around neighbour
                // rules as StartDragDot.
                ColorGradingWindow.DotsList.Items[index].BezHIn  = CurrentDragBezHIn;
                ColorGradingWindow.DotsList.Items[index].BezHOut = CurrentDragBezHOut;
                
                if (ColorGradingWindow.DotsList.Items.Count > 1)
                {
                  if (index == 0)
                  {
                    ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count-1].BezHOut = PrevDragBezHOut;
                    ColorGradingWindow.DotsList.Items[1].BezHIn = NextDragBezHIn;
                  }
                  else if (index == (ColorGradingWindow.DotsList.Items.Count-1))
                  {
                    ColorGradingWindow.DotsList.Items[index-1].BezHOut = PrevDragBezHOut;
                    ColorGradingWindow.DotsList.Items[0].BezHIn = NextDragBezHIn;
                  }
                  else
                  {
                    ColorGradingWindow.DotsList.Items[index-1].BezHOut = PrevDragBezHOut;
                    ColorGradingWindow.DotsList.Items[index+1].BezHIn = NextDragBezHIn;
                  }
                }
                
                // Repaints and updates the curve on every move, so the effect tracks the drag
                // live.
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(true);
            }
        
        }
    
        /// <summary>
        /// Releasing capture raises LostMouseCapture, which runs LostCapture to clear the drag
        /// state before the undo block is closed.
        /// </summary>
        private void FinishedDragDot(object o, System.Windows.Input.MouseButtonEventArgs s)
        {
            (o as Grid).ReleaseMouseCapture();
              ColorGradingWindow.ColorGradingPanel.Instance.EndUndoBlock(false);
        }

        /// <summary>
        /// This also runs when capture is lost some other way, so the drag state is cleared even
        /// without a mouse up.
        /// </summary>
        private void LostCapture(object o, System.Windows.Input.MouseEventArgs s) {

            ColorGradingWindow.Dot dot = (o as Grid).DataContext as ColorGradingWindow.Dot;
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
        }
        
        /// <summary>
        /// The three line-setting items act as one exclusive choice: each click checks its own item
        /// and clears the other two.
        /// </summary>
        private void MenuShowSelectedTangents_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = true;
            MenuShowAllTangents.IsChecked = false;
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.Selected;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }


        /// <summary>
        /// Smooth mode also zeroes both vertical handle values on every dot, not just the selected
        /// one.
        /// </summary>
        private void MenuSmoothCurves_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = true;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = false;

            foreach (ColorGradingWindow.Dot tmpDot in ColorGradingWindow.DotsList.Items)
            {
                tmpDot.BezVIn  = 0.0;
                tmpDot.BezVOut = 0.0;
            }
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.Smooth;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }
        
        private void MenuShowAllTangents_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = true;
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.All;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }

        private void MenuLockAxis_Click(object sender, RoutedEventArgs e)
        {
            // Reads the checked state the menu item already holds after the click, then repaints
            // so the new state takes effect.
            ColorGradingWindow.Current.AxisLocked = (bool)MenuLockAxis.IsChecked;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }

        private void MenuLockedTangent_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.Dot dot = (sender as MenuItem).DataContext as ColorGradingWindow.Dot;
            dot.IsLocked = (bool)(sender as MenuItem).IsChecked;
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
        }

        /// <summary>
        /// Moves the dot back to the vertical middle (Top 0.5) and recomputes its horizontal
        /// handles the same way as a double click, while keeping its Left. It then updates the
        /// curve with false, without an undo block.
        /// </summary>
        private void MenuResetDot_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.Dot dot = (sender as MenuItem).DataContext as ColorGradingWindow.Dot;
            int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);
            ColorGradingWindow.DotsList.Items.RemoveAt(index);
            double maxLeft;
            double maxRight;
            ColorGradingWindow.ColorGradingPanel.Instance.GetmaxInOut(dot.Left, index, DotCanvas.ActualWidth, out maxLeft, out maxRight);
            if (maxLeft > 0.25) maxLeft = 0.25;
            if (maxRight > 0.25) maxRight = 0.25;
            maxRight /= 2.0; maxLeft /= 2.0;
            dot.BezHIn = maxRight;
            dot.BezHOut = maxLeft;
            dot.BezVIn = 0.0;
            dot.BezVOut = 0.0;
            dot.Top = 0.5;
            ColorGradingWindow.DotsList.Items.Insert(index, dot);
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
            ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
        }

        /// <summary>
        /// Removes the dot found through the menu's DataContext, clears the drag state, then
        /// repaints and updates the curve.
        /// </summary>
        private void MenuDeleteDot_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.Dot dot = (sender as MenuItem).DataContext as ColorGradingWindow.Dot;
            int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);
            ColorGradingWindow.DotsList.Items.RemoveAt(index);
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
            ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
        }
    }
}

/*
 * Shows a small draggable square for each dot in ColorGradingWindow.DotsList, lets the user slide
 * a dot sideways between its neighbours, and hosts a right-click menu for line display, axis and
 * tangent locking, reset and delete. PaintSubDots builds a transparent hit-area Grid per dot whose
 * DataContext is the dot, and every mouse handler finds the dot through it. A drag runs press,
 * moves, then release. The press opens an undo block, snapshots BezHIn and BezHOut values of the
 * dot and its neighbours in static fields, and captures the mouse. Each move clamps Left, restores
 * those values and repaints. The release closes the undo block and ends the drag through
 * LostMouseCapture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ColorGradingWindow;


namespace HueVSHue
{
    public partial class SubDotsControl : UserControl
    {
        public SubDotsControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates the menu items it labels.
            SetupStrings();
        }
        private void SetupStrings()
        {
            // Each header is the string ColorGradingPanel.LRZ returns for its key.
            MenuLockedTangent.Header = ColorGradingPanel.LRZ("HSLcurve.MenuLockedTangent");
            MenuSmoothCurves.Header = ColorGradingPanel.LRZ("HSLcurve.MenuSmoothCurves");
            MenuShowAllTangents.Header = ColorGradingPanel.LRZ("HSLcurve.MenuShowAllTangents");
            MenuShowSelectedTangents.Header = ColorGradingPanel.LRZ("HSLcurve.MenuShowSelectedTangents");
            MenuLockAxis.Header = ColorGradingPanel.LRZ("HSLcurve.MenuLockAxis");
            MenuResetDot.Header = ColorGradingPanel.LRZ("HSLcurve.MenuReset");
            MenuDeleteDot.Header = ColorGradingPanel.LRZ("HSLcurve.MenuDelete");
        }
        /// <summary>
        /// Rebuilds every hit area from scratch; positions come from ActualWidth, so the squares
        /// don't follow a resize until this is called again.
        /// </summary>
        public void PaintSubDots()
        {
            SubDotCanvas.Children.Clear();

            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
            {
                Grid grid = new Grid();

                grid.Width = 20;
                grid.Height = SubDotCanvas.ActualHeight;
                // Handlers read the dot back from DataContext rather than from the loop index.
                grid.DataContext = ColorGradingWindow.DotsList.Items[i];

                // The 20-px area is centred on the dot: Left 0.5 on a 400-px canvas gives Off 200
                // and a grid from 190 to 210.
                double Off = SubDotCanvas.ActualWidth * ColorGradingWindow.DotsList.Items[i].Left;
                Canvas.SetLeft(grid, Off - 10);
                Canvas.SetTop(grid, 0);

                // A Transparent background, unlike none, makes the whole 20-px area take mouse
                // input in WPF, not only the 8-px square.
                grid.Background = new SolidColorBrush(Colors.Transparent);
                // Hovering sets the application-wide override cursor to a horizontal resize arrow,
                // and leaving restores the plain arrow.
                grid.MouseEnter += (object o, MouseEventArgs s) => { OverDragDot(o, s); };
                grid.MouseLeave += (object o, MouseEventArgs s) => { LeaveDragDot(o, s); };

                grid.MouseDown += (object o, MouseButtonEventArgs s) => { StartDragDot(o, s); };
                grid.MouseMove += (object o, MouseEventArgs s) => { DragDot(o, s); };
                grid.MouseUp += (object o, MouseButtonEventArgs s) => { FinishedDragDot(o, s); };
                // Drag state is cleared in LostCapture whenever capture ends, by release or
                // otherwise.
                grid.LostMouseCapture += (object o, MouseEventArgs s) => { LostCapture(o, s); };
                SubDotCanvas.Children.Add(grid);

                // The visible marker: an 8-px square in the dot's StartColor, stroked with
                // ColorBG.
                Rectangle dot = new Rectangle();
                dot.Fill = new SolidColorBrush(ColorGradingWindow.DotsList.Items[i].StartColor);
                dot.Stroke = (SolidColorBrush)Resources["ColorBG"];
                dot.StrokeThickness = 1;
                dot.Width = 8;
                dot.Height = 8;
                grid.Children.Add(dot);
            }
        }

        /// <summary>
        /// Snapshots taken at press: the previous dot's BezHOut, the dragged dot's BezHIn and
        /// BezHOut, and the next dot's BezHIn. They are static, so all instances of this control
        /// share them.
        /// </summary>
        static double PrevDragBezHOut = 0;
        static double CurrentDragBezHIn = 0;
        static double CurrentDragBezHOut = 0;
        static double NextDragBezHIn = 0;
        /// <summary>
        /// Measured as a fraction of the width; on a 400-px canvas it is 4 px.
        /// </summary>
        public static readonly double Barrier = 0.01; //guard when not to go closer to a neighboring dot

        private void OverDragDot(object o, MouseEventArgs s)
        {
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void LeaveDragDot(object o, MouseEventArgs s)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void StartDragDot(object o, MouseButtonEventArgs s) //start the move
        {
            ColorGradingWindow.Dot dot = ((o as Grid).DataContext as ColorGradingWindow.Dot);
            int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);
            // A right press only opens the menu; it starts no drag and no undo block.
            if (s.ChangedButton == MouseButton.Right) //context menu
            {
                // All three are cleared first, so exactly one ends up ticked if the setting is
                // Smooth, Selected or All, and none otherwise.
                MenuSmoothCurves.IsChecked = false;
                MenuShowSelectedTangents.IsChecked = false;
                MenuShowAllTangents.IsChecked = false;
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth) { MenuSmoothCurves.IsChecked = true; }
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected) { MenuShowSelectedTangents.IsChecked = true; }
                if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.All) { MenuShowAllTangents.IsChecked = true; }

                MenuLockAxis.IsChecked = ColorGradingWindow.Current.AxisLocked;
                MenuLockedTangent.IsChecked = dot.IsLocked;
                // Menu items inherit this DataContext, which is how the menu handlers below find
                // the dot the menu was opened on.
                SubDotCanvas.ContextMenu.DataContext = dot;
                SubDotCanvas.ContextMenu.PlacementTarget = (o as Grid);
                SubDotCanvas.ContextMenu.IsOpen = true;
            }
            else if ((s.ChangedButton == MouseButton.Left) && (s.ClickCount == 2)) //dubble clicked, Reset dot
            {
                // A double-click sets Top back to 0.5 and wraps the curve update in its own undo
                // block, named by the Content of the selected ComboBox_ColorSelection item; no
                // drag starts.
                if (dot != null) { dot.Top = 0.5; }
                ColorGradingPanel Z = ColorGradingPanel.Instance;
                Z.SelectDot(ColorGradingWindow.DotsList.Items[index]);
                Z.RePaint(ColorGradingWindow.Current.currentDragObject);
                Z.StartUndoBlock(((ContentControl)ColorGradingPanel.Instance.Toolbar_HSL.ComboBox_ColorSelection.SelectedItem).Content.ToString());
                Z.HSLcurve_Update(true);
                Z.EndUndoBlock(false);
            }
            else
            {
                // A single left press, or any other button, opens the undo block that
                // FinishedDragDot closes on release.
                ColorGradingPanel.Instance.StartUndoBlock(((ContentControl)ColorGradingPanel.Instance.Toolbar_HSL.ComboBox_ColorSelection.SelectedItem).Content.ToString());
                ColorGradingPanel.Instance.SelectDot(ColorGradingWindow.DotsList.Items[index]);
                // DragDot acts only while this is Subdot, so this line arms the drag.
                ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.Subdot;

                // Neighbours wrap around: the first dot's previous is the last, and the last dot's
                // next is the first. With one dot nothing is snapshotted; with two, both snapshots
                // come from the other dot.
                if (ColorGradingWindow.DotsList.Items.Count > 1)
                {
                    if (index == 0)
                    {
                        PrevDragBezHOut = ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].BezHOut;
                        NextDragBezHIn = ColorGradingWindow.DotsList.Items[1].BezHIn;
                    }
                    else if (index == ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        PrevDragBezHOut = ColorGradingWindow.DotsList.Items[index - 1].BezHOut;
                        NextDragBezHIn = ColorGradingWindow.DotsList.Items[0].BezHIn;
                    }
                    else
                    {
                        PrevDragBezHOut = ColorGradingWindow.DotsList.Items[index - 1].BezHOut;
                        NextDragBezHIn = ColorGradingWindow.DotsList.Items[index + 1].BezHIn;
                    }
                }

                // Snapshots the dot's own values, then the capture keeps MouseMove and MouseUp
                // reaching this grid after the pointer leaves its area.
                CurrentDragBezHIn = dot.BezHIn;
                CurrentDragBezHOut = dot.BezHOut;

                (o as Grid).CaptureMouse();
            }
        }

        private void DragDot(object o, MouseEventArgs s) // drag/move the tangents
        {
            // Moves are ignored unless StartDragDot armed a drag, so hovering does nothing.
            if (ColorGradingWindow.Current.currentDragObject == ColorGradingWindow.DragObject.Subdot)
            {
                Point Pos = s.GetPosition(SubDotCanvas);
                Point NewPos = Pos;

                double posX = NewPos.X;

                ColorGradingWindow.Dot dot = ((o as Grid).DataContext as ColorGradingWindow.Dot);
                int i = ColorGradingWindow.DotsList.Items.IndexOf(dot);
                // Limits use the neighbours' Left values without wrap-around, unlike the
                // snapshots; the first dot is bound by 0 and the last by 1.
                double LimitL = 0;
                if (i > 0) { LimitL = ColorGradingWindow.DotsList.Items[i - 1].Left; }
                double LimitR = 1;
                if (i < ColorGradingWindow.DotsList.Items.Count - 1) { LimitR = ColorGradingWindow.DotsList.Items[i + 1].Left; }

                // Width 400, neighbours at 0.2 and 0.5: pointer x 220 gives 0.55, clamped to 0.49,
                // and x 40 gives 0.1, raised to 0.21. If the neighbours are closer than 0.02, the
                // lower clamp runs last and wins.
                double left = posX / SubDotCanvas.ActualWidth;
                if (left > LimitR - Barrier) { left = LimitR - Barrier; }
                if (left < LimitL + Barrier) { left = LimitL + Barrier; }

                ColorGradingWindow.DotsList.Items[i].Left = left;
                // Moves this grid with the same 10-px centring as PaintSubDots, then refills its
                // square from StartColor read after Left changed.
                Canvas.SetLeft((o as Grid), left * SubDotCanvas.ActualWidth - 10);

                ((o as Grid).Children[0] as Rectangle).Fill = new SolidColorBrush(ColorGradingWindow.DotsList.Items[i].StartColor);

                // The press snapshot is written back to this dot and its wrapped neighbours on
                // every move, so any change to these values after the press is undone while the
                // drag lasts.
                ColorGradingWindow.DotsList.Items[i].BezHIn = CurrentDragBezHIn;
                ColorGradingWindow.DotsList.Items[i].BezHOut = CurrentDragBezHOut;


                if (ColorGradingWindow.DotsList.Items.Count > 1)
                {
                    if (i == 0)
                    {
                        ColorGradingWindow.DotsList.Items[ColorGradingWindow.DotsList.Items.Count - 1].BezHOut = PrevDragBezHOut;
                        ColorGradingWindow.DotsList.Items[1].BezHIn = NextDragBezHIn;
                    }
                    else if (i == ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        ColorGradingWindow.DotsList.Items[i - 1].BezHOut = PrevDragBezHOut;
                        ColorGradingWindow.DotsList.Items[0].BezHIn = NextDragBezHIn;
                    }
                    else
                    {
                        ColorGradingWindow.DotsList.Items[i - 1].BezHOut = PrevDragBezHOut;
                        ColorGradingWindow.DotsList.Items[i + 1].BezHIn = NextDragBezHIn;
                    }
                }
                
                // Every move repaints and updates the curve, all inside the undo block opened on
                // press.
                ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
                ColorGradingPanel.Instance.HSLcurve_Update(true);
            }
        }

        private void FinishedDragDot(object o, MouseButtonEventArgs s) // end of the dragging/moving
        {         
            (o as Grid).ReleaseMouseCapture();
            // The release above raises LostMouseCapture, so LostCapture has already reset the drag
            // state when this line closes the undo block opened in StartDragDot.
            ColorGradingPanel.Instance.EndUndoBlock(false);
        }

        private void LostCapture(object o, MouseEventArgs s) // stop dragging
        {
            // Runs on any loss of capture, so the drag stops even if no MouseUp arrives.
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
        }

        private void MenuShowSelectedTangents_Click(object sender, RoutedEventArgs e)
        {
            // The three line-display items act as one choice: each handler ticks its own item and
            // unticks the other two.
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = true;
            MenuShowAllTangents.IsChecked = false;
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.Selected;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }
        private void MenuSmoothCurves_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = true;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = false;
            // Smooth zeroes BezVIn and BezVOut on every dot; BezHIn and BezHOut are left as they
            // are.
            foreach (var dot in ColorGradingWindow.DotsList.Items)
            {
                dot.BezVIn = 0;
                dot.BezVOut = 0;
            }
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.Smooth;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }
        private void MenuShowAllTangents_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = true;
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.All;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }
        private void MenuLockAxis_Click(object sender, RoutedEventArgs e)
        {
            // AxisLocked is copied from the item's tick state.
            ColorGradingWindow.Current.AxisLocked = MenuLockAxis.IsChecked;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }
        private void MenuLockedTangent_Click(object sender, RoutedEventArgs e)
        {
            // The dot comes from the context menu's DataContext set in StartDragDot.
            ColorGradingWindow.Dot dot = ((sender as MenuItem).DataContext as ColorGradingWindow.Dot);
            dot.IsLocked = (sender as MenuItem).IsChecked;
            // Any armed drag is dropped before the repaint.
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
        }
        private void MenuResetDot_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.Dot dot = ((sender as MenuItem).DataContext as ColorGradingWindow.Dot);
            int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);

            // The dot is out of the list while GetmaxInOut runs on its Left and old index, then
            // goes back in at that same index.
            ColorGradingWindow.DotsList.Items.RemoveAt(index);

            double maxIn;
            double maxOut;

            ColorGradingPanel.Instance.GetmaxInOut(dot.Left, index, SubDotCanvas.ActualWidth, out maxIn, out maxOut);
            // Each bound is capped at 0.25, then halved: 0.4 becomes 0.125 and 0.1 becomes 0.05.
            // BezHIn takes the value from maxOut, and BezHOut the value from maxIn.
            if (maxIn > 0.25) { maxIn = 0.25; }
            if (maxOut > 0.25) { maxOut = 0.25; }

            maxIn = maxIn / 2;
            maxOut = maxOut / 2;

            dot.BezHIn = maxOut;
            dot.BezHOut = maxIn;
            dot.BezVIn = 0;
            dot.BezVOut = 0;
            // Top returns to 0.5, the same value the double-click reset uses.
            dot.Top = 0.5;

            ColorGradingWindow.DotsList.Items.Insert(index, dot);

            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
            // Reset and delete update the curve with false, and neither opens an undo block here.
            ColorGradingPanel.Instance.HSLcurve_Update(false);
        }
        private void MenuDeleteDot_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.Dot dot = ((sender as MenuItem).DataContext as ColorGradingWindow.Dot);
            int index = ColorGradingWindow.DotsList.Items.IndexOf(dot);
            // Only the dot is removed; its neighbours' values are left as they are before the
            // repaint and curve update.
            ColorGradingWindow.DotsList.Items.RemoveAt(index);

            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
            ColorGradingPanel.Instance.HSLcurve_Update(false);
        }
    }
}

/*
 * Drives a horizontal fader that cyclically shifts the view: dragging moves the shared ViewOffset
 * and every dot's Left by the same step, wrapping both into 0..1, and a double-click undoes the
 * whole shift. Drag state lives in ColorGradingWindow.Current.currentDragObject, which is set on
 * mouse down and cleared when capture is lost. Each change re-sorts DotsList and repaints the
 * panel.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace HueVSHue
{
    public partial class ViewFaderControl : UserControl
    {
        /// <summary>
        /// Static, so every fader instance shares it; it holds the delta already applied in the
        /// current drag.
        /// </summary>
        private static double lastDelta = 0;

        public ViewFaderControl()
        {
            InitializeComponent();
        }
        public void PaintViewFader()
        {
            // Half the canvas width is the centre, so ViewOffset 0 puts the handle mid-canvas and
            // 1 at the right edge; e.g. width 200 and ViewOffset 0.25 give 100 + 25 = 125.
            double width = ViewFaderCanvas.ActualWidth / 2;
            double offset = width + ColorGradingWindow.Current.ViewOffset * width;
            ViewFaderValue.Text = Math.Round(ColorGradingWindow.Current.ViewOffset, 3).ToString();
            Canvas.SetLeft(ViewFaderHandle, offset);
        }

        private void ViewFaderHandle_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void ViewFaderHandle_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow;
        }
		private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if(e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
			{
				ResetFader();
			}
			lastDelta = 0;
		}
		
		private void ViewFaderHandle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if(e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
			{
				ResetFader();
				// Returning skips the capture, so a double-click never starts a drag.
				return;
			}
			lastDelta = 0;
			// Move_Fader acts only while this is set, and LostMouseCapture clears it.
			ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.ViewFader;
			(sender as Grid).CaptureMouse();
		}

        private void ViewFaderHandle_MouseMove(object sender, MouseEventArgs e)
        {
            Move_Fader(e);
        }

        public void Move_Fader_Start()
        {
            lastDelta = 0;
        }
        public void Move_Fader(MouseEventArgs e, double delta = 0, double newViewOffsetFader = 0)
        {
            if (ColorGradingWindow.Current.currentDragObject == ColorGradingWindow.DragObject.ViewFader)
            {
                // delta is the total movement since the drag began, clamped to -1..1, and only the
                // change since the previous call is applied; e.g. lastDelta 0.2 and delta 0.5 add
                // 0.3.
                if (delta < -1)
                {
                    delta = -1;
                }
                if (delta > 1)
                {
                    delta = 1;
                }
                double temp = delta - lastDelta;
                ColorGradingWindow.Current.ViewOffset += temp;
                if (ColorGradingWindow.Current.ViewOffset < 0)
                {
                    ColorGradingWindow.Current.ViewOffset++;
                }
                if (ColorGradingWindow.Current.ViewOffset > 1)
                {
                    ColorGradingWindow.Current.ViewOffset--;
                }

                foreach (ColorGradingWindow.Dot d in ColorGradingWindow.DotsList.Items)
                {
                    // Each dot moves by the same step and wraps once, e.g. Left 0.9 + 0.3 = 1.2
                    // becomes 0.2.
                    d.Left += temp;
                    if(d.Left < 0)
                    {
                        d.Left = d.Left + 1;
                    }
                    if (d.Left > 1)
                    {
                        d.Left = d.Left - 1;
                    }
                }
                lastDelta = delta;

                //sort the dots
                ColorGradingWindow.DotsList.Items.Sort(CompareByStart);

                // Wrapping can carry a dot from one end to the other, which is why the list was
                // re-sorted by Left before this repaint.
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
            }
        }

        /// <summary>
        /// Ascending by Left, so DotsList stays ordered from left to right.
        /// </summary>
        private int CompareByStart(ColorGradingWindow.Dot x, ColorGradingWindow.Dot y)
        {
            return x.Left.CompareTo(y.Left);
        }

        /// <summary>
        /// Releasing capture raises LostMouseCapture, which ends the drag.
        /// </summary>
        private void ViewFaderHandle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
			(sender as Grid).ReleaseMouseCapture();
        }
        private void ViewFaderHandle_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Any loss of capture, not only mouse up, ends the drag.
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }

        public void ResetFader()
        {
			foreach (ColorGradingWindow.Dot d in ColorGradingWindow.DotsList.Items)
			{
				// The dots must shift before ViewOffset is zeroed below; e.g. ViewOffset 0.3 and
				// Left 0.1 give -0.2, which wraps to 0.8.
				d.Left -= ColorGradingWindow.Current.ViewOffset;
				if (d.Left < 0)
				{
					d.Left = d.Left + 1;
				}
				if (d.Left > 1)
				{
					d.Left = d.Left - 1;
				}
			}
			//sort the dots
			ColorGradingWindow.DotsList.Items.Sort(CompareByStart);
			ColorGradingWindow.Current.ViewOffset = 0;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
        }

    }
}

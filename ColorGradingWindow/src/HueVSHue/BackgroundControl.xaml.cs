/*
 * Paints the gradient behind the hue curve editor, choosing the brush by the current mode, and
 * clears dot selection when the user releases the mouse on the background. Hue modes use a strip
 * three canvases wide that slides with the view offset. Every other listed mode uses a
 * single-width strip pinned at the left edge. Each branch sets width, height, brush and left
 * position, so all four must be kept in step when a new mode is added.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace HueVSHue
{
		public partial class BackgroundControl : System.Windows.Controls.UserControl
    {
        public BackgroundControl()
        {
            InitializeComponent();
        }
        
        public void PaintBackgroundFill()
        {
            // The fill is three canvas widths wide, and left equals ViewOffset times width minus
            // width. With width 200 and ViewOffset 0, left is -200 and the middle third is
            // visible. With ViewOffset 0.5, left is -100.
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
            {
                double ActualWidth = this.BackgroundCanvas.ActualWidth*3;
                this.BackgroundFill.Width = ActualWidth;
                this.BackgroundFill.Height = this.BackgroundCanvas.ActualHeight;
                double left = (ColorGradingWindow.Current.ViewOffset*this.BackgroundCanvas.ActualWidth) - this.BackgroundCanvas.ActualWidth;
                this.BackgroundFill.Fill = (System.Windows.Media.LinearGradientBrush)this.Resources["TripleHueHorizon"];
                Canvas.SetLeft(this.BackgroundFill, left);
            }
            
            // Non-hue modes reset left to 0, which undoes any shift left over from a hue mode on
            // the same rectangle.
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvH)
            {
               double ActualWidth = this.BackgroundCanvas.ActualWidth;
               this.BackgroundFill.Width = ActualWidth;
               this.BackgroundFill.Height = this.BackgroundCanvas.ActualHeight;
               this.BackgroundFill.Fill = (System.Windows.Media.LinearGradientBrush)this.Resources["SatHorizon"];
               Canvas.SetLeft(this.BackgroundFill, 0);
            }
            
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvL
                || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.SvS)
            {
               double ActualWidth = this.BackgroundCanvas.ActualWidth;
               this.BackgroundFill.Width = ActualWidth;
               this.BackgroundFill.Height = this.BackgroundCanvas.ActualHeight;
               this.BackgroundFill.Fill = (System.Windows.Media.LinearGradientBrush)this.Resources["SatBaseHorizon"];
               Canvas.SetLeft(this.BackgroundFill, 0);
            }
            
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvH)
            {
               double ActualWidth = this.BackgroundCanvas.ActualWidth;
               this.BackgroundFill.Width = ActualWidth;
               this.BackgroundFill.Height = this.BackgroundCanvas.ActualHeight;
               this.BackgroundFill.Fill = (System.Windows.Media.LinearGradientBrush)this.Resources["LumHorizon"];
               Canvas.SetLeft(this.BackgroundFill, 0);
            }
            
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvS)
            {
               double ActualWidth = this.BackgroundCanvas.ActualWidth;
               this.BackgroundFill.Width = ActualWidth;
               this.BackgroundFill.Height = this.BackgroundCanvas.ActualHeight;
               this.BackgroundFill.Fill = (System.Windows.Media.LinearGradientBrush)this.Resources["LumSatHorizon"];
               Canvas.SetLeft(this.BackgroundFill, 0);
            }
            
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.LvL)
            {
               double ActualWidth = this.BackgroundCanvas.ActualWidth;
               this.BackgroundFill.Width = ActualWidth;
               this.BackgroundFill.Height = this.BackgroundCanvas.ActualHeight;
               this.BackgroundFill.Fill = (System.Windows.Media.LinearGradientBrush)this.Resources["LumLumHorizon"];
               Canvas.SetLeft(this.BackgroundFill, 0);
            }


        }

        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Deselects every dot before repainting, so a click on empty background drops the
        /// selection highlight.
        /// </summary>
        private void Grid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            foreach (ColorGradingWindow.Dot tmpDot in ColorGradingWindow.DotsList.Items)
            {
                tmpDot.IsSelected = false;
            }
            
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
        }

    }
}

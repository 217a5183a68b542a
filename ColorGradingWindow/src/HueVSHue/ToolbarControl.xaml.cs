/*
 * Runs the toolbar of the HSL curve editor. It switches which mode and dot list the shared
 * ColorGradingWindow state uses, shows the selected dot's position and offset, and adds, moves,
 * resets or deletes dots. New dots come from a color dialog, six fast-selection buttons or a
 * screen eyedropper. Each path turns a color into a horizontal position in CreateColorDot, then
 * GetIndex and AddNewPoint insert a selected dot so the list stays sorted by Left. The eyedropper
 * runs from ButtonBase_OnClick to StopColorPicker: a 10 ms timer polls cursor and pixel, a mouse
 * hook marks the drag, and the stop step turns the pixel or area into one or three dots.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;

namespace HueVSHue
{
    public partial class ToolbarControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Hue is in degrees and saturation and lightness are in 0..1, as ColorFromHSL expects. The
        /// operators let the eyedropper offset a color: hue wraps around the circle, while
        /// saturation and lightness are clamped instead of wrapped.
        /// </summary>
        public struct HSL
        {
            public HSL(double hue, double saturation, double lightness)
            {
                h = hue;
                s = saturation;
                l = lightness;
            }

            public double h { get; set; }
            public double s { get; set; }
            public double l { get; set; }

            /// <summary>
            /// Subtracts each component. A negative hue is raised by 360 once, so 5 - 10 gives 355,
            /// but a result below -360 would stay negative. Saturation and lightness stop at 0, so
            /// 0.05 - 0.1 gives 0.
            /// </summary>
            public static HSL operator -(HSL a, HSL b)
            {
                double h = a.h - b.h;
                if (h < 0)
                    h += 360;

                double s = a.s - b.s;
                if (s < 0) s = 0;

                double l = a.l - b.l;
                if (l < 0) l = 0;

                return new HSL(h, s, l);
            }

            /// <summary>
            /// Adds each component. Hue wraps with % 360, so 355 + 10 gives 5. Saturation and
            /// lightness stop at 1, so 0.95 + 0.1 gives 1. There is no lower clamp here, so
            /// negative inputs pass through.
            /// </summary>
            public static HSL operator +(HSL a, HSL b)
            {
                double h = (a.h + b.h) % 360;

                double s = a.s + b.s;
                if (s > 1) s = 1;

                double l = a.l + b.l;
                if (l > 1) l = 1;

                return new HSL(h, s, l);
            }
        }




        /// <summary>
        /// Win32 call that marks the process DPI aware. The screen-copy helpers call it before each
        /// capture so cursor positions and captured pixels use the same physical-pixel coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();

        /// <summary>
        /// Polls the cursor while the eyedropper is active. Its Tick handler is attached in
        /// ButtonBase_OnClick and detached in StopColorPicker, so each start and stop must stay
        /// paired or the handler would run more than once per tick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Minimum horizontal distance between dots on the 0..1 axis. AddNewPoint refuses a value
        /// whose distance to any existing Left is strictly below it.
        /// </summary>
        public static double Barrier = 0.01;
        /// <summary>
        /// Timer interval in milliseconds for the eyedropper preview and drag outline.
        /// </summary>
        private static readonly int updateIntervall = 10;
        /// <summary>
        /// Format provider for the values SetToolbar shows. While it is null, double.ToString falls
        /// back to the current culture.
        /// </summary>
        CultureInfo m_culture = null;
        /// <summary>
        /// Set when Escape ends the eyedropper, so StopColorPicker tears down without creating
        /// dots. It is cleared at each new start.
        /// </summary>
        private bool isPickerCanceled = false;
        /// <summary>
        /// True from the start of the eyedropper until StopColorPicker runs. While it is false, the
        /// mouse hook ignores single clicks.
        /// </summary>
        private bool isColorPickerClicked = false;
        /// <summary>
        /// Global mouse hook used during the eyedropper. A new one is created at each start, and
        /// StopColorPicker stops it and sets it to null.
        /// </summary>
        private CalsaVel.Vegas.Utilities.Extension.CSharp.UserActivity userActivity;

        /// <summary>
        /// Set by the first click of a pick and cleared by the closing double click. While it is
        /// true, the timer draws the drag outline.
        /// </summary>
        private bool isLeftMouseButtonClickedDown = false;
        /// <summary>
        /// Screen coordinates of that first click and of the latest polled cursor position. Equal
        /// points mean a single-pixel pick; different points mean an area pick.
        /// </summary>
        private Point startPickerPoint = new Point();
        private Point endPickerPoint = new Point();
        /// <summary>
        /// Pixel color under the cursor from the most recent tick, used for single-pixel picks.
        /// </summary>
        private System.Drawing.Color colorPicker = new System.Drawing.Color();
        /// <summary>
        /// Outline window for the dragged area. It is created on the first tick of a drag, then
        /// closed and disposed when picking stops.
        /// </summary>
        private CalsaVel.RaldaVo.VideoEffectsUI.ScreenEyedropperArea showArea;
        /// <summary>
        /// Saturation below this counts as zero in ColorFromHSL and gives a gray.
        /// </summary>
        static double Tolerance = 1e-15;

        public ToolbarControl()
        {
            // Named elements exist only after InitializeComponent, so the strings are filled in
            // after it.
            InitializeComponent();
            SetupStrings();
        }
        /// <summary>
        /// Fills every tooltip title and text and the context menu headers from resource keys
        /// through ColorGradingPanel.LRZ. No other state is touched.
        /// </summary>
        void SetupStrings()
        {

            HSLCurve_Reset_TooltipTitle.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.HSLCurve_ResetButton_TipHeader");
            HSLCurve_Reset_TooltipText.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.HSLCurve_ResetButton_TipText");

            NewDotEntry_TooltipTitle.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.NewDotEntry_TipHeader");
            NewDotEntry_TooltipText.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.NewDotEntry_TipText");


            HorizontalDotColor_TooltipTitle.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.HorizontalDotColor_TipHeader");
            HorizontalDotColor_TooltipText.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.HorizontalDotColor_TipText");

            VerticalDotColor_TooltipTitle.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.VerticalDotColor_TipHeader");
            VerticalDotColor_TooltipText.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.VerticalDotColor_TipText");


            HSL_ColorPicker_TipHeader.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.HSL_ColorPicker_TipHeader");
            HSL_ColorPicker_TipText.Text = ColorGradingWindow.ColorGradingPanel.LRZ("ToolTip.HSL_ColorPicker_TipText");

            MenuSmoothCurves       .Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuSmoothCurves");
            MenuShowAllTangents    .Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuShowAllTangents");
            MenuShowSelectedTangents.Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuShowSelectedTangents");
            MenuLockAxis           .Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuLockAxis");
            MenuResetAll           .Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuResetAll");
            MenuDeleteAll          .Header = ColorGradingWindow.ColorGradingPanel.LRZ("HSLcurve.MenuDeleteAll");  
        }

        /// <summary>
        /// Only stores the provider. Values already shown keep their old format until SetToolbar
        /// runs again.
        /// </summary>
        public void SetCulture(CultureInfo valCI)
        {
            m_culture = valCI;
        }

        /// <summary>
        /// Brings the toolbar in line with the shared window state. The three line-setting items
        /// act as one choice: all are cleared, then the one matching currentLineSetting is checked,
        /// so any other setting leaves none checked.
        /// </summary>
        public void SwitchToolbar()
        {
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = false;
            if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Smooth)
            {
                MenuSmoothCurves.IsChecked = true;
            }
            if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.Selected)
            {
                MenuShowSelectedTangents.IsChecked = true;
            }
            if (ColorGradingWindow.Current.currentLineSetting == ColorGradingWindow.LineSetting.All)
            {
                MenuShowAllTangents.IsChecked = true;
            }
            MenuLockAxis.IsChecked = ColorGradingWindow.Current.AxisLocked;


            // The dot value entries are shown only if at least one dot in the current list is
            // selected. The loop stops at the first such dot.
            HorizontalDotEntry.Visibility = Visibility.Collapsed;
            VerticalDotEntry.Visibility = Visibility.Collapsed;

            foreach (ColorGradingWindow.Dot dot in ColorGradingWindow.DotsList.Items)
            {
                if (dot.IsSelected)
                {
                    HorizontalDotEntry.Visibility = Visibility.Visible;
                    VerticalDotEntry.Visibility = Visibility.Visible;

                    break;
                }
            }

              

            // The color selector, fast selection and eyedropper are offered only in the three
            // hue-based modes, whose horizontal axis is hue.
            if (ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvH || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvS || ColorGradingWindow.Modes.currentMode == ColorGradingWindow.Mode.HvL)
            {
                Grid_ColorSelector.Visibility  = Visibility.Visible;
                Grid_FastSelection.Visibility  = Visibility.Visible;
                button_ColorPicker.Visibility = Visibility.Visible;
            }
            else
            {
                Grid_ColorSelector.Visibility  = Visibility.Collapsed;
                Grid_FastSelection.Visibility  = Visibility.Collapsed;
                button_ColorPicker.Visibility = Visibility.Collapsed;
            }
        }




        /// <summary>
        /// Shows the dot's start and end colors and its position in the units of the current mode.
        /// A null dot leaves the previous values in place.
        /// </summary>
        public void SetToolbar(ColorGradingWindow.Dot item)
        {
            if (item == null) return;
                


            HorizontalDotColor.Background = new System.Windows.Media.SolidColorBrush(item.StartColor);
            // Undoes the view offset and wraps once into 0..1. For example, Left 0.1 with
            // ViewOffset 0.3 gives -0.2, which is shown as 0.8.
            double x = item.Left - ColorGradingWindow.Current.ViewOffset;
            if (x < 0.0) x += 1.0D;
            if (x > 1.0) x -= 1.0D;
            HorizontalDotValue.Text = Math.Round(x, 3).ToString(m_culture);

            VerticalDotColor.Background = new System.Windows.Media.SolidColorBrush(item.EndColor);

            // In HvH the shown value is Top - 0.5, so the neutral Top 0.5 reads 0 and the range is
            // -0.5..0.5. In HvS, HvL, SvS, SvL and LvS it is 2 * (1 - Top): Top 0.5 reads 1, Top 0
            // reads 2 and Top 1 reads 0. SvH, LvH and LvL show Top unchanged.
            double y = item.Top;
            switch (ColorGradingWindow.Modes.currentMode)
            {
                case ColorGradingWindow.Mode.HvH:
                    {
                        y -= 0.5;
                        break;
                    }
                case ColorGradingWindow.Mode.HvS:
                case ColorGradingWindow.Mode.HvL:
                    {
                        y = 2 * (1 - y);
                        break;
                    }
                case ColorGradingWindow.Mode.SvS:
                case ColorGradingWindow.Mode.SvL:
                case ColorGradingWindow.Mode.LvS:
                    {
                        y = 2 * (1 - y);
                        break;
                    }
            }

            VerticalDotValue.Text = Math.Round(y, 3).ToString(m_culture);

            // Both fields are display-only; positions change through the dialog pickers instead.
            VerticalDotValue.IsReadOnly = true;
            HorizontalDotValue.IsReadOnly = true;
        }


        /// <summary>
        /// Switches the curve being edited, based on the combo box item's tag. Each branch sets
        /// that mode's view offset and line setting, sets the mode, and points DotsList.Items at
        /// that mode's own list. The dots of each mode therefore stay separate from those of the
        /// other modes.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection changes raised before the control has loaded are skipped.
            if (IsLoaded)
            {
                // A missing item or tag gives an empty string that matches no branch. The state
                // then stays as it was and only the repaint below runs.
                string tagName = (ComboBox_ColorSelection.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Tag as string ?? "";

                if (tagName == "Hue-Hue")
                {
                    // Hue modes take their view offset from a value stored per mode in Modes and
                    // show the hue drag grid.
                    ColorGradingWindow.Current.ViewOffset = ColorGradingWindow.Modes.HvHViewOffset;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Visible;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.HvHLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.HvH;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.HueVsHueList;
                }
                if (tagName == "Hue-Sat")
                {
                    ColorGradingWindow.Current.ViewOffset = ColorGradingWindow.Modes.HvSViewOffset;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Visible;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.HvSLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.HvS;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.HueVsSatList;
                }
                if (tagName == "Hue-Lum")
                {
                    ColorGradingWindow.Current.ViewOffset = ColorGradingWindow.Modes.HvLViewOffset;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Visible;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.HvLLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.HvL;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.HueVsLumList;
                }
                if (tagName == "Sat-Hue")
                {
                    // Saturation and lightness modes use no horizontal offset and hide the hue
                    // drag grid.
                    ColorGradingWindow.Current.ViewOffset = 0;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Collapsed;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.SvHLineSetting;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.SatVsHueList;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.SvH;
                }
                if (tagName == "Sat-Sat")
                {
                    ColorGradingWindow.Current.ViewOffset = 0;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Collapsed;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.SvSLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.SvS;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.SatVsSatList;
                }
                if (tagName == "Sat-Lum")
                {
                    ColorGradingWindow.Current.ViewOffset = 0;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Collapsed;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.SvLLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.SvL;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.SatVsLumList;
                }

                if (tagName == "Lum-Hue")
                {
                    ColorGradingWindow.Current.ViewOffset = 0;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Collapsed;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.LvHLineSetting;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.LumVsHueList;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.LvH;                   
                }
                if (tagName == "Lum-Sat")
                {
                    ColorGradingWindow.Current.ViewOffset = 0;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Collapsed;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.LvSLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.LvS;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.LumVsSatList;
                }
                if (tagName == "Lum-Lum")
                {
                    ColorGradingWindow.Current.ViewOffset = 0;
                    ColorGradingWindow.ColorGradingPanel.Instance.Grid_Hue_MouseMoveControl.Visibility = Visibility.Collapsed;
                    ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.Modes.LvLLineSetting;
                    ColorGradingWindow.Modes.currentMode = ColorGradingWindow.Mode.LvL;
                    ColorGradingWindow.DotsList.Items = ColorGradingWindow.Modes.LumVsLumList;
                    

                }
                // Redraws the newly chosen list with no drag object active.
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);



            }
        }

        /// <summary>
        /// Adds a dot for a color chosen in the Windows Forms color dialog, at the position the
        /// current mode derives from that color.
        /// </summary>
        private void NewDotPickerClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            cd.FullOpen = true;
            // ColorDialog custom colors are OLE integer values, hence ColorTranslator.ToOle. The
            // six slots are prefilled with the primary and secondary hues.
            cd.CustomColors = new[]
            {
                    ColorTranslator.ToOle(Color.Red),
                    ColorTranslator.ToOle(Color.Yellow),
                    ColorTranslator.ToOle(Color.Lime),
                    ColorTranslator.ToOle(Color.Cyan),
                    ColorTranslator.ToOle(Color.Blue),
                    ColorTranslator.ToOle(Color.Magenta),
                };
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Rebuilds the chosen color from its ARGB components before it is passed on.
                System.Drawing.Color c = System.Drawing.Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                CreateColorDot(c, ColorGradingWindow.Modes.currentMode);
            }
            return;
        }

        /// <summary>
        /// Moves the selected dot horizontally to the hue of a chosen color, then re-sorts it into
        /// the list.
        /// </summary>
        private void HorizontalDotPickerClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Drawing.Color c = System.Drawing.Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                ColorGradingWindow.ColorGradingPanel.Instance.ColorToHSV(c, out double hue, out double saturation,
                    out double lightness);
                // The hue is taken as degrees, scaled to 0..1, shifted by ViewOffset and wrapped
                // once. For example, hue 300 with offset 0.25 gives 0.8333 + 0.25 = 1.0833, which
                // wraps to 0.0833.
                double h = hue / 360.0D;

                h += ColorGradingWindow.Current.ViewOffset;

                if (h < 0.0) h += 1.0D;
                if (h > 1.0) h -= 1.0D;


                // Every selected dot gets the new Left. dotSelected ends as the last of them, and
                // only that dot is re-sorted below.
                ColorGradingWindow.Dot dotSelected = new ColorGradingWindow.Dot();
                foreach (ColorGradingWindow.Dot dot in ColorGradingWindow.DotsList.Items)
                {
                    if (dot.IsSelected)
                    {
                        dotSelected = dot;
                        dotSelected.Left = h;
                    }
                }

                // The dot is taken out and reinserted so the list stays ordered by Left, which the
                // insert search relies on.
                ColorGradingWindow.DotsList.Items.Remove(dotSelected);

                // Same search as GetIndex: the slot is before the first dot if it lies right of h,
                // between neighbours where x < h < x1, or else at the end. With Lefts 0.2, 0.5,
                // 0.8 and h 0.6 the index is 2. A value equal to an existing Left goes to the end,
                // and an empty list gives 0.
                int index = 0;
                for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                {
                    double x = ColorGradingWindow.DotsList.Items[i].Left;
                    if (i == 0 && x > h)
                    {
                        index = i;
                        break;
                    }

                    if (i == ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        index = i + 1;
                        break;
                    }

                    double x1 = ColorGradingWindow.DotsList.Items[i + 1].Left;
                    if (x < h && x1 > h)
                    {
                        index = i + 1;
                        break;
                    }
                }


                ColorGradingWindow.DotsList.Items.Insert(index, dotSelected);
                // Redraws, recomputes the curve and refreshes the toolbar values for the moved
                // dot.
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
                SetToolbar(dotSelected);
            }
        }

        /// <summary>
        /// Sets the selected dot's Top from the difference between a chosen color's hue and the
        /// dot's Left. Left does not change, so the list needs no re-sort.
        /// </summary>
        private void VerticalDotPickerClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Drawing.Color c = System.Drawing.Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                ColorGradingWindow.ColorGradingPanel.Instance.ColorToHSV(c, out double hue, out double saturation,
                    out double lightness);
                ColorGradingWindow.Dot dotSelected = new ColorGradingWindow.Dot();
                double h = hue / 360.0D;
                h += ColorGradingWindow.Current.ViewOffset;


                if (h < 0.0) h += 1.0D;
                if (h > 1.0) h -= 1.0D;


                foreach (ColorGradingWindow.Dot dot in ColorGradingWindow.DotsList.Items)
                {
                    if (dot.IsSelected)
                    {
                        dotSelected = dot;
                        // Top = h - Left + 0.5, wrapped once into 0..1. For example, Left 0.2 with
                        // a picked h of 0.3 gives Top 0.6, which SetToolbar shows in HvH as 0.1; a
                        // color whose hue equals Left gives the neutral 0.5.
                        dotSelected.Top = h - dotSelected.Left + 0.5;
                        if (dotSelected.Top < 0) dotSelected.Top = 1 + dotSelected.Top;
                        if (dotSelected.Top > 1) dotSelected.Top = dotSelected.Top - 1;


                    }
                }

                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
                SetToolbar(dotSelected);
            }
        }

        /// <summary>
        /// Shows tangents only for the selected dot. The three line-setting items are kept mutually
        /// exclusive by setting each one here. Dot data is unchanged, so only a repaint follows.
        /// </summary>
        private void MenuShowSelectedTangents_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = true;
            MenuShowAllTangents.IsChecked = false;
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.Selected;

            ColorGradingWindow.ColorGradingPanel.Instance
                .RePaint(ColorGradingWindow.DragObject.None);

        }

        /// <summary>
        /// Switching to smooth curves sets every dot's vertical Bezier handles to 0. Unlike the two
        /// tangent views, this changes the curve, so HSLcurve_Update runs after the repaint.
        /// </summary>
        private void MenuSmoothCurves_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = true;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = false;
            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
            {
                ColorGradingWindow.DotsList.Items[i].BezVIn = 0;
                ColorGradingWindow.DotsList.Items[i].BezVOut = 0;
            }
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.Smooth;
            ColorGradingWindow.ColorGradingPanel.Instance
                .RePaint(ColorGradingWindow.DragObject.None);
            ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
        }

        /// <summary>
        /// Shows tangents on all dots. Like the selected-tangent view, it only redraws.
        /// </summary>
        private void MenuShowAllTangents_Click(object sender, RoutedEventArgs e)
        {
            MenuSmoothCurves.IsChecked = false;
            MenuShowSelectedTangents.IsChecked = false;
            MenuShowAllTangents.IsChecked = true;
            ColorGradingWindow.Current.currentLineSetting = ColorGradingWindow.LineSetting.All;
            ColorGradingWindow.ColorGradingPanel.Instance
                .RePaint(ColorGradingWindow.DragObject.None);
        }

        /// <summary>
        /// Copies the menu item's check state into the shared AxisLocked flag and redraws.
        /// </summary>
        private void MenuLockAxis_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.Current.AxisLocked = (bool)MenuLockAxis.IsChecked;
            ColorGradingWindow.ColorGradingPanel.Instance
                .RePaint(ColorGradingWindow.DragObject.None);
        }

        /// <summary>
        /// Returns every dot to neutral while keeping its Left and its place in the list. Each dot
        /// is removed, GetmaxInOut is asked for maxIn and maxOut at its index while it is out of
        /// the list, and the dot is put back at the same index.
        /// </summary>
        private void MenuResetAll_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
            {
                ColorGradingWindow.Dot dotSelected = ColorGradingWindow.DotsList.Items[i];
                int tmp = ColorGradingWindow.DotsList.Items.IndexOf(dotSelected);
                ColorGradingWindow.DotsList.Items.RemoveAt(tmp);
                ColorGradingWindow.ColorGradingPanel.Instance.GetmaxInOut(dotSelected.Left, tmp, ToolbarCanvas.ActualWidth,
                    out var maxIn, out var maxOut);
                // The limits are capped at 0.25 and halved, so no horizontal handle exceeds 0.125.
                // For example, 0.4 becomes 0.125 and 0.1 becomes 0.05.
                if (maxIn > 0.25) maxIn = 0.25;
                if (maxOut > 0.25) maxOut = 0.25;
                maxOut /= 2;
                maxIn /= 2;
                dotSelected.BezHIn = maxOut;
                // maxOut goes to BezHIn and maxIn to BezHOut, the same pairing AddNewPoint uses.
                // The vertical handles are then zeroed and Top is set to 0.5.
                dotSelected.BezHOut = maxIn;
                dotSelected.BezVIn = 0;
                dotSelected.BezVOut = 0;
                dotSelected.Top = 0.5;

                ColorGradingWindow.DotsList.Items.Insert(tmp, dotSelected);
            }

            // Clears any drag in progress before redrawing, then recomputes the curve.
            ColorGradingWindow.Current.currentDragObject = ColorGradingWindow.DragObject.None;
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.Current.currentDragObject);
            ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
        }

        /// <summary>
        /// Empties only the list DotsList.Items currently points at. The view fader is left as it
        /// is, unlike in HSLCurve_Reset.
        /// </summary>
        private void MenuDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            ColorGradingWindow.DotsList.Items.Clear();
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
            ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
        }

        /// <summary>
        /// Same as MenuDeleteAll, and also resets the panel's ViewFader.
        /// </summary>
        private void HSLCurve_Reset_Click(object sender, EventArgs e)
        {
            ColorGradingWindow.DotsList.Items.Clear();
            ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
            ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
            ColorGradingWindow.ColorGradingPanel.Instance.ViewFader.ResetFader();
        }


        /// <summary>
        /// Deselects all dots, converts the color and takes a horizontal position from it by mode,
        /// then inserts a neutral, selected dot there. The fast-selection buttons pass no mode and
        /// so use the HvH default; those buttons are only visible in hue modes.
        /// </summary>
        public void CreateColorDot(System.Drawing.Color color,
            ColorGradingWindow.Mode mode = ColorGradingWindow.Mode.HvH)
        {
            foreach (ColorGradingWindow.Dot dot in ColorGradingWindow.DotsList.Items)
            {
                dot.IsSelected = false;
            }

            ColorGradingWindow.ColorGradingPanel.Instance.ColorToHSV(color, out double hue, out double saturation,
                out double lightness);

            // Hue modes use hue / 360, shifted by ViewOffset and wrapped once. For example, hue
            // 120 with offset 0.5 gives 0.3333 + 0.5 = 0.8333. Saturation modes use saturation and
            // lightness modes use lightness directly. A mode matching no case leaves d at 0.
            double d = 0;
            switch (mode)
            {
                case ColorGradingWindow.Mode.HvH:
                case ColorGradingWindow.Mode.HvS:
                case ColorGradingWindow.Mode.HvL:
                    {
                        d = hue / 360.0D;
                        d += ColorGradingWindow.Current.ViewOffset;
                        if (d < 0.0) d += 1.0D;
                        if (d > 1.0) d -= 1.0D;
                        break;
                    }
                case ColorGradingWindow.Mode.SvH:
                case ColorGradingWindow.Mode.SvS:
                case ColorGradingWindow.Mode.SvL:
                    {
                        d = saturation;
                        break;
                    }
                case ColorGradingWindow.Mode.LvH:
                case ColorGradingWindow.Mode.LvS:
                case ColorGradingWindow.Mode.LvL:
                    {
                        d = lightness;
                        break;
                    }
            }


            // The index keeps the list sorted by Left. GetmaxInOut then gives the handle limits
            // for that slot, using the canvas width.
            int index = GetIndex(d);

            ColorGradingWindow.ColorGradingPanel.Instance.GetmaxInOut(d, index, ToolbarCanvas.ActualWidth, out var maxIn, out var maxOut);

            AddNewPoint(index, d, maxIn, maxOut);
        }

        /// <summary>
        /// Inserts a neutral dot at index unless an existing dot is too close. An empty list forces
        /// index 0.
        /// </summary>
        private void AddNewPoint(int index, double value, double maxIn, double maxOut)
        {
            if (ColorGradingWindow.DotsList.Items.Count < 1)
            {
                index = 0;
            }

            // tmp stays true only if no dot lies within Barrier of value. The loop also deselects
            // every dot, even when the new one is refused. With Barrier 0.01 and a dot at 0.50,
            // 0.505 is refused and 0.515 accepted. Distance is measured directly, so 0.995 and
            // 0.004 do not count as close.
            bool tmp = true;
            foreach (ColorGradingWindow.Dot dot in ColorGradingWindow.DotsList.Items)
            {
                dot.IsSelected = false;
                if (dot.Left + Barrier > value && dot.Left - Barrier < value)
                {
                    tmp = false;
                }
            }

            if (tmp)
            {
                // Handle lengths are capped at 0.25 and halved, so none exceeds 0.125. For
                // example, maxIn 0.4 becomes 0.125 and maxOut 0.1 becomes 0.05.
                if (maxIn > 0.25) maxIn = 0.25;
                if (maxOut > 0.25) maxOut = 0.25;
                maxOut /= 2;
                maxIn /= 2;
                // The new dot sits at Top 0.5 with flat vertical handles, which SetToolbar shows
                // as 0 in HvH and as 1 in the scaled modes. It is selected and locked, and the
                // toolbar then shows its values.
                ColorGradingWindow.Dot dot2 = new ColorGradingWindow.Dot()
                {
                    Top = 0.5,
                    Left = value,
                    BezHIn = maxOut,
                    BezVIn = 0.0,
                    BezHOut = maxIn,
                    BezVOut = 0.0,
                    IsSelected = true,
                    IsLocked = true
                };
                ColorGradingWindow.DotsList.Items.Insert(index, dot2);
                ColorGradingWindow.ColorGradingPanel.Instance.RePaint(ColorGradingWindow.DragObject.None);
                ColorGradingWindow.ColorGradingPanel.Instance.HSLcurve_Update(false);
                SetToolbar(dot2);
            }
        }

        /// <summary>
        /// Finds the insertion slot for value in a list sorted by Left. The result is 0 if the list
        /// is empty or the first dot lies to the right, i + 1 when Items[i].Left &lt; value &lt;
        /// Items[i + 1].Left, and Count otherwise. With Lefts 0.1 and 0.7, value 0.05 gives 0, 0.4
        /// gives 1 and 0.9 gives 2.
        /// </summary>
        private static int GetIndex(double value)
        {
            int index = 0;
            if (ColorGradingWindow.DotsList.Items.Count >= 1)
            {
                for (int i = 0; i < ColorGradingWindow.DotsList.Items.Count; i++)
                {
                    double x = ColorGradingWindow.DotsList.Items[i].Left;
                    if (i == 0 && x > value)
                    {
                        index = 0;
                        break;
                    }

                    if (i == ColorGradingWindow.DotsList.Items.Count - 1)
                    {
                        index = i + 1;
                        break;
                    }

                    double x1 = ColorGradingWindow.DotsList.Items[i + 1].Left;
                    if (x < value && x1 > value)
                    {
                        index = i + 1;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Each fast-selection button adds the two neighbouring primary or secondary hues first and
        /// the named color last. AddNewPoint selects only the newest dot, so the named color ends
        /// selected when it is added. Red adds yellow (60 degrees) and magenta (300) around red
        /// (0).
        /// </summary>
        private void Button__FastSelection_Red_Click(object sender, RoutedEventArgs e)
        {
            CreateColorDot(System.Drawing.Color.FromArgb(255, 255, 0));
            CreateColorDot(System.Drawing.Color.FromArgb(255, 0, 255));
            CreateColorDot(System.Drawing.Color.FromArgb(255, 0, 0));
        }

        /// <summary>
        /// With ViewOffset 0, green, red and yellow land at 0.3333, 0 and 0.1667.
        /// </summary>
        private void Button__FastSelection_Yellow_Click(object sender, RoutedEventArgs e)
        {
            CreateColorDot(System.Drawing.Color.FromArgb(0, 255, 0));
            CreateColorDot(System.Drawing.Color.FromArgb(255, 0, 0));
            CreateColorDot(System.Drawing.Color.FromArgb(255, 255, 0));
        }

        private void Button__FastSelection_Green_Click(object sender, RoutedEventArgs e)
        {
            CreateColorDot(System.Drawing.Color.FromArgb(0, 255, 255));
            CreateColorDot(System.Drawing.Color.FromArgb(255, 255, 0));
            CreateColorDot(System.Drawing.Color.FromArgb(0, 255, 0));
        }

        private void Button__FastSelection_Cyan_Click(object sender, RoutedEventArgs e)
        {
            CreateColorDot(System.Drawing.Color.FromArgb(0, 0, 255));
            CreateColorDot(System.Drawing.Color.FromArgb(0, 255, 0));
            CreateColorDot(System.Drawing.Color.FromArgb(0, 255, 255));
        }

        private void Button__FastSelection_Blue_Click(object sender, RoutedEventArgs e)
        {
            CreateColorDot(System.Drawing.Color.FromArgb(255, 0, 255));
            CreateColorDot(System.Drawing.Color.FromArgb(0, 255, 255));
            CreateColorDot(System.Drawing.Color.FromArgb(0, 0, 255));
        }

        /// <summary>
        /// With ViewOffset 0, red, blue and magenta land at 0, 0.6667 and 0.8333.
        /// </summary>
        private void Button__FastSelection_Magenta_Click(object sender, RoutedEventArgs e)
        {
            CreateColorDot(System.Drawing.Color.FromArgb(255, 0, 0));
            CreateColorDot(System.Drawing.Color.FromArgb(0, 0, 255));
            CreateColorDot(System.Drawing.Color.FromArgb(255, 0, 255));
        }


        /// <summary>
        /// Starts the eyedropper. The setup is queued on the dispatcher, so it runs after the
        /// current click handling returns. It arms the flags, hooks global mouse activity, shows a
        /// cross cursor, captures the mouse, starts the timer and swaps the button for the live
        /// preview rectangle. StopColorPicker reverses each of these steps.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var dispatcherOperation = Dispatcher.BeginInvoke(new Action(() =>
            {
                isPickerCanceled = false;
                isColorPickerClicked = true;
                userActivity = new CalsaVel.Vegas.Utilities.Extension.CSharp.UserActivity(true, false);
                userActivity.OnMouseActivity += UserActivity_OnMouseActivity;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
                CaptureMouse();

                timer.Tick += timer_Tick;
                timer.Interval = TimeSpan.FromMilliseconds(updateIntervall);
                timer.Start();

                m_ColorPickerRectangle.Stroke = System.Windows.Media.Brushes.Black;
                button_ColorPicker.Visibility = Visibility.Collapsed;
                m_ColorPickerRectangle.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// MouseEventHandler to get the Mouse-Coordinates and to show the selected ScreenArea
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserActivity_OnMouseActivity(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // A single-click report starts a drag at the current cursor position, read from the
            // Forms cursor rather than from e, and a later single click restarts it. A
            // double-click report after that ends the pick.
            if (e.Clicks == 1 && isColorPickerClicked)
            {
                isLeftMouseButtonClickedDown = true;
                startPickerPoint = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
            }        
            else if (e.Clicks == 2 && isLeftMouseButtonClickedDown)
            {
                isLeftMouseButtonClickedDown = false;
                StopColorPicker();
                
            }
        }

        /// <summary>
        /// Runs at each timer interval while picking. The work is queued on the dispatcher, and any
        /// exception from queuing it is swallowed.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            var timerTick = new Action(delegate()
            {
                // Escape is checked before anything else. It marks the pick as canceled, so
                // StopColorPicker creates no dots.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
                {
                    isPickerCanceled = true;
                    StopColorPicker();
                    return;
                }
                // The end point and preview color are refreshed on every tick. When picking stops,
                // they hold the last polled cursor position and pixel.
                endPickerPoint = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                colorPicker = UpdatePreviewPickerRectangle(m_ColorPickerRectangle);

                // During a drag the outline window is created once and then resized to the
                // rectangle spanned by both points. For example, start (100, 50) and end (40, 80)
                // give left 40, top 50, width 60 and height 30.
                if (isLeftMouseButtonClickedDown && startPickerPoint != endPickerPoint)
                {
                    if (showArea == null)
                    {
                        showArea = new CalsaVel.RaldaVo.VideoEffectsUI.ScreenEyedropperArea();
                        showArea.Show();
                    }

                    showArea.Bounds = new System.Drawing.Rectangle((int)Math.Min(endPickerPoint.X, startPickerPoint.X),
                        (int)Math.Min(endPickerPoint.Y, startPickerPoint.Y),
                        (int)(Math.Max(endPickerPoint.X, startPickerPoint.X) - Math.Min(endPickerPoint.X, startPickerPoint.X)),
                        (int)(Math.Max(endPickerPoint.Y, startPickerPoint.Y) - Math.Min(endPickerPoint.Y, startPickerPoint.Y)));
                }
            });
            try
            {
                var dispatcherOperation = Dispatcher.BeginInvoke(timerTick);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Stop the ColorPicker, dispose all open Handles and get the HandlerColor
        /// </summary>
        private void StopColorPicker()
        {
            // All teardown runs on the dispatcher. The hook is unsubscribed before Stop and then
            // set to null, and the outline window is closed and disposed. Cursor, capture and
            // timer are released, so the next start creates them again.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                isColorPickerClicked = false;
                if (userActivity != null)
                {
                    userActivity.OnMouseActivity -= UserActivity_OnMouseActivity;
                    userActivity.Stop();
                    userActivity = null;
                }
                if (showArea != null)
                {
                    showArea.Close();
                    showArea.Dispose();
                    showArea = null;
                }

                System.Windows.Input.Mouse.OverrideCursor = null;
                ForceCursor = false;
                ReleaseMouseCapture();
                timer.Stop();
                timer.Tick -= timer_Tick;

                button_ColorPicker.Visibility = Visibility.Visible;
                m_ColorPickerRectangle.Visibility = Visibility.Collapsed;
                // A canceled pick ends here. Otherwise, differing points mean an area pick and
                // equal points a single-pixel pick.
                if (!isPickerCanceled)
                {
                    if (startPickerPoint != endPickerPoint)
                    {
                        // The two points are ordered into a left/top corner and a positive size.
                        double x;
                        double y;
                        double width;
                        double height = 0;

                        if (endPickerPoint.X < startPickerPoint.X)
                        {
                            x = endPickerPoint.X;
                            width = startPickerPoint.X - endPickerPoint.X;
                        }
                        else
                        {
                            x = startPickerPoint.X;
                            width = endPickerPoint.X - startPickerPoint.X;
                        }
                        if (endPickerPoint.Y < startPickerPoint.Y)
                        {
                            y = endPickerPoint.Y;
                            height = startPickerPoint.Y - endPickerPoint.Y;
                        }
                        else
                        {
                            y = startPickerPoint.Y;
                            height = endPickerPoint.Y - startPickerPoint.Y;
                        }



                        // The points come from integer cursor positions, so Ceiling leaves them
                        // unchanged. Max(1, ...) keeps a capture that is flat in one direction at
                        // least one pixel wide and high.
                        int tmpH32 = (int)Math.Ceiling(width);
                        int tmpH64 = (int)Math.Ceiling(height);
                        int tmpX32 = (int)Math.Ceiling(x);
                        int tmpY64 = (int)Math.Ceiling(y);
                        // The captured bitmap is reduced to one HSL value, or to three when the
                        // hue spread exceeds 4 degrees.
                        using (var tmpHHistoryStream = GetScreenArea(tmpX32, tmpY64, Math.Max(1, (int)tmpH32),
                                   Math.Max(1, (int)tmpH64)))
                        {
                            var currentMode = ColorGradingWindow.Modes.currentMode;

                            // With three results, the lower and upper spread colors are added
                            // first and the average last, so the average ends as the selected dot.
                            // With one result, the neighbours are built here: 10 degrees of hue in
                            // hue modes, 0.1 of saturation in saturation modes, 0.1 of lightness
                            // in LvS. Area picks in LvH and LvL add no dots.
                            if (currentMode == ColorGradingWindow.Mode.HvH || currentMode == ColorGradingWindow.Mode.HvS || currentMode == ColorGradingWindow.Mode.HvL)
                            {
                                var resultHSL = AverageVarianceBitmap_HSL(tmpHHistoryStream, true);
                                if (resultHSL.Count == 3)
                                {
                                    CreateColorDot(ColorFromHSL(resultHSL[1]), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[2]), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[0]), ColorGradingWindow.Modes.currentMode);
                                }
                                else
                                {
                                    // The HSL operators wrap hue, so an average of 5 degrees gives
                                    // neighbours at 355 and 15.
                                    var defaultHSL = resultHSL[0] - new HSL(10, 0, 0);
                                    CreateColorDot(ColorFromHSL(defaultHSL), ColorGradingWindow.Modes.currentMode);
                                    var defaultHSL1 = resultHSL[0] + new HSL(10, 0, 0);
                                    CreateColorDot(ColorFromHSL(defaultHSL1), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[0]), ColorGradingWindow.Modes.currentMode);
                                }
                            }
                            else if (currentMode == ColorGradingWindow.Mode.SvH || currentMode == ColorGradingWindow.Mode.SvS || currentMode == ColorGradingWindow.Mode.SvL)
                            {
                                var resultHSL = AverageVarianceBitmap_HSL(tmpHHistoryStream, true);
                                if (resultHSL.Count == 3)
                                {
                                    CreateColorDot(ColorFromHSL(resultHSL[1]), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[2]), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[0]), ColorGradingWindow.Modes.currentMode);
                                }
                                else
                                {
                                    // Saturation neighbours stop at 0 and 1, so an average of 0.05
                                    // gives 0 and 0.15.
                                    var defaultHSL = resultHSL[0] - new HSL(0d, 0.1d, 0d);
                                    CreateColorDot(ColorFromHSL(defaultHSL), ColorGradingWindow.Modes.currentMode);
                                    var defaultHSL1 = resultHSL[0] + new HSL(0d, 0.1d, 0d);
                                    CreateColorDot(ColorFromHSL(defaultHSL1), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[0]), ColorGradingWindow.Modes.currentMode);
                                }
                            }
                            else if(currentMode == ColorGradingWindow.Mode.LvS)
                            {
                                var resultHSL = AverageVarianceBitmap_HSL(tmpHHistoryStream, true);
                                if (resultHSL.Count == 3)
                                {
                                    CreateColorDot(ColorFromHSL(resultHSL[1]), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[2]), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[0]), ColorGradingWindow.Modes.currentMode);
                                }
                                else
                                {
                                    // Lightness neighbours are clamped the same way, so an average
                                    // of 0.95 gives 0.85 and 1.
                                    var defaultHSL = resultHSL[0] - new HSL(0d, 0d, 0.1d);
                                    CreateColorDot(ColorFromHSL(defaultHSL), ColorGradingWindow.Modes.currentMode);
                                    var defaultHSL1 = resultHSL[0] + new HSL(0d, 0d, 0.1d);
                                    CreateColorDot(ColorFromHSL(defaultHSL1), ColorGradingWindow.Modes.currentMode);
                                    CreateColorDot(ColorFromHSL(resultHSL[0]), ColorGradingWindow.Modes.currentMode);
                                }
                            }
                        }
                    }
                    else
                    {
                        //single selection
                        var currentMode = ColorGradingWindow.Modes.currentMode;
                        // Single-pixel picks only act in hue modes. With Control as the only
                        // modifier, three dots are added: hue minus 10 degrees, hue plus 10
                        // degrees, then the pixel hue, which ends selected. Otherwise only the
                        // pixel's own color is added.
                        if (currentMode == ColorGradingWindow.Mode.HvH || currentMode == ColorGradingWindow.Mode.HvS || currentMode == ColorGradingWindow.Mode.HvL)
                        {
                            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
                            {
                                // Color.GetHue gives degrees, and GetBrightness gives the HSL
                                // lightness, matching what ColorFromHSL expects.
                                var deltaHSL = new HSL(colorPicker.GetHue(), colorPicker.GetSaturation(), colorPicker.GetBrightness());
                                CreateColorDot(ColorFromHSL(deltaHSL - new HSL(10, 0, 0)), ColorGradingWindow.Mode.HvH);
                                CreateColorDot(ColorFromHSL(deltaHSL + new HSL(10, 0, 0)), ColorGradingWindow.Mode.HvH);
                                CreateColorDot(ColorFromHSL(deltaHSL), ColorGradingWindow.Mode.HvH);

                            }
                            else
                                CreateColorDot(colorPicker, ColorGradingWindow.Mode.HvH);
                        }
                    }
                }
            }));
        }


        /// <summary>
        /// Converts an HSL value with hue in degrees to an opaque color.
        /// </summary>
        public static Color ColorFromHSL(HSL hsl)
        {
            return ColorFromHSL(hsl.h, hsl.s, hsl.l);
        }

        /// <summary>
        /// HSL to RGB conversion. Inputs are clamped, not wrapped: hue 370 becomes 360, which gives
        /// the same color as 0. A saturation below Tolerance yields a gray.
        /// </summary>
        public static Color ColorFromHSL(double h, double s, double l, int a = 255)
        {
            h = Math.Max(0.0, Math.Min(360.0, h));
            s = Math.Max(0.0, Math.Min(1.0, s)); // clamp saturation
            l = Math.Max(0.0, Math.Min(1.0, l)); // clamp lightness
            a = Math.Max(0, Math.Min(255, a));   // clamp alpha

            // Gray (no saturation)
            if (Math.Abs(s) < Tolerance)
            {
                // The value is formatted to two decimals and parsed back in the current culture,
                // and Convert.ToInt32 then rounds half to even. For example, l 0.5 gives 127.5,
                // which becomes 128.
                int gray = Math.Max(0, Math.Min(255, Convert.ToInt32(double.Parse(string.Format("{0:0.00}", l * 255.0)))));
                return Color.FromArgb(a, gray, gray, gray);
            }

            // q and p are the upper and lower channel levels. Each channel's phase is the hue
            // fraction shifted by +1/3 for red, 0 for green and -1/3 for blue.
            double q = (l < 0.5) ? (l * (1.0 + s)) : (l + s - (l * s));
            double p = 2.0 * l - q;
            double hk = (h / 360.0);

            double[] t = new double[3]
            {
                hk + (1.0 / 3.0), // red
                hk,               // green
                hk - (1.0 / 3.0), // blue
            };

            // Each phase is wrapped once into 0..1 and mapped piecewise: rising from p to q below
            // 1/6, q up to 1/2, falling to p up to 2/3, and p beyond. For hue 0, s 1, l 0.5: q = 1
            // and p = 0, red phase 1/3 gives q, green 0 gives p and blue 2/3 gives p, so the
            // result is 255, 0, 0.
            for (int i = 0; i < 3; i++)
            {
                if (t[i] < 0d)
                    t[i] += 1;

                if (t[i] > 1d)
                    t[i] -= 1;

                if ((t[i] * 6.0) < 1d)
                {
                    t[i] = p + ((q - p) * 6.0 * t[i]);
                }
                else if ((t[i] * 2) < 1d)
                {
                    t[i] = q;
                }
                else if ((t[i] * 3.0) < 2d)
                {
                    t[i] = p + (((q - p) * ((2.0 / 3.0) - t[i])) * 6.0);
                }
                else
                {
                    t[i] = p;
                }
            }


            // Channels use the same format, parse and rounding as the gray case and are clamped to
            // 0..255.
            return Color.FromArgb(a, Math.Max(0, Math.Min(255, Convert.ToInt32(double.Parse(string.Format("{0:0.00}", t[0] * 255.0))))),// red
                Math.Max(0, Math.Min(255, Convert.ToInt32(double.Parse(string.Format("{0:0.00}", t[1] * 255.0))))),               // green
                Math.Max(0, Math.Min(255, Convert.ToInt32(double.Parse(string.Format("{0:0.00}", t[2] * 255.0))))));
        }


        /// <summary>
        /// Single-channel form of the same piecewise mapping, with m1 as the low level and m2 as
        /// the high level. The phase is wrapped by (h + 1) % 1, plus one more +1 if it is still
        /// negative. For example, -0.25 becomes 0.75 and returns m1.
        /// </summary>
        private static double RGBChannelFromHue(double m1, double m2, double h)
        {
            h = (h + 1.0) % 1.0;
            if (h < 0) h += 1;
            if ((h * 6.0) < 1d) return m1 + (m2 - m1) * 6 * h;
            if ((h * 2.0) < 1d) return m2;
            if ((h * 3.0) < 2d) return m1 + (m2 - m1) * 6.0 * (2.0 / 3.0 - h);
            return m1;
        }


        /// <summary>
        /// Returns the mean RGB of the bitmap and disposes it, so the caller must not use the
        /// bitmap afterwards. Pixels are read as 32bpp ARGB, whose bytes come in blue, green, red,
        /// alpha order. The buffer size assumes rows of exactly width * 4 bytes, which holds for
        /// this format.
        /// </summary>
        private Color AverageBitmap(System.Drawing.Bitmap bitmap)
        {
            int tmpWidth = bitmap.Width;
            int tmpHeight = bitmap.Height;
            var tmpLock = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, tmpWidth, tmpHeight), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int tmpLength = tmpWidth * tmpHeight;
            int tmpChannels = 4;
            byte[] tmpBMPPixels = new byte[tmpLength * tmpChannels];
            System.Runtime.InteropServices.Marshal.Copy(tmpLock.Scan0, tmpBMPPixels, 0, tmpLength * tmpChannels);
            bitmap.UnlockBits(tmpLock);

            long tmpR = 0, tmpG = 0, tmpB = 0;

            // x walks rows and y walks columns, despite the names.
            for (int x = 0; x < tmpHeight; x++)
            {
                for (int y = 0; y < tmpWidth; y++)
                {
                    tmpB += tmpBMPPixels[(x * tmpWidth + y) * tmpChannels];
                    tmpG += tmpBMPPixels[(x * tmpWidth + y) * tmpChannels + 1];
                    tmpR += tmpBMPPixels[(x * tmpWidth + y) * tmpChannels + 2];
                }
            }

            bitmap.Dispose();
            bitmap = null;
            tmpLock = null;
            // Integer division truncates, so R values 10 and 21 average to 15. Alpha is ignored
            // and the result is opaque.
            return Color.FromArgb((int)(tmpR / tmpLength), (int)(tmpG / tmpLength), (int)(tmpB / tmpLength));
        }

        /// <summary>
        /// Returns the circular mean hue and the mean saturation and lightness of the bitmap as the
        /// first entry. With returnVariance and a hue spread over 4 degrees, it also appends
        /// average minus spread and average plus spread, giving three entries. Each pixel goes
        /// through ColorToHSV, twice when the spread is wanted, and the bitmap is disposed before
        /// returning.
        /// </summary>
        private List<HSL> AverageVarianceBitmap_HSL(System.Drawing.Bitmap bitmap, bool returnVariance = false)
        {
            int tmpWidth = bitmap.Width;
            int tmpHeight = bitmap.Height;
            var tmpLock = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, tmpWidth, tmpHeight), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            float tmpLength = tmpWidth * tmpHeight;
            int tmpChannels = 4;
            // The copy takes Stride * Height bytes, while indexing uses width * 4 per row. For
            // 32bpp ARGB these row lengths agree.
            byte[] bmpPixels = new byte[tmpLock.Stride * tmpLock.Height];
            System.Runtime.InteropServices.Marshal.Copy(tmpLock.Scan0, bmpPixels, 0, bmpPixels.Length);
            bitmap.UnlockBits(tmpLock);

            double r = 0, g = 0, b = 0,
                    hX = 0, hY = 0,
                    s = 0,
                    l = 0;

            // average variance span
            for (int x = 0; x < tmpHeight; x++)
            {
                for (int y = 0; y < tmpWidth; y++)
                {
                    b = bmpPixels[(x * tmpWidth + y) * tmpChannels];
                    g = bmpPixels[(x * tmpWidth + y) * tmpChannels + 1];
                    r = bmpPixels[(x * tmpWidth + y) * tmpChannels + 2];
                    var c = Color.FromArgb((int)r, (int)g, (int)b);
                    ColorGradingWindow.ColorGradingPanel.Instance.ColorToHSV(c, out double h, out double csl, out double cslL);
                    // Hue is averaged as unit vectors so values on both sides of 0 do not cancel.
                    // For example, 350 and 10 degrees sum to a vector pointing at 0, which gives 0
                    // rather than the linear mean of 180.
                    hX += Math.Cos(h / 180d * Math.PI);
                    hY += Math.Sin(h / 180d * Math.PI);
                    s += csl;
                    l += cslL;
                }
            }

            List<HSL> variance = new List<HSL>();

            double avgX = hX / tmpLength;
            double avgY = hY / tmpLength;
            // Atan2 returns -180..180 degrees, so negative angles are shifted into 0..360.
            double avgH = (Math.Atan2(avgY, avgX) * 180 / Math.PI);
            if (avgH < 0) avgH += 360d;
            var avgS = s / tmpLength;
            var avgL = l / tmpLength;
            var average = new HSL(avgH, avgS, avgL);

            variance.Add(average);
            if (returnVariance)
            {
                // The second pass measures spread around the averages: hue by the shortest angular
                // distance from Get360Diverance, saturation and lightness by plain differences.
                // Sums under 1e-8 count as zero.
                double sHm = 0;
                s = 0;
                l = 0;
                // averaged center, now variance
                for (int x = 0; x < tmpHeight; x++)
                {
                    for (int y = 0; y < tmpWidth; y++)
                    {
                        b = bmpPixels[(x * tmpWidth + y) * tmpChannels];
                        g = bmpPixels[(x * tmpWidth + y) * tmpChannels + 1];
                        r = bmpPixels[(x * tmpWidth + y) * tmpChannels + 2];
                        var c = Color.FromArgb((int)r, (int)g, (int)b);
                        ColorGradingWindow.ColorGradingPanel.Instance.ColorToHSV(c, out double h, out double csl, out double cslL);
                        var deltaHue = Get360Diverance(h, avgH);
                        var deltaS = csl - avgS;
                        var deltaL = cslL - avgL;
                        sHm += deltaHue * deltaHue;
                        s += deltaS * deltaS;
                        l += deltaL * deltaL;
                    }
                }
                // The hue spread is a root mean square in degrees, while saturation and lightness
                // stay as mean squares without a square root. For two pixels each 6 degrees from
                // the mean, the spread is sqrt(72 / 2) = 6.
                var varH1 = sHm > 0.00000001 ? Math.Sqrt(sHm / tmpLength) : 0;
                var varS1 = s > 0.00000001 ? s / tmpLength : 0;
                var varL1 = l > 0.00000001 ? l / tmpLength : 0;

                // Only a hue spread above 4 degrees adds the lower and upper entries, through HSL
                // operators that wrap hue and clamp saturation and lightness at 0 and 1. Callers
                // read indexes 1 and 2 only when Count is 3.
                if (varH1 > 4)
                {
                    var variance1 = new HSL(varH1, varS1, varL1);

                    var resultHSL = average - variance1;
                    variance.Add(resultHSL);
                    var resultHSL1 = average + variance1;
                    variance.Add(resultHSL1);
                }
            }


            bitmap.Dispose();
            bitmap = null;
            tmpLock = null;
            return variance;
        }

        /// <summary>
        /// Shortest angular distance between two hues in 0..360, giving 0..180. For s 350 and t 10,
        /// cw is 20 and ccw is 340, so the result is 20; swapping the arguments gives the same
        /// result.
        /// </summary>
        private static double Get360Diverance(double s, double t)
        {
            var cw = (360 - s + t) % 360;
            var ccw = (360 - t + s) % 360;
            return cw < ccw ? cw : ccw;

        }


        private System.Drawing.Bitmap GetScreenArea(int left, int top, int width, int height)
        {
            // DPI awareness is set before the copy so the screen coordinates match the cursor
            // positions they came from.
            SetProcessDPIAware();
            // The new 32bpp bitmap belongs to the caller. The graphics object used for
            // CopyFromScreen is disposed right after the copy.
            System.Drawing.Bitmap TheBitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics TheGraphics = System.Drawing.Graphics.FromImage(TheBitmap))
            {
                TheGraphics.CopyFromScreen(left, top, 0, 0, new System.Drawing.Size(width, height));
            }
            #pragma warning disable CA1416 // Validate platform compatibility 
            return TheBitmap;
        }

        /// <summary>
        /// Update the PreviewRectangle of the ColorPicker and get the current Pixel Color
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Color UpdatePreviewPickerRectangle(System.Windows.Shapes.Rectangle rectangle)
        {
            // Samples the pixel under the cursor. The drawing color is copied channel by channel
            // into a WPF color for the preview fill.
            System.Drawing.Color color = GetScreenColor();
            rectangle.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
            return color;
        }

        /// <summary>
        /// Get the Pixel Color under the Cursor
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Color GetScreenColor()
        {
            #pragma warning disable CA1416 // Validate platform compatibility 
            // Copies the single pixel at the cursor into a 1x1 bitmap and reads it back with
            // GetPixel. DPI awareness is set first so the cursor position and the screen copy
            // refer to the same pixel.
            SetProcessDPIAware();
            System.Drawing.Bitmap theBitmap = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics theGraphics = System.Drawing.Graphics.FromImage(theBitmap))
            {
                theGraphics.CopyFromScreen(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y, 0, 0, new System.Drawing.Size(1, 1));
            }
            return theBitmap.GetPixel(0, 0);
        }
    }
}

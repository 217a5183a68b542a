/*
 * Connects the color-grading panel's menu and picker controls to effect parameters. Clicking an
 * attach level records the choice in `_fxLevels`, switches which change notifications are listened
 * to, and then adds and reads back that level. The white-balance picker polls the screen with a
 * timer while mouse clicks pick a point or drag an area. It then converts the average color
 * through linear RGB, XYZ and xy chromaticity into a temperature and tint, and writes both sliders
 * inside one undo block. The HSL-curve helpers turn the on-screen dot list into a colon-separated
 * curve string, with the hue variant wrapping around at 0 and 1. They can also reset all six
 * curves to defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using CalsaVel.Vegas;
using System.Globalization;
using DColor = System.Drawing.Color;
using MColor = System.Windows.Media.Color;
using MColors = System.Windows.Media.Colors;
using MPoint = System.Windows.Point;


namespace ColorGradingWindow
{
    /// <summary>
    /// Interaction logic for ColorGradingPanel.xaml
    /// </summary>
    public partial class ColorGradingPanel : UserControl
    {
        // get a focus when WheelRectangle gets hot
        private void Grid_LogColorWheel_Offset_GotFocus(Object sender, RoutedEventArgs e)
        {
            // Shows the Offset wheel's highlight rectangle while its grid holds focus; the null
            // check covers focus events that arrive before the named element exists.
            if (Grid_LogColorWheel_Offset_Rectangle != null)
                Grid_LogColorWheel_Offset_Rectangle.Visibility = Visibility.Visible;
        }

        // lost a focus when anything but offset color widget gets hot
        private void Grid_LogColorWheel_Offset_LostFocus(Object sender, RoutedEventArgs e)
        {
            // Uses Hidden rather than Collapsed, so the rectangle keeps its layout space while not
            // drawn.
            if (Grid_LogColorWheel_Offset_Rectangle != null)
                Grid_LogColorWheel_Offset_Rectangle.Visibility = Visibility.Hidden;
        }

        // First TabControl Color Wheels (OCG) item
        private void m_TabControl1_item1_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a Grid sender triggers the default-focus step; any other sender leaves focus
            // unchanged.
            Grid item = sender as Grid;

            // set default focus to Offset wheel (RLOCG) item
            if (item != null)
                SetDefaultFocus_ColorWheels();
            // no else
        }

        // set default focus to the particular color widget
        private void SetDefaultFocus_ColorWheels()
        {
            // set default focus to Offset wheel (RLOCG) item
            if (Grid_GammaWheel_Rectangle.Visibility == Visibility.Collapsed
                && Grid_GainWheel_Rectangle.Visibility == Visibility.Collapsed
                && Grid_LiftWheel_Rectangle.Visibility == Visibility.Collapsed)
                Grid_OffsetWheel.Focus(); 
        }

        // First TabControl Colorwheels (RLOCG) whole item 
        private void m_TabControl1_item1_Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern as the first tab's Loaded handler, but for the log wheels: only a Grid
            // sender applies the Offset default focus.
            Grid item = sender as Grid;

            // set default focus to Offset wheel (RLOCG) item
            if (item != null)
                SetDefaultFocus_RLColorWheels();
            // no else
        }

        // set default focus to the particular color widget
        private void SetDefaultFocus_RLColorWheels()
        {
            // set default focus to Offset wheel (RLOCG) item
            if (Grid_LogColorWheel_Midtones_Rectangle.Visibility == Visibility.Collapsed
                && Grid_LogColorWheel_Highlights_Rectangle.Visibility == Visibility.Collapsed
                && Grid_LogColorWheel_Shadows_Rectangle.Visibility == Visibility.Collapsed)
                Grid_LogColorWheel_Offset.Focus();
        }


        // call from TabControl.xml, not get rid off
        private void m_TabControl1_item1_Selected(object sender, RoutedEventArgs e)
        {

            // Reapplies the default focus each time the tab item is selected, not just on first
            // load; senders that are not a TabItem are ignored.
            TabItem item = sender as TabItem;
            if (item != null)
                SetDefaultFocus_ColorWheels();
        }

        #region Event Connections

        #region Uncheck all level items
        /// <summary>
        /// Clears all five attach-level checks so each click handler can then set exactly one,
        /// making the menu behave as a single choice.
        /// </summary>
        private void UncheckAllLevels()
        {
            m_MenuItem_AttachToLevel_None.IsChecked = false;
            m_MenuItem_AttachToLevel_Event.IsChecked = false;
            m_MenuItem_AttachToLevel_Track.IsChecked = false;
            m_MenuItem_AttachToLevel_Media.IsChecked = false;
            m_MenuItem_AttachToLevel_Project.IsChecked = false;
        }
        #endregion

        /// <summary>
        /// Detaches from every level: the check, icon, swatch and label are reset, and the name
        /// text is emptied.
        /// </summary>
        private void m_MenuItem_AttachToLevel_None_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllLevels();
            m_MenuItem_AttachToLevel_None.IsChecked = true;

            // The `as Geometry` lookup yields null instead of throwing when the resource is
            // missing or of another type, which leaves the icon empty.
            m_TabControl_Name_Icon.Data = Resources[@"ic_color_none_fx_base"] as Geometry;
            m_MenuItem_AttachToLevel_Color.Fill = new SolidColorBrush(MColors.Transparent);
            m_TabControl_Name_Label.Text = m_MenuItem_AttachToLevel_None_Text.Text;
            m_TabControl_Name_Text.Text = "";

            // With no level, all six change sources are set to ignore and the controls are
            // disabled; no level is added and no bypass state is read.
            _fxLevels = FxLevels.None;
            TrackEventStateChangedIgnore();
            TrackEventCountChangedIgnore();
            TrackEventDataChangedIgnore();
            TrackSelectionChangedIgnore();
            MediaSelectionChangedIgnore();
            BinInformationChangedIgnore();
            SetEnabled(false);
        }

        /// <summary>
        /// Event level: after updating the menu and header, it subscribes to the event-related
        /// notifications, then adds the event level and reads its bypass state.
        /// </summary>
        private void m_MenuItem_AttachToLevel_Event_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllLevels();
            m_MenuItem_AttachToLevel_Event.IsChecked = true;

            m_TabControl_Name_Icon.Data = Resources[@"ic_color_event_fx_base"] as Geometry;
            m_TabControl_Name_Label.Text = m_MenuItem_AttachToLevel_Event_Text.Text +": ";
            m_TabControl_Name_Text.Text = "";

            // Only the three track-event sources (state, count, data) are set to notify; track
            // selection, media selection and bin information are ignored.
            _fxLevels = FxLevels.Event;
            TrackEventStateChangedNotify();
            TrackEventCountChangedNotify();
            TrackEventDataChangedNotify();
            TrackSelectionChangedIgnore();
            MediaSelectionChangedIgnore();
            BinInformationChangedIgnore();

            // The level is added before its bypass state is read, so the read sees the level just
            // attached.
            Add_EventLevel(sender, e);
            GetBypass_Event();
        }

        /// <summary>
        /// Track level: follows the same sequence as the Event handler with its own icon, label and
        /// notification set.
        /// </summary>
        private void m_MenuItem_AttachToLevel_Track_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllLevels();
            m_MenuItem_AttachToLevel_Track.IsChecked = true;

            m_TabControl_Name_Icon.Data = Resources[@"ic_color_track_fx_base"] as Geometry;
            m_TabControl_Name_Label.Text = m_MenuItem_AttachToLevel_Track_Text.Text + ": ";
            m_TabControl_Name_Text.Text = "";

            // Track selection and bin information notify; the three track-event sources and media
            // selection are ignored.
            _fxLevels = FxLevels.Track;
            TrackEventStateChangedIgnore();
            TrackEventCountChangedIgnore();
            TrackEventDataChangedIgnore();
            TrackSelectionChangedNotify();
            MediaSelectionChangedIgnore();
            BinInformationChangedNotify();

            Add_TrackLevel();
            GetBypass_Track();
        }

        /// <summary>
        /// Media level: clears the color swatch to transparent like None and Project, then follows
        /// the same sequence.
        /// </summary>
        private void m_MenuItem_AttachToLevel_Media_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllLevels();
            m_MenuItem_AttachToLevel_Media.IsChecked = true;

            m_TabControl_Name_Icon.Data = Resources[@"ic_color_media_fx_base"] as Geometry;
            m_MenuItem_AttachToLevel_Color.Fill = new SolidColorBrush(MColors.Transparent);
            m_TabControl_Name_Label.Text = m_MenuItem_AttachToLevel_Media_Text.Text + ": ";
            m_TabControl_Name_Text.Text = "";

            // Media selection and bin information notify; the track-event sources and track
            // selection are ignored.
            _fxLevels = FxLevels.Media;
            TrackEventStateChangedIgnore();
            TrackEventCountChangedIgnore();
            TrackEventDataChangedIgnore();
            TrackSelectionChangedIgnore();
            MediaSelectionChangedNotify();
            BinInformationChangedNotify();

            Add_MediaLevel();
            GetBypass_Media();
        }

        /// <summary>
        /// Project entry: uses the preview icon and label, then attaches at bus-track level through
        /// `Add_BusTrackLevel`.
        /// </summary>
        private void m_MenuItem_AttachToLevel_Projekt_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllLevels();
            m_MenuItem_AttachToLevel_Project.IsChecked = true;

            m_TabControl_Name_Icon.Data = Resources[@"ic_color_preview_fx_base"] as Geometry;
            m_MenuItem_AttachToLevel_Color.Fill = new SolidColorBrush(MColors.Transparent);
            m_TabControl_Name_Label.Text = m_MenuItem_AttachToLevel_Project_Text.Text + ": ";
            m_TabControl_Name_Text.Text = "";

            // The Project menu entry attaches at the bus track level.
            _fxLevels = FxLevels.BusTrack;
            // Of the six sources only bin information notifies here.
            TrackEventStateChangedIgnore();
            TrackEventCountChangedIgnore();
            TrackEventDataChangedIgnore();
            TrackSelectionChangedIgnore();
            MediaSelectionChangedIgnore();
            BinInformationChangedNotify();

            // As in the other handlers, the bus-track level is added first and then its bypass
            // state is read.
            Add_BusTrackLevel();
            GetBypass_BusTrack();
        }
        #endregion

        #region WhiteBalance

        // convert a xyz color to xyY
        private Double[] XYZ_2_xyY(Double[] xyzPixel)
        {
            // Chromaticity is each of X and Y divided by X+Y+Z, and Y itself is kept as the third
            // component. Example: XYZ (0.2, 0.3, 0.5) has sum 1.0 and gives xyY (0.2, 0.3, 0.3). A
            // sum of zero, as from pure black, gives NaN components under double arithmetic.
            double X = xyzPixel[0] + xyzPixel[1] + xyzPixel[2];

            double[] xyY = new Double[3];
            xyY[0] = xyzPixel[0] / X;
            xyY[1] = xyzPixel[1] / X;
            xyY[2] = xyzPixel[1];

            return xyY;
        }

        // convert a rgb color to xyz
        public Double[] RGB_2_XYZ(Double[] rgbPixel, ConversionMatrixRgb conversionMatrix = ConversionMatrixRgb.CM_sRGB_D65)
        {
            // Picks a 3x3 matrix stored row-major in nine entries: the first three build X, the
            // next three Y and the last three Z from R, G and B.
            double[] cm;
            switch (conversionMatrix)
            {
                case ConversionMatrixRgb.CM_AdobeRGB_D50: cm = new Double[9] { 0.7161046, 0.1009296, 0.1471858, 0.2581874, 0.7249378, 0.0168748, 0.0000000, 0.0517813, 0.773428 }; break;
                case ConversionMatrixRgb.CM_AdobeRGB_D65: cm = new Double[9] { 0.5767309, 0.1855540, 0.1881852, 0.2973769, 0.6273491, 0.0752741, 0.0270343, 0.0706872, 0.9911080 }; break;
                case ConversionMatrixRgb.CM_CIE_RGB_D50: cm = new Double[9] { 0.4868870, 0.3062984, 0.1710347, 0.1746583, 0.8247541, 0.0005877, -0.0012563, 0.0169832, 0.8094831 }; break;
                case ConversionMatrixRgb.CM_CIE_RGB_E: cm = new Double[9] { 0.4887180, 0.3106803, 0.2006017, 0.1762044, 0.8129847, 0.0108109, 0.0000000, 0.0102048, 0.9897952 }; break;
                case ConversionMatrixRgb.CM_NTSC_RGB_C: cm = new Double[9] { 0.6068909, 0.1735011, 0.2003480, 0.2989164, 0.5865990, 0.1144845, 0.0000000, 0.0660957, 1.1162243 }; break;
                case ConversionMatrixRgb.CM_NTSC_RGB_D50: cm = new Double[9] { 0.6343706, 0.1852204, 0.1446290, 0.3109496, 0.5915984, 0.0974520, -0.0011817, 0.0555518, 0.7708399 }; break;
                case ConversionMatrixRgb.CM_PAL_RGB_D50: cm = new Double[9] { 0.4552773, 0.3675500, 0.1413926, 0.2323025, 0.7077956, 0.0599019, 0.0145457, 0.1049154, 0.7057489 }; break;
                case ConversionMatrixRgb.CM_PAL_RGB_D65: cm = new Double[9] { 0.4306190, 0.3415419, 0.1783091, 0.2220379, 0.7066384, 0.0713236, 0.0201853, 0.1295504, 0.9390944 }; break;
                case ConversionMatrixRgb.CM_WideGamut_RGB_D50: cm = new Double[9] { 0.7161046, 0.1009296, 0.1471858, 0.2581874, 0.7249378, 0.0168748, 0.0000000, 0.0517813, 0.7734287 }; break;
                case ConversionMatrixRgb.CM_sRGB_D50: cm = new Double[9] { 0.4360747, 0.3850649, 0.1430804, 0.2225045, 0.7168786, 0.0606169, 0.0139322, 0.0971045, 0.7141733 }; break;
                case ConversionMatrixRgb.CM_sRGB_D65: cm = new Double[9] { 0.4124564, 0.3575761, 0.1804375, 0.2126729, 0.7151522, 0.0721750, 0.0193339, 0.1191920, 0.9503041 }; break;
                // `CM_ACES2065_1` and any enum value without its own case share this default
                // matrix.
                case ConversionMatrixRgb.CM_ACES2065_1:
                default: cm = new Double[9] { 0.9525523959, 0.0000000000, 0.0000936786, 0.3439664498, 0.7281660966, -0.0721325464, 0.0000000000, 0.0000000000, 1.0088251844 }; break;
            }

            Double[] xyz = new Double[3]; // with default value 0.0
            // Row-by-column product of the matrix with the linear RGB triple; the input needs at
            // least three elements.
            xyz[0] = cm[0] * rgbPixel[0] + cm[1] * rgbPixel[1] + cm[2] * rgbPixel[2];
            xyz[1] = cm[3] * rgbPixel[0] + cm[4] * rgbPixel[1] + cm[5] * rgbPixel[2];
            xyz[2] = cm[6] * rgbPixel[0] + cm[7] * rgbPixel[1] + cm[8] * rgbPixel[2];

            return xyz;
        }

        // convert a xyY color to a temperature / tint input
        public TemperatureTint xyY_2_TemperatureAndTint(Double[] xy)
        {
            // Maps chromaticity x,y to u,v with u = 2x/(1.5-x+6y) and v = 3y/(1.5-x+6y). Only
            // `xy[0]` and `xy[1]` are read, so the xyY array can be passed directly.
            double cx = (2.0 * xy[0]) / (1.5 + -xy[0] + 6.0 * xy[1]);
            double cy = (3.0 * xy[1]) / (1.5 + -xy[0] + 6.0 * xy[1]);
            double LastCross = 0.0;
            double LastSlope = 0.0;
            double LastT = 0.0;
            double temp = 0.0;
            double tint = 0.0;

            // Walks `TempTable` entries 1 to 30, and entry n-1 is read when interpolating, so the
            // table needs at least 31 entries. The loop always breaks, at the latest when n is 30,
            // so the temperature and tint are always taken from inside it.
            for (int n = 1; n <= 30; n++)
            {
                double CurSlope = 1.0;
                // Turns the entry's `t` into a unit direction (1, t)/sqrt(1+t²), held as
                // `CurSlope` and `CurT`.
                double CurT = TempTable[n].t;
                double OscDenom = Math.Sqrt(1.0 + CurT * CurT);
                CurSlope /= OscDenom;
                CurT /= OscDenom;
                double U = cx - TempTable[n].u;
                double V = cy - TempTable[n].v;
                // Signed offset of the u,v point from the current entry's line; the search stops
                // at the first entry where this becomes zero or negative.
                double Cross = (-U * CurT + V * CurSlope);

                // At entry 30 a positive `Cross` is clamped to 0. That makes Along zero, so entry
                // 30 alone is used.
                if ((Cross <= 0.0) || (n == 30))
                {
                    if (Cross > 0.0)
                        Cross = 0.0;
                    Cross = -Cross;
                    double Along;
                    // Along is the fraction toward entry n-1. Example: `LastCross` 0.02 and
                    // `Cross` 0.01 after negation give Along = 0.01/0.03 ≈ 0.333. Entry n-1 then
                    // weighs 1/3 and entry n weighs 2/3. At n = 1 there is no previous offset, so
                    // Along is 0.
                    if (n == 1)
                        Along = 0.0;
                    else
                        Along = Cross / (LastCross + Cross);
                    // Temperature is 1,000,000 divided by the blended `r` of the two bracketing
                    // entries.
                    temp = 1000000.0 / (TempTable[n - 1].r * Along + TempTable[n].r * (1.0 - Along));
                    U = cx - (TempTable[n - 1].u * Along + TempTable[n].u * (1.0 - Along));
                    V = cy - (TempTable[n - 1].v * Along + TempTable[n].v * (1.0 - Along));
                    // Blends the two unit directions with the same weights and renormalizes,
                    // giving the direction at the interpolated position.
                    CurSlope = CurSlope * (1.0 - Along) + LastSlope * Along;
                    CurT = CurT * (1.0 - Along) + LastT * Along;
                    OscDenom = Math.Sqrt(CurSlope * CurSlope + CurT * CurT);
                    CurSlope /= OscDenom;
                    CurT /= OscDenom;
                    // Tint is the projection of the offset from the interpolated point onto that
                    // direction, scaled by `TintScale`.
                    tint = ((U * CurSlope + V * CurT) * TintScale);
                    break;
                }

                // Keeps this entry's offset and direction for interpolation if the next entry
                // crosses.
                LastCross = Cross;
                LastSlope = CurSlope;
                LastT = CurT;
            }

            return new TemperatureTint { Temperature = temp, Tint = tint };
        }

        // value changed event on temperature input
        private void m_Temperature_ValueChanged(Object sender, RoutedEventArgs e)
        {
            // ignore the callback that trigger by ofxAction without any parmValueChanged
            if (fBlockExtrainiousUpdateEvents)
                return;

            // Writes the slider value unchanged to `TemperatureAdjust`; the guard above drops
            // events raised while `fBlockExtrainiousUpdateEvents` is set.
            Double valueCurrent = m_Temperature.SliderCurrentValue;
            SetPValue(@"TemperatureAdjust", valueCurrent);
        }

        // value changed event on tint input
        private void m_Tint_ValueChanged(Object sender, RoutedEventArgs e)
        {
            // ignore the callback that trigger by ofxAction without any parmValueChanged
            if (fBlockExtrainiousUpdateEvents)
                return;

            // Same as the temperature handler, but writes the tint slider to `TintAdjust`.
            Double valueCurrent = m_Tint.SliderCurrentValue;
            SetPValue(@"TintAdjust", valueCurrent);
        }

        #region Whitebalance
        private void ColorPickerWhiteBalance_MouseDown(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // swap the visibility of both controls
            m_ColorPickerWhiteBalancePreview.Visibility = Visibility.Visible;
            // The preview shape replaces the picker button until `StopColorPicker` swaps them
            // back.
            m_ColorPickerWhiteBalance.Visibility = Visibility.Collapsed;

            // start ColorPicker
            StartColorPicker();
        }

        // common start point for the different pickers
        private void StartColorPicker()
        {
            // Resets both flags so a new session starts neither canceled nor mid-drag.
            isPickerCanceled = false;
            isColorPickerClicked = true;

            // registers the UserActivity events
            userActivity = new CalsaVel.Vegas.Utilities.Extension.CSharp.UserActivity(true, false);
            // Mouse clicks reach the picker through `UserActivity`; the handler is detached and
            // the instance stopped in `StopColorPicker`.
            userActivity.OnMouseActivity += UserActivity_OnMouseActivity;

            // set the special cursor
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Cross;

            // registers the timer event handler
            this.CaptureMouse();
            // Each start adds a Tick handler that `StopColorPicker` removes, so a start must be
            // paired with one stop or ticks would run twice.
            timer.Tick += timer_Tick;
            // Polls every 10 ms to refresh the preview color, follow the drag rectangle and check
            // for Escape.
            timer.Interval = TimeSpan.FromMilliseconds(10);
            timer.Start();

            // set the stroke
            m_ColorPickerWhiteBalancePreview.Stroke = System.Windows.Media.Brushes.Black;
        }

        // mouse events with UserActivity instance
        private void UserActivity_OnMouseActivity(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A single-click event while the picker runs marks the button as down and records the
            // start point in screen coordinates.
            if (e.Clicks == 1 && isColorPickerClicked)
            {
                isLeftMouseButtonClickedDown = true;
                startPickerPoint = new MPoint(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                return;
            }

            // A two-click event after a recorded press ends the session, and the last tick's end
            // point becomes the area's far corner.
            if (e.Clicks == 2 && isLeftMouseButtonClickedDown)
            {
                isLeftMouseButtonClickedDown = false;
                StopColorPicker();
                return;
            }
        }

        // get the current framebuffer pixel color from the actual position in screen coordinates (system.windows.forms.cursor.position.x,y)
        private System.Drawing.Color GetScreenColor()
        {
            // Calls `SetProcessDPIAware` before capturing, as `GetScreenArea` also does.
            SetProcessDPIAware();

            // Copies the one screen pixel under the cursor into a 1x1 bitmap and reads it back.
            Bitmap bmp = new Bitmap(1, 1);
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                gfx.CopyFromScreen(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y, 0, 0, new System.Drawing.Size(1, 1));
            }
            // The returned color keeps the captured alpha, which `UpdatePreviewPickerRectangle`
            // passes on to the preview brush.
            return bmp.GetPixel(0, 0);
        }

        // update preview circle/rect fill color (for colorpicker)
        private System.Drawing.Color UpdatePreviewPickerRectangle()
        {
            // Samples the pixel under the cursor, paints the preview with it, and returns it so
            // the tick can keep it as `colorPicker`.
            var color = GetScreenColor();

            // update preview circle fill
            m_ColorPickerWhiteBalancePreview.Fill = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));

            return color;
        }

        // the timer event handler for color picker; update the preview circle/rect fill color
        private void timer_Tick(object sender, EventArgs e)
        {
            // Any exception during a tick is caught and ignored, so the timer keeps running.
            try
            {
                // Escape marks the session as canceled before stopping, so `StopColorPicker`
                // leaves the sliders untouched.
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.Escape))
                {
                    isPickerCanceled = true;
                    StopColorPicker();
                    return;
                }

                // store the current postion
                endPickerPoint = new MPoint(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);

                // update preview circle/rect fill color
                colorPicker = UpdatePreviewPickerRectangle();

                // draw the selected screen area
                if (isLeftMouseButtonClickedDown && startPickerPoint != endPickerPoint)
                {
                    // The outline window is created once per session on the first tick with a real
                    // drag, then only moved and resized.
                    if (showArea == null)
                    {
                        showArea = new CalsaVel.RaldaVo.VideoEffectsUI.ScreenEyedropperArea();
                        showArea.Show();
                    }
                    // Normalizes the two corners into left, top, width and height. Example: start
                    // (100,50) and end (60,80) give bounds (60, 50, 40, 30).
                    showArea.Bounds = new System.Drawing.Rectangle((int)Math.Min(endPickerPoint.X, startPickerPoint.X), (int)Math.Min(endPickerPoint.Y, startPickerPoint.Y),
                                                             (int)(Math.Max(endPickerPoint.X, startPickerPoint.X) - Math.Min(endPickerPoint.X, startPickerPoint.X)),
                                                             (int)(Math.Max(endPickerPoint.Y, startPickerPoint.Y) - Math.Min(endPickerPoint.Y, startPickerPoint.Y)));
                }
            }
            catch (Exception)
            {

            }
        }

        // stop color picker
        private void StopColorPicker()
        {
            // Clearing this first means later single clicks no longer start a drag.
            isColorPickerClicked = false;

            // disable mouse
            if (userActivity != null)
            {
                // Detaches the handler before stopping and dropping `UserActivity`, so no further
                // mouse events reach this panel.
                userActivity.OnMouseActivity -= UserActivity_OnMouseActivity;
                userActivity.Stop();
                userActivity = null;
            }

            // close the screenshot area
            if (showArea != null)
            {
                showArea.Close();
                showArea = null;
            }

            // restore cursor to default
            System.Windows.Input.Mouse.OverrideCursor = null;
            // Clears the forced cursor together with the Cross override set at start.
            this.ForceCursor = false;

            // remove all added capture and timer event connections; now the ColorWheel is not usable until you press the ColorPicker button again
            this.ReleaseMouseCapture();
            // Stops the timer and removes the handler added in `StartColorPicker`, leaving the
            // picker idle until started again.
            timer.Stop();
            timer.Tick -= timer_Tick;

            ImageBrush brush = new ImageBrush();

            // swap visibility again
            m_ColorPickerWhiteBalancePreview.Visibility = Visibility.Collapsed;
            // Restores the button that was hidden when the picker started.
            m_ColorPickerWhiteBalance.Visibility = Visibility.Visible;

            // check if the user canceled the colorpicker?
            if (!isPickerCanceled)
            {
                // With a drag, the area's average replaces `colorPicker`. Without one, the single
                // pixel sampled on the last tick is used.
                if (startPickerPoint != endPickerPoint)
                {
                    Double left; Double top; Double width;

                    Double height = 0.0;
                    if (endPickerPoint.X < startPickerPoint.X)
                    {
                        left = endPickerPoint.X;
                        width = startPickerPoint.X - endPickerPoint.X;
                    }
                    else
                    {
                        left = startPickerPoint.X;
                        width = endPickerPoint.X - startPickerPoint.X;
                    }

                    if (endPickerPoint.Y < startPickerPoint.Y)
                    {
                        top = endPickerPoint.Y;
                        height = startPickerPoint.Y - endPickerPoint.Y;
                    }
                    else
                    {
                        top = startPickerPoint.Y;
                        height = endPickerPoint.Y - startPickerPoint.Y;
                    }

                    // Rounds each value up to whole pixels. Sizes are raised to at least 1 below,
                    // so the bitmap is never empty.
                    Int32 iWidth = (Int32)(Math.Ceiling(width));
                    Int32 iHeight = (Int32)(Math.Ceiling(height));
                    Int32 iLeft = (Int32)(Math.Ceiling(left));
                    Int32 iTop = (Int32)(Math.Ceiling(top));

                    // The captured bitmap is disposed as soon as its average color is taken.
                    using (Bitmap bmp = GetScreenArea(iLeft, iTop, Math.Max(1, iWidth), Math.Max(1, iHeight)))
                    {
                        colorPicker = AverageBitmap(bmp);
                    }
                } // if
                // else - nothing to do with a null area

                // get the xyY Pixel
                var xyY = XYZ_2_xyY(RGB_2_XYZ(NormalizeRGB(colorPicker)));

                // get the temperature values
                TemperatureTint tempTint = xyY_2_TemperatureAndTint(xyY);

                // Reaching here, the sampled color has been linearized, mapped to XYZ with the
                // default matrix, turned into xyY and converted to temperature and tint. The undo
                // block is named after the white-balance label plus the temperature truncated to
                // whole kelvin.
                StartUndoBlock(m_WhiteBalanceLabel.Content.ToString() + ": " + ((int)tempTint.Temperature).ToString() + "K");
                // The slider value is the constant minus the measured temperature, clamped to the
                // slider range. Example: 6000 gives about 502.08 before clamping.
                m_Temperature.SliderCurrentValue = 
                    (float)Bound<Double>((6502.082196678829 - tempTint.Temperature), m_Temperature.SliderMinimum, m_Temperature.SliderMaximum);
                // Tint follows the same rule: constant minus the measured tint, clamped to the
                // tint slider's range.
                m_Tint.SliderCurrentValue = 
                    (float)Bound<Double>((9.766656463377636 - tempTint.Tint), m_Tint.SliderMinimum, m_Tint.SliderMaximum);
                // Both slider writes fall between `StartUndoBlock` and `EndUndoBlock`, so they
                // form one undo step.
                EndUndoBlock(false);
            }
        }

        // helper function to clamp a value into the given range
        public static T Bound<T>(T value, T min, T max) where T : IComparable
        {
            // Tests the upper bound first and then the lower. Example: `Bound(7, 0, 5)` is 5,
            // `Bound(-2, 0, 5)` is 0 and `Bound(3, 0, 5)` is 3.
            if (value.CompareTo(max) > 0)
                return max;

            if (value.CompareTo(min) < 0)
                return min;

            return value;
        }

        // convert color values into rgbPixel
        private Double[] NormalizeRGB(System.Drawing.Color color, double gamma = 2.4)
        {
            // Scales 8-bit channels to 0..1; alpha is dropped.
            double r = (double)color.R / 255;
            double g = (double)color.G / 255;
            double b = (double)color.B / 255;

            // Undoes the sRGB transfer curve: above 0.04045 it uses ((c+0.055)/1.055)^gamma, below
            // it c/12.92. Example: 128 becomes 0.502 and then about 0.216, while 10 becomes 0.0392
            // and then about 0.00304.
            double rp = (r > 0.04045) ? Math.Pow(((r + 0.055) / 1.055), gamma) : r / 12.92;
            double gp = (g > 0.04045) ? Math.Pow(((g + 0.055) / 1.055), gamma) : g / 12.92;
            double bp = (b > 0.04045) ? Math.Pow(((b + 0.055) / 1.055), gamma) : b / 12.92;

            return new Double[3] { rp, gp, bp };
        }

        // get the average pixel value from Bitmap
        private System.Drawing.Color AverageBitmap(Bitmap bitmap)
        {
            // Reads the pixels through `LockBits`, copies them into a managed array and unlocks
            // before summing.
            int width = bitmap.Width;
            int height = bitmap.Height;

            // Locking as 32 bpp ARGB makes every row width*4 bytes with no padding, so the flat
            // index (row*width+col)*4 is valid.
            System.Drawing.Imaging.BitmapData pixels = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Each sum is held in a long, so large areas cannot overflow it.
            int numberOfPixels = width * height;
            int bytesPerPixel = 4;
            byte[] bytes = new byte[numberOfPixels * bytesPerPixel];
            System.Runtime.InteropServices.Marshal.Copy(pixels.Scan0, bytes, 0, numberOfPixels * bytesPerPixel);

            bitmap.UnlockBits(pixels);

            long r = 0, g = 0, b = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    // In memory each 32 bpp ARGB pixel is stored as blue, green, red, alpha, hence
                    // offsets 0, 1 and 2; alpha is not summed.
                    b += bytes[(i * width + j) * bytesPerPixel + 0];
                    g += bytes[(i * width + j) * bytesPerPixel + 1];
                    r += bytes[(i * width + j) * bytesPerPixel + 2];
                }
            }

            // Integer division truncates each mean; the three-argument `FromArgb` gives an opaque
            // result. Example: reds 100 and 201 average to 150.
            return System.Drawing.Color.FromArgb((int)(r / numberOfPixels), (int)(g / numberOfPixels), (int)(b / numberOfPixels));
        }

        // get the current framebuffer area bitmap from given top, left, width and height
        private Bitmap GetScreenArea(int left, int top, int width, int height)
        {
            // Captures a screen rectangle of the given size at the given screen position into a
            // new bitmap; the caller owns and disposes it.
            SetProcessDPIAware();

            // Width and height must be at least 1; `StopColorPicker` ensures this with `Math.Max`.
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                gfx.CopyFromScreen(left, top, 0, 0, new System.Drawing.Size(width, height));
            }
            return bmp;
        }
        #endregion

        #endregion

        #region HSL Curves

        private void MainGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // "fix" container
            RectangleGeometry rg = new RectangleGeometry();
            // Clips the curve grid to its own current size so content drawn past its edges is not
            // shown, then repaints it.
            rg.Rect = new Rect(0, 0, CurveGrid.ActualWidth, CurveGrid.ActualHeight);
            CurveGrid.Clip = rg;

            // refresh anything
            RePaint(DragObject.None);
        }

        private void HSLcurves_Reset(bool skipUndoBlock = false)
        {

            // Empties all nine curve point lists and the on-screen dots before repainting.
            Modes.HueVsHueList.Clear();
            Modes.HueVsLumList.Clear();
            Modes.HueVsSatList.Clear();

            Modes.LumVsHueList.Clear();
            Modes.LumVsLumList.Clear();
            Modes.LumVsSatList.Clear();

            Modes.SatVsHueList.Clear();
            Modes.SatVsLumList.Clear();
            Modes.SatVsSatList.Clear();

            // Clears the displayed dots as well, so the editor shows no points after the reset.
            DotsList.Items.Clear();

            RePaint(DragObject.None);
            // When `suppressAllOfxActionsForOfxFreeReset` is set, only the view is cleared and no
            // parameter is written.
            if(!suppressAllOfxActionsForOfxFreeReset)
                HSLcurve_UpdateAll(skipUndoBlock);
        }

        private Double CorrectHorzValueForViewOffset(Double valueX)
        {
            // correct left/right cycle by view offset
            Double x = valueX - Current.ViewOffset;
            // Shifts by the view offset and wraps once into 0..1. Example: 0.1 with offset 0.3
            // gives -0.2, which becomes 0.8. Only one wrap is applied, so shifted values must stay
            // between -1 and 2.
            if (x < 0) // LeftBound
                x += 1;
            if (x > 1) // RightBound
                x -= 1;

            return x;
        }

        private Double InvCorrectHorzValueForViewOffset(Double valueX)
        {


            // correct left/right cycle by view offset
            Double x = valueX + Current.ViewOffset;
            // Reverse of the correction above: adds the offset and wraps once. Example: 0.8 with
            // offset 0.3 gives 1.1, which becomes 0.1.
            if (x < 0) // LeftBound
                x += 1;
            if (x > 1) // RightBound
                x -= 1;

            return x;
        }

        internal String DefaultHueCurve()
        {
            // A count of 2, then two six-field points at x 0 and x 1 with y 0.5 and handles
            // ±0.125. The fields follow the layout written by the converters below.
            return @"2:0.00000:0.50000:-0.12500:0.00000:0.12500:0.00000:1.00000:0.50000:-0.12500:0.00000:0.12500:0.00000";
        }

        internal String DefaultSatCurve()
        {
            // This text is the same as the hue default; the two helpers are kept separate for the
            // hue and saturation curves.
            return @"2:0.00000:0.50000:-0.12500:0.00000:0.12500:0.00000:1.00000:0.50000:-0.12500:0.00000:0.12500:0.00000";
        }

        internal String ConvertFromHueTypeDotsList()
        {
            String part = @"";
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;

            // With no dots the hue default is returned instead.
            if (DotsList.Items.Count >= 1)
            {
                Double valueX = 0.0;
                Double valueY = 0.0;
                Double hIn = 0.0;
                Double vIn = 0.0;
                Double hOut = 0.0;
                Double vOut = 0.0;

                // clone data strict to correction by viewport
                List<Dot> l = new List<Dot>();
                // Works on copies, so shifting and sorting leave `DotsList` itself unchanged.
                DotsList.Items.ForEach(x =>
                {
                    Dot d = new Dot(x);
                    d.Left = CorrectHorzValueForViewOffset(d.Left);
                    l.Add(d);
                }
                );

                // locke at own clone instance
                l.Sort((x, y) => x.Left > y.Left ? 1 : (x.Left < y.Left ? -1 : 0));

                // Two extra points wrap the curve around. Example: shifted dots at 0.2 and 0.7
                // give count 4 and x values -0.3, 0.2, 0.7 and 1.2.
                part = String.Format(cultureInfo, @"{0}:", l.Count + 2);

                Int32 max_i = l.Count - 1;
                // Starts at -1 to write the wrapped last point first; indexes 0 to Count-1 then
                // write each point, and both remaining branches emit the same values.
                for (Int32 i = -1; i < l.Count; i++)
                {
                    // first repeat at end
                    if (i < 0)
                    {
                        // Copy of the rightmost point placed one unit left, so the curve continues
                        // past x = 0.
                        valueX = l[max_i].Left - 1;
                        valueY = l[max_i].Top;
                        hIn = l[max_i].BezHIn;
                        vIn = l[max_i].BezVIn;
                        hOut = l[max_i].BezHOut;
                        vOut = l[max_i].BezVOut;
                    }
                    // normal values
                    else if (i < max_i && i >= 0)
                    {
                        valueX = l[i].Left;
                        valueY = l[i].Top;
                        hIn = l[i].BezHIn;
                        vIn = l[i].BezVIn;
                        hOut = l[i].BezHOut;
                        vOut = l[i].BezVOut;
                    }
                    // last repeat at begin
                    else
                    {
                        valueX = l[i].Left;
                        valueY = l[i].Top;
                        hIn = l[i].BezHIn;
                        vIn = l[i].BezVIn;
                        hOut = l[i].BezHOut;
                        vOut = l[i].BezVOut;
                    }

                    // Each point gives x, 1 minus top (screen top is 0), then the negated
                    // in-handle, the out-handle's x as is, and its negated y.
                    part += String.Format(cultureInfo, @"{0:F5}:{1:F5}:{2:F5}:{3:F5}:{4:F5}:{5:F5}:", valueX, 1.0 - valueY, -hIn, -vIn, hOut, -vOut);
                }

                // first repeat at end
                Double valueFirstAtRightX = 1 + l[0].Left;
                // Copy of the leftmost point one unit right, continuing the curve past x = 1; it
                // is written without a trailing colon.
                Double valueFirstAtRightY = l[0].Top;
                hIn = l[0].BezHIn;
                vIn = l[0].BezVIn;
                hOut = l[0].BezHOut;
                vOut = l[0].BezVOut;
                part += String.Format(cultureInfo, @"{0:F5}:{1:F5}:{2:F5}:{3:F5}:{4:F5}:{5:F5}", valueFirstAtRightX, 1.0 - valueFirstAtRightY, -hIn, -vIn, hOut, -vOut);

            }
            else
            {
                part = DefaultHueCurve();
            }

            return part;
        }

        internal String ConvertFromSatTypeDotsList()
        {
            String part = @"";
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;

            // Saturation-type curves do not wrap; the dots are read in list order, and the first
            // and last entries are treated as the ends.
            if (DotsList.Items.Count >= 1)
            {
                Double valueX = 0.0;
                Double valueY = 0.0;
                Double hIn = 0.0;
                Double vIn = 0.0;
                Double hOut = 0.0;
                Double vOut = 0.0;

                // overhead
                int dots_count = DotsList.Items.Count;

                // left
                bool leftExtention = DotsList.Items[0].Left - Current.ViewOffset > 0.0;
                // An extra end point is added when the first dot, shifted by the offset, lies
                // right of 0, or when the last lies left of 1. These tests use the raw difference
                // without wrapping.
                bool rightExtention = DotsList.Items[DotsList.Items.Count - 1].Left - Current.ViewOffset < 1.0;
                if (leftExtention) { dots_count += 1; }
                // right
                if (rightExtention) { dots_count += 1; }

                // Example: three dots with both extensions give a count of 5.
                part = String.Format(cultureInfo, @"{0}:", dots_count);

                // left
                if (leftExtention)
                {
                    // from the most left spike at current Y-value
                    valueX = 0.0;
                    // Flat anchor at x 0 taking the first dot's height, so the curve runs level
                    // from the edge to that dot.
                    valueY = DotsList.Items[0].Top;
                    hIn = 0.0;
                    vIn = 0.0;
                    // Short outward handle of 0.05 along x with no vertical part, keeping the edge
                    // segment level.
                    hOut = 0.05;
                    vOut = 0.0;
                    part += String.Format(cultureInfo, @"{0:F5}:{1:F5}:{2:F5}:{3:F5}:{4:F5}:{5:F5}:", valueX, 1.0 - valueY, -hIn, -vIn, hOut, -vOut);
                }

                // normal values
                for (Int32 i = 0; i < DotsList.Items.Count; i++)
                {
                    // Normal points get the wrapped horizontal correction; each record ends with a
                    // colon, including the last.
                    valueX = CorrectHorzValueForViewOffset(DotsList.Items[i].Left); // correct value by current view offset
                    valueY = DotsList.Items[i].Top;
                    hIn = DotsList.Items[i].BezHIn;
                    vIn = DotsList.Items[i].BezVIn;
                    hOut = DotsList.Items[i].BezHOut;
                    vOut = DotsList.Items[i].BezVOut;
                    part += String.Format(cultureInfo, @"{0:F5}:{1:F5}:{2:F5}:{3:F5}:{4:F5}:{5:F5}:", valueX, 1.0 - valueY, -hIn, -vIn, hOut, -vOut);
                }

                // right
                if (rightExtention)
                {
                    // from the most right spike at current Y-value
                    valueX = 1.0;
                    valueY = DotsList.Items[DotsList.Items.Count - 1].Top;
                    // The right anchor mirrors the left: x 1, the last dot's height and a 0.05
                    // in-handle.
                    hIn = 0.05;
                    vIn = 0.0;
                    hOut = 0.0;
                    vOut = 0.0;
                    part += String.Format(cultureInfo, @"{0:F5}:{1:F5}:{2:F5}:{3:F5}:{4:F5}:{5:F5}:", valueX, 1.0 - valueY, -hIn, -vIn, hOut, -vOut);
                }
            }
            else
            {
                part = DefaultSatCurve();
            }

            return part;
        }

        #endregion HSL Curves


        /// <summary>
        /// Writes the default curve text to all six curve parameters: hue default for HvH, HvS and
        /// HvL, and saturation default for SvS, SvL and LvS.
        /// </summary>
        public void HSLcurve_UpdateAll(Boolean skipUndoBlock = false)
        {
            // no undo block creation
            if (skipUndoBlock)
            {
                // With `skipUndoBlock` the defaults are written with no undo block and no
                // validation.
                SetStrValue("Curve_HvH", DefaultHueCurve());
                SetStrValue("Curve_HvS", DefaultHueCurve());
                SetStrValue("Curve_HvL", DefaultHueCurve());
                SetStrValue("Curve_SvS", DefaultSatCurve());
                SetStrValue("Curve_SvL", DefaultSatCurve());
                SetStrValue("Curve_LvS", DefaultSatCurve());
            }
            // with undo block
            else
            {
                // Validation runs only once; later calls reuse `validationSuccessed`.
                if (!isValidated)
                    Validation();

                if (validationSuccessed)
                {
                    // A failed validation skips the write entirely. Otherwise all six writes form
                    // one "HSL Curves reset" undo step.
                    StartUndoBlock("HSL Curves reset");
                    SetStrValue("Curve_HvH", DefaultHueCurve());
                    SetStrValue("Curve_HvS", DefaultHueCurve());
                    SetStrValue("Curve_HvL", DefaultHueCurve());
                    SetStrValue("Curve_SvS", DefaultSatCurve());
                    SetStrValue("Curve_SvL", DefaultSatCurve());
                    SetStrValue("Curve_LvS", DefaultSatCurve());
                    EndUndoBlock(false);
                }
            }
        }
    }
}

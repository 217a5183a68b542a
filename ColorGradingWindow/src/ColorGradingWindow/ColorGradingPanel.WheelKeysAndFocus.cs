/*
 * Routes keyboard, mouse and focus events from the panel's color-wheel groups to their wheels and
 * sliders. Each wheel grid's PreviewKeyDown hands the event to ChangeRGBValuesByKeyPress, which
 * steps that wheel's red, green, blue and yaw sliders, clamped to each slider's range. It opens an
 * undo block when none is open, and Group_PreviewKeyUp closes it through EndUndoBlock. The
 * midtones, highlights and log offset slider handlers copy a slider value into the matching log
 * wheel, refresh its thumb and forward to Handle_LogWheelRGB_ValueChanged, all between the wheel's
 * own StartUndoBlock and EndUndoBlock. Clicking a wheel grid asks for keyboard focus on it,
 * GotFocus and LostFocus show or collapse a rectangle around that wheel, and toggle handlers swap
 * each log wheel with its slider group.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;



using CalsaVel.Vegas;

using SysColor = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace ColorGradingWindow
{
    public partial class ColorGradingPanel : UserControl
    {
        #region Utility routines

        /// <summary>
        /// Forwards a click on the lift group's picker rectangle to the lift wheel's
        /// ColorPicker_MouseDown, passing null for both the sender and the event args.
        /// </summary>
        private void m_LiftGroup_ColorPickerRectangle_Click(object sender, RoutedEventArgs e)
        {
            ColorWheel_Lift.ColorPicker_MouseDown(null, null);
        }

        /// <summary>
        /// The gamma group's reset button calls the wheel's OnReset with null arguments, which is
        /// the same call the Backspace key makes in ChangeRGBValuesByKeyPress.
        /// </summary>
        private void m_GammaGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            ColorWheel_Gamma.OnReset(null, null);
        }

        #endregion

        #region Key press handling

        /// <summary>
        /// Key-down on the gamma group goes through the same keyboard path as the gamma grid's
        /// PreviewKeyDown below: the gamma wheel plus its red, green, blue and yaw sliders.
        /// </summary>
        private void m_GammaGroup_KeyDownPress(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(ColorWheel_Gamma, m_GammaRed, m_GammaGreen, m_GammaBlue, m_GammaYaw, e);
        }

        /// <summary>
        /// Preview (tunnelling) key-down on the gamma grid runs before the focused child sees the
        /// key. When the child is one of the wheel's value boxes, ChangeRGBValuesByKeyPress returns
        /// early so that box still gets its keystrokes.
        /// </summary>
        private void Grid_GammaWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(ColorWheel_Gamma, m_GammaRed, m_GammaGreen, m_GammaBlue, m_GammaYaw, e);
        }

        /// <summary>
        /// A mouse press anywhere in the gamma grid asks for keyboard focus on the grid. This lets
        /// later numpad presses reach its PreviewKeyDown, and it raises GotFocus, which shows the
        /// gamma focus rectangle.
        /// </summary>
        private void Grid_GammaWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_GammaWheel.Focus();
        }

        /// <summary>
        /// Forwards a click on the gain group's picker rectangle to the gain wheel's
        /// ColorPicker_MouseDown with null sender and args.
        /// </summary>
        private void m_GainGroup_ColorPickerRectangle_Click(object sender, RoutedEventArgs e)
        {
            ColorWheel_Gain.ColorPicker_MouseDown(null, null);
        }

        /// <summary>
        /// Resets the gain wheel through OnReset with null arguments.
        /// </summary>
        private void m_GainGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            ColorWheel_Gain.OnReset(null, null);
        }

        /// <summary>
        /// Resets the offset wheel through OnReset with null arguments.
        /// </summary>
        private void m_OffsetGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            ColorWheel_Offset.OnReset(null, null);
        }

        /// <summary>
        /// Turns numeric keypad keys into stepped slider changes for one wheel. 7/4 raise or lower
        /// red, 8/5 green, 9/6 blue, and + or numpad Enter raise or lower yaw. 3/. move red and
        /// green together, 2/0 red and blue, and -/1 green and blue. Backspace resets the wheel.
        /// Each step adds or subtracts the modifier value and stops at the slider's maximum or
        /// minimum. Example: with a step of 0.1, a value of 0.95 and a maximum of 1.0, 0.95 + 0.1 =
        /// 1.05 is above 1.0, so the slider is set to 1.0.
        /// </summary>
        private void ChangeRGBValuesByKeyPress(ColorGradingColorWheel colorWheel, ColorGradingVerticalSlider red, ColorGradingVerticalSlider green, ColorGradingVerticalSlider blue, ColorGradingVerticalSlider yaw, KeyEventArgs e)
        {
            // If any of the wheel's RGB text boxes, any of the four slider value boxes, or the
            // wheel's own slider value box has focus, the method returns without setting
            // e.Handled. Digits, minus and Enter typed into those fields then keep their normal
            // text-entry behaviour.
            if (colorWheel.m_ColorWheelRedBox.IsFocused || colorWheel.m_ColorWheelGreenBox.IsFocused || colorWheel.m_ColorWheelBlueBox.IsFocused ||
                red.m_sliderValue.IsFocused || green.m_sliderValue.IsFocused || blue.m_sliderValue.IsFocused || yaw.m_sliderValue.IsFocused ||
                colorWheel.m_ColorWheelSlider.m_sliderValue.IsFocused)
            {
                return;
            }
            else
            {
                // The check is equality, so it matches only when Alt is the sole modifier held.
                // That key is swallowed and nothing changes. With Alt plus Ctrl or Shift, this
                // test is false and processing continues.
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;
                    return;
                }

                // Default step size, converted to float. HasFlag means Ctrl counts even when Shift
                // or Alt is also held, and then the control step replaces the default.
                float ModifierValue = (float)leftKeyModifierPrinterLights;

                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) { ModifierValue = (float)controlKeyModifierPrinterLights; }

                // Marks the key handled before the switch so every matched key stops routing. The
                // default branch and the main-keyboard Enter branch set it back to false.
                e.Handled = true;

                switch (e.Key)
                {
                    case Key.NumPad7:
                        // Opens an undo block only when none is open. The label holds the wheel
                        // name, the slider name and the slider's value before this step, for
                        // example "<wheel> <slider>: 0.5". Because of the null check, auto-repeat
                        // key-downs before the key-up do not start a second block.
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + red.VerticalSliderName +
                                    ": " + red.VerticalSliderCurrentValue); }
                        // Raising red: if value plus step would pass the maximum, the slider is
                        // pinned to the maximum, otherwise it takes the sum.
                        red.VerticalSliderCurrentValue = red.VerticalSliderCurrentValue + ModifierValue > red.VerticalSliderMaximum ?
                                                red.VerticalSliderMaximum : red.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    case Key.NumPad4:
                        // Same undo label as NumPad7, because it names the red slider's value
                        // before the change.
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + red.VerticalSliderName +
                                    ": " + red.VerticalSliderCurrentValue); }

                        // Lowering red: if value minus step would fall below the minimum, the
                        // slider is pinned there. Example: value 0.05, step 0.1, minimum 0 gives
                        // -0.05 < 0, so the result is 0.
                        red.VerticalSliderCurrentValue = red.VerticalSliderCurrentValue - ModifierValue < red.VerticalSliderMinimum ?
                                                                        red.VerticalSliderMinimum : red.VerticalSliderCurrentValue - ModifierValue;
                        return;
                    // Green-up mirrors the red cases, using the green slider's own name, value and
                    // maximum.
                    case Key.NumPad8:
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + green.VerticalSliderName +
                                    ": " + green.VerticalSliderCurrentValue); }

                        green.VerticalSliderCurrentValue = green.VerticalSliderCurrentValue + ModifierValue > green.VerticalSliderMaximum ?
                                                                            green.VerticalSliderMaximum : green.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    // Green-down, clamped at the green slider's minimum.
                    case Key.NumPad5:
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + green.VerticalSliderName +
                                    ": " + green.VerticalSliderCurrentValue); }

                        green.VerticalSliderCurrentValue = green.VerticalSliderCurrentValue - ModifierValue < green.VerticalSliderMinimum ?
                                                                        green.VerticalSliderMinimum : green.VerticalSliderCurrentValue - ModifierValue;
                        return;
                    // Blue-up, clamped at the blue slider's maximum.
                    case Key.NumPad9:
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + blue.VerticalSliderName +
                                    ": " + blue.VerticalSliderCurrentValue); }

                        blue.VerticalSliderCurrentValue = blue.VerticalSliderCurrentValue + ModifierValue > blue.VerticalSliderMaximum ?
                                                                            blue.VerticalSliderMaximum : blue.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    // Blue-down, clamped at the blue slider's minimum.
                    case Key.NumPad6:
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + blue.VerticalSliderName +
                                    ": " + blue.VerticalSliderCurrentValue); }

                        blue.VerticalSliderCurrentValue = blue.VerticalSliderCurrentValue - ModifierValue < blue.VerticalSliderMinimum ?
                                                                        blue.VerticalSliderMinimum : blue.VerticalSliderCurrentValue - ModifierValue;
                        return;
                    // The numeric keypad plus key raises yaw, clamped at the yaw slider's maximum.
                    case Key.Add:
                        if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + yaw.VerticalSliderName +
                                    ": " + yaw.VerticalSliderCurrentValue); }

                        yaw.VerticalSliderCurrentValue = yaw.VerticalSliderCurrentValue + ModifierValue > yaw.VerticalSliderMaximum ?
                                                                            yaw.VerticalSliderMaximum : yaw.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    case Key.Return:
                        // Only the numpad Enter key (an extended key) lowers the yaw; the main Enter key passes through.
                        bool IsNumpadEnter = (bool)typeof(KeyEventArgs).InvokeMember("IsExtendedKey", BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.NonPublic, null, e, null);
                        // IsExtendedKey is a non-public property of KeyEventArgs, so it is read
                        // through reflection and cast to bool. True means the keypad Enter, which
                        // lowers yaw with the same clamp at the minimum.
                        if (IsNumpadEnter)
                        {
                            if (_undoBlock == null) { StartUndoBlock(colorWheel.ColorWheelName + " " + yaw.VerticalSliderName +
                                        ": " + yaw.VerticalSliderCurrentValue); }

                            yaw.VerticalSliderCurrentValue = yaw.VerticalSliderCurrentValue - ModifierValue < yaw.VerticalSliderMinimum ?
                                                                            yaw.VerticalSliderMinimum : yaw.VerticalSliderCurrentValue - ModifierValue;
                            return;
                        }
                        else {
                            // The main Enter key is not handled here, so it keeps routing to
                            // whatever else handles Enter.
                            e.Handled = false;
                            return;
                        }

                    // Keypad 3 raises red and green together, and the undo label records both
                    // starting values. Each channel is clamped on its own, so if red is already at
                    // its maximum, green still rises.
                    case Key.NumPad3:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + red.VerticalSliderName + ": " + red.VerticalSliderCurrentValue + " " + green.VerticalSliderName + ": " + green.VerticalSliderCurrentValue);
                        }
                        red.VerticalSliderCurrentValue = red.VerticalSliderCurrentValue + ModifierValue > red.VerticalSliderMaximum ?
                                                red.VerticalSliderMaximum : red.VerticalSliderCurrentValue + ModifierValue;
                        green.VerticalSliderCurrentValue = green.VerticalSliderCurrentValue + ModifierValue > green.VerticalSliderMaximum ?
                                                                            green.VerticalSliderMaximum : green.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    // The keypad decimal key lowers red and green together. Each is clamped at its
                    // own minimum, so one can stop while the other keeps falling.
                    case Key.Decimal:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + red.VerticalSliderName + ": " + red.VerticalSliderCurrentValue + " " + green.VerticalSliderName + ": " + green.VerticalSliderCurrentValue);
                        }
                        red.VerticalSliderCurrentValue = red.VerticalSliderCurrentValue - ModifierValue < red.VerticalSliderMinimum ?
                                                red.VerticalSliderMinimum : red.VerticalSliderCurrentValue - ModifierValue;
                        green.VerticalSliderCurrentValue = green.VerticalSliderCurrentValue - ModifierValue < green.VerticalSliderMinimum ?
                                                                            green.VerticalSliderMinimum : green.VerticalSliderCurrentValue - ModifierValue;
                        return;
                    // Keypad 2 raises red and blue together. The label records both values, and
                    // each channel is clamped separately at its maximum.
                    case Key.NumPad2:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + red.VerticalSliderName + ": " + red.VerticalSliderCurrentValue + " " + blue.VerticalSliderName + ": " + blue.VerticalSliderCurrentValue);
                        }
                        red.VerticalSliderCurrentValue = red.VerticalSliderCurrentValue + ModifierValue > red.VerticalSliderMaximum ?
                                                red.VerticalSliderMaximum : red.VerticalSliderCurrentValue + ModifierValue;
                        blue.VerticalSliderCurrentValue = blue.VerticalSliderCurrentValue + ModifierValue > blue.VerticalSliderMaximum ?
                                                                        blue.VerticalSliderMaximum : blue.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    // Keypad 0 lowers red and blue together, each clamped at its own minimum.
                    case Key.NumPad0:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + red.VerticalSliderName + ": " + red.VerticalSliderCurrentValue + " " + blue.VerticalSliderName + ": " + blue.VerticalSliderCurrentValue);
                        }
                        red.VerticalSliderCurrentValue = red.VerticalSliderCurrentValue - ModifierValue < red.VerticalSliderMinimum ?
                                                red.VerticalSliderMinimum : red.VerticalSliderCurrentValue - ModifierValue;
                        blue.VerticalSliderCurrentValue = blue.VerticalSliderCurrentValue - ModifierValue < blue.VerticalSliderMinimum ?
                                                                        blue.VerticalSliderMinimum : blue.VerticalSliderCurrentValue - ModifierValue;
                        return;
                    // The keypad minus key raises green and blue together, although the key's
                    // label suggests a decrease. Each channel is clamped at its maximum.
                    case Key.Subtract:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + green.VerticalSliderName + ": " + green.VerticalSliderCurrentValue + " " + blue.VerticalSliderName + ": " + blue.VerticalSliderCurrentValue);
                        }
                        green.VerticalSliderCurrentValue = green.VerticalSliderCurrentValue + ModifierValue > green.VerticalSliderMaximum ?
                                                                            green.VerticalSliderMaximum : green.VerticalSliderCurrentValue + ModifierValue;
                        blue.VerticalSliderCurrentValue = blue.VerticalSliderCurrentValue + ModifierValue > blue.VerticalSliderMaximum ?
                                                                        blue.VerticalSliderMaximum : blue.VerticalSliderCurrentValue + ModifierValue;
                        return;
                    // Keypad 1 lowers green and blue together, each clamped at its own minimum.
                    case Key.NumPad1:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + green.VerticalSliderName + ": " + green.VerticalSliderCurrentValue + " " + blue.VerticalSliderName + ": " + blue.VerticalSliderCurrentValue);
                        }
                        green.VerticalSliderCurrentValue = green.VerticalSliderCurrentValue - ModifierValue < green.VerticalSliderMinimum ?
                                                                        green.VerticalSliderMinimum : green.VerticalSliderCurrentValue - ModifierValue;
                        blue.VerticalSliderCurrentValue = blue.VerticalSliderCurrentValue - ModifierValue < blue.VerticalSliderMinimum ?
                                                                        blue.VerticalSliderMinimum : blue.VerticalSliderCurrentValue - ModifierValue;
                        return;
                    // Backspace resets the whole wheel through OnReset. The undo label uses the
                    // wheel name and the wheel's reset-image tooltip title instead of slider
                    // values.
                    case Key.Back:
                        if (_undoBlock == null)
                        {
                            StartUndoBlock(colorWheel.ColorWheelName + " " + colorWheel.m_ResetImage_TooltipTitle);
                        }
                        colorWheel.OnReset(null, null);
                        return;
                    // Left and right Alt as the key itself stay handled, which keeps the Handled
                    // value set before the switch.
                    case Key.LeftAlt:
                    case Key.RightAlt:
                        e.Handled = true;
                        return;
                    // Any other key gives up the Handled flag set before the switch, so normal
                    // keyboard input and navigation continue.
                    default:
                        e.Handled = false;
                        return;
                }
            }
        }
        #endregion

        #region Undo handling

        /// <summary>
        /// Key-up in a group closes the undo block that the first numpad key-down opened, so one
        /// held-key run of steps ends when the key is released. The argument passed is false.
        /// </summary>
        private void Group_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            EndUndoBlock(false);
        }

        #endregion

        #region Focus handling

        /// <summary>
        /// The lift grid routes numpad keys through ChangeRGBValuesByKeyPress with the lift wheel
        /// and its red, green, blue and yaw sliders.
        /// </summary>
        private void Grid_LiftWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(ColorWheel_Lift, m_LiftRed, m_LiftGreen, m_LiftBlue, m_LiftYaw, e);
        }

        /// <summary>
        /// A mouse press in the lift grid asks for keyboard focus on the grid, so numpad keys reach
        /// it and its focus rectangle appears.
        /// </summary>
        private void Grid_LiftWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_LiftWheel.Focus();
        }

        /// <summary>
        /// The gain grid routes keys with the gain wheel and its four sliders.
        /// </summary>
        private void Grid_GainWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(ColorWheel_Gain, m_GainRed, m_GainGreen, m_GainBlue, m_GainYaw, e);
        }

        /// <summary>
        /// Clicking the gain grid asks for keyboard focus on it.
        /// </summary>
        private void Grid_GainWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_GainWheel.Focus();
        }

        /// <summary>
        /// The offset grid routes keys with the offset wheel and its four sliders.
        /// </summary>
        private void Grid_OffsetWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(ColorWheel_Offset, m_OffsetRed, m_OffsetGreen, m_OffsetBlue, m_OffsetYaw, e);
        }

        /// <summary>
        /// Clicking the offset grid asks for keyboard focus on it.
        /// </summary>
        private void Grid_OffsetWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_OffsetWheel.Focus();
        }

        /// <summary>
        /// Unchecked shows the midtones log wheel and collapses its slider group, and checked does
        /// the reverse. Because the test is "!= true", a null (indeterminate) IsChecked also shows
        /// the wheel.
        /// </summary>
        private void m_MidtonesGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            if (m_MidtonesGroupToggle.IsChecked != true)
            {
                LogColorWheel_Midtones.Visibility = Visibility.Visible;
                m_MidtonesGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                LogColorWheel_Midtones.Visibility = Visibility.Collapsed;
                m_MidtonesGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Resets the midtones log wheel through OnReset with null arguments.
        /// </summary>
        private void m_MidtonesGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            LogColorWheel_Midtones.OnReset(null, null);
        }

        /// <summary>
        /// Copies the midtones red slider into the log wheel. It does nothing before the control is
        /// loaded or while fBypassInternalUpdate or fBlockExtrainiousUpdateEvents is set, and it
        /// also skips the update when DoNotUpdateOnWheels is true.
        /// </summary>
        private void m_MidtonesRed_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if(!DoNotUpdateOnWheels)
                {
                    // The order matters. The value is stored first, UpdateWheelThumbFromRGBvalues
                    // then moves the thumb to match, and only then is the change forwarded under
                    // the name "LogWheel_Midtones". All three steps sit between the wheel's
                    // StartUndoBlock and EndUndoBlock.
                    LogColorWheel_Midtones.StartUndoBlock();
                    LogColorWheel_Midtones.R_CurrentValue = m_MidtonesRed.VerticalSliderCurrentValue;
                    LogColorWheel_Midtones.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Midtones, "LogWheel_Midtones", null, null, null);
                    LogColorWheel_Midtones.EndUndoBlock();

                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Same sequence for the green channel, setting G_CurrentValue on the midtones log wheel.
        /// </summary>
        private void m_MidtonesGreen_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Midtones.StartUndoBlock();
                    LogColorWheel_Midtones.G_CurrentValue = m_MidtonesGreen.VerticalSliderCurrentValue;
                    LogColorWheel_Midtones.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Midtones, "LogWheel_Midtones", null, null, null);
                    LogColorWheel_Midtones.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Same sequence for the blue channel, setting B_CurrentValue.
        /// </summary>
        private void m_MidtonesBlue_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Midtones.StartUndoBlock();
                    LogColorWheel_Midtones.B_CurrentValue = m_MidtonesBlue.VerticalSliderCurrentValue;
                    LogColorWheel_Midtones.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Midtones, "LogWheel_Midtones", null, null, null);
                    LogColorWheel_Midtones.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Yaw is written straight to the log wheel's own slider. There is no undo bracket, no
        /// DoNotUpdateOnWheels check and no forward to Handle_LogWheelRGB_ValueChanged. It only
        /// checks that the yaw slider reference is not null.
        /// </summary>
        private void m_MidtonesYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if( m_MidtonesYaw != null)
                {
                    LogColorWheel_Midtones.m_ColorWheelSlider.SliderCurrentValue = m_MidtonesYaw.VerticalSliderCurrentValue;
                }
            }
            catch (Exception Ex) { }
        }

        #endregion

        #region Highlights

        /// <summary>
        /// Unchecked shows the highlights log wheel and collapses its slider group, and checked
        /// shows the sliders. A null IsChecked counts as unchecked.
        /// </summary>
        private void m_HighlightsGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            if (m_HighlightsGroupToggle.IsChecked != true)
            {
                LogColorWheel_Highlights.Visibility = Visibility.Visible;
                m_HighlightsGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                LogColorWheel_Highlights.Visibility = Visibility.Collapsed;
                m_HighlightsGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Resets the highlights log wheel with null arguments.
        /// </summary>
        private void m_HighlightsGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            LogColorWheel_Highlights.OnReset(null, null);
        }

        /// <summary>
        /// Red slider to highlights log wheel. It uses the same guards as the midtones handlers,
        /// then stores R_CurrentValue, refreshes the thumb and forwards under
        /// "LogWheel_Highlights", all inside the wheel's undo bracket.
        /// </summary>
        private void m_HighlightsRed_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Highlights.StartUndoBlock();
                    LogColorWheel_Highlights.R_CurrentValue = m_HighlightsRed.VerticalSliderCurrentValue;
                    LogColorWheel_Highlights.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Highlights, "LogWheel_Highlights", null, null, null);
                    LogColorWheel_Highlights.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Green slider to the highlights log wheel, in the same store, refresh and forward order.
        /// </summary>
        private void m_HighlightsGreen_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Highlights.StartUndoBlock();

                    LogColorWheel_Highlights.G_CurrentValue = m_HighlightsGreen.VerticalSliderCurrentValue;
                    LogColorWheel_Highlights.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Highlights, "LogWheel_Highlights", null, null, null);

                    LogColorWheel_Highlights.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Blue slider to the highlights log wheel, in the same order.
        /// </summary>
        private void m_HighlightsBlue_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Highlights.StartUndoBlock();

                    LogColorWheel_Highlights.B_CurrentValue = m_HighlightsBlue.VerticalSliderCurrentValue;
                    LogColorWheel_Highlights.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Highlights, "LogWheel_Highlights", null, null, null);

                    LogColorWheel_Highlights.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Passes the highlights yaw value directly to the log wheel's slider, with only the load
        /// and bypass guards and a null check.
        /// </summary>
        private void m_HighlightsYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if ( m_HighlightsYaw != null)
                {
                    LogColorWheel_Highlights.m_ColorWheelSlider.SliderCurrentValue = m_HighlightsYaw.VerticalSliderCurrentValue;
                }
            }
            catch (Exception Ex) { }
        }

        #endregion

        #region Log_Offset

        /// <summary>
        /// Swaps between the log offset wheel (when unchecked or null) and its slider group (when
        /// checked).
        /// </summary>
        private void m_Log_OffsetGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            if (m_Log_OffsetGroupToggle.IsChecked != true)
            {
                LogColorWheel_Offset.Visibility = Visibility.Visible;
                m_Log_OffsetGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                LogColorWheel_Offset.Visibility = Visibility.Collapsed;
                m_Log_OffsetGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Resets the log offset wheel with null arguments.
        /// </summary>
        private void m_Log_OffsetGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            LogColorWheel_Offset.OnReset(null, null);
        }

        /// <summary>
        /// Red slider to the log offset wheel. It follows the store, thumb refresh and forward
        /// sequence, forwarding under "LogWheel_Offset" inside the wheel's undo bracket.
        /// </summary>
        private void m_Log_OffsetRed_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Offset.StartUndoBlock();

                    LogColorWheel_Offset.R_CurrentValue = m_Log_OffsetRed.VerticalSliderCurrentValue;
                    LogColorWheel_Offset.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Offset, "LogWheel_Offset", null, null, null);

                    LogColorWheel_Offset.EndUndoBlock();

                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Green slider to the log offset wheel, in the same sequence.
        /// </summary>
        private void m_Log_OffsetGreen_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Offset.StartUndoBlock();

                    LogColorWheel_Offset.G_CurrentValue = m_Log_OffsetGreen.VerticalSliderCurrentValue;
                    LogColorWheel_Offset.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Offset, "LogWheel_Offset", null, null, null);

                    LogColorWheel_Offset.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Blue slider to the log offset wheel, in the same sequence.
        /// </summary>
        private void m_Log_OffsetBlue_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (!DoNotUpdateOnWheels)
                {
                    LogColorWheel_Offset.StartUndoBlock();

                    LogColorWheel_Offset.B_CurrentValue = m_Log_OffsetBlue.VerticalSliderCurrentValue;
                    LogColorWheel_Offset.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Offset, "LogWheel_Offset", null, null, null);

                    LogColorWheel_Offset.EndUndoBlock();
                }
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Passes the log offset yaw value straight to the wheel's slider, without an undo bracket
        /// or a forward.
        /// </summary>
        private void m_Log_OffsetYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) { return; }
            try
            {
                if (m_Log_OffsetYaw != null)
                {
                    LogColorWheel_Offset.m_ColorWheelSlider.SliderCurrentValue = m_Log_OffsetYaw.VerticalSliderCurrentValue;
                }
            }
            catch (Exception Ex) { }
        }

        #endregion

        #region Log keypress

        /// <summary>
        /// The shadows grid routes numpad keys with LogColorWheel_Shadows and the m_Shadows
        /// sliders.
        /// </summary>
        private void Grid_ShadowsWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(LogColorWheel_Shadows, m_ShadowsRed, m_ShadowsGreen, m_ShadowsBlue, m_ShadowsYaw, e);
        }

        /// <summary>
        /// Clicking the shadows area asks for keyboard focus on Grid_LogColorWheel_Shadows, whose
        /// focus handlers show its rectangle.
        /// </summary>
        private void Grid_ShadowsWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_LogColorWheel_Shadows.Focus();
        }

        /// <summary>
        /// The midtones grid routes keys with the midtones log wheel and sliders. Those slider
        /// changes then reach the wheel through the m_Midtones ValueChanged handlers above.
        /// </summary>
        private void Grid_MidtonesWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(LogColorWheel_Midtones, m_MidtonesRed, m_MidtonesGreen, m_MidtonesBlue, m_MidtonesYaw, e);
        }

        /// <summary>
        /// Clicking the midtones area asks for keyboard focus on Grid_LogColorWheel_Midtones.
        /// </summary>
        private void Grid_MidtonesWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_LogColorWheel_Midtones.Focus();
        }

        /// <summary>
        /// The highlights grid routes keys with the highlights log wheel and its sliders.
        /// </summary>
        private void Grid_HighlightsWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(LogColorWheel_Highlights, m_HighlightsRed, m_HighlightsGreen, m_HighlightsBlue, m_HighlightsYaw, e);
        }

        /// <summary>
        /// Clicking the highlights area asks for keyboard focus on Grid_LogColorWheel_Highlights.
        /// </summary>
        private void Grid_HighlightsWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_LogColorWheel_Highlights.Focus();
        }

        /// <summary>
        /// The log offset grid routes keys with LogColorWheel_Offset and the m_Log_Offset sliders.
        /// </summary>
        private void Grid_Log_OffsetWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ChangeRGBValuesByKeyPress(LogColorWheel_Offset, m_Log_OffsetRed, m_Log_OffsetGreen, m_Log_OffsetBlue, m_Log_OffsetYaw, e);
        }

        /// <summary>
        /// Clicking the log offset area asks for keyboard focus on Grid_LogColorWheel_Offset.
        /// </summary>
        private void Grid_Log_OffsetWheel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid_LogColorWheel_Offset.Focus();
        }

        #endregion

        #region GotFocus / LostFocus

        /// <summary>
        /// GotFocus and LostFocus are bubbling routed events in WPF, so focus entering or leaving
        /// any child of the lift grid also reaches these handlers. When focus moves between two
        /// children, LostFocus collapses the rectangle and the next GotFocus shows it again. The
        /// rectangle is checked for null before use.
        /// </summary>
        private void Grid_LiftWheel_GotFocus(object sender, RoutedEventArgs e)
        {
            if(Grid_LiftWheel_Rectangle != null)
            {
                Grid_LiftWheel_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the lift focus rectangle when focus leaves the grid or one of its children.
        /// </summary>
        private void Grid_LiftWheel_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LiftWheel_Rectangle != null)
            {
                Grid_LiftWheel_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the gamma focus rectangle when focus enters the gamma grid or one of its children.
        /// </summary>
        private void Grid_GammaWheel_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_GammaWheel_Rectangle != null)
            {
                Grid_GammaWheel_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the gamma focus rectangle when focus leaves.
        /// </summary>
        private void Grid_GammaWheel_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_GammaWheel_Rectangle != null)
            {
                Grid_GammaWheel_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the gain focus rectangle when focus enters.
        /// </summary>
        private void Grid_GainWheel_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_GainWheel_Rectangle != null)
            {
                Grid_GainWheel_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the gain focus rectangle when focus leaves.
        /// </summary>
        private void Grid_GainWheel_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_GainWheel_Rectangle != null)
            {
                Grid_GainWheel_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the offset focus rectangle when focus enters.
        /// </summary>
        private void Grid_OffsetWheel_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_OffsetWheel_Rectangle != null)
            {
                Grid_OffsetWheel_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the offset focus rectangle when focus leaves.
        /// </summary>
        private void Grid_OffsetWheel_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_OffsetWheel_Rectangle != null)
            {
                Grid_OffsetWheel_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the shadows focus rectangle when focus enters its grid.
        /// </summary>
        private void Grid_LogColorWheel_Shadows_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Shadows_Rectangle != null)
            {
                Grid_LogColorWheel_Shadows_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the shadows focus rectangle when focus leaves.
        /// </summary>
        private void Grid_LogColorWheel_Shadows_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Shadows_Rectangle != null)
            {
                Grid_LogColorWheel_Shadows_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the midtones focus rectangle when focus enters its grid.
        /// </summary>
        private void Grid_LogColorWheel_Midtones_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Midtones_Rectangle != null)
            {
                Grid_LogColorWheel_Midtones_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the midtones focus rectangle when focus leaves.
        /// </summary>
        private void Grid_LogColorWheel_Midtones_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Midtones_Rectangle != null)
            {
                Grid_LogColorWheel_Midtones_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The highlights slider group drives the same rectangle as the highlights wheel grid
        /// below. Focus in either view therefore shows it, and leaving either view collapses it.
        /// </summary>
        private void m_HighlightsGroup_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Highlights_Rectangle != null)
            {
                Grid_LogColorWheel_Highlights_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapses the shared highlights rectangle when focus leaves the slider group.
        /// </summary>
        private void m_HighlightsGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Highlights_Rectangle != null)
            {
                Grid_LogColorWheel_Highlights_Rectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the highlights rectangle when focus enters the wheel grid.
        /// </summary>
        private void Grid_LogColorWheel_Highlights_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Highlights_Rectangle != null)
            {
                Grid_LogColorWheel_Highlights_Rectangle.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapses the highlights rectangle when focus leaves the wheel grid.
        /// </summary>
        private void Grid_LogColorWheel_Highlights_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Grid_LogColorWheel_Highlights_Rectangle != null)
            {
                Grid_LogColorWheel_Highlights_Rectangle.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}

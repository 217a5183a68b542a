/*
 * Handles several parts of the color grading panel. It toggles bypass on the color grading effect
 * for media, track or event, routes Ctrl+Z and Ctrl+Y to undo and redo, and reads adjustment
 * preferences on load. It also keeps the log wheels, their RGB and Y sliders and the threshold
 * sliders in step, and sizes sliders from tab widths and heights. A wheel change flows through
 * Handle_LogWheelRGB_ValueChanged into the sliders and then into SetPValue under keys built from a
 * label. A slider change sets the wheel's channel, repositions its thumb and takes the same path
 * without the sliders. The shared flags fBlockExtrainiousUpdateEvents, fBypassInternalUpdate and
 * DoNotUpdateOnWheels stop these paths from feeding back into each other, and project edits sit
 * between paired StartUndoBlock and EndUndoBlock calls.
 */
using CalsaVel.Vegas;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using DrawingImage = System.Windows.Media.ImageSource;
using System.Collections.Generic;

#pragma warning disable CA1416

namespace ColorGradingWindow
{
    public partial class ColorGradingPanel : UserControl
    {
        /// <summary>
        /// Finds the first effect in the media's effect list whose plug-in UniqueID equals
        /// FXID_COLORGRADING and sets its Bypass inside an undo block, so the change is one
        /// undoable step; if the media, its effect list or a matching effect is absent, nothing
        /// happens and no undo block is opened.
        /// </summary>
        private void SetBypass_Media( bool bypass )
        {
            if ( _Media != null && _Media.Effects != null )
            {
                // The effects are copied into a List so that List.Find can take a predicate; the
                // PlugIn null check skips effects that have no plug-in before UniqueID is read.
                List<Effect> mediaEffects = new List<Effect>(_Media.Effects);
                Effect ColorGradingEffect = mediaEffects.Find(
                     delegate (Effect x) { return ( x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING); } );
                if ( ColorGradingEffect != null )
                {
                    StartUndoBlock(LRZ("ColorWheel.BypassButton"));
                    ColorGradingEffect.Bypass = bypass;
                    EndUndoBlock();
                }
            }
        }

        /// <summary>
        /// Reads Bypass from the same matching effect and only mirrors it onto the button through
        /// SetBypassButtonState_UI_Sync_Only; no undo block is needed because the project is not
        /// changed, and the button keeps its old state when no effect matches.
        /// </summary>
        private void GetBypass_Media()
        {
            if ( _Media != null && _Media.Effects != null )
            {
                List<Effect> mediaEffects = new List<Effect>(_Media.Effects);
                Effect ColorGradingEffect = mediaEffects.Find(
                     delegate (Effect x) { return (x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING); });
                if ( ColorGradingEffect != null )
                {
                    SetBypassButtonState_UI_Sync_Only(ColorGradingEffect.Bypass);
                }
            }
        }

        /// <summary>
        /// Same lookup and undo-wrapped Bypass write as the media version, applied to the effect
        /// list of _Track.
        /// </summary>
        private void SetBypass_Track(bool bypass)
        {
            if ( _Track != null && _Track.Effects != null )
            {
                List<Effect> trackEffects = new List<Effect>(_Track.Effects);
                Effect ColorGradingEffect = trackEffects.Find(
                     delegate (Effect x) { return (x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING); });
                if ( ColorGradingEffect != null)
                {
                    StartUndoBlock(LRZ("ColorWheel.BypassButton"));
                    ColorGradingEffect.Bypass = bypass;
                    EndUndoBlock();
                }
            }
        }

        /// <summary>
        /// Track counterpart of GetBypass_Media; with no track or no matching effect the button
        /// state is left untouched.
        /// </summary>
        private void GetBypass_Track()
        {
            if ( _Track != null && _Track.Effects != null )
            {
                List<Effect> trackEffects = new List<Effect>(_Track.Effects);
                Effect ColorGradingEffect = trackEffects.Find(
                     delegate (Effect x) { return (x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING); });
                if ( ColorGradingEffect != null )
                {
                    SetBypassButtonState_UI_Sync_Only(ColorGradingEffect.Bypass);
                }
            }
        }

        /// <summary>
        /// Unlike the media and track versions, a null _VideoEvent is filled from
        /// GetFirstSelectedVideoEvent and kept in the field, so later calls, including
        /// GetBypass_Event, use that event.
        /// </summary>
        private void SetBypass_Event(bool bypass)
        {
            if ( _VideoEvent == null )
                _VideoEvent = GetFirstSelectedVideoEvent();

            if ( _VideoEvent != null && _VideoEvent.Effects != null )
            {
                List<Effect> eventEffects = new List<Effect>(_VideoEvent.Effects);
                Effect ColorGradingEffect = eventEffects.Find(
                     delegate (Effect x) { return (x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING); });
                if ( ColorGradingEffect != null )
                {
                    StartUndoBlock(LRZ("ColorWheel.BypassButton"));
                    ColorGradingEffect.Bypass = bypass;
                    EndUndoBlock();
                }
            }
        }

        /// <summary>
        /// Does not fall back to the selected event, so when _VideoEvent is still null the button
        /// is not updated.
        /// </summary>
        private void GetBypass_Event()
        {
            if ( _VideoEvent != null && _VideoEvent.Effects != null )
            {
                List<Effect> eventEffects = new List<Effect>(_VideoEvent.Effects);
                Effect ColorGradingEffect = eventEffects.Find(
                     delegate (Effect x) { return (x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING); });
                if ( ColorGradingEffect != null )
                {
                    SetBypassButtonState_UI_Sync_Only(ColorGradingEffect.Bypass);
                }
            }
        }

        /// <summary>
        /// Acts only while either Ctrl key is down, read through Keyboard.IsKeyDown rather than
        /// from the event. Z calls PerformUndo and Y calls PerformRedo, and each marks the key
        /// handled only when its delegate is set; without Ctrl the event is not touched.
        /// </summary>
        private void KeyDownPress(object sender, KeyEventArgs e)
        {
            // ctrl-z/ctrl-y for redo/undo
            if ( ( Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ) == true )
            {
                Key key = e.Key;
                switch ( key )
                {
                    case Key.Z:
                        if ( PerformUndo != null )
                        {
                            PerformUndo();
                            e.Handled = true;
                        }
                        break;
                    case Key.Y:
                        if ( PerformRedo != null )
                        {
                            PerformRedo();
                            e.Handled = true;
                        }
                        break;
                    // Any other key pressed with Ctrl is marked unhandled so it can continue to
                    // other handlers.
                    default:
                        e.Handled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// isValidated is cleared before the project undo runs, so any check of it made during or
        /// after the undo sees the panel as not validated; HandlePerformRedo does the same before
        /// redo.
        /// </summary>
        private void HandlePerformUndo()
        {
            isValidated = false;
            m_vegas.Project.Undo();
        }

        private void HandlePerformRedo()
        {
            isValidated = false;
            m_vegas.Project.Redo();
        }

        /// <summary>
        /// Each key modifier is the reciprocal of an integer preference, so a preference of 10
        /// gives a step factor of 0.1; because the numerator is a double, a preference of 0 yields
        /// Infinity instead of throwing.
        /// </summary>
        private void OnLoad( object sender, RoutedEventArgs e )
        {
            leftKeyModifier = 1.0 / m_vegas.GetPreference(TPreferenceIntType.DisplayColorWheelNonShiftCoarseAdjustment);
            controlKeyModifier = 1.0 / m_vegas.GetPreference(TPreferenceIntType.DisplayColorWheelShiftCoarseAdjustment);
            leftKeyModifierPrinterLights = 1.0 / m_vegas.GetPreference(TPreferenceIntType.DisplayPrinterLightsNonShiftCoarseAdjustment);
            controlKeyModifierPrinterLights = 1.0 / m_vegas.GetPreference(TPreferenceIntType.DisplayPrinterLightsShiftCoarseAdjustment);

            bool gpu_RenderMode = m_vegas.GetPreference(TPreferenceBOOLType.AccelerationGPUPreview);
            // ProcessRenderMode is a process-wide WPF setting, so turning off the GPU preview
            // preference forces software rendering for every WPF window in the process, not only
            // this panel.
            RenderOptions.ProcessRenderMode = gpu_RenderMode ? System.Windows.Interop.RenderMode.Default : System.Windows.Interop.RenderMode.SoftwareOnly;
        }

        /// <summary>
        /// Any open block is closed first, so at most one UndoBlock is held at a time. A new block
        /// is created only when the main window exists and CheckIsControlUsed returns true;
        /// otherwise _undoBlock stays null and the matching EndUndoBlock does nothing.
        /// </summary>
        public void StartUndoBlock(string undoMessage)
        {
            EndUndoBlock(true); // close off any started undo blocks before starting a new one...
            if ( m_vegas != null && m_vegas.MainWindow != null && CheckIsControlUsed() )
            {
                lock ( _undoBlockLock )
                { _undoBlock = new UndoBlock(m_vegas.Project, undoMessage); }
            }
        }

        /// <summary>
        /// Disposing the held UndoBlock ends it, so the project changes made since StartUndoBlock
        /// become a single undo entry. The lock keeps Start and End from swapping the field at the
        /// same time, and a second call finds null and returns.
        /// </summary>
        public void EndUndoBlock(bool closeIfFail = false)
        {
            lock ( _undoBlockLock )
            {
                if ( _undoBlock != null )
                {
                    _undoBlock?.Dispose();
                    _undoBlock = null;
                }
            }
        }

        /// <summary>
        /// Reads the wheel's computed RGB and, when slider controls are passed, pushes each channel
        /// into them with SetCurrentValue, which changes the value without removing bindings. It
        /// then stores R, G, B, U and V under the label plus a suffix; for "LogWheel_Shadows" the
        /// keys are "LogWheel_Shadows_R" through "LogWheel_Shadows_V".
        /// </summary>
        private void Handle_LogWheelRGB_ValueChanged(ColorGradingColorWheel wheel, String sLabel, ColorGradingVerticalSlider ctlR=null, ColorGradingVerticalSlider ctlG=null, ColorGradingVerticalSlider ctlB=null)
        {
            // While updates are blocked, neither the sliders nor the stored values change.
            if ( fBlockExtrainiousUpdateEvents)
                return;

            // grab calculated RGB Values from color wheel and set the slider values with calculation
            RGBTriple rgbOut = GetWheelRGBValues(wheel);

            if ( ctlR != null )
                ctlR.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, (float)rgbOut.R);
            if ( ctlG != null )
                ctlG.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, (float)rgbOut.G);
            if ( ctlB != null )
                ctlB.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, (float)rgbOut.B);

            // U and V are the thumb's on-screen X and Y translation rather than values derived
            // from RGB, so the thumb must already be positioned before this runs.
            double dU = wheel.m_ColorWheelThumbTranslation.X;
            double dV = wheel.m_ColorWheelThumbTranslation.Y;


            SetPValue(sLabel + "_R", rgbOut.R);
            SetPValue(sLabel + "_G", rgbOut.G);
            SetPValue(sLabel + "_B", rgbOut.B);
            SetPValue(sLabel + "_U", dU);
            SetPValue(sLabel + "_V", dV);
        }

        /// <summary>
        /// Stores only the wheel's brightness value, under the label plus "_Y", for example
        /// "LogWheel_Midtones_Y".
        /// </summary>
        private void Handle_LogWheelY_ValueChanged( ColorGradingColorWheel wheel, String sLabel, String sUndoLabel )
        {
            if ( fBlockExtrainiousUpdateEvents)
                return;

            double dY = wheel.Y_CurrentValue;
            SetPValue(sLabel + "_Y", dY);
        }

        /// <summary>
        /// Keeps the low threshold at or below the high one by moving the other slider. Setting low
        /// to 0.7 while high is 0.5 raises high to 0.7, and setting high to 0.2 while low is 0.3
        /// lowers low to 0.2. The value is then stored as "LogWheel_LowThreshold" or
        /// "LogWheel_HighThreshold".
        /// </summary>
        private void Handle_LogWheelThreshold_Changed(ColorGradingVerticalSlider ctlSlider, String sLabel, String sUndoLabel)
        {
            if ( fBlockExtrainiousUpdateEvents )
                return;

            float fValue = ctlSlider.VerticalSliderCurrentValue;

            if ( sLabel == "LowThreshold" && LogColorWheel_HighThreshold != null && fValue > LogColorWheel_HighThreshold.VerticalSliderCurrentValue )
                LogColorWheel_HighThreshold.VerticalSliderCurrentValue = fValue;

            if ( sLabel == "HighThreshold" && LogColorWheel_LowThreshold != null && fValue < LogColorWheel_LowThreshold.VerticalSliderCurrentValue )
                LogColorWheel_LowThreshold.VerticalSliderCurrentValue = fValue;

            SetPValue( "LogWheel_" + sLabel, fValue);

            // ConcreteBool turns the nullable IsChecked into a bool; a missing checkbox counts as
            // unchecked, so the scopes are told to draw lines only when the log tab is visible and
            // the box is checked.
            bool bShowLines = ( LogColorWheel_ShowThresholdLines != null ) ? ConcreteBool(LogColorWheel_ShowThresholdLines.IsChecked) : false;
            NotifyScopes( isLogWheelTabVisible && bShowLines );
            return;
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        // Log Color Wheels
        #region LogColorWheels

        private void m_ShadowsGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate toggle shows the wheel and hides the slider group, and
            // a checked toggle does the reverse; Hidden rather than Collapsed keeps both occupying
            // their layout space, so swapping does not shift the surrounding controls.
            if ( m_ShadowsGroupToggle.IsChecked != true )
            {
                LogColorWheel_Shadows.Visibility = System.Windows.Visibility.Visible;
                m_ShadowsGroup.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                LogColorWheel_Shadows.Visibility = System.Windows.Visibility.Hidden;
                m_ShadowsGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }

        // note: for the following code, the strings are purposefully not localized because 
        //       they are tags that maped to their respective pValue<> settings...
        private void m_ShadowsGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            // Reset goes through the wheel's own OnReset with null sender and arguments, so the
            // wheel's reset path updates its values and raises its own change events.
            LogColorWheel_Shadows.OnReset(null, null);
        }

        private void m_ShadowsRed_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Ignores events raised before the control is loaded, while values are being set
            // internally, or while updates are blocked, so that initial loading does not write
            // values back.
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            try
            {
                // DoNotUpdateOnWheels is true while a wheel handler is pushing its RGB into these
                // sliders; skipping then stops the change from being written back into the wheel
                // and looping.
                if ( DoNotUpdateOnWheels == false )
                {
                    // The wheel's own undo block wraps setting the channel, repositioning the
                    // thumb and storing the values, so one slider move becomes one undo step.
                    LogColorWheel_Shadows.StartUndoBlock();
                    LogColorWheel_Shadows.R_CurrentValue = m_ShadowsRed.VerticalSliderCurrentValue;
                    // The thumb is recomputed from the new RGB before the handler runs, because
                    // the handler reads U and V from the thumb translation.
                    LogColorWheel_Shadows.UpdateWheelThumbFromRGBvalues();
                    // No slider controls are passed, because this slider already holds the new
                    // value and setting it again would raise another change.
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Shadows, "LogWheel_Shadows");
                    LogColorWheel_Shadows.EndUndoBlock();
                }
            }
            catch ( Exception )
            {
                // Any exception thrown while updating ends the handler here without propagating to
                // WPF.
                return;
            }
        }
        private void m_ShadowsGreen_ValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            try
            {
                if ( DoNotUpdateOnWheels == false )
                {
                    LogColorWheel_Shadows.StartUndoBlock();
                    // Same sequence as the red slider, applied to the green channel.
                    LogColorWheel_Shadows.G_CurrentValue = m_ShadowsGreen.VerticalSliderCurrentValue;
                    LogColorWheel_Shadows.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Shadows, "LogWheel_Shadows");
                    LogColorWheel_Shadows.EndUndoBlock();
                }
            }
            catch ( Exception )
            {
                return;
            }
        }
        private void m_ShadowsBlue_ValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            try
            {
                if ( DoNotUpdateOnWheels == false )
                {
                    LogColorWheel_Shadows.StartUndoBlock();
                    // Same sequence as the red slider, applied to the blue channel.
                    LogColorWheel_Shadows.B_CurrentValue = m_ShadowsBlue.VerticalSliderCurrentValue;
                    LogColorWheel_Shadows.UpdateWheelThumbFromRGBvalues();
                    Handle_LogWheelRGB_ValueChanged(LogColorWheel_Shadows, "LogWheel_Shadows");
                    LogColorWheel_Shadows.EndUndoBlock();
                }
            }
            catch ( Exception )
            {
                return;
            }
        }

        private void m_ShadowsYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            try
            {
                if ( m_ShadowsYaw != null )
                {
                    // Moves the wheel's internal brightness slider to match this slider; the
                    // opposite direction is handled in m_LogWheel_Shadows_YValueChanged.
                    LogColorWheel_Shadows.m_ColorWheelSlider.SliderCurrentValue = m_ShadowsYaw.VerticalSliderCurrentValue;
                }
            }
            catch ( Exception )
            {
                return;
            }
        }
        private void m_LogWheel_Shadows_YValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            // Mirrors the wheel's brightness into the external slider with SetCurrentValue before
            // storing it, so both controls show the same value.
            if ( m_ShadowsYaw != null )
                m_ShadowsYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, LogColorWheel_Shadows.Y_CurrentValue);

            Handle_LogWheelY_ValueChanged(LogColorWheel_Shadows, "LogWheel_Shadows", LRZ("ColorWheel.Shadows"));
        }

        private void m_LogWheel_Shadows_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            // The flag is raised around the push into the three RGB sliders so that their
            // ValueChanged handlers skip writing back into the wheel, and it is cleared afterwards
            // so that later slider moves by the user are applied.
            DoNotUpdateOnWheels = true;
            Handle_LogWheelRGB_ValueChanged(LogColorWheel_Shadows, "LogWheel_Shadows", m_ShadowsRed, m_ShadowsGreen, m_ShadowsBlue);
            DoNotUpdateOnWheels = false;
        }

        /// <summary>
        /// Same as the shadows brightness handler, using the midtones wheel and slider and the
        /// "LogWheel_Midtones" key prefix.
        /// </summary>
        private void m_LogWheel_Midtones_YValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            if ( m_MidtonesYaw != null )
                m_MidtonesYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, LogColorWheel_Midtones.Y_CurrentValue);
                
            Handle_LogWheelY_ValueChanged(LogColorWheel_Midtones, "LogWheel_Midtones", LRZ("ColorWheel.Midtones"));
        }

        private void m_LogWheel_Midtones_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            // Same feedback guard as the shadows wheel, around the midtones RGB sliders.
            DoNotUpdateOnWheels = true;
            Handle_LogWheelRGB_ValueChanged(LogColorWheel_Midtones, "LogWheel_Midtones", m_MidtonesRed, m_MidtonesGreen, m_MidtonesBlue);
            DoNotUpdateOnWheels = false;
        }


        /// <summary>
        /// Highlights counterpart of the brightness handler, storing under "LogWheel_Highlights_Y".
        /// </summary>
        private void m_LogWheel_Highlights_YValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            if ( m_HighlightsYaw != null )
                m_HighlightsYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, LogColorWheel_Highlights.Y_CurrentValue);

            Handle_LogWheelY_ValueChanged(LogColorWheel_Highlights, "LogWheel_Highlights", LRZ("ColorWheel.Highlights"));
        }

        private void m_LogWheel_Highlights_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            // Same feedback guard, around the highlights RGB sliders.
            DoNotUpdateOnWheels = true;
            Handle_LogWheelRGB_ValueChanged(LogColorWheel_Highlights, "LogWheel_Highlights", m_HighlightsRed, m_HighlightsGreen, m_HighlightsBlue);
            DoNotUpdateOnWheels = false;
        }

        /// <summary>
        /// Offset counterpart; its sliders carry the m_Log_Offset prefix, and its values are stored
        /// under "LogWheel_Offset".
        /// </summary>
        private void m_LogWheel_Offset_YValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            if ( m_Log_OffsetYaw != null )
                m_Log_OffsetYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, LogColorWheel_Offset.Y_CurrentValue);

            Handle_LogWheelY_ValueChanged(LogColorWheel_Offset, "LogWheel_Offset", LRZ("ColorWheel.Offset"));
        }

        private void m_LogWheel_Offset_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            if ( !this.IsLoaded || (fBypassInternalUpdate == true) || fBlockExtrainiousUpdateEvents)
                return;

            // Same feedback guard, around the offset RGB sliders.
            DoNotUpdateOnWheels = true;
            Handle_LogWheelRGB_ValueChanged(LogColorWheel_Offset, "LogWheel_Offset", m_Log_OffsetRed, m_Log_OffsetGreen, m_Log_OffsetBlue);
            DoNotUpdateOnWheels = false;
        }

        /// <summary>
        /// Both this pair and LogColorWheel_LowThreshold_ValueChanged /
        /// LogColorWheel_HighThreshold_ValueChanged forward to the same threshold handler, so
        /// either event source keeps low at or below high.
        /// </summary>
        private void m_LogWheel_LowThreshold_Changed(object sender, RoutedEventArgs e)
        {
            Handle_LogWheelThreshold_Changed(LogColorWheel_LowThreshold, "LowThreshold", LRZ("ColorWheel.LowThreshold") );
        }
        private void m_LogWheel_HighThreshold_Changed(object sender, RoutedEventArgs e)
        {
            Handle_LogWheelThreshold_Changed(LogColorWheel_HighThreshold, "HighThreshold", LRZ("ColorWheel.HighThreshold") );
        }

        private void m_TabControl1_item_LogWheels_Selected(object sender, RoutedEventArgs e)
        {
            // Selected is a routed event that can bubble up from nested selectors, so focus is
            // moved only when a TabItem itself raised it.
            if ( sender is TabItem )
                SetDefaultFocus_RLColorWheels();

            // The visibility flag is set before notifying the scopes, because the threshold
            // handler later combines it with the checkbox state.
            isLogWheelTabVisible = true;
            bool bShowLines = ( LogColorWheel_ShowThresholdLines != null ) ? ConcreteBool(LogColorWheel_ShowThresholdLines.IsChecked) : false;
            NotifyScopes(bShowLines);
        }

        private void m_TabControl1_item_LogWheels_Unselected(object sender, RoutedEventArgs e)
        {
            // Leaving the tab turns off threshold lines in the scopes whatever the checkbox state.
            isLogWheelTabVisible = false;
            NotifyScopes(false);
        }

        #endregion


        ////////////////////////////////////////////////////////////////////////////////////////
        // RCC Color Wheels

        #region RCCColorWheels
        private void m_LiftGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            // Same swap as the shadows toggle: unchecked shows the lift wheel, checked shows its
            // slider group.
            if ( m_LiftGroupToggle.IsChecked != true )
            {
                ColorWheel_Lift.Visibility = System.Windows.Visibility.Visible;
                m_LiftGroup.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ColorWheel_Lift.Visibility = System.Windows.Visibility.Hidden;
                m_LiftGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void m_GammaGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            // Same swap for the gamma wheel and its slider group.
            if ( m_GammaGroupToggle.IsChecked != true )
            {
                ColorWheel_Gamma.Visibility = System.Windows.Visibility.Visible;
                m_GammaGroup.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ColorWheel_Gamma.Visibility = System.Windows.Visibility.Hidden;
                m_GammaGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void m_GainGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            // Same swap for the gain wheel and its slider group.
            if ( m_GainGroupToggle.IsChecked != true )
            {
                ColorWheel_Gain.Visibility = System.Windows.Visibility.Visible;
                m_GainGroup.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ColorWheel_Gain.Visibility = System.Windows.Visibility.Hidden;
                m_GainGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void m_OffsetGroupToggle_Click(object sender, RoutedEventArgs e)
        {
            // Same swap for the offset wheel and its slider group.
            if ( m_OffsetGroupToggle.IsChecked != true )
            {
                ColorWheel_Offset.Visibility = System.Windows.Visibility.Visible;
                m_OffsetGroup.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ColorWheel_Offset.Visibility = System.Windows.Visibility.Hidden;
                m_OffsetGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion


        ////////////////////////////////////////////////////////////////////////////////////////
        // Curves

        #region Curves

        private void m_TabControl2_item1_Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dHeight = ( sender as Grid ).ActualHeight;
            double dWidth = ( sender as Grid ).ActualWidth;

            // A zero size occurs before layout has measured the grid, and there is nothing to fit
            // yet.
            if ( dWidth == 0 || dHeight == 0 )
                return;

            // The extended layout is used only when the width exceeds four times the height. For
            // example, 1000 by 200 gives 1000 > 800 and switches to extended, while 800 by 200
            // stays compact.
            if ( dWidth > dHeight * 4 ) // Panel  cannot support greater aspect ratio than this...
            {
                isExtendedCurvesView = true;

                m_Curves_Canvas.Width = 812;

                // The extended view shows all curves together, so every channel checkbox is turned
                // on.
                m_CheckBox_RGB.IsChecked = true;
                m_CheckBox_R.IsChecked = true;
                m_CheckBox_G.IsChecked = true;
                m_CheckBox_B.IsChecked = true;

                // The RGB toolbar is narrowed to the R toolbar's width in one column; Hidden
                // elements are still measured in WPF, so ActualWidth is available even while the R
                // toolbar was hidden.
                m_CurvesRGBToolbar.Width = m_CurvesRToolbar.ActualWidth;
                m_CurvesRGBToolbar.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetColumnSpan(m_CurvesRGBToolbar, 1);

                m_CurveMenu.Visibility = Visibility.Hidden;
                m_CurvesReset.Visibility = Visibility.Hidden;
                m_CurvesResetRGB.Visibility = Visibility.Visible;
                m_CurvesRToolbar.Visibility = Visibility.Visible;
                m_CurvesGToolbar.Visibility = Visibility.Visible;
                m_CurvesBToolbar.Visibility = Visibility.Visible;
                m_CurveSeperator_1.Visibility = Visibility.Visible;
                m_CurveSeperator_2.Visibility = Visibility.Visible;
                m_CurveSeperator_3.Visibility = Visibility.Visible;
            }
            else
            {
                isExtendedCurvesView = false;

                m_Curves_Canvas.Width = 200;

                // A width of NaN is WPF's Auto, so the RGB toolbar stretches across all seven
                // columns again in the compact view.
                m_CurvesRGBToolbar.Width = Double.NaN;
                m_CurvesRGBToolbar.HorizontalAlignment = HorizontalAlignment.Stretch;
                Grid.SetColumnSpan(m_CurvesRGBToolbar, 7);

                m_CurveMenu.Visibility = Visibility.Visible;
                m_CurvesReset.Visibility = Visibility.Visible;
                m_CurvesResetRGB.Visibility = Visibility.Hidden;
                m_CurvesRToolbar.Visibility = Visibility.Hidden;
                m_CurvesGToolbar.Visibility = Visibility.Hidden;
                m_CurvesBToolbar.Visibility = Visibility.Hidden;
                m_CurveSeperator_1.Visibility = Visibility.Hidden;
                m_CurveSeperator_2.Visibility = Visibility.Hidden;
                m_CurveSeperator_3.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////
        private void m_TabControl1_item0_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dWidth = ( sender as ScrollViewer ).ActualWidth;

            // A zero width means layout has not run yet, and the resource keeps its previous
            // value.
            if ( dWidth == 0)
                return;

            // The width is clamped into three bands: below 274 it is 56, from 274 to 592 it is
            // width minus 218 (274 gives 56, 400.5 gives 182 after Convert.ToInt32 rounds half to
            // even), and above 592 it is 376. Writing to Resources updates anything that resolves
            // the key dynamically.
            if ( dWidth < 274 )
                this.Resources["LUTSliderWidth"] = Convert.ToInt32(56);
            else if ( dWidth >= 274 && dWidth <= 592 )
                this.Resources["LUTSliderWidth"] = Convert.ToInt32(dWidth - 218);
            else
                this.Resources["LUTSliderWidth"] = Convert.ToInt32(376);
        }

        private void m_TabControl1_item1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                double dHeight = ( sender as ScrollViewer ).ActualHeight;

                if ( dHeight == 0 )
                    return;

                // Heights map like the widths elsewhere: below 256 the slider is 100 and the range
                // 148, from 256 to 524 they are height minus 156 and minus 108 (300 gives 144 and
                // 192), and above 524 they are 368 and 416, so the range is always 48 taller.
                if ( dHeight < 256 )
                {
                    this.Resources["ChannelSliderHeight"] = Convert.ToInt32(100);
                    this.Resources["ChannelRangeHeight"] = Convert.ToInt32(148);
                }
                else if ( dHeight >= 256 && dHeight <= 524 )
                {
                    this.Resources["ChannelSliderHeight"] = Convert.ToInt32(dHeight - 156);
                    this.Resources["ChannelRangeHeight"] = Convert.ToInt32(dHeight - 108);
                }
                else
                {
                    this.Resources["ChannelSliderHeight"] = Convert.ToInt32(368);
                    this.Resources["ChannelRangeHeight"] = Convert.ToInt32(416);
                }
            }
            catch ( Exception )
            {
                // The failure is logged to the host and then rethrown, so the layout error still
                // surfaces.
                m_vegas.LogEvent("Error in Color Grading Panel: Size issue.");
                throw;
            }
        }

        private void HSL_TabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dWidth = ( sender as ScrollViewer ).ActualWidth;
            try
            {
                if ( dWidth == 0 )
                    return;

                // Same three-band width rule as the LUT sliders, stored under "HSLSliderWidth".
                if ( dWidth < 274 )
                    this.Resources["HSLSliderWidth"] = Convert.ToInt32(56);
                else if ( dWidth >= 274 && dWidth <= 592 )
                    this.Resources["HSLSliderWidth"] = Convert.ToInt32(dWidth - 218);
                else
                    this.Resources["HSLSliderWidth"] = Convert.ToInt32(376);
            }
            catch ( Exception )
            {
                throw;
            }
        }

        private void m_TabControl1_item7_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dWidth = ( sender as ScrollViewer ).ActualWidth;
            try
            {
                if ( dWidth == 0 )
                    return;

                // The range width is always 18 less than the slider width: 56 and 38 below 274,
                // width minus 218 and minus 236 up to 592 (400 gives 182 and 164), and 376 and 358
                // above 592.
                if ( dWidth < 274 )
                {
                    this.Resources["InputOutputSliderWidth"] = Convert.ToInt32(56);
                    this.Resources["InputOutputRangeWidth"] = Convert.ToInt32(38);
                }
                else if ( dWidth >= 274 && dWidth <= 592 )
                {
                    this.Resources["InputOutputSliderWidth"] = Convert.ToInt32(dWidth - 218);
                    this.Resources["InputOutputRangeWidth"] = Convert.ToInt32(dWidth - 236);
                }
                else
                {
                    this.Resources["InputOutputSliderWidth"] = Convert.ToInt32(376);
                    this.Resources["InputOutputRangeWidth"] = Convert.ToInt32(358);
                }
            }
            catch ( Exception )
            {
                throw;
            }
        }

        private void m_TabControl2_item3_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dWidth = ( sender as ScrollViewer ).ActualWidth;
            try
            {
                if ( dWidth == 0 )
                    return;

                // Same three-band width rule, stored under "LookSliderWidth" for the look tab.
                if ( dWidth < 274 )
                    this.Resources["LookSliderWidth"] = Convert.ToInt32(56);
                else if ( dWidth >= 274 && dWidth <= 592 )
                    this.Resources["LookSliderWidth"] = Convert.ToInt32(dWidth - 218);
                else
                    this.Resources["LookSliderWidth"] = Convert.ToInt32(376);
            }
            catch ( Exception )
            {
                throw;
            }
        }

        private void LogColorWheel_LowThreshold_ValueChanged(object sender, RoutedEventArgs e)
        {
            Handle_LogWheelThreshold_Changed(LogColorWheel_LowThreshold, "LowThreshold", LRZ("ColorWheel.LowThreshold"));
        }

        private void LogColorWheel_HighThreshold_ValueChanged(object sender, RoutedEventArgs e)
        {
            Handle_LogWheelThreshold_Changed(LogColorWheel_HighThreshold, "HighThreshold", LRZ("ColorWheel.HighThreshold"));
        }

        private void ColorCurvesResetRGB_Click(object sender, RoutedEventArgs e)
        {
            // The undo entry is named by combining the reset label with the curve's label text; a
            // null Content becomes an empty string through ?. and string concatenation, so only
            // the reset text and colon remain.
            StartUndoBlock(LRZ("ColorWheel.Reset") + ": " + m_Curves_RGB_Label.Content?.ToString() );
            Reset_RGB_Curve(false, false);
            EndUndoBlock();
        }

        private void ColorCurvesResetR_Click(object sender, RoutedEventArgs e)
        {
            // Same undo-wrapped reset, for the red curve.
            StartUndoBlock(LRZ("ColorWheel.Reset") + ": " + m_Curves_R_Label.Content?.ToString() );
            Reset_R_Curve(false, false);
            EndUndoBlock();
        }

        private void ColorCurvesResetG_Click(object sender, RoutedEventArgs e)
        {
            // Same undo-wrapped reset, for the green curve.
            StartUndoBlock(LRZ("ColorWheel.Reset") + ": " + m_Curves_G_Label.Content?.ToString() );
            Reset_G_Curve(false, false);
            EndUndoBlock();
        }

        private void ColorCurvesResetB_Click(object sender, RoutedEventArgs e)
        {
            // Same undo-wrapped reset, for the blue curve.
            StartUndoBlock(LRZ("ColorWheel.Reset") + ": " + m_Curves_B_Label.Content?.ToString() );
            Reset_B_Curve(false, false);
            EndUndoBlock();
        }

        private void m_LiftGroup_ResetImage_Click(object sender, RoutedEventArgs e)
        {
            // Resets the lift wheel through its own OnReset, in the same way as the shadows reset
            // button.
            ColorWheel_Lift.OnReset(null, null);
        }
    }
}
#pragma warning restore CA1416

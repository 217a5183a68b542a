/*
 * Keeps the grading panel's controls and the OFX effect's named parameters in step, in both
 * directions. UpdateControlValues either puts every wheel, slider, curve and LUT control back to
 * its default, or reads each value from the effect through GetPValue, GetStrValue, the LUT file
 * check and direct parameter lookups. It holds fBlockExtrainiousUpdateEvents true the whole time,
 * so the wheel change handlers at the end don't write those values straight back. The handlers go
 * the other way: a wheel change is pushed into the effect with SetPValue and mirrored into the
 * vertical sliders. Each Get/Set accessor runs Validation while isValidated is false and only
 * touches the effect when validationSuccessed is set; otherwise getters return their defaults.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using CalsaVel.Vegas;
using System.IO;

namespace ColorGradingWindow
{
    /// <summary>
    /// ColorGradingPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ColorGradingPanel : UserControl
    {
        /// <summary>
        /// With reset true, controls get their defaults and the effect is not read; with false,
        /// every control is loaded from the effect. The block flag is raised first and only lowered
        /// after UpdateColorCurvesView, so the RGB and Y wheel handlers below return at once for
        /// the whole refresh.
        /// </summary>
        public void UpdateControlValues(bool reset = false){
            //in some rare cases, the updates could take long.
            fBlockExtrainiousUpdateEvents = true;
            // Each wheel gets its three vertical-slider defaults as R, G, B, a thumb position of U
            // = V = 0, and its yaw slider's default as Y.
            if(reset){
                //Color Warehouse.
                SetValues_ColorWheel(ColorWheel_Lift,  m_LiftRed.VerticalSliderDefaultValue,  m_LiftGreen.VerticalSliderDefaultValue,  m_LiftBlue.VerticalSliderDefaultValue,  0f, 0f, m_LiftYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(ColorWheel_Gamma, m_GammaRed.VerticalSliderDefaultValue, m_GammaGreen.VerticalSliderDefaultValue, m_GammaBlue.VerticalSliderDefaultValue, 0f, 0f, m_GammaYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(ColorWheel_Gain,  m_GainRed.VerticalSliderDefaultValue,  m_GainGreen.VerticalSliderDefaultValue,  m_GainBlue.VerticalSliderDefaultValue,  0f, 0f, m_GainYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(ColorWheel_Offset, m_OffsetRed.VerticalSliderDefaultValue, m_OffsetGreen.VerticalSliderDefaultValue, m_OffsetBlue.VerticalSliderDefaultValue, 0f, 0f, m_OffsetYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(LogColorWheel_Shadows, m_ShadowsRed.VerticalSliderDefaultValue, m_ShadowsGreen.VerticalSliderDefaultValue, m_ShadowsBlue.VerticalSliderDefaultValue, 0f, 0f, m_ShadowsYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(LogColorWheel_Midtones, m_MidtonesRed.VerticalSliderDefaultValue, m_MidtonesGreen.VerticalSliderDefaultValue, m_MidtonesBlue.VerticalSliderDefaultValue, 0f, 0f, m_MidtonesYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(LogColorWheel_Highlights, m_HighlightsRed.VerticalSliderDefaultValue, m_HighlightsGreen.VerticalSliderDefaultValue, m_HighlightsBlue.VerticalSliderDefaultValue, 0f, 0f, m_HighlightsYaw.VerticalSliderDefaultValue);
                SetValues_ColorWheel(LogColorWheel_Offset, m_Log_OffsetRed.VerticalSliderDefaultValue, m_Log_OffsetGreen.VerticalSliderDefaultValue, m_Log_OffsetBlue.VerticalSliderDefaultValue, 0f, 0f, m_Log_OffsetYaw.VerticalSliderDefaultValue);
                // Both log-wheel thresholds go back to their own defaults, and threshold lines are
                // always shown after a reset.
                LogColorWheel_LowThreshold.VerticalSliderCurrentValue = LogColorWheel_LowThreshold.VerticalSliderDefaultValue;
                LogColorWheel_HighThreshold.VerticalSliderCurrentValue = LogColorWheel_HighThreshold.VerticalSliderDefaultValue;
                LogColorWheel_ShowThresholdLines.IsChecked = true;

                //Color wheel sliders.
                fBypassInternalUpdate = true;
                // Both flags are raised only while the per-channel vertical sliders are written
                // and are dropped right after. Any change logic that checks them then treats these
                // writes as internal, the same pattern Handle_WheelRGB_ValueChanged uses.
                DoNotUpdateOnWheels = true;
                m_LiftRed.VerticalSliderCurrentValue = m_LiftRed.VerticalSliderDefaultValue;
                m_LiftGreen.VerticalSliderCurrentValue = m_LiftGreen.VerticalSliderDefaultValue;
                m_LiftBlue.VerticalSliderCurrentValue = m_LiftBlue.VerticalSliderDefaultValue;
                m_GammaRed.VerticalSliderCurrentValue = m_GammaRed.VerticalSliderDefaultValue;
                m_GammaGreen.VerticalSliderCurrentValue = m_GammaGreen.VerticalSliderDefaultValue;
                m_GammaBlue.VerticalSliderCurrentValue = m_GammaGreen.VerticalSliderDefaultValue;
                m_GainRed.VerticalSliderCurrentValue = m_GainRed.VerticalSliderDefaultValue;
                m_GainGreen.VerticalSliderCurrentValue = m_GainGreen.VerticalSliderDefaultValue;
                m_GainBlue.VerticalSliderCurrentValue = m_GainBlue.VerticalSliderDefaultValue;
                m_OffsetRed.VerticalSliderCurrentValue = m_OffsetRed.VerticalSliderDefaultValue;
                m_OffsetGreen.VerticalSliderCurrentValue = m_OffsetGreen.VerticalSliderDefaultValue;
                m_OffsetBlue.VerticalSliderCurrentValue = m_OffsetBlue.VerticalSliderDefaultValue;
                m_ShadowsRed.VerticalSliderCurrentValue = m_ShadowsRed.VerticalSliderDefaultValue;
                m_ShadowsGreen.VerticalSliderCurrentValue = m_ShadowsGreen.VerticalSliderDefaultValue;
                m_ShadowsBlue.VerticalSliderCurrentValue = m_ShadowsBlue.VerticalSliderDefaultValue;
                m_MidtonesRed.VerticalSliderCurrentValue = m_MidtonesRed.VerticalSliderDefaultValue;
                m_MidtonesGreen.VerticalSliderCurrentValue = m_MidtonesGreen.VerticalSliderDefaultValue;
                m_MidtonesBlue.VerticalSliderCurrentValue = m_MidtonesBlue.VerticalSliderDefaultValue;
                m_HighlightsRed.VerticalSliderCurrentValue = m_HighlightsRed.VerticalSliderDefaultValue;
                m_HighlightsGreen.VerticalSliderCurrentValue = m_HighlightsGreen.VerticalSliderDefaultValue;
                m_HighlightsBlue.VerticalSliderCurrentValue = m_HighlightsBlue.VerticalSliderDefaultValue;
                m_Log_OffsetRed.VerticalSliderCurrentValue = m_Log_OffsetRed.VerticalSliderDefaultValue;
                m_Log_OffsetGreen.VerticalSliderCurrentValue = m_Log_OffsetGreen.VerticalSliderDefaultValue;
                m_Log_OffsetBlue.VerticalSliderCurrentValue = m_Log_OffsetBlue.VerticalSliderDefaultValue;
                fBypassInternalUpdate = false;
                DoNotUpdateOnWheels = false;
                //Sliders.
                m_ExposureLn.SliderCurrentValue = m_ExposureLn.SliderDefaultValue;
                m_Saturation.SliderCurrentValue = m_Saturation.SliderDefaultValue;
                m_Brightness.SliderCurrentValue = m_Brightness.SliderDefaultValue;
                m_Contrast.SliderCurrentValue = m_Contrast.SliderDefaultValue;
                m_ContrastCtr.SliderCurrentValue = m_ContrastCtr.SliderDefaultValue;
                m_InputMin.SliderCurrentValue = m_InputMin.SliderDefaultValue;
                m_InputMax.SliderCurrentValue = m_InputMax.SliderDefaultValue;
                m_OutputMin.SliderCurrentValue = m_OutputMin.SliderDefaultValue;
                m_OutputMax.SliderCurrentValue = m_OutputMax.SliderDefaultValue;
                m_Temperature.SliderCurrentValue = m_Temperature.SliderDefaultValue;
                m_Tint.SliderCurrentValue = m_Tint.SliderDefaultValue;
                m_Hue.SliderCurrentValue = m_Hue.SliderDefaultValue;
                m_Sat.SliderCurrentValue = m_Sat.SliderDefaultValue;
                m_Luminance.SliderCurrentValue = m_Luminance.SliderDefaultValue;

                //LUTs.
                m_CameraLUT_Strength.SliderCurrentValue = m_CameraLUT_Strength.SliderDefaultValue;
                // After a reset both LUTs are turned off, and their interpolation and preset combo
                // boxes go back to the first entry.
                m_CameraLUT_CheckBox.IsChecked = false;
                m_CameraLUT_Preset_ComboBox.SelectedIndex = 0;
                m_CameraLUT_ComboBox.SelectedIndex = 0;

                m_LookLUT_Strength.SliderCurrentValue = m_LookLUT_Strength.SliderDefaultValue;
                // Clearing the look LUT text box leaves no file name shown until the effect is
                // read again.
                m_LookLUT_TextBox.Text= "";
                m_LookLUT_CheckBox.IsChecked = false;
                m_LookLUT_ComboBox.SelectedIndex = 0;

                //Color Curves.
                Curves_Reset(true, false);

                //HSL Curves.
                HSLcurves_Reset(true);
            }
            else
            {

                //Color wheels.
                SetValuesFromPlugin_ColorWheel(ColorWheel_Lift,  "Lift", false);
                // Gamma, Gain and Offset pass true, so R, G, B and Y fall back to 1.0, while Lift
                // falls back to 0.0. These defaults only apply when validation failed, because
                // GetPValue otherwise returns the stored value.
                SetValuesFromPlugin_ColorWheel(ColorWheel_Gamma, "Gamma", true);
                SetValuesFromPlugin_ColorWheel(ColorWheel_Gain,  "Gain", true);
                SetValuesFromPlugin_ColorWheel(ColorWheel_Offset, "Offset", true);
                //Wheels yaw values: to slider.
                m_LiftYaw.VerticalSliderCurrentValue    = ColorWheel_Lift.Y_CurrentValue;
                // The yaw sliders are copied from each wheel's Y after the wheel has been loaded.
                // Doing this before the SetValuesFromPlugin_ColorWheel calls would copy the old Y.
                m_GammaYaw.VerticalSliderCurrentValue   = ColorWheel_Gamma.Y_CurrentValue;
                m_GainYaw.VerticalSliderCurrentValue    = ColorWheel_Gain.Y_CurrentValue;
                m_OffsetYaw.VerticalSliderCurrentValue  = ColorWheel_Offset.Y_CurrentValue;
                //End: to slider.
                // -- Additional controls for color wheel: wheel.
                SetValuesFromPlugin_ColorWheel(LogColorWheel_Shadows,    "LogWheel_Shadows", false);
                SetValuesFromPlugin_ColorWheel(LogColorWheel_Midtones,   "LogWheel_Midtones", false);
                SetValuesFromPlugin_ColorWheel(LogColorWheel_Highlights, "LogWheel_Highlights", false);
                SetValuesFromPlugin_ColorWheel(LogColorWheel_Offset,     "LogWheel_Offset", false);
                //Log Wheels yaw values: to slider.
                m_ShadowsYaw.VerticalSliderCurrentValue     = LogColorWheel_Shadows.Y_CurrentValue;
                m_MidtonesYaw.VerticalSliderCurrentValue    = LogColorWheel_Midtones.Y_CurrentValue;
                m_HighlightsYaw.VerticalSliderCurrentValue  = LogColorWheel_Highlights.Y_CurrentValue;
                m_Log_OffsetYaw.VerticalSliderCurrentValue  = LogColorWheel_Offset.Y_CurrentValue;
                // Both thresholds fall back to 0.0 when the effect can't be read.
                LogColorWheel_LowThreshold.VerticalSliderCurrentValue = (float) GetPValue("LogWheel_LowThreshold" ,0.0);
                LogColorWheel_HighThreshold.VerticalSliderCurrentValue = (float) GetPValue("LogWheel_HighThreshold" ,0.0);
                // The threshold-line check box comes from a boolean host preference, not from an
                // effect parameter.
                LogColorWheel_ShowThresholdLines.IsChecked = m_vegas.GetPreference((TPreferenceBOOLType) 411);
                //End: additional controls for color wheel

                //Color curves.
                string curveCommand = "";
                // The curve control's undo setting is saved here. When
                // SkipUndoBlockDueToSimpleEventChange is set, it is forced to true while the four
                // curves are rebuilt and restored afterwards, so loading curves records no undo
                // block.
                bool previousSkipUndoblock = m_Curves.SkipUndoblock;
                if (SkipUndoBlockDueToSimpleEventChange)
                {
                    m_Curves.SkipUndoblock = true;
                }
                curveCommand = GetStrValue("Curve_R", "");
                // The stored curve string is parsed into both the curve control and its static
                // point list. The channel's check box is then ticked exactly when IsDefaultCurve
                // reports those points as non-default.
                CommandToCoordinatesConvertor(curveCommand, m_Curves.m_ColorCurve_R, ColorGradingColorCurve.points_R);
                m_CheckBox_R.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_R);
                curveCommand = GetStrValue("Curve_G", "");
                CommandToCoordinatesConvertor(curveCommand, m_Curves.m_ColorCurve_G, ColorGradingColorCurve.points_G);
                m_CheckBox_G.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_G);
                curveCommand = GetStrValue("Curve_B", "");
                CommandToCoordinatesConvertor(curveCommand, m_Curves.m_ColorCurve_B, ColorGradingColorCurve.points_B);
                m_CheckBox_B.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_B);
                curveCommand = GetStrValue("Curve_Y", "");
                CommandToCoordinatesConvertor(curveCommand, m_Curves.m_ColorCurve_RGB, ColorGradingColorCurve.points_RGB);
                m_CheckBox_RGB.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_RGB);
                // RGB is also ticked when none of R, G, B is ticked, so at least one curve is
                // always selected. Example: all four curves at default leaves R, G, B and RGB
                // false, and this line turns RGB on.
                m_CheckBox_RGB.IsChecked = ConcreteBool(m_CheckBox_RGB.IsChecked)
                    || (!ConcreteBool(m_CheckBox_R.IsChecked) && !ConcreteBool(m_CheckBox_G.IsChecked) && !ConcreteBool(m_CheckBox_B.IsChecked));
                if (SkipUndoBlockDueToSimpleEventChange)
                {
                    m_Curves.SkipUndoblock = previousSkipUndoblock;
                }
                BringToFront(false);

                //HSL curves.
                HSLcurve_UpdateUI(Mode.HvH, GetStrValue("Curve_HvH", ""));
                // Each HSL curve mode is rebuilt from its own string parameter. An empty string is
                // the fallback when validation failed.
                HSLcurve_UpdateUI(Mode.HvS, GetStrValue("Curve_HvS", ""));
                HSLcurve_UpdateUI(Mode.HvL, GetStrValue("Curve_HvL", ""));
                HSLcurve_UpdateUI(Mode.SvS, GetStrValue("Curve_SvS", ""));
                HSLcurve_UpdateUI(Mode.SvL, GetStrValue("Curve_SvL", ""));
                HSLcurve_UpdateUI(Mode.LvS, GetStrValue("Curve_LvS", ""));

                //Camera log curve.
                string lutPath = ((OFXStringParameter)_effectOfx.FindParameterByName("LUTFilename_0")).Value;
                // GetLUT gives null unless the path names an existing .cube file; in that case the
                // preset box falls back to index 0.
                LUT camLut = GetLUT( lutPath );
                if(camLut != null)
                {
                    // If the list doesn't have the current LUT, add it to the list.
                    if( cameraLuts.FirstOrDefault( x => x.Path == camLut.Path) == null )
                        cameraLuts.Add(camLut);
                    // The LUT is added only if no entry already has the same Path, so reloading
                    // the same file never duplicates it. The selection is the list position of the
                    // first entry with that path.
                    m_CameraLUT_Preset_ComboBox.SelectedIndex = cameraLuts.IndexOf( cameraLuts.Where( X => X.Path == camLut.Path).FirstOrDefault() );
                }
                else{
                    m_CameraLUT_Preset_ComboBox.SelectedIndex = 0;
                }

                //Look LUT.
                lutPath = ((OFXStringParameter)_effectOfx.FindParameterByName("LUTFilename_1")).Value;
                // Same lookup for slot 1, using lookLuts and the look preset combo box.
                LUT lookLut = GetLUT( lutPath );
                if(lookLut != null)
                {
                    // If the list doesn't have the current LUT, add it to the list.
                    if( lookLuts.FirstOrDefault( x => x.Path == lookLut.Path) == null )
                        lookLuts.Add(lookLut);
                    m_LookLUT_Preset_ComboBox.SelectedIndex = lookLuts.IndexOf( lookLuts.Where( X => X.Path == lookLut.Path).FirstOrDefault() );
                }
                else{
                    m_LookLUT_Preset_ComboBox.SelectedIndex = 0;
                }

                // The enable flags and interpolation choices are read straight from _effectOfx
                // with a cast, without the validation step the accessors below use.
                OFXBooleanParameter lutEnable = (OFXBooleanParameter) _effectOfx.FindParameterByName("LUTEnable_0");
                m_CameraLUT_CheckBox.IsChecked = lutEnable.Value;
                lutEnable = (OFXBooleanParameter) _effectOfx.FindParameterByName("LUTEnable_1");
                m_LookLUT_CheckBox.IsChecked = lutEnable.Value;
                // The choice's Index is used as the combo box's SelectedIndex as is, with no
                // mapping between the two.
                m_CameraLUT_ComboBox.SelectedIndex = ((OFXChoiceParameter)_effectOfx.FindParameterByName("LUTInterpolation_0")).Value.Index;
                m_LookLUT_ComboBox.SelectedIndex = ((OFXChoiceParameter)_effectOfx.FindParameterByName("LUTInterpolation_1")).Value.Index;

                //Sliders values.
                double newValue;
                // Exposure, brightness, contrast, contrast centre, temperature and tint fall back
                // to 0.0; saturation is the only one here that falls back to 1.0.
                newValue = GetPValue("ExposureLnAdjust") ;
                m_ExposureLn.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("SaturationAdjust", 1.0) ;
                m_Saturation.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("BrightnessAdjust") ;
                m_Brightness.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("ContrastAdjust") ;
                m_Contrast.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("ContrastCtrAdjust") ;
                m_ContrastCtr.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("TemperatureAdjust");
                m_Temperature.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("TintAdjust");
                m_Tint.SliderCurrentValue = (float) newValue;
                
                //Sliders - colorwheel effects.
                newValue = GetPValue("Lift_R");
                // The per-channel vertical sliders are loaded from the same Lift, Gamma, Gain and
                // Offset parameters the wheels just read. Gamma and gain fall back to 1.0, lift
                // and offset to 0.0.
                m_LiftRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Lift_G");
                m_LiftGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Lift_B");
                m_LiftBlue.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Gamma_R", 1.0) ;
                m_GammaRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Gamma_G", 1.0);
                m_GammaGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Gamma_B", 1.0) ;
                m_GammaBlue.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Gain_R", 1.0) ;
                m_GainRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Gain_G", 1.0) ;
                m_GainGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Gain_B", 1.0) ;
                m_GainBlue.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Offset_R") ;
                m_OffsetRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Offset_G") ;
                m_OffsetGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("Offset_B") ;
                m_OffsetBlue.VerticalSliderCurrentValue = (float) newValue ;
                //Sliders color effects: log curves.
                newValue = GetPValue("LogWheel_Shadows_R") ;
                // Log-wheel channel sliders all fall back to 0.0, matching the false passed for
                // the log wheels above.
                m_ShadowsRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Shadows_G") ;
                m_ShadowsGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Shadows_B") ;
                m_ShadowsBlue.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Midtones_R") ;
                m_MidtonesRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Midtones_G") ;
                m_MidtonesGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Midtones_B") ;
                m_MidtonesBlue.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Highlights_R") ;
                m_HighlightsRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Highlights_G") ;
                m_HighlightsGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Highlights_B") ;
                m_HighlightsBlue.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Offset_R") ;
                m_Log_OffsetRed.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Offset_G") ;
                m_Log_OffsetGreen.VerticalSliderCurrentValue = (float) newValue ;
                newValue = GetPValue("LogWheel_Offset_B") ;
                m_Log_OffsetBlue.VerticalSliderCurrentValue = (float) newValue ;

                //HSL Qualifier controls.
                newValue = GetPValue("HueAdjust") ;
                // SatAdjust and ValAdjust fall back to 1.0 and HueAdjust to 0.0. ValAdjust drives
                // m_Luminance.
                m_Hue.SliderCurrentValue = (float) newValue ;
                newValue = GetPValue("SatAdjust", 1.0) ;
                m_Sat.SliderCurrentValue = (float) newValue ;
                newValue = GetPValue("ValAdjust", 1.0) ;
                m_Luminance.SliderCurrentValue = (float) newValue ;

                // InputMin, InputMax, OutputMin, OutputMax.
                newValue = GetPValue("InMinAdjust");
                // Input and output maximums fall back to 1.0 and minimums to 0.0, so the defaults
                // span the full 0 to 1 range.
                m_InputMin.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("InMaxAdjust", 1.0);
                m_InputMax.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("OutMinAdjust");
                m_OutputMin.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("OutMaxAdjust", 1.0);
                m_OutputMax.SliderCurrentValue = (float) newValue;

                //LUT strength.
                newValue = GetPValue("LUTGain_0", 1.0);
                // The strength is clamped to 0..1 before it reaches the slider. For example, a
                // stored 1.3 shows as 1.0 and -0.2 shows as 0.0.
                newValue = Math.Min(1.0, Math.Max(0.0, newValue));
                m_CameraLUT_Strength.SliderCurrentValue = (float) newValue;
                newValue = GetPValue("LUTGain_1", 1.0);
                newValue = Math.Min(1.0, Math.Max(0.0, newValue));
                m_LookLUT_Strength.SliderCurrentValue = (float) newValue;

            } //end if (reset)... else

            // This runs after both branches, so its check-box override also applies after a reset.
            UpdateColorCurvesView();

            fBlockExtrainiousUpdateEvents = false;
        } //end function updateControlValues

        //LUT navigation
        private LUT GetLUT(string filePath)
        {
            // The ".cube" test is a case-insensitive substring match anywhere in the path, and the
            // file must also exist on disk; a path that fails either test yields null. The display
            // name is the file name with its extension text removed, so "Look.cube" becomes
            // "Look", while the full path is kept for matching.
            if( !filePath.ToLowerInvariant().Contains(".cube") || !File.Exists(filePath) )
                return null;
            FileInfo fileInfo = new FileInfo(filePath);
            return new LUT(fileInfo.Name.Replace(fileInfo.Extension, ""), fileInfo.FullName);
        }

        /// <summary>
        /// When the first curve separator is visible, all four curve check boxes are forced on,
        /// overriding what was derived from the curve points in UpdateControlValues.
        /// </summary>
        private void UpdateColorCurvesView()
        {
            if(m_CurveSeperator_1.Visibility == Visibility.Visible)
            {
                m_CheckBox_RGB.IsChecked = true;
                m_CheckBox_R.IsChecked = true;
                m_CheckBox_G.IsChecked = true;
                m_CheckBox_B.IsChecked = true;
            }
        } //end function

        /// <summary>
        /// Validation runs on first use. The parameter is cast directly to a string parameter, and
        /// when validation failed nothing is written and the caller isn't told.
        /// </summary>
        private void SetStrValue(string paramName, string newValue)
        {
            if (!isValidated)
            {
                Validation();
            }

            if (validationSuccessed)
            {
                OFXStringParameter param = (OFXStringParameter)_effectOfx.FindParameterByName(paramName);
                param.Value = newValue;
                isValidated = true;
            } //else failure.
        } //set.

        /// <summary>
        /// The effect's value is returned whenever validation succeeded, even if it is empty;
        /// defaultVal is used only when validation failed.
        /// </summary>
        private string GetStrValue(string paramName, string defaultVal = "")
        {
            if (!isValidated)
            {
                Validation();
            }
            if (validationSuccessed)
            {
                OFXStringParameter param =(OFXStringParameter)_effectOfx.FindParameterByName(paramName);
                isValidated = true;
                return param.Value;
            } //else failure.
            return defaultVal;
        } ///GetStrValue

        /// <summary>
        /// Unlike GetPValue, this writer tolerates a null effect, and it uses an as-cast so a
        /// missing or non-double parameter doesn't throw. Such a parameter disables the panel
        /// through SetEnabled(false) and logs to the console. Any other exception is logged and
        /// swallowed, so the handlers calling this keep going.
        /// </summary>
        private void SetPValue(string paramName, double newValue)
        {
            if (!isValidated)
            {
                Validation();
            }

            if (validationSuccessed)
            {
                try
                {
                    if (_effectOfx == null)
                    {
                        return;
                    }
                    
                    OFXDoubleParameter param = _effectOfx.FindParameterByName(paramName) as OFXDoubleParameter;
                    if (param != null)
                    {
                        param.Value = newValue;
                        isValidated = true;
                    }
                    else
                    {
                        SetEnabled(false);
                        Console.WriteLine("Error: Parameter not found.");
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                
            } //else failure.
        } //end set

        //It has a default value entry.
        private double GetPValue(string paramName, double defaultVal = 0.0)
        {
            // A parameter that exists returns its stored value, so defaultVal only matters when
            // validation failed. The direct cast means the name must refer to a double parameter.
            if (!isValidated)
            {
                Validation();
            }
            if (validationSuccessed)
            {
                OFXDoubleParameter param = (OFXDoubleParameter)_effectOfx.FindParameterByName(paramName);
                isValidated = true;
                return param.Value;
            } //else failure.
            return defaultVal;
        }

        /// <summary>
        /// Because RGBTriple is declared without new and returned after its three fields are
        /// assigned, it must be a struct with R, G and B as its fields to assign. The caller gets a
        /// copy of the wheel's channel values.
        /// </summary>
        private RGBTriple GetWheelRGBValues(ColorGradingColorWheel wheel)
        {
            RGBTriple myValue;
            myValue.R = wheel.R_CurrentValue;
            myValue.G = wheel.G_CurrentValue;
            myValue.B = wheel.B_CurrentValue;
            return myValue;
        } //wheel r,g,b values.

        /// <summary>
        /// Writes channels, thumb translation and the wheel's own Y slider, then calls
        /// UpdateSliderThumb so the thumb matches the new values. The reset path always passes u =
        /// v = 0.
        /// </summary>
        private void SetValues_ColorWheel(ColorGradingColorWheel wheel, float r, float g, float b, float u, float v, float y)
        {
            wheel.R_CurrentValue = r;
            wheel.G_CurrentValue = g;
            wheel.B_CurrentValue = b;
            wheel.m_ColorWheelThumbTranslation.X = u;
            wheel.m_ColorWheelThumbTranslation.Y = v;
            wheel.m_ColorWheelSlider.SliderCurrentValue = y;
            wheel.UpdateSliderThumb();
        }//different parameters for these wheels. 

        /// <summary>
        /// Parameter names are the prefix plus a channel suffix, e.g. "Gamma" reads Gamma_R,
        /// Gamma_G, Gamma_B, Gamma_U, Gamma_V and Gamma_Y. useDefaultOne only changes the fallback
        /// for R, G, B and Y; U and V always fall back to 0.0.
        /// </summary>
        private void SetValuesFromPlugin_ColorWheel(ColorGradingColorWheel wheel, string paramPrefix, bool useDefaultOne = false)
        {
            wheel.R_CurrentValue        = (float) GetPValue( paramPrefix + "_R", (useDefaultOne ? 1.0 : 0.0) );
            wheel.G_CurrentValue        = (float) GetPValue( paramPrefix + "_G", (useDefaultOne ? 1.0 : 0.0) );
            wheel.B_CurrentValue        = (float) GetPValue( paramPrefix + "_B",  (useDefaultOne ? 1.0 : 0.0) );
            wheel.m_ColorWheelThumbTranslation.X     = (float) GetPValue( paramPrefix + "_U", 0.0 );
            wheel.m_ColorWheelThumbTranslation.Y     = (float) GetPValue( paramPrefix + "_V", 0.0 );
            wheel.m_ColorWheelSlider.SliderCurrentValue = (float) GetPValue( paramPrefix + "_Y", (useDefaultOne ? 1.0 : 0.0) );
            wheel.UpdateSliderThumb();
        }

        //Color wheel + 
        private void Handle_WheelRGB_ValueChanged(ColorGradingColorWheel wheel, string sLabel, object ctlR, object ctlG, object ctlB )
        {
            // Returns during UpdateControlValues so loading the wheels doesn't write values back.
            // Only R, G, B and the thumb's U and V are written here; Y goes through the separate Y
            // handlers. The three control arguments must be ColorGradingVerticalSlider instances,
            // or the casts below throw.
            if(fBlockExtrainiousUpdateEvents)
            {
                return;
            }
            RGBTriple myValue    = GetWheelRGBValues(wheel);
            //ThumbTranslation related.
            double myThumbX      = wheel.m_ColorWheelThumbTranslation.X;
            double myThumbY      = wheel.m_ColorWheelThumbTranslation.Y;
            //Assigning the latest value.
            SetPValue(sLabel + "_R", myValue.R);
            SetPValue(sLabel + "_G", myValue.G);
            SetPValue(sLabel + "_B", myValue.B);
            SetPValue(sLabel + "_U", myThumbX);
            SetPValue(sLabel + "_V", myThumbY);

            // fBypassInternalUpdate is held only while the three sliders take the wheel's channel
            // values, so slider change logic can tell these writes apart from user drags.
            fBypassInternalUpdate = true;
            ((ColorGradingVerticalSlider) ctlR).VerticalSliderCurrentValue = (float) myValue.R;
            ((ColorGradingVerticalSlider) ctlG).VerticalSliderCurrentValue = (float) myValue.G;
            ((ColorGradingVerticalSlider) ctlB).VerticalSliderCurrentValue = (float) myValue.B;
            fBypassInternalUpdate = false;
        }

        //Lift
        private void m_WheelLift_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            // The label becomes the parameter prefix, so it must match the prefix
            // UpdateControlValues reads for this wheel.
            Handle_WheelRGB_ValueChanged(ColorWheel_Lift, "Lift", m_LiftRed, m_LiftGreen, m_LiftBlue);
        }

        //Gamma
        private void m_WheelGamma_RGBValueChanged(object sender, RoutedEventArgs e)
        { 
            // Gamma uses the "Gamma" prefix and the three gamma channel sliders.
            Handle_WheelRGB_ValueChanged(ColorWheel_Gamma, "Gamma", m_GammaRed, m_GammaGreen, m_GammaBlue);
        }

        //Gain
        private void m_WheelGain_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            // Gain uses the "Gain" prefix and the three gain channel sliders.
            Handle_WheelRGB_ValueChanged(ColorWheel_Gain, "Gain", m_GainRed, m_GainGreen, m_GainBlue);
        }

        //Offset
        private void m_WheelOffset_RGBValueChanged(object sender, RoutedEventArgs e)
        {
            // Offset here is the primary-wheel offset; the log wheel's offset sliders are separate
            // controls.
            Handle_WheelRGB_ValueChanged(ColorWheel_Offset, "Offset", m_OffsetRed, m_OffsetGreen, m_OffsetBlue);
        }

        private void m_WheelLift_YValueChanged(object sender, RoutedEventArgs e)
        {
            // Skipped during a refresh, because UpdateControlValues copies Y into the yaw sliders
            // itself.
            if(fBlockExtrainiousUpdateEvents)
            {
                return;
            }

            if((m_LiftYaw != null))
            {
                // SetCurrentValue changes the dependency property without replacing any binding or
                // local value source on the slider. If the yaw slider is null the sync is skipped,
                // but Lift_Y is still written.
                m_LiftYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, ColorWheel_Lift.Y_CurrentValue);
            }
            SetPValue("Lift_Y", ColorWheel_Lift.Y_CurrentValue);
        } //end function.

        private void m_LiftYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Reverse direction: a yaw slider change drives the wheel's own slider. This handler
            // doesn't check the block flag.
            ColorWheel_Lift.m_ColorWheelSlider.SliderCurrentValue = m_LiftYaw.VerticalSliderCurrentValue;
        } //end function.

        /// <summary>
        /// Same pattern as Lift: syncs the Gamma yaw slider, then writes Gamma_Y.
        /// </summary>
        private void m_WheelGamma_YValueChanged(object sender, RoutedEventArgs e)
        {
            if(fBlockExtrainiousUpdateEvents)
            {
                return;
            }
            if((m_GammaYaw != null))
            {
                m_GammaYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, ColorWheel_Gamma.Y_CurrentValue);
            }
            SetPValue("Gamma_Y", ColorWheel_Gamma.Y_CurrentValue);
        } //end function.

        /// <summary>
        /// Copies the Gamma yaw slider back onto the gamma wheel's slider.
        /// </summary>
        private void m_GammaYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            ColorWheel_Gamma.m_ColorWheelSlider.SliderCurrentValue = m_GammaYaw.VerticalSliderCurrentValue;
        } //for gamma.

        /// <summary>
        /// Same pattern for Gain: the yaw slider is synced first, then Gain_Y is written to the
        /// effect.
        /// </summary>
        private void m_WheelGain_YValueChanged(object sender, RoutedEventArgs e)
        {
            if(fBlockExtrainiousUpdateEvents)
            {
                return;
            }
            if((m_GainYaw != null))
            {
                m_GainYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, ColorWheel_Gain.Y_CurrentValue);
            }
            SetPValue("Gain_Y", ColorWheel_Gain.Y_CurrentValue);
        } //and for gain.

        /// <summary>
        /// Copies the Gain yaw slider back onto the gain wheel's slider.
        /// </summary>
        private void m_GainYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            ColorWheel_Gain.m_ColorWheelSlider.SliderCurrentValue = m_GainYaw.VerticalSliderCurrentValue;
        } //for gain.

        /// <summary>
        /// Same pattern for Offset; the write uses the "Offset_Y" parameter name.
        /// </summary>
        private void m_WheelOffset_YValueChanged(object sender, RoutedEventArgs e)
        {
            if(fBlockExtrainiousUpdateEvents)
            {
                return;
            }
            if((m_OffsetYaw != null))
            {
                m_OffsetYaw.SetCurrentValue(ColorGradingVerticalSlider.VerticalCurrentValueProperty, ColorWheel_Offset.Y_CurrentValue);
            }
            SetPValue("Offset_Y", ColorWheel_Offset.Y_CurrentValue);
        } //and for offset.

        /// <summary>
        /// Copies the Offset yaw slider back onto the offset wheel's slider, completing the two-way
        /// link.
        /// </summary>
        private void m_OffsetYaw_ValueChanged(object sender, RoutedEventArgs e)
        {
            ColorWheel_Offset.m_ColorWheelSlider.SliderCurrentValue = m_OffsetYaw.VerticalSliderCurrentValue;
        } //for offset.

    } //end partial.
}//clse all or almost.

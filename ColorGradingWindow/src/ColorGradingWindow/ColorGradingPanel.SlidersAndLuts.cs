/*
 * Event handlers that carry edits from the color grading panel's sliders, check boxes, combo
 * boxes, file dialogs and curve menu items over to named effect parameters, either through
 * SetPValue or by looking a parameter up with FindParameterByName and assigning its Value. Most
 * handlers return at once while fBlockExtrainiousUpdateEvents is set, so changing a control from
 * code does not write the parameter back. Undo grouping uses shared state: StartUndoBlock and
 * EndUndoBlock bracket each user action, and useUndoBlock is cleared around nested control changes
 * so the check box handlers do not open a block of their own. Two LUT slots run in parallel, the
 * camera LUT on parameters ending in _0 and the look LUT on those ending in _1. Several paths call
 * Validation() first and then read validationSuccessed before touching parameters.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Windows.Media;
using CalsaVel.Vegas;

namespace ColorGradingWindow
{
    public partial class ColorGradingPanel : UserControl
    {
        /// <summary>
        /// Writes the saturation slider's value to SaturationAdjust; the same guard-then-SetPValue
        /// shape repeats in every single-value slider handler below.
        /// </summary>
        private void m_Saturation_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_Saturation.SliderCurrentValue;
            SetPValue("SaturationAdjust", fValue);
        }

        private void m_ExposureLn_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_ExposureLn.SliderCurrentValue;

            SetPValue("ExposureLnAdjust", fValue);
        }

        /// <summary>
        /// Writes 0.0 to ExposureAdjust, a different parameter from the ExposureLnAdjust written by
        /// the slider above, and does so without checking fBlockExtrainiousUpdateEvents.
        /// </summary>
        private void OldExposure_Reset(object sender, System.Windows.RoutedEventArgs e)
        {
            SetPValue("ExposureAdjust", 0.0);
        }

        private void m_Brightness_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_Brightness.SliderCurrentValue;
            SetPValue("BrightnessAdjust", fValue);
        }

        private void m_Contrast_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_Contrast.SliderCurrentValue;
            SetPValue("ContrastAdjust", fValue);
        }

        /// <summary>
        /// Writes the contrast center slider to ContrastCtrAdjust, kept apart from the
        /// ContrastAdjust amount written just above.
        /// </summary>
        private void m_ContrastCtr_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_ContrastCtr.SliderCurrentValue;
            SetPValue("ContrastCtrAdjust", fValue);
        }

        /// <summary>
        /// Writes one channel of a color wheel plus the wheel thumb's U and V position as three
        /// parameters under one undo step; the channel's first letter picks the parameter name.
        /// </summary>
        private void HandleAssociatedValueChange(ColorGradingColorWheel objWheelCtrl, float valNew, string strType, string strChannel)
        {
            // Both resource keys are passed through LRZ and joined to form the undo step's title,
            // for example "ColorWheel.Lift" and "ColorWheel.Red".
            string strTypeResStr = String.Format("ColorWheel.{0}", strType);
            string strChanneleResStr = String.Format("ColorWheel.{0}", strChannel);

            // For strType "Gamma" and strChannel "Blue" this builds "Gamma_B", "Gamma_U" and
            // "Gamma_V".
            string nameC = String.Format("{0}_{1}", strType, strChannel[0]);
            string nameU = String.Format("{0}_U", strType);
            string nameV = String.Format("{0}_V", strType);

            // The thumb is refreshed before its translation is read, so U and V below reflect the
            // channel value just stored on the wheel rather than the previous thumb position.
            objWheelCtrl.UpdateWheelThumbFromRGBvalues();
            float valNewWheelU = (float)objWheelCtrl.m_ColorWheelThumbTranslation.X;
            float valNewWheelV = (float)objWheelCtrl.m_ColorWheelThumbTranslation.Y;

            // A block is opened here only when none is already open, so a change made inside an
            // outer operation joins that operation's undo step, and only a block opened here is
            // closed at the end.
            bool ownBlock = _undoBlock == null;
            if (ownBlock)
                StartUndoBlock(LRZ(strTypeResStr) + LRZ(strChanneleResStr));

            SetPValue(nameC, valNew);
            SetPValue(nameU, valNewWheelU);
            SetPValue(nameV, valNewWheelV);

            if (ownBlock)
                EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Each of the twelve lift, gamma, gain and offset channel handlers follows this shape, and
        /// they also skip work before the control is loaded or while fBypassInternalUpdate is set.
        /// </summary>
        private void m_LiftRed_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            // The wheel's channel value is assigned before the call because
            // HandleAssociatedValueChange refreshes the thumb and then passes that same
            // R_CurrentValue on as the new parameter value.
            ColorWheel_Lift.R_CurrentValue = m_LiftRed.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Lift, ColorWheel_Lift.R_CurrentValue, "Lift", "Red");
        }
        private void m_LiftGreen_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Lift.G_CurrentValue = m_LiftGreen.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Lift, ColorWheel_Lift.G_CurrentValue, "Lift", "Green");
        }
        private void m_LiftBlue_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Lift.B_CurrentValue = m_LiftBlue.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Lift, ColorWheel_Lift.B_CurrentValue, "Lift", "Blue");
        }
        private void m_GammaRed_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Gamma.R_CurrentValue = m_GammaRed.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Gamma, ColorWheel_Gamma.R_CurrentValue, "Gamma", "Red");

        }
        private void m_GammaGreen_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Gamma.G_CurrentValue = m_GammaGreen.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Gamma, ColorWheel_Gamma.G_CurrentValue, "Gamma", "Green");
        }
        private void m_GammaBlue_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Gamma.B_CurrentValue = m_GammaBlue.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Gamma, ColorWheel_Gamma.B_CurrentValue, "Gamma", "Blue");
        }
        private void m_GainRed_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Gain.R_CurrentValue = m_GainRed.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Gain, ColorWheel_Gain.R_CurrentValue, "Gain", "Red");
        }
        private void m_GainGreen_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Gain.G_CurrentValue = m_GainGreen.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Gain, ColorWheel_Gain.G_CurrentValue, "Gain", "Green");
        }
        private void m_GainBlue_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Gain.B_CurrentValue = m_GainBlue.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Gain, ColorWheel_Gain.B_CurrentValue, "Gain", "Blue");
        }
        private void m_OffsetRed_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Offset.R_CurrentValue = m_OffsetRed.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Offset, ColorWheel_Offset.R_CurrentValue, "Offset", "Red");
        }

        private void m_OffsetGreen_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Offset.G_CurrentValue = m_OffsetGreen.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Offset, ColorWheel_Offset.G_CurrentValue, "Offset", "Green");
        }

        private void m_OffsetBlue_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsLoaded || fBypassInternalUpdate || fBlockExtrainiousUpdateEvents) return;

            ColorWheel_Offset.B_CurrentValue = m_OffsetBlue.VerticalSliderCurrentValue;
            HandleAssociatedValueChange(ColorWheel_Offset, ColorWheel_Offset.B_CurrentValue, "Offset", "Blue");
        }

        /// <summary>
        /// Writes HueAdjust and then recolors the slider handle from the same value, which the
        /// multiplication below treats as a fraction of a full turn.
        /// </summary>
        private void m_Hue_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;
            double fValue = m_Hue.SliderCurrentValue;
            SetPValue("HueAdjust", fValue);

            // setting the hue slider handle colors ------

            double H = fValue * 360.0; // convert to degrees

            // set the color for inner handle edge
            Set_HSLResource(H, 0.5, 0.5, "SliderColorIn");

            // set color for outer handle edge
            Set_HSLResource(H, 1.0, 0, "SliderColorOut");
        }

        /// <summary>
        /// Builds an RGB color by sampling HSLToRgb at three hues a third of a turn apart and
        /// stores it in the control's Resources under resourceName, replacing any earlier color
        /// there. With H = 0, S = 1.0 and L = 0 the samples are at 120, 0 and 240 degrees, giving
        /// 1, 0 and 0, so the outer edge turns pure red; with S = L = 0.5 every sample is 0.5 and
        /// the byte cast truncates 127.5 to 127, a mid gray.
        /// </summary>
        private void Set_HSLResource(double H, double S, double L, string resourceName)
        {
            byte r = (byte)(HSLToRgb(H + 120, S, L) * 255);
            byte g = (byte)(HSLToRgb(H, S, L) * 255);
            byte b = (byte)(HSLToRgb(H - 120, S, L) * 255);
            Resources[resourceName] = System.Windows.Media.Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Returns a level that is S on the plateau from 60 up to 180 degrees, L from 240 degrees
        /// on, and ramps linearly between the two levels across 0 to 60 and 180 to 240. At H = 180
        /// with S = 1 and L = 0 the result is (240 - 180) / 60 = 1.
        /// </summary>
        private static double HSLToRgb(double H, double S, double L)
        {
            // Shifts by a single turn at most, which brings the H + 120 and H - 120 samples for H
            // between 0 and 360 back into range; -120 becomes 240, which takes the final return.
            if (H > 360.0)
                H -= 360.0;
            else if (H < 0.0)
                H += 360.0;

            // Rises from L at 0 degrees to S at 60 degrees; for example H = 30 with S = 1 and L =
            // 0 gives 0.5.
            if (H < 60.0)
                return L + (S - L) * H / 60.0;
            if (H < 180)
                return S;
            if (H < 240)
                return L + (S - L) * (240 - H) / 60.0;

            return L;
        }

        /// <summary>
        /// The four input and output level sliders each write one bound parameter: InMinAdjust,
        /// OutMinAdjust, InMaxAdjust and OutMaxAdjust.
        /// </summary>
        private void m_InputMin_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_InputMin.SliderCurrentValue;
            SetPValue("InMinAdjust", fValue);
        }

        private void m_OutputMin_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_OutputMin.SliderCurrentValue;
            SetPValue("OutMinAdjust", fValue);
        }
        private void m_InputMax_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_InputMax.SliderCurrentValue;
            SetPValue("InMaxAdjust", fValue);
        }
        private void m_OutputMax_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_OutputMax.SliderCurrentValue;
            SetPValue("OutMaxAdjust", fValue);
        }
        /// <summary>
        /// Writes SatAdjust, a separate parameter from the SaturationAdjust written by
        /// m_Saturation.
        /// </summary>
        private void m_Sat_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_Sat.SliderCurrentValue;
            SetPValue("SatAdjust", fValue);
        }
        /// <summary>
        /// The luminance slider feeds ValAdjust.
        /// </summary>
        private void m_Luminance_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            double fValue = m_Luminance.SliderCurrentValue;
            SetPValue("ValAdjust", fValue);
        }

        /// <summary>
        /// Sets the strength of the first LUT slot through LUTGain_0, read from the strength slider
        /// by name rather than from the sender.
        /// </summary>
        private void m_CameraLUT_Slider_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            var slide = sender as ColorGradingSlider;

            double fValue = m_CameraLUT_Strength.SliderCurrentValue;
            SetPValue("LUTGain_0", fValue);
        }

        /// <summary>
        /// When useUndoBlock is cleared by an outer operation, the parameter change is recorded
        /// inside that operation's undo block instead of a separate check box step.
        /// </summary>
        private void m_CameraLUT_CheckBox_UnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            if (useUndoBlock)
                StartUndoBlock(LRZ("ColorWheel.CheckBox"));
            CameraLUT_Unchecked();
            if (useUndoBlock)
                EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Writes the check box's current IsChecked state, passed through ConcreteBool, to
        /// LUTEnable_0; the Checked handler below writes the same parameter inline, so both
        /// directions leave the parameter matching the box.
        /// </summary>
        private void CameraLUT_Unchecked()
        {
            Validation();
            var m_CameraLUT_mode_param = (OFXBooleanParameter)_effectOfx.FindParameterByName("LUTEnable_0");
            m_CameraLUT_mode_param.Value = ConcreteBool(m_CameraLUT_CheckBox.IsChecked);
        }

        /// <summary>
        /// Unlike the Unchecked handler, this one calls Validation before opening the undo block
        /// and does not go through a helper.
        /// </summary>
        private void m_CameraLUT_CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            Validation();
            if (useUndoBlock)
                StartUndoBlock(LRZ("ColorWheel.CheckBox"));
            var m_CameraLUT_mode_param = (OFXBooleanParameter)_effectOfx.FindParameterByName("LUTEnable_0");
            m_CameraLUT_mode_param.Value = ConcreteBool(m_CameraLUT_CheckBox.IsChecked);
            if (useUndoBlock)
                EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Lets the user pick a LUT file for the camera slot, loads it, adds it to the preset list
        /// and selects and enables it, all inside one undo block.
        /// </summary>
        private void m_CameraLUT_BrowseButton_Click(object sender, System.EventArgs e)
        {
            Validation();
            // The block is opened before the dialog is shown, so it is open even if the user
            // cancels, and the matching EndUndoBlock runs on every path.
            StartUndoBlock(LRZ("ColorWheel.Browse"));
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Cube format (.cube)|*.cube|All files (*.*)|*.*";
            ofd.RestoreDirectory = true;
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no selection.
            var result = ofd.ShowDialog();
            if (result == true)
            {
                var _LUTFile_param = _effectOfx.FindParameterByName("LUTFilename_0") as OFXStringParameter;
                if (_LUTFile_param != null)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(ofd.FileName);

                        // GetLUT runs before anything is stored, so a file that cannot be loaded
                        // throws into the catch and leaves cameraLuts and LUTFilename_0 unchanged.
                        LUT lut = GetLUT(fi.FullName);
                        cameraLuts.Add(lut);
                        _LUTFile_param.Value = fi.FullName;
                        // Setting the preset selection can raise that combo box's SelectionChanged
                        // handler, which writes LUTFilename_0 from the LUT's path and checks the
                        // enable box as well.
                        m_CameraLUT_Preset_ComboBox.SelectedValue = lut;
                        m_CameraLUT_CheckBox.IsChecked = true;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message, "File access error");
                    }
                }
            }
            EndUndoBlock(closeIfFail: false);
        }
        /// <summary>
        /// Resets the camera LUT slot under one undo step titled with the panel's camera LUT
        /// heading; useUndoBlock is off while CameraLUT_Reset runs so the check box change is
        /// folded into this step.
        /// </summary>
        private void m_CameraLUT_ResetButton_Click(object sender, System.EventArgs e)
        {
            StartUndoBlock(LRZ("ColorWheel.Reset: " + m_CameraLUT_Title.Content));
            useUndoBlock = false;
            CameraLUT_Reset();
            useUndoBlock = true;
            EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Clears the LUT file parameter, disables the slot, sets strength back to 1 and returns
        /// both combo boxes to their first entry; each control assignment may raise that control's
        /// own change handler.
        /// </summary>
        private void CameraLUT_Reset()
        {
            var _LUTFile_param = _effectOfx.FindParameterByName("LUTFilename_0") as OFXStringParameter;
            if (_LUTFile_param != null)
                _LUTFile_param.Value = "";
            m_CameraLUT_CheckBox.IsChecked = false;
            // Assigning the slider can raise its ValueChanged handler, which writes 1 to
            // LUTGain_0.
            m_CameraLUT_Strength.SliderCurrentValue = 1;
            m_CameraLUT_ComboBox.SelectedIndex = 0;
            m_CameraLUT_Preset_ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Applies a camera LUT chosen from the preset list: entry 0 disables the slot and clears
        /// the name box, any other entry points LUTFilename_0 at the LUT's file and enables the
        /// slot.
        /// </summary>
        private void m_CameraLUT_Preset_ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            int i = m_CameraLUT_Preset_ComboBox.SelectedIndex;

            // Index 0 is handled before the cast below, so the first entry is never treated as a
            // LUT object.
            if (i == 0)
            {
                StartUndoBlock(m_CameraLUT_Preset.Content + ": " + m_CameraLUT_Preset_ComboBox.SelectedItem);
                useUndoBlock = false; // to avoid backing to another lut by applying the 'nothing selected option'
                m_CameraLUT_CheckBox.IsChecked = false;
                m_CameraLUT_TextBox.Text = "";
                useUndoBlock = true;
                EndUndoBlock(closeIfFail: false);
                return;
            }
            // Items past index 0 are expected to be LUT objects; a null item skips the whole
            // update.
            LUT lut = (LUT)m_CameraLUT_Preset_ComboBox.SelectedItem;

            if (lut != null)
            {
                Validation();
                if (validationSuccessed)
                {
                    StartUndoBlock(m_CameraLUT_Preset.Content + ": " + lut.Name);
                    var _LUTFile_param = _effectOfx.FindParameterByName("LUTFilename_0") as OFXStringParameter;
                    // The file parameter keeps its old value when the preset's file is missing,
                    // yet the name box and the enable check box are still updated.
                    if (File.Exists(lut.Path))
                        _LUTFile_param.Value = lut.Path;
                    m_CameraLUT_TextBox.Text = lut.Name;
                    useUndoBlock = false; // to avoid doing an undo block creating another CheckBox undo block
                    m_CameraLUT_CheckBox.IsChecked = true;
                    useUndoBlock = true;
                    EndUndoBlock(closeIfFail: false);
                }
            }
        }

        /// <summary>
        /// Records an interpolation change for the camera LUT; when a previous item was deselected,
        /// the undo title is the label text followed by that previous item's content.
        /// </summary>
        private void m_CameraLUT_ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            string undoName = LRZ("ColorWheel.Interpolation");
            // RemovedItems is empty on the first selection, so the default title from LRZ is kept;
            // otherwise each removed item must be a ContentControl for the cast to succeed.
            if (e.RemovedItems.Count > 0) undoName = m_CameraLUT_Label2.Content.ToString() + " " + ((ContentControl)e.RemovedItems[0]).Content.ToString();
            Validation();
            StartUndoBlock(undoName);
            CameraLUT_Selection();
            EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Same flow as the camera preset handler, but for the look slot: it writes LUTFilename_1
        /// and drives the look LUT check box and name box.
        /// </summary>
        private void m_LookLUT_Preset_ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            int i = m_LookLUT_Preset_ComboBox.SelectedIndex;

            if (i == 0)
            {
                StartUndoBlock(m_LookLUT_Preset.Content + ": " + m_LookLUT_Preset_ComboBox.SelectedItem);
                useUndoBlock = false; // to avoid backing to another lut by applying the 'nothing selected option'
                m_LookLUT_CheckBox.IsChecked = false;
                m_LookLUT_TextBox.Text = "";
                useUndoBlock = true;
                EndUndoBlock(closeIfFail: false);
                return;
            }
            LUT lut = (LUT)m_LookLUT_Preset_ComboBox.SelectedItem;

            if (lut != null)
            {
                Validation();
                if (validationSuccessed)
                {
                    StartUndoBlock(m_LookLUT_Preset.Content + ": " + lut.Name);
                    var _LUTFile_param = _effectOfx.FindParameterByName("LUTFilename_1") as OFXStringParameter;
                    if (File.Exists(lut.Path))
                        _LUTFile_param.Value = lut.Path;
                    m_LookLUT_TextBox.Text = lut.Name;
                    useUndoBlock = false; // to avoid doing an undo block creating another CheckBox undo block
                    m_LookLUT_CheckBox.IsChecked = true;
                    useUndoBlock = true;
                    EndUndoBlock(closeIfFail: false);
                }
            }
        }

        /// <summary>
        /// Look LUT counterpart of the camera interpolation handler, titled from m_LookLUT_Label2
        /// and applied through LookLUT_Selection.
        /// </summary>
        private void m_LookLUT_ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            string undoName = LRZ("ColorWheel.Interpolation");
            if (e.RemovedItems.Count > 0) undoName = m_LookLUT_Label2.Content.ToString() + " " + ((ContentControl)e.RemovedItems[0]).Content.ToString();
            Validation();
            StartUndoBlock(undoName);
            LookLUT_Selection();
            EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Copies the camera interpolation combo box's position into LUTInterpolation_0, but only
        /// when an effect is attached, an item is selected and the last validation succeeded.
        /// </summary>
        private void CameraLUT_Selection()
        {
            if (_effectOfx == null) return;

            if (m_CameraLUT_ComboBox.SelectedIndex >= 0)
            {
                var selIndex = m_CameraLUT_ComboBox.SelectedIndex;

                if (validationSuccessed)
                {
                    var _LUTInterpolation = (OFXChoiceParameter)_effectOfx.FindParameterByName("LUTInterpolation_0");
                    // The combo box index is used directly as an index into the parameter's
                    // Choices, so both lists must have the same order; index 2 selects the third
                    // choice.
                    _LUTInterpolation.Value = _LUTInterpolation.Choices[selIndex];
                }
            }
        }

        /// <summary>
        /// Mirrors CameraLUT_Selection for the look slot, writing LUTInterpolation_1 from
        /// m_LookLUT_ComboBox.
        /// </summary>
        private void LookLUT_Selection()
        {
            if (_effectOfx == null) return;

            if (m_LookLUT_ComboBox.SelectedIndex >= 0)
            {
                var selIndex = m_LookLUT_ComboBox.SelectedIndex;

                if (validationSuccessed)
                {
                    var _LUTInterpolation = (OFXChoiceParameter)_effectOfx.FindParameterByName("LUTInterpolation_1");
                    _LUTInterpolation.Value = _LUTInterpolation.Choices[selIndex];
                }
            }
        }

        /// <summary>
        /// Sets the look LUT strength through LUTGain_1.
        /// </summary>
        private void m_LookLUT_Slider_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            var slide = sender as ColorGradingSlider;
            double fValue = m_LookLUT_Strength.SliderCurrentValue;
            SetPValue("LUTGain_1", fValue);
        }

        /// <summary>
        /// Runs Validation before opening the optional undo block, then writes the box state to
        /// LUTEnable_1 through LUT_Unchecked.
        /// </summary>
        private void m_LookLUT_CheckBox_UnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            Validation();
            if (useUndoBlock)
                StartUndoBlock(LRZ("ColorWheel.CheckBox"));
            LUT_Unchecked();
            if (useUndoBlock)
                EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Shared by the look LUT Unchecked path; the Checked handler below writes LUTEnable_1 the
        /// same way inline.
        /// </summary>
        private void LUT_Unchecked()
        {
            var m_LookLUT_mode_param = (OFXBooleanParameter)_effectOfx.FindParameterByName("LUTEnable_1");
            m_LookLUT_mode_param.Value = ConcreteBool(m_LookLUT_CheckBox.IsChecked);
        }

        private void m_LookLUT_CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            Validation();
            if (useUndoBlock)
                StartUndoBlock(LRZ("ColorWheel.CheckBox"));
            var m_LookLUT_mode_param = (OFXBooleanParameter)_effectOfx.FindParameterByName("LUTEnable_1");
            m_LookLUT_mode_param.Value = ConcreteBool(m_LookLUT_CheckBox.IsChecked);
            if (useUndoBlock)
                EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// The threshold line option is stored as a host preference and the scopes are told the new
        /// state; the Checked handler below does the same with true.
        /// </summary>
        private void LogColorWheel_ShowThresholdLines_UnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            m_vegas.SetPreference(TPreferenceBOOLType.LogWheelShowThresholdLines, false);
            NotifyScopes(false);
        }
        private void LogColorWheel_ShowThresholdLines_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fBlockExtrainiousUpdateEvents) return;

            m_vegas.SetPreference(TPreferenceBOOLType.LogWheelShowThresholdLines, true);
            NotifyScopes(true);
        }
        /// <summary>
        /// Look slot counterpart of the camera browse handler: the chosen file is loaded, added to
        /// lookLuts, written to LUTFilename_1, selected in the look preset list and enabled.
        /// </summary>
        private void m_LookLUT_BrowseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Validation();
            StartUndoBlock(LRZ("ColorWheel.Browse"));

            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Cube format (.cube)|*.cube|All files (*.*)|*.*";
            ofd.RestoreDirectory = true;
            var result = ofd.ShowDialog();
            if (result == true)
            {
                var _LUTFile_param = _effectOfx.FindParameterByName("LUTFilename_1") as OFXStringParameter;
                if (_LUTFile_param != null)
                {
                    try{
                        FileInfo fi = new FileInfo(ofd.FileName);
                        LUT lut = GetLUT(fi.FullName);
                        lookLuts.Add(lut);
                        _LUTFile_param.Value = fi.FullName;
                        m_LookLUT_Preset_ComboBox.SelectedValue = lut;
                        m_LookLUT_CheckBox.IsChecked = true;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message, "File access error");
                    }
                }
            }
            EndUndoBlock(closeIfFail: false);
        }
        /// <summary>
        /// Resets the look LUT slot under one undo step, with useUndoBlock off so the check box
        /// change joins it.
        /// </summary>
        private void m_LookLUT_ResetButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Validation();
            StartUndoBlock(LRZ("ColorWheel.Reset:" + m_LookLUT_Title.Content));
            useUndoBlock = false;
            LookLUT_Reset();
            useUndoBlock = true;
            EndUndoBlock(closeIfFail: false);
        }

        /// <summary>
        /// Clears the name box and LUTFilename_1, sets strength to 1, disables the slot and returns
        /// both combo boxes to their first entry; as with the camera reset, each assignment may
        /// raise that control's handler.
        /// </summary>
        private void LookLUT_Reset()
        {
            m_LookLUT_TextBox.Text = "";
            var _LUTFile_param = _effectOfx.FindParameterByName("LUTFilename_1") as OFXStringParameter;
            if (_LUTFile_param != null)
                _LUTFile_param.Value = "";
            m_LookLUT_Strength.SliderCurrentValue = 1;
            m_LookLUT_CheckBox.IsChecked = false;
            m_LookLUT_ComboBox.SelectedIndex = 0;
            m_LookLUT_Preset_ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows a .cube file dialog, copies the chosen path into the given text box and into the
        /// string parameter named ofxParamID, and returns the dialog result.
        /// </summary>
        System.Nullable<bool> Handle_LUTFile_Browse(string ofxParamID, System.Windows.Controls.TextBox uiTextBoxCtrl)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Cube format (.cube)|*.cube";
            var result = ofd.ShowDialog();
            if (result == true)
            {
                uiTextBoxCtrl.Text = ofd.FileName;

                // When no string parameter has that name the text box has already been updated,
                // but the returned result is turned to false.
                var strFileName_param = _effectOfx.FindParameterByName(ofxParamID) as OFXStringParameter;
                if (strFileName_param != null)
                {
                    strFileName_param.Value = ofd.FileName;
                }
                else
                    result = false;
            }

            return result;
        }

        /// <summary>
        /// Shows the edit points for the curve named by the menu item, refreshes the curve
        /// components from them and raises that curve's Z index; nothing happens when m_Curves is
        /// null.
        /// </summary>
        private void ColorCurve_CheckBox_Check(object sender, System.Windows.RoutedEventArgs e)
        {
            var checkBox = sender as MenuItem;
            if (checkBox == null) return;

            if (m_Curves != null)
            {
                // Menu item names select the channel: RGB, R, G or B; any other name is ignored.
                switch (checkBox.Name)
                {
                    case "m_CheckBox_RGB":
                        ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_RGB);
                        m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_RGB);
                        m_Curves.IncreaseZIndex(m_Curves.m_ColorCurve_RGB);
                        break;
                    case "m_CheckBox_R":
                        ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_R);
                        m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_R);
                        m_Curves.IncreaseZIndex(m_Curves.m_ColorCurve_R);
                        break;
                    case "m_CheckBox_G":
                        ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_G);
                        m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_G);
                        m_Curves.IncreaseZIndex(m_Curves.m_ColorCurve_G);
                        break;
                    case "m_CheckBox_B":
                        ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_B);
                        m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_B);
                        m_Curves.IncreaseZIndex(m_Curves.m_ColorCurve_B);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Hides every edit point of the curve named by the menu item; unlike the check handler, it
        /// runs whether or not m_Curves exists.
        /// </summary>
        private void ColorCurve_CheckBox_Uncheck(object sender, System.Windows.RoutedEventArgs e)
        {
            var checkBox = sender as MenuItem;
            if (checkBox == null) return;

            switch (checkBox.Name)
            {
                case "m_CheckBox_RGB":
                    foreach (var pt in ColorGradingColorCurve.points_RGB)
                        pt.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case "m_CheckBox_R":
                    foreach (var pt in ColorGradingColorCurve.points_R)
                        pt.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case "m_CheckBox_G":
                    foreach (var pt in ColorGradingColorCurve.points_G)
                        pt.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case "m_CheckBox_B":
                    foreach (var pt in ColorGradingColorCurve.points_B)
                        pt.Visibility = System.Windows.Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets the curves under an undo step titled from the RGB curve label, but only if
        /// validation succeeds.
        /// </summary>
        public void ColorCurvesReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Validation();
            if (validationSuccessed)
            {
                StartUndoBlock(LRZ("ColorWheel.Reset: " + m_Curves_RGB_Label.Content));
                Curves_Reset(true, false);
                EndUndoBlock(closeIfFail: false);
            }
        }
    }
}

/*
 * Drives the curves page of the color grading panel and its toolbar actions. Each curve (RGB, R,
 * G, B) is an observable list of edit points whose first and last entries are never removed.
 * CommandToCoordinatesConvertor turns a colon-separated curve string into canvas positions, and
 * the *_Command_CollectionChanged handlers write a finished string back to the effect as Curve_Y,
 * Curve_R, Curve_G or Curve_B inside an undo block. The auto-mode menu either asks the effect to
 * compute curves and reads them back, or applies the curve strings stored on the chosen menu item.
 * The rest dispatches reset, bypass, Bezier mask, broadcast colors and LUT export by the current
 * FX level (event, track, media or bus track).
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using CalsaVel.Vegas;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Windows.Shapes;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System.Collections.ObjectModel;
using System.Globalization;
namespace ColorGradingWindow
{
	public partial class ColorGradingPanel : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Puts all four curves back to two end points, checks only the first auto-mode menu item
		/// and makes it the selected mode, and shows the RGB edit points. The R, G and B checkboxes
		/// follow isExtendedCurvesView, while RGB is always checked.
		/// </summary>
		private void Curves_Reset(bool skipUndoBlock = false, bool needLoad = false)
		{
			Reset_RGB_Curve(skipUndoBlock, needLoad);
			Reset_R_Curve(skipUndoBlock, needLoad);
			Reset_G_Curve(skipUndoBlock, needLoad);
			Reset_B_Curve(skipUndoBlock, needLoad);
			foreach (AutoModeMenuItem autoModeMenuItem in m_Menu.Items)
			{
				autoModeMenuItem.IsChecked = false;
				autoModeMenuItem.ImageSource = null;
			}
			AutoModeMenuItem item = m_Menu.Items[0] as AutoModeMenuItem;
			selectedMode = item.Mode;
			item.IsChecked = true;
			m_CheckBox_R.IsChecked = isExtendedCurvesView;
			m_CheckBox_G.IsChecked = isExtendedCurvesView;
			m_CheckBox_B.IsChecked = isExtendedCurvesView;
			m_CheckBox_RGB.IsChecked = true;
			BringToFront(resetDefault: true);
		}

		/// <summary>
		/// The loop keeps removing index 1, from both the canvas and the list, until only the first
		/// and last points remain. (2,100) and (202,0) are where CommandToCoordinatesConvertor maps
		/// the normalized points (0,0) and (1,1).
		/// </summary>
		private void Reset_B_Curve(bool skipUndoBlock = false, bool needLoad = false)
		{
			while (ColorGradingColorCurve.points_B.Count > 2)
			{
				m_Curves.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_B[1]);
				ColorGradingColorCurve.points_B.RemoveAt(1);
			}
			ColorGradingColorCurve.points_B[0].m_CenterPointTranslation.X = 2.0;
			ColorGradingColorCurve.points_B[0].m_CenterPointTranslation.Y = 100.0;
			ColorGradingColorCurve.points_B[0].ResetTangentPoints(skipUndoBlock, needLoad);
			ColorGradingColorCurve.points_B[1].m_CenterPointTranslation.X = 202.0;
			ColorGradingColorCurve.points_B[1].m_CenterPointTranslation.Y = 0.0;
			ColorGradingColorCurve.points_B[1].ResetTangentPoints(skipUndoBlock, needLoad);
		}

		/// <summary>
		/// Same as Reset_B_Curve, for the G point list.
		/// </summary>
		private void Reset_G_Curve(bool skipUndoBlock = false, bool needLoad = false)
		{
			while (ColorGradingColorCurve.points_G.Count > 2)
			{
				m_Curves.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_G[1]);
				ColorGradingColorCurve.points_G.RemoveAt(1);
			}
			ColorGradingColorCurve.points_G[0].m_CenterPointTranslation.X = 2.0;
			ColorGradingColorCurve.points_G[0].m_CenterPointTranslation.Y = 100.0;
			ColorGradingColorCurve.points_G[0].ResetTangentPoints(skipUndoBlock, needLoad);
			ColorGradingColorCurve.points_G[1].m_CenterPointTranslation.X = 202.0;
			ColorGradingColorCurve.points_G[1].m_CenterPointTranslation.Y = 0.0;
			ColorGradingColorCurve.points_G[1].ResetTangentPoints(skipUndoBlock, needLoad);
		}

		/// <summary>
		/// Same as Reset_B_Curve, for the R point list.
		/// </summary>
		private void Reset_R_Curve(bool skipUndoBlock = false, bool needLoad = false)
		{
			while (ColorGradingColorCurve.points_R.Count > 2)
			{
				m_Curves.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_R[1]);
				ColorGradingColorCurve.points_R.RemoveAt(1);
			}
			ColorGradingColorCurve.points_R[0].m_CenterPointTranslation.X = 2.0;
			ColorGradingColorCurve.points_R[0].m_CenterPointTranslation.Y = 100.0;
			ColorGradingColorCurve.points_R[0].ResetTangentPoints(skipUndoBlock, needLoad);
			ColorGradingColorCurve.points_R[1].m_CenterPointTranslation.X = 202.0;
			ColorGradingColorCurve.points_R[1].m_CenterPointTranslation.Y = 0.0;
			ColorGradingColorCurve.points_R[1].ResetTangentPoints(skipUndoBlock, needLoad);
		}

		/// <summary>
		/// Same as Reset_B_Curve, for the RGB point list.
		/// </summary>
		private void Reset_RGB_Curve(bool skipUndoBlock = false, bool needLoad = false)
		{
			while (ColorGradingColorCurve.points_RGB.Count > 2)
			{
				m_Curves.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_RGB[1]);
				ColorGradingColorCurve.points_RGB.RemoveAt(1);
			}
			ColorGradingColorCurve.points_RGB[0].m_CenterPointTranslation.X = 2.0;
			ColorGradingColorCurve.points_RGB[0].m_CenterPointTranslation.Y = 100.0;
			ColorGradingColorCurve.points_RGB[0].ResetTangentPoints(skipUndoBlock, needLoad);
			ColorGradingColorCurve.points_RGB[1].m_CenterPointTranslation.X = 202.0;
			ColorGradingColorCurve.points_RGB[1].m_CenterPointTranslation.Y = 0.0;
			ColorGradingColorCurve.points_RGB[1].ResetTangentPoints(skipUndoBlock, needLoad);
		}

		/// <summary>
		/// Checks only the clicked menu item, records its mode in selectedMode, and runs the
		/// calculation straight away with that item as sender.
		/// </summary>
		public void ColorCurvesSelection_Click(object sender, EventArgs e)
		{
			if (sender is AutoModeMenuItem a)
			{
				selectedMode = a.Mode;
				foreach (AutoModeMenuItem item in m_Menu.Items)
				{
					if (item == a)
					{
						item.IsChecked = true;
					}
					else
					{
						item.IsChecked = false;
					}
				}
				ColorCurvesCalculate_Click(a, e);
			}
		}

		/// <summary>
		/// When the sender is not a menu item, falls back to the item whose Mode equals
		/// selectedMode. The item header, or "Calculate" when there is none, labels the undo block
		/// that wraps the whole change.
		/// </summary>
		public void ColorCurvesCalculate_Click(object sender, EventArgs e)
		{
			AutoModeMenuItem selectedMenuItem = sender as AutoModeMenuItem;
			if (selectedMenuItem == null)
			{
				selectedMenuItem = (from x in m_Menu.Items.Cast<AutoModeMenuItem>()
					where x.Mode == selectedMode
					select x).FirstOrDefault();
			}
			StartUndoBlock((selectedMenuItem != null) ? selectedMenuItem.Header.ToString() : "Calculate");
			// These three modes are computed by the effect itself. Every other mode uses the curve
			// strings stored on the menu item.
			if (selectedMode == AutoAdjust.RGB_AutoColorBalance || selectedMode == AutoAdjust.RGB_AutoColorLevels || selectedMode == AutoAdjust.Y_AutoContrast)
			{
				CalculateAutoMode(selectedMode);
			}
			else if (selectedMenuItem != null)
			{
				ApplyCurvePresets(selectedMenuItem.CurveY, selectedMenuItem.CurveR, selectedMenuItem.CurveG, selectedMenuItem.CurveB);
			}
			else
			{
				foreach (AutoModeMenuItem item in m_Menu.Items.OfType<AutoModeMenuItem>())
				{
					if (item == null || item.Mode != selectedMode)
					{
						break;
					}
					ApplyCurvePresets(item.CurveY, item.CurveR, item.CurveG, item.CurveB);
					break;
				}
			}
			// A channel checkbox is checked when its curve differs from the default. RGB is also
			// forced on when R, G and B are all default, so after a reset to defaults only RGB
			// stays checked.
			m_CheckBox_R.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_R);
			m_CheckBox_G.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_G);
			m_CheckBox_B.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_B);
			m_CheckBox_RGB.IsChecked = !ColorGradingColorCurve.IsDefaultCurve(ColorGradingColorCurve.points_RGB);
			m_CheckBox_RGB.IsChecked = ConcreteBool(m_CheckBox_RGB.IsChecked) || (!ConcreteBool(m_CheckBox_R.IsChecked) && !ConcreteBool(m_CheckBox_G.IsChecked) && !ConcreteBool(m_CheckBox_B.IsChecked));
			EndUndoBlock();
		}

		/// <summary>
		/// Maps the mode to the integer written to the AutoAdjust parameter: levels → 1, contrast →
		/// 2, balance → 3. Any other mode returns before validation.
		/// </summary>
		private void CalculateAutoMode(AutoAdjust mode)
		{
			int autoAdjust;
			switch (mode)
			{
			case AutoAdjust.Y_AutoContrast:
				autoAdjust = 2;
				break;
			case AutoAdjust.RGB_AutoColorBalance:
				autoAdjust = 3;
				break;
			default:
				if (mode == AutoAdjust.RGB_AutoColorLevels)
				{
					autoAdjust = 1;
					break;
				}
				return;
			}
			Validation();
			if (validationSuccessed)
			{
				isValidated = true;
				// After ParameterChanged, modes 1 and 3 read Curve_R/G/B back and load them into
				// the three color editors. Mode 2 loads Curve_Y into the RGB editor only.
				OFXIntegerParameter autoAdjustParameter = (OFXIntegerParameter)_effectOfx.FindParameterByName("AutoAdjust");
				autoAdjustParameter.Value = autoAdjust;
				autoAdjustParameter.ParameterChanged();
				if (autoAdjust == 1 || autoAdjust == 3)
				{
					string curveR = GetStrValue("Curve_R", "");
					string curveG = GetStrValue("Curve_G", "");
					string curveB = GetStrValue("Curve_B", "");
					CommandToCoordinatesConvertor(curveR, m_Curves.m_ColorCurve_R, ColorGradingColorCurve.points_R);
					CommandToCoordinatesConvertor(curveG, m_Curves.m_ColorCurve_G, ColorGradingColorCurve.points_G);
					CommandToCoordinatesConvertor(curveB, m_Curves.m_ColorCurve_B, ColorGradingColorCurve.points_B);
				}
				else if (autoAdjust == 2)
				{
					string curveY = GetStrValue("Curve_Y", "");
					CommandToCoordinatesConvertor(curveY, m_Curves.m_ColorCurve_RGB, ColorGradingColorCurve.points_RGB);
				}
				// The parameter is returned to 0 once the curves have been read back.
				autoAdjustParameter.Value = 0;
			}
		}

		/// <summary>
		/// A non-empty curveY takes priority: only the RGB curve is loaded and stored, and R, G and
		/// B are left unchanged. Otherwise all three color curves are loaded and then stored.
		/// </summary>
		private void ApplyCurvePresets(string curveY, string curveR, string curveG, string curveB)
		{
			Validation();
			if (validationSuccessed)
			{
				isValidated = true;
				if (curveY != "")
				{
					CommandToCoordinatesConvertor(curveY, m_Curves.m_ColorCurve_RGB, ColorGradingColorCurve.points_RGB);
					SetStrValue("Curve_Y", curveY);
					return;
				}
				CommandToCoordinatesConvertor(curveR, m_Curves.m_ColorCurve_R, ColorGradingColorCurve.points_R);
				CommandToCoordinatesConvertor(curveG, m_Curves.m_ColorCurve_G, ColorGradingColorCurve.points_G);
				CommandToCoordinatesConvertor(curveB, m_Curves.m_ColorCurve_B, ColorGradingColorCurve.points_B);
				SetStrValue("Curve_R", curveR);
				SetStrValue("Curve_G", curveG);
				SetStrValue("Curve_B", curveB);
			}
		}

		/// <summary>
		/// Writes Curve_Y only when the command list holds exactly 6 entries per point plus one
		/// count entry. For example, 3 points need 19 entries. Partial lists are ignored, and each
		/// complete write gets its own undo step.
		/// </summary>
		private void RGB_Command_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (RGB_Command.Count == ColorGradingColorCurve.points_RGB.Count * 6 + 1)
			{
				string temp = "";
				for (int i = 0; i < RGB_Command.Count; i++)
				{
					temp += RGB_Command[i].ToString();
				}
				StartUndoBlock(LRZ("ColorWheel.ColorCurves") + LRZ("ColorWheel.RGB"));
				SetStrValue("Curve_Y", temp);
				EndUndoBlock();
			}
		}

		/// <summary>
		/// Same rule as the RGB handler, writing Curve_R from R_Command.
		/// </summary>
		private void R_Command_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (R_Command.Count == ColorGradingColorCurve.points_R.Count * 6 + 1)
			{
				string temp = "";
				for (int i = 0; i < R_Command.Count; i++)
				{
					temp += R_Command[i].ToString();
				}
				StartUndoBlock(LRZ("ColorWheel.ColorCurves") + LRZ("ColorWheel.R"));
				SetStrValue("Curve_R", temp);
				EndUndoBlock();
			}
		}

		/// <summary>
		/// Same rule as the RGB handler, writing Curve_G from G_Command.
		/// </summary>
		private void G_Command_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (G_Command.Count == ColorGradingColorCurve.points_G.Count * 6 + 1)
			{
				string temp = "";
				for (int i = 0; i < G_Command.Count; i++)
				{
					temp += G_Command[i].ToString();
				}
				StartUndoBlock(LRZ("ColorWheel.ColorCurves") + LRZ("ColorWheel.G"));
				SetStrValue("Curve_G", temp);
				EndUndoBlock();
			}
		}

		/// <summary>
		/// Same rule as the RGB handler, writing Curve_B from B_Command.
		/// </summary>
		private void B_Command_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (B_Command.Count == ColorGradingColorCurve.points_B.Count * 6 + 1)
			{
				string temp = "";
				for (int i = 0; i < B_Command.Count; i++)
				{
					temp += B_Command[i].ToString();
				}
				StartUndoBlock(LRZ("ColorWheel.ColorCurves") + LRZ("ColorWheel.B"));
				SetStrValue("Curve_B", temp);
				EndUndoBlock();
			}
		}

		/// <summary>
		/// Parses "count:cx:cy:lx:ly:rx:ry:…", with six invariant-culture numbers per point. It
		/// first trims the list to its two end points, then rebuilds the curve and redraws the
		/// path. An unparsable count gives 0, so no point is moved and only the path is redrawn.
		/// </summary>
		private void CommandToCoordinatesConvertor(string command, System.Windows.Shapes.Path path, ObservableCollection<ColorCurvesEditPoint> pointList)
		{
			while (pointList.Count > 2)
			{
				m_Curves.m_ColorCurves.Children.Remove(pointList[1]);
				pointList.RemoveAt(1);
			}
			string[] values = command.Split(':');
			int.TryParse(values[0], out var recordCount);
			CultureInfo provider = CultureInfo.InvariantCulture;
			for (int j = 0; j < recordCount; j++)
			{
				double unset = -99.0;
				double rightY = unset;
				double rightX = unset;
				double leftY = unset;
				double leftX = unset;
				double centerY = unset;
				double centerX = unset;
				// X values are read first. The Y values and all scaling only happen when centerX
				// is within 0..1; otherwise the Y values stay at -99 and the X values are left
				// unscaled.
				centerX = Convert.ToDouble(values[j * 6 + 1], provider);
				leftX = Convert.ToDouble(values[j * 6 + 3], provider);
				rightX = Convert.ToDouble(values[j * 6 + 5], provider);
				if (centerX >= 0.0 && centerX <= 1.0)
				{
					centerY = Convert.ToDouble(values[j * 6 + 2], provider);
					// Center maps to canvas as x = v*200+2 and y = 100 - v*100. Tangents are
					// offsets from the center, scaled the same way. Example: centre (0.5, 0.25) →
					// (102, 75); left tangent (-0.1, 0.1) → (82, 65).
					centerX = centerX * 200.0 + 2.0;
					centerY = 100.0 - centerY * 100.0;
					leftY = Convert.ToDouble(values[j * 6 + 4], provider);
					leftX = leftX * 200.0 + centerX;
					leftY = centerY - 100.0 * leftY;
					rightY = Convert.ToDouble(values[j * 6 + 6], provider);
					rightX = rightX * 200.0 + centerX;
					rightY = centerY - 100.0 * rightY;
				}
				// The first record sets only the first point's center and right tangent. When
				// recordCount is 1, this branch and the last-record branch both write to
				// pointList[0].
				if (j == 0)
				{
					pointList[0].m_CenterPointTranslation.X = centerX;
					pointList[0].m_CenterPointTranslation.Y = centerY;
					pointList[0].m_RightTangentPointTranslation.X = rightX;
					pointList[0].m_RightTangentPointTranslation.Y = rightY;
					pointList[0].SyncEditPointCenter();
				}
				// Interior records create new points through NewPointGenerator on the given path.
				// The point at index j is then synced.
				if (j > 0 && j < recordCount - 1)
				{
					m_Curves.NewPointGenerator(centerX, centerY, leftX, leftY, rightX, rightY, path);
					pointList[j].SyncEditPointCenter();
				}
				// With the two kept end points plus recordCount-2 generated ones, index
				// recordCount-1 addresses the final point. Only its center and left tangent are
				// set.
				if (j == recordCount - 1)
				{
					pointList[recordCount - 1].m_CenterPointTranslation.X = centerX;
					pointList[recordCount - 1].m_CenterPointTranslation.Y = centerY;
					pointList[recordCount - 1].m_LeftTangentPointTranslation.X = leftX;
					pointList[recordCount - 1].m_LeftTangentPointTranslation.Y = leftY;
					pointList[recordCount - 1].SyncEditPointCenter();
				}
			}
			m_Curves.UpdatePath(pointList);
		}


		/// <summary>
		/// With resetDefault, only the RGB edit points are shown. Otherwise, each curve whose
		/// z-index is 4 has its edit points shown and its components updated.
		/// </summary>
		public void BringToFront(bool resetDefault = false)
		{
			if (resetDefault)
			{
				ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_RGB);
				return;
			}

			if (4 == System.Windows.Controls.Panel.GetZIndex(m_Curves.m_ColorCurve_RGB))
			{
				ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_RGB);
				m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_RGB);
			}
			if (4 == System.Windows.Controls.Panel.GetZIndex(m_Curves.m_ColorCurve_R))
			{
				ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_R);
				m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_R);
			}
			if (4 == System.Windows.Controls.Panel.GetZIndex(m_Curves.m_ColorCurve_G))
			{
				ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_G);
				m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_G);
			}
			if (4 == System.Windows.Controls.Panel.GetZIndex(m_Curves.m_ColorCurve_B))
			{
				ColorGradingColorCurve.ShowEditPoints(ColorGradingColorCurve.points_B);
				m_Curves.UpdateCurveComponents(ColorGradingColorCurve.points_B);
			}
		}

		/// <summary>
		/// The maximum threshold is clamped to at least the minimum before it is passed to the
		/// scopes. Example: low 0.6 and high 0.4 send 0.6 for both. Nothing is sent until both
		/// threshold sliders exist.
		/// </summary>
		private void NotifyScopes(bool isActive)
		{
			if(LogColorWheel_HighThreshold != null && LogColorWheel_LowThreshold != null)
			{
				float minThreshold = LogColorWheel_LowThreshold.VerticalSliderCurrentValue;
				float maxThreshold = (LogColorWheel_HighThreshold.VerticalSliderCurrentValue > minThreshold)?LogColorWheel_HighThreshold.VerticalSliderCurrentValue:minThreshold;
				m_vegas.SetScopeThresholds(isActive, minThreshold, maxThreshold);
			}
		}

		/// <summary>
		/// The flag is raised around the IsChecked change so that HandleCheck/HandleUnchecked
		/// update only the caption and do not call SetBypass. This lets the button mirror the
		/// effect's state without writing it back.
		/// </summary>
		private void SetBypassButtonState_UI_Sync_Only(bool fNewState)
		{
			fBypassInternalUpdate = true;
			m_BypassButton.IsChecked = fNewState;
			fBypassInternalUpdate = false;
		}

		/// <summary>
		/// A checked button means the grading is bypassed, so the caption offers to apply it again.
		/// </summary>
		private void HandleCheck(object sender, RoutedEventArgs e)
		{
			this.m_BypassButton.Content = LRZ("ColorWheel.ApplyColorGrading");
			if (!this.fBypassInternalUpdate)
			{
				this.SetBypass(true);
			}
		}

		/// <summary>
		/// An unchecked button clears bypass, and the caption offers to bypass.
		/// </summary>
		private void HandleUnchecked(object sender, RoutedEventArgs e)
		{
			
			this.m_BypassButton.Content = LRZ("ColorWheel.BypassColorGrading");
			if (!this.fBypassInternalUpdate)
			{
				this.SetBypass(false);
			}
		}

		/// <summary>
		/// Every reset runs inside one UndoBlock named after the button, so the whole reset undoes
		/// as one step. The curve and HSL resets are told to skip their own undo blocks because
		/// they run inside it.
		/// </summary>
		private void ResetAll_Click(object sender, RoutedEventArgs e)
		{
			using (new UndoBlock(m_vegas.Project, m_ResetAllButton.Content.ToString().Trim()))
			{
				CameraLUT_Reset();

				ColorWheel_Lift.OnReset(sender, null);
				ColorWheel_Gamma.OnReset(sender, null);
				ColorWheel_Gain.OnReset(sender, null);
				ColorWheel_Offset.OnReset(sender, null);

				// Thresholds are plain slider values here, not OnReset calls like the wheels.
				LogColorWheel_LowThreshold.VerticalSliderCurrentValue = LogColorWheel_LowThreshold.VerticalSliderDefaultValue;
				LogColorWheel_HighThreshold.VerticalSliderCurrentValue = LogColorWheel_HighThreshold.VerticalSliderDefaultValue;

				LogColorWheel_Shadows.OnReset(sender, null);
				LogColorWheel_Midtones.OnReset(sender, null);
				LogColorWheel_Highlights.OnReset(sender, null);
				LogColorWheel_Offset.OnReset(sender, null);


				m_Saturation.SliderCurrentValue = m_Saturation.SliderDefaultValue;
				m_ExposureLn.SliderCurrentValue = m_ExposureLn.SliderDefaultValue;
				OldExposure_Reset(sender, e);
				m_Brightness.SliderCurrentValue = m_Brightness.SliderDefaultValue;
				m_Contrast.SliderCurrentValue = m_Contrast.SliderDefaultValue;
				m_ContrastCtr.SliderCurrentValue = m_ContrastCtr.SliderDefaultValue;

				m_Temperature.SliderCurrentValue = m_Temperature.SliderDefaultValue;
				m_Tint.SliderCurrentValue = m_Tint.SliderDefaultValue;

				m_Temperature.SliderCurrentValue = m_Temperature.SliderDefaultValue;
				m_Tint.SliderCurrentValue = m_Tint.SliderDefaultValue;

				m_Hue.SliderCurrentValue = m_Hue.SliderDefaultValue;
				m_Sat.SliderCurrentValue = m_Sat.SliderDefaultValue;
				m_Luminance.SliderCurrentValue = m_Luminance.SliderDefaultValue;

				m_InputMin.SliderCurrentValue = m_InputMin.SliderDefaultValue;
				m_OutputMin.SliderCurrentValue = m_OutputMin.SliderDefaultValue;
				m_InputMax.SliderCurrentValue = m_InputMax.SliderDefaultValue;
				m_OutputMax.SliderCurrentValue = m_OutputMax.SliderDefaultValue;


					// needLoad is passed through to ResetTangentPoints for every curve end point.
					Curves_Reset(skipUndoBlock: true, needLoad: true);
					HSLcurves_Reset(skipUndoBlock: true);
					LookLUT_Reset();
				
			}
		}

		private void Exit_Click(object sender, RoutedEventArgs e)
		{
			// Exit and dock toggling are delegated to host frame commands.
			Vegas.COM.PostFrameCommand(33122u);
		}

		private void DockToggle_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(33081u);
		}

		/// <summary>
		/// At event level a host frame command handles the mask. At track, media and bus-track
		/// level the mask effect is found or added by the helpers below. Other levels do nothing.
		/// </summary>
		private void BezierMask_Click(object sender, RoutedEventArgs e)
		{
			switch (this._fxLevels)
			{
				case FxLevels.Event:
					Vegas.COM.PostFrameCommand(33597u);
					break;
				case FxLevels.Track:
					Add_BezierMask_Track();
					break;
				case FxLevels.Media:
					Add_BezierMask_Media();
					break;
				case FxLevels.BusTrack:
					Add_BezierMask_BusTrack();
					break;
			}
		}

		/// <summary>
		/// Searches a copy of the bus track's effects for the Bezier mask plug-in and reuses it if
		/// present. Otherwise it adds one under a named undo block. Either way it then posts a
		/// frame command and selects that effect by its Index.
		/// </summary>
		private void Add_BezierMask_BusTrack()
		{
			{

				if (this._BusTrack != null && this._BusTrack.Effects != null)
				{
					List<Effect> source = new List<Effect>(this._BusTrack.Effects);
					Effect effect = source.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == FXID_BEZIER_MASK);
					if (effect == null)
					{
						PlugInNode vfxPlugIn = this.m_vegas.VideoFX.FindChildByUniqueID(FXID_BEZIER_MASK);
						// This instance is replaced by the one AddEffect returns, so only the
						// added effect's Index is used below.
						effect = new Effect(vfxPlugIn);
						using (new UndoBlock(LRZ("ColorWheel.AddBezierMask")))
						{
							effect = this._BusTrack.Effects.AddEffect(vfxPlugIn);
						}
					}
					Vegas.COM.PostFrameCommand(32611u);
					Vegas.COM.SetSelectedEventFxId(effect.Index);
				}
			}
		}
		/// <summary>
		/// Same find-or-add flow as the bus-track version. A newly added mask on an adjustment
		/// track is also set to apply after compositing.
		/// </summary>
		private void Add_BezierMask_Track()
		{
			{

				if (this._Track != null && this._Track.Effects != null)
				{
					List<Effect> source = new List<Effect>(this._Track.Effects);
					Effect effect = source.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == FXID_BEZIER_MASK);
					if (effect == null)
					{
						PlugInNode vfxPlugIn = this.m_vegas.VideoFX.FindChildByUniqueID(FXID_BEZIER_MASK);
						effect = new Effect(vfxPlugIn);
						using (new UndoBlock(LRZ("ColorWheel.AddBezierMask")))
						{
							effect = this._Track.Effects.AddEffect(vfxPlugIn);
							if (this.isAdjustmentTrack(this._Track))
							{
								effect.ApplyAfterComposite = true;
							}
						}
					}
					Vegas.COM.PostFrameCommand(32610u);
					Vegas.COM.SetSelectedEventFxId(effect.Index);
				}
			}
		}

		/// <summary>
		/// Same find-or-add flow as the bus-track version, for media effects, followed by a
		/// different frame command.
		/// </summary>
		private void Add_BezierMask_Media()
		{
			{
				if (this._Media != null && this._Media.Effects != null)
				{
					List<Effect> source = new List<Effect>(this._Media.Effects);
					Effect effect = source.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == FXID_BEZIER_MASK);
					if (effect == null)
					{
						PlugInNode vfxPlugIn = this.m_vegas.VideoFX.FindChildByUniqueID(FXID_BEZIER_MASK);
						effect = new Effect(vfxPlugIn);
						using (new UndoBlock(LRZ("ColorWheel.AddBezierMask")))
						{
							effect = this._Media.Effects.AddEffect(vfxPlugIn);
						}
					}
					Vegas.COM.PostFrameCommand(32545u); 
					Vegas.COM.SetSelectedEventFxId(effect.Index);
				}
			}
		}

		private void BroadcastColors_Click(object sender, RoutedEventArgs e)
		{
			SetBroadcastColors();
		}

		private void ExportLUT_Click(object sender, RoutedEventArgs e)
		{
			SetExportLUT();
		}

		/// <summary>
		/// Each FX level posts its own export command. Other levels do nothing.
		/// </summary>
		private void SetExportLUT()
		{
			switch (this._fxLevels)
			{
			case FxLevels.Event:
				Vegas.COM.PostFrameCommand(33599u);
				break;
			case FxLevels.Track:
				Vegas.COM.PostFrameCommand(33606u);
				break;
			case FxLevels.Media:
				Vegas.COM.PostFrameCommand(33607u);
				break;
			case FxLevels.BusTrack:
				Vegas.COM.PostFrameCommand(33608u);
				break;
			}
		}

		/// <summary>
		/// Event level is a host command. The other levels add the broadcast colors plug-in
		/// directly.
		/// </summary>
		private void SetBroadcastColors()
		{
			switch (this._fxLevels)
			{
			case FxLevels.Event:
				Vegas.COM.PostFrameCommand(33598u);
				break;
			case FxLevels.Track:
				SetBroadcastColors_Track();
				break;
			case FxLevels.Media:
				SetBroadcastColors_Media();
				break;
			case FxLevels.BusTrack:
				SetBroadcastColors_BusTrack();
				break;
			}
		}

		/// <summary>
		/// Unlike the Bezier mask path, no search for an existing instance is made, so each call
		/// adds another broadcast colors effect under its own undo block.
		/// </summary>
		private void SetBroadcastColors_BusTrack()
		{
			{
				if (this._BusTrack != null && this._BusTrack.Effects != null)
				{
					PlugInNode vfxPlugIn = this.m_vegas.VideoFX.FindChildByUniqueID(FXID_BROADCAST_COLORS);
					Effect effect = new Effect(vfxPlugIn);
					using (new UndoBlock(LRZ("ColorWheel.AddBroaccastColor")))
					{
						effect = this._BusTrack.Effects.AddEffect(vfxPlugIn);
					}
				}
			}
		}

		/// <summary>
		/// Same as the bus-track version, adding to the media's effects.
		/// </summary>
		private void SetBroadcastColors_Media()
		{
			{
				if (this._Media != null && this._Media.Effects != null)
				{
					PlugInNode vfxPlugIn = this.m_vegas.VideoFX.FindChildByUniqueID(FXID_BROADCAST_COLORS);
					Effect effect = new Effect(vfxPlugIn);
					using (new UndoBlock(LRZ("ColorWheel.AddBroaccastColor")))
					{
						effect = this._Media.Effects.AddEffect(vfxPlugIn);
					}
				}
			}
		}

		/// <summary>
		/// Same as the bus-track version, adding to the track's effects.
		/// </summary>
		private void SetBroadcastColors_Track()
		{
			{
				if (this._Track != null && this._Track.Effects != null)
				{
					PlugInNode vfxPlugIn = this.m_vegas.VideoFX.FindChildByUniqueID(FXID_BROADCAST_COLORS);
					Effect effect = new Effect(vfxPlugIn);
					using (new UndoBlock(LRZ("ColorWheel.AddBroaccastColor")))
					{
						effect = this._Track.Effects.AddEffect(vfxPlugIn);
					}
				}
			}
		}

		/// <summary>
		/// Routes the bypass change to the helper for the current FX level. Other levels are
		/// ignored.
		/// </summary>
		public void SetBypass(bool bypass)
		{
			switch (this._fxLevels)
			{
			case FxLevels.Event:
				SetBypass_Event(bypass);
				break;
			case FxLevels.Track:
				SetBypass_Track(bypass);
				break;
			case FxLevels.Media:
				SetBypass_Media(bypass);
				break;
			case FxLevels.BusTrack:
				SetBypass_BusTrack(bypass);
				break;
			}
		}

		/// <summary>
		/// Finds the color grading effect among the bus track's effects and sets its Bypass inside
		/// an undo block. Without a bus track, effects or a matching effect, nothing changes.
		/// </summary>
		private void SetBypass_BusTrack(bool bypass)
		{
			Effect effect = null;
			if (this._BusTrack != null && this._BusTrack.Effects != null)
			{
				{
					List<Effect> source = new List<Effect>(this._BusTrack.Effects);
					effect = source.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING);
					if (effect != null)
					{
						StartUndoBlock(LRZ("ColorWheel.BypassButton"));
						effect.Bypass = bypass;
						EndUndoBlock();
						return;
					}
					return;
				}
			}
		}

		/// <summary>
		/// Reads the color grading effect's Bypass on the bus track and mirrors it onto the button
		/// through the UI-only setter, so no bypass change is written back.
		/// </summary>
		private void GetBypass_BusTrack()
		{
			if (this._BusTrack != null && this._BusTrack.Effects != null)
			{
				{
					List<Effect> source = new List<Effect>(this._BusTrack.Effects);
					Effect item = source.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == FXID_COLORGRADING);
					if (item != null)
					{
						this.SetBypassButtonState_UI_Sync_Only(item.Bypass);
					}
				}
			}
		}
}

}

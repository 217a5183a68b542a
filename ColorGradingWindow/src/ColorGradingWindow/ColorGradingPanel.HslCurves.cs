/*
 * Edits the hue, saturation and lightness curves of the colour grading panel, and converts each
 * curve between its stored colon-separated text and an in-memory list of Dot objects.
 * HSLcurve_Update serialises the current mode's dots and writes them under a per-mode item name,
 * normally inside an undo block. HSLcurve_UpdateUI parses stored text back into dots: the curve
 * being shown goes into DotsList and is repainted, and any other curve is parked in the matching
 * Modes list. RePaint saves the active mode's line setting, view offset and dots into Modes,
 * recolours the dots through CalcColor and HlsToRgb, and redraws every layer. The remaining
 * members handle dragging the hue view fader, the splitter cursor, a reset that runs with undo
 * checks suppressed, and counter-guarded subscription to host events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CalsaVel.Vegas;
using System.Globalization;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Linq.Expressions;
using HueVSHue;
using Mouse = System.Windows.Input.Mouse;
using Color = System.Windows.Media.Color;
using System.Linq;
using MessageBox = System.Windows.MessageBox;

namespace ColorGradingWindow
{
    /// <summary>
    /// Interaction logic for ColorGradingPanel.xaml
    /// </summary>
    public partial class ColorGradingPanel : System.Windows.Controls.UserControl
    {
        #region Methods

        #region HSLcurve Methods

        /// <summary>
        /// Writes the active curve to the host value store. The item name and serialiser depend on
        /// Modes.currentMode: HvH, HvS and HvL use the hue-type serialiser, and SvS, SvL and LvS
        /// use the saturation-type one. With skipUndoBlock the value is written directly, with no
        /// validation and no undo block. Otherwise it is written only when validation has
        /// succeeded.
        /// </summary>
        public void HSLcurve_Update(bool skipUndoBlock = false)
        {
            string itemName = "";
            var ci = CultureInfo.InvariantCulture;
            string DotsValue = "";
            if (Modes.currentMode == Mode.HvH)
            {
                itemName = "Curve_HvH";
                DotsValue = ConvertFromHueTypeDotsList();
            }
            else if (Modes.currentMode == Mode.HvS)
            {
                itemName = "Curve_HvS";
                DotsValue = ConvertFromHueTypeDotsList();
            }
            else if (Modes.currentMode == Mode.HvL)
            {
                itemName = "Curve_HvL";
                DotsValue = ConvertFromHueTypeDotsList();
            }
            else if (Modes.currentMode == Mode.SvS)
            {
                itemName = "Curve_SvS";
                DotsValue = ConvertFromSatTypeDotsList();
            }
            else if (Modes.currentMode == Mode.SvL)
            {
                itemName = "Curve_SvL";
                DotsValue = ConvertFromSatTypeDotsList();
            }
            else if (Modes.currentMode == Mode.LvS)
            {
                itemName = "Curve_LvS";
                DotsValue = ConvertFromSatTypeDotsList();
            }
            else
            {
                // SvH, LvH, LvL and any other mode have no item name in this method, so nothing is
                // written for them.
                return;
            }
            // This early path skips both Validation and the undo block, so the write is not
            // grouped as its own undoable step.
            if (skipUndoBlock)
            {
                SetStrValue(itemName, DotsValue);
                return;
            }
            // Validation runs only while isValidated is false. The outcome is read from the
            // validationSuccessed field, so a failed validation blocks every later write through
            // this path.
            if (!isValidated)
            {
                Validation();
            }
            if (validationSuccessed)
            {
                // The undo block is labelled with the content of the item selected in the HSL
                // toolbar's colour combo box. StartUndoBlock and EndUndoBlock bracket the single
                // SetStrValue call so the change becomes one undo step.
                StartUndoBlock(((ContentControl)Instance.Toolbar_HSL.ComboBox_ColorSelection.SelectedItem).Content.ToString());
                SetStrValue(itemName, DotsValue);
                EndUndoBlock(false);
            }
        }

        /// <summary>
        /// Parses a curve string of the form count:x:y:inH:inV:outH:outV:..., with six
        /// invariant-culture numbers per dot, into a sorted dot list for the given mode. If that
        /// mode is the one on screen, the list replaces DotsList and is repainted. Otherwise it is
        /// stored in the matching Modes list.
        /// </summary>
        private void HSLcurve_UpdateUI(Mode typeCurve, string strCurve)
        {
            List<Dot> tmpList = new List<Dot>();
            string[] interpretStr = strCurve.Split(':');
            int len = 0;
            // A count that fails to parse leaves len at 0, so the empty-list branch is taken.
            Int32.TryParse(interpretStr[0], out len);
            // Curves with two or fewer points are treated as empty rather than parsed.
            if (len > 2)
            {
                var ci = CultureInfo.InvariantCulture;
                bool isCurrentMode = typeCurve == Modes.currentMode;
                for (int i = 0; i < len; i++)
                {
                    // Dot i reads fields i*6+1 to i*6+6. For example, dot 1 uses fields 7 to 12,
                    // because field 0 holds the count.
                    double px = Convert.ToDouble(interpretStr[i * 6 + 1], ci);
                    double py = Convert.ToDouble(interpretStr[i * 6 + 2], ci);
                    double bHin = Convert.ToDouble(interpretStr[i * 6 + 3], ci);
                    double bVin = Convert.ToDouble(interpretStr[i * 6 + 4], ci);
                    double bHout = Convert.ToDouble(interpretStr[i * 6 + 5], ci);
                    double bVout = Convert.ToDouble(interpretStr[i * 6 + 6], ci);

                    // Dots whose stored x lies outside 0..1 are dropped silently, so the list may
                    // end up with fewer dots than the count.
                    if (px >= 0.0 && px <= 1.0)
                    {
                        Dot dot = new Dot();
                        // The stored y is flipped into screen orientation, where the top is 0. For
                        // example, y = 0.2 becomes Top = 0.8.
                        dot.Top = 1.0 - py;
                        // Only the curve being shown is shifted back by the inverse view-offset
                        // correction. Curves parked in Modes keep their raw x.
                        dot.Left = isCurrentMode
                            ? InvCorrectHorzValueForViewOffset(px)
                            : px;
                        // The signs of the handle components are converted into screen space: both
                        // in-handle components and the out-handle's vertical component are
                        // negated, and the out-handle's horizontal component is kept.
                        dot.BezHIn = -bHin;
                        dot.BezVIn = -bVin;
                        dot.BezHOut = bHout;
                        dot.BezVOut = -bVout;
                        dot.IsSelected = false;

                        // Lock detection uses the raw stored values. If either horizontal
                        // component is zero the dot is unlocked; otherwise it is locked only when
                        // the two slopes are exactly equal. For example, in 0.1/0.05 and out
                        // 0.2/0.1 both give 0.5, so the dot is locked.
                        if (bHin == 0.0 || bHout == 0.0)
                        {
                            dot.IsLocked = false;
                        }
                        else
                        {
                            double inAngle = bVout / bHout;
                            double outAngle = bVin / bHin;
                            dot.IsLocked = inAngle == outAngle;
                        }
                        // Any horizontal handle below 0.01, including every negative value, is
                        // replaced with 0.05. This happens after lock detection, so it does not
                        // affect IsLocked.
                        dot.BezHIn = dot.BezHIn < 0.01 ? 0.05 : dot.BezHIn;
                        dot.BezHOut = dot.BezHOut < 0.01 ? 0.05 : dot.BezHOut;

                        tmpList.Add(dot);
                    }
                }
                // Dots are ordered by ascending Left. Dots with equal Left compare as 0 and keep
                // no guaranteed order.
                tmpList.Sort((Dot x, Dot y) => x.Left > y.Left ? 1 : (x.Left < y.Left ? -1 : 0));
                // For SvS with at least three dots, a last dot at x = 1.0 is removed when it has
                // the same height as its neighbour, and then a first dot at x = 0.0 is removed
                // when it matches the second. At least two dots always remain, so tmpList[1]
                // exists for the second check.
                if (typeCurve == Mode.SvS && tmpList.Count >= 3)
                {
                    int last = tmpList.Count - 1;
                    if ((tmpList[last].Left == 1.0 && (tmpList[last].Top == tmpList[last - 1].Top)))
                    {
                        tmpList.RemoveAt(last);
                    }

                    if (tmpList[0].Left == 0.0 && (tmpList[0].Top == tmpList[1].Top))
                    {
                        tmpList.RemoveAt(0);
                    }
                }
            }
            else
            {
                tmpList.Clear();
            }

            // Only the curve on screen goes into DotsList and is repainted. Each other mode's list
            // is stored in Modes for use when that mode becomes current.
            if (typeCurve == Modes.currentMode)
            {
                DotsList.Items.Clear();
                DotsList.Items = tmpList;
                RePaint(DragObject.None);
            }
            else
            {
                switch (typeCurve)
                {
                    case Mode.HvH:
                        Modes.HueVsHueList = tmpList;
                        break;
                    case Mode.HvL:
                        Modes.HueVsLumList = tmpList;
                        break;
                    case Mode.HvS:
                        Modes.HueVsSatList = tmpList;
                        break;
                    case Mode.LvH:
                        Modes.LumVsHueList = tmpList;
                        break;
                    case Mode.LvL:
                        Modes.LumVsLumList = tmpList;
                        break;
                    case Mode.LvS:
                        Modes.LumVsSatList = tmpList;
                        break;
                    case Mode.SvH:
                        Modes.SatVsHueList = tmpList;
                        break;
                    case Mode.SvL:
                        Modes.SatVsLumList = tmpList;
                        break;
                    case Mode.SvS:
                        Modes.SatVsSatList = tmpList;
                        break;
                }
            }
        }

        /// <summary>
        /// Redraws the curve editor. It first saves the current line setting, view offset and dots
        /// into the Modes fields for the active mode, so that switching modes keeps each curve's
        /// state. It then recomputes dot colours and repaints every layer except the one being
        /// dragged. Nothing runs before the control is loaded.
        /// </summary>
        public void RePaint(DragObject currentDragObject)
        {
            if (!IsLoaded) return;
            // Any exception raised while saving state or painting is caught and ignored, so
            // painting stops at the failing step with no error shown.
            try
            {
                if (Modes.currentMode == Mode.HvH)
                {
                    Modes.HvHLineSetting = Current.currentLineSetting;
                    Modes.HvHViewOffset = Current.ViewOffset;
                    Modes.HueVsHueList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.HvS)
                {
                    Modes.HvSLineSetting = Current.currentLineSetting;
                    Modes.HvSViewOffset = Current.ViewOffset;
                    Modes.HueVsSatList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.HvL)
                {
                    Modes.HvLLineSetting = Current.currentLineSetting;
                    Modes.HvLViewOffset = Current.ViewOffset;
                    Modes.HueVsLumList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.SvH)
                {
                    Modes.SvHLineSetting = Current.currentLineSetting;
                    Modes.SvHViewOffset = Current.ViewOffset;
                    Modes.SatVsHueList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.SvS)
                {
                    Modes.SvSLineSetting = Current.currentLineSetting;
                    Modes.SvSViewOffset = Current.ViewOffset;
                    Modes.SatVsSatList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.SvL)
                {
                    Modes.SvLLineSetting = Current.currentLineSetting;
                    Modes.SvLViewOffset = Current.ViewOffset;
                    Modes.SatVsLumList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.LvH)
                {
                    Modes.LvHLineSetting = Current.currentLineSetting;
                    Modes.LvHViewOffset = Current.ViewOffset;
                    Modes.LumVsHueList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.LvS)
                {
                    Modes.LvSLineSetting = Current.currentLineSetting;
                    Modes.LvSViewOffset = Current.ViewOffset;
                    Modes.LumVsSatList = DotsList.Items;
                }

                if (Modes.currentMode == Mode.LvL)
                {
                    Modes.LvLLineSetting = Current.currentLineSetting;
                    Modes.LvLViewOffset = Current.ViewOffset;
                    Modes.LumVsLumList = DotsList.Items;
                }

                // The view fader is shown only in the three modes whose x axis is hue. The
                // saturation and lightness modes hide it.
                if (Modes.currentMode == Mode.HvH || Modes.currentMode == Mode.HvS || Modes.currentMode == Mode.HvL)
                    ViewFader.Visibility = System.Windows.Visibility.Visible;
                if (Modes.currentMode == Mode.SvH || Modes.currentMode == Mode.SvS || Modes.currentMode == Mode.SvL)
                    ViewFader.Visibility = System.Windows.Visibility.Collapsed;
                if (Modes.currentMode == Mode.LvH || Modes.currentMode == Mode.LvS || Modes.currentMode == Mode.LvL)
                    ViewFader.Visibility = System.Windows.Visibility.Collapsed;

                // Colours are recomputed before any painting so that dots, lines and fills use the
                // current positions.
                CalcColor();

                // The object under the mouse is skipped here, presumably because the drag code
                // moves it directly, and repainting it mid-drag would redraw it.
                if (currentDragObject != DragObject.Dot)
                {
                    Dots.PaintDots();
                }

                if (currentDragObject != DragObject.Subdot)
                {
                    SubDots.PaintSubDots();
                }

                if (currentDragObject != DragObject.Tangent)
                {
                    // Smooth curves use a separate tangent check from the other line settings.
                    // Both are followed by locking and painting the tangent dots.
                    if (Current.currentLineSetting == LineSetting.Smooth)
                    {
                        Tangents.CheckTangentDotsSmooth();
                    }
                    else
                    {
                        Tangents.CheckTangentDots();
                    }

                    Tangents.LockTangents();
                    Tangents.PaintTangentDots();
                }

                Lines.PaintLines();
                TangentLines.PaintTangentLines();
                Marks.PaintMarks();
                BackgroundFill.PaintBackgroundFill();
                ViewFader.PaintViewFader();
                Toolbar_HSL.SwitchToolbar();
                // Passes the first selected dot to the toolbar, or null when no dot is selected.
                Toolbar_HSL.SetToolbar(DotsList.Items.Find(x => x.IsSelected));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Enforces a single selection: every dot is deselected, then only the given dot is
        /// selected and shown in the toolbar.
        /// </summary>
        public void SelectDot(Dot item)
        {
            foreach (Dot dotItem in DotsList.Items)
            {
                dotItem.IsSelected = false;
            }

            item.IsSelected = true;
            Toolbar_HSL.SetToolbar(item);
        }

        /// <summary>
        /// Gives each dot of the active curve a StartColor, the colour at its input x, and an
        /// EndColor, the colour the curve maps it to. Both come from HlsToRgb with hue in degrees
        /// and lightness and saturation in 0..1. Only the modes whose x axis is hue apply the
        /// view-offset correction to x.
        /// </summary>
        public void CalcColor()
        {
            if (Modes.currentMode == Mode.HvH)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    // Worked example: a corrected x of 0.25 gives hue 90, and Top 0.75 adds (0.75
                    // - 0.5) * 360 = 90. The new hue is 180, which HlsToRgb turns into (0, 255,
                    // 255).
                    double left = CorrectHorzValueForViewOffset(DotsList.Items[i].Left);
                    double hue = left * 360.0;
                    double top = (DotsList.Items[i].Top - 0.5) * 360.0;
                    double newHue = hue + top;
                    // The hue lies in 0..360 and the shift lies in -180..180, so a single wrap in
                    // each direction brings the sum back into 0..360.
                    if (newHue > 360.0)
                    {
                        newHue -= 360.0;
                    }

                    if (newHue < 0.0)
                    {
                        newHue += 360.0;
                    }

                    HlsToRgb(newHue, 0.5, 1.0, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(hue, 0.5, 1.0, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.HvS)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = CorrectHorzValueForViewOffset(DotsList.Items[i].Left);
                    double hue = left * 360.0;
                    // Converts Top back to a 0..1 value with 1 at the top of the graph. For
                    // example, Top 0.2 gives saturation 0.8.
                    double top = (DotsList.Items[i].Top - 1.0) * -1;
                    HlsToRgb(hue, 0.5, top, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(hue, 0.5, 1.0, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.HvL)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = CorrectHorzValueForViewOffset(DotsList.Items[i].Left);
                    double hue = left * 360.0;
                    // The flipped height is used as lightness here. The start colour keeps
                    // lightness 0.5.
                    double top = (DotsList.Items[i].Top - 1.0) * -1;
                    HlsToRgb(hue, top, 1.0, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(hue, 0.5, 1.0, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.SvH)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = (DotsList.Items[i].Left);
                    // In this mode the dot's height selects the output hue, and its x is the
                    // saturation. The start colour uses a fixed hue of 180 at that same
                    // saturation.
                    double hue = DotsList.Items[i].Top * 360.0;
                    HlsToRgb(hue, 0.5, left, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;
                    HlsToRgb(180.0, 0.5, left, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.SvS)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = (DotsList.Items[i].Left);
                    double topEnd = (DotsList.Items[i].Top - 0.5) * -2.0;
                    double topStart = (DotsList.Items[i].Top - 1.0) * -1;
                    int hue = 0;
                    // Both colours use hue 0. The end colour's saturation is the flipped height,
                    // and the start colour's saturation is the dot's x.
                    HlsToRgb(hue, 0.5, topStart, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(0.0, 0.5, left, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.SvL)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = (DotsList.Items[i].Left);
                    double top = (DotsList.Items[i].Top - 1.0) * -1;
                    // Hue 0 with the dot's x as saturation. The end colour takes its lightness
                    // from the flipped height, and the start colour uses 0.5.
                    HlsToRgb(0.0, top, left, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(0.0, 0.5, left, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.LvH)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = (DotsList.Items[i].Left);
                    // The dot's x is the lightness in both colours. The end hue comes from the
                    // height, and the start hue is fixed at 180.
                    double hue = DotsList.Items[i].Top * 360.0;
                    HlsToRgb(hue, left, 1.0, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(180.0, left, 1.0, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.LvS)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = (DotsList.Items[i].Left);
                    double top = (DotsList.Items[i].Top - 1.0) * -1;

                    // The dot's x is the lightness. The end colour's saturation is the flipped
                    // height, and the start colour's saturation is 0.5.
                    HlsToRgb(0.0, left, top, out int r, out int g, out int b);
                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(0.0, left, 0.5, out r, out g, out b);
                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }

            if (Modes.currentMode == Mode.LvL)
            {
                for (int i = 0; i < DotsList.Items.Count; i++)
                {
                    double left = (DotsList.Items[i].Left);
                    // With saturation 0 both colours are grey. The end lightness is x plus (0.5 -
                    // Top) * 2, reflected back into 0..1. For example, x 0.8 and Top 0.2 give 1.4,
                    // which becomes 0.6. Likewise, x 0.1 and Top 0.9 give -0.7, which becomes 0.7.
                    double top = (DotsList.Items[i].Top - 0.5) * -2.0;
                    double temp = left + top;
                    if (temp < 0.0) temp *= -1.0;
                    if (temp > 1.0) temp = 2.0 - temp;

                    HlsToRgb(0.0, temp, 0.0, out int r, out int g, out int b);

                    Color endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].EndColor = endColor;

                    HlsToRgb(0.0, left, 0.0, out r, out g, out b);

                    endColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    DotsList.Items[i].StartColor = endColor;
                }
            }
        }

        /// <summary>
        /// Converts HSL to 0..255 RGB using the usual two-parameter form: q is the upper bound, p =
        /// 2l - q, and each channel is read from the hue shifted by +120, 0 or -120 degrees.
        /// Channels are truncated, not rounded, so 0.5 * 255 = 127.5 gives 127.
        /// </summary>
        public void HlsToRgb(double h, double l, double s, out int r, out int g, out int b)
        {
            double q;
            if (l <= 0.5)
            {
                q = l * (1 + s);
            }
            else
            {
                q = l + s - l * s;
            }

            double p = 2.0 * l - q;
            double R, G, B;
            // Zero saturation skips the hue lookup and returns a grey with all three channels
            // equal to the lightness.
            if (s == 0)
            {
                R = l;
                G = l;
                B = l;
            }
            else
            {
                // p is passed as q1 and q, the upper bound, as q2. Qqh_to_rgb relies on this
                // order.
                R = Qqh_to_rgb(p, q, h + 120.0);
                G = Qqh_to_rgb(p, q, h);
                B = Qqh_to_rgb(p, q, h - 120.0);
            }

            r = (int)(R * 255.0);
            g = (int)(G * 255.0);
            b = (int)(B * 255.0);
        }

        /// <summary>
        /// Returns one channel in p..q for a hue in degrees. It ramps up from 0 to 60, holds q from
        /// 60 to 180, ramps down from 180 to 240, and holds p above that. For example, with p = 0
        /// and q = 1, hue 210 gives 0.5.
        /// </summary>
        private static double Qqh_to_rgb(double q1, double q2, double hue)
        {
            // A single wrap is enough for the range HlsToRgb can pass, -120 to 480 for hues in
            // 0..360, bringing the hue into 0..360.
            if (hue > 360.0)
            {
                hue -= 360.0;
            }
            else if (hue < 0.0)
            {
                hue += 360.0;
            }

            if (hue < 60.0)
            {
                return q1 + ((q2 - q1) * hue / 60.0);
            }

            if (hue < 180.0)
            {
                return q2;
            }

            if (hue < 240.0)
            {
                return q1 + ((q2 - q1) * (240.0 - hue) / 60.0);
            }

            return q1;
        }

        /// <summary>
        /// Instance wrapper that unpacks the three values returned by the static overload into out
        /// parameters.
        /// </summary>
        public void ColorToHSV(System.Drawing.Color color, out double hue, out double saturation, out double value)
        {
            double[] hsv = ColorToHSV(color);
            hue = hsv[0];
            saturation = hsv[1];
            value = hsv[2];
        }

        /// <summary>
        /// Returns hue in degrees, saturation, and lightness computed as (max + min) / 2, so the
        /// third value is an HSL lightness. Channel comparisons use the Tolerance field. Pure red
        /// (255, 0, 0) gives [0, 1, 0.5].
        /// </summary>
        public static double[] ColorToHSV(System.Drawing.Color color)
        {
            double hue = 0, saturation = 0, lightness = 0;
            double r = color.R / 255d;
            double g = color.G / 255d;
            double b = color.B / 255d;
            double v_max = Math.Max(r, Math.Max(g, b));
            double v_min = Math.Min(r, Math.Min(g, b));
            // A grey, where max equals min, gets hue 0. This branch also prevents division by a
            // zero range in the branches below.
            if (Math.Abs(v_max - v_min) < Tolerance)
            {
                hue = 0;
            }
            else if (Math.Abs(v_max - r) < Tolerance && g >= b)
            {
                hue = 60 * (g - b) / (v_max - v_min);
            }
            else if (Math.Abs(v_max - r) < Tolerance && g < b)
            {
                // When red is the maximum but blue exceeds green, the raw result is negative, so
                // 360 is added to keep the hue in 0..360.
                hue = 60 * (g - b) / (v_max - v_min) + 360;
            }
            else if (Math.Abs(v_max - g) < Tolerance)
            {
                hue = 60 * (b - r) / (v_max - v_min) + 120;
            }
            else if (Math.Abs(v_max - b) < Tolerance)
            {
                hue = 60 * (r - g) / (v_max - v_min) + 240;
            }

            lightness = (v_max + v_min) / 2;
            // Black and greys have zero saturation. Otherwise the formula depends on whether
            // lightness is at most or above 0.5.
            if (Math.Abs(lightness) < Tolerance || Math.Abs(v_max - v_min) < Tolerance)
            {
                saturation = 0;
            }
            else if (0 < lightness && lightness <= 0.5)
            {
                saturation = (v_max - v_min) / (v_max + v_min);
            }
            else if (lightness > 0.5)
            {
                saturation = (v_max - v_min) / (2 - (v_max + v_min));
            }

            // Each value is rounded to two decimals by formatting and reparsing it, then clamped:
            // hue to 0..360, and saturation and lightness to 0..1.
            return new double[]
            {
                Math.Max(0, Math.Min(360, double.Parse(string.Format("{0:0.##}", hue)))),
                Math.Max(0, Math.Min(1, double.Parse(string.Format("{0:0.##}", saturation)))),
                Math.Max(0, Math.Min(1, double.Parse(string.Format("{0:0.##}", lightness))))
            };
        }

        /// <summary>
        /// Returns, as fractions of the width, the horizontal space between x = left and its
        /// neighbours among the sorted dots when it sits at position index. Index 0 and index Count
        /// wrap around the ends, as on a circular hue axis. With no dots both values stay 0.25.
        /// </summary>
        public void GetmaxInOut(double left, int index, double ActualWidth, out double maxIn, out double maxOut)
        {
            double posX = ActualWidth * left;
            maxIn = 0.25;
            maxOut = 0.25;
            double tempIn = ActualWidth;
            double tempOut = ActualWidth;
            if (DotsList.Items.Count >= 1)
            {
                if (index == 0)
                {
                    // Wraps for a new first dot. With width 100, dots at 0.3 and 0.8, and left =
                    // 0.1: maxIn = (30 - 10) / 100 = 0.2 and maxOut = ((100 - 80) + 10) / 100 =
                    // 0.3.
                    double lastPosX = ActualWidth * DotsList.Items[index].Left;
                    double lastLastPosX = ActualWidth * DotsList.Items[DotsList.Items.Count - 1].Left;
                    tempIn = lastPosX - posX;
                    tempOut = (ActualWidth - lastLastPosX) + posX;
                }

                // An index equal to Count means the dot comes after the last one. maxIn wraps past
                // the right edge to the first dot, and maxOut is the distance back to the last
                // dot.
                if (index == DotsList.Items.Count)
                {
                    double firstPosX = ActualWidth * DotsList.Items[0].Left;
                    double lastPosX = ActualWidth * DotsList.Items[DotsList.Items.Count - 1].Left;
                    tempIn = (ActualWidth - posX) + firstPosX;
                    tempOut = posX - lastPosX;
                }

                // For an interior index, maxIn is the distance to the dot currently at index, the
                // next one to the right, and maxOut is the distance to the dot before it. For
                // example, dots at 0.2 and 0.6 with left 0.4 give 0.2 for each.
                if (index > 0 & index < DotsList.Items.Count)
                {
                    double nextPosX = ActualWidth * DotsList.Items[index].Left;
                    double prevPosX = ActualWidth * DotsList.Items[index - 1].Left;
                    tempIn = nextPosX - posX;
                    tempOut = posX - prevPosX;
                }

                maxIn = tempIn / ActualWidth;
                maxOut = tempOut / ActualWidth;
            }
        }

        #endregion

        #region Dragging Events

        /// <summary>
        /// Every press marks the view fader as the drag object, even in modes where the method
        /// returns early. A double-click resets the fader instead of starting a drag.
        /// </summary>
        private void Grid_Hue_MouseMoveControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Current.currentDragObject = DragObject.ViewFader;

            if (e.ClickCount == 2)
            {
                ViewFader.ResetFader();
                e.Handled = true;
                return;
            }

            // Dragging the fader is allowed only in the three modes whose x axis is hue.
            if (Modes.currentMode != Mode.HvH && Modes.currentMode != Mode.HvS && Modes.currentMode != Mode.HvL) return;

            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;

            ((Grid)sender).CaptureMouse();

            // The press position is the reference for the offsets computed on mouse move.
            startPositionDrag = e.GetPosition(Grid_Hue_MouseMoveControl).X;

            ViewFader.Move_Fader_Start();
        }

        private void Grid_Hue_MouseMoveControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (Modes.currentMode != Mode.HvH && Modes.currentMode != Mode.HvS && Modes.currentMode != Mode.HvL) return;

            if (Current.currentDragObject == DragObject.ViewFader)
            {
                // The offset is a fraction of the control's width. For example, moving 50 px on a
                // 500 px control gives 0.1.
                var offsetX = (e.GetPosition(Grid_Hue_MouseMoveControl).X - startPositionDrag) /
                              Grid_Hue_MouseMoveControl.ActualWidth;

                ViewFader.Move_Fader(e, offsetX, 0.0);
            }
        }

        private void Grid_Hue_MouseMoveControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends any fader drag: restores the cursor, clears the drag object and releases the
            // capture taken on mouse down.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Current.currentDragObject = DragObject.None;
            ((Grid)sender).ReleaseMouseCapture();
        }

        private void Grid_Hue_MouseMoveControl_LostFocus(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Current.currentDragObject = DragObject.None;
            ((Grid)sender).ReleaseMouseCapture();
        }

        private void Grid_Hue_MouseMoveControl_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the control ends the drag only while the left button is still held.
            // Otherwise nothing is changed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                Current.currentDragObject = DragObject.None;
                ((Grid)sender).ReleaseMouseCapture();
            }
        }

        #region Splitter Events

        private void m_Splitter_1_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
        }

        private void m_Splitter_1_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        #endregion

        #endregion
        /// <summary>
        /// Resets the UI controls while the plugin window is visible
        /// </summary>
        public void ResetAll()
        {
            // Runs only while the window is visible. The undo-block check and the OFX-action
            // suppression flag are both set before UpdateControlValues and cleared after it in
            // reverse order, so the reset itself records no actions.
            if (IsVisible)
            {
                Vegas.COM.SuppressUndoBlockCheck(true);
                suppressAllOfxActionsForOfxFreeReset = true;
                UpdateControlValues(true);
                suppressAllOfxActionsForOfxFreeReset = false;
                Vegas.COM.SuppressUndoBlockCheck(false);
            }
        }

        /// <summary>
        /// The counter keeps at most one subscription. Repeated Notify calls leave the count at 1
        /// instead of adding HandleEventChange again.
        /// </summary>
        private void TrackEventStateChangedNotify()
        {
            if (TESCHandlerCount <= 0)
            {
                m_vegas.TrackEventStateChanged += HandleEventChange;
                TESCHandlerCount = 1;
            }
        }

        /// <summary>
        /// Unsubscribes only while the counter is positive, so calling Ignore more times than
        /// Notify does not detach handlers that were never attached.
        /// </summary>
        private void TrackEventStateChangedIgnore()
        {
            if (TESCHandlerCount > 0)
            {
                m_vegas.TrackEventStateChanged -= HandleEventChange;
                TESCHandlerCount--;
            }
        }

        /// <summary>
        /// Uses the same HandleEventChange as the state-changed event, but its own counter, so each
        /// event is attached and detached independently.
        /// </summary>
        private void TrackEventCountChangedNotify()
        {
            if (TECCHandlerCount <= 0)
            {
                m_vegas.TrackEventCountChanged += HandleEventChange;
                TECCHandlerCount = 1;
            }
        }

        private void TrackEventCountChangedIgnore()
        {
            if (TECCHandlerCount > 0)
            {
                m_vegas.TrackEventCountChanged -= HandleEventChange;
                TECCHandlerCount--;
            }
        }

        /// <summary>
        /// Data changes go to HandleEventDataChange, guarded by TEDCHandlerCount in the same
        /// single-subscription way.
        /// </summary>
        private void TrackEventDataChangedNotify()
        {
            if (TEDCHandlerCount <= 0)
            {
                m_vegas.TrackEventDataChanged += HandleEventDataChange;
                TEDCHandlerCount = 1;
            }
        }

        private void TrackEventDataChangedIgnore()
        {
            if (TEDCHandlerCount > 0)
            {
                m_vegas.TrackEventDataChanged -= HandleEventDataChange;
                TEDCHandlerCount--;
            }
        }

        /// <summary>
        /// Track selection changes go to HandleTrackChange, with TSCHandlerCount limiting the
        /// subscription to one.
        /// </summary>
        private void TrackSelectionChangedNotify()
        {
            if (TSCHandlerCount <= 0)
            {
                m_vegas.TrackSelectionChanged += HandleTrackChange;
                TSCHandlerCount = 1;
            }
        }

        private void TrackSelectionChangedIgnore()
        {
            if (TSCHandlerCount > 0)
            {
                m_vegas.TrackSelectionChanged -= HandleTrackChange;
                TSCHandlerCount--;
            }
        }

        /// <summary>
        /// Media selection changes go to HandleMediaChange, with MSCHandlerCount limiting the
        /// subscription to one.
        /// </summary>
        private void MediaSelectionChangedNotify()
        {
            if (MSCHandlerCount <= 0)
            {
                m_vegas.MediaSelectionChanged += HandleMediaChange;
                MSCHandlerCount = 1;
            }
        }

        private void MediaSelectionChangedIgnore()
        {
            if (MSCHandlerCount > 0)
            {
                m_vegas.MediaSelectionChanged -= HandleMediaChange;
                MSCHandlerCount--;
            }
        }

        /// <summary>
        /// Bin information changes go to HandleObjectChange, with BICHandlerCount limiting the
        /// subscription to one.
        /// </summary>
        private void BinInformationChangedNotify()
        {
            if (BICHandlerCount <= 0)
            {
                m_vegas.BinInformationChanged += HandleObjectChange;
                BICHandlerCount = 1;
            }
        }

        private void BinInformationChangedIgnore()
        {
            if (BICHandlerCount > 0)
            {
                m_vegas.BinInformationChanged -= HandleObjectChange;
                BICHandlerCount--;
            }
        }

        #endregion
    }
}

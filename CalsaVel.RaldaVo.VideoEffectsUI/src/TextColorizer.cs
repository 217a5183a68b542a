/*
 * A toolbar panel that sets the text and background colour of the selection in an attached
 * RichTextBox and keeps a separate alpha value for every character, which the RichTextBox cannot
 * store. Three parallel lists, kept at the text's length, hold that alpha; they are patched on
 * each TextChanged by diffing the new text against a saved copy. Selection changes are read back
 * into the buttons, and colour choices come from a HSVA popup or from a drop-down palette of fixed
 * and recent colours. Outside clicks close the palette through a thread mouse hook.
 * AddAlphaDataToRtf and ExtractAlphaData carry the per-character alpha through RTF, both as a
 * hidden ignorable group of runs and as inline control words before each text character.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Skins;
using Button = System.Windows.Forms.Button;
using Panel = System.Windows.Forms.Panel;
using RichTextBox = System.Windows.Forms.RichTextBox;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
	/// <summary>
	/// Holds colour state for the foreground and background targets and mirrors it onto four
	/// buttons: a colour button and a palette drop-down button for each target.
	/// </summary>
	public class TextColorizer : Panel
	{
		/// <summary>
		/// Opening of the ignorable RTF group that stores alpha runs as "f:start,length,alpha;" and
		/// "b:..." entries; the leading \* makes RTF readers skip the group.
		/// </summary>
		private const string RtfAlphaGroupPrefix = @"{\*\vegasrtfalpha ";
		private const string RtfAlphaKeyword = @"sfalpha";
		private const string RtfBackgroundAlphaKeyword = @"sfbgalpha";
		/// <summary>
		/// Inline alpha control words carry an integer in millionths, so 0.25 is written as 250000
		/// and 1.0 as 1000000.
		/// </summary>
		private const int RtfAlphaScale = 1000000;
		/// <summary>
		/// Guards the static list of instances that currently have a palette or colour popup open,
		/// so CloseAllPalettes can close them from any instance.
		/// </summary>
		private static readonly object openPalettesLock = new object();
		private static readonly List<TextColorizer> openPalettes = new List<TextColorizer>();
		/// <summary>
		/// Twelve colours, which fill exactly two rows of PaletteColumnCount cells; the background
		/// palette shows the first eleven after its no-fill cell.
		/// </summary>
		private static readonly Color[] DefaultColors = new Color[]
		{
			Color.Black,
			Color.White,
			Color.Red,
			Color.Green,
			Color.Blue,
			Color.Yellow,
			Color.Cyan,
			Color.Magenta,
			Color.Orange,
			Color.Purple,
			Color.Gray,
			Color.LightGray
		};

		/// <summary>
		/// Win32 RichEdit message and flag values used to read and set the automatic background
		/// effect of the selection, which the managed SelectionBackColor property cannot report or
		/// clear.
		/// </summary>
		private const int EM_GETCHARFORMAT = 1082;
		private const int EM_SETCHARFORMAT = 1092;
		private const int SCF_SELECTION = 0x0001;
		private const uint CFM_BACKCOLOR = 0x04000000;
		private const uint CFE_AUTOBACKCOLOR = 0x04000000;
		private const int PaletteColumnCount = 6;
		/// <summary>
		/// Chooses which colour an action changes; each button stores its target in Tag so shared
		/// click handlers can tell them apart.
		/// </summary>
		private enum ColorTarget
		{
			Foreground,
			Background
		}

		/// <summary>
		/// Layout of the Unicode CHARFORMAT2 structure passed to the RichEdit control; cbSize must
		/// be set to its marshalled size before each call so the control knows which structure
		/// version it receives.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct CHARFORMAT2
		{
			public int cbSize;
			public uint dwMask;
			public uint dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFaceName;
			public short wWeight;
			public short sSpacing;
			public int crBackColor;
			public int lcid;
			public uint dwReserved;
			public short sStyle;
			public short wKerning;
			public byte bUnderlineType;
			public byte bAnimation;
			public byte bRevAuthor;
			public byte bUnderlineColor;
		}

		/// <summary>
		/// Overload taking the format structure by reference so the control can fill it in for
		/// EM_GETCHARFORMAT.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(
			IntPtr hWnd,
			int msg,
			IntPtr wParam,
			ref CHARFORMAT2 lParam);

		/// <summary>
		/// Per-character background alpha; only meaningful where the matching backgroundAlphaSet
		/// entry is true, otherwise the character has automatic background.
		/// </summary>
		private readonly List<double> backgroundAlphas = new List<double>();
		/// <summary>
		/// True where a character has an explicit background colour; GetCommonAlpha and
		/// AddAlphaRuns ignore background alpha at indexes marked false.
		/// </summary>
		private readonly List<bool> backgroundAlphaSet = new List<bool>();
		/// <summary>
		/// Target that a palette cell click applies to; set when a colour or palette button is
		/// clicked.
		/// </summary>
		private ColorTarget activeTarget = ColorTarget.Foreground;
		private readonly Button backgroundColorButton;
		private readonly Button backgroundPaletteButton;
		private double backgroundAlpha = 1.0;
		private Color backgroundColor = Color.Yellow;
		private bool backgroundIsAutomatic = true;
		private PopupColor colorPopup = null;
		/// <summary>
		/// Last colour picked in the colour popup; it is added to the recent colours only once,
		/// when the popup closes, so dragging through many values does not fill the recent list.
		/// </summary>
		private Nullable<Color> colorPopupRecentColor = null;
		private Nullable<ColorTarget> colorPopupTarget = null;
		private readonly List<double> foregroundAlphas = new List<double>();
		private double foregroundAlpha = 1.0;
		private readonly Button foregroundColorButton;
		private Color foregroundColor = Color.Black;
		private readonly Button foregroundPaletteButton;
		/// <summary>
		/// Alpha given to characters inserted by typing or pasting; kept equal to the alpha at the
		/// caret or last applied, so new text continues the surrounding alpha.
		/// </summary>
		private double insertionBackgroundAlpha = 1.0;
		/// <summary>
		/// Whether inserted characters count as having an explicit background, i.e. their
		/// backgroundAlphaSet entry.
		/// </summary>
		private bool insertionBackgroundHasAlpha = false;
		private double insertionForegroundAlpha = 1.0;
		private PalettePopup paletteDropDown;
		private PaletteMouseHook paletteMouseHook;
		private Form paletteOwnerForm;
		/// <summary>
		/// Text seen at the last sync; SyncAlphaTrackingToText diffs against it to find which alpha
		/// entries to remove and insert.
		/// </summary>
		private string previousText = String.Empty;
		/// <summary>
		/// Selection saved when a popup opens and restored before a colour is applied from it; null
		/// means nothing to restore.
		/// </summary>
		private Nullable<int> pendingColorSelectionStart;
		private int pendingColorSelectionLength;
		private Nullable<ColorTarget> paletteTarget = null;
		private StyleManager styleManager;
		/// <summary>
		/// Set when an outside mouse-down over a palette button has already closed that button's
		/// palette, so the Click that follows does not reopen it.
		/// </summary>
		private Nullable<ColorTarget> suppressPaletteButtonClickTarget = null;
		/// <summary>
		/// True while alpha data is being replaced wholesale, so TextChanged does not diff against
		/// stale text.
		/// </summary>
		private bool suppressTextTracking;
		public ToolTip toolTip = new ToolTip();
		private RichTextBox targetRichTextBox;
		/// <summary>
		/// Nesting depth of Begin/EndInternalRichTextUpdate; while above zero, selection and text
		/// events from the RichTextBox are ignored.
		/// </summary>
		private int internalRichTextUpdateDepth;

		/// <summary>
		/// Lays the four buttons out left to right, each positioned from the previous button's
		/// Right, with a wider gap between the text pair and the background pair; at scale 1 they
		/// span 101 pixels of the 104 wide panel.
		/// </summary>
		public TextColorizer()
		{
			Height = ScaleForDpi(24);
			Width = ScaleForDpi(104);
			MinimumSize = new Size(ScaleForDpi(104), ScaleForDpi(24));
			Dock = DockStyle.None;
			BackColor = Color.Transparent;

			foregroundColorButton = CreateColorButton(new Point(0, ScaleForDpi(1)), new Size(ScaleForDpi(28), ScaleForDpi(22)), "A", "Text color", ColorTarget.Foreground);
			foregroundPaletteButton = CreatePaletteButton(new Point(foregroundColorButton.Right + ScaleForDpi(1), ScaleForDpi(1)), "Choose text color from palette", ColorTarget.Foreground);

			backgroundColorButton = CreateColorButton(new Point(foregroundPaletteButton.Right + ScaleForDpi(5), ScaleForDpi(1)), new Size(ScaleForDpi(30), ScaleForDpi(22)), "Bg", "Text background color", ColorTarget.Background);
			backgroundPaletteButton = CreatePaletteButton(new Point(backgroundColorButton.Right + ScaleForDpi(1), ScaleForDpi(1)), "Choose text background color from palette", ColorTarget.Background);

			UpdateColorButtons();
		}

		/// <summary>
		/// Attaching a box unhooks the old one, starts all alpha at 1.0 for the box's current
		/// length and takes its text as the diff baseline; detaching clears the alpha lists.
		/// </summary>
		public RichTextBox TargetRichTextBox
		{
			get { return targetRichTextBox; }
			set {
				if (targetRichTextBox != null) {
					targetRichTextBox.SelectionChanged -= TargetRichTextBox_SelectionChanged;
					targetRichTextBox.TextChanged -= TargetRichTextBox_TextChanged;
				}
				targetRichTextBox = value;
				if (targetRichTextBox != null) {
					targetRichTextBox.SelectionChanged += TargetRichTextBox_SelectionChanged;
					targetRichTextBox.TextChanged += TargetRichTextBox_TextChanged;
					// Existing text has no known alpha yet, so every character starts opaque with
					// automatic background.
					ResetAlphaTracking(targetRichTextBox.TextLength);
					previousText = targetRichTextBox.Text;
					UpdateFromSelection();
				} else {
					ResetAlphaTracking(0);
					previousText = String.Empty;
				}
			}
		}

		public event EventHandler ColorChanged;

		private Button CreateColorButton(Point location,
			Size size, string text, string tooltip,
			ColorTarget target)
		{
			Button button = new Button();
			button.Text = text;
			button.Size = size;
			button.Location = location;
			button.FlatStyle = FlatStyle.Flat;
			button.UseVisualStyleBackColor = false;
			button.Tag = target;
			button.Click += CurrentColorButton_Click;
			toolTip.SetToolTip(button, tooltip);
			this.Controls.Add(button);
			return button;
		}

		private Button CreatePaletteButton(Point location, string tooltip, ColorTarget target)
		{
			Button button = new DropDownButton();
			button.Size = new Size(ScaleForDpi(18), ScaleForDpi(22));
			button.Location = location;
			button.Tag = target;
			button.Click += PaletteButton_Click;
			toolTip.SetToolTip(button, tooltip);
			this.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Selection moves caused by this control's own updates are ignored;
		/// EndInternalRichTextUpdate rereads the selection once at the end.
		/// </summary>
		private void TargetRichTextBox_SelectionChanged(object sender, EventArgs e)
		{
			if (internalRichTextUpdateDepth > 0) return;
			UpdateFromSelection();
		}

		private void TargetRichTextBox_TextChanged(object sender, EventArgs e)
		{
			// Text changes are folded into the alpha lists unless alpha data is being replaced or
			// the change comes from an internal update.
			if (suppressTextTracking || internalRichTextUpdateDepth > 0 || targetRichTextBox == null) return;
			SyncAlphaTrackingToText(targetRichTextBox.Text);
		}

		/// <summary>
		/// Calls must be paired with EndInternalRichTextUpdate; nested pairs are allowed.
		/// </summary>
		internal void BeginInternalRichTextUpdate()
		{
			internalRichTextUpdateDepth++;
		}

		/// <summary>
		/// An unmatched End at depth zero is ignored; the last End refreshes the buttons from the
		/// final selection.
		/// </summary>
		internal void EndInternalRichTextUpdate()
		{
			if (internalRichTextUpdateDepth == 0) return;
			internalRichTextUpdateDepth--;
			if (internalRichTextUpdateDepth == 0) {
				UpdateFromSelection();
			}
		}

		/// <summary>
		/// Rebuilds the three parallel lists at the given length with opaque alpha and no explicit
		/// background.
		/// </summary>
		private void ResetAlphaTracking(int length)
		{
			foregroundAlphas.Clear();
			backgroundAlphas.Clear();
			backgroundAlphaSet.Clear();
			for (int i = 0; i < length; i++) {
				foregroundAlphas.Add(1.0);
				backgroundAlphas.Add(1.0);
				backgroundAlphaSet.Add(false);
			}
		}

		/// <summary>
		/// Finds the changed middle of the text by its common prefix and suffix and replaces the
		/// matching alpha entries. For "abcd" to "abXYd" the prefix is 2 and the suffix 1, so one
		/// entry at index 2 is removed and two entries with the insertion alpha are inserted at
		/// indexes 2 and 3.
		/// </summary>
		private void SyncAlphaTrackingToText(string newText)
		{
			if (newText == null) newText = String.Empty;
			string oldText = previousText ?? String.Empty;
			if (oldText == newText) return;

			int prefix = 0;
			while (prefix < oldText.Length &&
				prefix < newText.Length &&
				oldText[prefix] == newText[prefix]) {
				prefix++;
			}

			// The suffix is bounded by what remains after the prefix in both strings, so prefix
			// and suffix never overlap; for "aa" to "aaa" this gives prefix 2, suffix 0 and one
			// inserted character.
			int suffix = 0;
			while (suffix < oldText.Length - prefix &&
				suffix < newText.Length - prefix &&
				oldText[oldText.Length - 1 - suffix] == newText[newText.Length - 1 - suffix]) {
				suffix++;
			}

			int removedLength = oldText.Length - prefix - suffix;
			int insertedLength = newText.Length - prefix - suffix;
			// Brings the lists to the old length first so the removal and insertion indexes are
			// valid even if the lists had drifted.
			EnsureAlphaLength(oldText.Length);

			if (removedLength > 0) {
				int index = Math.Min(prefix, foregroundAlphas.Count);
				int count = Math.Min(removedLength, foregroundAlphas.Count - index);
				foregroundAlphas.RemoveRange(index, count);
				backgroundAlphas.RemoveRange(index, count);
				backgroundAlphaSet.RemoveRange(index, count);
			}
			for (int i = 0; i < insertedLength; i++) {
				int index = Math.Min(prefix + i, foregroundAlphas.Count);
				foregroundAlphas.Insert(index, insertionForegroundAlpha);
				backgroundAlphas.Insert(index, insertionBackgroundAlpha);
				backgroundAlphaSet.Insert(index, insertionBackgroundHasAlpha);
			}

			// Final pad or trim guarantees the lists match the new text length whatever the clamps
			// above did.
			EnsureAlphaLength(newText.Length);
			previousText = newText;
		}

		private void EnsureAlphaLength()
		{
			EnsureAlphaLength(targetRichTextBox != null ? targetRichTextBox.TextLength : 0);
		}

		private void EnsureAlphaLength(int length)
		{
			while (foregroundAlphas.Count < length) {
				foregroundAlphas.Add(1.0);
				backgroundAlphas.Add(1.0);
				backgroundAlphaSet.Add(false);
			}
			while (foregroundAlphas.Count > length) {
				int removeCount = foregroundAlphas.Count - length;
				foregroundAlphas.RemoveRange(length, removeCount);
				backgroundAlphas.RemoveRange(length, removeCount);
				backgroundAlphaSet.RemoveRange(length, removeCount);
			}
		}

		/// <summary>
		/// Alpha shared by the whole range, or 1.0 when the range holds different values.
		/// </summary>
		private double GetCommonForegroundAlpha(int start, int length)
		{
			EnsureAlphaLength();
			return GetCommonAlpha(foregroundAlphas, null, start, length, 1.0);
		}

		private double GetCommonBackgroundAlpha(int start, int length)
		{
			EnsureAlphaLength();
			return GetCommonAlpha(backgroundAlphas, backgroundAlphaSet, start, length, 1.0);
		}

		/// <summary>
		/// Returns the value common to all usable entries in the range, or the fallback when they
		/// differ or none is usable. A zero-length range looks at the character before the caret:
		/// start 5, length 0 reads index 4 only. With alphas [1, 1, 0.5, 0.5] a range of 2 from
		/// index 2 gives 0.5, and from index 1 gives the fallback.
		/// </summary>
		private static double GetCommonAlpha(List<double> alphas, List<bool> alphaSet, int start, int length, double fallback)
		{
			if (alphas.Count == 0) return fallback;
			if (length <= 0) {
				if (start > 0) start--;
				length = 1;
			}
			// Clamps start into the list and guarantees at least one index is checked, even when
			// start is past the end.
			start = Math.Max(0, Math.Min(start, alphas.Count - 1));
			int end = Math.Max(start + 1, Math.Min(start + length, alphas.Count));
			double result = fallback;
			bool hasUsableAlpha = false;
			for (int i = start; i < end; i++) {
				// Background entries without an explicit colour do not take part; if every entry
				// is skipped the fallback is returned.
				if (alphaSet != null && !alphaSet[i]) continue;
				if (!hasUsableAlpha) {
					result = alphas[i];
					hasUsableAlpha = true;
					continue;
				}
				// Values within a millionth count as equal, matching the resolution of the inline
				// RTF alpha.
				if (Math.Abs(result - alphas[i]) > 0.000001) {
					return fallback;
				}
			}
			return hasUsableAlpha ? result : fallback;
		}

		/// <summary>
		/// Reads the selection's colours back into the button state and the insertion alphas, so
		/// typing continues with what is at the caret.
		/// </summary>
		private void UpdateFromSelection()
		{
			if (targetRichTextBox == null) return;

			Color selectionColor = targetRichTextBox.SelectionColor;
			// An empty SelectionColor leaves the foreground state as it was.
			if (!selectionColor.IsEmpty) {
				foregroundColor = MakeOpaque(selectionColor);
				foregroundAlpha = GetCommonForegroundAlpha(
					targetRichTextBox.SelectionStart,
					targetRichTextBox.SelectionLength);
				insertionForegroundAlpha = foregroundAlpha;
			}

			// Background state only changes when the native format gives a clear answer; a null
			// result keeps the previous colour and automatic flag.
			Color selectionBackColor = targetRichTextBox.SelectionBackColor;
			Nullable<bool> backIsAutomatic = GetSelectionBackColorAutomatic(targetRichTextBox);
			// RichTextBox gives the control's back colour for automatic background, so the
			// automatic state is read from the control and shows as "no fill". Mixed backgrounds
			// keep the previous state.
			if (backIsAutomatic == false && !selectionBackColor.IsEmpty) {
				backgroundIsAutomatic = false;
				backgroundColor = MakeOpaque(selectionBackColor);
				backgroundAlpha = GetCommonBackgroundAlpha(
					targetRichTextBox.SelectionStart,
					targetRichTextBox.SelectionLength);
				insertionBackgroundAlpha = backgroundAlpha;
				insertionBackgroundHasAlpha = true;
			} else if (backIsAutomatic == true) {
				backgroundIsAutomatic = true;
				backgroundAlpha = 1.0;
				insertionBackgroundHasAlpha = false;
			}

			UpdateColorButtons();
		}

		/// <summary>
		/// Returns true for automatic background, false for a set colour, or null when the
		/// selection has mixed backgrounds.
		/// </summary>
		private static Nullable<bool> GetSelectionBackColorAutomatic(RichTextBox richTextBox)
		{
			// Without a window handle, or off Windows, the native message is unavailable and an
			// empty SelectionBackColor is taken as automatic.
			if (!richTextBox.IsHandleCreated || Environment.OSVersion.Platform != PlatformID.Win32NT)
				return richTextBox.SelectionBackColor.IsEmpty;
			CHARFORMAT2 fmt = new CHARFORMAT2();
			fmt.cbSize = Marshal.SizeOf(typeof(CHARFORMAT2));
			SendMessage(richTextBox.Handle, EM_GETCHARFORMAT, (IntPtr)SCF_SELECTION, ref fmt);
			// The control clears CFM_BACKCOLOR in the returned mask when the background differs
			// across the selection, which is reported as null.
			if ((fmt.dwMask & CFM_BACKCOLOR) == 0) return null;
			return (fmt.dwEffects & CFE_AUTOBACKCOLOR) != 0;
		}

		public void UpdateStyle(StyleManager manager)
		{
			styleManager = manager;
			if (colorPopup != null) {
				colorPopup.UpdateStyle(manager);
			}
		}

		/// <summary>
		/// Closes any palette first so only one popup is shown; clicking the same colour button
		/// again closes its popup instead.
		/// </summary>
		private void CurrentColorButton_Click(object sender, EventArgs e)
		{
			ClosePaletteDropDown();
			ColorTarget target = GetTarget(sender, ColorTarget.Foreground);
			activeTarget = target;
			ShowColorPopup(target);
		}

		/// <summary>
		/// Toggles the palette of this target: a click on the button of an open palette closes it,
		/// and a click that was already handled by the outside mouse-down hook is swallowed.
		/// </summary>
		private void PaletteButton_Click(object sender, EventArgs e)
		{
			ColorTarget target = GetTarget(sender, ColorTarget.Foreground);
			if (suppressPaletteButtonClickTarget != null) {
				ColorTarget suppressedTarget = suppressPaletteButtonClickTarget.Value;
				suppressPaletteButtonClickTarget = null;
				if (suppressedTarget == target) return;
			}
			if (paletteDropDown != null && paletteDropDown.Visible && paletteTarget == target) {
				ClosePaletteDropDown();
				return;
			}
			activeTarget = target;
			ShowPalette(target);
		}

		/// <summary>
		/// Reads the target from the sender's Tag, falling back when the sender is not a tagged
		/// control.
		/// </summary>
		private ColorTarget GetTarget(object sender, ColorTarget fallback)
		{
			Control control = sender as Control;
			if (control != null && control.Tag is ColorTarget) {
				return (ColorTarget)control.Tag;
			}
			return fallback;
		}

		private Color GetCurrentColor(ColorTarget target)
		{
			return target == ColorTarget.Background ? backgroundColor : foregroundColor;
		}

		/// <summary>
		/// Closes both popups before opening, saves the selection, and installs the mouse hook and
		/// registry entry that the close path removes again.
		/// </summary>
		private void ShowPalette(ColorTarget target)
		{
			CloseColorPopup();
			ClosePaletteDropDown();
			AttachOwnerForm();
			// Saved now because the selection may change while the palette is open;
			// PaletteCell_Click restores it before applying.
			CapturePendingColorSelection();
			paletteDropDown = CreatePaletteDropDown(target);
			paletteTarget = target;

			Control ownerButton = target == ColorTarget.Background ? backgroundColorButton : foregroundColorButton;
			paletteDropDown.Show(this, new Point(ownerButton.Left, ownerButton.Bottom + 1));
			SetPaletteButtonOpen(target, true);
			InstallPaletteMouseHook();
			RegisterOpenPalette();
		}

		/// <summary>
		/// Opens the HSVA colour popup seeded with the current colour and alpha of the target; a
		/// second click on the same target closes it.
		/// </summary>
		private void ShowColorPopup(ColorTarget target)
		{
			if (colorPopup != null && colorPopup.Visible && colorPopupTarget == target) {
				CloseColorPopup();
				return;
			}
			CloseColorPopup();
			AttachOwnerForm();
			CapturePendingColorSelection();

			colorPopup = new PopupColor(false);
			colorPopup.ShowAlpha = true;
			colorPopup.ColorSpace = ColorSpace.HSVA;
			colorPopup.Value = ColorToValue(GetCurrentColor(target), GetCurrentAlpha(target));
			if (styleManager != null) {
				colorPopup.UpdateStyle(styleManager);
			}
			colorPopup.ValueChanged += ColorPopup_ValueChanged;
			colorPopup.Disposed += ColorPopup_Disposed;
			colorPopupRecentColor = null;
			colorPopupTarget = target;

			Control ownerButton = target == ColorTarget.Background ? backgroundColorButton : foregroundColorButton;
			// Shifts the popup left by a third of its width so it sits roughly centred under the
			// button.
			Point location = new Point(ownerButton.Left - colorPopup.Width / 3, ownerButton.Bottom + 1);
			colorPopup.Show(this, this.PointToScreen(location));
			RegisterOpenPalette();
		}

		/// <summary>
		/// Fields are cleared before the popup is closed, so the Disposed handler, which is
		/// detached first anyway, finds nothing to clear again; the last picked colour is committed
		/// to the recent list here.
		/// </summary>
		private void CloseColorPopup()
		{
			PopupColor popup = colorPopup;
			CommitColorPopupRecentColor();
			colorPopup = null;
			colorPopupTarget = null;
			colorPopupRecentColor = null;
			pendingColorSelectionStart = null;
			UnregisterOpenPalette();
			if (popup != null) {
				popup.ValueChanged -= ColorPopup_ValueChanged;
				popup.Disposed -= ColorPopup_Disposed;
				if (!popup.IsDisposed) {
					popup.Close();
				}
			}
		}

		/// <summary>
		/// Runs when the popup is disposed from outside; state is cleared only if the disposed
		/// popup is still the current one.
		/// </summary>
		private void ColorPopup_Disposed(object sender, EventArgs e)
		{
			if (object.ReferenceEquals(sender, colorPopup)) {
				CommitColorPopupRecentColor();
				colorPopup = null;
				colorPopupTarget = null;
				colorPopupRecentColor = null;
				pendingColorSelectionStart = null;
			}
			UnregisterOpenPalette();
		}

		private void CommitColorPopupRecentColor()
		{
			if (colorPopupRecentColor != null) {
				RecentColorStore.Add(colorPopupRecentColor.Value);
				colorPopupRecentColor = null;
			}
		}

		/// <summary>
		/// Applies each value live without moving focus or recording a recent colour; the selection
		/// is restored first so every change hits the range selected when the popup opened.
		/// </summary>
		private void ColorPopup_ValueChanged(object from, ColorValue color)
		{
			if (colorPopupTarget == null) return;
			Color selectedColor = color.ToColor();
			colorPopupRecentColor = selectedColor;
			RestorePendingColorSelection();
			ApplyColor(colorPopupTarget.Value, selectedColor, color.A, false, false);
		}

		private double GetCurrentAlpha(ColorTarget target)
		{
			return target == ColorTarget.Background ? backgroundAlpha : foregroundAlpha;
		}

		/// <summary>
		/// Converts to 0..1 channels for the popup; an empty colour is shown as black.
		/// </summary>
		private static ColorValue ColorToValue(Color color, double alpha)
		{
			if (color.IsEmpty) {
				color = Color.Black;
			}
			return new ColorValue(color.R / 255.0, color.G / 255.0, color.B / 255.0, LimitAlpha(alpha));
		}

		/// <summary>
		/// Builds a borderless popup with a six-column grid: an optional no-fill cell, the default
		/// colours, then recent colours on their own row with alpha shown.
		/// </summary>
		private PalettePopup CreatePaletteDropDown(ColorTarget target)
		{
			PalettePopup popup = new PalettePopup();
			popup.BackColor = Skins.Skins.Colors.Background;
			popup.ForeColor = Skins.Skins.Colors.GrayText;
			popup.FormClosed += PaletteDropDown_Closed;

			TableLayoutPanel palette = new TableLayoutPanel();
			palette.AutoSize = true;
			palette.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			palette.BackColor = Skins.Skins.Colors.Background;
			palette.Padding = new Padding(3);
			palette.Margin = Padding.Empty;
			palette.Location = new Point(PalettePopup.BorderWidth, PalettePopup.BorderWidth);
			palette.ColumnCount = PaletteColumnCount;
			palette.RowCount = 2;

			if (target == ColorTarget.Background) {
				ColorCell noFillCell = ColorCell.NoFill();
				noFillCell.Click += PaletteCell_Click;
				palette.Controls.Add(noFillCell);
			}

			// Background drops the last default colour so that no-fill plus eleven colours still
			// fill two full rows.
			int defaultColorCount = target == ColorTarget.Background
				? DefaultColors.Length - 1
				: DefaultColors.Length;
			for (int i = 0; i < defaultColorCount; i++) {
				ColorCell cell = new ColorCell(DefaultColors[i]);
				cell.Click += PaletteCell_Click;
				palette.Controls.Add(cell);
			}

			Color[] recentColors = RecentColorStore.Colors;
			if (recentColors.Length > 0) {
				AddPaletteRowPadding(palette);
				foreach (Color color in recentColors) {
					ColorCell cell = new ColorCell(color, true);
					cell.Click += PaletteCell_Click;
					palette.Controls.Add(cell);
				}
			}

			popup.Controls.Add(palette);
			Size preferredSize = palette.GetPreferredSize(Size.Empty);
			popup.ClientSize = new Size(preferredSize.Width + PalettePopup.BorderWidth * 2,
				preferredSize.Height + PalettePopup.BorderWidth * 2);
			return popup;
		}

		/// <summary>
		/// Fills the current row with blank 22 by 22 spacers so the next cell starts a new row;
		/// with 8 cells the remainder is 2 and four spacers are added, with 12 none.
		/// </summary>
		private static void AddPaletteRowPadding(TableLayoutPanel palette)
		{
			int remainder = palette.Controls.Count % PaletteColumnCount;
			if (remainder == 0) return;

			for (int i = remainder; i < PaletteColumnCount; i++) {
				Panel spacer = new Panel();
				spacer.Size = new Size(22, 22);
				spacer.Margin = new Padding(2);
				palette.Controls.Add(spacer);
			}
		}

		/// <summary>
		/// No-fill clears the background of the current selection; other cells restore the saved
		/// selection and apply the cell's opaque colour and its own alpha to the active target.
		/// </summary>
		private void PaletteCell_Click(object sender, EventArgs e)
		{
			ColorCell cell = sender as ColorCell;
			if (cell == null) return;
			if (cell.IsNoFill) {
				ApplyNoBackground();
			} else {
				RestorePendingColorSelection();
				ApplyColor(activeTarget, cell.Value, cell.Alpha, true);
			}
			ClosePaletteDropDown();
		}

		private void CapturePendingColorSelection()
		{
			if (targetRichTextBox == null) {
				pendingColorSelectionStart = null;
				pendingColorSelectionLength = 0;
				return;
			}
			pendingColorSelectionStart = targetRichTextBox.SelectionStart;
			pendingColorSelectionLength = targetRichTextBox.SelectionLength;
		}

		/// <summary>
		/// Clamps the saved range to the current text length, since text may have shrunk: start 10,
		/// length 5 on a 12-character text selects 10 to 12.
		/// </summary>
		private void RestorePendingColorSelection()
		{
			if (pendingColorSelectionStart == null || targetRichTextBox == null) return;
			int start = Math.Max(0, Math.Min(pendingColorSelectionStart.Value, targetRichTextBox.TextLength));
			int length = Math.Max(0, Math.Min(pendingColorSelectionLength, targetRichTextBox.TextLength - start));
			targetRichTextBox.Select(start, length);
		}

		/// <summary>
		/// Clears state and the hook before hiding, so handlers that run during the close see no
		/// open palette.
		/// </summary>
		private void ClosePaletteDropDown()
		{
			PalettePopup popup = paletteDropDown;
			paletteDropDown = null;
			paletteTarget = null;
			pendingColorSelectionStart = null;
			RemovePaletteMouseHook();
			ClearPaletteButtonOpenState();
			UnregisterOpenPalette();
			if (popup != null) {
				popup.FormClosed -= PaletteDropDown_Closed;
				if (!popup.IsDisposed) {
					popup.Hide();
					// Disposal is posted to the message loop so a popup is not destroyed while one
					// of its own cells is still handling a click; without a usable handle it is
					// disposed directly.
					if (this.IsHandleCreated && !this.Disposing && !this.IsDisposed) {
						this.BeginInvoke((MethodInvoker)popup.Dispose);
					} else {
						popup.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Handles the popup closing by other means; state is reset only if it is still the current
		/// palette.
		/// </summary>
		private void PaletteDropDown_Closed(object sender, FormClosedEventArgs e)
		{
			PalettePopup popup = sender as PalettePopup;
			if (popup == null) return;
			popup.FormClosed -= PaletteDropDown_Closed;
			if (object.ReferenceEquals(popup, paletteDropDown)) {
				paletteDropDown = null;
				paletteTarget = null;
			}
			RemovePaletteMouseHook();
			ClearPaletteButtonOpenState();
			UnregisterOpenPalette();
		}

		/// <summary>
		/// Adds this instance once to the shared registry read by CloseAllPalettes.
		/// </summary>
		private void RegisterOpenPalette()
		{
			lock (openPalettesLock) {
				if (!openPalettes.Contains(this)) {
					openPalettes.Add(this);
				}
			}
		}

		private void UnregisterOpenPalette()
		{
			lock (openPalettesLock) {
				openPalettes.Remove(this);
			}
		}

		/// <summary>
		/// Sets the pressed look of the given target's drop-down button.
		/// </summary>
		private void SetPaletteButtonOpen(ColorTarget target, bool open)
		{
			DropDownButton dropDownButton = (target == ColorTarget.Background ? backgroundPaletteButton : foregroundPaletteButton) as DropDownButton;
			if (dropDownButton != null) dropDownButton.Open = open;
		}

		private void ClearPaletteButtonOpenState()
		{
			DropDownButton foregroundButton = foregroundPaletteButton as DropDownButton;
			if (foregroundButton != null) foregroundButton.Open = false;
			DropDownButton backgroundButton = backgroundPaletteButton as DropDownButton;
			if (backgroundButton != null) backgroundButton.Open = false;
		}

		/// <summary>
		/// Creates the hook object once and reuses it; Install itself ignores repeated calls.
		/// </summary>
		private void InstallPaletteMouseHook()
		{
			if (paletteMouseHook == null) {
				paletteMouseHook = new PaletteMouseHook(this);
			}
			paletteMouseHook.Install();
		}

		private void RemovePaletteMouseHook()
		{
			if (paletteMouseHook != null) {
				paletteMouseHook.Uninstall();
			}
		}

		/// <summary>
		/// Called on every mouse-down in this thread while the hook is in place. Clicks inside the
		/// palette are left alone; a click on the same target's palette button closes the palette
		/// and marks that button's next Click to be swallowed; a click on the other palette button
		/// is left to its Click, which replaces the palette; any other click closes it.
		/// </summary>
		private void HandlePaletteOutsideMouseDown()
		{
			if (paletteDropDown == null || paletteDropDown.IsDisposed || !paletteDropDown.Visible) return;

			Point screenPoint = Control.MousePosition;
			// The popup is a top-level form, so its Bounds are already in screen coordinates like
			// MousePosition.
			if (paletteDropDown.Bounds.Contains(screenPoint)) return;

			ColorTarget? buttonTarget = GetPaletteButtonTarget(screenPoint);
			if (buttonTarget != null) {
				if (paletteTarget != null && buttonTarget.Value == paletteTarget.Value) {
					suppressPaletteButtonClickTarget = buttonTarget.Value;
					ClosePaletteDropDown();
				}
				return;
			}

			ClosePaletteDropDown();
		}

		private bool PaletteButtonBoundsContains(Point screenPoint)
		{
			return GetPaletteButtonTarget(screenPoint) != null;
		}

		/// <summary>
		/// Tests screen hits against each palette button, so hidden or handle-less buttons never
		/// match.
		/// </summary>
		private ColorTarget? GetPaletteButtonTarget(Point screenPoint)
		{
			if (ControlBoundsContains(foregroundPaletteButton, screenPoint)) {
				return ColorTarget.Foreground;
			}
			if (ControlBoundsContains(backgroundPaletteButton, screenPoint)) {
				return ColorTarget.Background;
			}
			return null;
		}

		private static bool ControlBoundsContains(Control control, Point screenPoint)
		{
			if (control == null || !control.IsHandleCreated || !control.Visible) return false;
			return control.RectangleToScreen(control.ClientRectangle).Contains(screenPoint);
		}

		/// <summary>
		/// Subscribes to the form that contains this control so its closing or hiding also closes
		/// the popups; the same form is not subscribed twice.
		/// </summary>
		private void AttachOwnerForm()
		{
			Form ownerForm = this.FindForm();
			if (object.ReferenceEquals(ownerForm, paletteOwnerForm)) return;

			DetachOwnerForm();
			paletteOwnerForm = ownerForm;
			if (paletteOwnerForm != null) {
				paletteOwnerForm.FormClosing += OwnerForm_FormClosing;
				paletteOwnerForm.FormClosed += OwnerForm_FormClosed;
				paletteOwnerForm.VisibleChanged += OwnerForm_VisibleChanged;
			}
		}

		private void DetachOwnerForm()
		{
			if (paletteOwnerForm != null) {
				paletteOwnerForm.FormClosing -= OwnerForm_FormClosing;
				paletteOwnerForm.FormClosed -= OwnerForm_FormClosed;
				paletteOwnerForm.VisibleChanged -= OwnerForm_VisibleChanged;
				paletteOwnerForm = null;
			}
		}

		/// <summary>
		/// Closes the popups of every registered instance. The registry is copied under the lock
		/// because each close unregisters its instance and would otherwise change the list during
		/// iteration.
		/// </summary>
		public static void CloseAllPalettes()
		{
			TextColorizer[] palettes;
			lock (openPalettesLock) {
				palettes = openPalettes.ToArray();
			}
			foreach (TextColorizer palette in palettes) {
				if (palette != null) {
					palette.ClosePaletteDropDown();
					palette.CloseColorPopup();
				}
			}
		}

		/// <summary>
		/// Watches mouse-down messages of the UI thread while a palette is open, through a
		/// thread-local WH_MOUSE hook on Windows or an application message filter elsewhere.
		/// </summary>
		private sealed class PaletteMouseHook : IMessageFilter
		{
			private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

			private const int WH_MOUSE = 7;
			private const int WM_LBUTTONDOWN = 0x0201;
			private const int WM_RBUTTONDOWN = 0x0204;
			private const int WM_MBUTTONDOWN = 0x0207;
			private const int WM_XBUTTONDOWN = 0x020B;
			private const int WM_NCLBUTTONDOWN = 0x00A1;
			private const int WM_NCRBUTTONDOWN = 0x00A4;
			private const int WM_NCMBUTTONDOWN = 0x00A7;
			private const int WM_NCXBUTTONDOWN = 0x00AB;

			[DllImport("user32.dll", SetLastError = true)]
			private static extern IntPtr SetWindowsHookEx(int hookType, HookProc callback, IntPtr moduleHandle, int threadId);

			[DllImport("user32.dll", SetLastError = true)]
			private static extern bool UnhookWindowsHookEx(IntPtr hookHandle);

			[DllImport("user32.dll")]
			private static extern IntPtr CallNextHookEx(IntPtr hookHandle, int code, IntPtr wParam, IntPtr lParam);

			[DllImport("kernel32.dll")]
			private static extern int GetCurrentThreadId();

			/// <summary>
			/// The delegate is kept in a field so it stays alive for as long as native code may
			/// call it through the hook.
			/// </summary>
			private readonly HookProc hookProc;
			private readonly TextColorizer owner;
			private IntPtr hookHandle = IntPtr.Zero;
			// Off Windows a message filter on this UI thread stands in for the thread mouse hook.
			private readonly bool useMessageFilter = Environment.OSVersion.Platform != PlatformID.Win32NT;
			private bool filterInstalled;

			public PaletteMouseHook(TextColorizer owner)
			{
				this.owner = owner;
				this.hookProc = HookCallback;
			}

			/// <summary>
			/// Repeated calls are harmless: the filter is added once and an existing hook handle is
			/// reused.
			/// </summary>
			public void Install()
			{
				if (useMessageFilter) {
					if (!filterInstalled) Application.AddMessageFilter(this);
					filterInstalled = true;
					return;
				}
				if (hookHandle != IntPtr.Zero) return;
				hookHandle = SetWindowsHookEx(WH_MOUSE, hookProc, IntPtr.Zero, GetCurrentThreadId());
			}

			/// <summary>
			/// Removes whichever mechanism is active and clears the handle before unhooking, so a
			/// later Install starts fresh.
			/// </summary>
			public void Uninstall()
			{
				if (filterInstalled) {
					filterInstalled = false;
					Application.RemoveMessageFilter(this);
				}
				if (hookHandle == IntPtr.Zero) return;
				IntPtr handle = hookHandle;
				hookHandle = IntPtr.Zero;
				UnhookWindowsHookEx(handle);
			}

			/// <summary>
			/// Negative codes must be passed on untouched; the next hook is always called so other
			/// hooks still see the message.
			/// </summary>
			private IntPtr HookCallback(int code, IntPtr wParam, IntPtr lParam)
			{
				IntPtr handle = hookHandle;
				if (code >= 0 && owner != null && IsMouseDownMessage(wParam.ToInt32())) {
					owner.HandlePaletteOutsideMouseDown();
				}
				return CallNextHookEx(handle, code, wParam, lParam);
			}

			/// <summary>
			/// Returns false so the mouse message is still delivered normally after the palette
			/// check.
			/// </summary>
			bool IMessageFilter.PreFilterMessage(ref Message m)
			{
				if (owner != null && IsMouseDownMessage(m.Msg)) {
					owner.HandlePaletteOutsideMouseDown();
				}
				return false;
			}

			/// <summary>
			/// Button-down messages for all mouse buttons, in client and non-client areas, count as
			/// clicks.
			/// </summary>
			private static bool IsMouseDownMessage(int message)
			{
				switch (message) {
					case WM_LBUTTONDOWN:
					case WM_RBUTTONDOWN:
					case WM_MBUTTONDOWN:
					case WM_XBUTTONDOWN:
					case WM_NCLBUTTONDOWN:
					case WM_NCRBUTTONDOWN:
					case WM_NCMBUTTONDOWN:
					case WM_NCXBUTTONDOWN:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Borderless tool window with a drop shadow that never takes activation, so the
		/// RichTextBox keeps focus while the palette is open; outside clicks are caught by the
		/// mouse hook instead.
		/// </summary>
		private sealed class PalettePopup : Form
		{
			public const int BorderWidth = 1;
			private const int CS_DROPSHADOW = 0x00020000;
			private const int WS_EX_TOOLWINDOW = 0x00000080;
			private const int WS_EX_NOACTIVATE = 0x08000000;

			public PalettePopup()
			{
				this.FormBorderStyle = FormBorderStyle.None;
				this.ShowInTaskbar = false;
				this.StartPosition = FormStartPosition.Manual;
				this.AutoScaleMode = AutoScaleMode.None;
				this.MinimumSize = Size.Empty;
				this.SetStyle(ControlStyles.ResizeRedraw, true);
			}

			protected override bool ShowWithoutActivation { get { return true; } }

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams createParams = base.CreateParams;
					createParams.ClassStyle |= CS_DROPSHADOW;
					createParams.ExStyle |= WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE;
					return createParams;
				}
			}

			/// <summary>
			/// Positions the popup from a point in the owner's client coordinates before showing
			/// it.
			/// </summary>
			public void Show(Control owner, Point clientLocation)
			{
				this.Location = owner.PointToScreen(clientLocation);
				base.Show();
			}

			/// <summary>
			/// Draws a one-pixel frame inside the client area, matching BorderWidth used when
			/// sizing the popup.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				using (Pen pen = new Pen(Skins.Skins.Colors.ControlDark)) {
					e.Graphics.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
				}
			}
		}

		/// <summary>
		/// Owner-drawn drop-down button that looks highlighted while hovered or while its palette
		/// is open.
		/// </summary>
		private class DropDownButton : Button
		{
			private bool hot;
			private bool open;

			public DropDownButton()
			{
				this.SetStyle(ControlStyles.UserPaint, true);
			}

			public bool Open
			{
				get { return open; }
				set
				{
					if (open != value) {
						open = value;
						this.Invalidate();
					}
				}
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				hot = true;
				this.Invalidate();
				base.OnMouseEnter(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				hot = false;
				this.Invalidate();
				base.OnMouseLeave(e);
			}

			/// <summary>
			/// Fills the button, draws a frame one pixel inside the client size, and draws a
			/// downward triangle centred in the button; at scale 1 it is 7 by 4 pixels.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				Rectangle bounds = this.ClientRectangle;
				bounds.Width -= 1;
				bounds.Height -= 1;

				bool highlighted = this.Enabled && (hot || open);
				Color backColor = highlighted ? Skins.Skins.Colors.ButtonHighlight : Skins.Skins.Colors.Background;
				using (Brush brush = new SolidBrush(backColor)) {
					e.Graphics.FillRectangle(brush, this.ClientRectangle);
				}
				using (Pen pen = new Pen(Skins.Skins.Colors.Background)) {
					e.Graphics.DrawRectangle(pen, bounds);
				}

				Color textColor = this.Enabled
					? TextColorizer.GetButtonArrowColor(backColor)
					: SystemColors.GrayText;
				int width = TextColorizer.ScaleForDpi(7);
				int height = TextColorizer.ScaleForDpi(4);
				int left = this.ClientRectangle.Left + (this.ClientRectangle.Width - width + 1) / 2;
				int top = this.ClientRectangle.Top + (this.ClientRectangle.Height - height) / 2 + 1;
				Point[] arrow = new Point[]
				{
					new Point(left, top),
					new Point(left + width - 1, top),
					new Point(left + width / 2, top + height)
				};
				using (Brush brush = new SolidBrush(textColor)) {
					e.Graphics.FillPolygon(brush, arrow);
				}
			}
		}

		/// <summary>
		/// Palette swatch storing an opaque colour and its alpha separately; the no-fill cell draws
		/// white with a red diagonal.
		/// </summary>
		private class ColorCell : Control
		{
			private bool hot;

			public ColorCell(Color color)
				: this(color, false)
			{
			}

			/// <summary>
			/// Splits the colour into Value at full opacity and Alpha from 0 to 1; an alpha byte of
			/// 128 gives 128 / 255, about 0.502.
			/// </summary>
			public ColorCell(Color color, bool showAlpha)
			{
				this.Value = Color.FromArgb(255, color.R, color.G, color.B);
				this.Alpha = color.A / 255.0;
				this.ShowAlpha = showAlpha;
				this.IsNoFill = false;
				this.Size = new Size(22, 22);
				this.Margin = new Padding(2);
				this.Cursor = Cursors.Hand;
			}

			public Color Value { get; }

			public double Alpha { get; }

			public bool IsNoFill { get; private set; }

			public bool ShowAlpha { get; }

			/// <summary>
			/// Built from Color.Empty; IsNoFill makes painting and clicks treat it as the no-fill
			/// choice.
			/// </summary>
			public static ColorCell NoFill()
			{
				ColorCell cell = new ColorCell(Color.Empty);
				cell.IsNoFill = true;
				return cell;
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				hot = true;
				this.Invalidate();
				base.OnMouseEnter(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				hot = false;
				this.Invalidate();
				base.OnMouseLeave(e);
			}

			/// <summary>
			/// Translucent recent colours are painted over a checkerboard so their alpha is
			/// visible; a hover frame is drawn one pixel inside the cell.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				Rectangle bounds = this.ClientRectangle;
				bounds.Inflate(-2, -2);

				if (IsNoFill) {
					using (Brush brush = new SolidBrush(SystemColors.Window)) {
						e.Graphics.FillRectangle(brush, bounds);
					}
					using (Pen pen = new Pen(Color.Red)) {
						e.Graphics.DrawLine(pen, bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
					}
				} else if (ShowAlpha && Alpha < 1) {
					using (Brush brush = DrawTools.CreateCheckboard(4, 4,
						Color.FromArgb(ColorTools.ValueToByte(Alpha), Value.R, Value.G, Value.B))) {
						e.Graphics.FillRectangle(brush, bounds);
					}
				} else {
					using (Brush brush = new SolidBrush(Value)) {
						e.Graphics.FillRectangle(brush, bounds);
					}
				}
				// Bright swatches get a gray frame and darker ones black, so the frame shows on
				// both.
				using (Pen pen = new Pen(IsNoFill || IsBrightColor(Value) ? Color.Gray : Color.Black)) {
					e.Graphics.DrawRectangle(pen, bounds);
				}
				if (hot) {
					Rectangle hotBounds = this.ClientRectangle;
					hotBounds.Inflate(-1, -1);
					using (Pen pen = new Pen(Skins.Skins.Colors.Background)) {
						e.Graphics.DrawRectangle(pen, hotBounds);
					}
				}
			}
		}

		/// <summary>
		/// Forces alpha to 255; an empty colour stays empty so callers can still detect it.
		/// </summary>
		private static Color MakeOpaque(Color color)
		{
			if (color.IsEmpty) return color;
			return Color.FromArgb(255, color.R, color.G, color.B);
		}

		/// <summary>
		/// Clamps to 0..1 and maps NaN to fully opaque.
		/// </summary>
		private static double LimitAlpha(double alpha)
		{
			if (Double.IsNaN(alpha)) return 1.0;
			if (alpha < 0.0) return 0.0;
			if (alpha > 1.0) return 1.0;
			return alpha;
		}

		/// <summary>
		/// Automatic background is shown as a plain system-coloured button rather than a colour.
		/// </summary>
		private void UpdateColorButtons()
		{
			UpdateColorButton(foregroundColorButton, foregroundColor);

			if (backgroundIsAutomatic) {
				backgroundColorButton.BackColor = SystemColors.Control;
				backgroundColorButton.ForeColor = SystemColors.ControlText;
				backgroundColorButton.FlatAppearance.BorderColor = Color.Gray;
				backgroundColorButton.FlatAppearance.BorderSize = 1;
			} else {
				UpdateColorButton(backgroundColorButton, backgroundColor);
			}
		}

		/// <summary>
		/// Paints the button in the colour with black or white lettering chosen by IsBrightColor.
		/// </summary>
		private static void UpdateColorButton(Button button, Color color)
		{
			color = MakeOpaque(color);
			button.BackColor = color;
			button.ForeColor = IsBrightColor(color) ? Color.Black : Color.White;
			button.FlatAppearance.BorderColor = IsBrightColor(color) ? Color.Gray : Color.Black;
			button.FlatAppearance.BorderSize = 1;
		}

		/// <summary>
		/// Weighted luma over 186 counts as bright: yellow (255, 255, 0) gives about 225.8 and is
		/// bright, gray (128, 128, 128) gives 128 and is dark.
		/// </summary>
		private static bool IsBrightColor(Color color)
		{
			double luma = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
			return luma > 186;
		}

		/// <summary>
		/// Uses the skin's button text colour unless it equals the background, in which case black
		/// or white is picked for contrast.
		/// </summary>
		private static Color GetButtonArrowColor(Color buttonBackColor)
		{
			Color buttonTextColor = Skins.Skins.Colors.ButtonText;
			if (buttonTextColor.ToArgb() == buttonBackColor.ToArgb()) {
				return IsBrightColor(buttonBackColor) ? Color.Black : Color.White;
			}
			return buttonTextColor;
		}

		/// <summary>
		/// Uses Controller.ScaleFactor when positive, otherwise Win32.DPI / 96, and never returns
		/// less than 1: at 1.5, 24 becomes 36.
		/// </summary>
		private static int ScaleForDpi(int value)
		{
			double scale = Controller.ScaleFactor > 0 ? Controller.ScaleFactor : Win32.DPI / 96.0;
			return Math.Max(1, (int)Math.Round(value * scale));
		}

		/// <summary>
		/// Writes the current per-character alpha into RTF: InjectAlphaData first strips any
		/// earlier alpha group and inline words and adds one group of runs, then inline alpha words
		/// are added for foreground and background. Null or empty RTF is returned unchanged.
		/// </summary>
		internal string AddAlphaDataToRtf(string rtf)
		{
			if (String.IsNullOrEmpty(rtf)) return rtf;
			EnsureAlphaLength();

			RtfAlphaData alphaData = CreateAlphaData();
			rtf = InjectAlphaData(rtf, alphaData);
			// When every character is at default alpha no inline words are added, so the output
			// carries no alpha markup at all.
			if (alphaData.HasRuns) {
				rtf = InjectInlineAlpha(rtf, alphaData.ForegroundRuns, RtfAlphaKeyword);
				rtf = InjectInlineAlpha(rtf, alphaData.BackgroundRuns, RtfBackgroundAlphaKeyword);
			}
			return rtf;
		}

		/// <summary>
		/// Resets all alpha to defaults and takes the current text as the new diff baseline, with
		/// text tracking off meanwhile.
		/// </summary>
		internal void ClearAlphaData()
		{
			suppressTextTracking = true;
			try {
				ResetAlphaTracking(targetRichTextBox != null ? targetRichTextBox.TextLength : 0);
				previousText = targetRichTextBox != null ? targetRichTextBox.Text : String.Empty;
				foregroundAlpha = 1.0;
				backgroundAlpha = 1.0;
				insertionForegroundAlpha = 1.0;
				insertionBackgroundAlpha = 1.0;
				insertionBackgroundHasAlpha = false;
			} finally {
				suppressTextTracking = false;
			}
		}

		/// <summary>
		/// Replaces the alpha lists with runs read from RTF; runs beyond the current text length
		/// are cut off, and background runs also mark their characters as having an explicit
		/// background.
		/// </summary>
		internal void SetAlphaData(RtfAlphaData alphaData)
		{
			suppressTextTracking = true;
			try {
				int textLength = targetRichTextBox != null ? targetRichTextBox.TextLength : 0;
				ResetAlphaTracking(textLength);
				if (alphaData != null) {
					ApplyAlphaRuns(alphaData.ForegroundRuns, foregroundAlphas, null);
					ApplyAlphaRuns(alphaData.BackgroundRuns, backgroundAlphas, backgroundAlphaSet);
				}
				previousText = targetRichTextBox != null ? targetRichTextBox.Text : String.Empty;
			} finally {
				suppressTextTracking = false;
			}
		}

		/// <summary>
		/// Each run's range is clamped to the list, so a run starting at 8 with length 10 on 12
		/// characters fills indexes 8 to 11.
		/// </summary>
		private void ApplyAlphaRuns(List<AlphaRun> runs, List<double> alphas, List<bool> alphaSet)
		{
			foreach (AlphaRun run in runs) {
				int start = Math.Max(0, Math.Min(run.Start, alphas.Count));
				int end = Math.Max(start, Math.Min(run.Start + run.Length, alphas.Count));
				double alpha = LimitAlpha(run.Alpha);
				for (int i = start; i < end; i++) {
					alphas[i] = alpha;
					if (alphaSet != null) alphaSet[i] = true;
				}
			}
		}

		private RtfAlphaData CreateAlphaData()
		{
			RtfAlphaData alphaData = new RtfAlphaData();
			AddAlphaRuns(alphaData.ForegroundRuns, foregroundAlphas, null);
			AddAlphaRuns(alphaData.BackgroundRuns, backgroundAlphas, backgroundAlphaSet);
			return alphaData;
		}

		/// <summary>
		/// Turns the per-character list into runs of equal non-default alpha. With [1, 0.5, 0.5,
		/// 0.25, 1] it yields (1, 2, 0.5) and (3, 1, 0.25). Background entries not marked set count
		/// as default.
		/// </summary>
		private static void AddAlphaRuns(List<AlphaRun> runs, List<double> alphas, List<bool> alphaSet)
		{
			int start = -1;
			double current = 1.0;
			// Runs one step past the end, where alpha counts as default, so a run reaching the
			// last character is still closed.
			for (int i = 0; i <= alphas.Count; i++) {
				bool nonDefault = false;
				double alpha = 1.0;
				if (i < alphas.Count) {
					alpha = LimitAlpha(alphas[i]);
					nonDefault = alphaSet == null
						? !IsDefaultAlpha(alpha)
						: alphaSet[i] && !IsDefaultAlpha(alpha);
				}

				// A change of value inside a non-default stretch closes the current run and starts
				// a new one at the same index.
				if (nonDefault) {
					if (start < 0) {
						start = i;
						current = alpha;
					} else if (Math.Abs(current - alpha) > 0.000001) {
						runs.Add(new AlphaRun(start, i - start, current));
						start = i;
						current = alpha;
					}
				} else if (start >= 0) {
					runs.Add(new AlphaRun(start, i - start, current));
					start = -1;
				}
			}
		}

		/// <summary>
		/// True for alpha within a millionth of 1.0 after clamping.
		/// </summary>
		private static bool IsDefaultAlpha(double alpha)
		{
			return Math.Abs(LimitAlpha(alpha) - 1.0) <= 0.000001;
		}

		/// <summary>
		/// Removes every alpha group from the RTF, parsing each group's entries into the result,
		/// and then strips the inline alpha words, which add their own runs to the same lists. The
		/// string passed by reference receives the cleaned RTF.
		/// </summary>
		internal static RtfAlphaData ExtractAlphaData(ref string rtf)
		{
			RtfAlphaData alphaData = new RtfAlphaData();
			if (String.IsNullOrEmpty(rtf)) return alphaData;

			StringBuilder sb = new StringBuilder(rtf.Length);
			int index = 0;
			while (true) {
				int groupStart = rtf.IndexOf(RtfAlphaGroupPrefix, index, StringComparison.Ordinal);
				if (groupStart < 0) {
					sb.Append(rtf, index, rtf.Length - index);
					break;
				}

				// A group with no matching closing brace stops the scan, and the rest of the RTF
				// is kept as it is.
				int groupEnd = FindRtfGroupEnd(rtf, groupStart);
				if (groupEnd < 0) {
					sb.Append(rtf, index, rtf.Length - index);
					break;
				}

				// Text before the group is kept and the group, braces included, is dropped.
				sb.Append(rtf, index, groupStart - index);
				string body = rtf.Substring(groupStart + RtfAlphaGroupPrefix.Length, groupEnd - groupStart - RtfAlphaGroupPrefix.Length);
				ParseAlphaDataBody(body, alphaData);
				index = groupEnd + 1;
			}
			rtf = ExtractInlineAlphaData(sb.ToString(), alphaData);

			return alphaData;
		}

		/// <summary>
		/// Removes any alpha markup already present, then inserts the new group before the last
		/// closing brace, which normally ends the document; RTF without a closing brace gets the
		/// group appended.
		/// </summary>
		private static string InjectAlphaData(string rtf, RtfAlphaData alphaData)
		{
			ExtractAlphaData(ref rtf);
			if (alphaData == null || !alphaData.HasRuns) return rtf;

			string group = BuildAlphaDataGroup(alphaData);
			int index = rtf.LastIndexOf('}');
			if (index < 0) return rtf + group;
			return rtf.Insert(index, group);
		}

		/// <summary>
		/// Walks the RTF while counting text characters and writes an alpha control word before a
		/// character whenever its alpha differs from the last one written. Old words of the same
		/// keyword are dropped. Header destinations and ignorable groups, including the alpha group
		/// itself, are copied without counting.
		/// </summary>
		private static string InjectInlineAlpha(string rtf, List<AlphaRun> runs, string alphaKeyword)
		{
			StringBuilder sb = new StringBuilder(rtf.Length + runs.Count * 16);
			Stack<bool> savedStates = new Stack<bool>();
			int textIndex = 0;
			int runIndex = 0;
			// Minus one never equals a scaled alpha, so the first text character after a reset
			// always gets a word.
			int emittedAlpha = -1;
			bool skip = false;
			int pos = 0;

			while (pos < rtf.Length) {
				char c = rtf[pos];
				// Group boundaries and \plain can reset character formatting, so the next text
				// character gets its alpha written again.
				if (c == '{') {
					savedStates.Push(skip);
					sb.Append(c);
					emittedAlpha = -1;
					pos++;
					continue;
				}
				if (c == '}') {
					skip = savedStates.Count > 0 ? savedStates.Pop() : false;
					sb.Append(c);
					emittedAlpha = -1;
					pos++;
					continue;
				}
				if (c == '\\') {
					string keyword;
					int parameter;
					bool hasParameter;
					int next = ReadRtfControl(rtf, pos, out keyword, out parameter, out hasParameter);
					if (keyword == alphaKeyword) {
						pos = next;
						continue;
					}
					// The skip flag lasts until the enclosing group closes, because the stack
					// restores the state saved at its opening brace.
					if (IsSkippedDestination(keyword)) {
						skip = true;
						sb.Append(rtf, pos, next - pos);
						pos = next;
						continue;
					}
					if (skip) {
						sb.Append(rtf, pos, next - pos);
						pos = next;
						continue;
					}

					// A hex escape is one text character written as a backslash, a quote and two
					// hex digits, so four characters are copied.
					if (keyword == "'") {
						AppendInlineAlphaForTextIndex(sb, runs, alphaKeyword, textIndex, ref runIndex, ref emittedAlpha);
						next = Math.Min(pos + 4, rtf.Length);
						sb.Append(rtf, pos, next - pos);
						textIndex++;
						pos = next;
						continue;
					}
					if (IsEscapedTextSymbol(keyword) || IsTextControl(keyword)) {
						AppendInlineAlphaForTextIndex(sb, runs, alphaKeyword, textIndex, ref runIndex, ref emittedAlpha);
						sb.Append(rtf, pos, next - pos);
						textIndex++;
						if (keyword == "u" && next < rtf.Length) {
							// RTF unicode escape controls are followed by one fallback character.
							sb.Append(rtf[next]);
							next++;
						}
						pos = next;
						continue;
					}

					sb.Append(rtf, pos, next - pos);
					if (keyword == "plain") emittedAlpha = -1;
					pos = next;
					continue;
				}
				// Characters inside skipped destinations are copied without counting.
				if (skip) {
					sb.Append(c);
					pos++;
					continue;
				}
				// Raw line breaks are not text in RTF and do not advance the index.
				if (c == '\r' || c == '\n') {
					sb.Append(c);
					pos++;
					continue;
				}

				AppendInlineAlphaForTextIndex(sb, runs, alphaKeyword, textIndex, ref runIndex, ref emittedAlpha);
				sb.Append(c);
				textIndex++;
				pos++;
			}

			return sb.ToString();
		}

		private static string ExtractInlineAlphaData(string rtf, RtfAlphaData alphaData)
		{
			rtf = ExtractInlineAlphaData(rtf, alphaData.ForegroundRuns, RtfAlphaKeyword);
			rtf = ExtractInlineAlphaData(rtf, alphaData.BackgroundRuns, RtfBackgroundAlphaKeyword);
			return rtf;
		}

		/// <summary>
		/// Reverse of InjectInlineAlpha: it removes the keyword's control words and rebuilds runs
		/// from them, counting text characters the same way. Each group saves the alpha in force at
		/// its opening brace and restores it at the closing one.
		/// </summary>
		private static string ExtractInlineAlphaData(string rtf, List<AlphaRun> runs, string alphaKeyword)
		{
			StringBuilder sb = new StringBuilder(rtf.Length);
			Stack<double> savedAlphas = new Stack<double>();
			Stack<bool> savedStates = new Stack<bool>();
			int textIndex = 0;
			int runStart = -1;
			double currentAlpha = 1.0;
			bool skip = false;
			int pos = 0;

			while (pos < rtf.Length) {
				char c = rtf[pos];
				if (c == '{') {
					savedAlphas.Push(currentAlpha);
					savedStates.Push(skip);
					sb.Append(c);
					pos++;
					continue;
				}
				// Restoring a group's alpha can end a run; inside a skipped group the value is
				// restored without recording a run.
				if (c == '}') {
					double restoredAlpha = savedAlphas.Count > 0 ? savedAlphas.Pop() : 1.0;
					bool wasSkip = skip;
					skip = savedStates.Count > 0 ? savedStates.Pop() : false;
					if (!wasSkip) {
						UpdateInlineAlphaRun(runs, textIndex, ref runStart, ref currentAlpha, restoredAlpha);
					} else {
						currentAlpha = restoredAlpha;
					}
					sb.Append(c);
					pos++;
					continue;
				}
				if (c == '\\') {
					string keyword;
					int parameter;
					bool hasParameter;
					int next = ReadRtfControl(rtf, pos, out keyword, out parameter, out hasParameter);
					// A keyword without a number means fully opaque.
					if (keyword == alphaKeyword) {
						UpdateInlineAlphaRun(runs, textIndex, ref runStart, ref currentAlpha,
							FromScaledAlpha(hasParameter ? parameter : RtfAlphaScale));
						pos = next;
						continue;
					}
					if (IsSkippedDestination(keyword)) {
						skip = true;
						sb.Append(rtf, pos, next - pos);
						pos = next;
						continue;
					}
					if (skip) {
						sb.Append(rtf, pos, next - pos);
						pos = next;
						continue;
					}
					if (keyword == "'") {
						next = Math.Min(pos + 4, rtf.Length);
						sb.Append(rtf, pos, next - pos);
						AdvanceInlineAlphaText(runs, textIndex, ref runStart, currentAlpha);
						textIndex++;
						pos = next;
						continue;
					}
					if (IsEscapedTextSymbol(keyword) || IsTextControl(keyword)) {
						sb.Append(rtf, pos, next - pos);
						AdvanceInlineAlphaText(runs, textIndex, ref runStart, currentAlpha);
						textIndex++;
						if (keyword == "u" && next < rtf.Length) {
							sb.Append(rtf[next]);
							next++;
						}
						pos = next;
						continue;
					}
					// \plain resets formatting, so alpha returns to 1.0 and any open run ends.
					if (keyword == "plain") {
						UpdateInlineAlphaRun(runs, textIndex, ref runStart, ref currentAlpha, 1.0);
					}
					sb.Append(rtf, pos, next - pos);
					pos = next;
					continue;
				}
				if (skip) {
					sb.Append(c);
					pos++;
					continue;
				}

				// Only characters other than line breaks count as text.
				sb.Append(c);
				if (c != '\r' && c != '\n') {
					AdvanceInlineAlphaText(runs, textIndex, ref runStart, currentAlpha);
					textIndex++;
				}
				pos++;
			}

			// Closes a run still open at the end of the document.
			UpdateInlineAlphaRun(runs, textIndex, ref runStart, ref currentAlpha, 1.0);
			return sb.ToString();
		}

		/// <summary>
		/// Advances through the sorted runs to the one covering this text index and writes its
		/// scaled alpha if it differs from the last one written; indexes between runs get 1.0.
		/// Example: runs (1, 2, 0.5) at index 1 write the word with 500000.
		/// </summary>
		private static void AppendInlineAlphaForTextIndex(StringBuilder sb, List<AlphaRun> runs, string alphaKeyword,
			int textIndex, ref int runIndex, ref int emittedAlpha)
		{
			while (runIndex < runs.Count &&
				textIndex >= runs[runIndex].Start + runs[runIndex].Length) {
				runIndex++;
			}

			double currentAlpha = 1.0;
			if (runIndex < runs.Count && textIndex >= runs[runIndex].Start) {
				currentAlpha = runs[runIndex].Alpha;
			}

			int scaledAlpha = ToScaledAlpha(currentAlpha);
			if (scaledAlpha == emittedAlpha) return;

			sb.Append('\\');
			sb.Append(alphaKeyword);
			sb.Append(scaledAlpha.ToString(CultureInfo.InvariantCulture));
			sb.Append(' ');
			emittedAlpha = scaledAlpha;
		}

		/// <summary>
		/// Ends the open run at textIndex when the alpha changes; the next run is opened by
		/// AdvanceInlineAlphaText at the first text character with a non-default alpha.
		/// </summary>
		private static void UpdateInlineAlphaRun(List<AlphaRun> runs, int textIndex, ref int runStart, ref double currentAlpha, double newAlpha)
		{
			newAlpha = LimitAlpha(newAlpha);
			if (Math.Abs(currentAlpha - newAlpha) <= 0.000001) return;

			if (runStart >= 0) {
				runs.Add(new AlphaRun(runStart, textIndex - runStart, currentAlpha));
				runStart = -1;
			}
			currentAlpha = newAlpha;
		}

		private static void AdvanceInlineAlphaText(List<AlphaRun> runs, int textIndex, ref int runStart, double currentAlpha)
		{
			if (!IsDefaultAlpha(currentAlpha) && runStart < 0) {
				runStart = textIndex;
			}
		}

		/// <summary>
		/// Parses the control at slashIndex and returns the index after it. A non-letter gives a
		/// one-character control symbol such as "'" or "*". A letter word takes an optional signed
		/// number and one trailing space: "\fs24 x" gives keyword "fs", parameter 24 and the index
		/// of "x".
		/// </summary>
		private static int ReadRtfControl(string rtf, int slashIndex, out string keyword, out int param, out bool hasParam)
		{
			keyword = String.Empty;
			param = 0;
			hasParam = false;

			int pos = slashIndex + 1;
			if (pos >= rtf.Length) return pos;
			if (!Char.IsLetter(rtf[pos])) {
				keyword = rtf[pos].ToString();
				return pos + 1;
			}

			int start = pos;
			while (pos < rtf.Length && Char.IsLetter(rtf[pos])) pos++;
			keyword = rtf.Substring(start, pos - start);

			int sign = 1;
			if (pos < rtf.Length && rtf[pos] == '-') {
				sign = -1;
				pos++;
			}
			int digitStart = pos;
			while (pos < rtf.Length && Char.IsDigit(rtf[pos])) pos++;
			if (pos > digitStart) {
				hasParam = true;
				Int32.TryParse(rtf.Substring(digitStart, pos - digitStart), NumberStyles.Integer, CultureInfo.InvariantCulture, out param);
				param *= sign;
			}
			// The single space after a control word is its delimiter, so it is consumed rather
			// than counted as text.
			if (pos < rtf.Length && rtf[pos] == ' ') pos++;
			return pos;
		}

		private static bool IsEscapedTextSymbol(string keyword)
		{
			return keyword == "\\" || keyword == "{" || keyword == "}";
		}

		/// <summary>
		/// Control words that each stand for one character of text.
		/// </summary>
		private static bool IsTextControl(string keyword)
		{
			return keyword == "par" || keyword == "line" || keyword == "tab" || keyword == "u";
		}

		/// <summary>
		/// Groups whose content is not document text, including any ignorable group marked by \*.
		/// </summary>
		private static bool IsSkippedDestination(string keyword)
		{
			return keyword == "*" ||
				keyword == "vegasrtfalpha" ||
				keyword == "fonttbl" ||
				keyword == "colortbl" ||
				keyword == "stylesheet" ||
				keyword == "info" ||
				keyword == "pict";
		}

		/// <summary>
		/// Scales clamped alpha to millionths with rounding: 0.3333333 becomes 333333.
		/// </summary>
		private static int ToScaledAlpha(double alpha)
		{
			return (int)Math.Round(LimitAlpha(alpha) * RtfAlphaScale);
		}

		private static double FromScaledAlpha(int alpha)
		{
			return LimitAlpha(alpha / (double)RtfAlphaScale);
		}

		/// <summary>
		/// Builds the hidden group, e.g. a foreground run from 3 of length 2 at 0.5 becomes
		/// "f:3,2,0.5;". Alpha uses the round-trip format so it parses back exactly.
		/// </summary>
		private static string BuildAlphaDataGroup(RtfAlphaData alphaData)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(RtfAlphaGroupPrefix);
			AppendAlphaRuns(sb, "f", alphaData.ForegroundRuns);
			AppendAlphaRuns(sb, "b", alphaData.BackgroundRuns);
			sb.Append("}");
			return sb.ToString();
		}

		private static void AppendAlphaRuns(StringBuilder sb, string prefix, List<AlphaRun> runs)
		{
			foreach (AlphaRun run in runs) {
				// Empty runs and runs at default alpha are left out.
				if (run.Length <= 0 || IsDefaultAlpha(run.Alpha)) continue;
				sb.Append(prefix);
				sb.Append(':');
				sb.Append(run.Start.ToString(CultureInfo.InvariantCulture));
				sb.Append(',');
				sb.Append(run.Length.ToString(CultureInfo.InvariantCulture));
				sb.Append(',');
				sb.Append(LimitAlpha(run.Alpha).ToString("R", CultureInfo.InvariantCulture));
				sb.Append(';');
			}
		}

		/// <summary>
		/// Parses entries of the form produced by AppendAlphaRuns; malformed entries, unknown
		/// prefixes and non-positive lengths are skipped without error.
		/// </summary>
		private static void ParseAlphaDataBody(string body, RtfAlphaData alphaData)
		{
			string[] entries = body.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string rawEntry in entries) {
				string entry = rawEntry.Trim();
				if (entry.Length < 3 || entry[1] != ':') continue;
				List<AlphaRun> runs = entry[0] == 'f' ? alphaData.ForegroundRuns :
					entry[0] == 'b' ? alphaData.BackgroundRuns : null;
				if (runs == null) continue;

				string[] parts = entry.Substring(2).Split(',');
				int start;
				int length;
				double alpha;
				if (parts.Length != 3) continue;
				if (!Int32.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out start)) continue;
				if (!Int32.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out length)) continue;
				if (!Double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out alpha)) continue;
				if (length <= 0) continue;
				runs.Add(new AlphaRun(start, length, LimitAlpha(alpha)));
			}
		}

		/// <summary>
		/// Foreground and background alpha runs read from or written to RTF.
		/// </summary>
		internal sealed class RtfAlphaData
		{
			public readonly List<AlphaRun> BackgroundRuns = new List<AlphaRun>();
			public readonly List<AlphaRun> ForegroundRuns = new List<AlphaRun>();

			public bool HasRuns
			{
				get { return ForegroundRuns.Count > 0 || BackgroundRuns.Count > 0; }
			}
		}

		/// <summary>
		/// A span of text positions with one alpha value.
		/// </summary>
		internal sealed class AlphaRun
		{
			public double Alpha;
			public int Length;
			public int Start;

			public AlphaRun(int start, int length, double alpha)
			{
				Start = start;
				Length = length;
				Alpha = alpha;
			}
		}

		/// <summary>
		/// Returns the index of the brace that closes the group opening at groupStart, or -1. A
		/// backslash skips the next character so escaped braces do not change the depth.
		/// </summary>
		private static int FindRtfGroupEnd(string rtf, int groupStart)
		{
			int depth = 0;
			for (int i = groupStart; i < rtf.Length; i++) {
				char c = rtf[i];
				if (c == '\\') {
					i++;
					continue;
				}
				if (c == '{') {
					depth++;
				} else if (c == '}') {
					depth--;
					if (depth == 0) return i;
				}
			}
			return -1;
		}

		private static void ClearSelectionBackColor(RichTextBox richTextBox)
		{
			// Before a handle exists, and off Windows, the property setter is the only route. With
			// a handle, EM_SETCHARFORMAT sets the auto-background effect, which the property cannot
			// express.
			if (richTextBox == null) return;
			if (!richTextBox.IsHandleCreated || Environment.OSVersion.Platform != PlatformID.Win32NT) {
				richTextBox.SelectionBackColor = Color.Empty;
				return;
			}
			CHARFORMAT2 fmt = new CHARFORMAT2();
			fmt.cbSize = Marshal.SizeOf(typeof(CHARFORMAT2));
			// Restore the native automatic background without also touching text color.
			fmt.dwMask = CFM_BACKCOLOR;
			fmt.dwEffects = CFE_AUTOBACKCOLOR;
			SendMessage(richTextBox.Handle, EM_SETCHARFORMAT, (IntPtr)SCF_SELECTION, ref fmt);
			richTextBox.Invalidate();
		}

		/// <summary>
		/// Subscribes to the containing form once a handle exists, since FindForm may only find it
		/// after the control is placed.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			AttachOwnerForm();
		}

		/// <summary>
		/// Closes popups and unhooks the form while the handle still exists.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			ClosePaletteDropDown();
			CloseColorPopup();
			DetachOwnerForm();
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Popups are closed before moving to a new parent, and the owner form is looked up again
		/// afterwards because it may have changed.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			ClosePaletteDropDown();
			CloseColorPopup();
			base.OnParentChanged(e);
			AttachOwnerForm();
		}

		/// <summary>
		/// Closing or hiding the owner form closes any open popup so none is left floating.
		/// </summary>
		private void OwnerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			ClosePaletteDropDown();
			CloseColorPopup();
		}

		private void OwnerForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			ClosePaletteDropDown();
			CloseColorPopup();
			DetachOwnerForm();
		}

		private void OwnerForm_VisibleChanged(object sender, EventArgs e)
		{
			Form ownerForm = sender as Form;
			if (ownerForm != null && !ownerForm.Visible) {
				ClosePaletteDropDown();
				CloseColorPopup();
			}
		}

		/// <summary>
		/// Hiding the control closes its popups before the base class raises VisibleChanged.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (!this.Visible) {
				ClosePaletteDropDown();
				CloseColorPopup();
			}
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Marks the background as automatic and clears both the per-character background alpha and
		/// the native background of the selection, then raises ColorChanged.
		/// </summary>
		private void ApplyNoBackground()
		{
			if (targetRichTextBox == null) return;
			backgroundIsAutomatic = true;
			ClearBackgroundAlphaSelection();
			ClearSelectionBackColor(targetRichTextBox);
			UpdateColorButtons();
			targetRichTextBox.Focus();
			if (ColorChanged != null) {
				ColorChanged(this, EventArgs.Empty);
			}
		}

		private void ApplyColor(ColorTarget target, Color color)
		{
			ApplyColor(target, color, 1.0, true);
		}

		private void ApplyColor(ColorTarget target, Color color, double alpha, bool focusTarget)
		{
			ApplyColor(target, color, alpha, focusTarget, true);
		}

		/// <summary>
		/// Sets the colour on the selection and records its alpha per character. RichTextBox
		/// colours are opaque, so the colour is stripped of alpha and the alpha lives only in the
		/// tracking lists. When asked, the colour with its alpha byte is also added to the recent
		/// colours.
		/// </summary>
		private void ApplyColor(ColorTarget target, Color color, double alpha, bool focusTarget, bool recordRecent)
		{
			if (targetRichTextBox == null) return;
			alpha = LimitAlpha(alpha);
			color = MakeOpaque(color);
			if (recordRecent) {
				RecentColorStore.Add(Color.FromArgb(ColorTools.ValueToByte(alpha), color.R, color.G, color.B));
			}

			// Selection is read before the colour is set so the alpha range matches the range that
			// was coloured.
			int selectionStart = targetRichTextBox.SelectionStart;
			int selectionLength = targetRichTextBox.SelectionLength;
			if (target == ColorTarget.Background) {
				backgroundIsAutomatic = false;
				backgroundColor = color;
				backgroundAlpha = alpha;
				insertionBackgroundAlpha = alpha;
				insertionBackgroundHasAlpha = true;
				targetRichTextBox.SelectionBackColor = color;
				SetAlphaSelection(ColorTarget.Background, alpha, selectionStart, selectionLength);
			} else {
				foregroundColor = color;
				foregroundAlpha = alpha;
				insertionForegroundAlpha = alpha;
				targetRichTextBox.SelectionColor = color;
				SetAlphaSelection(ColorTarget.Foreground, alpha, selectionStart, selectionLength);
			}
			UpdateColorButtons();
			if (focusTarget) {
				targetRichTextBox.Focus();
			}
			if (ColorChanged != null) {
				ColorChanged(this, EventArgs.Empty);
			}
		}

		private void SetAlphaSelection(ColorTarget target, double alpha)
		{
			if (targetRichTextBox == null) return;
			EnsureAlphaLength();
			int selectionStart = targetRichTextBox.SelectionStart;
			int selectionLength = targetRichTextBox.SelectionLength;
			SetAlphaSelection(target, alpha, selectionStart, selectionLength);
		}

		/// <summary>
		/// Writes alpha to each selected character, clamped to the list; an empty selection changes
		/// nothing here, leaving only the insertion alpha to affect new text.
		/// </summary>
		private void SetAlphaSelection(ColorTarget target, double alpha, int start, int length)
		{
			if (targetRichTextBox == null) return;
			EnsureAlphaLength();
			if (length <= 0) return;

			int end = Math.Min(start + length, foregroundAlphas.Count);
			for (int i = Math.Max(0, start); i < end; i++) {
				if (target == ColorTarget.Background) {
					backgroundAlphas[i] = alpha;
					backgroundAlphaSet[i] = true;
				} else {
					foregroundAlphas[i] = alpha;
				}
			}
		}

		/// <summary>
		/// Marks the selected characters as having no explicit background; the insertion flag is
		/// cleared even for an empty selection, so text typed next has automatic background too.
		/// </summary>
		private void ClearBackgroundAlphaSelection()
		{
			if (targetRichTextBox == null) return;
			insertionBackgroundHasAlpha = false;
			EnsureAlphaLength();
			int start = targetRichTextBox.SelectionStart;
			int length = targetRichTextBox.SelectionLength;
			if (length <= 0) return;
			int end = Math.Min(start + length, backgroundAlphaSet.Count);
			for (int i = Math.Max(0, start); i < end; i++) {
				backgroundAlphas[i] = 1.0;
				backgroundAlphaSet[i] = false;
			}
		}

		/// <summary>
		/// Unsubscribes from the RichTextBox so it no longer calls into this control, then closes
		/// popups, removes the hook and detaches from the owner form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (targetRichTextBox != null) {
					targetRichTextBox.SelectionChanged -= TargetRichTextBox_SelectionChanged;
					targetRichTextBox.TextChanged -= TargetRichTextBox_TextChanged;
				}
				ClosePaletteDropDown();
				CloseColorPopup();
				RemovePaletteMouseHook();
				DetachOwnerForm();
				if (toolTip != null) {
					toolTip.Dispose();
					toolTip = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}

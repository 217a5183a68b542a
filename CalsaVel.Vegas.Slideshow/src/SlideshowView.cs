/*
 * Implements the view half of a slideshow dialog as a WinForms user control. User edits go to a
 * SlideshowMediator, and the mediator's change events are written back into the controls. The
 * constructor builds the designer layout and replaces two placeholder panels with a
 * PictureExplorer and a skinned combo box. It then subscribes to the mediator's events, replaces
 * the control texts through LRZ and registers tutor rectangle callbacks. Closed undoes those
 * subscriptions and callbacks before telling the explorer and the mediator to close. A Load event
 * from the mediator loads the defaults and fills in the status bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DomainManager = CalsaVel.Vegas.DomainManager;

namespace CalsaVel.Vegas.Slideshow
{
	public class SlideshowView : UserControl
	{
        /// <summary>
        /// Delegates to SlideshowModule.LRZ; used both for control texts and for the status and
        /// label format strings.
        /// </summary>
        static private string LRZ(string rezID)
        {
		    return SlideshowModule.LRZ(rezID);
        }

		#region "Member vars"
		/// <summary>
		/// Receives every setting the user edits and raises the change events this view listens to;
		/// also supplies the effects list and the owner window for error dialogs.
		/// </summary>
		private SlideshowMediator     _slideshowMediator;
		/// <summary>
		/// Built in the constructor rather than the designer because it needs the mediator.
		/// </summary>
		private PictureExplorer       pictureExplorer;
		private CalsaVel.RaldaVo.Skins.ComboBox effectComboBox;
		/// <summary>
		/// Last total from PictureListChanged; it drives the status text and whether createBtn is
		/// enabled.
		/// </summary>
		private int                   _pictureCount;
		/// <summary>
		/// When zero, the status bar shows only the total count.
		/// </summary>
		private int					  _selectedCount;
		#endregion

		/// <summary>
		/// Per-slide length parsed from ComputedPictureLengthChanged; in total-length mode it is
		/// the basis for the overlap maximum, and it stays 0 until that event first arrives.
		/// </summary>
		private decimal				  _actualPictureLength = 0;
		private string				  _actualLength = string.Empty;

		#region "Methods"
		/// <summary>
		/// InitializeComponent must run first so the placeholder panels exist; their layout values
		/// are copied onto the real controls before the placeholders are disposed.
		/// </summary>
		internal SlideshowView(SlideshowMediator cs)
		{
			this._slideshowMediator = cs;

			InitializeComponent();

			// The explorer inherits the placeholder's dock, location, size and tab index, so the
			// designer layout decides where it appears.
			pictureExplorer = new PictureExplorer(_slideshowMediator);

			this.SuspendLayout();

			this.picturesTabPage.Controls.Add(this.pictureExplorer);
			this.pictureExplorer.BackColor = Color.Transparent;
			this.pictureExplorer.Dock = this.pictureExplorerPlaceHolder.Dock;
			this.pictureExplorer.Location = this.pictureExplorerPlaceHolder.Location;
			this.pictureExplorer.Name = "pictureExplorer";
			this.pictureExplorer.Size = this.pictureExplorerPlaceHolder.Size;
			this.pictureExplorer.TabIndex = this.pictureExplorerPlaceHolder.TabIndex;
			this.pictureExplorer.PictureListChanged += this.pictureExplorer_PictureListChanged;
			this.pictureExplorer.InitTutorCallbacks();
			this.pictureExplorerPlaceHolder.Dispose();

			this.effectComboBox = new RaldaVo.Skins.ComboBox();
			this.effectsGroupBox.Controls.Add( this.effectComboBox );
			this.effectComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.effectComboBox.FormattingEnabled = true;
			this.effectComboBox.Location = this.effectComboBoxPlaceHolder.Location;
			this.effectComboBox.Name = "effectComboBox";
			this.effectComboBox.Size = this.effectComboBoxPlaceHolder.Size;
			this.effectComboBox.MinimumSize = this.effectComboBoxPlaceHolder.Size;
			this.effectComboBox.TabIndex = this.effectComboBoxPlaceHolder.TabIndex;
			// Binding the data source before measuring means GetMinSize measures the text of the
			// item the binding displays.
			this.effectComboBox.DataSource = _slideshowMediator.EffectsList;
			this.effectComboBox.Width = GetMinSize(this.effectComboBox, true).Width;
			// Attached after the DataSource assignment, so selection changes raised by the binding
			// reach neither the mediator nor the default buttons.
			this.effectComboBox.SelectedIndexChanged += this.effectComboBox_SelectedIndexChanged;
			
			this.effectComboBoxPlaceHolder.Dispose();

			// The drop-down is at least as wide as the box and is widened to fit the longest
			// effect name.
			this.effectComboBox.DropDownWidth = Math.Max(this.effectComboBox.Width, this.GetMaxItemWidth(this.effectComboBox));

			// Each handler added here is removed in Closed; keep the two lists matched.
			this._slideshowMediator.SecsPerSlideChanged += this.settings_HandleSecsPerSlideChanged;
			this._slideshowMediator.StartPosChanged += this.settings_startPos_Changed;
			this._slideshowMediator.OverlapChanged += this.settings_overlap_Changed;
			this._slideshowMediator.ActualSlideshowLengthChanged += this.settings_OnActualSlideshowLengthChanged;
			this._slideshowMediator.TotalSlideshowLengthChanged += this.settings_TotalSlideshowLengthChanged;
			this._slideshowMediator.ComputedPictureLengthChanged += this.settings_ActualPictureLengthChanged;
			this._slideshowMediator.LengthSettingChanged += this.settings_LengthSettingChanged;
			this._slideshowMediator.StartModeChanged += this.settings_StartModeChanged;
			this._slideshowMediator.SelectedEffectChanged += this.settings_SelectedEffectChanged;
			this._slideshowMediator.Load += this.SlideshowCreator_Load;

			this.InitializeStrings();

			// Runs after InitializeStrings because defaultAllBtn auto-sizes to its replaced text.
			// Both buttons sit in parents at the same origin, so with X 3 and width 97 the second
			// button lands at X 107.
			this.setDefaultsBtn.Location = new Point(this.defaultAllBtn.Location.X + this.defaultAllBtn.Width + 7, this.setDefaultsBtn.Location.Y);

			this.ResumeLayout();

			InitTutorCallbacks();

			ApplyCustomColors();
		}

		/// <summary>
		/// Gives the three group box captions the skin's window-text color.
		/// </summary>
		private void ApplyCustomColors()
		{
			this.placementGroupBox.ForeColor = RaldaVo.Skins.Skins.Colors.WindowText;
			this.durationGroupBox.ForeColor = RaldaVo.Skins.Skins.Colors.WindowText;
			this.effectsGroupBox.ForeColor = RaldaVo.Skins.Skins.Colors.WindowText;
		}
		
		private void InitializeStrings()
		{
			Text = LRZ(Text);
			picturesTabPage.Text = LRZ(picturesTabPage.Text);
			settingsTabPage.Text = LRZ(settingsTabPage.Text);
			createBtn.Text = LRZ(createBtn.Text);

			placementGroupBox.Text = LRZ(placementGroupBox.Text);
			startAtCursorRadioBtn.Text = LRZ(startAtCursorRadioBtn.Text);
			startAtPositionRadioBtn.Text = LRZ(startAtPositionRadioBtn.Text);
			durationGroupBox.Text = LRZ(durationGroupBox.Text);
			pictureLengthRadioBtn.Text = LRZ(pictureLengthRadioBtn.Text);
			totalLengthRadioBtn.Text = LRZ(totalLengthRadioBtn.Text);
			effectsGroupBox.Text = LRZ(effectsGroupBox.Text);
			effectLabel.Text = LRZ(effectLabel.Text);
			overlapLabel.Text = LRZ(overlapLabel.Text);
			defaultAllBtn.Text = LRZ(defaultAllBtn.Text);
			setDefaultsBtn.Text = LRZ(setDefaultsBtn.Text);
		}

		/// <summary>
		/// Raised by the mediator; LoadDefaults leaves the default buttons disabled, then the
		/// status label is refreshed with the current counts.
		/// </summary>
		private void SlideshowCreator_Load(object sender, EventArgs e)
		{
			this.LoadSettings();

			// Display picture count in status bar.
			this.SetPictureCountStatusLabel();
		}

		private void LoadSettings()
		{
			SlideshowDebug.Print("Entering...");

			this.LoadDefaults();
		}

		/// <summary>
		/// First tries a normal creation. On CreateSlideshowException it lists the picture errors
		/// in a dialog owned by the Vegas main window. Retry recreates while skipping bad files,
		/// Ignore recreates with empty events for them, and Cancel does nothing.
		/// </summary>
		private void createBtn_Click(object sender, EventArgs e)
		{
			try
			{
				this._slideshowMediator.CreateSlideshow();
			}
			catch (CreateSlideshowException ex)
			{
				var psList = new List<PictureError>(ex.Errors);
				CreateSlideshowError dlg = new CreateSlideshowError(psList);

				DialogResult res = dlg.ShowDialog(this._slideshowMediator.VegasMainWindow);
				SlideshowDebug.Print("CreateSlideshowError() result = {0}", res.ToString());

				if (res == DialogResult.Cancel)
				{
					SlideshowDebug.Print("CreateSlideshow() cancelled");

					// Do nothing, the user has already been notified of the
					// empty slideshow and failed to fix it.
				}
				else if (res == DialogResult.Retry)
				{
					// Do not insert empty events.
					this._slideshowMediator.CreateSlideshow(CreateSlideshowMode.SkipBadFiles);
				}
				else if (res == DialogResult.Ignore)
				{
					// Insert empty events for files the user does not want to fix.
					this._slideshowMediator.CreateSlideshow(CreateSlideshowMode.InsertEmptyEventsForBadFiles);
				}
			}
		}

		/// <summary>
		/// CheckedChanged fires on both the newly checked and the newly unchecked button, so only
		/// the checked one pushes its mode. Either way the default buttons become enabled.
		/// </summary>
		private void totalLengthRadioBtn_CheckedChanged(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			// Total-length mode: the total text box and the per-slide label become active, and the
			// per-picture up-down is disabled.
			if (this.totalLengthRadioBtn.Checked)
			{
				this.pictureLengthUpDown.Enabled = false;
				this.slideshowLengthTxtBox.Enabled = true;
				this.perSlideLabel.Enabled = true;
				this._slideshowMediator.SetLengthSetting(SlideshowLengthSetting.TotalLength);
			}

			this.SetDefaultButtonState(true);
		}

		private void pictureLengthRadioBtn_CheckedChanged(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			// Per-picture mode is the reverse of total-length mode: the up-down is editable and
			// the total text box is disabled.
			if (this.pictureLengthRadioBtn.Checked)
			{
				this.pictureLengthUpDown.Enabled = true;
				this.slideshowLengthTxtBox.Enabled = false;
				this.perSlideLabel.Enabled = false;
				this._slideshowMediator.SetLengthSetting(SlideshowLengthSetting.PictureLength);
			}

			this.SetDefaultButtonState(true);
		}

		/// <summary>
		/// The raw text is pushed only when focus leaves the box, not per keystroke; parsing is
		/// left to the mediator.
		/// </summary>
		private void startAtPosTextBox_Leave(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this._slideshowMediator.SetStartPos(this.startAtPosTextBox.Text);
			SetDefaultButtonState(true);
		}

		/// <summary>
		/// The Create button is enabled only while at least one picture is listed.
		/// </summary>
		private void pictureExplorer_PictureListChanged(object sender, PictureListChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this._pictureCount = e.TotalCount;
			this._selectedCount = e.SelectedCount;

			this.SetPictureCountStatusLabel();
			this.createBtn.Enabled = (this._pictureCount > 0);
		}

		/// <summary>
		/// With 12 pictures and 3 selected, the two-argument format gets (12, 3); with none
		/// selected, the one-argument format gets just 12.
		/// </summary>
		private void SetPictureCountStatusLabel()
		{
			if (this._selectedCount > 0)
			{
				this.pictureCountStatusLabel.Text = string.Format(LRZ("statusBarCountAndSelectedFormat"), this._pictureCount, this._selectedCount);
			}
			else
			{
				this.pictureCountStatusLabel.Text = string.Format(LRZ("statusBarCountFormat"), this._pictureCount);
			}
		}

		/// <summary>
		/// The mediator's formatted value is written to Text rather than Value, so the up-down
		/// parses it itself.
		/// </summary>
		private void settings_HandleSecsPerSlideChanged(object sender, SettingValueChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this.pictureLengthUpDown.Text = e.FormattedValue;
		}
		
		// Set initial slideshow start position value.
		private void settings_startPos_Changed(object sender, SettingValueChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this.startAtPosTextBox.Text = e.FormattedValue;
		}

		/// <summary>
		/// The total length is sent as raw text on Leave, like the start position.
		/// </summary>
		private void slideshowLengthTxtBox_Leave(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this._slideshowMediator.SetTotalLength(this.slideshowLengthTxtBox.Text);
		}
		
		/// <summary>
		/// The decimal up-down value is converted to double for the mediator.
		/// </summary>
		private void overlapTextBox_ValueChanged(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");
			
			_slideshowMediator.SetOverlap((double)overlapUpDown.Value);
			SetDefaultButtonState(true);
		}

		private void settings_overlap_Changed(object sender, SettingValueChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this.overlapUpDown.Text = e.FormattedValue;
		}

		/// <summary>
		/// Besides showing the length, this refreshes the count label and recomputes the overlap
		/// cap, since the per-slide length may have changed.
		/// </summary>
		private void settings_OnActualSlideshowLengthChanged(object sender, SettingValueChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this.slideshowLengthStatusLabel.Text = e.FormattedValue;
			this._actualLength = e.FormattedValue;
			SetPictureCountStatusLabel();
			UpdateOverlapMaximum();
		}

		/// <summary>
		/// Caps the overlap at half a slide. In per-picture mode, a 5.0 s slide gives 2.5. In
		/// total-length mode the last computed length is used, so the cap is 0 before any
		/// ComputedPictureLengthChanged. Lowering Maximum below Value makes NumericUpDown clamp
		/// Value, which raises ValueChanged and pushes the clamped overlap.
		/// </summary>
		private void UpdateOverlapMaximum()
		{
			if (pictureLengthRadioBtn.Checked)
				overlapUpDown.Maximum = pictureLengthUpDown.Value / 2;
			else
				overlapUpDown.Maximum = _actualPictureLength / 2;
		}

		private void settings_TotalSlideshowLengthChanged(object sender, SettingValueChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this.slideshowLengthTxtBox.Text = e.FormattedValue;
		}

		private void settings_ActualPictureLengthChanged(object sender, SettingValueChangedEventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			// decimal.Parse uses the current culture and throws on a non-numeric string, so the
			// mediator's formatted value must stay parseable.
			this._actualPictureLength = decimal.Parse(e.FormattedValue);
			this.perSlideLabel.Text = string.Format(LRZ("timePerSlideLabelFormat"), e.FormattedValue);
		}

		/// <summary>
		/// The box is re-measured with canShrink true, so it grows or shrinks to fit the newly
		/// shown effect name.
		/// </summary>
		private void effectComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this._slideshowMediator.SetSelectedEffect(this.effectComboBox.SelectedIndex);

			this.effectComboBox.Width = this.GetMinSize(this.effectComboBox, true).Width;
			SetDefaultButtonState(true);
		}

		/// <summary>
		/// The start-position box is editable only when not starting at the cursor. This handler
		/// also fires when the button is unchecked because the other one was chosen.
		/// </summary>
		private void startAtCursorRadioBtn_CheckedChanged(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			this._slideshowMediator.SetStartAtCursor(this.startAtCursorRadioBtn.Checked);
			this.startAtPosTextBox.Enabled = !this.startAtCursorRadioBtn.Checked;
			SetDefaultButtonState(true);
		}

		/// <summary>
		/// Checking one radio button unchecks its partner, and the resulting CheckedChanged
		/// handlers send the mode back to the mediator.
		/// </summary>
		private void settings_StartModeChanged(object sender, StartModeChangedEventArgs e)
		{
			if (e.StartAtCursor)
			{
				this.startAtCursorRadioBtn.Checked = true;
			}
			else
			{
				this.startAtPositionRadioBtn.Checked = true;
			}
		}

		/// <summary>
		/// Unrecognized settings fall back to per-picture length.
		/// </summary>
		private void settings_LengthSettingChanged(object sender, LengthSettingChangedEventArgs e)
		{
			switch (e.LengthSetting)
			{
				case SlideshowLengthSetting.PictureLength:
					this.pictureLengthRadioBtn.Checked = true;
					break;
				case SlideshowLengthSetting.TotalLength:
					this.totalLengthRadioBtn.Checked = true;
					break;
				default:
					this.pictureLengthRadioBtn.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Effects not present in the bound list are ignored, and the current selection is kept.
		/// </summary>
		private void settings_SelectedEffectChanged(object sender, SelectedEffectChangedEventArgs e)
		{
			if (this.effectComboBox.Items.Contains(e.SelectedEffect))
			{
				this.effectComboBox.SelectedItem = e.SelectedEffect;
			}
		}

		#region defaults

		// Initialize dialog with saved default values.
		private void defaultAllBtn_Click(object sender, EventArgs e)
		{
			this.LoadDefaults();
		}
		
		/// <summary>
		/// The buttons are disabled after the mediator loads. Any SetDefaultButtonState(true) calls
		/// from change handlers fired during loading therefore come first and are overridden.
		/// </summary>
		private void LoadDefaults()
		{
			this._slideshowMediator.LoadDefaultSettings();
			this.SetDefaultButtonState(false);
		}

		// Enable/disable action buttons.
		private void SetDefaultButtonState(bool enabled)
		{
			this.defaultAllBtn.Enabled = enabled;
			this.setDefaultsBtn.Enabled = enabled;
		}

		// Gets the ideal minimum size of a combobox, given the text currently in it.
		// canShrink - if false, will only return a new combobox size that is equal
		// to or greater than what it currently is
		private Size GetMinSize(ComboBox control, bool canShrink)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			Size minSize = Size.Empty;
			if (!canShrink)
			{
				minSize = control.Size;
			}

			using (Graphics graphics = control.CreateGraphics())
			{
				SizeF textSize = graphics.MeasureString(control.Text, control.Font);

				int desiredWidth = (int)textSize.Width + control.Padding.Horizontal + 16;
				if (desiredWidth > minSize.Width)
				{
					minSize.Width = desiredWidth;
				}

				int desiredHeight = (int)textSize.Height + control.Padding.Vertical;
				if (desiredHeight > minSize.Height)
				{
					minSize.Height = desiredHeight;
				}

				return minSize;
			}
		}

		// Gets the maximum width (pixels) needed for the combo box to show all items
		// without cropping them.
		private int GetMaxItemWidth(ComboBox cb)
		{
			if (cb == null)
			{
                throw new ArgumentNullException("cb");
            }

			/** Beginning maximum width **/
			int maxWidth = cb.Width;

			using (Graphics graphics = cb.CreateGraphics())
			{
				// Measure width of each item
				foreach (object obj in cb.Items)
				{
                    int width = (int)graphics.MeasureString(obj.ToString(), cb.Font).Width;
					if (width > maxWidth) maxWidth = width;
				}
			}
			// Add vertical scroll bar width if ComboBox cannot present all items
			if (cb.Items.Count > cb.MaxDropDownItems) maxWidth += SystemInformation.VerticalScrollBarWidth;
			return maxWidth;
		}

		/// <summary>
		/// Once the current values are saved as defaults they match the defaults, so both default
		/// buttons are disabled.
		/// </summary>
		private void setDefaultsBtn_Click(object sender, EventArgs e)
		{
            this._slideshowMediator.SaveAsDefaults();
            SetDefaultButtonState(false);
		}
		#endregion defaults

		/// <summary>
		/// The event is marked handled only when ShowHelp returns 0; otherwise normal help
		/// processing continues.
		/// </summary>
		private void SlideshowView_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			int hr = ShowHelp();
			hlpevent.Handled = (hr == 0);
		}

		private int ShowHelp()
		{
			return Vegas.COM.ShowHelp(this.Handle, 99073u);
		}

		/// <summary>
		/// Each change of the per-picture length is pushed at once and enables the default buttons.
		/// </summary>
		private void pictureLengthUpDown_ValueChanged(object sender, EventArgs e)
		{
			SlideshowDebug.Print("Entering...");

			_slideshowMediator.SetSlideLength((double)pictureLengthUpDown.Value);
			SetDefaultButtonState(true);
		}

		internal void ReloadToolTips()
		{
			pictureExplorer.ReloadToolTips();
		}

		/// <summary>
		/// Tutor callbacks are removed and the explorer is closed before the mediator handlers are
		/// detached; the mediator's own Closed runs last.
		/// </summary>
		internal void Closed()
		{
			FreeTutorCallbacks();
			pictureExplorer.FreeTutorCallbacks();

			this.pictureExplorer.Closed();

			// detach listeners
			this._slideshowMediator.SecsPerSlideChanged -= this.settings_HandleSecsPerSlideChanged;
			this._slideshowMediator.StartPosChanged -= this.settings_startPos_Changed;
			this._slideshowMediator.OverlapChanged -= this.settings_overlap_Changed;
			this._slideshowMediator.ActualSlideshowLengthChanged -= this.settings_OnActualSlideshowLengthChanged;
			this._slideshowMediator.TotalSlideshowLengthChanged -= this.settings_TotalSlideshowLengthChanged;
			this._slideshowMediator.ComputedPictureLengthChanged -= this.settings_ActualPictureLengthChanged;
			this._slideshowMediator.LengthSettingChanged -= this.settings_LengthSettingChanged;
			this._slideshowMediator.StartModeChanged -= this.settings_StartModeChanged;
			this._slideshowMediator.SelectedEffectChanged -= this.settings_SelectedEffectChanged;
			this._slideshowMediator.Load -= this.SlideshowCreator_Load;

			this._slideshowMediator.Closed();
		}
		#endregion

		#region TutorCallbacks
		#region private
		/// <summary>
		/// Registers callbacks by key. Group box rectangles are offset through their ancestors, the
		/// Create button returns its bounds within its parent, and tab rectangles come from the tab
		/// control. The two tab keys each get a rectangle handler and a proceed handler.
		/// </summary>
		private void InitTutorCallbacks()
		{
			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.PlacementSettings", new DomainManager.TutorRectHandler(delegate ()
			{
				return GroupRect(placementGroupBox);
			}));

			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.DurationSettings", new DomainManager.TutorRectHandler(delegate ()
			{
				return GroupRect(durationGroupBox);
			}));

			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.EffectsSettings", new DomainManager.TutorRectHandler(delegate ()
			{
				return GroupRect(effectsGroupBox);
			}));

			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.Create", new DomainManager.TutorRectHandler(delegate ()
			{
				return createBtn.Bounds;
			}));

			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.SettingsTab", new DomainManager.TutorRectHandler(delegate ()
			{
				return TabRect(settingsTabPage);
			}));
			// Same key as above but a proceed handler; it returns true once the Settings tab is
			// the selected one.
			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.SettingsTab", new DomainManager.TutorProceedHandler(delegate ()
			{
				return tabControl.SelectedTab == settingsTabPage;
			}));

			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.PicturesTab", new DomainManager.TutorRectHandler(delegate ()
			{
				return TabRect(picturesTabPage);
			}));
			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.PicturesTab", new DomainManager.TutorProceedHandler(delegate ()
			{
				return tabControl.SelectedTab == picturesTabPage;
			}));
		}

		/// <summary>
		/// Removes each key registered in InitTutorCallbacks once, including the keys that were
		/// given two handlers.
		/// </summary>
		private void FreeTutorCallbacks()
		{
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.PlacementSettings");
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.DurationSettings");
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.EffectsSettings");
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.Create");
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.SettingsTab");
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.PicturesTab");
		}

		/// <summary>
		/// Adds every ancestor's Left and Top until the parent chain ends. A group box at (3, 165)
		/// in the settings page at (4, 22), inside tabControl at (3, 3) and slideshowViewPanel at
		/// (0, 0), reaches (10, 190) plus this view's and outer controls' offsets.
		/// </summary>
		private Rectangle OffsetToWindowCoordinates(Rectangle bounds, Control parent)
		{
			for (; parent != null; parent = parent.Parent)
				bounds.Offset(parent.Left, parent.Top);

			return bounds;
		}

		private Rectangle GroupRect(GroupBox control)
		{
			return OffsetToWindowCoordinates(control.Bounds, control.Parent);
		}

		/// <summary>
		/// Uses the page's TabIndex as the tab position. The designer gives the pictures page 0 and
		/// the settings page 1, matching their order in tabControl.
		/// </summary>
		private Rectangle TabRect(TabPage page)
		{
			return this.tabControl.GetTabRect(page.TabIndex);
		}
		#endregion
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Stays null in this control, so Dispose releases no container here.
		/// </summary>
		private IContainer components = null;

		private RaldaVo.Skins.TabControl tabControl;
		private TabPage picturesTabPage;
		private TabPage settingsTabPage;
		private RaldaVo.Skins.Button createBtn;
		private GroupBox effectsGroupBox;
		private GroupBox durationGroupBox;
		private RadioButton totalLengthRadioBtn;
		private RadioButton pictureLengthRadioBtn;
		private GroupBox placementGroupBox;
		private RadioButton startAtPositionRadioBtn;
		private RadioButton startAtCursorRadioBtn;
		private Label overlapLabel;
		private RaldaVo.Skins.TextBox slideshowLengthTxtBox;
		private RaldaVo.Skins.TextBox startAtPosTextBox;
		private Label perSlideLabel;
		private Panel statusPanel;
		private Label pictureCountStatusLabel;
		private Label slideshowLengthStatusLabel;
		private Label effectLabel;
		private RaldaVo.Skins.Button defaultAllBtn;
		private RaldaVo.Skins.Button setDefaultsBtn;
		private RaldaVo.Skins.Panel effectComboBoxPlaceHolder;
		private RaldaVo.Skins.Panel pictureExplorerPlaceHolder;
		private RaldaVo.Skins.Panel slideshowViewPanel;
		private Panel settingsMinimumSizePanel;
		private RaldaVo.Skins.NumericUpDown pictureLengthUpDown;
		private RaldaVo.Skins.NumericUpDown overlapUpDown;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. Control texts are resource keys later replaced by InitializeStrings,
		/// and the two placeholder panels only reserve space. The int-array decimals give both
		/// up-downs a 0.5 step; pictureLengthUpDown ranges from 0.1 to 600 and starts at 0.1.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new RaldaVo.Skins.TabControl();
			this.picturesTabPage = new TabPage();
			this.pictureExplorerPlaceHolder = new RaldaVo.Skins.Panel();
			this.settingsTabPage = new TabPage();
			this.defaultAllBtn = new RaldaVo.Skins.Button();
			this.effectsGroupBox = new GroupBox();
			this.overlapUpDown = new RaldaVo.Skins.NumericUpDown();
			this.effectComboBoxPlaceHolder = new RaldaVo.Skins.Panel();
			this.overlapLabel = new Label();
			this.effectLabel = new Label();
			this.durationGroupBox = new GroupBox();
			this.pictureLengthUpDown = new RaldaVo.Skins.NumericUpDown();
			this.slideshowLengthTxtBox = new RaldaVo.Skins.TextBox();
			this.totalLengthRadioBtn = new RadioButton();
			this.perSlideLabel = new Label();
			this.pictureLengthRadioBtn = new RadioButton();
			this.placementGroupBox = new GroupBox();
			this.startAtPosTextBox = new RaldaVo.Skins.TextBox();
			this.startAtPositionRadioBtn = new RadioButton();
			this.startAtCursorRadioBtn = new RadioButton();
			this.settingsMinimumSizePanel = new Panel();
			this.setDefaultsBtn = new RaldaVo.Skins.Button();
			this.createBtn = new RaldaVo.Skins.Button();
			this.statusPanel = new Panel();
			this.pictureCountStatusLabel = new Label();
			this.slideshowLengthStatusLabel = new Label();
			this.slideshowViewPanel = new RaldaVo.Skins.Panel();
			this.tabControl.SuspendLayout();
			this.picturesTabPage.SuspendLayout();
			this.settingsTabPage.SuspendLayout();
			this.effectsGroupBox.SuspendLayout();
			((ISupportInitialize)(this.overlapUpDown)).BeginInit();
			this.durationGroupBox.SuspendLayout();
			((ISupportInitialize)(this.pictureLengthUpDown)).BeginInit();
			this.placementGroupBox.SuspendLayout();
			this.settingsMinimumSizePanel.SuspendLayout();
			this.statusPanel.SuspendLayout();
			this.slideshowViewPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl.Controls.Add(this.picturesTabPage);
			this.tabControl.Controls.Add(this.settingsTabPage);
			this.tabControl.Location = new Point(3, 3);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new Size(539, 319);
			this.tabControl.TabIndex = 0;
			this.tabControl.TabStop = false;
			// 
			// picturesTabPage
			// 
			this.picturesTabPage.Controls.Add(this.pictureExplorerPlaceHolder);
			this.picturesTabPage.Location = new Point(4, 22);
			this.picturesTabPage.Name = "picturesTabPage";
			this.picturesTabPage.Size = new Size(531, 293);
			this.picturesTabPage.TabIndex = 0;
			this.picturesTabPage.Text = "picturesTabPageText";
			// 
			// pictureExplorerPlaceHolder
			// 
			this.pictureExplorerPlaceHolder.BorderColor = Color.Transparent;
			this.pictureExplorerPlaceHolder.Dock = DockStyle.Fill;
			this.pictureExplorerPlaceHolder.Location = new Point(0, 0);
			this.pictureExplorerPlaceHolder.Name = "pictureExplorerPlaceHolder";
			this.pictureExplorerPlaceHolder.Size = new Size(531, 293);
			this.pictureExplorerPlaceHolder.TabIndex = 0;
			// 
			// settingsTabPage
			// 
			this.settingsTabPage.AutoScroll = true;
			this.settingsTabPage.Controls.Add(this.defaultAllBtn);
			this.settingsTabPage.Controls.Add(this.effectsGroupBox);
			this.settingsTabPage.Controls.Add(this.durationGroupBox);
			this.settingsTabPage.Controls.Add(this.placementGroupBox);
			this.settingsTabPage.Controls.Add(this.settingsMinimumSizePanel);
			this.settingsTabPage.Location = new Point(4, 22);
			this.settingsTabPage.Name = "settingsTabPage";
			this.settingsTabPage.Padding = new Padding(3);
			this.settingsTabPage.Size = new Size(531, 293);
			this.settingsTabPage.TabIndex = 1;
			this.settingsTabPage.Text = "settingsTabPageText";
			// 
			// defaultAllBtn
			// 
			this.defaultAllBtn.AutoSize = true;
			this.defaultAllBtn.Enabled = false;
			this.defaultAllBtn.Location = new Point(3, 247);
			this.defaultAllBtn.Name = "defaultAllBtn";
			this.defaultAllBtn.Size = new Size(97, 23);
			this.defaultAllBtn.TabIndex = 3;
			this.defaultAllBtn.Text = "defaultAllBtnText";
			this.defaultAllBtn.UseVisualStyleBackColor = true;
			this.defaultAllBtn.Click += new EventHandler(this.defaultAllBtn_Click);
			// 
			// effectsGroupBox
			// 
			this.effectsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.effectsGroupBox.Controls.Add(this.overlapUpDown);
			this.effectsGroupBox.Controls.Add(this.effectComboBoxPlaceHolder);
			this.effectsGroupBox.Controls.Add(this.overlapLabel);
			this.effectsGroupBox.Controls.Add(this.effectLabel);
			this.effectsGroupBox.Location = new Point(3, 165);
			this.effectsGroupBox.Name = "effectsGroupBox";
			this.effectsGroupBox.Size = new Size(523, 76);
			this.effectsGroupBox.TabIndex = 2;
			this.effectsGroupBox.TabStop = false;
			this.effectsGroupBox.Text = "effectsGroupBoxText";
			// 
			// overlapUpDown
			// 
			this.overlapUpDown.DecimalPlaces = 2;
			this.overlapUpDown.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
			this.overlapUpDown.Location = new Point(163, 47);
			this.overlapUpDown.Name = "overlapUpDown";
			this.overlapUpDown.Size = new Size(120, 20);
			this.overlapUpDown.SkinningMode = RaldaVo.Skins.NumericUpDown.SkinMode.Default;
			this.overlapUpDown.TabIndex = 6;
			this.overlapUpDown.ValueChanged += new EventHandler(this.overlapTextBox_ValueChanged);
			// 
			// effectComboBoxPlaceHolder
			// 
			this.effectComboBoxPlaceHolder.BorderColor = Color.Transparent;
			this.effectComboBoxPlaceHolder.Location = new Point(163, 19);
			this.effectComboBoxPlaceHolder.Name = "effectComboBoxPlaceHolder";
			this.effectComboBoxPlaceHolder.Size = new Size(121, 21);
			this.effectComboBoxPlaceHolder.TabIndex = 5;
			// 
			// overlapLabel
			// 
			this.overlapLabel.AutoSize = true;
			this.overlapLabel.Location = new Point(6, 49);
			this.overlapLabel.Name = "overlapLabel";
			this.overlapLabel.Size = new Size(89, 13);
			this.overlapLabel.TabIndex = 3;
			this.overlapLabel.Text = "overlapLabelText";
			// 
			// effectLabel
			// 
			this.effectLabel.AutoSize = true;
			this.effectLabel.Location = new Point(6, 22);
			this.effectLabel.Name = "effectLabel";
			this.effectLabel.Size = new Size(81, 13);
			this.effectLabel.TabIndex = 3;
			this.effectLabel.Text = "effectLabelText";
			// 
			// durationGroupBox
			// 
			this.durationGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.durationGroupBox.Controls.Add(this.pictureLengthUpDown);
			this.durationGroupBox.Controls.Add(this.slideshowLengthTxtBox);
			this.durationGroupBox.Controls.Add(this.totalLengthRadioBtn);
			this.durationGroupBox.Controls.Add(this.perSlideLabel);
			this.durationGroupBox.Controls.Add(this.pictureLengthRadioBtn);
			this.durationGroupBox.Location = new Point(3, 83);
			this.durationGroupBox.Name = "durationGroupBox";
			this.durationGroupBox.Size = new Size(523, 76);
			this.durationGroupBox.TabIndex = 1;
			this.durationGroupBox.TabStop = false;
			this.durationGroupBox.Text = "durationGroupBoxText";
			// 
			// pictureLengthUpDown
			// 
			this.pictureLengthUpDown.DecimalPlaces = 2;
			this.pictureLengthUpDown.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
			this.pictureLengthUpDown.Location = new Point(163, 19);
			this.pictureLengthUpDown.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
			this.pictureLengthUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
			this.pictureLengthUpDown.Name = "pictureLengthUpDown";
			this.pictureLengthUpDown.Size = new Size(120, 20);
			this.pictureLengthUpDown.SkinningMode = RaldaVo.Skins.NumericUpDown.SkinMode.Default;
			this.pictureLengthUpDown.TabIndex = 5;
			this.pictureLengthUpDown.Value = new decimal(new int[] { 1, 0, 0, 65536 });
			this.pictureLengthUpDown.ValueChanged += new EventHandler(this.pictureLengthUpDown_ValueChanged);
			// 
			// slideshowLengthTxtBox
			// 
			this.slideshowLengthTxtBox.Enabled = false;
			this.slideshowLengthTxtBox.Location = new Point(163, 46);
			this.slideshowLengthTxtBox.Name = "slideshowLengthTxtBox";
			this.slideshowLengthTxtBox.Size = new Size(121, 20);
			this.slideshowLengthTxtBox.TabIndex = 4;
			this.slideshowLengthTxtBox.Leave += new EventHandler(this.slideshowLengthTxtBox_Leave);
			// 
			// totalLengthRadioBtn
			// 
			this.totalLengthRadioBtn.AutoSize = true;
			this.totalLengthRadioBtn.Location = new Point(9, 47);
			this.totalLengthRadioBtn.Name = "totalLengthRadioBtn";
			this.totalLengthRadioBtn.Size = new Size(143, 17);
			this.totalLengthRadioBtn.TabIndex = 0;
			this.totalLengthRadioBtn.Text = "totalLengthRadioBtnText";
			this.totalLengthRadioBtn.UseVisualStyleBackColor = true;
			this.totalLengthRadioBtn.CheckedChanged += new EventHandler(this.totalLengthRadioBtn_CheckedChanged);
			// 
			// perSlideLabel
			// 
			this.perSlideLabel.AutoSize = true;
			this.perSlideLabel.Enabled = false;
			this.perSlideLabel.Location = new Point(308, 49);
			this.perSlideLabel.Name = "perSlideLabel";
			this.perSlideLabel.Size = new Size(71, 13);
			this.perSlideLabel.TabIndex = 3;
			this.perSlideLabel.Text = "perSlideLabel";
			// 
			// pictureLengthRadioBtn
			// 
			this.pictureLengthRadioBtn.AutoSize = true;
			this.pictureLengthRadioBtn.Checked = true;
			this.pictureLengthRadioBtn.Location = new Point(9, 20);
			this.pictureLengthRadioBtn.Name = "pictureLengthRadioBtn";
			this.pictureLengthRadioBtn.Size = new Size(155, 17);
			this.pictureLengthRadioBtn.TabIndex = 0;
			this.pictureLengthRadioBtn.TabStop = true;
			this.pictureLengthRadioBtn.Text = "pictureLengthRadioBtnText";
			this.pictureLengthRadioBtn.UseVisualStyleBackColor = true;
			this.pictureLengthRadioBtn.CheckedChanged += new EventHandler(this.pictureLengthRadioBtn_CheckedChanged);
			// 
			// placementGroupBox
			// 
			this.placementGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.placementGroupBox.Controls.Add(this.startAtPosTextBox);
			this.placementGroupBox.Controls.Add(this.startAtPositionRadioBtn);
			this.placementGroupBox.Controls.Add(this.startAtCursorRadioBtn);
			this.placementGroupBox.Location = new Point(3, 6);
			this.placementGroupBox.Name = "placementGroupBox";
			this.placementGroupBox.Size = new Size(523, 71);
			this.placementGroupBox.TabIndex = 0;
			this.placementGroupBox.TabStop = false;
			this.placementGroupBox.Text = "placementGroupBoxText";
			// 
			// startAtPosTextBox
			// 
			this.startAtPosTextBox.Location = new Point(163, 41);
			this.startAtPosTextBox.Name = "startAtPosTextBox";
			this.startAtPosTextBox.Size = new Size(121, 20);
			this.startAtPosTextBox.TabIndex = 4;
			this.startAtPosTextBox.Leave += new EventHandler(this.startAtPosTextBox_Leave);
			// 
			// startAtPositionRadioBtn
			// 
			this.startAtPositionRadioBtn.AutoSize = true;
			this.startAtPositionRadioBtn.Location = new Point(9, 42);
			this.startAtPositionRadioBtn.Name = "startAtPositionRadioBtn";
			this.startAtPositionRadioBtn.Size = new Size(157, 17);
			this.startAtPositionRadioBtn.TabIndex = 0;
			this.startAtPositionRadioBtn.Text = "startAtPositionRadioBtnText";
			this.startAtPositionRadioBtn.UseVisualStyleBackColor = true;
			// 
			// startAtCursorRadioBtn
			// 
			this.startAtCursorRadioBtn.AutoSize = true;
			this.startAtCursorRadioBtn.Location = new Point(9, 19);
			this.startAtCursorRadioBtn.Name = "startAtCursorRadioBtn";
			this.startAtCursorRadioBtn.Size = new Size(150, 17);
			this.startAtCursorRadioBtn.TabIndex = 0;
			this.startAtCursorRadioBtn.Text = "startAtCursorRadioBtnText";
			this.startAtCursorRadioBtn.UseVisualStyleBackColor = true;
			this.startAtCursorRadioBtn.CheckedChanged += new EventHandler(this.startAtCursorRadioBtn_CheckedChanged);
			// 
			// settingsMinimumSizePanel
			// 
			this.settingsMinimumSizePanel.Controls.Add(this.setDefaultsBtn);
			this.settingsMinimumSizePanel.Location = new Point(0, 0);
			this.settingsMinimumSizePanel.Margin = new Padding(0);
			this.settingsMinimumSizePanel.MinimumSize = new Size(518, 275);
			this.settingsMinimumSizePanel.Name = "settingsMinimumSizePanel";
			this.settingsMinimumSizePanel.Size = new Size(518, 275);
			this.settingsMinimumSizePanel.TabIndex = 4;
			// 
			// setDefaultsBtn
			// 
			this.setDefaultsBtn.AutoSize = true;
			this.setDefaultsBtn.Enabled = false;
			this.setDefaultsBtn.Location = new Point(106, 247);
			this.setDefaultsBtn.Name = "setDefaultsBtn";
			this.setDefaultsBtn.Size = new Size(107, 23);
			this.setDefaultsBtn.TabIndex = 3;
			this.setDefaultsBtn.Text = "setDefaultsBtnText";
			this.setDefaultsBtn.UseVisualStyleBackColor = true;
			this.setDefaultsBtn.Click += new EventHandler(this.setDefaultsBtn_Click);
			// 
			// createBtn
			// 
			this.createBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.createBtn.AutoSize = true;
			this.createBtn.DialogResult = DialogResult.OK;
			this.createBtn.Location = new Point(456, 328);
			this.createBtn.Name = "createBtn";
			this.createBtn.Size = new Size(84, 23);
			this.createBtn.TabIndex = 2;
			this.createBtn.Text = "createBtnText";
			this.createBtn.UseVisualStyleBackColor = true;
			this.createBtn.Click += new EventHandler(this.createBtn_Click);
			// 
			// statusPanel
			// 
			this.statusPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.statusPanel.BorderStyle = BorderStyle.FixedSingle;
			this.statusPanel.Controls.Add(this.pictureCountStatusLabel);
			this.statusPanel.Controls.Add(this.slideshowLengthStatusLabel);
			this.statusPanel.Location = new Point(-1, 357);
			this.statusPanel.Name = "statusPanel";
			this.statusPanel.Size = new Size(548, 22);
			this.statusPanel.TabIndex = 4;
			this.statusPanel.Text = "statusStrip1";
			// 
			// pictureCountStatusLabel
			// 
			this.pictureCountStatusLabel.AutoSize = true;
			this.pictureCountStatusLabel.Dock = DockStyle.Left;
			this.pictureCountStatusLabel.Location = new Point(0, 0);
			this.pictureCountStatusLabel.Name = "pictureCountStatusLabel";
			this.pictureCountStatusLabel.Padding = new Padding(3, 3, 0, 0);
			this.pictureCountStatusLabel.Size = new Size(126, 16);
			this.pictureCountStatusLabel.TabIndex = 0;
			this.pictureCountStatusLabel.Text = "pictureCountStatusLabel";
			this.pictureCountStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// slideshowLengthStatusLabel
			// 
			this.slideshowLengthStatusLabel.AutoSize = true;
			this.slideshowLengthStatusLabel.Dock = DockStyle.Right;
			this.slideshowLengthStatusLabel.Location = new Point(401, 0);
			this.slideshowLengthStatusLabel.Name = "slideshowLengthStatusLabel";
			this.slideshowLengthStatusLabel.Padding = new Padding(0, 3, 3, 0);
			this.slideshowLengthStatusLabel.Size = new Size(145, 16);
			this.slideshowLengthStatusLabel.TabIndex = 1;
			this.slideshowLengthStatusLabel.Text = "slideshowLengthStatusLabel";
			this.slideshowLengthStatusLabel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// slideshowViewPanel
			// 
			this.slideshowViewPanel.BorderColor = Color.Transparent;
			this.slideshowViewPanel.Controls.Add(this.createBtn);
			this.slideshowViewPanel.Controls.Add(this.statusPanel);
			this.slideshowViewPanel.Controls.Add(this.tabControl);
			this.slideshowViewPanel.Dock = DockStyle.Fill;
			this.slideshowViewPanel.Location = new Point(0, 0);
			this.slideshowViewPanel.Margin = new Padding(0);
			this.slideshowViewPanel.Name = "slideshowViewPanel";
			this.slideshowViewPanel.Size = new Size(546, 378);
			this.slideshowViewPanel.TabIndex = 0;
			// 
			// SlideshowView
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.slideshowViewPanel);
			this.MinimumSize = new Size(394, 162);
			this.Name = "SlideshowView";
			this.Size = new Size(546, 378);
			this.HelpRequested += new HelpEventHandler(this.SlideshowView_HelpRequested);
			this.tabControl.ResumeLayout(false);
			this.picturesTabPage.ResumeLayout(false);
			this.settingsTabPage.ResumeLayout(false);
			this.settingsTabPage.PerformLayout();
			this.effectsGroupBox.ResumeLayout(false);
			this.effectsGroupBox.PerformLayout();
			((ISupportInitialize)(this.overlapUpDown)).EndInit();
			this.durationGroupBox.ResumeLayout(false);
			this.durationGroupBox.PerformLayout();
			((ISupportInitialize)(this.pictureLengthUpDown)).EndInit();
			this.placementGroupBox.ResumeLayout(false);
			this.placementGroupBox.PerformLayout();
			this.settingsMinimumSizePanel.ResumeLayout(false);
			this.settingsMinimumSizePanel.PerformLayout();
			this.statusPanel.ResumeLayout(false);
			this.statusPanel.PerformLayout();
			this.slideshowViewPanel.ResumeLayout(false);
			this.slideshowViewPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}

/*
 * Builds the capture panel's layout and keeps its controls in step with the capture state. The
 * status bar holds two timecode displays pinned to the right, a capture statistics label to their
 * left, and shuttle and jog controls placed after the transport toolbar. The content area holds
 * the video preview and, when enabled, a right-hand tab panel whose clip edit page is a two-column
 * label/control table. InitShuttleControl must run before InitJogControl, because the jog control
 * is positioned from the shuttle's right edge. RefreshStatusBarControlVisibility and
 * RefreshClipEditControls later show, hide, enable or push these controls according to the manual
 * capture state, the timecode/seek availability and the CapSet.ClipEditLock setting.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Capture.Controls;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using Panel = CalsaVel.RaldaVo.Skins.Panel;
using Label = CalsaVel.RaldaVo.Skins.Label;
using TextBox = System.Windows.Forms.TextBox;
using ToolBar = CalsaVel.RaldaVo.Skins.ToolBar;
using ToolBarButton = CalsaVel.RaldaVo.Skins.ToolBarButton;

namespace CalsaVel.Capture
{
    public abstract partial class Capture : Panel
    {
        /// <summary>
        /// Lays out the status bar from right to left. The duration display sits 4 pixels from the
        /// right edge, the location display sits 2 pixels to its left, and the statistics label
        /// fills the remaining space. Example: with a 600-pixel-wide status bar and 80-pixel
        /// displays, duration starts at x=516 and location at 516-82=434.
        /// </summary>
        protected void InitStatDisplays()
        {
            Size statusClient = myStatusBar.ClientSize;

            // Fonts are set before the size is measured from myLocationDisplay. Both displays
            // reuse that one size, so they need the same font.
            myLocationDisplay.Font = TimecodeDisplayFont;
            myDurationDisplay.Font = TimecodeDisplayFont;

            // A full-width sample timecode sets one size shared by both displays. Empty text would
            // measure too narrow.
            Size requiredStatSize = ControlHelpers.PreferredSize(myLocationDisplay, "00:00:00:00");
            // Centers the displays vertically in the status bar client area.
            int statTop = (statusClient.Height - requiredStatSize.Height) / 2;
            int statRight = statusClient.Width - requiredStatSize.Width - 4;

            InitStatLabel(myDurationDisplay);
            myDurationDisplay.Location = new Point(statRight, statTop);
            myDurationDisplay.ClientSize = requiredStatSize;
            SetTimecodeField(myDurationDisplay, string.Empty);
            myStatusBar.Controls.Add(myDurationDisplay);
            myToolTip.SetToolTip(myDurationDisplay, LRZ("Capture Duration"));

            // Steps left by one display width plus a 2-pixel gap, which gives the location
            // display's x position.
            statRight -= requiredStatSize.Width + 2;

            InitStatLabel(myLocationDisplay);
            myLocationDisplay.Location = new Point(statRight, statTop);
            myLocationDisplay.ClientSize = requiredStatSize;
            SetTimecodeField(myLocationDisplay, string.Empty);
            myStatusBar.Controls.Add(myLocationDisplay);
            myToolTip.SetToolTip(myLocationDisplay, LRZ("Current Location"));

            // Without a transport toolbar, the statistics label starts at the left edge. Otherwise
            // it starts 2 pixels past the toolbar.
            int statLeft = 0;
            if (myTransportToolBar != null)
                statLeft = myTransportToolBar.Right + 2;

            // The label's width is the space between its left edge and the location display.
            int statWidth = statRight - statLeft;

            myCaptureStatDisplay.Font = LabelFont;
            myCaptureStatDisplay.AutoSize = false;
            myCaptureStatDisplay.BorderStyle = BorderStyle.None;
            myCaptureStatDisplay.Location = new Point(statLeft, statTop);
            myCaptureStatDisplay.Size = new Size(statWidth, statusClient.Height);
            // The label is anchored on both sides, so it stretches when the status bar width
            // changes.
            myCaptureStatDisplay.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            myCaptureStatDisplay.TextAlign = ContentAlignment.MiddleLeft;
            // Starts hidden. RefreshStatusBarControlVisibility shows it only while a manual
            // capture is in progress.
            myCaptureStatDisplay.Visible = false;
            myStatusBar.Controls.Add(myCaptureStatDisplay);
        }

        /// <summary>
        /// Builds the shuttle slider just right of the transport toolbar. myTransportToolBar is
        /// dereferenced here without a null check, so it must already exist. The control's size
        /// comes from the backdrop image, and its thumb's size comes from the thumb image.
        /// </summary>
        protected void InitShuttleControl()
        {
            Size statusClient = myStatusBar.ClientSize;
            Size thumbSize = myShuttleBackImage.Size;

            int left = myTransportToolBar.Right + 2;
            int top = (statusClient.Height - thumbSize.Height) / 2;

            // The thumb is a draggable SlickButton. Its DragFinished event is hooked below,
            // alongside the shuttle's ValueChanged.
            SlickButton thumb = new SlickButton();
            thumb.ControlColor = Color.FromArgb(55, 55, 55);
            thumb.Size = myShuttleThumbImage.Size;
            thumb.BackdropImage = myShuttleThumbImage;
            thumb.AllowDrag = true;
            myToolTip.SetToolTip(thumb, LRZ("Shuttle"));

            myShuttleControl = new ShuttleControl();
            myShuttleControl.ControlColor = Color.FromArgb(70, 70, 70);
            myShuttleControl.BackdropImage = myShuttleBackImage;
            myShuttleControl.Thumb = thumb;
            // Eleven positions from -5 to 5, moved by 1 for a small change and 2 for a large
            // change.
            myShuttleControl.Minimum = -5;
            myShuttleControl.Maximum = 5;
            myShuttleControl.LargeChange = 2;
            myShuttleControl.SmallChange = 1;
            myShuttleControl.Location = new Point(left, top);
            myShuttleControl.Size = thumbSize;
            myShuttleControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            myShuttleControl.ValueChanged += HandleShuttleControlValueChanged;
            myShuttleControl.Thumb.DragFinished += HandleShuttleControlDragFinished;
            myStatusBar.Controls.Add(myShuttleControl);
            myToolTip.SetToolTip(myShuttleControl, LRZ("Shuttle"));

            // Hidden until RefreshStatusBarControlVisibility confirms it fits left of the timecode
            // displays.
            this.myShuttleControl.Visible = false;
        }

        /// <summary>
        /// Places the jog button 2 pixels right of the shuttle control, so InitShuttleControl must
        /// run first. The size comes from the first jog image, while the displayed image is the one
        /// at myCurrentJogControlImageNdex.
        /// </summary>
        protected void InitJogControl()
        {
            Size statusClient = myStatusBar.ClientSize;
            Size thumbSize = myJogImages[0].Size;

            int left = myShuttleControl.Right + 2;
            int top = (statusClient.Height - thumbSize.Height) / 2;

            myJogControl = new SlickButton();
            myJogControl.ControlColor = Color.FromArgb(70, 70, 70);
            myJogControl.BackdropImage = myJogImages[myCurrentJogControlImageNdex];
            myJogControl.Size = thumbSize;
            // Dragging is off. Jog input arrives through the mouse down, move, up and wheel
            // handlers wired below.
            myJogControl.AllowDrag = false;
            myJogControl.Location = new Point(left, top);
            myJogControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            myJogControl.MouseDown += new MouseEventHandler(HandleJogMouseDown);
            myJogControl.MouseMove += new MouseEventHandler(HandleJogMouseMove);
            myJogControl.MouseUp += new MouseEventHandler(HandleJogMouseUp);
            myJogControl.MouseWheel += new MouseEventHandler(HandleJogMouseWheel);
            myStatusBar.Controls.Add(myJogControl);
            myToolTip.SetToolTip(myJogControl, LRZ("Jog"));

            // Starts hidden, like the shuttle. Visibility is decided later against the timecode
            // displays' left edge.
            this.myJogControl.Visible = false;
        }

        /// <summary>
        /// Builds the content area between the main toolbar and the status bar. Example: a
        /// 500-pixel-high client with a 30-pixel toolbar and a 25-pixel status bar gives a
        /// 445-pixel content panel at y=30.
        /// </summary>
        protected void InitControls()
        {
            Size mainClient = ClientSize;
            mainClient.Height -= myMainToolBar.Height;
            mainClient.Height -= myStatusBar.Height;

            myContentPanel.Location = new Point(0, myMainToolBar.Height);
            myContentPanel.Size = mainClient;
            myContentPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top;
            Controls.Add(myContentPanel);

            LeftPanel.Dock = DockStyle.Fill;
            LeftPanel.BorderStyle = BorderStyle.FixedSingle;
            LeftPanel.BorderColor = Skins.Colors.ControlDarkDark;
            LeftPanel.Resize += new EventHandler(HandleLeftPanelResized);

            // With the clip panel shown, LeftPanel fills the space left over after the splitter
            // and RightPanel dock to the right.
            if (myShowClipPanel)
            {
                int absMinimumEditPanelWidth = MinimumClipEditPaneWidth;
                mySplitter.Dock = DockStyle.Right;
                // MinExtra keeps at least 184 pixels for the fill side. MinSize keeps the right
                // panel at least MinimumClipEditPaneWidth wide.
                mySplitter.MinExtra = 184;
                mySplitter.MinSize = absMinimumEditPanelWidth;
                mySplitter.Width = 6;

                // Uses the saved CapSet.ClipPanelWidth when it is larger than the minimum.
                // Example: minimum 250 and saved 300 gives 300; a saved 0 gives 250.
                int prefEditPanelWidth = absMinimumEditPanelWidth;
                if (prefEditPanelWidth < CapSet.ClipPanelWidth)
                    prefEditPanelWidth = CapSet.ClipPanelWidth;

                Size previewPanelSize = myContentPanel.ClientSize;
                previewPanelSize.Width = prefEditPanelWidth;
                RightPanel.Size = previewPanelSize;
                RightPanel.Dock = DockStyle.Right;

                // WinForms docks controls from the end of the collection backwards. RightPanel,
                // added last, therefore takes the right edge first, the splitter goes to its left,
                // and LeftPanel fills the rest. Reordering this array changes the layout.
                myContentPanel.Controls.AddRange(new Control[] { LeftPanel, mySplitter, RightPanel });
            }
            else
            {
                // Without the clip panel, LeftPanel alone covers the content panel's client area.
                LeftPanel.Bounds = myContentPanel.ClientRectangle;
                myContentPanel.Controls.Add(LeftPanel);
            }

            // Double-clicking the preview panel or the video panel runs the same splitter resize
            // handler.
            LeftPanel.DoubleClick += new EventHandler(HandlePreviewPanelDoubleClick);
            CenteredPacker packer = new CenteredPacker(LeftPanel);
            myVideoPanel = new SpVideoPanel(myController);
            myVideoPanel.BackColor = Color.DarkBlue;
            // Applies the default video dimensions, with a factor of 1.0, before the panel is
            // packed into LeftPanel.
            NativeVideoSizeChanged(DefaultVideoWidth, DefaultVideoHeight, 1.0);
            myVideoPanel.DoubleClick += new EventHandler(HandlePreviewPanelDoubleClick);
            packer.Pack(myVideoPanel);

            if (myShowClipPanel)
            {
                myTabControl.Size = RightPanel.ClientSize;
                myTabControl.Dock = DockStyle.Fill;
                RightPanel.Controls.Add(myTabControl);

                myClipEditPage.Text = LRZ("Clip Edit");
                myClipLogPage.Text = LRZ("Clip Log");
                myTabControl.TabPages.AddRange(new TabPage[] { myClipEditPage, myClipLogPage });

                // Runs after the tab pages are added. InitClipEditPage fills its page from
                // CapSet.CaptureClip.
                InitClipEditPage();
                InitClipLogPage();

                // Restores the tab that was selected according to CapSet.
                myTabControl.SelectedIndex = CapSet.SelectedClipPanelTabIndex;
            }
        }

        protected void ComputeClipEditColumnWidths()
        {
            // not needed since clip edit now uses a table layout panel
        }

        /// <summary>
        /// After the base resize, re-checks whether the shuttle and jog controls still fit left of
        /// the timecode displays.
        /// </summary>
        protected override void OnResize(EventArgs args)
        {
            base.OnResize(args);
            RefreshStatusBarControlVisibility();
        }

        /// <summary>
        /// Moves the splitter so the right panel takes all the width the video panel does not need.
        /// Example: an 800-pixel client and a 640-pixel video give 652 with borders, so
        /// SplitPosition becomes 148.
        /// </summary>
        protected void HandlePreviewPanelDoubleClick(Object sender, EventArgs args)
        {
            Size mainClient = ClientSize;
            Size videoSize = myVideoPanel.Size;
            videoSize.Width += 12; // left and right panel borders
            // For a right-docked Splitter, SplitPosition is the width of the panel it resizes,
            // here RightPanel.
            mySplitter.SplitPosition = mainClient.Width - videoSize.Width;
        }

        /// <summary>
        /// Chooses which status bar controls are visible. During a manual capture the statistics
        /// label is shown and refreshed, and shuttle and jog are hidden. Otherwise each of shuttle
        /// and jog is shown only if its right edge does not pass the leftmost timecode display.
        /// Example: location display at x=434, jog right edge 450 and shuttle right edge 300 means
        /// jog is hidden and shuttle is shown.
        /// </summary>
        protected void RefreshStatusBarControlVisibility(Boolean manualCaptureInProgress)
        {
            // The boundary falls back to the duration display, then to the full client width, when
            // earlier displays are missing.
            int statDisplayLeftBound;
            if (myLocationDisplay != null)
                statDisplayLeftBound = this.myLocationDisplay.Left;
            else if (myDurationDisplay != null)
                statDisplayLeftBound = this.myDurationDisplay.Left;
            else
                statDisplayLeftBound = this.ClientSize.Width;

            if (myCaptureStatDisplay != null)
            {
                if (manualCaptureInProgress)
                {
                    if (myShuttleControl != null)
                        this.myShuttleControl.Visible = false;
                    if (myJogControl != null)
                        this.myJogControl.Visible = false;
                    myCaptureStatDisplay.Visible = true;
                    UpdateCaptureStatDisplay(false);
                }
                else
                {
                    // Clearing the text keeps stale figures from showing the next time the label
                    // appears.
                    myCaptureStatDisplay.Visible = false;
                    myCaptureStatDisplay.Text = string.Empty;
                }
            }

            if (myShuttleControl != null)
            {
                if (manualCaptureInProgress)
                {
                    this.myShuttleControl.Visible = false;
                }
                else if (this.myShuttleControl.Right > statDisplayLeftBound)
                {
                    this.myShuttleControl.Visible = false;
                }
                else
                {
                    this.myShuttleControl.Visible = true;
                }
            }

            if (myJogControl != null)
            {
                if (manualCaptureInProgress)
                {
                    this.myJogControl.Visible = false;
                }
                else if (this.myJogControl.Right > statDisplayLeftBound)
                {
                    this.myJogControl.Visible = false;
                }
                else
                {
                    this.myJogControl.Visible = true;
                }
            }
        }

        /// <summary>
        /// Convenience overload that reads the current ManualCaptureInProgress state.
        /// </summary>
        protected void RefreshStatusBarControlVisibility()
        {
            RefreshStatusBarControlVisibility(ManualCaptureInProgress);
        }

        /// <summary>
        /// Builds the clip edit page as a two-column TableLayoutPanel. Cells fill row by row, left
        /// to right, so each row adds its label before its control. Fields start from
        /// CapSet.CaptureClip.
        /// </summary>
        protected void InitClipEditPage()
        {
            Clip clip = CapSet.CaptureClip;

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Margin = new Padding(2, 4, 2, 2);
            layout.AutoSize = true;
            layout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layout.Dock = DockStyle.Top;
            layout.ColumnCount = 2;
            // The label column has a fixed width of myClipInfoLabelWidth. The control column sizes
            // to its contents.
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, myClipInfoLabelWidth));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            myClipEditPage.Controls.Add(layout);

            Label labelControl = MakeClipEditLabel(LRZ("Encoding:"));
            myClipEncodingBox.Margin = DefaultClipEditControlMargin;
            myClipEncodingBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            myClipEncodingBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // The combo is filled before its SelectedIndexChanged handler is attached, so the
            // initial fill does not trigger HandleClipEncodingChanged.
            RefreshClipEncodingBox();
            myClipEncodingBox.SelectedIndexChanged += new EventHandler(HandleClipEncodingChanged);
            layout.Controls.Add(labelControl);
            layout.Controls.Add(myClipEncodingBox);

            labelControl = MakeClipEditLabel(LRZ("Capture folder:"));
            layout.Controls.Add(labelControl);
            myCaptureDirCombo.Margin = DefaultClipEditControlMargin;
            myCaptureDirCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            myCaptureDirCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            // As with the encoding box, the capture folder combo is loaded before its selection
            // handler is attached.
            ReloadCaptureDirCombo();
            myCaptureDirCombo.SelectedIndexChanged += new EventHandler(HandleCaptureDirComboSelectionChanged);
            myBrowseCaptureDirButton.Margin = DefaultClipEditControlMargin;
            myBrowseCaptureDirButton.Text = LRZ("Browse...");
            myBrowseCaptureDirButton.AutoSize = true;
            myBrowseCaptureDirButton.FlatStyle = FlatStyle.System;
            myBrowseCaptureDirButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            myBrowseCaptureDirButton.Click += new EventHandler(HandleBrowseCaptureDir);
            // A flow panel lets the folder combo and the Browse button share the single control
            // cell of this row.
            FlowLayoutPanel captureDirLayout = AddClipEditFlowPanel(layout);
            captureDirLayout.Controls.Add(myCaptureDirCombo);
            captureDirLayout.Controls.Add(myBrowseCaptureDirButton);

            labelControl = MakeClipEditLabel(LRZ("Clip name:"));
            InitClipEditTextBox(myClipNameBox);
            // Only the last path segment of ShortName is shown. Example: a ShortName of
            // clips\take1 displays take1.
            myClipNameBox.Text = Path.GetFileName(clip.ShortName);
            // Validating can cancel a focus change when the name is rejected. Validated runs only
            // after the name passes.
            myClipNameBox.Validating += new System.ComponentModel.CancelEventHandler(ValidateCaptureFileName);
            myClipNameBox.Validated += new EventHandler(CaptureFileNameValidated);
            layout.Controls.Add(labelControl);
            layout.Controls.Add(myClipNameBox);

            labelControl = MakeClipEditLabel(LRZ("Tape name:"));
            InitClipEditTextBox(myTapeNameBox);
            myTapeNameBox.Text = clip.TapeName;
            layout.Controls.Add(labelControl);
            layout.Controls.Add(myTapeNameBox);

            labelControl = MakeClipEditLabel(LRZ("Comment:"));
            InitClipEditTextBox(myCommentBox);
            myCommentBox.Text = clip.Comment;
            layout.Controls.Add(labelControl);
            layout.Controls.Add(myCommentBox);

            labelControl = MakeClipEditLabel(LRZ("Rating:"));
            InitClipEditTextBox(myRatingBox);
            myRatingBox.Text = clip.Rating;
            layout.Controls.Add(labelControl);
            layout.Controls.Add(myRatingBox);

            labelControl = MakeClipEditLabel(LRZ("Timecode in:"));
            // The in, out and length boxes all report through OnTimecodeMarkChanged.
            myTimecodeInBox = MakeClipEditTimecodeControl();
            myTimecodeInBox.Value = clip.In;
            myTimecodeInBox.ValueChanged += new System.EventHandler(this.OnTimecodeMarkChanged);
            InitClipEditToolBar(myTimecodeInToolBar);
            // Each Calc toggle selects which of in, out or length is computed.
            // RefreshClipEditControls sets which one is pushed from CapSet.ClipEditLock.
            myLockClipInButton.Style = ToolBarButtonStyle.ToggleButton;
            myLockClipInButton.ImageIndex = ImageIndexForIconID(IconID.Calc);
            myLockClipInButton.ToolTipText = LRZ("Calculate Timecode In");
            myLockClipInButton.ButtonClick += new EventHandler(HandleLockEditClipIn);
            myTimecodeInToolBar.Buttons.Add(myLockClipInButton);

            myMarkTimecodeInButton.ImageIndex = ImageIndexForIconID(IconID.MarkIn);
            myMarkTimecodeInButton.ToolTipText = LRZ("Mark Timecode In");
            myMarkTimecodeInButton.ButtonClick += new EventHandler(HandleMarkTimecodeIn);
            myTimecodeInToolBar.Buttons.Add(myMarkTimecodeInButton);

            // Cue buttons are local rather than fields. They follow only their toolbar's Enabled
            // state.
            ToolBarButton cueInButton = new ToolBarButton();
            cueInButton.ImageIndex = ImageIndexForIconID(IconID.CueIn);
            cueInButton.ToolTipText = LRZ("Cue Timecode In");
            cueInButton.ButtonClick += new EventHandler(HandleCueTimecodeIn);
            myTimecodeInToolBar.Buttons.Add(cueInButton);

            // The label must be added before AddClipEditFlowPanel, which places its panel in the
            // next free cell immediately.
            layout.Controls.Add(labelControl);
            FlowLayoutPanel timecodeInLayout = AddClipEditFlowPanel(layout);
            timecodeInLayout.Controls.Add(myTimecodeInBox);
            timecodeInLayout.Controls.Add(myTimecodeInToolBar);

            labelControl = MakeClipEditLabel(LRZ("Timecode out:"));
            myTimecodeOutBox = MakeClipEditTimecodeControl();
            myTimecodeOutBox.Value = clip.Out;
            myTimecodeOutBox.ValueChanged += new System.EventHandler(this.OnTimecodeMarkChanged);
            InitClipEditToolBar(myTimecodeOutToolBar);
            myLockClipOutButton.Style = ToolBarButtonStyle.ToggleButton;
            myLockClipOutButton.ImageIndex = ImageIndexForIconID(IconID.Calc);
            myLockClipOutButton.ToolTipText = LRZ("Calculate Timecode Out");
            myLockClipOutButton.ButtonClick += new EventHandler(HandleLockEditClipOut);
            myTimecodeOutToolBar.Buttons.Add(myLockClipOutButton);

            myMarkTimecodeOutButton.ImageIndex = ImageIndexForIconID(IconID.MarkOut);
            myMarkTimecodeOutButton.ToolTipText = LRZ("Mark Timecode Out");
            myMarkTimecodeOutButton.ButtonClick += new EventHandler(HandleMarkTimecodeOut);
            myTimecodeOutToolBar.Buttons.Add(myMarkTimecodeOutButton);

            ToolBarButton cueOutButton = new ToolBarButton();
            cueOutButton.ImageIndex = ImageIndexForIconID(IconID.CueOut);
            cueOutButton.ToolTipText = LRZ("Cue Timecode Out");
            cueOutButton.ButtonClick += new EventHandler(HandleCueTimecodeOut);
            myTimecodeOutToolBar.Buttons.Add(cueOutButton);

            layout.Controls.Add(labelControl);
            FlowLayoutPanel timecodeOutLayout = AddClipEditFlowPanel(layout);
            timecodeOutLayout.Controls.Add(myTimecodeOutBox);
            timecodeOutLayout.Controls.Add(myTimecodeOutToolBar);

            labelControl = MakeClipEditLabel(LRZ("Length:"));
            myClipLengthBox = MakeClipEditTimecodeControl();
            myClipLengthBox.Value = clip.Length;
            myClipLengthBox.ValueChanged += new System.EventHandler(this.OnTimecodeMarkChanged);
            // The length row's toolbar also carries the Add To Log and Capture Clip buttons.
            // RefreshClipEditToolBar enables these according to the edited clip.
            InitClipEditToolBar(myClipEditToolBar);
            myLockClipLengthButton.Style = ToolBarButtonStyle.ToggleButton;
            myLockClipLengthButton.ImageIndex = ImageIndexForIconID(IconID.Calc);
            myLockClipLengthButton.ToolTipText = LRZ("Calculate Clip Length");
            myLockClipLengthButton.ButtonClick += new EventHandler(HandleLockEditClipLength);
            myClipEditToolBar.Buttons.Add(myLockClipLengthButton);

            myAddEditClipToLogButton.ImageIndex = ImageIndexForIconID(IconID.AddToLog);
            myAddEditClipToLogButton.ToolTipText = LRZ("Add Clip To Log");
            myAddEditClipToLogButton.ButtonClick += new EventHandler(HandleAddClipToLog);
            myClipEditToolBar.Buttons.Add(myAddEditClipToLogButton);

            myCaptureEditClipButton.ImageIndex = ImageIndexForIconID(IconID.CaptureClip);
            myCaptureEditClipButton.ToolTipText = LRZ("Capture Clip");
            myCaptureEditClipButton.ButtonClick += new EventHandler(HandleCaptureClip);
            myClipEditToolBar.Buttons.Add(myCaptureEditClipButton);

            layout.Controls.Add(labelControl);
            FlowLayoutPanel clipLengthLayout = AddClipEditFlowPanel(layout);
            clipLengthLayout.Controls.Add(myClipLengthBox);
            clipLengthLayout.Controls.Add(myClipEditToolBar);
        }

        /// <summary>
        /// Creates a label in LabelFont. Null text leaves the label's default text unchanged.
        /// </summary>
        protected Label MakeLabel(String text)
        {
            Label label = new Label();

            label.Font = LabelFont;
            label.TextAlign = ContentAlignment.TopLeft;
            label.Padding = new Padding(0, 4, 0, 2);

            if (text != null)
                label.Text = text;

            return label;
        }

        /// <summary>
        /// Adds the clip edit margin and anchors the label to stretch across its table cell.
        /// </summary>
        protected Label MakeClipEditLabel(String text)
        {
            Label label = MakeLabel(text);
            label.Margin = DefaultClipEditControlMargin;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            return label;
        }

        /// <summary>
        /// Gives a text box the shared clip edit margin and stretch anchoring, then registers it
        /// with AddTabKeyControl.
        /// </summary>
        protected void InitClipEditTextBox(TextBox box)
        {
            box.BorderStyle = BorderStyle.Fixed3D;
            box.Margin = DefaultClipEditControlMargin;
            box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            AddTabKeyControl(box);
        }

        /// <summary>
        /// Adds a non-wrapping, auto-sizing flow panel to the table right away, filling the next
        /// free cell. The zero margin leaves spacing to the inner controls' own margins.
        /// </summary>
        protected FlowLayoutPanel AddClipEditFlowPanel(TableLayoutPanel layout)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.WrapContents = false;
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Margin = new Padding(0);
            layout.Controls.Add(panel);
            return panel;
        }

        /// <summary>
        /// AutoSize is off, so every clip edit toolbar gets the fixed myClipEditToolbarSize. The
        /// same bar is returned, and callers here ignore it.
        /// </summary>
        protected System.Windows.Forms.ToolBar InitClipEditToolBar(ToolBar bar)
        {
            bar.Margin = DefaultClipEditControlMargin;
            bar.Dock = DockStyle.None;
            bar.Appearance = ToolBarAppearance.Flat;
            bar.AutoSize = false;
            bar.Divider = false;
            bar.Wrappable = false;
            bar.Size = myClipEditToolbarSize;
            bar.ToolBarImageList = myToolBarImageList;
            return bar;
        }

        /// <summary>
        /// Each call creates a new TimecodeControl, which the caller stores in its field. The
        /// control is given the shared margin, a fixed input width and tab key handling.
        /// </summary>
        protected TimecodeControl MakeClipEditTimecodeControl()
        {
            TimecodeControl control = new TimecodeControl(myController.Callback);
            control.BorderStyle = BorderStyle.Fixed3D;
            control.Margin = DefaultClipEditControlMargin;
            control.Width = myClipEditInputWidth;
            AddTabKeyControl(control);
            return control;
        }

        /// <summary>
        /// Timecode editing needs both timecode and seeking. With them, the locked field is the
        /// computed one: its box and its mark button are disabled, and its Calc toggle is pushed.
        /// Length is the default for any other lock value. Without them, all three boxes are
        /// disabled and no toggle is pushed.
        /// </summary>
        protected void RefreshClipEditControls()
        {
            // The in and out toolbars, including their cue and mark buttons, are disabled together
            // when either capability is missing.
            Boolean available = (IsTimecodeAvailable && CanSeek);
            myTimecodeInToolBar.Enabled = available;
            myTimecodeOutToolBar.Enabled = available;

            if (available)
            {
                switch (CapSet.ClipEditLock)
                {
                    case ClipEditLockID.In:
                        this.myTimecodeInBox.Enabled = false;
                        this.myTimecodeOutBox.Enabled = true;
                        this.myClipLengthBox.Enabled = true;
                        this.myLockClipInButton.Pushed = true;
                        this.myLockClipOutButton.Pushed = false;
                        this.myLockClipLengthButton.Pushed = false;
                        this.myMarkTimecodeInButton.Enabled = false;
                        this.myMarkTimecodeOutButton.Enabled = true;
                        break;
                    case ClipEditLockID.Out:
                        this.myTimecodeInBox.Enabled = true;
                        this.myTimecodeOutBox.Enabled = false;
                        this.myClipLengthBox.Enabled = true;
                        this.myLockClipInButton.Pushed = false;
                        this.myLockClipOutButton.Pushed = true;
                        this.myLockClipLengthButton.Pushed = false;
                        this.myMarkTimecodeInButton.Enabled = true;
                        this.myMarkTimecodeOutButton.Enabled = false;
                        break;
                    case ClipEditLockID.Length:
                    default:
                        this.myTimecodeInBox.Enabled = true;
                        this.myTimecodeOutBox.Enabled = true;
                        this.myClipLengthBox.Enabled = false;
                        this.myLockClipInButton.Pushed = false;
                        this.myLockClipOutButton.Pushed = false;
                        this.myLockClipLengthButton.Pushed = true;
                        this.myMarkTimecodeInButton.Enabled = true;
                        this.myMarkTimecodeOutButton.Enabled = true;
                        break;
                }
            }
            else
            {
                this.myLockClipInButton.Pushed = false;
                this.myLockClipOutButton.Pushed = false;
                this.myLockClipLengthButton.Pushed = false;
                this.myTimecodeInBox.Enabled = false;
                this.myTimecodeOutBox.Enabled = false;
                this.myClipLengthBox.Enabled = false;
                this.myClipEditToolBar.Enabled = false;
            }

            // Called in both cases, so the add and capture buttons track the current edit fields.
            RefreshClipEditToolBar(available);
        }

        /// <summary>
        /// Enables the clip toolbar, then enables Add To Log and Capture Clip only when the edit
        /// fields form a clip that reports CanBatchCapture. When enabled is false, it returns after
        /// disabling the toolbar and leaves the two buttons' own states unchanged.
        /// </summary>
        protected void RefreshClipEditToolBar(Boolean enabled)
        {
            if (myClipEditToolBar == null)
                return;

            myClipEditToolBar.Enabled = enabled;

            if (!enabled)
                return;

            Clip clip = null;

            // If CreateClipFromEditFields throws, clip stays null and both buttons end up
            // disabled.
            try
            {
                clip = CreateClipFromEditFields();

                if (!clip.CanBatchCapture)
                    clip = null;
            }
            catch
            {
            }
            finally
            {
                // The finally block sets both buttons whichever way the try block ended.
                if (myAddEditClipToLogButton != null)
                    myAddEditClipToLogButton.Enabled = (null != clip);

                if (myCaptureEditClipButton != null)
                    myCaptureEditClipButton.Enabled = (null != clip);
            }
        }
    }
}

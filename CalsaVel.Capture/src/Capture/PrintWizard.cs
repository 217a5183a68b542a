/*
 * Runs a wizard dialog that prints a timeline to an external video device: pick the device, set
 * render options, set test-pattern, leader and trailer lengths, choose a record mode and start
 * timecode, and choose the channels to edit. DoDialog wraps the caller's controller in a
 * PrintController and shows the dialog. InitPages registers an enter and an exit handler for each
 * page. Enter handlers build their controls on the first visit only, and exit handlers copy
 * control values into fields that the public properties expose. The device is loaded on the leader
 * and control pages and unloaded on the device and format pages. While the control page is active,
 * a timer polls device timecode and capabilities to decide which record modes are allowed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using CalsaVel.Capture.Controls;
using ST = CalsaVel.RaldaVo.SkinTypes;

namespace CalsaVel.Capture
{
	/// <summary>
	/// Derived classes supply the abstract hooks below: directory picking, timeline durations, the
	/// app name, the mapping dialog, the owner window and test-pattern setup.
	/// </summary>
	public abstract class PrintWizard : Wizard, IPrintUI
	{

		#region Public Constructors
		public PrintWizard()
		{
		}
		#endregion

		#region Protected Abstract Methods
		/// <summary>
		/// HandleChoosePrerenderedFilesFolder treats a null or empty return as "keep the current
		/// folder", so implementations can return either on cancel.
		/// </summary>
		protected abstract string ShowSelectDirectoryDlg(IntPtr hwndOwner, string title, string defaultDir, bool useNet);
		protected abstract bool AllowMultichannelMapping();
		/// <summary>
		/// The selection and project times become myTimelineTime in ExitFormatPage and are summed
		/// with pattern, leader and trailer times in PrintDuration, so they must be in the same
		/// units as ISMPTETimecode.ConvertToTime.
		/// </summary>
		protected abstract long GetSelectionTime();
		protected abstract long GetProjectTime();
		/// <summary>
		/// Called from Initialize before base.Initialize, so it runs before any page is built and
		/// can still change myAllowTestPattern or fill the pattern combo.
		/// </summary>
		protected abstract void InitTestPatternOptions();
		protected abstract DialogResult ShowMultichannelMappingDialog(IWin32Window parentWindow);
		/// <summary>
		/// Used as the parent window when DoDialog shows the wizard modally.
		/// </summary>
		protected abstract IWin32Window GetOwnerWindow();
		protected abstract string GetShortAppName();
		#endregion

		#region Protected Dispose
		/// <summary>
		/// Tears down the timer, the selector and the controller, in that order.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The timer is stopped first so TimeToRefresh cannot tick against controls or a
			// controller that are being released.
			EnableRefreshTimer(false);
			base.Dispose(disposing);

			// release the device selector
			if (myDeviceSelector != null) {
				myDeviceSelector.Dispose();
				myDeviceSelector = null;
			}

			// release the controller
			if (myController != null) {
				// UnloadDevice leaves the controller disabled, so it is enabled again before the
				// final Unload and Dispose.
				if (myController.IsDisabled)
					myController.Enable();
				myController.Unload();
				myController.Dispose();
				myController = null;
			}
		}
		#endregion

		#region Public DoDialog
		/// <summary>
		/// Every call builds a new PrintController around the caller's controller and then runs the
		/// wizard modally.
		/// </summary>
		public void DoDialog(IVideoDeviceController controller)
		{
			// Create the controller that will go into the dialog.
			myController = new PrintController(controller);
			// Stays null when the callback does not implement ICreateSMPTETimecode;
			// RefreshLeaderSettings checks for this before using it for the frame-rate lookup.
			myCreateSMPTETimecode = myController.Callback as ICreateSMPTETimecode;

			// Show the dialog.
			// myController will use our own handlers
			// to maintain some state variables.
			Initialize(480, 380);
			// The start timecode is kept only when the user finishes with OK; on cancel
			// PreferredStartTime is left alone.
			if (System.Windows.Forms.DialogResult.OK == ShowDialog(GetOwnerWindow()))
			{
				// The userControl may be null if was never entered
				if (myStartTimeBox != null && myStartTimeBox.Value != null)
				{
					// Remember the Start timecode so it can be the default next time
					switch (PrintModeToUse)
					{
						// Only the automatic modes use the start time box, so only they store it
						// as next time's default. The base PreferredStartTime setter discards the
						// value unless a derived class overrides it.
						case PrintMode.AutoPlay:
						case PrintMode.AutoPreview:
							 PreferredStartTime = myStartTimeBox.Value;
							break;
					}
				}
			}
		}
		#endregion

		#region Public SelectedDeviceID
		public Guid SelectedDeviceID
		{
			get { return mySelectedDeviceID; }
			set { mySelectedDeviceID = value; }
		}
		#endregion

		#region Public PrintModeToUse
		/// <summary>
		/// The getter checks in priority order: Auto with Preview, then Auto, then Crash, then
		/// Endless for manual. The preview box counts only when Auto is checked. For example, Crash
		/// checked with Preview checked still gives CrashRecord.
		/// </summary>
		public PrintMode PrintModeToUse
		{
			get
			{
				if (myAutoButton.Checked && myPreviewCheckBox.Checked)
					return PrintMode.AutoPreview;
				if (myAutoButton.Checked)
					return PrintMode.AutoPlay;
				if (myCrashButton.Checked)
					return PrintMode.CrashRecord;
				return PrintMode.Endless;
			}
			// Maps each mode onto the radio buttons. AutoPreview checks both the Auto button and
			// the preview box, and every other mode clears the preview box.
			set
			{
				myManualButton.Checked = (value == PrintMode.Endless);
				myCrashButton.Checked  = (value == PrintMode.CrashRecord);
				myAutoButton.Checked   = (value == PrintMode.AutoPlay) || (value == PrintMode.AutoPreview);
				myPreviewCheckBox.Checked = (value == PrintMode.AutoPreview);
			}
		}
		#endregion

		#region Public AutoEditPresets
		public AutoEditPresetFlags AutoEditPresets
		{
			get { return myAutoEditPresets; }
			set { myAutoEditPresets = value; }
		}
		#endregion

		#region Public AddTestPattern
		public bool AddTestPattern
		{
			// Reports false whenever test patterns are disallowed, even if the box was checked
			// earlier.
			get { return myAllowTestPattern && myPatternCheckBox.Checked; }
			// The non-short-circuit & gives the same result as && here: the box can only be
			// checked when patterns are allowed.
			set { myPatternCheckBox.Checked = myAllowTestPattern & value; }
		}
		#endregion

		#region Public PatternBCD
		public uint PatternBCD
		{
			get { return myPatternBCD; }
			// Writes are ignored while test patterns are disallowed, so the previous BCD value
			// stays.
			set { if (myAllowTestPattern) myPatternBCD = value; }
		}
		#endregion

		#region Public PatternNanos
		public long PatternNanos
		{
			get { return myPatternTime; }
		}

		/// <summary>
		/// Total length sent to the device: timeline time plus each enabled segment. For example, a
		/// 60 s timeline with a 10 s leader checked and the trailer unchecked gives 70 s. The
		/// segment times are the ones captured in ExitFormatPage and ExitLeaderPage.
		/// </summary>
		protected long PrintDuration
		{
			get
			{
				long duration = myTimelineTime;
				if (AddTestPattern)
					duration += myPatternTime;
				if (AddBlackLeader)
					duration += myLeaderTime;
				if (AddBlackTrailer)
					duration += myTrailerTime;
				return duration;
			}
		}
		#endregion

		#region Public AddBlackLeader
		public bool AddBlackLeader
		{
			get { return myLeaderCheckBox.Checked; }
			set { myLeaderCheckBox.Checked = value; }
		}
		#endregion

		#region Public LeaderBCD
		public uint LeaderBCD
		{
			get { return myLeaderBCD; }
			set { myLeaderBCD = value; }
		}
		#endregion

		#region Public LeaderNanos
		public long LeaderNanos
		{
			get { return myLeaderTime; }
		}
		#endregion

		#region Public AddBlackTrailer
		public bool AddBlackTrailer
		{
			get { return myTrailerCheckBox.Checked; }
			set { myTrailerCheckBox.Checked = value; }
		}
		#endregion

		#region Public TrailerBCD
		public uint TrailerBCD
		{
			get { return myTrailerBCD; }
			set { myTrailerBCD = value; }
		}
		#endregion

		#region Public TrailerNanos
		public long TrailerNanos
		{
			get { return myTrailerTime; }
		}
		#endregion

		#region Public GenerateTone
		public bool GenerateTone
		{
			get { return myAllowTestPattern && myGenerateToneCheckBox.Checked; }
			set { myGenerateToneCheckBox.Checked = myAllowTestPattern & value; }
		}
		#endregion

		#region Public PatternPresetID
		public int PatternPresetID
		{
			get { return myPatternPresetID; }
			set { myPatternPresetID = value; }
		}
		#endregion

		#region Public SmpteType

		/// <summary>
		/// Returns 0 until the control page has created the start box and a start value exists.
		/// </summary>
		public SMPTEType SmpteType
		{
			get
			{
				if (myStartTimeBox != null) {
					ISMPTETimecode timecode = myStartTimeBox.Value;
					if (timecode != null) {
						return timecode.Type();
					}
				}
				return 0;
			}
		}
		#endregion
		#region Public BCDSeekTime
		/// <summary>
		/// BCD is a fake concept. Use SMPTE timecode instead, as we
		/// do throughout the app. Keep BCD around for reading/writing XML for now...
		/// </summary>
		public uint BCDSeekTime
		{
			// Same rule as SmpteType: 0 when there is no start box or no start value.
			get
			{
				if (myStartTimeBox != null) {
					ISMPTETimecode timecode = myStartTimeBox.Value;
					if (timecode != null) {
						return timecode.ConvertToBCD();
					}
				}
				return 0;
			}
		}
		#endregion

		#region PreferredStartTime Property
		/// <summary>
		/// The base class keeps nothing. DoDialog writes it after OK, and RefreshControlFields
		/// reads it on first pass, using it only when its SMPTE type matches the device timecode.
		/// </summary>
		protected virtual ISMPTETimecode PreferredStartTime
		{
			get { return null; }
			set { ; }
		}
		#endregion
		#region Public UseSelection
		/// <summary>
		/// If true, then only print timeline material inside RenderLoopRegion
		/// </summary>
		public bool UseSelection {
			get { return myRenderLoopRegionCheckBox.Checked; }
			set { myRenderLoopRegionCheckBox.Checked = value; }
		}
		#endregion
		#region Public DisableSelection
		/// <summary>
		/// disable checkbox if something wrong with RenderLoopRegion and UncheckBox
		/// </summary>
		public bool DisableSelection {
			// Disabling also unchecks the box. Re-enabling does not restore the earlier check
			// state.
			set { myRenderLoopRegionCheckBox.Enabled = !value;
				if (value)
					UseSelection = false;
			}
		}
		#endregion
		#region Public RenderAudioRealtime
		/// <summary>
		/// Inverted against the checkbox: a checked box reads as false, and setting true unchecks
		/// it.
		/// </summary>
		public bool RenderAudioRealtime {
            get { return !myRenderAudioRealtimeCheckBox.Checked; }
			set { myRenderAudioRealtimeCheckBox.Checked = !value;}
		}
		#endregion
		#region Public ProxyRendererID
		public Guid ProxyRendererID
		{
			set { myProxyRendererID = value; }
		}
		#endregion
		#region Public PatternGeneratorID
		public Guid PatternGeneratorID
		{
			set { myPatternGeneratorID = value; }
		}
		#endregion
		#region Public EnableMultichannelMapping
		public bool EnableMultichannelMapping
		{
			get { return myEnableMultichannelMapping; }
			set { myEnableMultichannelMapping = value; }
		}
		#endregion
		#region Public EnableRenderRotation
		public bool EnableRenderRotation
		{
			set { myUseRenderRotationButton.Enabled = value; }
		}
		#endregion
		#region Public UseRenderRotation
		public bool UseRenderRotation
		{
			get { return myUseRenderRotationButton.Checked; }
			set { myUseRenderRotationButton.Checked = value; }
		}
		#endregion
		#region Public PrerenderedFilesFolder
		public string PrerenderedFilesFolder
		{
			get { return myPrerenderedFilesBox.Text; }
			set { myPrerenderedFilesBox.Text = value; }
		}
		#endregion
		#region Public Cancelled
		public bool Cancelled
		{
			// True only when the dialog closed with Cancel. While the dialog is open or after OK
			// it is false.
			get { return DialogResult.Cancel == DialogResult; }
		}
		#endregion

		#region Protected LRZ
		/// <summary>
		/// Forwards the resource name to RC.LRZ. Every page title, label and error message in this
		/// class goes through here.
		/// </summary>
		protected override string LRZ( string rezName ) {
			return RC.LRZ(rezName);
		}
		#endregion

		#region Protected Initialize
		protected override void Initialize( int width, int height ) {
			InitTestPatternOptions();
			base.Initialize(width, height);
		}
		#endregion

		#region Protected OnActivated / OnDeactivate
		/// <summary>
		/// When the wizard regains focus on the control page, the timer restarts and the device
		/// reload is deferred to the next tick instead of loading here.
		/// </summary>
		protected override void OnActivated( EventArgs args ) {
			base.OnActivated(args);
			if (ActivePage == myControlPage) {
				EnableRefreshTimer(true);
				myReloadOnNextRefresh = true;
			}
		}

		/// <summary>
		/// While another window has focus on the control page, the device is released. The refresh
		/// passes allowModeChange false, so the unloaded state greys the mode buttons without
		/// forcing the user's chosen mode back to manual.
		/// </summary>
		protected override void OnDeactivate( EventArgs args ) {
			base.OnDeactivate(args);
			if (ActivePage == myControlPage) {
				EnableRefreshTimer(false);
				UnloadDevice();
				RefreshControlFields(false, false);
			}
		}
		#endregion

		#region Protected Capabilities
		/// <summary>
		/// These capability properties read myPrintCaps, which LoadDevice resets to 0 and
		/// RefreshControlFields updates from the controller.
		/// </summary>
		protected bool CanManualRecord {
			get { return (myPrintCaps & PrintModeFlags.ManualRecord) == PrintModeFlags.ManualRecord; }
		}

		protected bool CanCrashRecord {
			get { return (myPrintCaps & PrintModeFlags.CrashRecord) == PrintModeFlags.CrashRecord; }
		}

		protected bool CanAutoEdit {
			get { return (myPrintCaps & PrintModeFlags.AutoEdit) == PrintModeFlags.AutoEdit; }
		}

		protected bool CanPreview {
			get { return (myPrintCaps & PrintModeFlags.Preview) == PrintModeFlags.Preview; }
		}
		#endregion

		#region Protected LoadDevice
		/// <summary>
		/// Does nothing without a controller or when it is already loaded. A failure is shown in a
		/// message box and disables Next, so the user cannot move past a page whose device failed
		/// to load.
		/// </summary>
		protected void LoadDevice() {
			if (myController == null)
				return;

			// make sure it hasn't been loaded
			if (myController.IsLoaded)
				return;

			// clear out all the things that get filled in when we load
			myPrintCaps = 0;
			// Cached deck and format data from an earlier load are cleared, so a failed load
			// cannot leave stale values for CreateAutoEditPresetMask or RefreshLeaderSettings.
			myDeckControl = null;
			myLoadedVideoFormat = null;
			myLoadedAudioFormat = null;

			try {
				// get the selected device
				if (myDeviceSelector.SelectedDevice == null)
					throw new ApplicationException( LRZ("exPrintDeviceNotSelected") );
				// Any failure inside this block, whatever its type, is replaced by one generic
				// load-failure message. The earlier "not selected" exception skips this block and
				// keeps its own message.
				try {
					if (myController.IsDisabled)
						myController.Enable();

					// load the device - wait for it.
					myController.Load(out myLoadedVideoFormat, out myLoadedAudioFormat);

					// get the deck control
					myDeckControl = myDeviceSelector.SelectedDevice.DeckControl;
				}
				catch {
					throw new ApplicationException( LRZ("exFailLoadPrintDevice") ); 
				}
			}
			
			catch (Exception ex) {
				MessageBox.Show(ex.Message);
				myNextButton.Enabled = false;
			}
		}

		/// <summary>
		/// Unload is not awaited. Disable afterwards marks the controller as released; LoadDevice
		/// and Dispose enable it again before use.
		/// </summary>
		protected void UnloadDevice() {
			if (myController == null)
				return;

			// unload the device - don't wait for it
			if (!myController.IsDisabled)
			{
				myController.Unload();
				myController.Disable();
			}
		}
		#endregion

		#region Protected GetCurrentTimecode
		/// <summary>
		/// True only when the controller is loaded, a deck control is known, a timecode object
		/// exists, and the controller's read returns 0. On success mySMPTE holds the current deck
		/// timecode.
		/// </summary>
		protected bool GetCurrentTimecode() {
			// if we don't have a controller, do nothing
			if (myController == null)
				return false;

			// make sure the device is loaded
			if (!myController.IsLoaded)
				return false;

			// make sure we have a device deck
			if (myDeckControl == null)
				return false;

			// create a timecode object if needed
			if (mySMPTE == null) {
				// Created once and reused, so each poll refills the same object instead of
				// allocating a new one.
				mySMPTE = myController.CreateEditTimecode();
				if (mySMPTE == null)
					return false;
			}

			// get the current timecode
			return (myController.GetCurrentTimecode(myDeckControl, mySMPTE) == 0);
		}
		#endregion

		#region Protected InitPages
		/// <summary>
		/// Pages are added in wizard order: device, format, leader, control, channel. Each has its
		/// enter and exit handlers.
		/// </summary>
		protected override void InitPages() {
			// Create the pages.
			AddPage( myDevicePage,  	new EventHandler(EnterDevicePage),  new EventHandler(ExitDevicePage)  );
			AddPage( myFormatPage,  	new EventHandler(EnterFormatPage),  new EventHandler(ExitFormatPage)  );
			AddPage( myLeaderPage,  	new EventHandler(EnterLeaderPage),  new EventHandler(ExitLeaderPage)  );
			AddPage( myControlPage, 	new EventHandler(EnterControlPage), new EventHandler(ExitControlPage) );
			AddPage( myChannelPage,  	new EventHandler(EnterChannelPage), new EventHandler(ExitChannelPage) );
		}
		#endregion

		#region Protected UpdateNavButtons
		protected override void UpdateNavButtons( WizPage page ) {
			base.UpdateNavButtons(page);
			// Re-runs the device check after the base class updates the buttons, so Next on the
			// device page follows the current selection.
			if (page == myDevicePage) HandleSelectedDeviceChanged(null, null);
		}
		#endregion

		#region Protected InitLabel
		protected void InitLabel( Label label, string rezName ) {
			label.Text = LRZ( rezName );
			label.TextAlign = ContentAlignment.MiddleLeft;
		}
		#endregion
		#region Protected InitCheckBox
		protected void InitCheckBox( CheckBox box, string rezName ) {
			box.Text = LRZ( rezName );
			box.TextAlign = ContentAlignment.MiddleLeft;
		}
		#endregion

		#region Protected HorizontalRule
		/// <summary>
		/// Separator placed after each section checkbox on the leader page.
		/// </summary>
		protected Control CreateHRule() {
			return new RaldaVo.Skins.HorizontalRule();
		}
		#endregion

		//////////////////////////////////////////////////////////////
		// Device Page
		#region Protected EnterDevicePage
		protected void EnterDevicePage( object sender, EventArgs args ) {

			// Going back to the device page releases the device so a different one can be chosen.
			UnloadDevice();
			
			Text = LRZ("tlDevice");
			
			// The selector is built on the first visit only; later visits reuse it and keep its
			// selection.
			if (myInitDevicePage) {
				myInitDevicePage = false;

				// create the device selector (no need to pass DeviceSourceSink mode as only devices supporting output will be available for print)
				myDeviceSelector = new Controls.VideoDeviceSelector( DeviceMode.Print, myController );
				myDeviceSelector.Size = myDevicePage.ClientSize;
				myDeviceSelector.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;

				// set it to the previous value
				myDeviceSelector.SelectedDevice = myController.FindDeviceByID(mySelectedDeviceID);

				// put the device selector dialog into it's window.
				myDevicePage.Controls.Add(myDeviceSelector);

				// and listen to it.
				myDeviceSelector.SelectedDeviceChanged += new EventHandler(HandleSelectedDeviceChanged);
			}
			
			// Enable|Disable Next Button for first time here.
			HandleSelectedDeviceChanged(null, null);
		}
		#endregion
		#region Protected ExitDevicePage
		/// <summary>
		/// Pushes the chosen device into the controller so that later LoadDevice calls load that
		/// device.
		/// </summary>
		protected void ExitDevicePage( object sender, EventArgs args ) {
			if (myDeviceSelector != null) {
				// Update the selected device
				myController.SelectDevice(myDeviceSelector.SelectedDevice);

				// apply the device selector's position setting 
				myDeviceSelector.ApplyProperties();
			}
		}
		#endregion
		#region Protected HandleSelectedDeviceChanged
		/// <summary>
		/// Next is enabled only for a selected device that reports IsAvailable. Any other case
		/// clears mySelectedDeviceID to Guid.Empty, so SelectedDeviceID never returns an
		/// unavailable device.
		/// </summary>
		protected void HandleSelectedDeviceChanged( object sender, EventArgs args ) {
			if (myDeviceSelector.SelectedDevice != null && myDeviceSelector.SelectedDevice.IsAvailable) {
				myNextButton.Enabled = true;
				mySelectedDeviceID = myDeviceSelector.SelectedDevice.DeviceID;
			} else {
				myNextButton.Enabled = false;
				mySelectedDeviceID = Guid.Empty;
			}
		}
		#endregion

		//////////////////////////////////////////////////////////////
		// Render Page
		#region Protected EnterFormatPage
		protected void EnterFormatPage( object sender, EventArgs args ) {
			
			Text = LRZ("tlRender");

			// Make sure the device is unloaded.
			UnloadDevice();

			// Controls are built on the first visit only; their values persist across visits.
			if (myInitFormatPage) {
				myInitFormatPage = false;
				
				// Create labels.
				string infoFormatString = string.Format(LRZ( "infoFormat" ), GetShortAppName());
				int y = AddPageLabel( myFormatPage, infoFormatString, 3 );

				// Set up for packing controls onto the form.
				GridPacker p = new GridPacker(myFormatPage);
				p.TopMargin  = y;
				p.MarginX    = 10;
				p.PadX       = 4;
				p.PadY       = 0;

				// Calculate Button Width
				myChannelMappingsButton.Text   = LRZ( "btnChannels" );
				myPrerenderedFilesButton.Text  = LRZ( "btnPrerenderedFiles" );
				// 76 is the starting width passed to the measurement of the two button captions.
				// Ten pixels of padding are added after it, and the result sizes the third column.
				int w0 = 76;
				string[] choices = new string[] {
					myChannelMappingsButton.Text, 
					myPrerenderedFilesButton.Text
				};
				using (Graphics g = myChannelMappingsButton.CreateGraphics()) {
					w0 = StringHelpers.MaxStringWidth(choices, g, myChannelMappingsButton.Font, w0);
				}
				w0 += 10;
				p.SetColWidths( new int[] {100, 0, w0} );
					
					
				// Multichannel checkbox
				
				if (!AllowMultichannelMapping()) {
					myEnableMultichannelButton.Enabled = false;
					myEnableMultichannelMapping = false;
				}
				myEnableMultichannelButton.Text = LRZ( "btnEnableMultichannel" );
				myEnableMultichannelButton.FlatStyle = FlatStyle.System;
				myEnableMultichannelButton.Checked = myEnableMultichannelMapping;
				// The handler is attached after Checked is set, so setting the initial value does
				// not run it.
				myEnableMultichannelButton.CheckedChanged += new EventHandler(HandleEnableMultichannelCheckChange);
				p.Pack(myEnableMultichannelButton, 2);

				// Multichannel mapping button.
				myChannelMappingsButton.FlatStyle = FlatStyle.System;
				// The mappings button is usable only while multichannel mapping is on;
				// HandleEnableMultichannelCheckChange keeps the two in step afterwards.
				myChannelMappingsButton.Enabled = myEnableMultichannelMapping;
				myChannelMappingsButton.Click += new System.EventHandler(HandleChannelMappingsClick);
				p.Pack(myChannelMappingsButton);
				
				// Render Rotation button
				myUseRenderRotationButton.Text = LRZ( "btnUseRenderRotation" );
				myUseRenderRotationButton.FlatStyle = FlatStyle.System;
				p.Pack(myUseRenderRotationButton, 3);

				// Loop region checkbox.
				myRenderLoopRegionCheckBox.Text = LRZ("btnLoopRegion");
				p.Pack(myRenderLoopRegionCheckBox, 3);
				
				// Real-Time Audio
				myRenderAudioRealtimeCheckBox.Text = LRZ("btnRenderAudioRealtime");
				p.Pack(myRenderAudioRealtimeCheckBox, 3);

				// Pre-Render Files
				InitLabel(myPrerenderedFilesLabel, "lblPrerenderedFiles");
				p.Pack(myPrerenderedFilesLabel, 3);
				myPrerenderedFilesBox.AutoSize = false;			
				myPrerenderedFilesBox.BorderStyle = BorderStyle.Fixed3D;
				myPrerenderedFilesBox.TextAlign = ContentAlignment.MiddleLeft;
				p.Pack(myPrerenderedFilesBox, 2);
				
				// Choose Prerendered Folder button
				myPrerenderedFilesButton.FlatStyle = FlatStyle.System;
				myPrerenderedFilesButton.Click += new EventHandler(HandleChoosePrerenderedFilesFolder);
				p.Pack(myPrerenderedFilesButton);
			}
		}
		#endregion
		#region Protected ExitFormatPage
		protected void ExitFormatPage( object sender, EventArgs args ) {
			// The timeline length is captured from whichever range is chosen when leaving the
			// page, and later feeds PrintDuration and the end-time display.
			myTimelineTime = UseSelection ? myTimelineTime = GetSelectionTime()
				: myTimelineTime = GetProjectTime();
		}
		#endregion
		#region Protected HandleChoosePrerenderedFilesFolder
		/// <summary>
		/// Opens the directory dialog starting from the current folder and replaces the folder text
		/// only when a non-empty path comes back.
		/// </summary>
		void HandleChoosePrerenderedFilesFolder( object sender, System.EventArgs args ) {

			// Choose a folder.
			string folder = ShowSelectDirectoryDlg(
				this.Handle,                // hwndOwner
				LRZ("ttlChoosePrerenderedFiles"),   // title
				myPrerenderedFilesBox.Text,    // defaultDir
				true                           // useNet
			);

			// Use chosen folder or revert to existing folder.
			if (!string.IsNullOrEmpty(folder))
				myPrerenderedFilesBox.Text = folder;
		}
		#endregion
		#region Protected HandleEnableMultichannelCheckChange
		protected void HandleEnableMultichannelCheckChange( object sender, EventArgs args ) {
			myEnableMultichannelMapping = myEnableMultichannelButton.Checked;
			myChannelMappingsButton.Enabled = myEnableMultichannelMapping;
		}
		#endregion
		#region Protected HandleChannelMappingsClick
		/// <summary>
		/// Shows the derived class's mapping dialog over the wizard.
		/// </summary>
		protected void HandleChannelMappingsClick( object sender, EventArgs args ) {
			DialogResult dr = ShowMultichannelMappingDialog(this);
		}
		#endregion

		//////////////////////////////////////////////////////////////
		// Leader Page
		#region Protected EnterLeaderPage
		protected void EnterLeaderPage( object sender, EventArgs args ) {

			Text = LRZ("tlLeader");
			
			// The pattern, leader and trailer groups are built once; each group is a section
			// checkbox with a rule, then indented duration rows.
			if (myInitLeaderPage) {
				myInitLeaderPage = false;
				
				// Create labels.
				int y = AddPageLabel( myLeaderPage, LRZ("infoLeader"), 3 ); 

				// Set up for packing controls onto the form.
				int yCombo   = myTestPatternCombo.PreferredHeight;
				int wMargin  = 10;
				int wIndent  = 22;
				int wTimeBox = 96;
				int wPad0    = 0;
				int wCol0    = 240;
				GridPacker p = new GridPacker(myLeaderPage);
				p.TopMargin  = y;
				p.MarginX    = wMargin;
				p.PadY       = 6;

				// Create pattern controls.
				InitCheckBox(myPatternCheckBox, "chkPattern");
				myPatternCheckBox.CheckedChanged += new EventHandler(HandlePatternCheckChanged);
				p.RowHeight = yCombo;
				p.MarginX   = wMargin;
				p.SetColWidths( new int[] { ControlHelpers.PreferredWidth(myPatternCheckBox), 0 } );
				p.Pack(myPatternCheckBox);
				p.Pack(CreateHRule(), 1);
				InitLabel(myTestPatternComboLabel, "lblPattern");
				myTestPatternCombo.DropDownStyle = ComboBoxStyle.DropDownList;
				myTestPatternCombo.SelectedIndexChanged += new EventHandler(HandlePatternChanged);
				p.RowHeight = yCombo;
				p.LeftMargin = wIndent;
				p.SetColWidths( new int[] { wCol0, wPad0 } );
				p.Pack(myTestPatternComboLabel, myTestPatternCombo);
				InitLabel(myTestPatternTimeLabel, "lblPatternTime");
				// The timecode boxes need myController.Callback, so this page depends on DoDialog
				// having created the controller.
				myTestPatternTimeBox = new Controls.TimecodeControl( ST.MiniEditTrim, myController.Callback );
				p.RowHeight = yCombo;
				p.LeftMargin = wIndent;
				p.SetColWidths( new int[] { wCol0, wTimeBox } );
				p.Pack(myTestPatternTimeLabel, myTestPatternTimeBox);
				InitCheckBox(myGenerateToneCheckBox, "chkTone");
				p.Pack(myGenerateToneCheckBox, 2);

				// Create leader controls.
				InitCheckBox(myLeaderCheckBox, "chkLeader");
				myLeaderCheckBox.CheckedChanged += new EventHandler(HandleLeaderCheckChanged);
				p.RowHeight = yCombo;
				p.MarginX   = wMargin;
				p.SetColWidths( new int[] { ControlHelpers.PreferredWidth(myLeaderCheckBox), 0 } );
				p.Pack(myLeaderCheckBox);
				p.Pack(CreateHRule(), 1);
				InitLabel(myLeaderTimeLabel, "lblLeader");
				myLeaderTimeBox = new Controls.TimecodeControl( ST.MiniEditTrim, myController.Callback );
				p.RowHeight = yCombo;
				p.LeftMargin = wIndent;
				p.SetColWidths( new int[] { wCol0, wTimeBox } );
				p.Pack(myLeaderTimeLabel, myLeaderTimeBox);
				
				// Create trailer controls.
				InitCheckBox(myTrailerCheckBox, "chkTrailer");
				myTrailerCheckBox.CheckedChanged += new EventHandler(HandleTrailerCheckChanged);
				p.RowHeight = yCombo;
				p.MarginX   = wMargin;
				p.SetColWidths( new int[] { ControlHelpers.PreferredWidth(myTrailerCheckBox), 0 } );
				p.Pack(myTrailerCheckBox);
				p.Pack(CreateHRule(), 1);
				InitLabel(myTrailerTimeLabel, "lblTrailer");
				myTrailerTimeBox = new Controls.TimecodeControl( ST.MiniEditTrim, myController.Callback );
				p.RowHeight = yCombo;
				p.LeftMargin = wIndent;
				p.SetColWidths( new int[] { wCol0, wTimeBox } );
				p.Pack(myTrailerTimeLabel, myTrailerTimeBox);
			}
			
			// load the video device
			LoadDevice();
			
			// fill in the existing values
			RefreshLeaderSettings();
		}
		#endregion
		#region Protected ExitLeaderPage
		/// <summary>
		/// Copies each duration box into both a time value and a BCD value. A box with no value
		/// leaves its previous fields unchanged, and the pattern box is read only while patterns
		/// are allowed.
		/// </summary>
		protected void ExitLeaderPage( object sender, EventArgs args ) {
			ISMPTETimecode timecode;
			
			// get the pattern time & duration
			if (myAllowTestPattern) {
				timecode = myTestPatternTimeBox.Value;
				if (timecode != null) {
					myPatternTime = timecode.ConvertToTime();
					myPatternBCD = timecode.ConvertToBCD();
				}
			}

			// get the leader time & duration
			timecode = myLeaderTimeBox.Value;
			if (timecode != null) {
				myLeaderTime = timecode.ConvertToTime();
				myLeaderBCD = timecode.ConvertToBCD();
			}

			// get the trailer time & duration
			timecode = myTrailerTimeBox.Value;
			if (timecode != null) {
				myTrailerTime = timecode.ConvertToTime();
				myTrailerBCD = timecode.ConvertToBCD();
			}
		}
		#endregion
		#region Protected HandlePatternCheckChanged
		/// <summary>
		/// Also runs from RefreshLeaderSettings. The checkbox itself is disabled when patterns are
		/// disallowed, and the combo, duration and tone controls need both permission and a check.
		/// </summary>
		protected void HandlePatternCheckChanged( object sender, EventArgs args ) {
			myPatternCheckBox.Enabled = myAllowTestPattern;
			bool enabled = myAllowTestPattern && myPatternCheckBox.Checked;
			myTestPatternComboLabel.Enabled = enabled;
			myTestPatternCombo.Enabled = enabled;
			myTestPatternTimeLabel.Enabled = enabled;
			myTestPatternTimeBox.Enabled = enabled;
			myGenerateToneCheckBox.Enabled = enabled;
		}
		#endregion
		#region Protected HandleLeaderCheckChanged
		/// <summary>
		/// The leader duration row is editable only while the leader box is checked; the trailer
		/// handler below does the same for the trailer.
		/// </summary>
		protected void HandleLeaderCheckChanged( object sender, EventArgs args ) {
			bool enabled = myLeaderCheckBox.Checked;
			myLeaderTimeLabel.Enabled = enabled;
			myLeaderTimeBox.Enabled = enabled;
		}
		#endregion
		#region Protected HandleTrailerCheckChanged
		protected void HandleTrailerCheckChanged( object sender, EventArgs args ) {
			bool enabled = myTrailerCheckBox.Checked;
			myTrailerTimeLabel.Enabled = enabled;
			myTrailerTimeBox.Enabled = enabled;
		}
		#endregion
		#region Protected HandlePatternChanged
		/// <summary>
		/// The combo index is stored as the preset ID; it is -1 when nothing is selected.
		/// </summary>
		protected void HandlePatternChanged( object sender, EventArgs args ) {
			if (myAllowTestPattern)
				myPatternPresetID = myTestPatternCombo.SelectedIndex;
		}
		#endregion

		#region Protected GetCurrentAppSmpteType
		/// <summary>
		/// The base returns Unknown, which leaves the frame-rate result in RefreshLeaderSettings
		/// unchanged.
		/// </summary>
		protected virtual SMPTEType GetCurrentAppSmpteType() {
			return SMPTEType.Unknown;
		}
		#endregion
		#region Protected RefreshLeaderSettings
		/// <summary>
		/// Syncs enabled states and then rebuilds the duration boxes in the device's timecode type.
		/// If no type can be determined, the boxes keep their current values.
		/// </summary>
		protected void RefreshLeaderSettings() {
			// enable disable buttons
			HandlePatternCheckChanged(this, EventArgs.Empty);
			HandleLeaderCheckChanged(this, EventArgs.Empty);
			HandleTrailerCheckChanged(this, EventArgs.Empty);

			// first try to fetch a new timecode from the device
			SMPTEType type = SMPTEType.Unknown;
			// First choice is the type of a timecode read live from the deck.
			if (GetCurrentTimecode())
				type = mySMPTE.Type();

			// next try to query the directshow filter for the frame rate
			if (type == SMPTEType.Unknown && myCreateSMPTETimecode != null && myLoadedVideoFormat != null) {
				// Fallback: derive the type from the loaded video frame rate.
				type = myCreateSMPTETimecode.ConvertFrameRateToSMPTEType(myLoadedVideoFormat.FrameRate());

				// if the switcher says ntsc or pal, check what the app is currently using.
				if (type == SMPTEType.NTSC || type == SMPTEType.PAL) {
					// Between NTSC and PAL the app's current type wins. For example, a frame rate
					// mapped to NTSC while the app uses PAL gives PAL. An app type that is neither
					// NTSC nor PAL is ignored.
					SMPTEType currentType = GetCurrentAppSmpteType();
					if (currentType != type) {
						if (currentType == SMPTEType.NTSC || currentType == SMPTEType.PAL) {
							type = currentType;
						}
					}
				}
			}

			// create the timecode controls
			if (type != SMPTEType.Unknown) {
				if (myAllowTestPattern)
					myTestPatternTimeBox.Value = TryCreateTimecode(type, myPatternBCD);
				myLeaderTimeBox.Value = TryCreateTimecode(type, myLeaderBCD);
				myTrailerTimeBox.Value = TryCreateTimecode(type, myTrailerBCD);
			}
		}
		#endregion
		#region Protected TryCreateTimecode
		/// <summary>
		/// First tries the stored BCD; if that throws, builds 00:00:05:00 in the same type. Returns
		/// null when both throw, including when myCreateSMPTETimecode is null, since the resulting
		/// exception is caught too.
		/// </summary>
		protected ISMPTETimecode TryCreateTimecode(SMPTEType type, uint bcd) {
			ISMPTETimecode timecode = null;

			// first try to create the timecode from bcd 
			try {
				myCreateSMPTETimecode.CreateReadOnlyFromBCD( type, bcd, out timecode );
				return timecode;
			}
			catch {
			}

			// next try to create the timecode from hh:mm:ss:ff 
			try {
				myCreateSMPTETimecode.CreateReadOnlyFromSettings(type, 0, 0, 5, 0, out timecode);
				return timecode;
			}
			catch {
			}

			// give up
			return null;
		}
		#endregion

		//////////////////////////////////////////////////////////////
		// Control Page
		#region Protected EnterControlPage
		protected void EnterControlPage( object sender, EventArgs args ) {
			
			Text = LRZ("tlControl");

			// The mode buttons, device timecode display and start/end rows are built on the first
			// visit only.
			if (myInitControlPage) {
				myInitControlPage = false;
				
				// Create title label.
				int y = AddPageLabel( myControlPage, LRZ("infoControl"), 1 ); 
				
				// Set up for packing controls onto the form.
				GridPacker p = new GridPacker(myControlPage);
				p.TopMargin = y;
				p.PadY = 6;
				p.PadX = 4;

				// Create manual print controls.
				myManualButton.Text = LRZ("btnManual").Trim();
				myManualButton.TextAlign = ContentAlignment.BottomLeft;
				myManualButton.Click += new EventHandler(HandlePrintModeChange);
				myCrashButton.Text = LRZ("btnCrash").Trim();
				myCrashButton.TextAlign = ContentAlignment.BottomLeft;
				myCrashButton.Click += new EventHandler(HandlePrintModeChange);
				p.MarginX = 20;
				p.RowHeight = 40;
				p.SetColWidths( new int[] { 0 } );
				p.Pack(myManualButton, myCrashButton);
				InitLabel(myDeviceTimecodeLabel, "lblDeviceTime");
				myDeviceTimecodeBox.AutoSize = false;
				myDeviceTimecodeBox.BorderStyle = BorderStyle.Fixed3D;
				myDeviceTimecodeBox.TextAlign = ContentAlignment.MiddleCenter;
				p.MarginX = 32;
				p.RowHeight = -1;
				p.SetColWidths( new int[] { 116, 96 } );
				p.Pack(myDeviceTimecodeLabel, myDeviceTimecodeBox);
				myAutoButton.Text = LRZ("btnAudoEdit").Trim();
				myAutoButton.TextAlign = ContentAlignment.BottomLeft;
				myAutoButton.Click += new EventHandler(HandlePrintModeChange);
				p.MarginX = 20;
				p.RowHeight = 40;
				p.SetColWidths( new int[] { 0 } );
				p.Pack(myAutoButton);
				myPreviewCheckBox.Text = LRZ("btnPreview");
				myPreviewCheckBox.TextAlign = ContentAlignment.MiddleLeft;
				p.MarginX = 32;
				p.RowHeight = -1;
				p.SetColWidths( new int[] { 0 } );
				p.Pack(myPreviewCheckBox);
				InitLabel(myStartTimeLabel, "lblStartTime");
				// Editing the start time recomputes the end time in HandleStartTimeChanged.
				myStartTimeBox = new Controls.TimecodeControl( ST.MiniEditTrim, myController.Callback );
				myStartTimeBox.ValueChanged += new EventHandler(HandleStartTimeChanged);
				InitLabel(myEndTimeLabel, "lblEndTime");
				myEndTimeBox.AutoSize = false;
				myEndTimeBox.BorderStyle = BorderStyle.Fixed3D;
				myEndTimeBox.TextAlign = ContentAlignment.MiddleCenter;
				p.SetColWidths( new int[] { 116, 96 } );
				p.Pack(myStartTimeLabel, myStartTimeBox);
				p.Pack(myEndTimeLabel, myEndTimeBox);
			}
			
			// load the video device
			LoadDevice();
			
			// fill in the controls that change, assigning something as a
			// "default" for those time controls that the user hasn't entered.
			RefreshControlFields(true, true);
			
			// start uping the timecode window every so often.
			EnableRefreshTimer(true);
		}
		#endregion
		#region Protected ExitControlPage
		protected void ExitControlPage( object sender, EventArgs args ) {
			EnableRefreshTimer(false);
		}
		#endregion
		#region Protected EnableRefreshTimer
		/// <summary>
		/// Safe to call repeatedly: enabling when a timer exists does nothing, and disabling
		/// disposes the timer and clears the field so the next enable creates a fresh one.
		/// </summary>
		protected void EnableRefreshTimer(bool enabled) {
			if (enabled) {
				// create the refresh timer if needed
				if (myRefreshTimer == null) {
					myRefreshTimer = new System.Windows.Forms.Timer();
					myRefreshTimer.Tick += new EventHandler(TimeToRefresh);
					// Ticks every 500 ms, so the device timecode display updates about twice a
					// second.
					myRefreshTimer.Interval = 500;
					myRefreshTimer.Start();
				}
			}
			else {
				// stop and release the refresh timer.
				if (myRefreshTimer != null) {
					myRefreshTimer.Stop();
					myRefreshTimer.Dispose();
					myRefreshTimer = null;

				}
			}
		}
		#endregion
		#region Protected TimeToRefresh
		/// <summary>
		/// Runs the reload deferred by OnActivated. Otherwise it fills in a missing deck control
		/// from the selected device. Then it refreshes without the first pass, so a start time the
		/// user typed is not overwritten.
		/// </summary>
		protected void TimeToRefresh( object sender, EventArgs args ) {
			// RESELECT dropouts will end up being recorded as "pending reload"!
			if (myReloadOnNextRefresh) {
				myReloadOnNextRefresh = false;
				LoadDevice();
			}
			else if (myDeckControl == null)
				myDeckControl = myDeviceSelector.SelectedDevice.DeckControl;
			
			RefreshControlFields(false, true);
		}
		#endregion
	
		#region Protected HandlePrintModeChange
		protected void HandlePrintModeChange( object sender, EventArgs args ) {
			// don't do this if it's called by programmatically checking buttons
			if (myIgnorePrintModeChange.Locked)
				return;
			RefreshControlFields(false, true);
		}
		#endregion
		#region Protected RefreshControlFields
		/// <summary>
		/// firstPass also sets the default start time; allowModeChange lets an unsupported checked
		/// mode fall back to manual.
		/// </summary>
		protected void RefreshControlFields( bool firstPass, bool allowModeChange ) {
			using (myIgnorePrintModeChange.Lock()) {

				// print capabilities
				PrintModeFlags printCaps = 0;
				bool gotTimecode = false;
				if (myController.IsLoaded) {
					printCaps = myController.PrintCapabilities;

					// recheck the timecode here so the hardware can act
					// just like it would when used for capture.
					gotTimecode = GetCurrentTimecode();
					// Auto edit and preview need a readable timecode. For example, a device
					// reporting Crash and AutoEdit but failing the timecode read leaves only
					// Crash, and if Auto was checked, Manual becomes checked.
					if (!gotTimecode)
						printCaps &= ~(PrintModeFlags.AutoEdit | PrintModeFlags.Preview);
				}
				// Buttons are rebuilt only when capabilities change. Because LoadDevice resets
				// myPrintCaps to 0, the first refresh after a load with any capabilities always
				// reaches this block.
				if (printCaps != myPrintCaps) {
					myPrintCaps = printCaps;
					myManualButton.Enabled = CanManualRecord;
					myCrashButton.Enabled  = CanCrashRecord;
					myAutoButton.Enabled   = CanAutoEdit;

					// force edit mode to a valid value
					if (allowModeChange) {
						if (myCrashButton.Checked) {
							if (!CanCrashRecord)
								myManualButton.Checked = true;
						}
						if (myAutoButton.Checked) {
							if (!CanAutoEdit)
								myManualButton.Checked = true;
						}
					}
				}

				// create the timecode text
				string text = String.Empty;
				if (gotTimecode)
					mySMPTE.CreateTimecodeString(out text);

				// remaining capablities
				myDeviceTimecodeLabel.Enabled = CanCrashRecord && gotTimecode;
				myDeviceTimecodeBox.Text = text;
				myPreviewCheckBox.Enabled = CanPreview && myAutoButton.Checked;

				// start/end time controls
				bool automaticControlEnabled = CanAutoEdit && myAutoButton.Checked;
				myStartTimeLabel.Enabled = automaticControlEnabled;
				myStartTimeBox.Enabled = automaticControlEnabled;
				myEndTimeLabel.Enabled = automaticControlEnabled;
				// The channel page appears only in auto edit mode.
				myChannelPage.SkipPage = !automaticControlEnabled;

				// change default time
				if (firstPass) {
					if (gotTimecode) {
						// get the preferred start time
						ISMPTETimecode start = PreferredStartTime;
						// A preferred start in a different SMPTE type than the device is
						// discarded, and the current deck timecode is used instead.
						if (start != null && start.Type() != mySMPTE.Type())
							start = null;

						// if we didn't get a start time from the preferred property, then
						// create one from the current device timecode
						if (start == null)
							start = mySMPTE as ISMPTETimecode;

						// create a typed timecode control
						myStartTimeBox.Value = myController.CreateTimecode(start);
					}
					else {
						// clear the start time if we don't have a device timecode
						myStartTimeBox.Value = null;
					}
				}
			}
		}
		#endregion
		#region Protected HandleStartTimeChanged
		/// <summary>
		/// Shows start + PrintDuration in the end label. For example, a start of 01:00:00:00 with a
		/// 70 s duration shows 01:01:10:00, and a missing start shows an empty label.
		/// </summary>
		protected void HandleStartTimeChanged( object sender, EventArgs args ) {
			if (mySMPTE == null)
				return;

			string text = String.Empty;
			ISMPTETimecode start = myStartTimeBox.Value;
			if (start != null) {
				// mySMPTE is reused as scratch here, so its device timecode is overwritten until
				// the next GetCurrentTimecode call refills it.
				mySMPTE.InitFromTimecode(start);
				mySMPTE.AddTime(PrintDuration);
				mySMPTE.CreateTimecodeString(out text);
			}
			myEndTimeBox.Text = text;
		}
		#endregion

		//////////////////////////////////////////////////////////////
		// Channel Page
		#region Protected EnterChannelPage
		protected void EnterChannelPage( object sender, EventArgs args ) {
			
			Text = LRZ("tlChannel");
			
			// Presets are defaulted only on the first visit and only if the caller left them at 0.
			if (myInitChannelPage) {
				myInitChannelPage = false;

				// init auto edit preset flags ...
				DefaultAutoEditPresets();
				
				// Create labels.
				int y = AddPageLabel( myChannelPage, LRZ("infoChannel"), 2 ); 
				
				// Set up for packing controls onto the form.
				GridPacker p = new GridPacker(myChannelPage);
				p.TopMargin = y;
				p.MarginX   = 20;
				p.PadY      = 6;
				p.PadX      = 4;

				// Create controls.
				mySelectAllButton.Text  = LRZ("btnSelectAllChannels");
				mySelectSomeButton.Text = LRZ("btnSelectSomeChannels");
				mySelectAllButton.CheckedChanged += new EventHandler(HandleChannelSelectCheckedChanged);
				p.RowHeight = mySelectAllButton.Height;
				p.SetColWidths( new int[] { 0 } );
				p.Pack(mySelectAllButton);
				p.Pack(mySelectSomeButton);
				myChannelPicker.CheckOnClick = true;
				myChannelPicker.ItemCheck += new ItemCheckEventHandler(HandleChannelItemCheckChange);
				p.RowHeight = 6 * 20;
				p.SetColWidths( new int[] { 0 } );
				p.Pack(myChannelPicker);
			}
				
			// Initialize the picker contents.
			InitChannelSelectButtons();
			InitChannelPickerItems();
		}
		#endregion
		#region Protected ExitChannelPage
		/// <summary>
		/// Replaces the preset flags entirely. "All" adds every listed channel, "some" adds only
		/// the checked ones, and unlisted channels are dropped either way.
		/// </summary>
		protected void ExitChannelPage( object sender, EventArgs args ) {

			// Sets the outgoing myAutoEditPresets flags from:
			//		mySelectAllButton (overridding the incoming channel selections)
			//		mySelectSomeButton (using configured channel selections)
			if (mySelectAllButton.Checked) {
				myAutoEditPresets = AutoEditPresetFlags.AllChannels;
				foreach (ChannelPickerItem item in myChannelPicker.Items) {
					myAutoEditPresets |= item.Flags;
				}
			} else if (mySelectSomeButton.Checked) {
				myAutoEditPresets = AutoEditPresetFlags.SomeChannels;
				foreach (ChannelPickerItem item in myChannelPicker.CheckedItems) {
					myAutoEditPresets |= item.Flags;
				}
			}
		}
		#endregion
		#region Protected InitChannelSelectButtons
		/// <summary>
		/// List entry pairing a caption with its channel flag; ToString supplies the caption the
		/// CheckedListBox displays.
		/// </summary>
		protected class ChannelPickerItem {
			public readonly string Label;
			public readonly AutoEditPresetFlags Flags;
			public ChannelPickerItem(string label, AutoEditPresetFlags flags) {
				Label = label;
				Flags = flags;
			}
			public override string ToString() {
				return Label;
			}
		}

		/// <summary>
		/// AllChannels wins when both mode bits are set. With neither set, "all" is chosen and the
		/// flags become AllChannels alone, so every picker item starts unchecked.
		/// </summary>
		protected void InitChannelSelectButtons() {
			
			// Based on the incoming flags in _autoEditPresets
			if ((AutoEditPresetFlags.AllChannels & myAutoEditPresets) != 0) {
				mySelectAllButton.Checked = true;
			}
			else if ((AutoEditPresetFlags.SomeChannels & myAutoEditPresets) != 0) {
				mySelectSomeButton.Checked = true;
			}
			else {
				mySelectAllButton.Checked = true;
				myAutoEditPresets = AutoEditPresetFlags.AllChannels;
			}
		}
		#endregion
		#region Protected HandleChannelSelectCheckedChanged
		/// <summary>
		/// Attached only to the "all" button, yet it also runs when "some" is chosen, because the
		/// radio pair unchecks "all" then. It swaps the AllChannels and SomeChannels bits and keeps
		/// the channel bits.
		/// </summary>
		protected void HandleChannelSelectCheckedChanged( object sender, EventArgs args ) {
			if (mySelectAllButton.Checked && mySelectSomeButton.Checked)
				;
			else if (mySelectAllButton.Checked || mySelectSomeButton.Checked) {
				if (mySelectAllButton.Checked) {
					myChannelPicker.Enabled = false;
					myAutoEditPresets |= AutoEditPresetFlags.AllChannels;
					myAutoEditPresets &= ~AutoEditPresetFlags.SomeChannels;
				} else if (mySelectSomeButton.Checked) {
					myChannelPicker.Enabled = true;
					myAutoEditPresets |= AutoEditPresetFlags.SomeChannels;
					myAutoEditPresets &= ~AutoEditPresetFlags.AllChannels;
				}
			}
			// The picker is enabled only while "all" is unchecked, whichever branch above ran.
			myChannelPicker.Enabled = !mySelectAllButton.Checked;
		}
		#endregion
		#region Protected HandleChannelItemCheckChange
		protected void HandleChannelItemCheckChange( object sender, ItemCheckEventArgs args ) {
			// ItemCheck fires before CheckedItems updates, so the test means at least one item
			// stays checked. For example, unchecking the only checked item gives Unchecked with a
			// count of 1, which disables Next.
			myNextButton.Enabled = (args.NewValue == CheckState.Checked || myChannelPicker.CheckedItems.Count > 1);
		}
		#endregion
		#region Protected InitChannelPickerItems
		/// <summary>
		/// Adds the channel only if the hardware mask includes it, and checks it when the current
		/// presets include its flag.
		/// </summary>
		protected void InitChannelPickerItem(string labelID, AutoEditPresetFlags flags, AutoEditPresetFlags mask) {

			// the channel is not supported by the hardware
			bool available = ((flags & mask) != 0);
			if (!available)
				return;
			
			// add the item to the control
			ChannelPickerItem item = new ChannelPickerItem(LRZ(labelID), flags);
			int index = myChannelPicker.Items.Add(item);

			// check the item if it's turned on.
			CheckState state = CheckState.Indeterminate;
			if ((flags & myAutoEditPresets) != 0)
				state = CheckState.Checked;	
			else
				state = CheckState.Unchecked;	
			myChannelPicker.SetItemCheckState( index, state );
		}
			
		protected void InitChannelPickerItems() {
			
			// create the channel mask
			AutoEditPresetFlags mask = CreateAutoEditPresetMask();
			
			// Add supported channels
			myChannelPicker.Items.Clear();

			InitChannelPickerItem("btnVideo", AutoEditPresetFlags.Video, mask);
			InitChannelPickerItem("btnDA1", AutoEditPresetFlags.DA1, mask);
			InitChannelPickerItem("btnDA2", AutoEditPresetFlags.DA2, mask);
			InitChannelPickerItem("btnDA3", AutoEditPresetFlags.DA3, mask);
			InitChannelPickerItem("btnDA4", AutoEditPresetFlags.DA4, mask);
			InitChannelPickerItem("btnDA5", AutoEditPresetFlags.DA5, mask);
			InitChannelPickerItem("btnDA6", AutoEditPresetFlags.DA6, mask);
			InitChannelPickerItem("btnDA7", AutoEditPresetFlags.DA7, mask);
			InitChannelPickerItem("btnDA8", AutoEditPresetFlags.DA8, mask);
			InitChannelPickerItem("btnDA9", AutoEditPresetFlags.DA9, mask);
			InitChannelPickerItem("btnDA10", AutoEditPresetFlags.DA10, mask);
			InitChannelPickerItem("btnDA11", AutoEditPresetFlags.DA11, mask);
			InitChannelPickerItem("btnDA12", AutoEditPresetFlags.DA12, mask);
		}
		
		/// <summary>
		/// Creates a mask of of all the auto edit preset flags that are supported by the device/app
		/// </summary>
		/// <returns>A mask of the auto edit preset flags that are supported</returns>
		protected AutoEditPresetFlags CreateAutoEditPresetMask() {
			// With no formats loaded the mask stays 0, so the picker lists nothing.
			AutoEditPresetFlags mask = 0;

			// technically we should be setting the VIDEO_CHANNEL and CHANNEL_x bit, but since 
			// we no longer support the idea that there aren't equal numbers of audio and video 
			// channels we just set the VIDEO and AUDIO bits.
			AutoEditPresetFlags all_video = 0;
			AutoEditPresetFlags all_audio = 0;

			if (myLoadedVideoFormat != null)
				all_video = AutoEditPresetFlags.Video;

			if (myLoadedAudioFormat != null) {
				int cChannels = myLoadedAudioFormat.NumChannels();
				if (cChannels > 12)
					cChannels = 12;

				// Audio channel n sets bit n+8, capped at 12 channels. For example, 2 channels
				// give (1<<8)|(1<<9) = 0x300.
				for (int iChannel = 0; iChannel < cChannels; iChannel++)
					all_audio |= (AutoEditPresetFlags)(1 << (iChannel + 8));
			}

			mask = all_video | all_audio;
			return mask;
		}
		
		/// <summary>
		/// Default when the caller gave no presets: video, all channels and DA1 to DA12. The mask
		/// later limits what is shown.
		/// </summary>
		protected void DefaultAutoEditPresets() {
			if (myAutoEditPresets == 0)
				myAutoEditPresets = AutoEditPresetFlags.Video | AutoEditPresetFlags.AllChannels
					| AutoEditPresetFlags.DA1 | AutoEditPresetFlags.DA2 | AutoEditPresetFlags.DA3 | AutoEditPresetFlags.DA4
					| AutoEditPresetFlags.DA5 | AutoEditPresetFlags.DA6 | AutoEditPresetFlags.DA7 | AutoEditPresetFlags.DA8
					| AutoEditPresetFlags.DA9 | AutoEditPresetFlags.DA10 | AutoEditPresetFlags.DA11 | AutoEditPresetFlags.DA12;
		}
		#endregion

		#region Protected Member Data (Not WizPages)

		/// <summary>
		/// Created by DoDialog and owned here; Dispose enables, unloads and disposes it.
		/// </summary>
		protected PrintController myController;
		protected ICreateSMPTETimecode myCreateSMPTETimecode;
		protected IVideoInfo myLoadedVideoFormat;
		protected IAudioInfo myLoadedAudioFormat;
		/// <summary>
		/// Capabilities last applied to the mode buttons; RefreshControlFields compares new ones
		/// against this value to detect changes.
		/// </summary>
		private PrintModeFlags myPrintCaps;
		/// <summary>
		/// Deck used for timecode reads; cleared by LoadDevice and set again from the selected
		/// device.
		/// </summary>
		private IDeckControl myDeckControl;
		/// <summary>
		/// Shared timecode object: the device timecode read and the scratch value for the end-time
		/// sum.
		/// </summary>
		protected IEditSMPTETimecode mySMPTE;
		/// <summary>
		/// Derived classes can clear this to hide the test-pattern options and make the pattern
		/// properties ignore writes.
		/// </summary>
		protected bool myAllowTestPattern = true;

		/// <summary>
		/// Each flag is cleared when its page builds its controls, so each page is built only once.
		/// </summary>
		protected bool myInitDevicePage  = true;
		protected bool myInitFormatPage  = true;
		protected bool myInitLeaderPage  = true;
		protected bool myInitControlPage = true;
		protected bool myInitChannelPage = true;

		// device selector
		protected Controls.VideoDeviceSelector myDeviceSelector;

		protected Label      myFormatLabel    			= new Label();
		protected CheckBox   myEnableMultichannelButton = new CheckBox();
		protected Button     myChannelMappingsButton  	= new Button();
		protected CheckBox   myUseRenderRotationButton  = new CheckBox();
		protected Label		 myPrerenderedFilesLabel    = new Label();
		/// <summary>
		/// Displays the chosen prerendered-files folder; PrerenderedFilesFolder reads and writes
		/// its text.
		/// </summary>
		protected Label		 myPrerenderedFilesBox    	= new Label();
		protected Button     myPrerenderedFilesButton  	= new Button();

		protected CheckBox   myPatternCheckBox       = new CheckBox();
		protected Label      myTestPatternComboLabel = new Label();
		protected ComboBox   myTestPatternCombo     = new ComboBox();
		protected Label      myTestPatternTimeLabel  = new Label();
		protected CheckBox   myGenerateToneCheckBox  = new CheckBox();
		protected CheckBox   myLeaderCheckBox        = new CheckBox();
		protected Label		 myLeaderTimeLabel       = new Label();
		protected CheckBox   myTrailerCheckBox       = new CheckBox();
		protected Label      myTrailerTimeLabel      = new Label();

		// timecode controls for the pattern, leader and trailer durations
		protected Controls.TimecodeControl myTestPatternTimeBox;
		protected Controls.TimecodeControl myLeaderTimeBox;
		protected Controls.TimecodeControl myTrailerTimeBox;

		protected RadioButton myManualButton        = new RadioButton();
		protected RadioButton myCrashButton         = new RadioButton();
		protected RadioButton myAutoButton          = new RadioButton();
		protected CheckBox    myPreviewCheckBox     = new CheckBox();
		protected RadioButton mySelectAllButton       = new RadioButton();
		protected RadioButton mySelectSomeButton      = new RadioButton();
		protected CheckedListBox myChannelPicker  	 = new CheckedListBox();
        protected CheckBox myRenderLoopRegionCheckBox = new CheckBox();
        protected CheckBox myRenderAudioRealtimeCheckBox = new CheckBox();

        // control for displaying the current device timecode
        protected Label myDeviceTimecodeLabel = new Label();
		protected Label myDeviceTimecodeBox = new Label();
		
		// the timecode control for selecting the start timecode
		protected Label myStartTimeLabel = new Label();
		/// <summary>
		/// Null until the control page is first entered, which is why DoDialog, SmpteType and
		/// BCDSeekTime check it.
		/// </summary>
		protected Controls.TimecodeControl myStartTimeBox;
		protected Label myEndTimeLabel = new Label();
		protected Label myEndTimeBox = new Label();
		
		// timer for refreshing the timecode display.
		protected System.Windows.Forms.Timer myRefreshTimer;

		// guards against print mode changes made programmatically
		protected HandlerLock myIgnorePrintModeChange = new HandlerLock();
		
		// edit type, preset flags
		protected AutoEditPresetFlags myAutoEditPresets = 0;
		
		// pattern/tone
		protected uint myPatternBCD;
		/// <summary>
		/// Durations are stored in ConvertToTime units and summed by PrintDuration.
		/// </summary>
		protected long myPatternTime;
		protected int myPatternPresetID;
		
		// leader / trailer
		protected uint myLeaderBCD;
		protected long myLeaderTime;
		protected uint myTrailerBCD;
		protected long myTrailerTime;
		
		// timeline time (used only for total calculation)
		protected long myTimelineTime;

		// device
		protected Guid mySelectedDeviceID = Guid.Empty;

		// print options
		protected Guid myProxyRendererID = Guid.Empty;
		protected Guid myPatternGeneratorID = Guid.Empty;
		protected bool myEnableMultichannelMapping = false;
		/// <summary>
		/// Set on activation and cleared by the next timer tick, which then loads the device.
		/// </summary>
		protected bool myReloadOnNextRefresh = false;

		#endregion

		#region Private WizPages
		/// <summary>
		/// The five pages in the order InitPages registers them.
		/// </summary>
		private WizPage myDevicePage = new WizPage();
		private WizPage myFormatPage = new WizPage();
		private WizPage myLeaderPage = new WizPage();
		private WizPage myControlPage = new WizPage();
		private WizPage myChannelPage = new WizPage();
		#endregion
	}
}

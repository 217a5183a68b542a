/*
 * Deck control, activation and the panel's toolbars, status bar and context menu for the capture
 * view live here. EnableDeckControl asks the selected device for its deck interface and caches its
 * capability flags. The CanStep/CanJog properties and the Refresh*Enabled routines then use those
 * flags, together with the loaded and capturing state, to decide which transport buttons and menu
 * items are usable. Activate and Deactivate are a guarded pair: deactivation either unloads the
 * device or takes the controller's modify lock, and the next activation either queues a reload or
 * disposes that lock. The Init* routines build the controls and wire each button and menu item to
 * its handler.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;
using System.Xml.Serialization;

using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;

using Panel = CalsaVel.RaldaVo.Skins.Panel;
using Label = CalsaVel.RaldaVo.Skins.Label;
using ContextMenu = CalsaVel.RaldaVo.Skins.ContextMenu;
using ToolBar = CalsaVel.RaldaVo.Skins.ToolBar;
using ToolBarButton = CalsaVel.RaldaVo.Skins.ToolBarButton;

namespace CalsaVel.Capture
{
	public abstract partial class Capture : Panel
	{
		#region Deck Control Routines

		/// <summary>
		/// Checked through IsDeckCapable; RefreshTransportControlsEnabled uses these three to gate
		/// the step buttons and the jog control.
		/// </summary>
		protected bool CanStepForward
		{
			get { return IsDeckCapable(DeckCapabilities.StepForward); }
		}

		protected bool CanStepReverse
		{
			get { return IsDeckCapable(DeckCapabilities.StepReverse); }
		}

		protected bool CanJog
		{
			get { return IsDeckCapable(DeckCapabilities.Jog); }
		}

		/// <summary>
		/// Both deck references are dropped together, because the AVC reference is only a cast of
		/// the same object. Every capability set is reset to None even when no deck was held, so
		/// later refreshes see a deck with no features.
		/// </summary>
		protected void DisableDeckControl()
		{
			if (myDeckControl != null)
			{
				myAVCDeckControl = null;
				myDeckControl = null;
			}
			DeckCaps = DeckCapabilities.None;
			AVCPlayCapsFwd = AVCPlayCaps.None;
			AVCPlayCapsRev = AVCPlayCaps.None;
		}

		/// <summary>
		/// DeckCaps is cleared first, so a device that is not loaded, has no deck, or throws during
		/// the query leaves no stale capabilities behind. Exceptions are swallowed, so enabling
		/// never fails outward.
		/// </summary>
		protected void EnableDeckControl()
		{
			DeckCaps = DeckCapabilities.None;
			if (IsLoaded)
			{
				try
				{
					myDeckControl = mySelectedDevice.DeckControl;
					if (myDeckControl != null)
					{
						// All capabilities are requested; the deck writes the subset it supports
						// back into DeckCaps through the ref argument.
						DeckCapabilities requestedCaps = DeckCapabilities.All;
						myDeckControl.GetDeckCapabilities(requestedCaps, ref DeckCaps);
						// The AVC interface is optional; forward and reverse play capabilities are
						// read only when the deck implements it.
						myAVCDeckControl = myDeckControl as IAVCDeckControl;
						if (myAVCDeckControl != null)
						{
							AVCPlayCapsFwd = myAVCDeckControl.ForwardPlayCaps();
							AVCPlayCapsRev = myAVCDeckControl.ReversePlayCaps();
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		#endregion

		#region Sizing Routines

		/// <summary>
		/// Recurses depth-first through the control tree. It stops at the first ToolBar on each
		/// branch without descending into it, and Invalidate forces that toolbar to repaint with
		/// the reset images.
		/// </summary>
		public void ResetToolBarImages(Control control)
		{
			if (control is ToolBar)
			{
				ToolBar toolBar = (ToolBar)control;
				toolBar.ResetImages();
				toolBar.Invalidate();
				return;
			}
			foreach (Control child in control.Controls)
			{
				ResetToolBarImages(child);
			}
		}

		/// <summary>
		/// Gives the control size needed to show the video at 1/scale of native size plus padding.
		/// If targetScale equals the current VideoPreviewScaleFactor, alternateScale is used
		/// instead. Example: 720x480 native, target 2 (not current), aspect 1.2 with simulation on,
		/// pad 10x60 gives width 432 and height 240, so the result is 442x300. The scale is a
		/// divisor and must be nonzero.
		/// </summary>
		public Size AutoResize(int targetScale, int alternateScale, int padX, int padY)
		{
			double scale = targetScale;
			if (targetScale == VideoPreviewScaleFactor)
				scale = alternateScale;

			double width = myNativeVideoWidth / scale;
			double height = myNativeVideoHeight / scale;
			if (CapSet.SimulateDeviceAspectRatio)
				width *= myNativeVideoAspect;

			// Ceiling rounds fractional sizes up, so the video area is never smaller than the
			// scaled frame.
			Size videoSize = new Size((int)Math.Ceiling(width), (int)Math.Ceiling(height));
			return new Size(videoSize.Width + padX, videoSize.Height + padY);
		}

		#endregion

		#region Activation Routines

		/// <summary>
		/// The base handler runs first. If a controller is attached, its event handlers are removed
		/// and its notifications for this panel are cancelled once the window handle is gone.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			if (myController == null)
				return;

			RemoveControllerEventHandlers();
			myController.CancelNotifications(this);
		}

		/// <summary>
		/// Returns silently when activation is not allowed. On the first activation it runs
		/// InitialLoad once. Otherwise, if the device was unloaded on deactivation, it queues a
		/// DeviceReloader on the progress manager; if not, it releases the modify lock taken by
		/// Deactivate. IsActivating is cleared in finally so a throwing handler cannot block later
		/// activations.
		/// </summary>
		public void Activate()
		{
			if (IsActive)
				return;
			if (IsActivating)
				return;
			if (myController == null)
				return;
			if (myController.IsDisabled)
				return;
			if (CaptureInProgress)
				return;
			// A modify lock held by the controller blocks activation unless this panel holds it
			// through its own deactivation locker; in that case activation proceeds and releases
			// it below.
			if (myDeactivationModLocker == null && myController.HoldingModifyLock)
				return;

			IsActivating = true;
			try
			{
				OnActivating(EventArgs.Empty);
				if (IsInitialLoad)
				{
					IsInitialLoad = false;
					InitialLoad();
				}
				else if (CapSet.UnloadDeviceOnDeactivate)
				{
					if (myProgMan != null)
						myProgMan.QueueWorker(new DeviceReloader(this));
				}
				else if (myDeactivationModLocker != null)
				{
					myDeactivationModLocker.Dispose();
					myDeactivationModLocker = null;
				}
				IsActive = true;
				OnActivated(EventArgs.Empty);
			}
			finally
			{
				IsActivating = false;
			}
		}

		/// <summary>
		/// Uses the same guards as Activate, but any held modify lock blocks it, including this
		/// panel's own. It stops the deck if configured to, then either unloads the device or keeps
		/// the modify lock until the next Activate. The finally block forces IsActive to false even
		/// if a handler throws, though Deactivated is then not raised.
		/// </summary>
		public void Deactivate()
		{
			if (!IsActive)
				return;
			if (IsDeactivating)
				return;
			if (myController == null)
				return;
			if (myController.HoldingModifyLock)
				return;
			if (CaptureInProgress)
				return;
			if (myController.IsDisabled)
				return;

			IsDeactivating = true;
			try
			{
				OnDeactivating(EventArgs.Empty);
				if (CapSet.StopDeviceOnDeactivate && IsDeckControlEnabled)
				{
					// A deck that fails to stop is ignored so that deactivation still completes.
					try
					{
						myDeckControl.Stop();
					}
					catch
					{
					}
				}
				if (CapSet.UnloadDeviceOnDeactivate)
				{
					EnterDeviceState(DeviceState.Unloaded);
				}
				else if (myDeactivationModLocker == null)
				{
					// The locker object is kept so that Activate can dispose it; a second
					// Deactivate does not replace one already held.
					myDeactivationModLocker = myController.ModifyLocker;
				}
				IsActive = false;
				OnDeactivated(EventArgs.Empty);
			}
			finally
			{
				IsActive = false;
				IsDeactivating = false;
			}
		}

		public event EventHandler Activating;

		protected virtual void OnActivating(EventArgs args)
		{
			if (Activating != null)
				Activating(this, args);
		}

		public event EventHandler Activated;

		/// <summary>
		/// The capture folder list, disk space and clip status are refreshed only when no capture
		/// is running, before Activated is raised, so subscribers see current values.
		/// </summary>
		protected virtual void OnActivated(EventArgs args)
		{
			if (!CaptureInProgress)
			{
				RefreshCaptureDirCombo();
				RefreshDiskAvailability();
				RefreshClipStatusFields();
			}
			if (Activated != null)
				Activated(this, args);
		}

		public event EventHandler Deactivating;

		protected virtual void OnDeactivating(EventArgs args)
		{
			if (Deactivating != null)
				Deactivating(this, args);
		}

		public event EventHandler Deactivated;

		protected virtual void OnDeactivated(EventArgs args)
		{
			if (Deactivated != null)
				Deactivated(this, args);
		}

		public void StopRefreshTimer()
		{
			if (myRefreshTimer != null)
				myRefreshTimer.Stop();
		}

		#endregion

		#region Toolbar Routines
		
		/// <summary>
		/// Takes the base WinForms toolbar type so both the transport and the main toolbar can be
		/// passed in.
		/// </summary>
		protected void AddToolBarSeparator(System.Windows.Forms.ToolBar bar)
		{
			System.Windows.Forms.ToolBarButton sep = new System.Windows.Forms.ToolBarButton();
			sep.Style = ToolBarButtonStyle.Separator;
			bar.Buttons.Add(sep);
		}

		#endregion

		#region Status Bar Stuff
		
		/// <summary>
		/// Builds a 26-pixel panel docked to the bottom, then fills it. The panel must be added
		/// first because InitTransportToolBar places its toolbar inside myStatusBar. Dock keeps the
		/// bar at the bottom when the panel resizes, whatever the initial location.
		/// </summary>
		protected void InitStatusBar()
		{
			Size clientSize = this.ClientSize;

            int barHeight = 26;
			
			// status bar panel
			myStatusBar = new Panel();
			myStatusBar.BackColor = Skins.Colors.ControlLightLight;
			myStatusBar.Dock = DockStyle.Bottom;
			myStatusBar.Location = new Point(0, clientSize.Height - barHeight);
			myStatusBar.Size = new Size(clientSize.Width, barHeight);
			this.Controls.Add(myStatusBar);

			InitTransportToolBar();

			InitStatDisplays();

			InitShuttleControl();

			InitJogControl();
		}

		/// <summary>
		/// Transport buttons are added in display order: rewind, play, fast forward, pause and stop
		/// as toggle buttons; then the two step buttons; then record. Each has a tooltip passed
		/// through LRZ and its own click handler.
		/// </summary>
		protected void InitTransportToolBar()
		{
			// transport toolbar
			myTransportToolBar = new ToolBar();
			myTransportToolBar.Appearance = ToolBarAppearance.Flat;
			myTransportToolBar.AutoSize = false;
			myTransportToolBar.Location = new Point(0, 2);
			myTransportToolBar.Divider = false;
			myTransportToolBar.Wrappable = false;
			myTransportToolBar.Anchor = AnchorStyles.Left;
			
			// toolbar image list
			myTransportToolBar.ToolBarImageList = myToolBarImageList;
			myStatusBar.Controls.Add(myTransportToolBar);
            
			// build toolbar buttons
			//
			// FRev Button
			myFRevButton = new ToolBarButton();
			myFRevButton.Style = ToolBarButtonStyle.ToggleButton;
			myFRevButton.ImageIndex = ImageIndexForIconID(IconID.FastRev);
			myFRevButton.ToolTipText = LRZ("Rewind");
			myFRevButton.ButtonClick += new EventHandler(HandleFastRev);
			myTransportToolBar.Buttons.Add(myFRevButton);

			// Play Button
			myPlayButton = new ToolBarButton();
			myPlayButton.Style = ToolBarButtonStyle.ToggleButton;
			myPlayButton.ImageIndex = ImageIndexForIconID(IconID.Play);
			myPlayButton.ToolTipText = LRZ("Play");
			myPlayButton.ButtonClick += new EventHandler(HandlePlay);
			myTransportToolBar.Buttons.Add(myPlayButton);

			// FFwd Button
			myFFwdButton = new ToolBarButton();
			myFFwdButton.Style = ToolBarButtonStyle.ToggleButton;
			myFFwdButton.ImageIndex = ImageIndexForIconID(IconID.FastFwd);
			myFFwdButton.ToolTipText = LRZ("Fast Forward");
			myFFwdButton.ButtonClick += new EventHandler(HandleFastFwd);
			myTransportToolBar.Buttons.Add(myFFwdButton);

			// Pause Button
			myPauseButton = new ToolBarButton();
			myPauseButton.Style = ToolBarButtonStyle.ToggleButton;
			myPauseButton.ImageIndex = ImageIndexForIconID(IconID.Pause);
			myPauseButton.ToolTipText = LRZ("Pause");
			myPauseButton.ButtonClick += new EventHandler(HandlePause);
			myTransportToolBar.Buttons.Add(myPauseButton);

			// Stop Button
			myStopButton = new ToolBarButton();
			myStopButton.Style = ToolBarButtonStyle.ToggleButton;
			myStopButton.ImageIndex = ImageIndexForIconID(IconID.Stop);
			myStopButton.ToolTipText = LRZ("Stop");
			myStopButton.ButtonClick += new EventHandler(HandleStop);
			myTransportToolBar.Buttons.Add(myStopButton);

			// Separator
			AddToolBarSeparator(myTransportToolBar);

			// Step Rev
			myStepRevButton = new ToolBarButton();
			myStepRevButton.ImageIndex = ImageIndexForIconID(IconID.StepRev);
			myStepRevButton.ToolTipText = LRZ("Step Backward");
			myStepRevButton.ButtonClick += new EventHandler(HandleStepRev);
			myTransportToolBar.Buttons.Add(myStepRevButton);

			// Step Fwd
			myStepFwdButton = new ToolBarButton();
			myStepFwdButton.ImageIndex = ImageIndexForIconID(IconID.StepFwd);
			myStepFwdButton.ToolTipText = LRZ("Step Forward");
			myStepFwdButton.ButtonClick += new EventHandler(HandleStepFwd);
			myTransportToolBar.Buttons.Add(myStepFwdButton);

			// Separator
			AddToolBarSeparator(myTransportToolBar);

			// Record Button
			myRecordButton = new ToolBarButton();
			myRecordButton.Style = ToolBarButtonStyle.ToggleButton;
			myRecordButton.ImageIndex = ImageIndexForIconID(IconID.Record);
			myRecordButton.ToolTipText = LRZ("Start Capture");
			myRecordButton.ButtonClick += new EventHandler(HandleRecordButtonClick);
			myTransportToolBar.Buttons.Add(myRecordButton);

			// size toolbar to fit buttons
			myTransportToolBar.Width = 0;
			foreach (System.Windows.Forms.ToolBarButton btn in myTransportToolBar.Buttons)
			{
				myTransportToolBar.Width += btn.Rectangle.Width;
			}
		}

		#endregion

		#region Tool Tip Stuff
		
		/// <summary>
		/// Tooltips appear after 500 ms, stay up for 5000 ms, reappear after 500 ms when moving
		/// between controls, and show even when the window is inactive.
		/// </summary>
		protected void InitToolTip()
		{
			myToolTip = new ToolTip();
			myToolTip.AutoPopDelay = 5000;
			myToolTip.InitialDelay = 500;
			myToolTip.ReshowDelay = 500;
			myToolTip.ShowAlways = true;
		}

		#endregion

		#region Context Menu Routines

		/// <summary>
		/// Transport and Device are kept in fields so RefreshMenuEnabled can reach them. The
		/// capture submenu is reached only through its start and stop items. Device is created
		/// empty here.
		/// </summary>
		protected void InitMainMenu()
		{
			ContextMenu mainMenu = new ContextMenu();
			mainMenu.Popup += new EventHandler(HandleMainMenuPopup);

			// Transport
			myTransportMenu = new MenuItem(LRZ("Transport"));
			mainMenu.MenuItems.Add(myTransportMenu);
			InitTransportMenu(myTransportMenu);

			// Capture 
			MenuItem captureMenu = new MenuItem(LRZ("Capture"));
			mainMenu.MenuItems.Add(captureMenu);
			InitCaptureMenu(captureMenu);

			// Device
			myDeviceMenu = new MenuItem(LRZ("Device"));
			mainMenu.MenuItems.Add(myDeviceMenu);

			this.ContextMenu = mainMenu;
		}

		protected void InitCaptureMenu(Menu menu)
		{
			Menu.MenuItemCollection items = menu.MenuItems;
			myCaptureStartMenuItem = new MenuItem(LRZ("Start"), new EventHandler(HandleStartCapture));
			items.Add(myCaptureStartMenuItem);
			myCaptureStopMenuItem = new MenuItem(LRZ("Stop"), new EventHandler(HandleStopCapture));
			items.Add(myCaptureStopMenuItem);
		}

		protected void InitTransportMenu(Menu menu)
		{
			Menu.MenuItemCollection items = menu.MenuItems;
			// Each item stores its deck mode and the capability it needs;
			// RefreshTransportMenuEnabled reads both. Pause, Stop, Rewind and Fast Forward all
			// require only the Play capability. Go To Frame has no deck mode and needs Timecode.
			items.Add(new TransportMenuItem(LRZ("Play"), new EventHandler(HandlePlay), DeckMode.Play, DeckCapabilities.Play));
            items.Add(new TransportMenuItem(LRZ("Pause"), new EventHandler(HandlePause), DeckMode.Pause, DeckCapabilities.Play));
			items.Add(new TransportMenuItem(LRZ("Stop"), new EventHandler(HandleStop), DeckMode.Stop, DeckCapabilities.Play));
			items.Add(new TransportMenuItem(LRZ("Rewind"), new EventHandler(HandleFastRev), DeckMode.RewindWind, DeckCapabilities.Play));
			items.Add(new TransportMenuItem(LRZ("Fast Forward"), new EventHandler(HandleFastFwd), DeckMode.FastForwardWind, DeckCapabilities.Play));
			items.Add(new TransportMenuItem(LRZ("Step Backward"), new EventHandler(HandleStepRev), DeckMode.StepReverse, DeckCapabilities.StepReverse));
			items.Add(new TransportMenuItem(LRZ("Step Forward"), new EventHandler(HandleStepFwd), DeckMode.StepForward, DeckCapabilities.StepForward));
			// The separator is a plain MenuItem, so it follows the enabled flag rather than deck
			// capabilities.
			items.Add(new MenuItem("-"));
			items.Add(new TransportMenuItem(LRZ("Go To Frame..."), new EventHandler(HandleSeekTimecode), DeckMode.Undefined, DeckCapabilities.Timecode));
		}
        
		protected void InitDebugMenu(Menu menu)
		{
			Menu.MenuItemCollection items = menu.MenuItems;
			items.Add(new MenuItem(LRZ("Run Test"), new EventHandler(HandleTest)));
		}

		#endregion

		#region Imagelist Routines

		/// <summary>
		/// Bitmap(Type, name) loads each image from a manifest resource found through the Capture
		/// type's namespace. The four jog frames are stored in order at indexes 0 to 3.
		/// </summary>
		protected void InitImageLists()
		{
			Type type = typeof(Capture);
			myShuttleThumbImage = new Bitmap(type, "ShuttleThumbStd.png");
			myShuttleBackImage = new Bitmap(type, "ShuttleBack.png");
			myJogImages = new Image[4];
			myJogImages[0] = new Bitmap(type, "jog1.png");
			myJogImages[1] = new Bitmap(type, "jog2.png");
			myJogImages[2] = new Bitmap(type, "jog3.png");
			myJogImages[3] = new Bitmap(type, "jog4.png");

			InitToolBarImageList();
		}

		#endregion

        #region MainToolBar
        /// <summary>
        /// The toolbar and its three buttons are existing fields that are configured here, not
        /// created, so they must be constructed before this runs. The preferences button opens the
        /// preferences when clicked, and its drop-down menu runs HandlePrefsMenuPopup when it
        /// opens.
        /// </summary>
        protected void InitMainToolBar()
        {
            myMainToolBar.Dock = DockStyle.Top;
            // set size property first for proper buttons are updated with OnSizeChanged
            myMainToolBar.AutoSize = false;
            myMainToolBar.Size = new Size(this.ClientSize.Width, 30);
            myMainToolBar.TextAlign = ToolBarTextAlign.Right;
            myMainToolBar.Divider = false;
            myMainToolBar.Wrappable = false;
            // toolbar image list
            myMainToolBar.ToolBarImageList = myToolBarImageList;

            // Preferences Button
            myPrefsToolBarButton.Style = ToolBarButtonStyle.DropDownButton;
            myPrefsToolBarButton.ImageIndex = ImageIndexForIconID(IconID.Props);
            myPrefsToolBarButton.Text = LRZ("Preferences. . .");
            myPrefsToolBarButton.ToolTipText = LRZ("Capture Preferences...");
            myPrefsToolBarButton.ButtonClick += new EventHandler(HandleShowCapturePrefs);
            myPrefsToolBarButtonMenu.Popup += new EventHandler(HandlePrefsMenuPopup);
            myPrefsToolBarButton.DropDownMenu = myPrefsToolBarButtonMenu;
            myMainToolBar.Buttons.Add(myPrefsToolBarButton);

            AddToolBarSeparator(myMainToolBar);

            // Seek Button
            mySeekTimecodeToolBarButton.Style = ToolBarButtonStyle.PushButton;
            mySeekTimecodeToolBarButton.ImageIndex = ImageIndexForIconID(IconID.SeekTimecode);
            mySeekTimecodeToolBarButton.ToolTipText = LRZ("Go To Frame...");
            mySeekTimecodeToolBarButton.ButtonClick += new EventHandler(HandleSeekTimecode);
            myMainToolBar.Buttons.Add(mySeekTimecodeToolBarButton);

            // Reconnect Button
            myReconnectToCurrentDeviceToolBarButton.Style = ToolBarButtonStyle.PushButton;
            myReconnectToCurrentDeviceToolBarButton.ImageIndex = ImageIndexForIconID(IconID.Reconnect);
            myReconnectToCurrentDeviceToolBarButton.ToolTipText = LRZ("Reconnect To Current Device");
            myReconnectToCurrentDeviceToolBarButton.ButtonClick += new EventHandler(HandleReconnectToCurrentDevice);
            myMainToolBar.Buttons.Add(myReconnectToCurrentDeviceToolBarButton);

            this.Controls.Add(myMainToolBar);
        }
        #endregion

		#region Refresh/Enable Routines

		/// <summary>
		/// Null controls are skipped, so refresh routines can run before every control has been
		/// built.
		/// </summary>
		protected void SafeEnable(Control control, bool enabled)
		{
			if (control != null)
				control.Enabled = enabled;
		}

		/// <summary>
		/// A disabled toolbar button is also released, so a toggle button does not stay drawn as
		/// pressed while it cannot be used.
		/// </summary>
		protected void SafeEnable(System.Windows.Forms.ToolBarButton control, bool enabled)
		{
			if (control != null)
			{
				control.Enabled = enabled;
				if (!enabled)
					control.Pushed = false;
			}
		}
        
		// transport controls are based on device state + capabilities
		protected void RefreshTransportControlsEnabled(bool enabled, bool capturing)
		{
			// Without deck control every deck-driven control is off, but Pause and Stop stay
			// enabled while capturing. Record depends only on IsLoaded. Example: no deck control
			// and capturing gives Pause, Stop and, if loaded, Record. The changes, including
			// clearing Pushed on disabled buttons, are made while myIgnoreTransportChanges is
			// locked.
			if (!IsDeckControlEnabled) enabled = false;

			using (myIgnoreTransportChanges.Lock())
			{
				SafeEnable(myPlayButton, enabled);
				SafeEnable(myPauseButton, enabled ? true : capturing);
				SafeEnable(myStopButton, enabled ? true : capturing);
				SafeEnable(myFRevButton, enabled);
				SafeEnable(myFFwdButton, enabled);
                SafeEnable(myStepRevButton, enabled && CanStepReverse);
                SafeEnable(myStepFwdButton, enabled && CanStepForward);
				SafeEnable(myRecordButton, IsLoaded);
				SafeEnable(myShuttleControl, enabled);
				SafeEnable(myJogControl, enabled && CanJog);
				SafeEnable(mySeekTimecodeToolBarButton, enabled && CanSeek);
			}
		}
        
		// whole toolbar is (just) enabled/disabled
		protected void RefreshMainToolBar(bool enabled)
		{
			myMainToolBar.Enabled = enabled;
		}
        
		// clip panel is enabled/disabled
		protected void RefreshClipPanelEnabled(bool enabled)
		{
			this.RightPanel.Enabled = enabled;
		}
        
		protected void RefreshMenuEnabled(bool enabled, bool capturing)
		{
			RefreshTransportMenuEnabled(enabled, capturing);
			RefreshCaptureMenuEnabled(enabled, capturing);

			if (myDeviceMenu != null)
				myDeviceMenu.Enabled = enabled;
        }

		protected void RefreshTransportMenuEnabled(bool enabled, bool capturing)
		{
			if (myTransportMenu == null)
				return;

			// While capturing, Pause follows its capability, Stop is always enabled and every
			// other transport item is disabled. Otherwise each item follows its capability alone.
			// The enabled flag affects only non-transport items such as the separator. Example:
			// capturing with Play supported enables Pause and Stop and disables Play.
			foreach (MenuItem item in myTransportMenu.MenuItems)
			{
				if (item is TransportMenuItem)
				{
					TransportMenuItem transTransportMenuItem = item as TransportMenuItem;
					if (capturing)
					{
						if (DeckMode.Pause == transTransportMenuItem.DeckMode)
							transTransportMenuItem.Enabled = transTransportMenuItem.IsCapable(DeckCaps);
						else if (transTransportMenuItem.DeckMode == DeckMode.Stop)
							transTransportMenuItem.Enabled = true;
						else
							transTransportMenuItem.Enabled = false;
					}
					else
					{
                        transTransportMenuItem.Enabled = transTransportMenuItem.IsCapable(DeckCaps);
					}
				}
				else
					item.Enabled = enabled;
			}
		}
		
		/// <summary>
		/// Nothing is enabled unless a device is loaded; then exactly one of Start or Stop is
		/// enabled, depending on capturing. The enabled argument is not used. Unlike the other
		/// refresh routines there is no null check, so InitCaptureMenu must have run first.
		/// </summary>
		protected void RefreshCaptureMenuEnabled(bool enabled, bool capturing)
		{
			bool startCaneEnabled = false;
			bool stopCaneEnabled = false;
			
            if (IsLoaded)
            {
                if (capturing)
                {
                    stopCaneEnabled = true;
                }
                else
                {
                    startCaneEnabled = true;
                }
            }

			myCaptureStartMenuItem.Enabled = startCaneEnabled;
			myCaptureStopMenuItem.Enabled = stopCaneEnabled;
		}

		#endregion

		#region Label init Routines
        
		/// <summary>
		/// Labels keep a fixed size with a sunken 3D border and centred text; the right anchor
		/// keeps each one at the same distance from its parent's right edge.
		/// </summary>
		protected void InitStatLabel(Label label)
		{
			label.AutoSize = false;
			label.BorderStyle = BorderStyle.Fixed3D;
			label.Anchor = AnchorStyles.Right;
			label.TextAlign = ContentAlignment.MiddleCenter;
        }
		#endregion
	}
}

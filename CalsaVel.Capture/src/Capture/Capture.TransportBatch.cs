/*
 * Maps the capture panel's deck transport buttons, shuttle and jog controls onto device-control
 * commands, and drives the clip log from loading to queuing batch captures. The transport handlers
 * share one reentrancy guard, myIgnoreTransportChanges, so a handler invoked while another holds
 * it does nothing. A batch starts either from an externally assigned media list, via
 * BatchCaptureMediaList and ReadyToBatchCapture, or from the clip-list menus. Both routes end in
 * QueueBatchCapture, which validates the clips and queues one BatchCaptureWorker per clip behind a
 * shared progress dialog. The preferences window unloads the device and disables the controller
 * while it is open, then queues a reload when it closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CalsaVel.Capture.Controls;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.Capture
{
	public abstract partial class Capture : CalsaVel.RaldaVo.Skins.Panel
	{
		//
		// Device control event handlers
		//

		protected void HandlePlay (Object sender, EventArgs args)
		{
			// Any transport handler invoked while the guard is held, for instance by a change made
			// inside another handler, returns at once without touching the deck.
			if (myIgnoreTransportChanges.Locked)
				return;

			// The guard is held while the button state is set, so transport handlers reached
			// during that update are ignored.
			using (myIgnoreTransportChanges.Lock())
			{
				if (IsDeckControlEnabled)
				{
					try
					{
						// On success the button is shown pushed and the method returns early. If
						// control is disabled or the deck throws, the button is released at the
						// end of the block so the UI never shows a command that did not happen.
						myDeckControl.Play();
						myPlayButton.Pushed = true;
						return;
					}
					catch {}
				}

				myPlayButton.Pushed = false;
			}
		}

		protected void HandlePause (Object sender, EventArgs args)
		{
			if (myIgnoreTransportChanges.Locked)
				return;

			// Pause is implemented as stopping any running capture with this flag set true, then
			// pausing the deck. HandleStop sets the same flag false before making the same stop
			// call, so the flag records which of the two asked for the stop.
			myPauseOnCaptureStop = true;
			HandleStopCapture(sender, args);

			using (myIgnoreTransportChanges.Lock())
			{
				if (IsDeckControlEnabled)
				{
					try
					{
						myDeckControl.Pause();
						myPauseButton.Pushed = true;
						return;
					}
					catch {}
				}

				myPauseButton.Pushed = false;
			}
		}

		protected void HandleStop (Object sender, EventArgs args)
		{
			if (myIgnoreTransportChanges.Locked)
				return;

			// The capture is stopped before the deck is commanded, in the same order as
			// HandlePause.
			myPauseOnCaptureStop = false;
			HandleStopCapture(sender, args);

			using (myIgnoreTransportChanges.Lock())
			{
				if (IsDeckControlEnabled)
				{
					try
					{
						myDeckControl.Stop();
						myStopButton.Pushed = true;
						return;
					}
					catch {}
				}

				myStopButton.Pushed = false;
			}
		}

        /// <summary>
        /// Unlike the button handlers, this public stop ignores the reentrancy guard, leaves all
        /// button states alone and swallows any deck error.
        /// </summary>
        public void StopDeck()
        { 
            if (IsDeckControlEnabled)
            {
                try
                {
                    myDeckControl.Stop();
                }
                catch {}
            }
        }

		protected void HandleFastFwd (Object sender, EventArgs args)
		{
			if (myIgnoreTransportChanges.Locked)
				return;

			using (myIgnoreTransportChanges.Lock())
			{
				if (IsDeckControlEnabled)
				{
					try
					{
						myDeckControl.FastForward();
						myFFwdButton.Pushed = true;
						return;
					}
					catch {}
				}

				myFFwdButton.Pushed = false;
			}
		}

		protected void HandleFastRev (Object sender, EventArgs args)
		{
			if (myIgnoreTransportChanges.Locked)
				return;

			using (myIgnoreTransportChanges.Lock())
			{
				if (IsDeckControlEnabled)
				{
					try
					{
						myDeckControl.Rewind();
						myFRevButton.Pushed = true;
						return;
					}
					catch {}
				}

				myFRevButton.Pushed = false;
			}
		}

		protected void HandleStepFwd (Object sender, EventArgs args)
		{
			// Stepping has no pushed button state, so the guard is only checked here, not taken,
			// and a failed step is silently dropped.
			if (myIgnoreTransportChanges.Locked)
				return;

			if (!IsDeckControlEnabled)
				return;

			try
			{
				myDeckControl.StepForward();
			}
			catch {}
		}

		protected void HandleStepRev (Object sender, EventArgs args)
		{
			if (myIgnoreTransportChanges.Locked)
				return;

			if (!IsDeckControlEnabled)
				return;

			try
			{
				myDeckControl.StepReverse();
			}
			catch {}
		}

		/// <summary>
		/// Rewrites the clip-name box so its extension matches the controller's capture format. For
		/// example, with ".avi" as the new extension, "take1.mov" becomes "take1.avi" and "take1"
		/// becomes "take1.avi". Invalid path names are left untouched.
		/// </summary>
		protected void UpdateCaptureFileExtension()
		{
			if (myController == null)
				return;

			string clipName = myClipNameBox.Text;

			if (!IOHelpers.IsValidPathName(clipName))
				return;

			// When there is no extension the text is appended as is, so the controller's value is
			// expected to carry its own leading dot.
			string newExt = myController.CaptureFileExtension;

			if (System.IO.Path.HasExtension(clipName))
				clipName = System.IO.Path.ChangeExtension(clipName, newExt);
			else
				clipName += newExt;

			myClipNameBox.Text = clipName;
		}

		protected void HandleSeekTimecode (Object sender, EventArgs args)
		{
			if (! IsDeckControlEnabled)
				return;

			if (! IsTimecodeAvailable)
				return;

			// Builds a small modal "Go To Frame" dialog with a timecode editor and OK and Cancel
			// buttons. It only seeks the deck when the user confirms.
			Form dlg = new Form();
			dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
			dlg.MaximizeBox = false;
			dlg.MinimizeBox = false;
			dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.Text = LRZ("Go To Frame");
			dlg.ClientSize = new Size(200, 98);

			// Child controls
			System.Windows.Forms.Label prompt = MakeLabel(LRZ("Seek Frame:"));
			TimecodeControl tcControl = new TimecodeControl(TimecodeControl.SkinMode.Dark, myController.Callback);
			// GetCurrentTimecode is called before myCurrentTimecode is read, so the editor starts
			// from the value it holds after that call.
			GetCurrentTimecode();
			tcControl.Value = myCurrentTimecode as ISMPTETimecode;

			// Child control packing
			GridPacker dlgPacker = new GridPacker(dlg);
			dlgPacker.Margin = 4;
			// The first column width is 0 and the second is 92 pixels; the label goes in the first
			// column and the timecode editor in the second.
			dlgPacker.SetColWidths(new int[] {0, 92});
			dlgPacker.Pack(prompt, tcControl);

			// Buttons
			DialogButtonPacker btnPacker = new DialogButtonPacker(dlg);

			System.Windows.Forms.Button btnOk = new System.Windows.Forms.Button();
			btnOk.FlatStyle = FlatStyle.System;
			btnOk.Text = LRZ("OK");
			btnOk.DialogResult = DialogResult.OK;
			dlg.AcceptButton = btnOk;

			System.Windows.Forms.Button btnCancel = new System.Windows.Forms.Button();
			btnCancel.FlatStyle = FlatStyle.System;
			btnCancel.Text = LRZ("Cancel");
			btnCancel.DialogResult = DialogResult.Cancel;
			dlg.CancelButton = btnCancel;

			btnPacker.Pack(btnCancel, btnOk);

			// Prompt for seek timecode
			VideoDeviceCategory.ModLocker videoModLocker = myController.ModifyLocker;

			// The controller's modify locker is disposed in the finally block whether the user
			// confirms, cancels or the seek throws.
			try
			{
				SaveFocus();
				DialogResult dlgResult = dlg.ShowDialog(this);

				if (DialogResult.OK != dlgResult)
					return;

				SeekTimecode(tcControl.Value);
			}
			finally
			{
				if (videoModLocker != null)
					videoModLocker.Dispose();
			}
		}

		protected void SetShuttleRate (ShuttleRate rate)
		{
			// Clamps the rate to the range -5 to 5 before it reaches the deck. For example, a rate
			// of 7 is sent as 5 and -9 is sent as -5. Deck errors are swallowed.
			if (-5 > (int) rate)
				rate = (ShuttleRate) (-5);

			if (5 < (int) rate)
				rate = (ShuttleRate) 5;

			if (myDeckControl != null)
			{
                try
                {
			        myDeckControl.Shuttle(rate);
                }
                catch (Exception)
                {
                }
			}
		}

		protected void HandleShuttleControlValueChanged (Object sender, EventArgs args)
		{
			if (myIgnoreTransportChanges.Locked)
				return;

			if (myShuttleControl == null)
				return;

			if (! IsDeckControlEnabled)
				return;

			SetShuttleRate((ShuttleRate) myShuttleControl.Value);
		}

		/// <summary>
		/// When the user lets go of the shuttle the deck is paused, so shuttling lasts only while
		/// the control is dragged.
		/// </summary>
		protected void HandleShuttleControlDragFinished (Object sender, EventArgs args)
		{
			if (! IsDeckControlEnabled)
				return;

			HandlePause(null, null);
		}

		/// <summary>
		/// Starts a jog drag with the left button only. It records the starting X position and
		/// resets the accumulated jog delta to zero.
		/// </summary>
		protected void HandleJogMouseDown (Object sender, MouseEventArgs args)
		{
			if (! CanJog)
				return;

			if (MouseButtons.Left != args.Button)
				return;

			myIsTrackingJog = true;
			myJogTrackStartX = args.X;
			myCurrentJogDelta = 0;
		}

		protected void HandleJogMouseUp (Object sender, MouseEventArgs args)
		{
			if (! myIsTrackingJog)
				return;

			if (MouseButtons.Left != args.Button)
				return;

			// Ending the drag resets the tracking state and pauses the deck, as releasing the
			// shuttle does.
			myIsTrackingJog = false;
			myJogTrackStartX = 0;
			myCurrentJogDelta = 0;
			HandlePause(null, null);
		}

		protected void HandleJogMouseMove (Object sender, MouseEventArgs args)
		{
			if (! myIsTrackingJog)
				return;

			if (myJogControl == null)
				return;

			if (myJogImages == null)
				return;

			if (myIgnoreTransportChanges.Locked)
				return;

			if (! IsDeckControlEnabled)
				return;

			// Every 4 pixels of horizontal drag is one jog step, using integer division that
			// truncates toward zero. For example, starting at X=100, moving to X=111 gives 11/4 =
			// 2 and moving to X=97 gives -3/4 = 0.
			int newJogDelta = (args.X - myJogTrackStartX) / 4;

			// Nothing happens until the step count changes, so small movements within a 4-pixel
			// band send no commands.
			if (newJogDelta == myCurrentJogDelta)
				return;

			// Picks the dial frame from the step count. A negative remainder is mapped with Length
			// - 1 + index. For example, with 8 images a delta of -3 gives -3 % 8 = -3, which
			// becomes 8 - 1 - 3 = 4.
			int imageIndex = newJogDelta % myJogImages.Length;

			if (0 > imageIndex)
				imageIndex = myJogImages.Length - 1 + imageIndex;

			myJogControl.BackdropImage = myJogImages[imageIndex];
			myCurrentJogControlImageNdex = imageIndex;

			try
			{
				// Only the change since the last move is sent. Going from delta 2 to delta 5 sends
				// Jog(3), so the deck's total jog matches the drag distance.
				myDeckControl.Jog(newJogDelta - myCurrentJogDelta);
			}
			catch {}

			myCurrentJogDelta = newJogDelta;
		}

		protected void HandleJogMouseWheel (Object sender, MouseEventArgs args)
		{
			if (myJogControl == null)
				return;

			if (myJogImages == null)
				return;

			if (myIgnoreTransportChanges.Locked)
				return;

			if (! CanJog)
				return;

			// Only the sign of the wheel delta matters: each wheel event moves exactly one frame
			// and one dial image, whatever its magnitude.
			int delta = args.Delta;
			int nextImage = myCurrentJogControlImageNdex;

			try
			{
				if (0 > delta)
				{
					nextImage--;
					myDeckControl.Jog(-1);
				}
				else if (0 < delta)
				{
					nextImage++;
					myDeckControl.Jog(1);
				}
			}
			catch {}

			// The image index is wrapped the same way as in HandleJogMouseMove. It is updated even
			// if the Jog call threw, because the index was changed before the call.
			nextImage %= myJogImages.Length;

			if (0 > nextImage)
				nextImage = myJogImages.Length - 1 + nextImage;

			myJogControl.BackdropImage = myJogImages[nextImage];
			myCurrentJogControlImageNdex = nextImage;
		}

		//
		// Capture clip edit control event handlers
		//

		protected void AddTabKeyControl (Control control)
		{
			// Tab indices follow insertion order. The first control added gets
			// FirstClipEditTabIndex, the next gets FirstClipEditTabIndex + 1, and so on, which
			// OnClipEditControlTabKey relies on to find a control's position in myTabKeyControls.
			myTabKeyControls.Add(control);
            control.TabIndex = FirstClipEditTabIndex + myTabKeyControls.Count - 1;
			control.KeyDown += new KeyEventHandler(HandleClipEditControlKeyDown);
			control.KeyPress += new KeyPressEventHandler(HandleClipEditControlKeyPress);
		}

		protected void HandleClipEditControlKeyDown (Object sender, KeyEventArgs args)
		{
			if (args.KeyCode != Keys.Tab)
				return;

			Control src = (Control) sender;

			OnClipEditControlTabKey(src, args.Shift);
			// Tab is marked handled so the custom cycling in OnClipEditControlTabKey replaces
			// default focus movement.
			args.Handled = true;
		}

		protected void HandleClipEditControlKeyPress (Object sender, KeyPressEventArgs args)
		{
			if ('\t' != args.KeyChar)
				return;

			// Swallows the tab character itself so edit controls do not insert it into their text.
			args.Handled = true;
		}

		protected void OnClipEditControlTabKey (Control src, bool isShift)
		{
			// A control whose TabIndex is below the first clip-edit index was not registered
			// through AddTabKeyControl and is ignored.
			int srcIndex = src.TabIndex - FirstClipEditTabIndex;

			if (0 > srcIndex)
				return;

			int index = srcIndex;

			// Simulate looping but with enabled control search
			// We will never get this event if there are no enabled controls
			do
			{
				if (isShift)
					index --;
				else
					index ++;

				// Wraps around both ends. For example, with 3 controls, Tab from index 2 goes to 0
				// and Shift+Tab from 0 goes to 2. Disabled controls are skipped, and the loop
				// stops after a full cycle back to the source.
				if (0 > index)
					index = myTabKeyControls.Count - 1;
				else if (myTabKeyControls.Count <= index)
					index = 0;

				if (myTabKeyControls[index].Enabled)
				{
					myTabKeyControls[index].Focus();
					return;
				}

			} while (index != srcIndex);
		}

		//
		// Device configuration event handlers
		//

		protected void HandleReconnectToCurrentDevice (Object sender, EventArgs args)
		{
			// A reload is queued only when a device is selected, that device is available and a
			// progress manager exists.
			if (IsDeviceSelected && IsDeviceAvailable && myProgMan != null)
				myProgMan.QueueWorker(new DeviceReloader(this));
		}

		protected void ShowPrefWindow (PrefPanel panel)
		{
			if (myController == null)
				return;

			if (myHostApp == null)
				return;

			// Prefs dialog init
			CapturePrefs dlg = new CapturePrefs();

			// The device is unloaded and the controller disabled before the modal dialog opens.
			// The finally block re-enables the controller and queues a worker that loads settings
			// from CapSet and moves the device back to Loaded, whatever the dialog returns.
			EnterDeviceState(DeviceState.Unloaded);
			myController.Disable();

			try
			{
				dlg.App = this;
				dlg.CapSet = CapSet;
				dlg.CaptureController = myController;
				dlg.CaptureDataRate = myCaptureDataRate;
				dlg.SelectedDevice = mySelectedDevice;
				dlg.SelectedSubDevice = mySelectedSubDevice;
				dlg.ActivePanel = panel;
				SaveFocus();
				myPrefsDialogIsShowing = true;
				DialogResult result = dlg.ShowDialog(GetParentWindow());

				// The device choice is applied only when the user confirms with OK.
				if (DialogResult.OK == result)
					SelectDevice(dlg.SelectedDevice, dlg.SelectedSubDevice);
			}
			finally
			{
				myPrefsDialogIsShowing = false;
				myController.Enable();
				dlg.Dispose();

				if (myProgMan != null)
				{
					DeviceStateChanger settingsLoader = new DeviceStateChanger(this,
						DeviceState.Loaded);

					settingsLoader.LoadControllerSettings(CapSet);
					myProgMan.QueueWorker(settingsLoader);
				}
			}
		}

		protected void HandleShowCapturePrefs (Object sender, EventArgs args)
		{
			ShowPrefWindow(PrefPanel.General);
		}

		protected void HandleShowDevicePrefs (Object sender, EventArgs args)
		{
			ShowPrefWindow(PrefPanel.Device);
		}

		public CaptureMediaInfo[] BatchCaptureMediaList
		{
			get {return myBatchCaptureMediaList;}

			// Assigning a list clears the one-time device prompt flag and tries to start the batch
			// right away. If conditions are not met, the list stays pending for a later
			// ReadyToBatchCapture call.
			set {
				myBatchCaptureMediaList = value;
				myPromptedForUnselectedDevice = false;
				ReadyToBatchCapture();
			}
		}

		protected void ReadyToBatchCapture()
		{
			if (myBatchCaptureMediaList == null)
				return;

			// These early returns keep the list pending rather than discarding it, so the batch
			// can start once the device is loaded and the panel is active.
			if (DeviceState.Loaded != myCurrentDeviceState)
				return;

			if (! IsActive)
				return;

			// With no device selected, the device preferences are shown once per assigned list and
			// the list is left pending. A second call without a device falls through and reports
			// errDeviceNotSelected.
			if (! myPromptedForUnselectedDevice && ! IsDeviceSelected)
			{
				myPromptedForUnselectedDevice = true;
				ShowPrefWindow(PrefPanel.Device);
				return;
			}

			// The pending list is taken and cleared before validation, so a failure reported below
			// is not retried on the next call.
			CaptureMediaInfo[] mediaList = myBatchCaptureMediaList;
			myBatchCaptureMediaList = null;

			try
			{
				// Check for some errors and bail if necessary
				CaptureException ex = null;

				if (! IsDeviceSelected)
				{
					ex = new CaptureException(LRZ("errNoRecapture"));
					ex.AdditionalInfo = LRZ("errDeviceNotSelected");
					ex.IncludeErrorDetails = false;
					throw ex;
				}

				if (! IsDeviceAvailable)
				{
					ex = new CaptureException(LRZ("errNoRecapture"));
					ex.AdditionalInfo = LRZ("errDeviceNotAvailable");
					ex.IncludeErrorDetails = false;
					throw ex;
				}

				if (! IsLoaded)
				{
					ex = new CaptureException(LRZ("errNoRecapture"));
					ex.AdditionalInfo = LRZ("errDeviceNotLoaded");
					ex.IncludeErrorDetails = false;
					throw ex;
				}

				if (! IsDeckControlEnabled)
				{
					ex = new CaptureException(LRZ("errNoRecapture"));
					ex.AdditionalInfo = LRZ("errNoDeviceControl");
					ex.IncludeErrorDetails = false;
					throw ex;
				}

				// An invalid current timecode is rejected here because CaptureMediaInfoToClipList
				// takes its timecode type from myCurrentTimecode.
				if (! IsTimecodeAvailable || ! TimecodeIsValid(myCurrentTimecode))
				{
					ex = new CaptureException(LRZ("errNoRecapture"));
					ex.AdditionalInfo = LRZ("errNoTimecode");
					ex.IncludeErrorDetails = false;
					throw ex;
				}

				// Convert capture media into an array list of clip objects
				ArrayList newClipList = CaptureMediaInfoToClipList(mediaList);

				// Bump to front of tab control
				if (myTabControl != null && myClipLogPage != null)
					myTabControl.SelectedTab = myClipLogPage;

				// If the clips are not compatible, make sure the user doesn't mind
				// replacing the old ones
				bool compat = Clip.CanMergeLists(newClipList, myClips);

				// Only incompatible lists trigger the save prompt. Cancel abandons the batch,
				// while Yes (after saving) or No goes ahead and merges.
				if (! compat && DialogResult.Cancel == PromptToSaveExisitingClips())
					return;

				// Merge the new list into the existing list and update the
				// clip list view. Then add the new clips to the queue
				Clip.MergeLists(myClips, newClipList);
				RefreshClipLogListView(true);
				QueueBatchCapture(newClipList, false);
			}
			catch (Exception e)
			{
				ErrMsg(e);
			}
		}

		/// <summary>
		/// Converts each media record into a Clip. The fixed-size character arrays are trimmed of
		/// NUL padding. In is ntStart and Out is ntStart + ntLength, both in the current timecode's
		/// type; for example, a start of 1000 and a length of 250 give an Out of 1250.
		/// </summary>
		protected ArrayList CaptureMediaInfoToClipList (CaptureMediaInfo[] mediaList)
		{
			char[] padding = {'\0'};
			ArrayList clipList = new ArrayList();
			SMPTEType timeType = myCurrentTimecode.Type();

			foreach (CaptureMediaInfo media in mediaList)
			{
				Clip clip = new Clip(myController);

				clip.FilePath = new string(media.fileName).Trim(padding);
				clip.TapeName = new string(media.tapeName).Trim(padding);
				clip.In = myController.CreateTimecode(timeType, media.ntStart);
				clip.Out = myController.CreateTimecode(timeType, media.ntStart + media.ntLength);
				clip.MediaIdentity = media.mediaIdentity;
				clip.InitFileStatus();
				clipList.Add(clip);
			}

			return clipList;
		}

		protected DialogResult PromptToSaveExisitingClips()
		{
			// An empty clip log needs no saving, so No is returned without showing a box.
			if (0 == myClips.Count)
				return DialogResult.No;

			string title = LRZ("Save Clip Log");
			string message = LRZ("prmpSaveClips");
			SaveFocus();
			DialogResult result = MessageBox.Show(
				GetParentWindow(),
				message,
				title,
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Exclamation,
				MessageBoxDefaultButton.Button1);

			// When the user chooses Yes, the save result replaces Yes. A cancelled save therefore
			// comes back as that result, and callers can abandon the operation.
			if (DialogResult.Yes == result)
					result = SaveClipLog();

			return result;
		}

		protected DialogResult PromptCaptureInProgress()
		{
			IWin32Window owner = null;

			// During a batch the prompt is owned by the batch status dialog so it appears above
			// it. Otherwise, or if that dialog is null, it uses the parent window.
			if (BatchCaptureInProgress)
				owner = CurrentBatchCaptureWorker.StatusDialog;

			if (owner == null)
				owner = GetParentWindow();

			string title = LRZ("Capture In Progress");
			string message = LRZ("prmpCaptureInProgress");
			SaveFocus();

			return MessageBox.Show(
				owner,
				message,
				title,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation,
				MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// The list passed in is changed in place: PromptReplaceClips may remove clips and the list
		/// is then sorted. Callers therefore pass a copy or a freshly built list rather than
		/// myClips itself.
		/// </summary>
		protected void QueueBatchCapture (ArrayList clips, bool clearMediaIdentity)
		{
			// Check args
			if (clips == null)
				return;

			if (0 == clips.Count)
				return;

			// Check for some errors
			CaptureException ex = null;

			if (! IsDeviceSelected)
			{
				ex = new CaptureException();
				ex.AdditionalInfo = LRZ("errDeviceNotSelected");
				throw ex;
			}

			if (! IsDeckControlEnabled)
			{
				ex = new CaptureException();
				ex.AdditionalInfo = LRZ("errNoDeviceControl");
				throw ex;
			}

			// Returns quietly if the user cancels or every clip was dropped from the replace
			// prompts.
			if (DialogResult.OK != PromptReplaceClips(clips))
				return;

			// Sort the clips
			clips.Sort();

			// Validate clips and populate status field
			foreach (Clip clip in clips)
			{
				// Every clip is checked and all problems are collected into one exception, so the
				// user sees every bad clip at once rather than only the first.
				if (! IOHelpers.IsValidPathName(clip.FilePath))
				{
					if (ex == null)
						ex = new CaptureException();

					ex.AddErrorDetails(LRZ("FmtInvalidFileName"), clip.FilePath);
				}
				else if (clip.In == null)
				{
					if (ex == null)
						ex = new CaptureException();

					ex.AddErrorDetails(LRZ("FmtClipInNotSpecified"), clip.FilePath);
				}
				else if (clip.Out == null)
				{
					if (ex == null)
						ex = new CaptureException();

					ex.AddErrorDetails(LRZ("FmtClipOutNotSpecified"), clip.FilePath);
				}
				else if (-1 != clip.In.Compare(clip.Out))
				{
					if (ex == null)
						ex = new CaptureException();

					ex.AddErrorDetails(LRZ("FmtInvalidClipLength"), clip.FilePath);
				}
				else if (! Directory.Exists(clip.Dir))
				{
					if (ex == null)
						ex = new CaptureException();

					ex.AddErrorDetails(LRZ("FmtCaptureDirDoesNotExist"), clip.Dir,
						clip.ShortName);
				}
			}

			if (ex != null)
			{
				ex.AdditionalInfo = LRZ("ExClipCaptureContext");
				throw ex;
			}

			// Make capture progress dialog
			BatchCaptureDialog dlg = new BatchCaptureDialog();

			// Queue tasks
			int lastTaskIndex = clips.Count - 1;
			// All tasks share one progress dialog. The first task is flagged to begin the batch
			// and the last to end it; with one clip, that task gets both flags. For example, 3
			// clips get task indices 0, 1 and 2, each with LastTaskIndex 2.
			int taskIndex = 0;
			string progressFormat = LRZ("fmtCaptureProgressText");

			foreach (Clip clip in clips)
			{
				// Update the clip in/out fields for the proper format
				clip.InitCaptureFields(true);

				// When set, the clip's media identity is cleared to Guid.Empty before its task is
				// made. ArrayList.Clone is shallow, so this and InitCaptureFields also change the
				// Clip objects held in myClips.
				if (clearMediaIdentity)
					clip.MediaIdentity = Guid.Empty;

				// Make the task
				BatchCaptureWorker task =
					new BatchCaptureWorker(this, myController, clip);

				// Fill in fields not initiailized by constructor
				task.ProgressText = String.Format(progressFormat, clip.ShortName);
				task.StatusDialog = dlg;

				// Figure out what phase of the batch is relevant to this task
				if (0 == taskIndex)
					task.NeedsBatchBeginning = true;

				if (lastTaskIndex == taskIndex)
					task.NeedsBatchEnded = true;

				// Plug in the task index
				task.TaskIndex = taskIndex++;
				task.LastTaskIndex = lastTaskIndex;

				// Plug in capture prefs
				task.FailOnDroppedFrames = CapSet.FailCaptureOnDroppedFrames;
				task.FailOnInaccurateFrames = CapSet.FailCaptureOnInaccurateFrames;
				task.AbortBatchOnFailure = CapSet.AbortBatchOnFailure;
				task.AttemptsRemaining = CapSet.FailedCaptureAttempts;
				task.PrerollSeconds = CapSet.PrerollSeconds;

				// Queue the task
				QueueProgmanEvent(task);
			}
		}

		protected DialogResult PromptReplaceClip (Clip clip)
		{
			ReplaceClipDialog dlg = new ReplaceClipDialog(clip);
			SaveFocus();
			return dlg.ShowDialog(GetParentWindow());
		}

		protected DialogResult PromptReplaceClips (ArrayList clips)
		{
			// Build a list of clips to remove from the list
			ArrayList removables = new ArrayList();

			foreach (Clip clip in clips)
			{
				// Only clips whose file is already online are asked about. Cancel aborts the whole
				// batch, No drops that clip, and Ignore stops asking and keeps all remaining
				// clips.
				if (FileStatus.Online == clip.InitFileStatus())
				{
					DialogResult result = PromptReplaceClip(clip);

					if (DialogResult.Cancel == result)
						return result;

					if (DialogResult.No == result)
						removables.Add(clip);
					else if (DialogResult.Ignore == result)
						break;
				}
			}

			// Remove the clips 
			foreach (Clip clip in removables)
				clips.Remove(clip);

			// Bail if all clips were removed
			if (0 < clips.Count)
				return DialogResult.OK;
			else
				return DialogResult.Cancel;
		}

		protected void RefreshClipStatusFields()
		{
			// Status refreshes are wrapped in BeginUpdate and EndUpdate to batch list-view
			// redraws. The finally block guarantees EndUpdate even if a clip throws.
			if (myClipListView != null)
				myClipListView.BeginUpdate();

			try
			{
				foreach (Clip clip in myClips)
					clip.InitFileStatus();
			}
			finally
			{
				if (myClipListView != null)
					myClipListView.EndUpdate();
			}
		}

		protected void HandleSaveClipLog (Object sender, EventArgs args)
		{
			SaveClipLog();
		}

		protected DialogResult SaveClipLog()
		{
			SaveFocus();
			global::Capture.ClipLogExporter exporter = new global::Capture.ClipLogExporter(this);
			return exporter.ExportClipLog();
		}

		public String GetNewClipLogFile(ref int nFilterIndex, string strFilters)
		{
			// Starts the save dialog at the last clip log file, while the open dialog below starts
			// in the last clip log directory. The filter index is passed by reference so the
			// caller gets the user's choice.
			return ShowCreateFileDlg(LRZ("Save Capture Clip Log File"), strFilters,
										CapSet.LastClipLogFile, ref nFilterIndex);
		}

		public String GetClipLogFileToOpen(ref int nFilterIndex, string strFilters)
		{
			return ShowSelectFileDlg(LRZ("Open Capture Clip Log File"), strFilters,
										CapSet.LastClipLogDir, ref nFilterIndex);
		}

		protected void HandleOpenClipLog (Object sender, EventArgs args)
		{
			SaveFocus();
			global::Capture.ClipLogImporter importer = new global::Capture.ClipLogImporter(this);
			importer.ImportClipLog();
		}

		protected void HandleCaptureAllClips (Object sender, EventArgs args)
		{
			try
			{
				if (0 == myClips.Count)
					return;

				// The list is cloned so the removal and sorting inside QueueBatchCapture do not
				// reorder or trim the clip log itself.
				QueueBatchCapture((ArrayList) myClips.Clone(), true);
			}
			catch (Exception e)
			{
				ErrMsg(e);
			}
		}

		protected void HandleCaptureSelectedClips (Object sender, EventArgs args)
		{
            try
            {
                ArrayList batchClips = new ArrayList();
                Clip clip;

                foreach (ClipListViewItem item in myClipListView.SelectedItems)
                {
                    clip = item.Clip;
                    batchClips.Add(clip);
                }

                if (0 == batchClips.Count)
                    return;

                QueueBatchCapture(batchClips, true);
            }
            catch (Exception e)
            {
                ErrMsg(e);
            }
		}

		protected void HandleCaptureOfflineClips (Object sender, EventArgs args)
		{
			try
			{
				ArrayList batchClips = new ArrayList();

				foreach (Clip clip in myClips)
				{
					if (clip.IsOffline)
						batchClips.Add(clip);
				}

				if (0 == batchClips.Count)
					return;

				QueueBatchCapture(batchClips, true);
			}
			catch (Exception e)
			{
				ErrMsg(e);
			}
		}

		private void HandleChangeSelectedClipCaptureDir (object sender, EventArgs e)
		{
			ChangeClipCaptureDir(false);
		}

		private void HandleChangeAllClipCaptureDir (object sender, EventArgs e)
		{
			ChangeClipCaptureDir(true);
		}

		private void ChangeClipCaptureDir (bool fAllClips)
		{
			ArrayList clipItems;
			// The items are copied into a new list, whether that is all items or only the selected
			// ones, before the directory is changed.
			if (fAllClips)
				clipItems = new ArrayList (myClipListView.Items);
			else
				clipItems = new ArrayList (myClipListView.SelectedItems);

			UpdateDirForClipItems(clipItems);
		}

		private void UpdateDirForClipItems (IList clipItems)
		{
			// User picks a new dir
			CaptureDir newCaptureDir;
			// A null result means the user cancelled the browse, and nothing changes.
			BrowseForCaptureDir(out newCaptureDir, null, CapSettings.CaptureDirs);

			if (null == newCaptureDir)
				return;

			// Update
			using (myIgnoreClipEditChanges.Lock())
			{
				foreach (ClipListViewItem item in clipItems)
					item.Clip.Dir = newCaptureDir.ToString();

				RefreshClipLogListView(true);
			}
		}

		private void HandleChangeOfflineClipDir (object sender, EventArgs e)
		{
			ArrayList clipItems = new ArrayList();

			// Make a list of the offline items in the clip list view
			using (myIgnoreClipEditChanges.Lock())
			{
				// The guard taken while gathering offline items is released before
				// UpdateDirForClipItems takes it again.
				foreach (ClipListViewItem item in myClipListView.Items)
				{
					if (item.Clip.IsOffline)
						clipItems.Add(item);
				}
			}

			// Update dir for all items
			UpdateDirForClipItems(clipItems);
		}

		protected void HandleRemoveAllClips (Object sender, EventArgs args)
		{
			myClips.Clear();
			RefreshClipLogListView(false);
		}

		protected void HandleRemoveSelectedClips (Object sender, EventArgs args)
		{
			// Clips are gathered into a separate list before removal, and the list view is
			// refreshed afterwards.
			ArrayList removables = new ArrayList();

			foreach (ClipListViewItem item in myClipListView.SelectedItems)
			{
				removables.Add(item.Clip);
			}

			foreach (Clip clip in removables)
			{
				myClips.Remove(clip);
			}

			RefreshClipLogListView(false);
		}

		protected void HandleRemoveOnlineClips (Object sender, EventArgs args)
		{
			ArrayList removables = new ArrayList();

			// Online clips are collected first because removing from myClips while enumerating it
			// would invalidate the enumerator.
			foreach (Clip clip in myClips)
			{
				if (clip.IsOnline)
					removables.Add(clip);
			}

			foreach (Clip clip in removables)
			{
				myClips.Remove(clip);
			}

			RefreshClipLogListView(false);
		}

		protected void HandleClipListKeyDown (Object sender, KeyEventArgs args)
		{
			Keys key = args.KeyCode;

			if (Keys.Delete != key)
				return;

			// Delete removes the selected clips, the same as the Remove Selected command.
			HandleRemoveSelectedClips(sender, null);
			args.Handled = true;
		}

		protected void HandleClipListContextMenuPopup (Object sender, EventArgs args)
		{
			// The menu is rebuilt on every popup so each item's enabled state reflects the current
			// selection. Edit needs exactly one selected clip, Capture needs at least one, and
			// Remove and Change Capture Directory need any clips in the log.
			myClipListViewContextMenu.MenuItems.Clear();

			MenuItem specificClipsItem;
			int nSelectedItems = myClipListView.SelectedItems.Count;

			specificClipsItem = new MenuItem(LRZ("Edit Clip"),
				new EventHandler(HandleEditSelectedClip));

			specificClipsItem.Enabled = (1 == nSelectedItems);
			myClipListViewContextMenu.MenuItems.Add(specificClipsItem);

			// Init capture items 
			specificClipsItem = new MenuItem(LRZ("Capture"));
			specificClipsItem.Enabled = (nSelectedItems > 0);
			myClipListViewContextMenu.MenuItems.Add(specificClipsItem);
			// The submenu is filled by calling its own popup handler directly, with null event
			// arguments.
			HandleCaptureClipMenuPopup(specificClipsItem, null);

			// Init remove items
			specificClipsItem = new MenuItem(LRZ("Remove"));
			specificClipsItem.Enabled = (myClips.Count > 0);
			myClipListViewContextMenu.MenuItems.Add(specificClipsItem);
			HandleRemoveClipMenuPopup(specificClipsItem, null);

			// Init capture directory items
			specificClipsItem = new MenuItem(LRZ("ChangeCaptureDir"));
			specificClipsItem.Enabled = (myClips.Count > 0);
			myClipListViewContextMenu.MenuItems.Add(specificClipsItem);
			HandleChangeCaptureDirMenuPopup(specificClipsItem, null);
		}
	}
}

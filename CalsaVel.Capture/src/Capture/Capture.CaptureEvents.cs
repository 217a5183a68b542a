/*
 * Reacts to device and capture events for the capture panel. It keeps one current capture clip,
 * and an optional batch worker whose clip becomes that current clip. File, clip, frame-drop and
 * failure events go either to that worker or to the manual-capture logic here. A manual capture
 * runs HandleStartCapture then StartCapture; HandleStopCapture or an error path calls StopCapture,
 * and OnCaptureComplete plus clearing CurrentCaptureClip follow once no temp files are left open.
 * Format events update the preview size, the clip encoding list and the timecode type guess, while
 * deck mode changes update the transport buttons, the shuttle control and a text overlay on the
 * video preview.
 */
namespace CalsaVel.Capture
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Runtime.InteropServices;
	using System.Resources;
	using System.Xml.Serialization;
	using System.Drawing;
	using System.Windows.Forms;
	using CalsaVel.RaldaVo;
	using CalsaVel.RaldaVo.Tools;
	using CalsaVel.RaldaVo.Skins;
	using CalsaVel.RaldaVo.ExternalVideoDevice;

	#endregion


	public abstract partial class Capture : CalsaVel.RaldaVo.Skins.Panel
	{
		#region Statistics

		/// <summary>
		/// Shows the name, size and dropped-frame count of a manual capture clip; it does nothing
		/// during batch capture, with no clip, or when no stat display exists, and updateFileSize
		/// makes the clip re-read its size first.
		/// </summary>
		protected void UpdateCaptureStatDisplay(bool updateFileSize)
		{
			if(!ManualCaptureInProgress)
				return;

			if(null==myCaptureStatDisplay)
				return;

			if(updateFileSize)
				CurrentCaptureClip.UpdateFileSize();

 			double fSize=CurrentCaptureClip.FileSize;

			string fmt;
			// Sizes below 1e9 use the MB format, all others the GB format; for example 750e6 shows
			// as 750 with the MB format and 2.5e9 shows as 2.5 with the GB format.
			if(fSize<1e9)
			{
				fmt="fmtCaptureStatusDisplayMB";
				fSize /= 1e6;
			}
			else
			{
				fmt="fmtCaptureStatusDisplayGB";
				fSize /= 1e9;
			}

			// Format arguments are, in order, short name, scaled size and dropped-frame count, so
			// the resource patterns must use placeholders 0, 1 and 2 in that meaning.
			string txt = string.Format(LRZ(fmt),
				CurrentCaptureClip.ShortName,
				fSize,
				CurrentCaptureClip.DroppedFrameCount);

			myCaptureStatDisplay.Text = StringHelpers.TruncateString(txt, myCaptureStatDisplay);
		}

		/// <summary>
		/// Writes any text whatever the capture state, so the display must already exist;
		/// refreshNow repaints the control at once through Control.Refresh instead of waiting for
		/// the next paint.
		/// </summary>
		protected void	UpdateCaptureStatDisplay(
			string txt,
			bool refreshNow)
		{
			myCaptureStatDisplay.Text = StringHelpers.TruncateString(txt, myCaptureStatDisplay);

			if(refreshNow)
				myCaptureStatDisplay.Refresh();
		}

		#endregion

		#region Video Size Management

		/// <summary>
		/// Only acts when no device is selected, falling back to the default size with square
		/// pixels; with a device, the size comes from HandlePreviewFormatChanged.
		/// </summary>
		protected void RefreshPreviewDisplaySize()
		{
			if(!IsDeviceSelected)
			{
				// Use default settings.

				NativeVideoSizeChanged(DefaultVideoWidth, DefaultVideoHeight, 1.0);
			}
		}

		/// <summary>
		/// Stores the new native size and pixel aspect, and lays out the preview again only if at
		/// least one of the three values differs.
		/// </summary>
		public void NativeVideoSizeChanged(
			int width,
			int height,
			double pixelAspectRatio)
		{
			bool somethingChanged = false;

			if(myNativeVideoWidth!=width)
			{
				myNativeVideoWidth=width;
				somethingChanged = true;
			}

			if(myNativeVideoHeight!=height)
			{
				myNativeVideoHeight=height;
				somethingChanged = true;
			}

			// With aspect simulation off, the ratio is forced to 1.0, so ComputePreviewSize uses
			// the raw pixel width.
			if(!CapSet.SimulateDeviceAspectRatio)
				pixelAspectRatio=1.0;

			if(myNativeVideoAspect!=pixelAspectRatio)
			{
				myNativeVideoAspect=pixelAspectRatio;
				somethingChanged=true;
			}

			if(somethingChanged)
				OnVideoSizeChanged();
		}

		/// <summary>
		/// Fits the preview panel to the native video size. With AutoScalePreview on, it halves the
		/// size until it fits the LeftPanel client area.
		/// </summary>
		protected void OnVideoSizeChanged()
		{
			if(myVideoPanel==null)
				return;

			Size availableSpace = LeftPanel.ClientSize;
			// Resetting to 1 makes each layout start from full size rather than from the previous
			// scale.
			VideoPreviewScaleFactor = 1;
			Size desiredVideoPanelSize = ComputePreviewSize();

			if(AutoScalePreview)
			{
				// Example with square pixels: 1920x1080 into an 800x600 area gives factor 2 at
				// 960x540, which is still too wide, then factor 4 at 480x270, which fits.
				while(desiredVideoPanelSize.Width>availableSpace.Width ||
					desiredVideoPanelSize.Height>availableSpace.Height)
				{
					VideoPreviewScaleFactor *= 2;
					desiredVideoPanelSize = ComputePreviewSize();

					// The check comes after the size is computed, so factor 16 is the largest ever
					// applied even if the preview still does not fit.
					if(8<VideoPreviewScaleFactor)
						break;
				}
			}

			Size videoPanelSize=myVideoPanel.ClientSize;
			// Assigns only on a real change, so a resize event and its layout are not triggered
			// for nothing.
			if(videoPanelSize!=desiredVideoPanelSize)
			{
				myVideoPanel.ClientSize = desiredVideoPanelSize;
			}
		}

		#endregion

		#region Clip Encoding/Timecode Management

		/// <summary>
		/// Takes the first stream that is video, HDV or DV and uses that format's encodings, or
		/// UnknownClipEncodings if there is none.
		/// </summary>
		protected void HandleCaptureFormatChanged(object sender, CaptureFormatChangedEventArgs args)
		{
			myVideoCaptureFormat = null;
			// Reset to Undefined so the next preview format event recomputes the guess and
			// refreshes the timecode.
			mySMPTETypeGuess = SMPTEType.Undefined;

			ClipEncoding[] newEncodings = null;

			foreach(CaptureStreamFormatInfo strfmt in args.StreamFormats)
			{
				if( strfmt.IsVideo ||
					strfmt.IsHDV ||
					strfmt.IsDV)
				{
					myVideoCaptureFormat = strfmt;
					newEncodings = ClipEncoding.EncodingsForFormat(strfmt);
					break;
				}
			}

			if(newEncodings==null)
				newEncodings = ClipEncoding.UnknownClipEncodings;
			
			// Array != compares references, so a newly built array with the same entries still
			// counts as a change and triggers a refresh.
			if(newEncodings!=myClipEncodings)
			{
				myClipEncodings=newEncodings;
				RefreshCurrentEncoding();

				if(IsLoaded)
					RefreshClipEncodingBox();
			}
		}

		/// <summary>
		/// Picks the encoding by the ID saved in CapSet: first an exact match, then the first
		/// similar format, then the first entry of the list. When the device is not loaded, the
		/// encoding is cleared.
		/// </summary>
		protected void RefreshCurrentEncoding()
		{
			if(!IsLoaded)
			{
				SetClipEncoding(null);
				return;
			}

			ClipEncoding newEncoding=null;

			// A null or empty list returns without calling SetClipEncoding, so the previous
			// encoding stays in place.
			if(myClipEncodings==null)
				return;

			if(myClipEncodings.Length==0)
			{
				return;
			}

			string myEncID = CapSet.ClipEncodingID;

			if(!string.IsNullOrEmpty(myEncID))
			{
				foreach(ClipEncoding enc in myClipEncodings)
				{
					if(myEncID==enc.ID)
					{
						newEncoding=enc;
						break;
					}
				}

				// Covers a saved ID that the new device's list lacks, by taking the first encoding
				// that IsSimilarFormat accepts.
				if(newEncoding==null)
				{
					foreach(ClipEncoding enc in myClipEncodings)
					{
						if(enc.IsSimilarFormat(myEncID))
						{
							newEncoding=enc;
							break;
						}
					}
				}
			}

			// Also reached when no ID is saved.
			if(newEncoding==null)
			{
				newEncoding=myClipEncodings[0];
			}

			SetClipEncoding(newEncoding);
		}

		/// <summary>
		/// Ignores the encoding it already has. For a non-null encoding it saves the ID to CapSet.
		/// The controller preferences and the file extension change only when AddEncodingParameters
		/// returns true.
		/// </summary>
		private void SetClipEncoding(ClipEncoding newEncoding)
		{
			if(newEncoding!=myCurrentClipEncoding)
			{
				myCurrentClipEncoding=newEncoding;

				if(myCurrentClipEncoding!=null)
				{
					CapSet.ClipEncodingID = myCurrentClipEncoding.ID;

					CalsaVel.RaldaVo.Message captureHandlerPrefs = new CalsaVel.RaldaVo.Message(1179666527u);

					if(myCurrentClipEncoding.AddEncodingParameters(captureHandlerPrefs))
					{
						// The MPEG level from CapSet is added after the encoding's own parameters.
						captureHandlerPrefs.AddInt32("mpeg-encoding-level", CapSet.MPEGEncodingLevel);
						myController.CaptureHandlerPrefs = captureHandlerPrefs;

						UpdateCaptureFileExtension();
					}
				}
			}
		}

		protected void HandlePreviewFormatChanged(object sender, VideoInfoEventArgs args)
		{
			// The size is updated first; the frame rate is then turned into an SMPTE type only
			// when myCreateTimecode exists, and the timecode is refreshed only when that type
			// changes.
			NativeVideoSizeChanged(args.Width, args.Height, args.PixelAspectRatio);

			if(myCreateTimecode!=null)
			{
				SMPTEType newSMPTETypeGuess = myCreateTimecode.ConvertFrameRateToSMPTEType(args.FrameRate);

				if(mySMPTETypeGuess != newSMPTETypeGuess)
				{
					mySMPTETypeGuess = newSMPTETypeGuess;
					RefreshCurrentTimecode();
				}
			}
		}

		#endregion

		#region Capture

		/// <summary>
		/// The setter ignores the same value; a real change runs OnCurrentCaptureClipChanged.
		/// </summary>
		protected Clip CurrentCaptureClip
		{
			get
			{
				return myCurrentCaptureClip;
			}

			set
			{
				if(value!=myCurrentCaptureClip)
				{
					myCurrentCaptureClip=value;
					OnCurrentCaptureClipChanged();
				}
			}
		}

		/// <summary>
		/// Clips are appended and kept, so HandleCaptureFileEnded can still match a temp file that
		/// belongs to an earlier clip.
		/// </summary>
		public void OnCurrentCaptureClipChanged()
		{
			if(myCurrentCaptureClip!=null)
				myCaptureClipList.Add(myCurrentCaptureClip);

			// Clearing the start time lets the next clip-beginning event set it again for the new
			// clip.
			myCaptureStartTime=null;
			myCaptureStartTimeNeeded=false;

			SetTimecodeField(myDurationDisplay, string.Empty);
		}

		/// <summary>
		/// Setting the worker also sets CurrentCaptureClip to the worker's clip, or to null, which
		/// adds that clip to the list.
		/// </summary>
		public BatchCaptureWorker CurrentBatchCaptureWorker
		{
			get
			{
				return myCurrentBatchCaptureWorker;
			}

			set
			{
				myCurrentBatchCaptureWorker=value;

				if(myCurrentBatchCaptureWorker!=null)
				{
					CurrentCaptureClip=myCurrentBatchCaptureWorker.Clip;
				}
				else
				{
					CurrentCaptureClip=null;
				}
			}
		}

		/// <summary>
		/// CaptureInProgress means any clip, ManualCaptureInProgress means a clip without a worker,
		/// and BatchCaptureInProgress means a worker is set even if its clip is null.
		/// </summary>
		protected bool CaptureInProgress
		{
			get
			{
				return null!=myCurrentCaptureClip;
			}
		}

		protected bool ManualCaptureInProgress
		{
			get
			{
				return myCurrentCaptureClip!=null && null==myCurrentBatchCaptureWorker;
			}
		}

		protected bool BatchCaptureInProgress
		{
			get
			{
				return null!=myCurrentBatchCaptureWorker;
			}
		}

		/// <summary>
		/// Batch capture hands the whole event to the worker. Manual capture records the opened
		/// temp file on the current clip and marks it Capturing unless it was killed.
		/// </summary>
		protected void HandleCaptureFileBeginning(object sender, CalsaVel.RaldaVo.ExternalVideoDevice.CaptureFileEventArgs args)
		{
			if(BatchCaptureInProgress)
			{
				CurrentBatchCaptureWorker.HandleCaptureFileBeginning(sender, args);
				return;
			}
			if(ManualCaptureInProgress)
			{
				// A clip that already has a normalized temp file is not reused: a new clip is
				// built the same way HandleStartCapture builds one, so the new file attaches to
				// that new clip.
				if(CurrentCaptureClip.NormalizedTempFile!=null)
				{
					// Right now, the only way we can get to this code path is if we were able
					// to normalize the TempFile field of a clip. This only happens when we have
					// already captured a single clip that was either killed or had an exception
					// and we then went on to capture again.

					EditNextClip(CurrentCaptureClip, null);

					Clip newClip = CreateClipFromEditFields(false);
					newClip.InitCaptureFields(true);
					AddClipToLog(newClip, false);
					CurrentCaptureClip=newClip;
				}

				// After the block above, this is the new clip if one was just created.
				CurrentCaptureClip.TempFileOpened(args.FileName);

				if(!CurrentCaptureClip.WasKilled)
				{
					CurrentCaptureClip.CaptureStatus = CaptureStatus.Capturing;
				}
			}
		}

		/// <summary>
		/// Manual capture finds the clip owning the closed file among all logged clips, closes that
		/// file, marks the clip Complete unless it was killed, and then decides whether to finish.
		/// </summary>
		protected void HandleCaptureFileEnded(object sender, CalsaVel.RaldaVo.ExternalVideoDevice.CaptureFileEventArgs args)
		{
			if(BatchCaptureInProgress)
			{
				CurrentBatchCaptureWorker.HandleCaptureFileEnded(sender, args);
				return;
			}

			if(ManualCaptureInProgress)
			{
				bool captureCompleted=true;

				try
				{
					// Find the capture clip to which this event applies.

					Clip clip = Clip.FindByTempFile(myCaptureClipList, args.FileName);

					// A file with no matching clip is thrown as an error, which the catch turns
					// into a completed capture.
					if(clip==null)
					{
						CaptureException ex = new CaptureException();
						ex.AdditionalInfo = LRZ("errUnexpected");
						throw ex;
					}

					uint openTempFiles = clip.TempFileClosed(args.FileName);

					if(!clip.WasKilled)
					{
						clip.CaptureStatus=CaptureStatus.Complete;
					}

					// A controller that is capturing again has begun a new capture, so the current
					// clip must not be torn down.
					if(IsControllerCapturing)
					{
						// A new capture has been started.
						captureCompleted = false;
					}
					else
					{
						// Example: a clip with two temp files returns 1 on the first close, so it
						// waits; the second close returns 0, and completion runs.
						if(0<openTempFiles)
						{
							// Do not clean up because we are still waiting for files to be closed.
							captureCompleted=false;
						}
					}
				}
				catch(Exception ex)
				{
					// Errors are attached to the current clip and always end the capture.
					CurrentCaptureClip.AddError(ex);
					captureCompleted=true;
				}
				finally
				{
					// The finally block makes cleanup run after the error path too, with
					// OnCaptureComplete called before the current clip is cleared.
					if(captureCompleted)
					{
						OnCaptureComplete(null);
						CurrentCaptureClip=null;
					}
				}
			}
		}

		/// <summary>
		/// For any capture, stores the actual in point; a valid timecode becomes the start time,
		/// otherwise CheckCaptureStartTime(true) is called. The batch worker is notified
		/// afterwards.
		/// </summary>
		protected void HandleCaptureClipBeginning(object sender, CaptureClipEventArgs args)
		{
			if(CaptureInProgress)
			{
				CurrentCaptureClip.ActualIn = args.TCIn;

				if(TimecodeIsValid(CurrentCaptureClip.ActualIn))
				{
					myCaptureStartTime=CurrentCaptureClip.ActualIn;
				}
				else
				{
					CheckCaptureStartTime(true);
				}
			}

			if(BatchCaptureInProgress)
			{
				CurrentBatchCaptureWorker.HandleCaptureClipBeginning(sender, args);
			}
		}

		/// <summary>
		/// Stores the out point and updates the timecode display before the batch worker is
		/// notified.
		/// </summary>
		protected void HandleCaptureClipEnded(object sender, CaptureClipEventArgs args)
		{
			if(CaptureInProgress)
			{
				CurrentCaptureClip.ActualOut = args.TCOut;
				UpdateTimecodeDisplay();
			}

			if(BatchCaptureInProgress)
			{
				CurrentBatchCaptureWorker.HandleCaptureClipEnded(sender, args);
			}
		}

		protected void HandleCaptureFrameDropped(object sender, FrameCountEventArgs args)
		{
			if(CaptureInProgress)
			{
				// The event's count replaces the stored value rather than being added to it.
				CurrentCaptureClip.DroppedFrameCount=args.FrameCount;
			}

			if(BatchCaptureInProgress)
			{
				CurrentBatchCaptureWorker.HandleCaptureFrameDropped(sender, args);
				return;
			}

			if(ManualCaptureInProgress)
			{
				// Only manual capture can fail on dropped frames; batch capture returns above
				// after delegating.
				if(CapSet.FailCaptureOnDroppedFrames)
				{
					CurrentCaptureClip.AddError(new CaptureException(LRZ("Dropped frame detected.")));

					// StopCapture moves the deck only when sender is non-null.
					StopCapture(sender, StopCaptureFlags.Error);
				}
			}
		}

		/// <summary>
		/// Batch failures go to the worker; manual failures are recorded on the clip and stop the
		/// capture with the Error flag.
		/// </summary>
		protected void HandleCaptureFailed(object sender, CaptureErrorEventArgs args)
		{
			if(BatchCaptureInProgress)
			{
				CurrentBatchCaptureWorker.HandleCaptureFailed(sender, args);
				return;
			}
			if(ManualCaptureInProgress)
			{
				CurrentCaptureClip.AddError(new CaptureException(args));

				StopCapture(sender, StopCaptureFlags.Error);
			}
		}

		public void CaptureDataRateChanged([ In ] long bitRate) 
		{ 
			myCaptureDataRate = bitRate; 
		}

		/// <summary>
		/// Width is scaled by pixel aspect and rounded, then both sides are divided by the scale
		/// factor; for example 704x480 at aspect 1.2 gives 845, so factor 2 yields 422x240 by
		/// integer division.
		/// </summary>
		protected Size ComputePreviewSize()
		{
			int fixedWidth=(int)(myNativeVideoWidth*myNativeVideoAspect+0.5);

			return new Size(fixedWidth/VideoPreviewScaleFactor, myNativeVideoHeight/VideoPreviewScaleFactor);
		}

		protected void HandleLeftPanelResized(object sender, EventArgs args)
		{
			OnVideoSizeChanged();
		}

		#endregion

		#region Device and Transport Controls

		/// <summary>
		/// The button is disabled whenever no device is selected or the device is unavailable,
		/// whatever the argument says.
		/// </summary>
		protected void RefreshReconnectControls(bool enabled)
		{
			if(!IsDeviceSelected || !IsDeviceAvailable)
				enabled=false;

			myReconnectToCurrentDeviceToolBarButton.Enabled=enabled;
		}

		public DeckMode CurrentDeckMode
		{
			get { return myCurrentDeckMode; }
		}

		/// <summary>
		/// During capture the mode is Record without asking the deck. Otherwise the deck is asked
		/// only when deck control is on, and the (DeckMode)(-1) value stays if the deck is not
		/// asked or GetMode throws.
		/// </summary>
		protected void RefreshDeckMode(bool captureInProgress)
		{
			DeckMode mode=(DeckMode)(-1);

			if(captureInProgress)
			{
				mode=DeckMode.Record;
			}
			else if(IsDeckControlEnabled)
			{
				try
				{
					myDeckControl.GetMode(ref mode);
				}
				catch {}
			}

			SetDeckMode(mode);
		}

		protected void RefreshDeckMode()
		{
			// A controller that is capturing counts as capture even when no clip is set.
			RefreshDeckMode(CaptureInProgress || IsControllerCapturing);
		}

		protected void HandleDeckModeChanged(object sender, DeckModeEventArgs args)
		{
			// Events for no device, or for a device other than the selected one, are ignored.
			if(mySelectedDevice == null)
				return;

			if(mySelectedDevice.DeviceID != args.DeviceID)
				return;
			
			SetDeckMode(args.DeckMode);
		}

		/// <summary>
		/// In batch capture, Stop resets the worker's CueCounter, and while the controller captures
		/// outside a clip cue the mode shown is forced to Record.
		/// </summary>
		protected void SetDeckMode(DeckMode mode)
		{
			if(BatchCaptureInProgress)
			{
				if(DeckMode.Stop==mode)
				{
					CurrentBatchCaptureWorker.CueCounter=0;
				}

				if( !CurrentBatchCaptureWorker.IsInClipCaptureCue &&
					IsControllerCapturing)
				{
					mode=DeckMode.Record;
				}
			}

			ShuttleRate rate = GetShuttleRate(mode);
			System.Windows.Forms.ToolBarButton mapButton = TransportButtonForDeckMode(mode, rate);

			// Buttons and the shuttle are updated only while the panel is active, under
			// myIgnoreTransportChanges. The mode is stored and the preview message refreshed in
			// every case.
			if(IsActive)
			{
				using(myIgnoreTransportChanges.Lock())
				{
					UnpushTransportButtons(mapButton);

					if(mapButton!=null)
						mapButton.Pushed = true;

					if(myShuttleControl.Value!=(int)rate)
						myShuttleControl.Value=(int)rate;
				}
			}

			if(mode!=myCurrentDeckMode)
			{
				myCurrentDeckMode=mode;
			}

			RefreshPreviewPanelMsg();
		}

		/// <summary>
		/// Only toggle buttons are released; a null exceptThisOne releases all of them.
		/// </summary>
		protected void UnpushTransportButtons(System.Windows.Forms.ToolBarButton exceptThisOne)
		{
			foreach(System.Windows.Forms.ToolBarButton button in myTransportToolBar.Buttons)
			{
				if(!object.ReferenceEquals(button, exceptThisOne))
				{
					if(button.Style==ToolBarButtonStyle.ToggleButton)
					{
						button.Pushed=false;
					}
				}
			}
		}

		protected System.Windows.Forms.ToolBarButton TransportButtonForDeckMode(DeckMode mode, ShuttleRate rate)
		{
			switch(mode)
			{
				case DeckMode.Pause:    return myPauseButton;
				case DeckMode.Stop:     return myStopButton;
				case DeckMode.Play:     return myPlayButton;
				case DeckMode.FFwd:     return myFFwdButton;
				case DeckMode.FRev:     return myFRevButton;
				case DeckMode.FwdStep:  return myStepFwdButton;
				case DeckMode.RevStep:  return myStepRevButton;
				case DeckMode.Record:   return myRecordButton;

				// Shuttle-type modes map by rate: Max to fast forward, Min to fast reverse, and
				// any other rate to no button.
				case DeckMode.Cue:
				case DeckMode.Review:
				case DeckMode.Jog:
				case DeckMode.Var:

					if(ShuttleRate.Max==rate)
					{
						return myFFwdButton;
					}
					else if(ShuttleRate.Min==rate)
					{
						return myFRevButton;
					}
					else
					{	
						return null;
					}

				default:
					return null;
			}
		}

		/// <summary>
		/// Without deck control the rate is always Step. Play maps to Play. Cue, Review, Jog and
		/// Var ask the deck and keep Step if the call fails. Every other mode falls through to
		/// Step.
		/// </summary>
		protected ShuttleRate GetShuttleRate(DeckMode mode)
		{
			if(IsDeckControlEnabled)
			{
				switch(mode)
				{
					default:
					case DeckMode.Unknown:
					case DeckMode.Record:
					case DeckMode.Stop:
						// Fall through to return 0
						break;

					case DeckMode.Play:
						return ShuttleRate.Play;

					case DeckMode.Cue:
					case DeckMode.Review:
					case DeckMode.Jog:
					case DeckMode.Var:
						ShuttleRate rate = ShuttleRate.Step;
						try
						{
							myDeckControl.GetRate(ref rate);
						}
						catch {}
						return rate;
				}
			}

			return ShuttleRate.Step;
		}

		/// <summary>
		/// The first matching condition picks the message. For a loaded device, Stop, FFwd and FRev
		/// show a message only when the matching show-video setting is off. If nothing was picked,
		/// an unavailable preview may still supply one, and null removes the overlay.
		/// </summary>
		protected void RefreshPreviewPanelMsg()
		{
			string msgID=null;

			if(!IsDeviceSelected)
			{
				msgID="msgNoDevice";
			}
			else if(!IsDeviceAvailable)
			{
				msgID="msgDeviceNotAvailable";
			}
			else if(DeviceState.Unloaded==myCurrentDeviceState)
			{
				msgID="msgNotLoaded";
			}
			else if(IsLoading)
			{
				msgID="msgLoading";
			}
			else if(!IsLoaded)
			{
				msgID="msgDeviceError";
			}
			else if(DeckMode.Stop==myCurrentDeckMode)
			{
				if(!CapSet.ShowVideoOnStop)
				{
					msgID="msgStop";
				}
			}
			else if(DeckMode.FFwd==myCurrentDeckMode)
			{
				if(!CapSet.ShowVideoOnFastMotion)
				{
					msgID="msgFFwd";
				}
			}
			else if(DeckMode.FRev==myCurrentDeckMode)
			{
				if(!CapSet.ShowVideoOnFastMotion)
				{
					msgID="msgRwnd";
				}
			}

			if(msgID==null)
			{
				if(myVideoPreviewUnavailable)
					msgID="msgPreviewUnavailable";
			}

			SetPreviewPanelMsg(msgID);
		}

		protected System.Windows.Forms.Label PreviewMsgLabel
		{
			get
			{
				if(myPreviewMsgLabel==null)
				{
					myPreviewMsgLabel = new System.Windows.Forms.Label();
					((Control)myPreviewMsgLabel).Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					myPreviewMsgLabel.ForeColor=Color.White;
					myPreviewMsgLabel.TextAlign=ContentAlignment.MiddleCenter;
					((Control)myPreviewMsgLabel).Resize += new EventHandler(HandlePreviewMsgLabelResize);
				}

				return myPreviewMsgLabel;
			}
		}

		/// <summary>
		/// Returns early for an unchanged ID or a missing panel. The ID is stored only after the
		/// panel check, so a call made before the panel exists is retried next time. Null clears
		/// the panel's controls, and an empty ID shows the label with no text.
		/// </summary>
		protected void SetPreviewPanelMsg(string msgID)
		{
			if(msgID==myVideoPanelMsgID)
				return;

			if(myVideoPanel==null)
				return;

			myVideoPanelMsgID = msgID;

			if(myVideoPanelMsgID==null)
			{
				myVideoPanel.Controls.Clear();
				return;
			}

			string txt=string.Empty;
			if(string.Empty!=myVideoPanelMsgID)
			{
				txt = LRZ(myVideoPanelMsgID);
			}

			System.Windows.Forms.Label label = PreviewMsgLabel;

			// The label is added, sized to the panel, only when the panel holds no controls; its
			// anchors keep it sized afterwards.
			if(myVideoPanel.Controls.Count==0)
			{
				label.Bounds=myVideoPanel.ClientRectangle;
				myVideoPanel.Controls.Add(label);
			}

			label.Text=txt;

			// Called directly so the font is fitted even when the label size did not change.
			HandlePreviewMsgLabelResize(null, null);
		}

		/// <summary>
		/// Tries bold underlined sizes 32, 28, 24, 20, 16 and 12, and keeps the first whose
		/// measured width is less than the label width; if none fits, the 12-point font is used.
		/// Empty text leaves the font as it is.
		/// </summary>
		protected void HandlePreviewMsgLabelResize(object sender, EventArgs args)
		{
			string msg = myPreviewMsgLabel.Text;

			if(string.IsNullOrEmpty(msg))
				return;

			Font originalFont = myPreviewMsgLabel.Font;
			Font actualFont = originalFont;

			float fontSize=32;
			float	labelWidth=myPreviewMsgLabel.Width;

			using(Graphics graphics=myPreviewMsgLabel.CreateGraphics())
			{
				while(fontSize >= 12)
				{
					actualFont = new System.Drawing.Font(originalFont.FontFamily, fontSize, FontStyle.Bold | FontStyle.Underline);

					SizeF size = graphics.MeasureString(msg, actualFont);

					if(size.Width < labelWidth)
						break;

					fontSize -= 4;
				}
			}

			myPreviewMsgLabel.Font = actualFont;

		}

		/// <summary>
		/// Rebuilds the device menu each time the main menu opens.
		/// </summary>
		protected void HandleMainMenuPopup(object sender, EventArgs args)
		{
			if(myDeviceMenu!=null)
			{
				HandleDeviceMenuPopup(myDeviceMenu, args);
			}
		}

		/// <summary>
		/// Clears the menu and adds a single Device item, which HandleDeviceMenuPopup then fills.
		/// </summary>
		protected void HandlePrefsMenuPopup(object sender, EventArgs args)
		{
			if(!(sender is Menu))
				return;

			Menu menu=sender as Menu;
			menu.MenuItems.Clear();

			MenuItem item = new MenuItem(LRZ("Device"));
			menu.MenuItems.Add(item);
			HandleDeviceMenuPopup(item, args);
		}

		/// <summary>
		/// Rebuilds the menu as a None item, one item per capture-capable device, sub-items for
		/// super devices, a separator and a reconnect item. A device item is checked when its ID
		/// matches the selection, and a sub-item only when its parent is checked and it equals the
		/// device's current SubDevice.
		/// </summary>
		protected void HandleDeviceMenuPopup(object sender, EventArgs args)
		{
			if(!(sender is Menu))
				return;

			Menu menu=sender as Menu;
			menu.MenuItems.Clear();

			EventHandler eventHandler = new EventHandler(HandleSelectInputDevice);

			// The None item carries no device and is checked when no device is selected.
			DeviceMenuItem mnuNone = new DeviceMenuItem(null, null);
			mnuNone.Text=LRZ("DeviceNone");
			mnuNone.Click+=eventHandler;
			if(null==mySelectedDevice)
				mnuNone.Checked=true;
			menu.MenuItems.Add(mnuNone);

			foreach(DeviceInfo info in ((VideoDeviceCategory)myController).Devices)
			{
				if(info.SupportsCapture)
				{
					DeviceMenuItem parentItem = new DeviceMenuItem(info, null);
					parentItem.Click+=eventHandler;
					if( mySelectedDevice!=null &&
						mySelectedDevice.DeviceID==info.DeviceID)
					{
						parentItem.Checked=true;
					}
					menu.MenuItems.Add(parentItem);

					if(info.IsSuperDevice)
					{
						SubDeviceInfo selectedSubDevice = info.SubDevice;

						foreach(SubDeviceInfo subInfo in info.SubDevices)
						{
							DeviceMenuItem item = new DeviceMenuItem(info, subInfo);
							item.Click+=eventHandler;
							if( selectedSubDevice!=null &&
								parentItem.Checked &&
								subInfo.Equals(selectedSubDevice))
							{
								item.Checked=true;
							}
							parentItem.MenuItems.Add(item);
						}
					}
				}
			}

			// Reconnect feature

			menu.MenuItems.Add(new MenuItem("-"));

			MenuItem connectItem = new MenuItem(LRZ("Reconnect To Current Device"), new EventHandler(HandleReconnectToCurrentDevice));
			if(!IsDeviceSelected || !IsDeviceAvailable)
				connectItem.Enabled=false;
			menu.MenuItems.Add(connectItem);
		}

		/// <summary>
		/// Stores the chosen device and sub-device and queues a DeviceSelecter on myProgMan;
		/// nothing happens when myProgMan is null.
		/// </summary>
		protected void HandleSelectInputDevice(object sender, EventArgs args)
		{
			if(myProgMan!=null)
			{
				if(!(sender is DeviceMenuItem))
					return;

				DeviceMenuItem menuItem = sender as DeviceMenuItem;

				mySelectedDevice = menuItem.Device;
				mySelectedSubDevice = menuItem.SubDevice;

				DeviceSelecter worker = new DeviceSelecter(this);
				myProgMan.QueueWorker(worker);
			}
		}

		#endregion

		#region Capture Start/Stop

		/// <summary>
		/// Refuses while not loaded or already capturing. Otherwise it builds and logs a clip,
		/// makes it current, signals the beginning and starts the controller.
		/// </summary>
		protected void HandleStartCapture(object sender, EventArgs args)
		{
			try
			{
				if(!IsLoaded || CaptureInProgress)
					return;

				GetProjectCaptureDir(true);

				Clip newClip = CreateClipFromEditFields(false);

				// This check runs before the clip becomes current, so a missing directory reaches
				// the catch with no clip and is shown through ErrMsg.
				if(!Directory.Exists(newClip.Dir))
				{
					CaptureException ex = new CaptureException();
					ex.AdditionalInfo = string.Format(LRZ("FmtCaptureDirDoesNotExist"),
						newClip.Dir,
						newClip.ShortName);
					throw ex;
				}

				newClip.InitCaptureFields(true);

				AddClipToLog(newClip, false);
				CurrentCaptureClip=newClip;

				OnCaptureBeginning();

				StartCapture(null, null);
			}
			catch(Exception ex)
			{
				// Errors go to the clip when there is one, otherwise to a message box; completion
				// and clearing run either way.
				bool showError=false;

				if(CurrentCaptureClip!=null)
					CurrentCaptureClip.AddError(ex);
				else
					showError=true;

				OnCaptureComplete(null);
				CurrentCaptureClip = null;

				if(showError)
					ErrMsg(ex);
			}
		}

		protected void HandleRecordButtonClick(object sender, EventArgs args)
		{
			// Record acts as a toggle: it stops a manual capture, starts one otherwise, and does
			// nothing during batch capture.
			if(BatchCaptureInProgress)
				return;

			if(ManualCaptureInProgress)
			{
				HandleStopCapture(sender, args);
				return;
			}
			else
			{
				HandleStartCapture(sender, args);
				return;
			}
		}

		protected void HandleStopCapture(object sender, EventArgs args)
		{
			if(!ManualCaptureInProgress)
				return;

			bool captureDone=false;

			try
			{
				StopCapture(sender, StopCaptureFlags.None);

				// Cleanup happens here only when no clip has open temp files; otherwise
				// HandleCaptureFileEnded finishes once the last file closes.
				if(0==Clip.CountOpenTempFiles(myCaptureClipList))
				{
					captureDone=true;
				}
			}
			catch(Exception ex)
			{
				captureDone=true;
				CurrentCaptureClip.AddError(ex);
			}
			finally
			{
				if(captureDone)
				{
					OnCaptureComplete(null);
					CurrentCaptureClip = null;
				}
			}
		}

		/// <summary>
		/// Puts the deck into Play if it is not already playing, starts the controller with the
		/// clip's metadata and optional in and out timecodes, locks modification, and shows Record.
		/// </summary>
		public void StartCapture(ISMPTETimecode tcIn, ISMPTETimecode tcOut)
		{
			DeckMode origDeckMode=(DeckMode)(-1);

			try
			{
				string tempName = LRZ("CaptureTemp");
				string dirName = CurrentCaptureClip.Dir;
				string tapeId = CurrentCaptureClip.TapeName;
				string noteText = CurrentCaptureClip.Comment;
				string rating = CurrentCaptureClip.Rating;

				if(IsDeckControlEnabled)
				{
					myDeckControl.GetMode(ref origDeckMode);

					if(DeckMode.Play!=origDeckMode)
					{
						using(myIgnoreTransportChanges.Lock())
						{
							try
							{
								myDeckControl.Play();
							}
							catch {}
						}
					}
				}

				myController.StartCapture(dirName, tempName, tapeId, noteText, rating, tcIn, tcOut);

				((VideoDeviceCategory)myController).LockModify();

				// Example: a deck that was paused before the start pauses again when the capture
				// stops; from any other mode it is stopped.
				myPauseOnCaptureStop=DeckMode.Pause==origDeckMode;
				SetDeckMode(DeckMode.Record);
			}
			catch(Exception base_ex)
			{
				// On failure, a deck that was stopped is stopped again, and one that was neither
				// stopped nor playing is paused. This includes the -1 value left when GetMode was
				// never reached. The cause is rethrown inside a CaptureException.
				if(null!=myDeckControl)
				{
					if(DeckMode.Stop==origDeckMode)
					{
						try
						{
							myDeckControl.Stop();
						}
						catch {}
					}
					else if(DeckMode.Play!=origDeckMode)
					{
						try
						{
							myDeckControl.Pause();
						}
						catch {}
					}
				}

				CaptureException ex = new CaptureException();
				ex.AdditionalInfo = LRZ("ExFailStartCapture");
				ex.AddErrorDetails(base_ex.Message);

				throw ex;
			}
		}

		/// <summary>
		/// Marks the clip Finishing unless it is done, releases the modify lock taken in
		/// StartCapture, and stops the controller. With a sender and deck control it also pauses or
		/// stops the deck, then clears the pause flag.
		/// </summary>
		public void StopCapture(object sender, StopCaptureFlags flags)
		{
			if(!CurrentCaptureClip.IsDone)
				CurrentCaptureClip.CaptureStatus=CaptureStatus.Finishing;

			((VideoDeviceCategory)myController).UnlockModify();

			myController.StopCapture(flags);

			if(sender!=null && IsDeckControlEnabled)
			{
				if(myPauseOnCaptureStop)
				{
					try
					{
						myDeckControl.Pause();
					}
					catch {}
				}
				else
				{
					try
					{
						myDeckControl.Stop();
					}
					catch{}
				}
			}

			myPauseOnCaptureStop=false;
		}

		protected string DoSaveCaptureFileDialog(string clipName, string tempName)
		{
			SaveFocus();

			int filterIndex=0;
			string extension = Path.GetExtension(tempName);
			// The clip name takes the temp file's extension, which also builds the filter text;
			// filterIndex starts at 0 and is not returned to the caller.
			clipName = Path.ChangeExtension(clipName, extension);

			string fileName = ShowCreateFileDlg(LRZ("Save Capture File"),
				string.Format(LRZ("fmtVideoFiles"), extension, extension),
				clipName,
				ref filterIndex);

			return fileName;
		}

		#endregion
	}
}

using System;
using System.Threading;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture
{
	/// <summary>
	/// One clip of a batch capture, run by the host's progress manager. The first task of a batch
	/// shows the shared status dialog and puts the panel in capture mode; each task cues the deck
	/// PrerollSeconds before In, captures In..Out (retrying while AttemptsRemaining lasts) and
	/// decides the clip's status; the last task finishes the capture (rename, pool, errors). The
	/// panel forwards the controller's capture events to the current task.
	/// </summary>
	public class BatchCaptureWorker : IProgressManagerWorker
	{
		protected Capture myApp;
		protected CaptureController myController;
		protected IProgressManagerCallback myProgressCallback;
		private readonly ManualResetEvent myCaptureEnded = new ManualResetEvent(false);
		private bool myCanceled;
		private bool myStopped;
		private bool mySkipped;

		public readonly Clip Clip;
		public string ProgressText = String.Empty;
		public BatchCaptureDialog StatusDialog;
		public bool NeedsBatchBeginning;
		public bool NeedsBatchEnded;
		public int TaskIndex;
		public int LastTaskIndex;
		public bool FailOnDroppedFrames;
		public bool FailOnInaccurateFrames;
		public bool AbortBatchOnFailure;
		public int AttemptsRemaining = 1;
		public uint PrerollSeconds;
		/// <summary>Cue commands sent for this clip; the panel resets it when the deck stops.</summary>
		public int CueCounter;
		/// <summary>True while the deck is being cued to the clip's preroll point.</summary>
		public bool IsInClipCaptureCue;
		/// <summary>Longest wait for a capture to end beyond the clip's own length.</summary>
		public int CaptureTimeoutMilliseconds = 30000;

		public BatchCaptureWorker(Capture app, CaptureController controller, Clip clip)
		{
			myApp = app;
			myController = controller;
			Clip = clip;
		}

		#region IProgressManagerWorker

		public void GetProgmanWorkerFlags(out ProgmanWorkerFlags flags)
		{
			flags = ProgmanWorkerFlags.UntimedWork | ProgmanWorkerFlags.RunOnCaptureThread;
		}

		public void SetCallback(IProgressManagerCallback callback)
		{
			myProgressCallback = callback;
		}

		public void GetProgressText(out string text)
		{
			text = ProgressText;
		}

		public int GetStatusDlog(IntPtr hwndOwner, out IntPtr hwndStatusDlog)
		{
			hwndStatusDlog = (StatusDialog != null && StatusDialog.IsHandleCreated) ? StatusDialog.Handle : IntPtr.Zero;
			return WinError.S_OK;
		}

		public void StatusBegin()
		{
			OnGui(delegate
			{
				if (NeedsBatchBeginning && StatusDialog != null)
				{
					StatusDialog.Worker = this;
					StatusDialog.Show(myApp.GetParentWindow());
				}
				mySkipped = StatusDialog != null && StatusDialog.Aborted;
				if (StatusDialog != null)
					StatusDialog.Worker = this;
				myApp.CurrentBatchCaptureWorker = this;
				if (NeedsBatchBeginning)
					myApp.OnCaptureBeginning();
				StatusUpdate();
			});
		}

		/// <summary>
		/// Runs on the progress manager's thread; deck and controller calls go to the panel's thread.
		/// </summary>
		public int DoWork()
		{
			if (mySkipped)
			{
				OnGui(delegate { Clip.CaptureStatus = CaptureStatus.Canceled; });
				return 0;
			}
			while (true)
			{
				myCaptureEnded.Reset();
				bool started = false;
				OnGui(delegate { started = CueAndStart(); });
				if (started)
				{
					ISMPTETimecode length = Clip.Length;
					long nanos = (length != null) ? length.ConvertToTime() : 0;
					int wait = (int)(nanos / 10000) + (int)PrerollSeconds * 1000 + CaptureTimeoutMilliseconds;
					if (!myCaptureEnded.WaitOne(wait))
						OnGui(delegate { Clip.AddError(new CaptureException(RC.LRZ("errCaptureExpired"))); StopCapture(StopCaptureFlags.Error); });
				}
				bool retry = false;
				OnGui(delegate { retry = FinishAttempt(); });
				if (!retry)
					break;
			}
			return 0;
		}

		public int DoGuiCompletion(bool wasCanceled)
		{
			OnGui(delegate
			{
				if (!Clip.Succeeded && AbortBatchOnFailure && StatusDialog != null)
					StatusDialog.Aborted = true;
				if (!NeedsBatchEnded)
					return;
				myApp.StopDeck();
				myApp.OnCaptureComplete(StatusDialog);
				myApp.CurrentBatchCaptureWorker = null;
				if (StatusDialog != null)
				{
					StatusDialog.Worker = null;
					StatusDialog.Close();
				}
			});
			return 0;
		}

		public void StatusUpdate()
		{
			if (StatusDialog != null && !StatusDialog.IsDisposed)
				StatusDialog.SetProgress(ProgressText, TaskIndex, LastTaskIndex);
		}

		public void StatusEnd(bool wasCanceled)
		{
		}

		public int ShouldKillStatusDlog()
		{
			return NeedsBatchEnded ? 1 : 0;
		}

		#endregion

		/// <summary>
		/// Cues the deck to the preroll point and starts the capture of In..Out. A failure is
		/// recorded on the clip and ends the attempt.
		/// </summary>
		protected bool CueAndStart()
		{
			myStopped = false;
			Clip.InitCaptureFields(true);
			try
			{
				IsInClipCaptureCue = true;
				++CueCounter;
				IEditSMPTETimecode preroll = myController.CreateEditTimecode(Clip.In);
				if (preroll.ConvertToTime() > (long)PrerollSeconds * 10000000L)
					preroll.SubtractSeconds((int)PrerollSeconds);
				else
					preroll.UpdateWithFrameCount(0);
				if (!myApp.SeekTimecode(myController.CreateTimecode(preroll as ISMPTETimecode)))
					throw new CaptureException(RC.LRZ("errNoDeviceControl"));
				IsInClipCaptureCue = false;
				myApp.StartCapture(Clip.In, Clip.Out);
				return true;
			}
			catch (Exception e)
			{
				IsInClipCaptureCue = false;
				Clip.AddError(e);
				return false;
			}
		}

		/// <summary>
		/// Sets the clip's status after an attempt. Returns true when it is to be captured again.
		/// </summary>
		protected bool FinishAttempt()
		{
			if (!myStopped && myController.IsCapturing)
				StopCapture(StopCaptureFlags.Error);
			else if (!myStopped)
				((VideoDeviceCategory)myController).UnlockModify();

			if (myCanceled || Clip.WasKilled)
			{
				Clip.CaptureStatus = CaptureStatus.Canceled;
				return false;
			}
			if (!Clip.HasErrors && FailOnDroppedFrames && Clip.DroppedFrameCount > 0)
				Clip.AddError(new CaptureException(RC.LRZ("Dropped frame detected.")));
			if (!Clip.HasErrors && FailOnInaccurateFrames && !IsAccurate(Clip.In, Clip.ActualIn))
				Clip.AddError(new CaptureException(RC.LRZ("errUnexpected")));
			if (!Clip.HasErrors && Clip.NormalizedTempFile != null)
			{
				Clip.CaptureStatus = CaptureStatus.Complete;
				return false;
			}
			if (--AttemptsRemaining > 0)
			{
				Clip.DeleteTempFiles();
				return true;
			}
			Clip.CaptureStatus = CaptureStatus.Failed;
			return false;
		}

		private static bool IsAccurate(ISMPTETimecode wanted, ISMPTETimecode actual)
		{
			return actual == null || wanted == null || 0 == wanted.Compare(actual);
		}

		private void StopCapture(StopCaptureFlags flags)
		{
			if (myStopped)
				return;
			myStopped = true;
			try
			{
				myApp.StopCapture(null, flags);
			}
			catch (Exception e)
			{
				Clip.AddError(e);
				myCaptureEnded.Set();
			}
		}

		/// <summary>
		/// Cancels the running clip and the rest of the batch.
		/// </summary>
		public void ProgressBatchCapture()
		{
			myCanceled = true;
			if (StatusDialog != null)
				StatusDialog.Aborted = true;
			if (myController.IsCapturing)
				StopCapture(StopCaptureFlags.None);
			else
				myCaptureEnded.Set();
		}

		#region Capture events (forwarded by the panel)

		public void HandleCaptureFileBeginning(object sender, CaptureFileEventArgs args)
		{
			Clip.TempFileOpened(args.FileName);
			if (!Clip.WasKilled)
				Clip.CaptureStatus = CaptureStatus.Capturing;
		}

		public void HandleCaptureFileEnded(object sender, CaptureFileEventArgs args)
		{
			if (0 == Clip.TempFileClosed(args.FileName))
				myCaptureEnded.Set();
		}

		public void HandleCaptureClipBeginning(object sender, CaptureClipEventArgs args)
		{
			StatusUpdate();
		}

		public void HandleCaptureClipEnded(object sender, CaptureClipEventArgs args)
		{
			StatusUpdate();
		}

		public void HandleCaptureFrameDropped(object sender, FrameCountEventArgs args)
		{
			if (FailOnDroppedFrames)
			{
				Clip.AddError(new CaptureException(RC.LRZ("Dropped frame detected.")));
				StopCapture(StopCaptureFlags.Error);
			}
		}

		public void HandleCaptureFailed(object sender, CaptureErrorEventArgs args)
		{
			Clip.AddError(new CaptureException(args));
			StopCapture(StopCaptureFlags.Error);
			if (0 == Clip.OpenTempFileCount)
				myCaptureEnded.Set();
		}

		#endregion

		private void OnGui(MethodInvoker call)
		{
			if (myApp.IsHandleCreated && myApp.InvokeRequired)
				myApp.Invoke(call);
			else
				call();
		}
	}

	/// <summary>
	/// The batch capture's status window: which clip of how many, and a Cancel button that stops
	/// the batch.
	/// </summary>
	public class BatchCaptureDialog : Form
	{
		private readonly System.Windows.Forms.Label myText = new System.Windows.Forms.Label();
		private readonly ProgressBar myProgress = new ProgressBar();
		private readonly System.Windows.Forms.Button myCancel = new System.Windows.Forms.Button();

		public BatchCaptureWorker Worker;
		public bool Aborted;

		public BatchCaptureDialog()
		{
			Text = RC.LRZ("Capture Clips");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 110);
			myText.SetBounds(12, 12, 336, 32);
			myProgress.SetBounds(12, 48, 336, 16);
			myCancel.Text = RC.LRZ("Cancel");
			myCancel.SetBounds(273, 76, 75, 24);
			myCancel.Click += HandleCancel;
			Controls.AddRange(new Control[] { myText, myProgress, myCancel });
		}

		public string ProgressText
		{
			get { return myText.Text; }
		}

		public void SetProgress(string text, int taskIndex, int lastTaskIndex)
		{
			myText.Text = text;
			myProgress.Maximum = lastTaskIndex + 1;
			myProgress.Value = Math.Min(taskIndex + 1, myProgress.Maximum);
		}

		private void HandleCancel(object sender, EventArgs args)
		{
			Aborted = true;
			if (Worker != null)
			{
				Worker.Clip.CaptureStatus = CaptureStatus.Canceled;
				Worker.ProgressBatchCapture();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Closing by the user cancels; the last task closes it when the batch is over.
			if (Worker != null && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				HandleCancel(this, EventArgs.Empty);
			}
			base.OnFormClosing(e);
		}
	}

	/// <summary>
	/// Asks whether a clip whose file already exists is to be captured again: Yes (replace), No
	/// (skip it), Ignore (replace this and the rest without asking), Cancel (the whole batch).
	/// </summary>
	public class ReplaceClipDialog : Form
	{
		public ReplaceClipDialog(Clip clip)
		{
			Text = RC.LRZ("Capture Clips");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 110);
			System.Windows.Forms.Label text = new System.Windows.Forms.Label();
			text.Text = String.Format(RC.LRZ("prmpReplaceClip"), clip.FilePath);
			text.SetBounds(12, 12, 396, 52);
			Controls.Add(text);
			string[] labels = { "Yes", "No", "Yes to All", "Cancel" };
			DialogResult[] results = { DialogResult.Yes, DialogResult.No, DialogResult.Ignore, DialogResult.Cancel };
			for (int i = 0; i < labels.Length; ++i)
			{
				System.Windows.Forms.Button button = new System.Windows.Forms.Button();
				button.Text = RC.LRZ(labels[i]);
				button.DialogResult = results[i];
				button.SetBounds(12 + i * 100, 76, 90, 24);
				Controls.Add(button);
			}
			CancelButton = (IButtonControl)Controls[Controls.Count - 1];
		}
	}
}

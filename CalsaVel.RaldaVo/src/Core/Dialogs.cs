/*
 * Puts the application's own button, icon and result enums onto the standard WinForms message box,
 * and supplies a modal dialog that shows a WorkerBase's progress. The dialog subscribes to the
 * worker's Progress and Complete events in its constructor. It starts the worker from OnShown if
 * nothing else has started it. When Complete arrives, it records whether the run was canceled and
 * closes. The myCompleted and myCanceled fields carry a completion that arrives before the form is
 * visible over to OnShown, which then closes the form straight away.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.Dialogs
{
	public enum MessageBoxCustomButtons
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel,
	}

	public enum MessageBoxCustomIcon
	{
		None,
		Information,
		Question,
		Warning,
		Error,
	}

	public enum MessageBoxCustomResult
	{
		None,
		OK,
		Cancel,
		Yes,
		No,
	}

	/// <summary>
	/// The application's message box.
	/// </summary>
	public static class MessageBoxCustom
	{
		public static MessageBoxCustomResult Show(IWin32Window owner, string text, string title, MessageBoxCustomButtons buttons, MessageBoxCustomIcon icon)
		{
			// OK and any value not listed fall through to MessageBoxButtons.OK.
			MessageBoxButtons b = buttons == MessageBoxCustomButtons.OKCancel ? MessageBoxButtons.OKCancel
				: buttons == MessageBoxCustomButtons.YesNo ? MessageBoxButtons.YesNo
				: buttons == MessageBoxCustomButtons.YesNoCancel ? MessageBoxButtons.YesNoCancel
				: MessageBoxButtons.OK;
			// None and any value not listed become MessageBoxIcon.None, so the box shows no icon.
			MessageBoxIcon i = icon == MessageBoxCustomIcon.Information ? MessageBoxIcon.Information
				: icon == MessageBoxCustomIcon.Question ? MessageBoxIcon.Question
				: icon == MessageBoxCustomIcon.Warning ? MessageBoxIcon.Warning
				: icon == MessageBoxCustomIcon.Error ? MessageBoxIcon.Error
				: MessageBoxIcon.None;
			// Any DialogResult other than the four handled here is reported as None.
			switch (MessageBox.Show(owner, text, title, b, i))
			{
				case DialogResult.OK: return MessageBoxCustomResult.OK;
				case DialogResult.Cancel: return MessageBoxCustomResult.Cancel;
				case DialogResult.Yes: return MessageBoxCustomResult.Yes;
				case DialogResult.No: return MessageBoxCustomResult.No;
				default: return MessageBoxCustomResult.None;
			}
		}
	}

	/// <summary>
	/// Runs a worker while showing its progress and a cancel button; closes when the worker
	/// completes (DialogResult OK, or Cancel when it was canceled).
	/// </summary>
	public class GenericProgress : Form
	{
		/// <summary>
		/// The worker is shared with whoever created it, and it may already be running. Its event
		/// handlers are attached in the constructor and detached in HandleComplete.
		/// </summary>
		private readonly WorkerBase myWorker;
		private readonly Label myDescription = new Label();
		private readonly ProgressBar myProgressBar = new ProgressBar();
		private readonly Button myCancelButton = new Button();
		/// <summary>
		/// Set only by HandleComplete. OnShown reads it so that a worker which finished before the
		/// dialog appeared still closes the dialog.
		/// </summary>
		private bool myCompleted;
		private bool myCanceled;

		public GenericProgress(WorkerBase worker, string description, string cancelText)
		{
			myWorker = worker;
			Text = description;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 110);

			myDescription.Text = description;
			myDescription.SetBounds(12, 12, 336, 20);
			myProgressBar.SetBounds(12, 40, 336, 20);
			myCancelButton.Text = cancelText;
			myCancelButton.SetBounds(273, 72, 75, 25);
			// Canceling only sets a flag that the worker polls, so the dialog stays open until
			// Complete arrives. Disabling the button stops repeated requests in the meantime.
			myCancelButton.Click += delegate { myCancelButton.Enabled = false; myWorker.RequestCancel(); };
			Controls.AddRange(new Control[] { myDescription, myProgressBar, myCancelButton });

			// The handlers are attached before the form is shown, so no Complete event raised
			// after construction can be missed.
			myWorker.Progress += HandleProgress;
			myWorker.Complete += HandleComplete;
		}

		/// <summary>
		/// Starts the worker unless its owner has started it already (a queue or the host's
		/// progress manager); a worker that ended before the dialog showed closes it at once.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (myCompleted)
				Finish();
			else if (myWorker.State == WorkerState.NotRunning)
				myWorker.Start(this, null);
		}

		private void HandleProgress(object sender, WorkerProgressEventArgs e)
		{
			// Maximum is never allowed below Min, and Value is clamped into that range. For
			// example, Min 0, Max 100 and PercentageDone 130 gives Value 100; a negative value
			// gives 0.
			myProgressBar.Minimum = e.Min;
			myProgressBar.Maximum = Math.Max(e.Min, e.Max);
			myProgressBar.Value = Math.Max(myProgressBar.Minimum, Math.Min(myProgressBar.Maximum, e.PercentageDone));
			// A null or empty description keeps the text already shown.
			if (!String.IsNullOrEmpty(e.Description))
				myDescription.Text = e.Description;
		}

		private void HandleComplete(object sender, WorkerCompleteEventArgs e)
		{
			// Detaching the handlers means the worker's events no longer reference this form once
			// it has closed.
			myWorker.Progress -= HandleProgress;
			myWorker.Complete -= HandleComplete;
			myCompleted = true;
			myCanceled = e.WasCanceled;
			// Closing a form that is not yet visible is left to OnShown, which calls Finish.
			if (Visible)
				Finish();
		}

		private void Finish()
		{
			// DialogResult is set before Close so that ShowDialog returns Cancel for a canceled
			// run and OK otherwise.
			DialogResult = myCanceled ? DialogResult.Cancel : DialogResult.OK;
			Close();
		}
	}
}

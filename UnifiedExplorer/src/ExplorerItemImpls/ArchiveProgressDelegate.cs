/*
 * Adapts a ProgressDialog to IProgressDisplay: progress, finish and abort calls are posted to the
 * dialog's dispatcher with BeginInvoke, and the dialog's Cancel event is raised again as
 * Cancelled.
 */
using CalsaVel.RaldaVo.Archive;
using System;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
	public class ArchiveProgressDelegate : IProgressDisplay
	{
		private ProgressDialog dialog;

		public ArchiveProgressDelegate(ProgressDialog dialog)
		{
			this.dialog = dialog;
			// This subscription is made once per instance, and Cancelled is raised only when it
			// has a subscriber, so a cancel that arrives before any handler is attached is
			// dropped.
			dialog.Cancel += delegate
			{
				if (this.Cancelled != null)
				{
					this.Cancelled();
				}
			};
		}

		public void Dispatch(Action action)
		{
			dialog.Dispatcher.BeginInvoke(action);
		}

		public event CancelledHandler Cancelled;

		public void SetProgress(int overallPercent, int currentPercent, string currentLabel)
		{
			dialog.Dispatcher.BeginInvoke(new Action(delegate
			{
				dialog.CurrentLabel = currentLabel;
				dialog.CurrentProgress = currentPercent;
				dialog.OverallProgress = overallPercent;
			}));
		}

		public void Finish()
		{
			dialog.Dispatcher.BeginInvoke(new Action(delegate
			{
				dialog.MarkFinished(succeeded: true);
			}));
		}

		public void Abort()
		{
			dialog.Dispatcher.BeginInvoke(new Action(delegate
			{
				dialog.MarkFinished(succeeded: false);
			}));
		}
	}
}

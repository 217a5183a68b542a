using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace CalsaVel.RaldaVo.Archive
{
	public interface IProgressDisplay
	{
		void Dispatch(Action action);
		event CancelledHandler Cancelled;
		/// <summary>
		/// Both percentages feed bars whose range is 0 to 100. An overall value of 100 turns the
		/// dialog's Cancel button into Close.
		/// </summary>
		void SetProgress(int overallPercent, int currentPercent, string currentLabel);
		void Finish();
		void Abort();
	}

	public delegate void CancelledHandler();

	public delegate void CancelEventHandler();

	public delegate void FinishEventHandler();

	public delegate void ShowLogEventHandler();

	public enum Result { Finished, Canceled }

	/// <summary>
	/// Distinct from CancelledHandler in that it
	/// declares the sender and reports the result.
	/// </summary>
	public delegate void EndHandler(object sender, Result result);
}

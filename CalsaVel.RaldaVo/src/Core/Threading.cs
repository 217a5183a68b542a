using System;
using System.Threading;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Kernel.Threading
{
	public enum WorkerState
	{
		NotRunning,
		Running,
		Complete,
	}

	public class WorkerCompleteEventArgs : EventArgs
	{
		public WorkerCompleteEventArgs(object result)
		{
			Result = result;
		}

		public object Result;
		public bool WasCanceled;
		/// <summary>
		/// The exception that ended DoWork, if any.
		/// </summary>
		public Exception WorkerException;
	}

	public class WorkerProgressEventArgs : EventArgs
	{
		public WorkerProgressEventArgs()
		{
		}

		public WorkerProgressEventArgs(WorkerProgressEventArgs copy)
		{
			Min = copy.Min;
			Max = copy.Max;
			PercentageDone = copy.PercentageDone;
			Description = copy.Description;
		}

		public int Min;
		public int Max = 100;
		public int PercentageDone;
		public string Description;
	}

	public delegate void WorkerCompleteEventHandler(object sender, WorkerCompleteEventArgs e);
	public delegate void WorkerProgressEventHandler(object sender, WorkerProgressEventArgs e);

	/// <summary>
	/// Runs DoWork on a background thread; Progress and Complete are raised on the thread of the
	/// control given to Start (or on the worker thread when there is none).
	/// </summary>
	public abstract class WorkerBase
	{
		private volatile bool myCancelRequested;
		private volatile WorkerState myState = WorkerState.NotRunning;
		private Control mySyncControl;

		public event WorkerCompleteEventHandler Complete;
		public event WorkerProgressEventHandler Progress;

		public WorkerState State
		{
			get { return myState; }
		}

		public void Start(Control syncControl, object genericArg)
		{
			if (myState == WorkerState.Running)
				throw new InvalidOperationException("Worker is already running.");
			mySyncControl = syncControl;
			myCancelRequested = false;
			myState = WorkerState.Running;
			Thread thread = new Thread(delegate() { Run(genericArg); });
			thread.IsBackground = true;
			thread.Start();
		}

		private void Run(object genericArg)
		{
			WorkerCompleteEventArgs result;
			try
			{
				result = DoWork(myCancelRequested, genericArg) ?? new WorkerCompleteEventArgs(null);
			}
			catch (Exception e)
			{
				result = new WorkerCompleteEventArgs(null);
				result.WorkerException = e;
			}
			if (myCancelRequested)
				result.WasCanceled = true;
			Dispatch(delegate()
			{
				myState = WorkerState.Complete;
				if (Complete != null)
					Complete(this, result);
			});
		}

		public void RequestCancel()
		{
			myCancelRequested = true;
		}

		protected bool IsCancelRequested()
		{
			return myCancelRequested;
		}

		protected abstract WorkerCompleteEventArgs DoWork(bool cancelRequested, object genericArg);

		protected void DispatchProgressEvent(WorkerProgressEventArgs args)
		{
			Dispatch(delegate()
			{
				OnProgress(args);
				if (Progress != null)
					Progress(this, args);
			});
		}

		protected virtual void OnProgress(WorkerProgressEventArgs args)
		{
		}

		private void Dispatch(MethodInvoker call)
		{
			Control control = mySyncControl;
			if (control != null && control.IsHandleCreated && !control.IsDisposed && control.InvokeRequired)
			{
				try
				{
					control.BeginInvoke(call);
					return;
				}
				catch (InvalidOperationException)
				{
				}
			}
			call();
		}
	}

	/// <summary>
	/// The host's status display for a worker it runs.
	/// </summary>
	public interface IProgManHostStatus
	{
		void ShowProgress(string description, int percentageDone);
	}

	/// <summary>
	/// A worker run by the host's progress manager (IProgManHost.StartWorker), which reports its
	/// progress to the host's status display.
	/// </summary>
	public abstract class ProgManWorkerBase : WorkerBase
	{
		private Control mySyncControl;
		private IProgManHost myHost;
		private IProgManHostStatus myHostStatus;

		public void PrepareForStart(Control syncControl, IProgManHost host, IProgManHostStatus hostStatus)
		{
			mySyncControl = syncControl;
			myHost = host;
			myHostStatus = hostStatus;
		}

		/// <summary>
		/// Called by the host to run the worker once it is prepared.
		/// </summary>
		public void Start()
		{
			Start(mySyncControl, null);
		}

		protected override void OnProgress(WorkerProgressEventArgs args)
		{
			if (myHostStatus != null)
				myHostStatus.ShowProgress(args.Description, args.PercentageDone);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// Runs queued IProgressManagerWorker jobs one after another on a worker thread. StatusBegin,
	/// DoGuiCompletion and StatusEnd run on the owner control's thread, DoWork on the worker
	/// thread.
	/// </summary>
	public class ProgressManager : IProgressManagerCallback
	{
		private readonly Control myOwner;
		private readonly Queue<IProgressManagerWorker> myQueue = new Queue<IProgressManagerWorker>();
		private readonly Thread myThread;
		private bool myExit;

		public ProgressManager(Control owner)
		{
			myOwner = owner;
			myThread = new Thread(Run);
			myThread.IsBackground = true;
			myThread.Name = "ProgressManager";
			myThread.Start();
		}

		public void QueueWorker(IProgressManagerWorker worker)
		{
			lock (myQueue)
			{
				myQueue.Enqueue(worker);
				Monitor.Pulse(myQueue);
			}
		}

		/// <summary>
		/// Stops after the running worker; queued workers are dropped.
		/// </summary>
		public void Exit()
		{
			lock (myQueue)
			{
				myExit = true;
				myQueue.Clear();
				Monitor.Pulse(myQueue);
			}
			if (Thread.CurrentThread != myThread)
				myThread.Join(5000);
		}

		private void Run()
		{
			while (true)
			{
				IProgressManagerWorker worker;
				lock (myQueue)
				{
					while (!myExit && myQueue.Count == 0)
						Monitor.Wait(myQueue);
					if (myExit)
						return;
					worker = myQueue.Dequeue();
				}
				try
				{
					worker.SetCallback(this);
					OnOwnerThread(worker.StatusBegin);
					worker.DoWork();
					OnOwnerThread(delegate() { worker.DoGuiCompletion(false); });
					OnOwnerThread(delegate() { worker.StatusEnd(false); });
				}
				catch (Exception)
				{
				}
			}
		}

		private void OnOwnerThread(MethodInvoker call)
		{
			if (myOwner != null && myOwner.IsHandleCreated && !myOwner.IsDisposed && myOwner.InvokeRequired)
				myOwner.Invoke(call);
			else
				call();
		}
	}
}

using System;
using System.Collections;
using System.Windows.Forms;

using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.DeviceExp
{

	/// <summary>
	/// Manages the queue of worker processes.
	/// All control that occurs between the main UI and the background 
	/// processes must pass through this class.
	/// </summary>
	public class WorkerManager : IDisposable
	{
        /// <summary>
        /// Only one subscription to the controller queue event is held; Dispose removes it, after
        /// which any further queue change throws.
        /// </summary>
        private Controller			m_controller;
		private bool				m_isDisposed;
		private IntPtr				m_hwndRestoreFocus;
		private IntPtr				m_hwndGlassFocus;
        private IList			    m_glassObjects;
        private bool				m_plexiglassUp;
        private Control[]			m_controlsToPlexiglass;
        private string				m_statusText;
        private int					m_lastProgressPercentage;
        private UIStatusBar			m_statusBar;
        private Control				m_plexyParent;
        /// <summary>
        /// Re-entrancy counters: DestroyPlexiglass disposes each panel, and every panel calls back
        /// into PlexyDisposing, which must then do nothing.
        /// </summary>
        private int					m_insideDestroyPlexiglass;
        private int					m_insidePlexyDisposing;

		/// <summary>
		/// Construct a new instance of the worker manager
		/// </summary>
        /// <param name="plexyParent">Parent for plexyglass controls - usually the frame window</param>
		/// <param name="c">Controller object</param>
        /// <param name="statusBar"></param>
        /// <param name="controlsToPlexiglass"></param>
		public WorkerManager(Control plexyParent, Controller c, UIStatusBar statusBar, Control[] controlsToPlexiglass)
		{
            m_plexyParent = plexyParent;
            m_controller = c;
			m_isDisposed = false;
			m_hwndRestoreFocus = IntPtr.Zero;
			m_hwndGlassFocus = IntPtr.Zero;
            m_statusBar = statusBar;
            m_plexiglassUp = false;
            m_controlsToPlexiglass = controlsToPlexiglass;

            // Subscribed before the first update so that a queue change after construction is
            // always seen; the first update picks up a worker that is already active.
            m_controller.WorkerQueueChange += new Controller.WorkerQueueChangeHandler(WorkerManager_WorkerQueueChange);
            UpdateUIForNewWorker();
		}

		/// <summary>
		/// Deterministic shutdown of WorkerManager
		/// </summary>
		public void Dispose()
		{
            if (!m_isDisposed)
            {
                if (m_glassObjects != null)
                {
                    // Disposing the panels makes each one call PlexyDisposing;
                    // m_insideDestroyPlexiglass keeps those calls from disposing the list a second
                    // time.
                    DestroyPlexiglass(m_glassObjects);
                    m_glassObjects = null;
                }
                // A fresh delegate over the same target and method compares equal, so this removes
                // the handler added in the constructor.
                m_controller.WorkerQueueChange -= new Controller.WorkerQueueChangeHandler(WorkerManager_WorkerQueueChange);
                m_isDisposed = true;
            }
		}

        /// <summary>
        /// Allocate plexiglass objects to block off a part of the UI
        /// </summary>
        /// <param name="controlsToPlexiglass"></param>
        /// <returns></returns>
		private IList CreatePlexiglass(Control[] controlsToPlexiglass)
		{
			// Panels are created lazily on first show and then reused; hiding keeps them, only
			// disposal drops the list.
			IList glassObjects = new ArrayList(controlsToPlexiglass.Length);
			
			foreach (Control control in controlsToPlexiglass)
			{
				// Each panel covers one protected control and reports its own disposal back
				// through this manager.
				UIPlexyGlass glass = new UIPlexyGlass(m_plexyParent, control, this);
				glassObjects.Add(glass);
			}

			return glassObjects;
		}

        /// <summary>
        /// Clean up plexiglass controls
        /// </summary>
        /// <param name="glassObjects"></param>
		private void DestroyPlexiglass(IList glassObjects)
		{
            // While this counter is non-zero, PlexyDisposing ignores the callbacks raised by the
            // Dispose calls below.
            m_insideDestroyPlexiglass++;
			foreach (UIPlexyGlass glass in glassObjects)
			{
				glass.Dispose();
			}
			m_plexiglassUp = false;
            m_insideDestroyPlexiglass--;
		}

		/// <summary>
		/// Show the UI plexiglass to protect it from input
		/// </summary>
		private void ShowPlexiglass()
		{
            if (!m_plexiglassUp)
			{
				if (m_glassObjects == null)
				{
					m_glassObjects = CreatePlexiglass(m_controlsToPlexiglass);
				}
				foreach (UIPlexyGlass glass in m_glassObjects)
				{
					// BringToFront comes before Show so the panel is above the control it covers
					// as soon as it becomes visible.
					glass.BringToFront();
					glass.Show();
				}
				m_plexiglassUp = true;

				// remember who has focus and move it somewhere safe
				m_hwndRestoreFocus = IntPtr.Zero;
				m_hwndGlassFocus = IntPtr.Zero;
                // Focus is only captured once, on the hidden-to-shown transition; showing again
                // while up keeps the first saved window.
                IntPtr hwndFocus = NativeWin32.GetFocus();

                // only remember focus if it was inside one of our protected controls
                for (int i = 0; i < m_controlsToPlexiglass.Length; i++)
                {
                    // Focus outside every protected control is left alone and nothing is saved, so
                    // hiding later will not move focus.
                    if (NativeWin32.IsChild(m_controlsToPlexiglass[i].Handle, hwndFocus))
                    {
                        m_hwndRestoreFocus = hwndFocus;
                        // Focus goes to the first panel only; the list holds one panel per
                        // protected control, so this needs at least one protected control.
                        UIPlexyGlass g = m_glassObjects[0] as UIPlexyGlass;
                        if (g.Focus())
                        {
                            // The panel handle is saved only if Focus succeeded; when it fails the
                            // handle stays zero and Hide compares focus against zero.
                            m_hwndGlassFocus = g.Handle;    // suceeded
                        }
                        return;
                    }
                }
			}	
		}

		/// <summary>
		/// Hide the UI plexiglass to let user interact with protected controls
		/// </summary>
		private void HidePlexiglass()
		{
			if (m_plexiglassUp)
			{
				IntPtr hwndFocus = NativeWin32.GetFocus();
				// Focus is restored only if it still sits on the panel; if the user or the host
				// moved it elsewhere meanwhile, it is left there.
				if (hwndFocus == m_hwndGlassFocus)
				{
					// The saved window may have been destroyed while the panel was up, so it is
					// checked before use and the frame window is the fallback.
					if (m_hwndRestoreFocus != IntPtr.Zero && NativeWin32.IsWindow(m_hwndRestoreFocus))
					{
						NativeWin32.SetFocus(m_hwndRestoreFocus);
					}
					else
					{
						NativeWin32.SetFocus(m_controller.AppFrameWindow.Handle);
					}
					m_hwndRestoreFocus = IntPtr.Zero;
					m_hwndGlassFocus = IntPtr.Zero;
				}
				foreach (UIPlexyGlass glass in m_glassObjects)
				{
					glass.Hide();
				}
				m_plexiglassUp = false;
			}
		}

        private void ThrowIfDisposedAlready()
        {
            if (m_isDisposed)
            {
                string msg = ResourceFactory.UT("WorkerManager already disposed - someone is using a stale reference!");
                throw new ApplicationException(msg);
            }
        }

        /// <summary>
        /// Call when a queue entry switches to active processing.
        /// We need to update the UI appropriately
        /// </summary>
        private void UpdateUIForNewWorker()
        {
            // Called on every queue change, so a worker that stays active would get its Progress
            // and Complete handlers added again each time.
            WorkerQueueItem wqi = m_controller.GetActiveWorker();
            if (wqi != null)
            {
                wqi.Worker.Progress += new WorkerProgressEventHandler(Worker_Progress);
                wqi.Worker.Complete += new WorkerCompleteEventHandler(Worker_Complete);
                m_statusText = wqi.StatusText;
                m_statusBar.Text = wqi.StatusText;
                if (wqi.NeedsPlexiglass)
                {
                    ShowPlexiglass();
                }
                else
                {
                    HidePlexiglass();
                }
            }
            else
            {
                HidePlexiglass();
                m_statusText = string.Empty;
                m_statusBar.Text = string.Empty;
            }
        }

        /// <summary>
        /// Worker queue has an item added or removed.
        /// This happens only on the main thread.
        /// Find which worker is active (if any) and execute appropriate UI update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WorkerManager_WorkerQueueChange(object sender, EventArgs e)
        {
            ThrowIfDisposedAlready();
            UpdateUIForNewWorker();
        }

        /// <summary>
        /// Test if plexiglass controls are currently protecting the UI from input
        /// </summary>
        public bool IsPlexiglassUp { get { return m_plexiglassUp; } }

        /// <summary>
        /// Update worker progress on UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker_Progress(object sender, WorkerProgressEventArgs e)
        {
            // An empty or reversed range (Max <= Min) never updates the status bar.
            if (e.Max - e.Min > 0)
            {
                // Repeated reports of the same percentage are dropped, so the status bar is only
                // redrawn when the number changes.
                if (m_lastProgressPercentage != e.PercentageDone)
                {
                    if (e.Description != null)
                    {
                        // A null description keeps the previous text, so the label outlives single
                        // reports; for example "Importing (42%)".
                        m_statusText = e.Description;
                    }
                    string sz = string.Format("{0} ({1}%)", m_statusText, e.PercentageDone.ToString("n0"));
                    m_statusBar.Text = sz;
                    // Refresh forces a redraw right away instead of waiting for the message loop
                    // to paint.
                    m_statusBar.Refresh();
                    m_lastProgressPercentage = e.PercentageDone;
                }
            }
        }

        /// <summary>
        /// Job complete - clean up event handlers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker_Complete(object sender, WorkerCompleteEventArgs e)
        {
            // The sender must be a WorkerBase; any other type throws an InvalidCastException here.
            WorkerBase wb = (WorkerBase) sender;
            wb.Progress -= new WorkerProgressEventHandler(Worker_Progress);
            wb.Complete -= new WorkerCompleteEventHandler(Worker_Complete);
        }

        /// <summary>
        /// One of possibly many protection panels on the UI is being disposed.
        /// This can occur anytime, and from any thread, but mostly likely not on the main thread.
        /// All panels have been hidden prior to the dispose - so the victim already knows it is dying.
        /// This panel triggered the disposal, possible from outside a close method (direct call to Dispose()); 
        /// Dispose all other UI panels and cleanup references in WorkerManager.
        /// </summary>
        /// <param name="glass"></param>
        public void PlexyDisposing(UIPlexyGlass glass)
        {
            // Skipped while the manager itself is disposing panels, and while this method is
            // already running, because the other.Dispose calls below re-enter it.
            if (m_insideDestroyPlexiglass == 0 && m_insidePlexyDisposing == 0)
            {
                m_insidePlexyDisposing++;
                if (m_glassObjects != null)
                {
                    foreach (UIPlexyGlass other in m_glassObjects)
                    {
                        if (glass != other)
                        {
                            other.Dispose();
                        }
                    }
                    // The list is dropped so the next ShowPlexiglass builds a new set of panels.
                    m_glassObjects = null;
                    m_plexiglassUp = false;
                }
                m_insidePlexyDisposing--;
            }
        }
    }
}

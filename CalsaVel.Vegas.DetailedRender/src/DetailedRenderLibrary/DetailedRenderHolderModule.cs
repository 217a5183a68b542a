/*
 * Registers one View command with the host and, each time it is invoked, opens a fresh
 * detailed-render window owned by the host's main window. InitializeModule must run first, because
 * it stores the host object that HandleInvoked uses; it also starts
 * DetailedRenderDialog.GetPerformanceCounterProcessName for the current process on a background
 * task without waiting for it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Diagnostics;
using System.Threading.Tasks;

namespace CalsaVel.Vegas.DetailedRenderLibrary
{
    public class DetailedRenderHolderModule : ICustomCommandModule
    {
        protected Vegas myVegas;
        private readonly CustomCommand myViewCommand = new CustomCommand(CommandCategory.View, "DetailedRenderPaneCommand");
        private DetailedRenderDialog m_userControl;

        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
            Task.Run(() => DetailedRenderDialog.GetPerformanceCounterProcessName(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().ProcessName));
        }

        public System.Collections.ICollection GetCustomCommands()
        {
            myViewCommand.DisplayName = "DetailedRenderPane";
            myViewCommand.Invoked += new System.EventHandler(HandleInvoked);

            myViewCommand.CanAddToToolbar = false;
            myViewCommand.CanAddToMenu = false;
            myViewCommand.CanAddToKeybindings = false;

            return new CustomCommand[] { myViewCommand };
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            try
            {
                // An existing window is closed before a new one is made, so at most one window
                // from this module stays open.
                if (m_userControl != null)
                {
                    m_userControl.Close();
                    m_userControl = null;
                }
                m_userControl = new DetailedRenderDialog(myVegas);
                m_userControl.Closed += OnUserControlClosed;
                var helper = new WindowInteropHelper(m_userControl);
                // Setting the owner through the native handle keeps the WPF window above the
                // host's main window and minimized along with it.
                helper.Owner = myVegas.MainWindow.Handle;
                m_userControl.Show();
            }
            catch (Exception e)
            {
                // Failures in construction or showing are logged with the exception message
                // instead of propagating to the host.
                myVegas.LogEvent("DetailedRenderDialog Init Failed: " + e.Message);
            }
        }

        private void OnUserControlClosed(object sender, EventArgs e)
        {
            // Dropping the reference stops the next invocation from calling Close on a window that
            // has already closed.
            m_userControl = null;
        }
    }
}

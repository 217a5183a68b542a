/*
 * Hosts a DetailedRenderDialog inside a dockable panel. The constructor builds and initializes the
 * dialog, sets a scaled default floating size, makes the main window its owner, shows it, then
 * calls CreatePlexiglass. If either try block throws, the message is logged and the remaining
 * setup is skipped. The panel reports a fixed dock window ID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.RaldaVo;
using CalsaVel.Interop;
using System.Windows.Interop;

namespace CalsaVel.Vegas.DetailedRenderLibrary
{
    public class DetailedRenderHolderView : DockableControl
    {

        DetailedRenderDialog m_userControl;

        protected const uint IDW_DetailedRender = 100000;

        public DetailedRenderHolderView() :
           base(Vegas.LRZ("DetailedRenderTitle"))
        { 
            m_userControl = new DetailedRenderDialog(myVegas);

            try
            {
                m_userControl.InitializeComponent();
            }
            catch (Exception e)
            {
                myVegas.LogEvent("DetailedRenderHolderView Init Failed: " + e.Message);
                // Returning here leaves the default floating size unset and the dialog never
                // shown.
                return;
            }

            DefaultFloatingSize = new Size(
                myVegas.UIScale(300), 
                myVegas.UIScale(500));

            try
            {
                WindowInteropHelper helper = new WindowInteropHelper(m_userControl);
                // Owner takes the main window's Win32 handle, so the dialog stays above that
                // window and minimizes with it.
                helper.Owner = myVegas.MainWindow.Handle;
                m_userControl.InitializeComponent();
                m_userControl.Show();
            }
            catch (Exception e)
            {
                myVegas.LogEvent("DetailedRenderDialog Init Failed: " + e.Message);
                return;
            }

            myVegas.CreatePlexiglass(true);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        static public string LRZ(string id)
        {
            // Prefixes the key, so LRZ("Title") looks up "DetailedRender.Title".
            return Vegas.LRZ("DetailedRender." + id);
        }
    
        public override uint DockWindowID
        {
            get
            {
                return IDW_DetailedRender;
            }
            set
            {
                // The ID is fixed at IDW_DetailedRender, so any attempt to set it throws.
                throw new NotSupportedException();
            }
        }
    }
}

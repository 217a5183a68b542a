/*
 * Dock window that hosts the explorer control. The constructor loads the supported extension list,
 * builds the WPF control and sets it as the child. The window always reports a fixed dock ID.
 */
using CalsaVel.Vegas;
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;
using CalsaVel.RaldaVo.FileExplorer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Threading;
using DWORD = System.UInt32;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [DesignerCategory("Code")]
    public class UnifiedExplorerView : DockableControlWPF
    {
        private ExplorerUserControl m_userControl;
        protected const DWORD IDW_UnifiedExplorerGui = 42;

        public UnifiedExplorerView() : base(Vegas.LRZ("UnifiedExplorerGui.Title"))
        {
            try
            {
                // Runs before the control is created. If either step fails, the error is logged
                // and the view is left with no child and no default floating size.
                MediaInfoCreator.Initialize(myVegas);
                m_userControl = new ExplorerUserControl(myVegas);
                m_userControl.InitializeComponent();
            }
            catch (Exception e)
            {
                myVegas.LogEvent(@"UnifiedExplorer Init Failed: " + e.Message);
                return;
            }

            DefaultFloatingSize = new System.Drawing.Size(myVegas.UIScale(800), myVegas.UIScale(400));
            SetWPFChild(m_userControl);
        }

        public override DWORD DockWindowID
        {
            get
            {
                return IDW_UnifiedExplorerGui;
            }
            // The ID is fixed, so assigning it throws.
            set { throw new NotSupportedException(); }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
    }
}

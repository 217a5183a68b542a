/*
 * Provides a dockable panel that hosts a WPF user control from the GPC library inside a Windows
 * Forms ElementHost. The constructor titles the panel, sets a scaled floating size, builds the
 * host, then creates the library control with the myVegas instance and makes it the host's child.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.GPCLibrary;

namespace GPCHolder
{
    public class GPCHolderView : DockableControl
    {
        #region Statics

        private const int MIN_GPC_FULL_SIZE = 450;

        #endregion

        #region Fields

        private CalsaVel.Vegas.GPCLibrary.UserControl1 m_userControl;

        #endregion

        #region Vegas interface

        protected const uint IDW_GPC = 28;

        /// <summary>
        /// Localization support.
        /// </summary>
        public static string LRZ(string id)
        {
            // Prefixes the id, so LRZ("Title") looks up "GuidedVideoCreator.Title", the same key
            // the module uses to find and activate this panel.
            return CalsaVel.Vegas.Vegas.LRZ(String.Format("GuidedVideoCreator.{0}", id));
        }

        public override UInt32 DockWindowID
        {
            get
            {
                return IDW_GPC;
            }
            set
            {
                // The window id stays fixed at IDW_GPC.
                throw new System.NotSupportedException();
            }
        }

        #endregion

        #region Construction

        public GPCHolderView() : base(LRZ("Title"))
        {
            // UIScale adapts the 650 by 600 default to the host's display scaling.
            DefaultFloatingSize = new Size(myVegas.UIScale(650), myVegas.UIScale(600));
            
            InitializeComponent();

            m_userControl = new CalsaVel.Vegas.GPCLibrary.UserControl1(myVegas);
            m_userControl.InitializeComponent();
            // This must follow InitializeComponent, because elementHost1 is still null until that
            // call creates it.
            elementHost1.Child = m_userControl;
            m_userControl.Focus();
        }

        #endregion


        #region Windows implementation
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag that disposing is active</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Initialize the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";          
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // GPCHolderView
            // 
            this.AutoSize = true;
            this.Controls.Add(this.elementHost1);
            this.Name = "GPCHolderView";
            this.Text = "GPCHolderView";   
            this.Size = new System.Drawing.Size(500, 600);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;

        #endregion

        #endregion
    }
}

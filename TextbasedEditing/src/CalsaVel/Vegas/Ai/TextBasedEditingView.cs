/*
 * Dockable panel that hosts the WPF MainWindowControl inside a WinForms ElementHost that fills it.
 * The constructor builds the control with the base class's myVegas and sets a floating size scaled
 * through UIScale. Construction failures are logged and rethrown, so the holder loads no partly
 * built view. DisplayName comes from a localized string. DockWindowID is a fixed, read-only id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Resources;
using System.ComponentModel;
using CalsaVel.Vegas.Ai.TextBasedEditing;

namespace CalsaVel.Vegas.Ai
{
    public class TextBasedEditingView : DockableControl
    {
        private readonly ElementHost elementHost1;

        /// <summary>
        /// The fixed id returned by DockWindowID.
        /// </summary>
        protected const uint IDW_TextBasedEditing = 40;
        private IContainer components = null;

        /// <summary>
        /// The instance name is the one the holder activates and finds; the title comes from a
        /// localized string. myVegas, used below, comes from DockableControl.
        /// </summary>
        public TextBasedEditingView() : base("TextBasedEditingView")
        {
            try
            {
                CalsaVel.Vegas.Ai.TextBasedEditing.MainWindowControl mainWindow = new CalsaVel.Vegas.Ai.TextBasedEditing.MainWindowControl(myVegas);
                mainWindow.InitializeComponent();
                // Only the floating size goes through UIScale. Width and Height below set an
                // unscaled 800 by 560.
                DefaultFloatingSize = new System.Drawing.Size(myVegas.UIScale(800), myVegas.UIScale(560));
                this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();

                // Layout is suspended while the host is configured and added. It resumes with
                // false, so no layout pass is forced right away.
                this.SuspendLayout();

                this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
                this.elementHost1.Location = new System.Drawing.Point(0, 0);
                this.elementHost1.Name = "elementHost1";
                this.elementHost1.TabIndex = 0;
                this.elementHost1.Child = mainWindow;

                this.AutoSize = false;
                this.Controls.Add(this.elementHost1);
                this.Name = "TextBasedEditingView";
                this.Width = 800;
                this.Height = 560;
                this.ResumeLayout(false);
            }
            catch (Exception e)
            {
                // Initialization is not successful
                // Log the exception message
                myVegas.LogEvent("TextBasedEditing Init Failed: "+e.Message);
                // Rethrown so the caller's catch in the holder logs it and the view is never
                // loaded.
                throw e;
            }

        }

        public override string DisplayName
        {
            get { return Vegas.LRZ("TextbasedEditing.ComboBoxItem.ScriptItem"); }
        }

        public override uint DockWindowID
        {
            get
            {
                return IDW_TextBasedEditing;
            }
            set
            {
                // The id cannot be changed. Any assignment throws.
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Disposes the components container when there is one, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Hosts a color grading panel inside a dockable window. The constructor builds an ElementHost,
 * then creates the panel with the shared Vegas object and places it in the host. If either step
 * throws, the message is logged and construction stops, leaving the host empty and the
 * project-closed handler unsubscribed. Once subscribed, closing a project resets the panel.
 * Closing the window itself is cancelled, and a frame command is posted in its place.
 */
using CalsaVel.Vegas;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ColorGradingTools {

    public class ColorGradingToolsView : DockableControl {

        private const int ID_TOGGLEDOCK_COLOR_GRADING = 33081;

        private ColorGradingWindow.ColorGradingPanel m_userControl;

        protected const uint IDW_ColorGradingTools = 37;

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.ComponentModel.IContainer components;

        public ColorGradingToolsView () : base (LRZ("Title")) {
            // Both dimensions go through UIScale, so the 300 by 450 default floating size follows
            // the display scaling.
            DefaultFloatingSize = new System.Drawing.Size (myVegas.UIScale (300), myVegas.UIScale (450)); 
            try {
                InitializeComponent ();
            }
            catch(Exception e) {
                myVegas.LogEvent("ColorGradingTools Init Failed: " + e.Message);
                return;
            }

            try { 
                m_userControl = new ColorGradingWindow.ColorGradingPanel(myVegas);
                m_userControl.InitializeComponent();
            }
            catch (Exception e) {
                myVegas.LogEvent("ColorGradingLibrary Init Failed: " + e.Message);
                return;
            }

            myVegas.ProjectClosed += MyVegas_ProjectClosed;
            // Attaching the panel comes last, so it happens only when both initialization steps
            // succeeded.
            this.elementHost1.Child = m_userControl;
        }

        /// <summary>
        /// Prefixes every id with "ColorGradingTools.", so LRZ("Title") reads the same
        /// "ColorGradingTools.Title" key the module uses to find this view.
        /// </summary>
        public static new string LRZ (string id) {
            return Vegas.LRZ (string.Format("ColorGradingTools.{0}", id));
        }

        public override uint DockWindowID {
            get {
                return IDW_ColorGradingTools;
            }
            set {
                // The window ID is fixed, and assigning it always throws.
                throw new NotSupportedException ();
            }
        }

        protected override void Dispose(bool disposing) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent () {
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
            this.AutoSize = true;

            this.Controls.Add(this.elementHost1);
            this.Name = "ColorGradingToolsView";
            this.Text = "ColorGradingToolsView";
            this.Size = new System.Drawing.Size(300, 300);

            this.BackColor = System.Drawing.Color.Black;

            this.ResumeLayout(false);
        }

        protected override void OnClosing(CancelEventArgs args) {
            // The close is cancelled before the base handler runs, and the frame command is posted
            // afterwards instead.
            args.Cancel = true;

            base.OnClosing(args);

            Vegas.COM.PostFrameCommand(ID_TOGGLEDOCK_COLOR_GRADING);
        }

        private async void MyVegas_ProjectClosed (object sender, EventArgs e) {
            // m_userControl is non-null here, because the subscription happens only after the
            // panel was created.
            m_userControl.ResetAll();
            await Task.Delay(10);
        }
    }
}

/*
 * Borderless, quarter-transparent form kept off the taskbar, with its layout taken from embedded
 * resources and a blue tint.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
    public class ScreenEyedropperArea : System.Windows.Forms.Form
    {
	    private System.ComponentModel.IContainer components = null;

        public ScreenEyedropperArea()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so this colour replaces the MediumBlue set there.
            BackColor = System.Drawing.Color.FromArgb(25, 140, 254);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    	private void InitializeComponent()
        {
    		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScreenEyedropperArea));
            this.SuspendLayout();
    		// 
    		// $this
    		// 
    		resources.ApplyResources(this, "$this");
    		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.MediumBlue;
    		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
    		this.Name = "ScreenEyedropperArea";
            this.Opacity = 0.25;
    		this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}

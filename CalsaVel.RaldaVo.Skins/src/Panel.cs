using System;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.Skins
{
    /// <summary>
    /// A panel that manages background and foreground color and can optionally draw on the
    /// non-client area
    /// </summary>
    public class Panel : System.Windows.Forms.Panel
    {
        /// <summary>
        /// Used only for the FixedSingle border. With the default Transparent no visible line is
        /// drawn.
        /// </summary>
        private Color m_borderColor = Color.Transparent;

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>The color of the border.</value>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public Color BorderColor
        {
            get { return m_borderColor; }
            set { m_borderColor = value; }
        }

        /// <summary>
        /// Gets ur sets the background color for the control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Drawing.Color"/> that represents the background color of the control. The default is the value of the <see cref="P:System.Windows.Forms.Control.DefaultBackColor"/> property, except for certain controls such as the <see cref="T:System.Windows.Forms.TextBox"/> and <see cref="T:System.Windows.Forms.DataGridView"/> controls, which have a system-defined default.</returns>

        public new Color BackColor
        {
            // Setting colours from outside has no effect; only SetSkinColors changes them, which
            // keeps skinned panels in skin colours.
            get { return base.BackColor; }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        /// <value></value>
        /// <returns>The foreground <see cref="T:System.Drawing.Color"/> of the control. The default is the value of the <see cref="P:System.Windows.Forms.Control.DefaultForeColor"/> property.</returns>
        public new Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
            }
        }        

        /// <summary>
        /// Initializes a new instance of the <see cref="Panel"/> class.
        /// </summary>
        public Panel()
        {
            // Calls a virtual method from the constructor, so a subclass override runs before that
            // subclass's constructor body.
            this.SetSkinColors();
        }

        /// <summary>
        /// Sets the skin colors. 
        /// </summary>
        /// <remarks>Default implementation is to set the background color to 
        /// <see cref="P:CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonFace"/> 
        /// and the foreground color to 
        /// <see cref="P:CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonText"/>
        /// </remarks>
        protected virtual void SetSkinColors()
        {
            SetSkinColors(Skins.Colors.ButtonFace, Skins.Colors.ButtonText);
        }

        /// <summary>
        /// Sets the skin colors.
        /// </summary>
        /// <param name="backColor">Color of the back.</param>
        /// <param name="foreColor">Color of the fore.</param>
        protected void SetSkinColors(Color backColor, Color foreColor)
        {
            // With skinning off the panel keeps the framework's default colours.
            if (Skins.UsingCustomColors)
            {
                base.BackColor = backColor;
                base.ForeColor = foreColor;
            }
        }

        /// <summary>
        /// Draws the border on the parent's DC using the panel's Bounds in parent coordinates, so
        /// the frame lies on the parent around the panel.
        /// </summary>
        private void DoNCPaint()
        {
            IntPtr hdc = Win32.GetDCEx(this.Parent.Handle, IntPtr.Zero, Win32.DeviceContextValues.ParentClip);

            using (Graphics g = Graphics.FromHdc(hdc))
            {
                Rectangle rect = this.Bounds;

                switch (this.BorderStyle)
                {
                    case System.Windows.Forms.BorderStyle.FixedSingle:
                        // DrawRectangle takes in one pixel more than the rectangle on the right
                        // and bottom, so the size is cut by one to keep the line inside the
                        // bounds.
                        rect.Width -= 1;
                        rect.Height -= 1;
                        using (Pen p = new Pen(this.m_borderColor))
                            g.DrawRectangle(p, rect);
                        break;
                    case System.Windows.Forms.BorderStyle.Fixed3D:
                        Skins.DrawEdge(g, rect, Skins.DrawEdgeFlags.RaisedOuter);
                        break;
                    case System.Windows.Forms.BorderStyle.None:
                        //do nothing
                        break;
                }
            }
            // The DC came from the parent's window and is released against that same window.
            Win32.ReleaseDC(this.Parent.Handle, hdc);
        }

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="T:System.Windows.Forms.Message"></see> to process.</param>
        /// <exception cref="T:System.Security.Permissions.SecurityPermission">
        ///     <see cref="T:System.Security.Permissions.SecurityPermission"></see> for handling unmanaged code permission demands. 
        ///     Associated enumeration: 
        ///     <see cref="F:System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode"></see></exception>

        protected override void WndProc(ref Message m)
        {
            if (Skins.UsingCustomColors)
            {    
                switch (m.Msg)
                {
                    // Under skinning WM_NCPAINT never reaches the base handler, so the system
                    // border is never drawn and only DoNCPaint's border shows.
                    case (int)Win32.Msgs.WM_NCPAINT:
                        this.DoNCPaint();
                        break;
                    default:
                        base.WndProc(ref m);
                        break;
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>Raises the <see cref="E:System.Windows.Forms.Control.Paint"></see> event.</summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"></see> that contains the event data.</param>
        /// <PermissionSet>
        /// <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"></IPermission><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"></IPermission><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"></IPermission><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"></IPermission><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"></IPermission></PermissionSet>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = this.ClientRectangle;
            if (Skins.UsingCustomColors)
            {
                // Cut by one pixel on the right and bottom to match the border drawn by DoNCPaint.
                rect.Width -= 1;
                rect.Height -= 1;

                Graphics g = e.Graphics;
                using (Brush b = new SolidBrush(this.BackColor))
                    g.FillRectangle(b, rect);

                // The border is drawn again on every client paint, because child and client
                // repaints can draw over the parent's border area.
                this.DoNCPaint();
            }
            else
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// On the event <see cref="SizeChanged"/> we need to refresh the control to draw the flat border
        /// </summary>
        /// <param name="e">The event data</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Skins.UsingCustomColors)
            {
                // A resize under skinning repaints the whole panel so that the border follows the
                // new bounds.
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// A panel skinned to use a white background.
    /// </summary>
    /// <remarks>
    /// This panel will use the built-in window color as backcolor and windowtext as
    /// font color when skinned, by calling <see cref="M:SetSkinColors"/> with those colors
    /// </remarks>
    public class LightPanel : Panel
    {
        /// <summary>
        /// Sets the skin colors.
        /// </summary>
        /// <remarks>
        /// Overrides panel to set the background color to 
        /// <see cref="P:CalsaVel.RaldaVo.Skins.Skins.Colors.WindowBackground"/>
        /// and the <see cref="P:CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonText"/> as 
        /// forecolor.
        /// </remarks>
        protected override void SetSkinColors()
        {
            SetSkinColors(
                Skins.Colors.WindowBackground,
                Skins.Colors.ButtonText);
        }
    }

    /// <summary>
    /// A panel skinned according to custom colors
    /// </summary>
    /// <remarks>
    /// This panel will not use the built-in default colors of the panel. Instead
    /// the colors should be supplied in the constructor
    /// </remarks>
    public class CustomColorPanel : Panel
    {
        /// <summary>
        /// The base constructor has already called SetSkinColors, so this second call only repeats
        /// the default colours.
        /// </summary>
        private CustomColorPanel()
            : base()
        {
            SetSkinColors();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomColorPanel"/> class.
        /// </summary>
        /// <param name="backColor">Color of the back.</param>
        /// <param name="foreColor">Color of the fore.</param>
        public CustomColorPanel(Color backColor, Color foreColor)
            :base()
        {
            // The colours given here are applied after the defaults set by the base constructor
            // and take their place; with skinning off both steps do nothing.
            SetSkinColors(backColor, foreColor);
        }
    }
}

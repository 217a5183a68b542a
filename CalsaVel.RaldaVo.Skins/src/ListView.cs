using System;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.Skins
{
    /// <summary>
    /// A custom <see cref="ListView"/> that manages ownerdrawing of the header using the current skinning
    /// and skinning mode
    /// </summary>
    public class ListView : System.Windows.Forms.ListView
    {
        /// <summary>
        /// The header window is hooked only once the list view's handle exists, so this stays null
        /// until OnHandleCreated runs.
        /// </summary>
        private HeaderControl header; //the drawing surface for the ListView header
        /// <summary>
        /// The highlight and standard brushes are made lazily from the header's client rectangle
        /// and kept from then on, so a later header resize does not resize their gradient.
        /// </summary>
        private Brush m_highLightBrush = null;
        private Brush m_standardBrush = null;
        private Color m_HeaderBackColor = Color.Transparent;

        private Brush m_textBrush = null;

        /// <summary>
        /// The colours the caller asked for are kept apart from the colours actually applied, so
        /// the getters return the requested value even while skinning overrides what is shown.
        /// </summary>
        private Color m_fakeBackColor = SystemColors.Window;
        private Color m_fakeForeColor = SystemColors.WindowText;

        /// <summary>
        /// Indicates the background color for this control.
        /// </summary>
        /// <returns>A <see cref="T:System.Drawing.Color"/> that represents the background color of the control. The default value is the value of the <see cref="P:System.Windows.Forms.Control.DefaultBackColor"/> property.</returns>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
        /// <exception cref="T:System.ArgumentException">The assigned value is equal to <see cref="F:System.Drawing.Color.Transparent"/>.</exception>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public new Color BackColor
        {
            get { return m_fakeBackColor; }
            set
            {
                // The requested colour is always stored, but it reaches the real control only when
                // skinning is off; under skinning the colours set in the constructor stay in
                // effect.
                m_fakeBackColor = value;
                if (!Skins.UsingCustomColors)
                    base.BackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        /// <returns>
        /// The foreground <see cref="T:System.Drawing.Color"/> of the control. The default is the value of the <see cref="P:System.Windows.Forms.Control.DefaultForeColor"/> property.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">The assigned value is <see cref="F:System.Drawing.Color.Transparent"/>.</exception>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public new Color ForeColor
        {
            get { return m_fakeForeColor; }
            set
            {
                m_fakeForeColor = value;
                if (!Skins.UsingCustomColors)
                    base.ForeColor = value;
            }
        }

        /// <summary>
        /// The colour of the gap drawn beside each header column when it is not pressed.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public Color HeaderBackColor
        {
            get { return m_HeaderBackColor; }
            set
            {
                // With skinning on, set values are dropped and the skin's button face colour set
                // in the constructor is kept.
                if (!Skins.UsingCustomColors)
                    m_HeaderBackColor = value;
            }
        }

        /// <summary>
        /// Raises the HandleCreated event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // The header is hooked here rather than in the constructor because asking the list
            // view for its header needs a window handle. A new hook is made every time the handle
            // is created.
            header = new HeaderControl(this);

            base.OnHandleCreated(e);
        }

        public ListView()
        {
            // Skin colours are read once here, so a control made before skinning is switched on
            // keeps the system colours.
            if (Skins.UsingCustomColors)
            {
                base.BackColor = Skins.Colors.WindowBackground;
                base.ForeColor = Skins.Colors.ButtonText;
                m_HeaderBackColor = Skins.Colors.ButtonFace;
            }
        }

        /// <summary>
        /// Draws the header border.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object that specifies the drawing surface.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> that describes the boundaries of the header.</param>
        /// <param name="headerHeight">The height of the header.</param>
        /// <remarks>By drawing the edges a slightly bigger than the header, we can easily clip the edges and so make the header 
        /// look continuous. This will, however mean that we have to exclude the right edge</remarks>
        public void DrawHeaderBorder(Graphics g, Rectangle bounds, int headerHeight)
        {
            Rectangle r = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            // The left edge is drawn only for the leftmost column.
            if (r.Left == 0)
                using (Pen p = new Pen(Skins.Colors.ButtonHighlight))
                    g.DrawLine(p, r.Left, r.Bottom, r.Left, r.Top); //left edge

            if (r.Top == 0)
                using (Pen p = new Pen(Skins.Colors.ButtonHighlight))
                    g.DrawLine(p, r.Left, r.Top, r.Right, r.Top); //top edge

            // The bottom line sits one pixel inside the header and starts one pixel in, so it
            // meets the left highlight without covering it.
            if (r.Bottom == headerHeight)
                using (Pen p = new Pen(Skins.Colors.ControlDark))
                    g.DrawLine(p, r.Left + 1, r.Bottom - 1, r.Right, r.Bottom - 1); //bottom edge
        }

        /// <summary>
        /// Needs the header hook, because its rectangle sets the gradient; touching it before
        /// OnHandleCreated would fail on a null header.
        /// </summary>
        private Brush HighLightBrush
        {
            get
            {
                if (this.m_highLightBrush == null)
                    this.m_highLightBrush = Skins.CreateGlassBrush(this.header.ClientRectangle, Skins.Colors.ButtonHighlight, Skins.Colors.ControlDarkDark);

                return this.m_highLightBrush;
            }
        }

        /// <summary>
        /// Gets the standard brush.
        /// </summary>
        /// <value>The standard brush.</value>
        public Brush StandardBrush
        {
            get
            {
                if (this.m_standardBrush == null)
                    this.m_standardBrush = Skins.CreateGlassBrush(this.header.ClientRectangle, Skins.Colors.ButtonFace, Skins.Colors.ControlDarkDark);

                return this.m_standardBrush;
            }
        }

        /// <summary>
        /// Made once from the skin's button text colour and never rebuilt, so a later change of
        /// skin colour does not reach the header text.
        /// </summary>
        private Brush TextBrush
        {
            get
            {
                if (this.m_textBrush == null)
                    this.m_textBrush = new SolidBrush(Skins.Colors.ButtonText);

                return this.m_textBrush;
            }
        }

        /// <summary>
        /// Draws the header.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object that specifies the drawing surface.</param>
        /// <param name="bounds">A <see cref="Rectangle"/> that represents the size and location of the bounding rectangle of the header column.</param>
        /// <param name="header">The <see cref="ColumnHeader"/> being processed.</param>
        /// <param name="state">The state of the header column.</param>
        public void DrawHeader(Graphics g, Rectangle bounds, ColumnHeader header, DrawItemState state)
        {
            SizeF s;
            StringFormat sf;

            // Text width plus 10 pixels of padding. For example, a caption 60 pixels wide gives
            // 70.
            s = g.MeasureString(header.Text, this.Font);

            int width = (int)s.Width + 10;
            // The bevel allowance moves the text right and, together with the height allowance, is
            // taken off when the column is narrow.
            int extra_w = 4; // the width of the bevelled edge
            int extra_h = 4; // the height of the bevelled edge
            Image icon = null;
            Rectangle r = bounds;

            if (header.TextAlign == HorizontalAlignment.Left)
            {
                sf = new StringFormat(StringFormatFlags.NoWrap);
                sf.Alignment = StringAlignment.Near;
                sf.Trimming = StringTrimming.EllipsisCharacter;
            }
            else if (header.TextAlign == HorizontalAlignment.Center)
            {
                sf = new StringFormat(StringFormatFlags.NoWrap);
                sf.Alignment = StringAlignment.Center;
                sf.Trimming = StringTrimming.EllipsisCharacter;
            }
            else
            {
                sf = new StringFormat(StringFormatFlags.NoWrap);
                sf.Alignment = StringAlignment.Far;
                sf.Trimming = StringTrimming.EllipsisCharacter;
            }
            // Every alignment uses no wrapping with an ellipsis, so text that is too long is cut
            // off on one line and vertically centred.
            sf.LineAlignment = StringAlignment.Center;

            // if there is an image assigned to the column header item
            if (header.ImageIndex != -1 && header.ImageList != null)
            {
                // first make sure there is an image in the image list at the requested index
                if (header.ImageIndex + 1 > header.ImageList.Images.Count)
                {
                    // the image index for the current ColumnHeader is invalid don't attempt to draw an image
                    icon = null;
                }
                else
                {
                    // draw the column header image
                    extra_w += 20;
                    // The image is scaled to 16 by 16 so it fits the fixed icon slot and the 20
                    // pixels kept for it.
                    using (Image source = header.ImageList.Images[header.ImageIndex])
                        icon = new Bitmap(source, 16, 16);
                }
            }

            // if the current column width is not wide enough to accomodate the current column header width adjust its position
            if ((width + extra_w + extra_h) > r.Width)
                width = r.Width - extra_w - extra_h;

            Rectangle rs = new Rectangle(r.Left + extra_w, r.Top, width, r.Height);

            Rectangle ri = Rectangle.Empty;
            // The icon is centred vertically from the column's height alone, not its top, which is
            // correct while the header starts at y = 0.
            if (icon != null)
                ri = new Rectangle(r.Left + 2, (r.Height - 16) / 2, 16, 16);

            Rectangle rf = r;
            // The fill is kept one pixel inside the column so the edge lines drawn after it are
            // not covered.
            rf.Inflate(-1, -1);

            if ((state & DrawItemState.HotLight) != 0)
                g.FillRectangle(this.HighLightBrush, rf);
            else
                g.FillRectangle(this.StandardBrush, rf);

            // when pressed
            if ((state & DrawItemState.Selected) != 0)
            {
                using (Pen p = new Pen(Skins.Colors.ControlDark))
                    g.DrawLine(p, r.Right - 1, r.Bottom - 1, r.Right - 1, r.Top + 1); //right edge

                using (Pen p = new Pen(Skins.Colors.ControlLightLight))
                    g.DrawLine(p, r.Right, r.Bottom - 1, r.Right, r.Top + 1); //right edge

                using (Pen p = new Pen(Skins.Colors.ControlDarkDark))
                {
                    g.DrawLine(p, r.Left + 1, r.Bottom - 2, r.Left + 1, r.Top + 1); //left edge
                    g.DrawLine(p, r.Left + 1, r.Top + 1, r.Right - 2, r.Top + 1); //top edge
                }

                using (Pen p = new Pen(Skins.Colors.ControlLight))
                {
                    g.DrawLine(p, r.Right - 2, r.Top + 1, r.Right - 2, r.Bottom - 2); //right edge
                    g.DrawLine(p, r.Right - 2, r.Bottom - 2, r.Left + 1, r.Bottom - 2); //bottom edge
                }

                using (Pen p = new Pen(Skins.Colors.ControlDark))
                    g.DrawLine(p, r.Right - 2, r.Bottom - 1, r.Left + 1, r.Bottom - 1); //bottom edge

                if (icon != null)
                {
                    ri.Offset(1, 1);
                    g.DrawImage(icon, ri);
                    ri.Offset(-1, -1);
                }
                // The offsets are undone straight after drawing so that rs and ri stay valid for
                // any later use.
                rs.Offset(1, 1);
                g.DrawString(header.Text, this.Font, this.TextBrush, rs, sf);
                rs.Offset(-1, -1);
            }
            else //when hovered or at rest
            {
                // Two lines in the header background colour first clear any pressed bevel left
                // from the last paint before the resting edge is drawn.
                using (Pen p = new Pen(HeaderBackColor))
                {
                    g.DrawLine(p, r.Right - 2, r.Bottom, r.Right - 2, r.Top + 1); //right edge
                    g.DrawLine(p, r.Right - 1, r.Bottom, r.Right - 1, r.Top + 1); //right edge
                }

                using (Pen p = new Pen(Skins.Colors.ControlDark))
                    g.DrawLine(p, r.Right - 1, r.Bottom - 1, r.Right - 1, r.Top + 1); //right edge

                using (Pen p = new Pen(Skins.Colors.ControlLightLight))
                    g.DrawLine(p, r.Right, r.Bottom - 2, r.Right, r.Top + 1); //right edge

                using (Pen p = new Pen(Skins.Colors.ControlDark))
                    g.DrawLine(p, r.Right - 2, r.Bottom - 1, r.Left + 1, r.Bottom - 1); //bottom edge

                g.DrawString(header.Text, this.Font, this.TextBrush, rs, sf);
                if (icon != null)
                    g.DrawImage(icon, ri);
            }

            if (icon != null)
                icon.Dispose();
        }

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="T:System.Windows.Forms.Message"/> to process.</param>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)Win32.Msgs.WM_NCPAINT:
                    if (Skins.UsingCustomColors)
                    {
                        // The default non-client paint runs first so that the skinned frame
                        // painted afterwards lies on top of it.
                        base.WndProc(ref m);
                        // The frame is drawn on the parent's DC in parent coordinates, which is
                        // why the control's Location is used as the origin.
                        IntPtr hdc = Win32.GetDCEx(this.Parent.Handle, IntPtr.Zero, Win32.DeviceContextValues.ParentClip);

                        using (Graphics g = Graphics.FromHdc(hdc))
                        {
                            //outer
                            Rectangle rect = new Rectangle(this.Location.X, this.Location.Y, this.Size.Width - 1, this.Size.Height - 1);
                            using (Pen p = new Pen(Skins.Colors.ButtonFace))
                                g.DrawRectangle(p, rect);

                            // Three nested one-pixel rings: skin button face, then a dark line,
                            // then the real background colour, which hides the default border
                            // underneath.
                            rect.Inflate(-1, -1);
                            using (Pen p = new Pen(Skins.Colors.ControlDark))
                                g.DrawRectangle(p, rect);

                            rect.Inflate(-1, -1);
                            using (Pen p = new Pen(base.BackColor))
                                g.DrawRectangle(p, rect);
                        }

                        // The DC was taken from the parent's window, so it must be released
                        // against that same window.
                        Win32.ReleaseDC(this.Parent.Handle, hdc);
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    } //end ListView class
}

using Microsoft.Win32.SafeHandles;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.Skins
{
    /// <summary>
    /// Customized version of the built-in NumericUpDown that supports skinning
    /// </summary>
    public class NumericUpDown : System.Windows.Forms.NumericUpDown
    {
        /// <summary>
        /// The skin mode is per control, so this control can turn skinning off or force it on
        /// whatever the application-wide setting is.
        /// </summary>
        private SkinMode m_skinMode;
        private NumericUpDownControl ctrlUpDown;
        private NumericEditControl ctrlEdit;

        /// <summary>
        /// Gets or sets the skin mode. This allows you to enable/disable the skinning or force it on for this control
        /// </summary>
        /// <value>The skin mode.</value>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public SkinMode SkinningMode
        {
            get { return m_skinMode; }
            set 
            {
                m_skinMode = value;
                // Turning skinning off puts back the requested colours. Switching it on later does
                // not reapply the skin colours.
                if (this.m_skinMode == SkinMode.Disabled)
                {
                    base.BackColor = m_fakeBackColor;
                    base.ForeColor = m_fakeForeColor;
                }
            }
        }

        public bool UsingCustomColors
        {
            get
            {
                // Unknown values act like Enabled and follow the application-wide setting.
                switch (m_skinMode)
                {
                    case SkinMode.Disabled:
                        return false;
                    case SkinMode.ForcedOn:
                        return true;
                    case SkinMode.Enabled:
                        return Skins.UsingCustomColors;
                    default:
                        return Skins.UsingCustomColors;
                }
            }
        }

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
                m_fakeBackColor = value;
                if (!UsingCustomColors)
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
                if (!UsingCustomColors)
                    base.ForeColor = value;
            }
        }

        /// <summary>
        /// GDI brushes handed back for WM_CTLCOLOR* messages. They have to live as long as the
        /// control, so they are deleted when the control is disposed or finalized.
        /// </summary>
        private IntPtr m_disabledBrush = (IntPtr)0;
        private IntPtr m_enabledBrush = (IntPtr)0;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericUpDown"/> class.
        /// </summary>
        /// <param name="mode">The skinning mode.</param>
        public NumericUpDown(SkinMode mode)
        {
            this.m_skinMode = mode;
            Win32.COLORREF disabledRef = new Win32.COLORREF(Skins.Colors.ButtonFace);
            Win32.COLORREF enabledRef = new Win32.COLORREF(Skins.Colors.ButtonHighlight);

            // Both brushes are always made, even when skinning is off, so the finalizer always has
            // handles to free.
            this.m_disabledBrush = Win32.CreateSolidBrush(disabledRef.ColorDWORD);
            this.m_enabledBrush = Win32.CreateSolidBrush(enabledRef.ColorDWORD);

            if (UsingCustomColors)
            {
                // The colours in place before the skin is applied become the requested colours
                // returned by the getters.
                m_fakeBackColor = base.BackColor;
                m_fakeForeColor = base.ForeColor;
                base.BackColor = Skins.Colors.ButtonHighlight;
                base.ForeColor = Skins.Colors.ButtonText;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericUpDown"/> class.
        /// </summary>
        public NumericUpDown()
            : this(SkinMode.Enabled)
        {
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // The children are hooked only if skinning is on when the handle is made; turning
            // skinning on later leaves them unhooked and the frame drawing then skips their
            // clipping.
            if (this.UsingCustomColors)
            {
                this.ctrlUpDown = new NumericUpDownControl(this);
                this.ctrlEdit = new NumericEditControl(this);
            }

            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Raises the EnabledChanged event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data</param>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // The frame is redrawn when the enabled state changes, before the base handler, so the
            // disabled fill shows at once.
            if (this.IsHandleCreated && this.UsingCustomColors) this.DoNCDraw();
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Raises the OnSizeChanged event
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.IsHandleCreated && this.UsingCustomColors) this.DoNCDraw();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Draws the no client area.
        /// </summary>
        public void DoNCDraw()
        {
            // The window DC covers the non-client area as well, so coordinates here are relative
            // to the window's outer corner and not its client area.
            IntPtr hdc = Win32.GetWindowDC(this.Handle);
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                Rectangle r = this.ClientRectangle;

                Win32.RECT winr;
                Win32.GetWindowRect(this.Handle, out winr);
                r = winr.ToRectangle();
                // The window rectangle is in screen coordinates; moving it to (0, 0) gives the
                // frame in window DC coordinates.
                r.Offset(-winr.Left, -winr.Top);
                g.Clip = new Region(r);

                // The edit box and button rectangles are cut out of the clip, so only the frame
                // around them is painted and the children keep their own painting.
                if (ctrlEdit != null)
                {
                    Win32.RECT editR;
                    Win32.GetWindowRect(this.ctrlEdit.Handle, out editR);
                    Rectangle r2 = editR.ToRectangle();
                    r2.Offset(-winr.Left, -winr.Top);
                    g.ExcludeClip(r2);
                }

                if (ctrlUpDown != null)
                {
                    Win32.RECT updownR;
                    Win32.GetWindowRect(this.ctrlUpDown.Handle, out updownR);
                    Rectangle r3 = updownR.ToRectangle();
                    r3.Offset(-winr.Left, -winr.Top);
                    g.ExcludeClip(r3);
                }


                Skins.DrawEditEdgeAndFill(g, r, this.Enabled);
            }
            Win32.ReleaseDC(this.Handle, hdc);

        }
        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="T:System.Windows.Forms.Message"/> to process.</param>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
        protected override void WndProc(ref Message m)
        {
            if (this.UsingCustomColors)
            {
                switch (m.Msg)
                {
                    case (int)Win32.Msgs.WM_PAINT:
                        IntPtr hdc = IntPtr.Zero;
                        Win32.PAINTSTRUCT ps;
                        // Under skinning the control's own client area is validated but not drawn;
                        // its visible surface comes from the child windows and the frame.
                        hdc = Win32.BeginPaint(this.Handle, out ps);
                        using(Graphics g = Graphics.FromHwnd(this.Handle))
                        {
                            // ClientRectangle returns a copy, so this Inflate changes nothing that
                            // is drawn.
                            this.ClientRectangle.Inflate(-1, -1);
                        }
                        Win32.EndPaint(this.Handle, ref ps);
                        break;
                    case (int)Win32.Msgs.WM_NCPAINT:
                        this.DoNCDraw();
                        break;
                    // The returned brush fills the control's background, and SetBkMode Transparent
                    // stops the text cell from painting its own background over it.
                    case (int)Win32.Msgs.WM_CTLCOLORSTATIC:
                        IntPtr handle = m.WParam;
                        
                        Win32.COLORREF dummy = new Win32.COLORREF(Skins.Colors.ButtonText);
                        Win32.SetTextColor(handle, (int)dummy.ColorDWORD);
                        Win32.SetBkMode(handle, Win32.BkMode.Transparent);
                        m.Result = this.m_disabledBrush;
                        break;
                    // When enabled the edit area uses the highlight brush and skin text colour;
                    // when disabled it uses the button face brush.
                    case (int)Win32.Msgs.WM_CTLCOLOREDIT:
                        IntPtr handle2 = m.WParam;
                        Win32.COLORREF foreRef;

                        if (this.Enabled)
                        {
                            m.Result = this.m_enabledBrush;
                            foreRef = new Win32.COLORREF(Skins.Colors.ButtonText);
                        }
                        else
                        {
                            m.Result = this.m_disabledBrush;
                            foreRef = new Win32.COLORREF(Skins.Colors.GrayText);
                        }
                        Win32.SetTextColor(handle2, (int)foreRef.ColorDWORD);
                        Win32.SetBkMode(handle2, Win32.BkMode.Transparent);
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

        /// <summary>
        /// Finalizes an instance of the <see cref="CalsaVel.RaldaVo.Skins.NumericUpDown"/> class. 
        /// </summary>
        ~NumericUpDown()
        {
            // Releases the GDI brushes made in the constructor; this is done here when the
            // control was never disposed.
            Win32.DeleteObject(this.m_disabledBrush);
            Win32.DeleteObject(this.m_enabledBrush);
        }

        /// <summary>
        /// Releases the resources used by the control, including the GDI brushes.
        /// </summary>
        /// <param name="disposing">true when called from Dispose; false when called from a finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Win32.DeleteObject(this.m_disabledBrush);
                Win32.DeleteObject(this.m_enabledBrush);
                this.m_disabledBrush = IntPtr.Zero;
                this.m_enabledBrush = IntPtr.Zero;
            }
        }

        /// <summary>
        /// An enumeration of available skinning modes for the numeric up down control
        /// </summary>
        public enum SkinMode
        {
            /// <summary>
            /// Skinning follows the skinning mode of the application
            /// </summary>
            Enabled,
            /// <summary>
            /// Skinning is disabled for this control
            /// </summary>
            Disabled,
            /// <summary>
            /// Skinning is forced on for this control, regardless of the skinning mode of the application
            /// </summary>
            ForcedOn,
            // the name the slideshow's designer code uses for the application's mode
            Default = Enabled
        }
    } //end NumericUpDown class

    /// <summary>
    /// The NativeWindow Hook for the up-down buttons of the numeric control
    /// </summary>
    internal class NumericUpDownControl : NativeWindow
    {
        /// <summary>
        /// The NativeWindow hook on the spinner's up-down button child, which draws both arrow
        /// buttons in skin colours.
        /// </summary>
        private NumericUpDown parent;
        private int m_Middle;
        private Rectangle m_rectUL;
        private Rectangle m_rectDR;
        private bool m_PressedUL = false;
        private bool m_PressedDR = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericUpDownControl"/> class.
        /// </summary>
        /// <param name="p">The parent.</param>
        public NumericUpDownControl(NumericUpDown p)
        {
            this.parent = p;
            // The up-down child is taken as Controls[0] and the edit box as Controls[1], following
            // the child order of the framework's NumericUpDown.
            IntPtr handle = p.Controls[0].Handle;
            this.AssignHandle(handle);
        }

        private void RecalcRects(Rectangle clientRectangle)
        {
            // Halves the client height. For example, a client rectangle from 0 to 20 gives a
            // middle of 10, with the upper button at y 0 to 10 and the lower at 10 to 20.
            this.m_Middle = (clientRectangle.Bottom + clientRectangle.Top) / 2;
            this.m_rectUL = clientRectangle;
            this.m_rectUL.Height = m_Middle;
            this.m_rectDR = clientRectangle;
            this.m_rectDR.Y = m_Middle;
            this.m_rectDR.Height = m_Middle;
        }

        private void DrawStuff(Graphics g, Rectangle r)
        {
            Brush bg = new SolidBrush((this.parent.Enabled) ? Skins.Colors.ButtonHighlight : Skins.Colors.ButtonFace);
            g.FillRectangle(bg, r);
            bg.Dispose();
            
            this.RecalcRects(r);

            Win32.POINT ptZero;
            ptZero = Cursor.Position;
            Win32.ScreenToClient(this.Handle, ref ptZero);
            // The names are crossed: MouseOverUL tests the lower rectangle and MouseOverDR the
            // upper, and the calls below are crossed the same way, so each button gets its own
            // hover state.
            bool MouseOverUL = this.m_rectDR.Contains(ptZero);
            bool MouseOverDR = this.m_rectUL.Contains(ptZero);

            Skins.DrawButtonEdge(g, m_rectUL, this.m_PressedUL, MouseOverDR, this.parent.Enabled, false);
            Skins.DrawButtonEdge(g, m_rectDR, this.m_PressedDR, MouseOverUL, this.parent.Enabled, false);
            Rectangle rTriangleUL = m_rectUL;
            Rectangle rTriangleDR = m_rectDR;
            // Each triangle is kept one pixel in from the sides so it does not touch the button
            // edge.
            rTriangleUL.Inflate(-1, 0);
            rTriangleDR.Inflate(-1, 0);
            Skins.DrawTriangle(g, rTriangleUL, Skins.Direction.Up, this.m_PressedUL, this.parent.Enabled);
            Skins.DrawTriangle(g, rTriangleDR, Skins.Direction.Down, this.m_PressedDR, this.parent.Enabled);
        }

        /// <summary>
        /// Invokes the default window procedure associated with this window.
        /// </summary>
        /// <param name="m">A <see cref="T:System.Windows.Forms.Message"/> that is associated with the current Windows message.</param>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)Win32.Msgs.WM_PAINT:
                    if (this.parent.UsingCustomColors)
                    {
                        Win32.PAINTSTRUCT lpPaint;
                        lpPaint = new Win32.PAINTSTRUCT();
                        IntPtr hdc = Win32.BeginPaint(m.HWnd, out lpPaint);

                        // BeginPaint validates the region; drawing goes through a Graphics on the
                        // whole window, so the complete button pair is redrawn every time.
                        using (Graphics g = Graphics.FromHwnd(this.Handle))
                        {
                            Win32.RECT r = Win32.GetClientRect(this.Handle);
                            Rectangle rect = r.ToRectangle();
                            this.DrawStuff(g, rect);
                        }
                        Win32.EndPaint(m.HWnd, ref lpPaint);
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                case (int)Win32.Msgs.WM_NCPAINT:
                    if (this.parent.UsingCustomColors)
                    {
                        // The buttons have no frame of their own; their non-client paint draws the
                        // parent's frame instead.
                        this.parent.DoNCDraw();
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                // Erasing is left out under skinning because DrawStuff fills the full client area.
                case (int)Win32.Msgs.WM_ERASEBKGND:
                    if (parent.UsingCustomColors)
                    {
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                case (int)Win32.Msgs.WM_LBUTTONDOWN:
                    Win32.POINT ptZero;
                    ptZero = Cursor.Position;
                    // The pressed half comes from the rectangles worked out at the last paint, so
                    // a press before the first paint presses neither half.
                    Win32.ScreenToClient(this.Handle, ref ptZero);
                    this.m_PressedUL = this.m_rectUL.Contains(ptZero);
                    this.m_PressedDR = this.m_rectDR.Contains(ptZero);
                    base.WndProc(ref m);
                    break;
                // Both halves are released whatever the cursor position; the base handler still
                // does the actual value stepping.
                case (int)Win32.Msgs.WM_LBUTTONUP:
                    this.m_PressedUL = false;
                    this.m_PressedDR = false;
                    base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    } //end NumericUpDownControl class

    /// <summary>
    /// The NativeWindow Hook for the numeric edit control
    /// </summary>
    internal class NumericEditControl : NativeWindow
    {
        /// <summary>
        /// The NativeWindow hook on the spinner's edit child; it takes over painting only while the
        /// control is disabled under skinning.
        /// </summary>
        private NumericUpDown parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericEditControl"/> class.
        /// </summary>
        /// <param name="p">The parent.</param>
        public NumericEditControl(NumericUpDown p)
        {
            this.parent = p;
            IntPtr handle = p.Controls[1].Handle;
            this.AssignHandle(handle);
        }

        /// <summary>
        /// Invokes the default window procedure associated with this window.
        /// </summary>
        /// <param name="m">A <see cref="T:System.Windows.Forms.Message"/> that is associated with the current Windows message.</param>
        /// <PermissionSet><IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand for Path, PathDiscovery, and Read for all files"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlEvidence"/><IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)Win32.Msgs.WM_PAINT:
                    // When enabled, the edit box paints itself with the colours set through
                    // WM_CTLCOLOREDIT.
                    if (this.parent.UsingCustomColors && !this.parent.Enabled)
                    {
                        Win32.PAINTSTRUCT lpPaint;
                        lpPaint = new Win32.PAINTSTRUCT();
                        IntPtr hdc = Win32.BeginPaint(Handle, out lpPaint);

                        using (Graphics g = Graphics.FromHwnd(this.Handle))
                        {
                            // Uses the parent's client rectangle, not the edit box's own, so the
                            // fill can go past the edit box's area and is clipped by its window.
                            Rectangle r = parent.ClientRectangle;
                            g.FillRectangle(new SolidBrush(Skins.Colors.ButtonFace), r);
                            Rectangle r2 = r;
                            // Widened by two pixels each side so the grey text starts at the same
                            // left position as the edit box's own text.
                            r2.Inflate(2, 0);
                            StringFormat sf = new StringFormat();
                            sf.Alignment = StringAlignment.Near;
                            sf.LineAlignment = StringAlignment.Near;
                            sf.FormatFlags = StringFormatFlags.LineLimit;

                            using(Brush b = new SolidBrush(Skins.Colors.GrayText))
                                g.DrawString(this.parent.Text, this.parent.Font, b, r2, sf);
                        }
                        Win32.EndPaint(Handle, ref lpPaint);
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;
                case (int)Win32.Msgs.WM_NCPAINT:
                    if (this.parent.UsingCustomColors)
                    {
                        this.parent.DoNCDraw();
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
    }
}

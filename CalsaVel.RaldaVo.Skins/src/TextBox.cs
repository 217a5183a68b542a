/*
 * Text box whose skinned look is switched by Skins.UsingCustomColors. While skinning is on, the
 * base colors stay on the skin palette, and the public BackColor and ForeColor only record what
 * callers ask for. With skinning on and a Fixed3D border, it paints its own border onto the parent
 * on non-client paint, move and resize, and it draws the text of a disabled box in gray itself.
 * Wheel messages go to SpecialMouseWheel when it has handlers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Summary description for TextBox.
	/// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
	public class TextBox : System.Windows.Forms.TextBox
	{
		private const int WM_GETDLGCODE = 0x0087;
		private const int DLGC_WANTARROWS = 0x0001;
		private const int DLGC_WANTCHARS = 0x0080;

		/// <summary>
		/// The BackColor and ForeColor getters return these. They reach the base control only when
		/// set while skinning is off.
		/// </summary>
		private Color m_fakeBackColor = SystemColors.Window;
		private Color m_fakeForeColor = SystemColors.WindowText;
		[Browsable (true),Category("Appearance")]
		public new Color BackColor 
		{
			get
			{
				return m_fakeBackColor;
			}
			set
			{
				m_fakeBackColor = value;
				if (!Skins.UsingCustomColors)
					base.BackColor = value;
			}
		}
		[Browsable (true),Category("Appearance")]
		public new Color ForeColor 
		{
			get
			{
				return m_fakeForeColor;
			}
			set
			{
				m_fakeForeColor = value;
				if (!Skins.UsingCustomColors)
					base.ForeColor = value;
			}
		}

		public TextBox()
		{
			if (Skins.UsingCustomColors)
			{
				BorderStyle = BorderStyle.FixedSingle;
				base.BackColor = Skins.Colors.ControlDarkDark;
				base.ForeColor = Skins.Colors.WindowText;
			}
		}

		private void DoNCPaint()
		{
			if (Parent==null) return;
			if (!Visible) return;
			
			// The border is drawn on the parent's DC at Bounds, in parent coordinates, so it can
			// cover the edge outside this window's client area.
			IntPtr parentDC = Win32.GetDCEx(Parent.Handle,IntPtr.Zero, Win32.DeviceContextValues.ParentClip);
			using (Graphics graphics = Graphics.FromHdc(parentDC))
			{
				Rectangle rectWindow = Bounds;
				Skins.DrawEditEdgeAnd1(graphics, rectWindow, Enabled);
			}
			// The DC is released against the same parent handle it came from.
			Win32.ReleaseDC(Parent.Handle, parentDC);
		}

		public event MouseEventHandler SpecialMouseWheel;

		protected override void  WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case Win32.WM_NCPAINT:
					if (Skins.UsingCustomColors && BorderStyle==BorderStyle.Fixed3D)
						DoNCPaint();
					else
					{
						base.WndProc(ref m);
					}
					break;
				case Win32.WM_PAINT:
					// For a disabled Fixed3D box under skinning, the box is filled with ButtonFace
					// and the text is drawn in GrayText. The text is vertically centered in a
					// rectangle widened by one pixel on each side.
					if (Skins.UsingCustomColors && BorderStyle==BorderStyle.Fixed3D && !Enabled)
					{
						Win32.PAINTSTRUCT ps;
						Win32.BeginPaint(Handle, out ps);
						using (Graphics g = Graphics.FromHwnd(Handle))
						{
							Rectangle r = this.ClientRectangle;
							using (Brush b = new SolidBrush(Skins.Colors.ButtonFace))
							{
								g.FillRectangle(b, r);
							}
							Rectangle rDraw = r;
							rDraw.Inflate(1,0);
							StringFormat sf = new StringFormat();
							sf.Alignment = StringAlignment.Near;
							sf.LineAlignment = StringAlignment.Center;
							sf.FormatFlags = StringFormatFlags.LineLimit;
							using (Brush b = new SolidBrush(Skins.Colors.GrayText))
							{
								g.DrawString(this.Text, this.Font, b, (RectangleF)rDraw, sf);
							}
						}
						Win32.EndPaint(Handle, ref ps);
					}
					else
						base.WndProc(ref m);
					break;
				case Win32.WM_MOUSEWHEEL:	
				{
					if (SpecialMouseWheel!=null)
					{
						// handle mouse wheel
						Point pt= PointToClient(Cursor.Position);
						if (ClientRectangle.Contains(pt))
						{
							// The high word of WParam holds the wheel delta, and the short cast
							// keeps its sign: 0xFF880000 shifted by 16 is 0xFF88, which gives
							// -120.
							long l=(long)m.WParam;
							MouseEventArgs e = new MouseEventArgs(MouseButtons.None, 0, pt.X, pt.Y, (short)(l>>16));
							SpecialMouseWheel(this, e);
							// Returns zero when handled. A wheel outside the client area returns 1
							// and never reaches the base handler.
							m.Result = System.IntPtr.Zero;
						}
						else
							m.Result = (IntPtr)1;
					}
					else
						base.WndProc(ref m);
				}
				break;
				case WM_GETDLGCODE:
					// Claims arrow keys and characters for every query, so a dialog host passes
					// them to the box.
					m.Result = (IntPtr)(DLGC_WANTARROWS | DLGC_WANTCHARS);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		protected override void  OnLocationChanged(EventArgs e)
		{
			// The border is redrawn after a move, since it lives on the parent's surface.
			if (Skins.UsingCustomColors && BorderStyle==BorderStyle.Fixed3D)
				DoNCPaint();
			base.OnLocationChanged(e);
		}

		protected override void  OnSizeChanged(EventArgs e)
		{
			if (Skins.UsingCustomColors && BorderStyle==BorderStyle.Fixed3D)
				DoNCPaint();
			base.OnSizeChanged(e);
		}

		protected override void  OnEnabledChanged(EventArgs e)
		{
			// Only the base back color changes here, to ControlDarkDark or ControlLight. The
			// stored BackColor stays as it was.
			if (Skins.UsingCustomColors)
			{
				if (Enabled)
					base.BackColor = Skins.Colors.ControlDarkDark;
				else
					base.BackColor = Skins.Colors.ControlLight;
			}		
			
			base.OnEnabledChanged(e);
		}
	}
}

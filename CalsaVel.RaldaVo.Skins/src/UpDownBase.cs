using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace CalsaVel.RaldaVo.Skins
{
	public abstract class UpDownBase : System.Windows.Forms.UpDownBase
	{
		private const int WM_CTLCOLORSTATIC = 0x0138;

		public enum SkinMode
		{
			Enabled,
			Disabled,
			ForcedOn,
			// the names the capture panel uses: a plain forms up-down, and one on a dark panel
			FormsUpDown = Disabled,
			Dark = ForcedOn
		}

		/// <summary>
		/// Disabled and ForcedOn override the global Skins switch; Enabled follows it.
		/// </summary>
		private SkinMode m_skinMode;
		private UpDownControl m_upDown;
		private EditControl m_Edit;

		[Browsable (true),Category("Appearance")]
		public SkinMode SkinningMode 
		{
			get {return m_skinMode;}
			set {
					m_skinMode=value;
					if (m_skinMode==SkinMode.Disabled)
					{
						// Turning skinning off puts back the colors that were stored while the
						// theme colors were painted.
						base.BackColor = m_fakeBackColor;
						base.ForeColor = m_fakeForeColor;
					}
				}
		}

		public UpDownBase():this(SkinMode.Enabled)
		{
		}

		public UpDownBase(SkinMode mode)
		{
			m_skinMode = mode;
			
			Win32.COLORREF colorref=new Win32.COLORREF(Skins.Colors.ButtonFace);
			// These GDI brushes are returned from the WM_CTLCOLOR handlers, so they must live as
			// long as the control; Dispose or the finalizer frees them.
			m_disabledBrush = Win32.CreateSolidBrush(colorref.ColorDWORD);
			colorref=new Win32.COLORREF(Skins.Colors.ButtonHighlight);
			m_enabledBrush = Win32.CreateSolidBrush(colorref.ColorDWORD);

			// This reads the skin mode given to the constructor, so a theme chosen later through
			// SkinningMode does not swap the colors.
			if (UsingCustomColors)
			{
				//our fake BackColor so we can return it if not using custom colors
				//so that if you uncheck SkinOn property then it still looks right!
				m_fakeBackColor=base.BackColor;
				m_fakeForeColor=base.ForeColor;
				base.BackColor = Skins.Colors.ButtonHighlight;
				base.ForeColor = Skins.Colors.ButtonText;
			}
		}

		~UpDownBase()
		{
			Win32.DeleteObject(m_disabledBrush);
			Win32.DeleteObject(m_enabledBrush);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				Win32.DeleteObject(m_disabledBrush);
				Win32.DeleteObject(m_enabledBrush);
				m_disabledBrush = IntPtr.Zero;
				m_enabledBrush = IntPtr.Zero;
			}
		}

		public bool UsingCustomColors
		{
			get 
			{
				switch (m_skinMode)
				{
					case SkinMode.Disabled:
						return false;
					case SkinMode.ForcedOn:
						return true;
					case SkinMode.Enabled:
					default:
						return Skins.UsingCustomColors;
				}
			}
		}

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
				if (!UsingCustomColors)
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
				if (!UsingCustomColors)
					base.ForeColor = value;
			}
		}

		//small hack to make sure we subclass the TextBox (but don't count on it!)
		//blinking cursor causes problems, too tricky to get done right
		//doing this does add overhead and might not always work
		//probably should control up buttons manually
		protected override void OnHandleCreated(EventArgs e)
		{
			// The native child windows are only hooked when skinning is on at handle creation; if
			// they stay null, DoNCDraw does not exclude their areas.
			if (UsingCustomColors)
			{
				m_upDown = new UpDownControl(this);
				m_Edit = new EditControl(this);
			}
			base.OnHandleCreated (e);
		}

		//make sure background gets updated!
		protected override void OnEnabledChanged(EventArgs e)
		{
			if (IsHandleCreated && UsingCustomColors)
				DoNCDraw();
			base.OnEnabledChanged (e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (IsHandleCreated && UsingCustomColors)
				DoNCDraw();
			base.OnSizeChanged (e);
		}

		public void DoNCDraw()
		{
			// A window DC uses window coordinates, so the window rectangle is moved to start at
			// 0,0.
			IntPtr hdc = Win32.GetWindowDC(Handle);
			using(Graphics g = Graphics.FromHdc(hdc))
			{
				Rectangle r = ClientRectangle;
				//get update rect, note updn window can extend beyond edge so I 
				//do not use the update rect paramter given
				Win32.RECT lWinRect;
				Win32.GetWindowRect(Handle, out lWinRect);
				r = lWinRect.ToRectangle();

				//set up clip area
				r.Offset(-lWinRect.Left, -lWinRect.Top);
				g.Clip = new Region(r);
				//exclude the other guys which paint themselves
				if (m_Edit!=null)
				{
					Win32.RECT lEditRect;
					Win32.GetWindowRect(m_Edit.Handle, out lEditRect);
					Rectangle rEdit = lEditRect.ToRectangle();
					rEdit.Offset(-lWinRect.Left, -lWinRect.Top);
					// The edit and the up-down child paint themselves, so their areas are clipped
					// out to avoid overdrawing them.
					g.ExcludeClip(rEdit);
				}
				if (m_upDown!=null)
				{
					Win32.RECT lUpDownRect;
					Win32.GetWindowRect(m_upDown.Handle, out lUpDownRect);
					Rectangle rUpDown = lUpDownRect.ToRectangle();
					rUpDown.Offset(-lWinRect.Left, -lWinRect.Top);
					g.ExcludeClip(rUpDown);
				}
				Skins.DrawEditEdgeAndFill(g, r, Enabled);
			}
			Win32.ReleaseDC(Handle, hdc);
		}

		private IntPtr m_disabledBrush = IntPtr.Zero;
		private IntPtr m_enabledBrush = IntPtr.Zero;

		protected override void WndProc(ref Message m)
		{
			if (UsingCustomColors)
				switch (m.Msg)
				{
					case Win32.WM_PAINT:
						Win32.PAINTSTRUCT ps;
						IntPtr hDC = Win32.BeginPaint(Handle, out ps);
						// The client area is only validated here, not drawn; the children and the
						// non-client pass cover the visible parts.
						using(Graphics g = Graphics.FromHwnd(Handle))
						{
							Rectangle r = ClientRectangle;
							r.Inflate(-1,-1);
						}
						Win32.EndPaint(Handle, ref ps);
						return;

					case Win32.WM_NCPAINT:
						DoNCDraw();
						return;
			
					case WM_CTLCOLORSTATIC:
					{
						IntPtr pDC = m.WParam;
						Win32.COLORREF colorref = new Win32.COLORREF(Skins.Colors.ButtonText);
						Win32.SetTextColor(pDC, (Int32)colorref.ColorDWORD);
						Win32.SetBkMode(pDC, Win32.BkMode.Transparent);
						// The brush returned here paints the static child's background.
						m.Result = m_disabledBrush;
						break;
					}
					case Win32.WM_CTLCOLOREDIT:
					{
						IntPtr pDC = m.WParam;
						Win32.COLORREF colorref;
						if (Enabled)
						{
							m.Result = m_enabledBrush;
							colorref = new Win32.COLORREF(Skins.Colors.ButtonText);
						}
						else
						{
							m.Result = m_disabledBrush;
							colorref = new Win32.COLORREF(Skins.Colors.GrayText);
						}
						Win32.SetTextColor(pDC, (Int32)colorref.ColorDWORD);
						Win32.SetBkMode(pDC, Win32.BkMode.Transparent);
						break;
					}
					default:
						base.WndProc(ref m);
						break;
				}
			else
				base.WndProc(ref m);
		}

	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	////////////////////////////////////////////////////////
	/// <summary> Class for drawing the up-down buttons.
	/// <para>This is easier then trying to subclass them and use shortcut tricks</para>
	/// <para>So we just draw them.. you can try trapping the button messages instead if you want</para>
	/// <para>But it's really not much work to just do the drawing and it looks about right</para>
	/// </summary>
	internal class UpDownControl : NativeWindow
	{
		private const int WM_ERASEBKGND = 0x0014;

		/// <summary> Initialize the updown buttons drawing code</summary>
		/// <param name="p">the parent UpDownTextBox</param>
		public UpDownControl(UpDownBase p)
		{
			// This assumes that Controls[0] is the native up-down button window.
			parent=p;
			IntPtr hWnd=p.Controls[0].Handle;
			AssignHandle(hWnd);
		}

		private UpDownBase parent;
		private int m_Middle=0;
		private Rectangle m_rectUL;
		private Rectangle m_rectDR;
		bool m_PressedUL=false;
		bool m_PressedDR=false;

		private void RecalcRects(Rectangle clientRectangle)
		{
			// Middle of the height; the top half is the up button and the bottom half is the down
			// button. For Top 0 and Bottom 20, both get a height of 10. When Top is not zero,
			// Height = m_Middle is larger than half.
			m_Middle = (clientRectangle.Bottom+clientRectangle.Top) / 2;
			m_rectUL = clientRectangle;
			m_rectUL.Height = m_Middle;
			m_rectDR = clientRectangle;
			m_rectDR.Y = m_Middle;
			m_rectDR.Height = m_Middle;
		}

		private void DrawStuff(Graphics g, Rectangle r)
		{
			// The hover state is worked out from the current cursor position every time the
			// buttons are painted.
			Brush bgBrush=new SolidBrush(parent.Enabled?Skins.Colors.ButtonHighlight:Skins.Colors.ButtonFace);
			g.FillRectangle(bgBrush,r);
			RecalcRects(r);
			bool PointUL;
			bool PointDR;
			//check if button pressed
			Win32.POINT point = Cursor.Position;
			Win32.ScreenToClient(Handle, ref point);
			PointDR = m_rectDR.Contains(point);
			PointUL = m_rectUL.Contains(point);

			// draw button borders
			Skins.DrawButtonEdge(g, m_rectUL, m_PressedUL, PointUL, parent.Enabled, false);
			Skins.DrawButtonEdge(g, m_rectDR, m_PressedDR, PointDR, parent.Enabled, false);

			//draw triangles
			Rectangle rUL = m_rectUL;
			Rectangle rDR = m_rectDR;
			rUL.Inflate(-1,0);
			rDR.Inflate(-1,0);
			Skins.DrawTriangle(g, rUL, Skins.Direction.Up, m_PressedUL, parent.Enabled);
			Skins.DrawTriangle(g, rDR, Skins.Direction.Down, m_PressedDR, parent.Enabled);
	
			
		}	
		
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case Win32.WM_PAINT:
					if (parent.UsingCustomColors)
					{
						Win32.PAINTSTRUCT ps = new Win32.PAINTSTRUCT();
						IntPtr hDC=Win32.BeginPaint(m.HWnd, out ps);
						using(Graphics g = Graphics.FromHwnd(Handle))
						{
							Win32.RECT r = Win32.GetClientRect(Handle);
							Rectangle rr = r.ToRectangle();
							DrawStuff(g, rr);
						}
						Win32.EndPaint(m.HWnd, ref ps);
					}
					else
						base.WndProc(ref m);
					break;

				case Win32.WM_NCPAINT:
				{
					if (parent.UsingCustomColors)
					{
						parent.DoNCDraw();
					}
					else
						base.WndProc(ref m);
					break;
				}

				case WM_ERASEBKGND:
				{
					// With custom colors the erase is skipped, because WM_PAINT fills the whole
					// client area and a separate erase would flicker.
					if (!parent.UsingCustomColors)
						base.WndProc(ref m);
					break;
				}

				case Win32.WM_LBUTTONDOWN:
				{
					Win32.POINT point = Cursor.Position;
					Win32.ScreenToClient(Handle, ref point);
					// Records which half was pressed before the native control handles the click,
					// so the next paint shows it pressed.
					m_PressedUL = m_rectUL.Contains(point);
					m_PressedDR = m_rectDR.Contains(point);
					base.WndProc(ref m);
					break;
				}

				case Win32.WM_LBUTTONUP:
				{
					m_PressedUL = false;
					m_PressedDR = false;
					base.WndProc(ref m);
					break;
				}
				default:
					base.WndProc(ref m);
					break;
			}
		}

		


	}
}

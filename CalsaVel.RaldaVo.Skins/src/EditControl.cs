using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	////////////////////////////////////////////////////////
	/// <summary> Class for drawing the edit control-part in a UpDown control.</summary>
	internal class EditControl : NativeWindow
	{
		/// <summary> Initialize the updown textbox part drawing code</summary>
		/// <param name="p">the parent UpDownTextBox</param>
		public EditControl(UpDownBase p)
		{
			parent=p;
			// This assumes that Controls[1] is the native edit window.
			IntPtr hWnd=p.Controls[1].Handle;
			AssignHandle(hWnd);
		}

		private UpDownBase parent;

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case  Win32.WM_PAINT:
					if (parent.UsingCustomColors)
					{
						// Only a disabled edit is drawn by hand; when enabled, the native control
						// paints using the WM_CTLCOLOREDIT colors set by the parent.
						if (!parent.Enabled)
						{
							Win32.PAINTSTRUCT ps;
							Win32.BeginPaint(Handle, out ps);
							using (Graphics g=Graphics.FromHwnd(Handle))
							{
								// The parent's client rectangle is used as the fill area; painting
								// is limited to this edit window anyway.
								Rectangle r = parent.ClientRectangle;
								g.FillRectangle(new SolidBrush(Skins.Colors.ButtonFace), r);
					
								// Draw the text string in the control with a custom color.
								Rectangle rText = r;
								rText.Inflate(2, 0);
								StringFormat sf = new StringFormat();
								sf.Alignment = StringAlignment.Near;
								sf.LineAlignment = StringAlignment.Near;
								sf.FormatFlags = StringFormatFlags.LineLimit;
								Brush b=new SolidBrush(Skins.Colors.GrayText);
								g.DrawString(parent.Text, parent.Font, b, 
									(RectangleF) rText, sf);
							}
							Win32.EndPaint(Handle, ref ps);
						}
						else base.WndProc(ref m);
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

				default:
					base.WndProc(ref m);
					break;
			}
		}

	}
}

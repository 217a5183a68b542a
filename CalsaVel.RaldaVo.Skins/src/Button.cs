/*
 * Button that, while skin custom colors are on, tracks hover and left-button press itself and
 * paints its edge and centered text in the skin colors. With custom colors off, it paints as a
 * standard button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Push button that, with custom colors on, paints itself with Skins.DrawButtonEdge and the
	/// skin text colors.
	/// </summary>
	public class Button : System.Windows.Forms.Button
	{
		private bool m_pressed = false;
		private bool m_over = false;

		public Button()
		{
			if (Skins.UsingCustomColors)
			{
				base.BackColor = Skins.Colors.ButtonFace;
				base.ForeColor = Skins.Colors.ButtonText;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			m_over = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			m_over = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Only the left button counts as a press; Invalidate repaints the button with the new
			// state.
			m_pressed = (e.Button == MouseButtons.Left);
			Invalidate();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			m_pressed = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Skins.UsingCustomColors)
			{
				base.OnPaint(e);
				return;
			}
			Graphics g = e.Graphics;
			Rectangle r = ClientRectangle;
			Skins.DrawButtonEdge(g, r, m_pressed, m_over, Enabled, Focused && ShowFocusCues);
			// The text shifts one pixel right and down only while the button is held with the
			// pointer over it, so it moves back when the pointer leaves during the press.
			if (m_pressed && m_over)
				r.Offset(1, 1);
			TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
			// Disabled buttons draw their text in the skin's gray text color.
			TextRenderer.DrawText(g, Text, Font, r, Enabled ? Skins.Colors.ButtonText : Skins.Colors.GrayText, flags);
		}
	}
}

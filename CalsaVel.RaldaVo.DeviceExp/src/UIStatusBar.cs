/*
 * Draws a two-line status strip: the control's Text on top and StatusText below. It repaints when
 * either changes or the control is resized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Two lines under the clip view: Text is the running worker's status, StatusText the media
	/// details of the selected clip.
	/// </summary>
	public class UIStatusBar : Control
	{
		private Controller m_controller;
		private string m_statusText = String.Empty;

		public UIStatusBar()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public void SetController(Controller c)
		{
			m_controller = c;
		}

		public string StatusText
		{
			get { return m_statusText; }
			set
			{
				m_statusText = value ?? String.Empty;
				Invalidate();
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Each line is one font height tall, starting at y = 1. With a 13-pixel font the rows
			// start at 1 and 14, and text too long for the width ends in an ellipsis.
			int line = Font.Height;
			TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(0, 1, Width, line), ForeColor, flags);
			TextRenderer.DrawText(e.Graphics, m_statusText, Font, new Rectangle(0, 1 + line, Width, line), ForeColor, flags);
		}
	}
}

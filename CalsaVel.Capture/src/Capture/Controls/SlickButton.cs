using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.Capture.Controls
{
	/// <summary>
	/// A flat button drawn as its backdrop image on a color. With AllowDrag it follows the mouse
	/// horizontally inside its parent while the left button is down (the shuttle thumb) and raises
	/// DragFinished when released.
	/// </summary>
	public class SlickButton : Control
	{
		private Image myBackdrop;
		private bool myDragging;
		private int myGrabX;

		public bool AllowDrag;
		public event EventHandler Dragging;
		public event EventHandler DragFinished;

		public SlickButton()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public Image BackdropImage
		{
			get { return myBackdrop; }
			set { myBackdrop = value; Invalidate(); }
		}

		public Color ControlColor
		{
			get { return BackColor; }
			set { BackColor = value; }
		}

		public bool IsDragging
		{
			get { return myDragging; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (myBackdrop != null)
				e.Graphics.DrawImage(myBackdrop, 0, 0, Width, Height);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (AllowDrag && e.Button == MouseButtons.Left)
			{
				myDragging = true;
				myGrabX = e.X;
				Capture = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!myDragging || Parent == null)
				return;
			int left = Math.Max(0, Math.Min(Parent.ClientSize.Width - Width, Left + e.X - myGrabX));
			if (left != Left)
			{
				Left = left;
				if (Dragging != null)
					Dragging(this, EventArgs.Empty);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!myDragging)
				return;
			myDragging = false;
			Capture = false;
			if (DragFinished != null)
				DragFinished(this, EventArgs.Empty);
		}
	}
}

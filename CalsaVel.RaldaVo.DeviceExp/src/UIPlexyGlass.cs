using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// A pane laid over a control while a worker needs it left alone; it takes the clicks and keys
	/// meant for the control below.
	/// </summary>
	public class UIPlexyGlass : Control
	{
		private readonly WorkerManager m_manager;

		public UIPlexyGlass(Control parent, Control covered, WorkerManager manager)
		{
			m_manager = manager;
			SetStyle(ControlStyles.Selectable, true);
			Visible = false;
			BackColor = SystemColors.ControlDark;
			Bounds = covered == parent ? parent.ClientRectangle
				: parent.RectangleToClient(covered.RectangleToScreen(covered.ClientRectangle));
			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			parent.Controls.Add(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_manager.PlexyDisposing(this);
			base.Dispose(disposing);
		}
	}
}

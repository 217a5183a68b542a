using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture.Controls
{
	/// <summary>
	/// The capture preview area. It shows the preview format the controller reports; the frames
	/// themselves are drawn by the device's preview output into this window.
	/// </summary>
	public class SpVideoPanel : System.Windows.Forms.Panel
	{
		private readonly CaptureController myController;
		private string myFormat = String.Empty;

		public SpVideoPanel(CaptureController controller)
		{
			myController = controller;
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
			if (myController != null)
				myController.PreviewFormatChangedEvent += HandlePreviewFormatChanged;
		}

		public string FormatText
		{
			get { return myFormat; }
		}

		private void HandlePreviewFormatChanged(object sender, VideoInfoEventArgs args)
		{
			myFormat = String.Format("{0} x {1}, {2:0.##} fps", args.Width, args.Height, args.FrameRate);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (myFormat.Length > 0)
				TextRenderer.DrawText(e.Graphics, myFormat, Font, ClientRectangle, Color.Gray, TextFormatFlags.Bottom | TextFormatFlags.Right);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && myController != null)
				myController.PreviewFormatChangedEvent -= HandlePreviewFormatChanged;
			base.Dispose(disposing);
		}
	}
}

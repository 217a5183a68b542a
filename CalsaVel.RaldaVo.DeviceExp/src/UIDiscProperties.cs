using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Shows a device's name, location and clips and lets the user rename it and choose the
	/// folder its clips are imported into; OK applies both.
	/// </summary>
	public class UIDiscProperties : Form
	{
		private readonly DeviceStorage m_storage;
		private readonly TextBox tbName = new TextBox();
		private readonly TextBox tbCaptureFolder = new TextBox();

		public UIDiscProperties(Controller c, DeviceStorage storage)
		{
			m_storage = storage;
			Text = storage.Name;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(420, 150);

			tbName.Text = storage.Name;
			tbName.SetBounds(12, 12, 396, 20);
			Label location = new Label();
			// Shows the root path followed by the clip count; a device with 12 clips ends in "
			// (12)".
			location.Text = storage.RootPath + "  (" + storage.ClipList.Count + ")";
			location.SetBounds(12, 40, 396, 20);
			tbCaptureFolder.Text = storage.CapturePath;
			tbCaptureFolder.SetBounds(12, 68, 396, 20);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(252, 112, 75, 25);
			// Runs before the form closes through the button's DialogResult, so the storage is
			// already updated when ShowDialog returns OK. The name is set even when empty. An
			// empty or unchanged capture box leaves CapturePath as it is.
			ok.Click += delegate
			{
				m_storage.Name = tbName.Text;
				if (tbCaptureFolder.Text.Length > 0 && tbCaptureFolder.Text != m_storage.CapturePath)
					m_storage.CapturePath = tbCaptureFolder.Text;
			};
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(333, 112, 75, 25);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { tbName, location, tbCaptureFolder, ok, cancel });
		}
	}
}

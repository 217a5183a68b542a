/*
 * A fixed-size modal dialog with two radio choices, a folder path box and an address box. Setting
 * DeviceSettings copies the given object and fills the controls from it. OK writes the controls
 * back into that copy and closes with DialogResult.OK, while Cancel closes without touching it.
 * After ShowDialog returns OK, callers read DeviceSettings to get the edited copy, and their own
 * object stays as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.XDCAMExp
{
	/// <summary>
	/// Chooses the XDCAM device: a mounted disc folder (file access mode) or the device's network
	/// address (FTP). DeviceSettings goes in and, after OK, comes out changed.
	/// </summary>
	public class UIXDCAMDevice : Form
	{
		private readonly Controller m_controller;
		private readonly RadioButton rbFileAccess = new RadioButton();
		private readonly RadioButton rbFtp = new RadioButton();
		private readonly System.Windows.Forms.TextBox tbPath = new System.Windows.Forms.TextBox();
		private readonly System.Windows.Forms.TextBox tbIpAddress = new System.Windows.Forms.TextBox();
		private readonly System.Windows.Forms.Button btnOK = new System.Windows.Forms.Button();
		private DeviceSettings m_settings = new DeviceSettings();

		public UIXDCAMDevice(Controller c)
		{
			m_controller = c;
			Text = "XDCAM";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(400, 130);

			rbFileAccess.Text = "File access";
			rbFileAccess.SetBounds(12, 12, 110, 20);
			tbPath.SetBounds(128, 12, 260, 20);
			rbFtp.Text = "FTP";
			rbFtp.SetBounds(12, 44, 110, 20);
			tbIpAddress.SetBounds(128, 44, 260, 20);
			btnOK.Text = "OK";
			btnOK.SetBounds(232, 94, 75, 25);
			btnOK.Click += delegate
			{
				// Mode follows the FTP button alone, so if neither radio is checked the mode is
				// file access. Both text boxes are saved whatever the mode, so the value the mode
				// does not use is kept for the next time.
				m_settings.Mode = rbFtp.Checked ? XDCAMDevice.AccessMode.FtpAccessMode : XDCAMDevice.AccessMode.FileAccessMode;
				m_settings.Path = tbPath.Text;
				m_settings.IpAddress = tbIpAddress.Text;
				DialogResult = DialogResult.OK;
			};
			System.Windows.Forms.Button btnCancel = new System.Windows.Forms.Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(313, 94, 75, 25);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { rbFileAccess, tbPath, rbFtp, tbIpAddress, btnOK, btnCancel });
		}

		public DeviceSettings DeviceSettings
		{
			get { return m_settings; }
			set
			{
				// The clone keeps later OK edits away from the caller's object. A null value
				// throws here.
				m_settings = value.Clone();
				rbFtp.Checked = m_settings.Mode == XDCAMDevice.AccessMode.FtpAccessMode;
				rbFileAccess.Checked = !rbFtp.Checked;
				tbPath.Text = m_settings.Path;
				tbIpAddress.Text = m_settings.IpAddress;
			}
		}
	}
}

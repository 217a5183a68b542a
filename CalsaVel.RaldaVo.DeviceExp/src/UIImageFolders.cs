using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Controls;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Edits the list of disc image folders and the active one, as UICaptureFolders does for the
	/// capture folders. UIState is written only when OK is pressed.
	/// </summary>
	public class UIImageFolders : Form
	{
		private readonly Controller m_controller;
		private readonly WorkingDirList workingDirList1 = new WorkingDirList();

		/// <summary>
		/// Controls are laid out in code within a 400 by 260 client area. The anchors keep the
		/// buttons at the bottom right when a saved size is applied.
		/// </summary>
		public UIImageFolders(Controller c)
		{
			m_controller = c;
			Text = ResourceFactory.GetInstance().GetString("defaultImageDirName");
			ClientSize = new Size(400, 260);
			MaximizeBox = MinimizeBox = ShowIcon = ShowInTaskbar = false;

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.SetBounds(232, 226, 75, 25);
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// OK has no DialogResult of its own. The handler writes UIState and then sets
			// DialogResult, which closes the form. Cancel closes through its DialogResult without
			// writing.
			btnOK.Click += btnOK_Click;
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(313, 226, 75, 25);
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			workingDirList1.SetBounds(12, 12, 376, 204);
			workingDirList1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { workingDirList1, btnOK, btnCancel });

			UISharedResources uiresource = UISharedResources.GetInstance();
			// The same glyph list serves as both the normal and the hot list. The desaturated list
			// is used for disabled buttons.
			workingDirList1.SetToolBarImages(uiresource.MainGlyphImageList.Handle, uiresource.MainGlyphImageList.Handle,
				uiresource.MainGlyphImageListDesaturated.Handle,
				uiresource.GetIconIndex(UISharedResources.IconID.AddFolder),
				uiresource.GetIconIndex(UISharedResources.IconID.DeleteItem));
			workingDirList1.AddFolderTitleText = ResourceFactory.GetInstance().GetString("browseForDeviceImage");
			// Must follow the ClientSize assignment above so a saved size overrides it.
			if (m_controller.UIState.ImageFoldersDialogSize != Size.Empty)
				Size = m_controller.UIState.ImageFoldersDialogSize;
			// A copy is handed to the control, so edits stay out of UIState until OK. The active
			// index matches the copy's order.
			workingDirList1.SetWorkingDirs(new System.Collections.Generic.List<WorkingDir>(m_controller.UIState.ImageFolders.Folders),
				m_controller.UIState.ImageFolders.ActiveIndex);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			m_controller.UIState.ImageFolders.Folders = workingDirList1.WorkingDirs;
			m_controller.UIState.ImageFolders.ActiveIndex = workingDirList1.SelectedWorkingDir;
			DialogResult = DialogResult.OK;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// Stored on every close, including Cancel.
			m_controller.UIState.ImageFoldersDialogSize = Size;
		}
	}
}

/*
 * Modal dialog that picks a capture folder and an image folder, each chosen through its own
 * folder-list dialog, and shows the active folder in a read-only text box with a matching tooltip.
 * OK stays disabled until both boxes hold text. On OK it resolves both paths, offers to create a
 * capture folder that doesn't exist, and closes only when that step succeeds. The dialog's desktop
 * bounds are kept in the controller's UIState between openings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml.Schema;
using log4net;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Dialogs;
using CalsaVel.RaldaVo.Controls;

namespace CalsaVel.RaldaVo.DeviceExp
{
	public class UIAddDisc : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private DeviceStorage m_newDevice;
		private Controller m_controller;
		private ILog m_log;
		/// <summary>
		/// Full path of the chosen image folder, set when OK is pressed and read through
		/// NewImageLocation.
		/// </summary>
		private string m_newImageLocation;
		private System.Windows.Forms.TextBox tbImageFolder;
		private System.Windows.Forms.Button btnImageFolderChange;
		private System.Windows.Forms.TextBox tbCaptureFolder;
		private System.Windows.Forms.Button btnCaptureFolderChange;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.GroupBox groupBoxImageFolder;
		private System.ComponentModel.IContainer components;

		public UIAddDisc(Controller c)
		{
			m_log = LogManager.GetLogger(GetType());
			m_controller = c;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // An ActiveIndex of -1 means no capture folder is active, so the box starts empty and
            // OK stays disabled.
            if (m_controller.UIState.CaptureFolders.ActiveIndex != -1)
            {
                tbCaptureFolder.Text = m_controller.UIState.CaptureFolders.ActiveFolder.ToString();
            }
            else
            {
                tbCaptureFolder.Text = string.Empty;
            }
            toolTip1.SetToolTip(this.tbCaptureFolder, tbCaptureFolder.Text);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			//
			// Make sure the dialog is visible on this computer
			//
			if(m_controller.UIState.AddDiscDialogBounds != Rectangle.Empty)
			{
				// Saved bounds are restored only if they overlap some screen, so a dialog last
				// shown on a monitor that is now missing falls back to its default position.
				foreach(System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
				{
					Rectangle screenBounds = screen.Bounds;
					if(screenBounds.IntersectsWith(m_controller.UIState.AddDiscDialogBounds))
					{
						SetDesktopBounds(m_controller.UIState.AddDiscDialogBounds.X, m_controller.UIState.AddDiscDialogBounds.Y, m_controller.UIState.AddDiscDialogBounds.Width, m_controller.UIState.AddDiscDialogBounds.Height);
						break;
					}
				}
				// Cleared after use; OnClosing stores the bounds again when the dialog closes.
				m_controller.UIState.AddDiscDialogBounds = Rectangle.Empty;
			}

			UpdateControls();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Save position of dialog
			base.OnClosing(e);
			// Recorded after the base handler runs, whether or not the close goes ahead.
			m_controller.UIState.AddDiscDialogBounds = DesktopBounds;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIAddDisc));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tbCaptureFolder = new System.Windows.Forms.TextBox();
            this.btnCaptureFolderChange = new System.Windows.Forms.Button();
            this.tbImageFolder = new System.Windows.Forms.TextBox();
            this.btnImageFolderChange = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxImageFolder = new System.Windows.Forms.GroupBox();
            this.groupBox3.SuspendLayout();
            this.groupBoxImageFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tbCaptureFolder
            // 
            resources.ApplyResources(this.tbCaptureFolder, "tbCaptureFolder");
            this.tbCaptureFolder.Name = "tbCaptureFolder";
            this.tbCaptureFolder.ReadOnly = true;
            // 
            // btnCaptureFolderChange
            // 
            resources.ApplyResources(this.btnCaptureFolderChange, "btnCaptureFolderChange");
            this.btnCaptureFolderChange.Name = "btnCaptureFolderChange";
            this.btnCaptureFolderChange.UseVisualStyleBackColor = true;
            this.btnCaptureFolderChange.Click += new System.EventHandler(this.btnCaptureFolderChange_Click);
            // 
            // tbImageFolder
            // 
            resources.ApplyResources(this.tbImageFolder, "tbImageFolder");
            this.tbImageFolder.Name = "tbImageFolder";
            this.tbImageFolder.ReadOnly = true;
            // 
            // btnImageFolderChange
            // 
            resources.ApplyResources(this.btnImageFolderChange, "btnImageFolderChange");
            this.btnImageFolderChange.Name = "btnImageFolderChange";
            this.btnImageFolderChange.UseVisualStyleBackColor = true;
            this.btnImageFolderChange.Click += new System.EventHandler(this.btnImageFolderChange_Click);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.tbCaptureFolder);
            this.groupBox3.Controls.Add(this.btnCaptureFolderChange);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 3000;
            this.toolTip1.InitialDelay = 80;
            this.toolTip1.ReshowDelay = 50;
            // 
            // groupBoxImageFolder
            // 
            resources.ApplyResources(this.groupBoxImageFolder, "groupBoxImageFolder");
            this.groupBoxImageFolder.Controls.Add(this.tbImageFolder);
            this.groupBoxImageFolder.Controls.Add(this.btnImageFolderChange);
            this.groupBoxImageFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxImageFolder.Name = "groupBoxImageFolder";
            this.groupBoxImageFolder.TabStop = false;
            // 
            // UIAddDisc
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.groupBoxImageFolder);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UIAddDisc";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBoxImageFolder.ResumeLayout(false);
            this.groupBoxImageFolder.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		public DeviceStorage NewDevice
		{
			get{ return m_newDevice; }
		}

		public string NewImageLocation
		{
			get{ return m_newImageLocation; }
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ResourceFactory rf = ResourceFactory.GetInstance();

			SaveUIState();

			bool continueWork = true;
			MessageBoxCustomResult result;
			IWin32Window owner = new Win32WindowWrapper(Handle);
			
            // Path.GetFullPath throws on text it can't parse; unlike the capture folder below,
            // this call has no catch around it.
            m_newImageLocation = Path.GetFullPath(tbImageFolder.Text);
            string captureFolder = tbCaptureFolder.Text;
			try
			{
				// If the capture path can't be resolved, the raw text is kept and checked below as
				// it is.
				captureFolder = Path.GetFullPath(captureFolder);
			}
			catch(Exception) {}

			// A missing capture folder needs the user's consent; answering No, or a failed create,
			// stops OK from closing the dialog.
			if(!Directory.Exists(captureFolder))
			{
				// If we can safely determine that the device folder doesn't exist, we recreate it.
				// However, creationg of the device folder will be handled if user chose to transfer items from an existing device.
				result = MessageBoxCustom.Show(owner, rf.GetString("createDirectoryQuestion", captureFolder), rf.GetString("msgBoxTitle"), MessageBoxCustomButtons.YesNo, MessageBoxCustomIcon.Question);
				if(result == MessageBoxCustomResult.Yes)
				{
					try
					{
						FileSystemUtils.CreateDirectoryIfNeeded(captureFolder);
					}
					catch(Exception)
					{
						MessageBoxCustom.Show(owner, rf.GetString("createDirFailed", captureFolder), rf.GetString("msgBoxTitle"), MessageBoxCustomButtons.OK, MessageBoxCustomIcon.Error);
						continueWork = false;
					}
				}
				else
				{
					continueWork = false;
				}
			}

			if(continueWork == true)
			{
                // Only an OK result closes the dialog; any other result is left in DialogResult.
                DialogResult = TransferDisc(m_newImageLocation, captureFolder);
                if (DialogResult == DialogResult.OK)
                {
                    this.Close();
                }
            }
            else 
			{
				// Setting None keeps the modal dialog open so the user can pick another folder.
				DialogResult = DialogResult.None;
			}
		}

		private void SaveUIState()
		{
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}


		private void UpdateControls()
		{
			bool okEnabled = true;
            // Both folders must be non-empty before OK is enabled.
            okEnabled &= tbCaptureFolder.Text.Length > 0;
			okEnabled &= tbImageFolder.Text.Length > 0;
			btnOK.Enabled = okEnabled;

		}

		private bool WriteDiscName()
		{
			bool result = true;
			ResourceFactory rf = ResourceFactory.GetInstance();

			return result;
		}

        private DialogResult TransferDisc(String discLocation, string captureFolder)
		{
			DialogResult result = DialogResult.OK;

			return result;
		}

		private void btnCaptureFolderChange_Click(object sender, EventArgs e)
		{
			// The folder dialog edits UIState.CaptureFolders directly, so the text box is
			// refreshed from there after it closes, whether it was accepted or canceled.
			using (UICaptureFolders UIdlg = new UICaptureFolders(m_controller))
			{
				UIdlg.ShowDialog(m_controller.AppFrameWindow);
                if (m_controller.UIState.CaptureFolders.ActiveIndex != -1)
                {
                    tbCaptureFolder.Text = m_controller.UIState.CaptureFolders.ActiveFolder.ToString();
                }
                else
                {
                    tbCaptureFolder.Text = string.Empty;
                }
                toolTip1.SetToolTip(this.tbCaptureFolder, tbCaptureFolder.Text);
                UpdateControls();
			}
		}

		private void btnImageFolderChange_Click(object sender, EventArgs e)
		{
			using (UIImageFolders UIdlg = new UIImageFolders(m_controller))
			{
				UIdlg.ShowDialog(m_controller.AppFrameWindow);
                if (m_controller.UIState.ImageFolders.ActiveIndex != -1)
                {
                    tbImageFolder.Text = m_controller.UIState.ImageFolders.ActiveFolder.ToString();
                }
                else
                {
                    tbImageFolder.Text = string.Empty;
                }
                toolTip1.SetToolTip(this.tbImageFolder, tbImageFolder.Text);

				UpdateControls();
			}
		}
	}
}

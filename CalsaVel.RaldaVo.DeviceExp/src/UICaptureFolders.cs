/*
 * Dialog for editing the list of capture folders and choosing the active one. It fills a
 * WorkingDirList control from the controller's UIState and, only when OK is pressed, writes the
 * edited folders and selected index back. Canceling leaves UIState unchanged. The dialog size is
 * restored from UIState when opened and saved again whenever it closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using CalsaVel.RaldaVo.Kernel;

using CalsaVel.RaldaVo.Controls;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.DeviceExp
{
    public class UICaptureFolders : Form
    {
        private Controller m_controller;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private WorkingDirList workingDirList1;

        public UICaptureFolders(Controller c)
        {
            m_controller = c;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            UISharedResources uiresource = UISharedResources.GetInstance();
            // The toolbar images come from one of two sources: the image lists and their hot and
            // disabled variants when Appgrade.IsVegasPro() is true, or otherwise the glyph list
            // handles, where the same list serves the normal and hot states and the desaturated
            // list serves disabled.
            if( Appgrade.IsVegasPro() )
            {
                workingDirList1.SetToolBarImages(                        
                         uiresource.VegasMainToolBarImageList, 
                         uiresource.VegasMainToolBarImageListHot, 
                         uiresource.VegasMainToolBarImageListDisabled,
                         uiresource.GetIconIndex(UISharedResources.IconID.AddFolder), 
                         uiresource.GetIconIndex(UISharedResources.IconID.DeleteItem));
            }
            else
            {
                ImageList supportedGlyphList = uiresource.MainGlyphImageList;
                ImageList disabledGlyphList = uiresource.MainGlyphImageListDesaturated;

                workingDirList1.SetToolBarImages(
                            supportedGlyphList.Handle,
                            supportedGlyphList.Handle,
                            disabledGlyphList.Handle,
                            24,
                            24,
                            uiresource.GetIconIndex(UISharedResources.IconID.AddFolder),
                            uiresource.GetIconIndex(UISharedResources.IconID.DeleteItem)
                            );
            }

            ResourceFactory rf = ResourceFactory.GetInstance();
            workingDirList1.AddFolderTitleText = rf.GetString("browseForXDCAMCacheFolder");
 
            // An empty saved size means none was stored yet, so the designer size is kept.
            if(m_controller.UIState.CaptureFoldersDialogSize != Size.Empty)
            {
                Size = m_controller.UIState.CaptureFoldersDialogSize;
            }

            // The control gets its own List instance, not the stored folder collection.
            List<WorkingDir> folders = new List<WorkingDir>(m_controller.UIState.CaptureFolders.Folders);
            workingDirList1.SetWorkingDirs(folders, m_controller.UIState.CaptureFolders.ActiveIndex);
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // Folders and active index are stored together so the index refers to the new list.
            m_controller.UIState.CaptureFolders.Folders = workingDirList1.WorkingDirs;
            m_controller.UIState.CaptureFolders.ActiveIndex = workingDirList1.SelectedWorkingDir;
            // Setting DialogResult on a modal form closes it, so no Close call is needed.
            DialogResult = DialogResult.OK;
        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Save size of dialog
            base.OnClosing (e);
            // Saved on every close, including Cancel, so the next opening reuses the size.
            m_controller.UIState.CaptureFoldersDialogSize = Size;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UICaptureFolders));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.workingDirList1 = new CalsaVel.RaldaVo.Controls.WorkingDirList();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // workingDirList1
            // 
            this.workingDirList1.AddFolderTitleText = "";
            resources.ApplyResources(this.workingDirList1, "workingDirList1");
            this.workingDirList1.Name = "workingDirList1";
            // 
            // UICaptureFolders
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.workingDirList1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UICaptureFolders";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);

        }
        #endregion
    }
}

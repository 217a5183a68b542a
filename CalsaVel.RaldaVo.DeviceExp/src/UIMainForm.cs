/*
 * Shows a list of device storages on the left and the clips of the active device in a marker view
 * on the right, with a toolbar for preview, view filter, properties and import. The Controller
 * holds the shared state. Picking a list item sets Controller.ActiveDevice, and the
 * ActiveDeviceChanged handler reloads the clip view through the current filter. The filter is a
 * pair of status flags passed to GetClipList. The constructor must run before OnLoad, which fills
 * the list and restores the splitter and filter from UIState; Dispose writes the splitter position
 * back and detaches from every controller event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using log4net;
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.DeviceExp;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Controls;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.RaldaVo.DeviceExp
{
	using Skins = CalsaVel.RaldaVo.Skins.Skins;

	public class UIMainForm : UserControl
	{
        /// <summary>
        /// DPI factor from the constructor. InitializeComponent reads it for the toolbars' vertical
        /// offset, for example 1.5 gives a Y of (int)(1.5 * 5) = 7.
        /// </summary>
        private double                  m_scalingFactor                  = 1;
        private int                     m_splitterWidth                  = 6;
        /// <summary>
        /// While held, toolBar1_ButtonClick returns at once, so button state set from code is not
        /// handled like a user click.
        /// </summary>
        private readonly HandlerLock    m_toolBar1HandlerLock            = new HandlerLock();
        /// <summary>
        /// Win32 window-destroy message number, checked in WndProc.
        /// </summary>
        private const int               WM_DESTROY      = 2;
        private readonly ILog           m_log                            = null;
        private readonly ResourceFactory m_rf                            = null;
        private System.Windows.Forms.Panel panelToolbar;
		private System.Windows.Forms.Panel panelCenterFill;
		private UIStatusBar uiStatusBar;
		private HotSplitter splitter1;
        private UIMarkerView uiMarkerView;
		private System.ComponentModel.Container components;
        private CalsaVel.RaldaVo.Skins.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton toolBarButtonPlay;
        private System.Windows.Forms.ToolBarButton toolBarButtonStop;
        private System.Windows.Forms.ToolBarButton toolBarButtonAutoPreview;
        private System.Windows.Forms.ToolBarButton toolBarButtonView;
        private System.Windows.Forms.ToolBarButton toolBarSep1;
        private CalsaVel.RaldaVo.Skins.ContextMenu contextMenuView;
        private CalsaVel.RaldaVo.Skins.ContextMenu contextMenuDisc;
   
		private WorkerManager           m_workerManager                  = null;
        private readonly Controller     m_controller                     = null;
        /// <summary>
        /// First flag set passed to GetClipList. The three view choices use the pairs (All, None),
        /// (Imported, None) and (All, Imported) with m_currentClipFilterNeg.
        /// </summary>
        private DeviceClip.StatusFlags       m_currentClipFilterPos      = DeviceClip.StatusFlags.All;
        private System.Windows.Forms.MenuItem menuItemAllClips;
        private System.Windows.Forms.MenuItem menuItemJustImported;
        private System.Windows.Forms.MenuItem menuItemJustNew;
        private System.Windows.Forms.ListView listViewDiscs;
        private System.Windows.Forms.MenuItem menuItemBrowse;
        private System.Windows.Forms.MenuItem menuItemDiscProperties;
        private System.Windows.Forms.ToolBarButton toolBarSep2;
        private System.Windows.Forms.ToolStrip toolBar2;
        private System.Windows.Forms.ToolStripButton toolBarButtonProps;
        private System.Windows.Forms.ToolStripButton toolBarButtonImport;
        private System.Windows.Forms.Panel panelRightSide;
        /// <summary>
        /// Second flag set passed to GetClipList. It is Imported only for the "just new" view, the
        /// same pair the import button uses to mean all new clips.
        /// </summary>
        private DeviceClip.StatusFlags       m_currentClipFilterNeg      = DeviceClip.StatusFlags.None;

		public UIMainForm(Controller c, double dpiscaling, int splitterwidth)
		{
            // InitializeComponent reads m_scalingFactor and m_splitterWidth, so both must be
            // assigned before it is called.
            m_scalingFactor = dpiscaling;
            m_splitterWidth = splitterwidth;
            m_controller = c;
            m_log        = LogManager.GetLogger(GetType());
            m_rf         = ResourceFactory.GetInstance();

            InitializeComponent();
            // Dragging the splitter resizes the device list, and the right-hand panel takes what
            // is left.
            splitter1.ControlToResize = this.listViewDiscs;
            m_workerManager           = new WorkerManager(this, m_controller, this.uiStatusBar, new Control[] { this });
            uiMarkerView.SetController(c);
            this.uiStatusBar.SetController(c);
            // Matches the default filter pair (All, None); OnLoad may later switch it to the view
            // saved in UIState.
            menuItemAllClips.Checked      = true;
            uiMarkerView.Visible          = true;

            UISharedResources rc = UISharedResources.GetInstance();
            toolBar1.ImageList              = rc.MainGlyphImageList;
            toolBarButtonPlay.ImageIndex    = rc.GetIconIndex(UISharedResources.IconID.Play);
            toolBarButtonStop.ImageIndex    = rc.GetIconIndex(UISharedResources.IconID.Stop);
            toolBarButtonAutoPreview.ImageIndex = rc.GetIconIndex(UISharedResources.IconID.AutoPreview);
            toolBarButtonView.ImageIndex    = rc.GetIconIndex(UISharedResources.IconID.ChangeView);
            // ToolStrip buttons take an Image rather than an index, so the glyph is taken out of
            // the shared image list.
            this.toolBarButtonProps.Image   = rc.MainGlyphImageList.Images[rc.GetIconIndex(UISharedResources.IconID.Prefs)];
            // The toolbar Properties button reuses the disc menu handler, so both open the dialog
            // for the selected list item.
            this.toolBarButtonProps.Click  += delegate(object sender, EventArgs e) { this.menuItemDiscProperties_Click(this, EventArgs.Empty); };
            this.toolBarButtonImport.Image  = rc.MainGlyphImageList.Images[rc.GetIconIndex(UISharedResources.IconID.ImportMedia)];
            this.toolBarButtonImport.Click += delegate(object sender, EventArgs e)         
            { 
                System.Collections.Generic.List<DeviceClip> deviceClips = this.uiMarkerView.SelectedClips;
                // if nothing is selected, import all new clips
                if (deviceClips.Count == 0) {
                   // Nothing is imported when no clip is selected and the device has no clips left
                   // after this filter.
                   deviceClips = this.m_controller.ActiveDevice.GetClipList(DeviceClip.StatusFlags.All, DeviceClip.StatusFlags.Imported);
                }
                if (deviceClips.Count > 0)
                { 
                  this.m_controller.ImportAndAddToProjectMedia(deviceClips, false); 
                };
            };
            // Both stay disabled until Controller_ActiveDeviceChange sees a non-null active
            // device.
            this.toolBarButtonProps.Enabled = false;
            this.toolBarButtonImport.Enabled = false;

            uiMarkerView.SelectionChanged      += new EventHandler(uiMarkerView_SelectionChanged);
            m_controller.ActiveDeviceChanged   += new EventHandler(Controller_ActiveDeviceChange);
            m_controller.DeviceAdded           += new Controller.DeviceEventHandler(Controller_DeviceAdded);
            m_controller.DeviceDeleted         += new Controller.DeviceEventHandler(Controller_DeviceDeleted);

            // DPI scaling
            int buttonOffset = (int)(14 * m_scalingFactor);
            // With a factor of 1.5 the offset is 21: the panel is 21 pixels taller than the glyphs
            // and gets a top margin of 10.
            this.panelToolbar.Height     = this.toolBar1.ImageSize.Height + buttonOffset;
            this.toolBar1.ButtonSize     = new Size(this.toolBar1.ImageSize.Width, this.toolBar1.ImageSize.Height);            
            this.panelToolbar.Margin     = new Padding(0, buttonOffset / 2, 0, 0);
      
            // the toolbar is left aligned - need to calculate and set width manually to reserve the required space
            int width = 0;
            // Sums the actual button rectangles, separators included, so toolBar2 can be placed
            // one pixel past the last button.
            for (int i = 0; i < this.toolBar1.Buttons.Count; i++)  {
                width += this.toolBar1.Buttons[i].Rectangle.Width;
            }
            this.toolBar1.Width = width;
            toolBar2.Location   = new System.Drawing.Point(this.toolBar1.Width + 1, toolBar2.Location.Y);

            // update view
            using (m_toolBar1HandlerLock.Lock()) {
                // The toggle is restored from UIState under the lock, so toolBar1_ButtonClick
                // ignores any click raised while it changes.
                toolBarButtonAutoPreview.Pushed = m_controller.UIState.AutoPreviewEnabled;
            }
            // Two text lines plus 2 pixels; a 13-pixel font gives a height of 28.
            uiStatusBar.Size            = new Size(uiStatusBar.Size.Width, uiStatusBar.Font.Height * 2 + 2);

			// Preview events are subscribed only when a preview manager exists; Dispose repeats
			// the same check before unsubscribing.
			if(m_controller.PreviewMgr != null)  { 
			 m_controller.PreviewMgr.OnPreviewStart += this.PreviewMgr_OnPreviewStart;
			 m_controller.PreviewMgr.OnPreviewStop  += this.PreviewMgr_OnPreviewStop;
			}
		}
		
		/// <summary>
		/// The Play button's pushed state follows the preview manager, so a preview stopped
		/// elsewhere also releases it.
		/// </summary>
		private void PreviewMgr_OnPreviewStop(object sender, EventArgs e) {
            this.toolBarButtonPlay.Pushed = false;
		}
		
		private void PreviewMgr_OnPreviewStart(object source, PreviewEventArgs e) {
           this.toolBarButtonPlay.Pushed = true;
		}

		/// <summary>
		/// Each device becomes an item whose Tag holds its DeviceStorage. With no devices, one
		/// placeholder item with a null Tag is added; other handlers recognise it by that null Tag.
		/// BeginUpdate and EndUpdate wrap the filling so the list is not redrawn once per item.
		/// </summary>
		public void OnLoad()
		{
			listViewDiscs.BeginUpdate();

			ListViewItem selectedItem = null;
			System.Collections.Generic.List<DeviceStorage> deviceList = m_controller.Devices;
			foreach (DeviceStorage device in deviceList) {
				ListViewItem item = new ListViewItem(device.Name);
				item.Tag = device;
				listViewDiscs.Items.Add(item);
				if (m_controller.ActiveDevice == device) {
					selectedItem = item;
				}
			}

			if (deviceList.Count == 0)
			{
				ListViewItem item = new ListViewItem(m_rf.GetString("deviceListNoDevices"));
				listViewDiscs.Items.Add(item);	
			}

			if (m_controller.ActiveDevice != null) 
			{ 
				// Loads the unfiltered clip list first; the filter switch below replaces it
				// through the menu handlers.
				uiMarkerView.Clips = m_controller.ActiveDevice.ClipList; 
				if (selectedItem != null) {
					selectedItem.Selected = true;
				}
			}

            listViewDiscs.EndUpdate();

            this.SuspendLayout();	
				// This gets called before the form was displayed, so alter the this.Width is not allowed
				if (m_controller.UIState.Splitter1Pos == -1) { splitter1.SplitPosition = (this.Width / 3); }
				else                               		 { splitter1.SplitPosition = m_controller.UIState.Splitter1Pos; }
            this.ResumeLayout();

			// Replays the saved choice through the menu handlers, so check marks, tooltip, flags,
			// clip list and UIState all agree. A value outside these cases keeps the "all clips"
			// state set in the constructor.
			switch (m_controller.UIState.ClipViewFilter)
			{
				case ClipViewChoice.AllClips:
					menuItemAllClips_Click(this, EventArgs.Empty);
					break;
				case ClipViewChoice.JustImported:
					menuItemJustImported_Click(this, EventArgs.Empty);
					break;
				case ClipViewChoice.JustNew:
					menuItemJustNew_Click(this, EventArgs.Empty);
					break;
			}

            UpdateUITheme();
		}

        public void UpdateUITheme()
        {
            // Without custom colours the designer colours stay. Only items already in the list are
            // recoloured here; Controller_DeviceAdded colours later items itself.
            if (Skins.UsingCustomColors)
            {
                this.ForeColor = SystemColors.HighlightText;
                this.BackColor = Skins.Colors.ControlDarkDark;

                this.listViewDiscs.ForeColor = Skins.Colors.WindowText;
                this.listViewDiscs.BackColor = Skins.Colors.ControlDark;
                this.listViewDiscs.BorderStyle = BorderStyle.None;

                this.uiMarkerView.ForeColor = Skins.Colors.WindowText;
                this.uiMarkerView.BackColor = Skins.Colors.ControlDark;
                this.uiMarkerView.BorderStyle = BorderStyle.None;
                foreach (ListViewItem item in this.listViewDiscs.Items)
                {
                    item.ForeColor = Skins.Colors.WindowText;
                    item.BackColor = Skins.Colors.ControlLightLight;
                }
                this.splitter1.BorderStyle = BorderStyle.FixedSingle;

                this.panelToolbar.ForeColor = SystemColors.HighlightText;
                this.panelToolbar.BackColor = Skins.Colors.ControlDark;

                this.toolBar1.ForeColor = SystemColors.HighlightText;
                this.toolBar1.BackColor = Skins.Colors.ControlDark;

                this.toolBar2.ForeColor = SystemColors.HighlightText;
                this.toolBar2.BackColor = Skins.Colors.ControlDark;
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Saves the splitter position for the next OnLoad. This must happen before
				// base.Dispose tears down the splitter.
				m_controller.UIState.Splitter1Pos = splitter1.SplitPosition;
                toolBar1.ImageList = null;
                // Removes every controller and preview handler added in the constructor, so the
                // controller keeps no delegates pointing at this disposed control.
                m_controller.ActiveDeviceChanged   -= this.Controller_ActiveDeviceChange;
				m_controller.DeviceAdded           -= this.Controller_DeviceAdded;
                m_controller.DeviceDeleted         -= this.Controller_DeviceDeleted;
                if (m_controller.PreviewMgr != null)
                {
                    m_controller.PreviewMgr.OnPreviewStart -= this.PreviewMgr_OnPreviewStart;
                    m_controller.PreviewMgr.OnPreviewStop  -= this.PreviewMgr_OnPreviewStop;
                }
                m_workerManager.Dispose();
                m_workerManager = null;

				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Builds the control tree and wires the event handlers. Texts and layout come from the
		/// resource file, while the toolbar Y offset and splitter width come from the fields set by
		/// the constructor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIMainForm));
            this.contextMenuDisc = new CalsaVel.RaldaVo.Skins.ContextMenu();
            this.menuItemBrowse = new System.Windows.Forms.MenuItem();
            this.menuItemDiscProperties = new System.Windows.Forms.MenuItem();
            this.panelToolbar = new System.Windows.Forms.Panel();
            this.toolBar2 = new System.Windows.Forms.ToolStrip();
            this.toolBarButtonProps = new System.Windows.Forms.ToolStripButton();
            this.toolBarButtonImport = new System.Windows.Forms.ToolStripButton();
            this.toolBar1 = new CalsaVel.RaldaVo.Skins.ToolBar();
            this.toolBarButtonPlay = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonAutoPreview = new System.Windows.Forms.ToolBarButton();
            this.toolBarSep1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonView = new System.Windows.Forms.ToolBarButton();
            this.contextMenuView = new CalsaVel.RaldaVo.Skins.ContextMenu();
            this.menuItemAllClips = new System.Windows.Forms.MenuItem();
            this.menuItemJustImported = new System.Windows.Forms.MenuItem();
            this.menuItemJustNew = new System.Windows.Forms.MenuItem();
            this.toolBarSep2 = new System.Windows.Forms.ToolBarButton();
            this.uiStatusBar = new UIStatusBar();
            this.panelCenterFill = new System.Windows.Forms.Panel();
            this.uiMarkerView = new UIMarkerView();
            this.splitter1 = new CalsaVel.RaldaVo.Controls.HotSplitter();
            this.listViewDiscs = new System.Windows.Forms.ListView();
            this.panelRightSide = new System.Windows.Forms.Panel();
            this.panelToolbar.SuspendLayout();
            this.panelCenterFill.SuspendLayout();
            this.panelRightSide.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuDisc
            // 
            this.contextMenuDisc.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemBrowse,
            this.menuItemDiscProperties});
            this.contextMenuDisc.Popup += new System.EventHandler(this.contextMenuDisc_Popup);
            // 
            // menuItemBrowse
            // 
            this.menuItemBrowse.Index = 0;
            resources.ApplyResources(this.menuItemBrowse, "menuItemBrowse");
            this.menuItemBrowse.Click += new System.EventHandler(this.menuItemBrowse_Click);
            // 
            // menuItemDiscProperties
            // 
            this.menuItemDiscProperties.Index = 1;
            resources.ApplyResources(this.menuItemDiscProperties, "menuItemDiscProperties");
            this.menuItemDiscProperties.Click += new System.EventHandler(this.menuItemDiscProperties_Click);
            // 
            // panelToolbar
            // 
            this.panelToolbar.Controls.Add(this.toolBar2);
            this.panelToolbar.Controls.Add(this.toolBar1);
            resources.ApplyResources(this.panelToolbar, "panelToolbar");
            this.panelToolbar.Name = "panelToolbar";
            // 
            // toolBar2
            // 
            resources.ApplyResources(this.toolBar2, "toolBar2");
            this.toolBar2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarButtonProps,
            this.toolBarButtonImport});
            this.toolBar2.Name = "toolBar2";
            this.toolBar2.Renderer = new MinimalRenderer();
            this.toolBar2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar2.Location = new System.Drawing.Point(3, (int)(m_scalingFactor * 5));
            // 
            // toolBarButtonProps
            // 
            this.toolBarButtonProps.Name = "toolBarButtonProps";
            resources.ApplyResources(this.toolBarButtonProps, "toolBarButtonProps");
            // 
            // toolBarButtonImport
            // 
            this.toolBarButtonImport.Name = "toolBarButtonImport";
            resources.ApplyResources(this.toolBarButtonImport, "toolBarButtonImport");
            // 
            // toolBar1
            // 
            resources.ApplyResources(this.toolBar1, "toolBar1");
            this.toolBar1.Location = new System.Drawing.Point(3, (int)(m_scalingFactor * 5));
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonPlay,
            this.toolBarButtonStop,
            this.toolBarButtonAutoPreview,
            this.toolBarSep1,
            this.toolBarButtonView,
            this.toolBarSep2});
            this.toolBar1.Divider = false;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButtonPlay
            // 
            this.toolBarButtonPlay.Name = "toolBarButtonPlay";
            resources.ApplyResources(this.toolBarButtonPlay, "toolBarButtonPlay");
            // 
            // toolBarButtonStop
            // 
            this.toolBarButtonStop.Name = "toolBarButtonStop";
            resources.ApplyResources(this.toolBarButtonStop, "toolBarButtonStop");
            // 
            // toolBarButtonAutoPreview
            // 
            this.toolBarButtonAutoPreview.Name = "toolBarButtonAutoPreview";
            this.toolBarButtonAutoPreview.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            resources.ApplyResources(this.toolBarButtonAutoPreview, "toolBarButtonAutoPreview");
            // 
            // toolBarSep1
            // 
            this.toolBarSep1.Name = "toolBarSep1";
            this.toolBarSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonView
            // 
            this.toolBarButtonView.DropDownMenu = this.contextMenuView;
            this.toolBarButtonView.Name = "toolBarButtonView";
            this.toolBarButtonView.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            resources.ApplyResources(this.toolBarButtonView, "toolBarButtonView");
            // 
            // contextMenuView
            // 
            this.contextMenuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                            this.menuItemAllClips,
                                                                                            this.menuItemJustImported,
                                                                                            this.menuItemJustNew});
            this.contextMenuView.Popup += new System.EventHandler(this.contextMenuView_Popup);
            // 
            // menuItemAllClips
            // 
            this.menuItemAllClips.Index = 0;
            this.menuItemAllClips.RadioCheck = true;
            resources.ApplyResources(this.menuItemAllClips, "menuItemAllClips");
            this.menuItemAllClips.Click += new System.EventHandler(this.menuItemAllClips_Click);
            // 
            // menuItemJustImported
            // 
            this.menuItemJustImported.Index = 1;
            this.menuItemJustImported.RadioCheck = true;
            resources.ApplyResources(this.menuItemJustImported, "menuItemJustImported");
            this.menuItemJustImported.Click += new System.EventHandler(this.menuItemJustImported_Click);
            // 
            // menuItemJustNew
            // 
            this.menuItemJustNew.Index = 2;
            this.menuItemJustNew.RadioCheck = true;
            resources.ApplyResources(this.menuItemJustNew, "menuItemJustNew");
            this.menuItemJustNew.Click += new System.EventHandler(this.menuItemJustNew_Click);
            // 
            // toolBarSep2
            // 
            this.toolBarSep2.Name = "toolBarSep2";
            this.toolBarSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // uiStatusBar
            // 
            resources.ApplyResources(this.uiStatusBar, "uiStatusBar");
            this.uiStatusBar.Name = "uiStatusBar";
            this.uiStatusBar.StatusText = "";
            // 
            // panelCenterFill
            // 
            this.panelCenterFill.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.panelCenterFill.Controls.Add(this.panelRightSide);
            this.panelCenterFill.Controls.Add(this.splitter1);
            this.panelCenterFill.Controls.Add(this.listViewDiscs);
            resources.ApplyResources(this.panelCenterFill, "panelCenterFill");
            this.panelCenterFill.Name = "panelCenterFill";
            // 
            // uiMarkerView
            // 
            this.uiMarkerView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.uiMarkerView, "uiMarkerView");
            this.uiMarkerView.Name = "uiMarkerView";
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitter1.ControlToResize = null;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.VSplit;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Interval = 4;
            this.splitter1.Name = "splitter1";
            this.splitter1.SplitPosition = 64;
            this.splitter1.TabStop = false;
			this.splitter1.Size = new System.Drawing.Size(m_splitterWidth, 304);
            // 
            // listViewDiscs
            // 
            this.listViewDiscs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewDiscs.ContextMenu = this.contextMenuDisc;
            resources.ApplyResources(this.listViewDiscs, "listViewDiscs");
            this.listViewDiscs.FullRowSelect = true;
            this.listViewDiscs.HideSelection = false;
            this.listViewDiscs.MultiSelect = false;
            this.listViewDiscs.Name = "listViewDiscs";
            this.listViewDiscs.UseCompatibleStateImageBehavior = false;
            this.listViewDiscs.View = System.Windows.Forms.View.List;
            this.listViewDiscs.SelectedIndexChanged += new System.EventHandler(this.listViewDiscs_SelectedIndexChanged);
            this.listViewDiscs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewDiscs_KeyDown);
            // 
            // panelRightSide
            // 
            this.panelRightSide.Controls.Add(this.uiMarkerView);
            this.panelRightSide.Controls.Add(this.uiStatusBar);
            resources.ApplyResources(this.panelRightSide, "panelRightSide");
            this.panelRightSide.Name = "panelRightSide";
            // 
            // UIMainForm
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.panelCenterFill);
            this.Controls.Add(this.panelToolbar);
            this.Name = "UIMainForm";
            resources.ApplyResources(this, "$this");
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.UIMainForm_DragOver);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.UIMainForm_DragDrop);
            this.DragLeave += new System.EventHandler(this.UIMainForm_DragLeave);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.UIMainForm_DragEnter);
            this.panelToolbar.ResumeLayout(false);
            this.panelCenterFill.ResumeLayout(false);
            this.panelRightSide.ResumeLayout(false);
            this.ResumeLayout(false);

		}	

		/// <summary>
		/// Activation changes are ignored by this control.
		/// </summary>
		public void ApplicationActivate(bool hasActivated)
		{
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// Both branches pass the message to the base class unchanged.
			if (m.Msg == WM_DESTROY)
			{
				base.WndProc(ref m);
			}
			else { base.WndProc(ref m); }
		}

		/// <summary>
		/// Opens a folder browser whose OK button is enabled only for paths the controller accepts
		/// as a device image. After OK, the folder is registered with AddDevice, and the list item
		/// tagged with the first returned storage is selected if it is in the list by then.
		/// Selecting it goes through listViewDiscs_SelectedIndexChanged, which makes that storage
		/// the active device.
		/// </summary>
		private void AddDisc()
		{
			// Add device of type 'path'
			ShellHelper sh  = new ShellHelper();
			// The empty string is the dialog's starting folder; the chosen path comes back through
			// the same variable.
			string      ret =  String.Empty;     

			sh.OnVerifySelection += new ShellHelper.VerifySelectionHandler(sh_OnVerifySelection);
			DialogResult result = sh.BrowseForFolder(this.Handle, m_rf.GetString("browseForDeviceImage"), ret, ShellHelper.BrowseFolderFlags.BIF_SHOW_SHELL_CONTENTS | ShellHelper.BrowseFolderFlags.BIF_RETURN_ONLY_FSDIRS, out ret);

			if (result == DialogResult.OK)
			{
				// Refresh Display
				System.Collections.Generic.List<DeviceStorage> storageList = m_controller.AddDevice(ret, null);
				if (storageList != null && storageList.Count > 0) 
				{
					listViewDiscs.SelectedItems.Clear();
					foreach (ListViewItem item in listViewDiscs.Items)
					{
						if (item.Tag == storageList[0])
						{
							item.Selected = true;
							break;
						}
					}
				}
			}

		}

		private void sh_OnVerifySelection(ShellHelper sender, ShellHelper.VerifySelectionEventArgs args)
		{
			// Runs while the user moves through the folder dialog, so OK stays disabled until the
			// highlighted path validates.
			args.EnableOK = m_controller.IsPathAValidDeviceImage(args.Path);
		}

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // The lock is held while the constructor restores the auto-preview toggle.
            if (m_toolBar1HandlerLock.Locked)
            {
                return;
            }
            if (e.Button == toolBarButtonAutoPreview)
            {
                // For a toggle button, Pushed already shows the new state, so UIState copies it
                // and preview starts or stops to match.
                m_controller.UIState.AutoPreviewEnabled = toolBarButtonAutoPreview.Pushed;
                if (m_controller.UIState.AutoPreviewEnabled)
                {
                    m_controller.PreviewMgr.Start();
                }
                else
                {
                    m_controller.PreviewMgr.Stop();
                }
            }
            else if (e.Button == toolBarButtonPlay)
            {
                bool previewOK = m_controller.PreviewMgr.Start();
                if (previewOK == false)
                {
                    // Play is released when preview fails to start; on success the OnPreviewStart
                    // handler keeps it pushed.
                    this.toolBarButtonPlay.Pushed = false;
                    return;
                }
            }
            else if (e.Button == toolBarButtonStop)
            {
                m_controller.PreviewMgr.Stop();
            }
            else if (e.Button == toolBarButtonView)
            {
                // The View button cycles all, then just imported, then just new, then back to all,
                // each step going through the matching menu handler.
                if (menuItemAllClips.Checked)
                { menuItemJustImported_Click(this, EventArgs.Empty); }
                else if (menuItemJustImported.Checked)
                { menuItemJustNew_Click(this, EventArgs.Empty); }
                else if (menuItemJustNew.Checked)
                { menuItemAllClips_Click(this, EventArgs.Empty); }
            }
        }

        private void contextMenuView_Popup(object sender, System.EventArgs e)
        {
        }

		private void contextMenuDisc_Popup(object sender, System.EventArgs e)
		{
			bool hasSelection = this.listViewDiscs.SelectedItems.Count > 0;

			// Properties is enabled only for a real device item, not for the placeholder whose Tag
			// is null.
			menuItemDiscProperties.Enabled = hasSelection && (this.listViewDiscs.SelectedItems[0].Tag != null);
		}

		private void uiMarkerView_SelectionChanged(object sender, System.EventArgs e)
		{
			System.Collections.Generic.List<DeviceClip>  clips = uiMarkerView.SelectedClips;
            // Each selection change passes the full selection to the preview manager, even when it
            // is empty.
            m_controller.PreviewMgr.SetPreviewClips(clips);

			DeviceClip clip = null;

			if (clips.Count == 1)
			{
				clip = clips[0];
			}


			// The button wording follows the import handler: with no selection it imports all new
			// clips, otherwise only the selected ones.
			if (clips.Count == 0)
			{
				toolBarButtonImport.ToolTipText = m_rf.GetString("importButtonToolTipText-AllNew");
				toolBarButtonImport.Text = m_rf.GetString("importButtonToolTipText-AllNew");
			}
			else
			{
				toolBarButtonImport.ToolTipText = m_rf.GetString("importButtonToolTipText-Selected");
				toolBarButtonImport.Text = m_rf.GetString("importButtonToolTipText-Selected");
			}

			// The media line is shown only for exactly one selected clip; zero or several clear
			// it.
			StatusLineUpdate(clip);
		}

		/// <summary>
		/// Recomputes the status line from the current selection without touching preview clips or
		/// the import button.
		/// </summary>
		public void ForceStatusLineUpdate()
		{
			System.Collections.IList clips = uiMarkerView.SelectedClips;

			DeviceClip clip = null;
			if (clips.Count == 1)
			{
				clip = (DeviceClip)clips[0];
			}


			StatusLineUpdate(clip);
		}
        
		private void StatusLineUpdate(DeviceClip clip)
		{
			if (clip != null)
			{
				string clipFilePath = clip.FilePath;
				if (clipFilePath != null)
				{
					// The builder's capacity of 1024 is passed as the buffer size that
					// GetMediaInfo may fill.
					System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
					try
					{
						m_controller.GeneralHost.GetMediaInfo(clipFilePath, sb, sb.Capacity);
						uiStatusBar.StatusText = sb.ToString();
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						// A COM failure is logged and leaves an empty status line.
						m_log.Error("GetMediaInfo failed with com exception.", ex);

						uiStatusBar.StatusText = String.Empty;
					}
				}
				else
				{
					uiStatusBar.StatusText = String.Empty;
					return;
				}
			}
			else
			{
				uiStatusBar.StatusText = String.Empty;
			}
		}
		
		private void Controller_DeviceDeleted(object sender, Controller.DeviceEventArgs e) {
			// Removes the first item tagged with that storage. The placeholder is not added back
			// when the last device goes.
			foreach (ListViewItem item in listViewDiscs.Items) {
				if (item.Tag == e.Storage) {
					listViewDiscs.Items.Remove(item);
					break;
				}
			}
		}
		
		private void Controller_DeviceAdded(object sender, Controller.DeviceEventArgs e) {
			// A single item with a null Tag is the "no devices" placeholder, so it is cleared
			// before the first real device is added.
			if (listViewDiscs.Items.Count == 1 && listViewDiscs.Items[0].Tag == null) {
				listViewDiscs.Items.Clear();
			}

			ListViewItem item = new ListViewItem();
			item.Text = e.Storage.Name;
			item.Tag = e.Storage;
            if (Skins.UsingCustomColors)
            {
                item.BackColor = Skins.Colors.WindowBackground;
            }
			listViewDiscs.Items.Add(item);
		}

		private void Controller_ActiveDeviceChange(object sender, System.EventArgs e) {
			if (m_controller.ActiveDevice != null) {
				// Reloads the clips with the current filter pair and scrolls to the last clip.
				uiMarkerView.Clips = m_controller.ActiveDevice.GetClipList(m_currentClipFilterPos, m_currentClipFilterNeg);
				uiMarkerView.EnsureIndexIsVisible(uiMarkerView.Clips.Count - 1);
                toolBarButtonProps.Enabled = true;
                toolBarButtonImport.Enabled = true;
            }
			else {
				// With no active device, the list selection, the clip view and the Properties and
				// Import buttons are all cleared or disabled.
				listViewDiscs.SelectedItems.Clear();
				uiMarkerView.Clips = new System.Collections.Generic.List<DeviceClip>();
                toolBarButtonProps.Enabled = false;
                toolBarButtonImport.Enabled = false;
            }
		}

		public void RefreshClipWithThumbnailPurge(DeviceClip currentClip)
		{
			uiMarkerView.RefreshClipWithThumbnailPurge(currentClip);
		}
		
        private void UIMainForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Every drag over the control is offered as a copy; the drop handler only sets the
            // effect again and does nothing with the data.
            e.Effect = DragDropEffects.Copy;
        }

        private void UIMainForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        private void UIMainForm_DragLeave(object sender, System.EventArgs e)
        {
        }

        private void UIMainForm_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

		private void ApplyCurrentFilterToMarkerList()
		{
			// Without an active device the clip view is left as it is; the flags still take effect
			// at the next active device change.
			if (m_controller.ActiveDevice != null)
			{
                System.Collections.Generic.List<DeviceClip> list = m_controller.ActiveDevice.GetClipList(m_currentClipFilterPos, m_currentClipFilterNeg);
				uiMarkerView.Clips = list;
			}
		}

		private void menuItemAllClips_Click(object sender, System.EventArgs e)
		{
			toolBarButtonView.ToolTipText = m_rf.GetString("viewMenuItemToolTipText-All"); 
			
			this.menuItemAllClips.Checked    = true;
			this.menuItemJustImported.Checked = false;
			this.menuItemJustNew.Checked      = false;

            this.m_currentClipFilterPos       = CalsaVel.RaldaVo.DeviceExp.DeviceClip.StatusFlags.All;
            this.m_currentClipFilterNeg       = DeviceClip.StatusFlags.None;
				
			ApplyCurrentFilterToMarkerList();
			// Stored in UIState so the next OnLoad restores this view.
			m_controller.UIState.ClipViewFilter = ClipViewChoice.AllClips;
		}

		private void menuItemJustImported_Click(object sender, System.EventArgs e)
		{
			toolBarButtonView.ToolTipText = m_rf.GetString("viewMenuItemToolTipText-JustImported");

			this.menuItemAllClips.Checked     = false;
			this.menuItemJustImported.Checked = true;
			this.menuItemJustNew.Checked      = false;

            // Shows only clips carrying the Imported flag.
            this.m_currentClipFilterPos       = CalsaVel.RaldaVo.DeviceExp.DeviceClip.StatusFlags.Imported;
            this.m_currentClipFilterNeg       = DeviceClip.StatusFlags.None;

			ApplyCurrentFilterToMarkerList();
			m_controller.UIState.ClipViewFilter = ClipViewChoice.JustImported;
		}
		private void menuItemJustNew_Click(object sender, System.EventArgs e)
		{
			toolBarButtonView.ToolTipText = m_rf.GetString("viewMenuItemToolTipText-JustNew");

			this.menuItemAllClips.Checked     = false;
			this.menuItemJustImported.Checked = false;
			this.menuItemJustNew.Checked      = true;

            this.m_currentClipFilterPos       = CalsaVel.RaldaVo.DeviceExp.DeviceClip.StatusFlags.All;
            // All clips except those flagged Imported, the same pair the import button uses for
            // new clips.
            this.m_currentClipFilterNeg       = DeviceClip.StatusFlags.Imported;

			ApplyCurrentFilterToMarkerList();
			m_controller.UIState.ClipViewFilter = ClipViewChoice.JustNew;
		}	

		private void listViewDiscs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listViewDiscs.SelectedItems.Count > 0)	
			{
				// Choosing the placeholder casts its null Tag, so the active device becomes null.
				m_controller.ActiveDevice = (DeviceStorage)listViewDiscs.SelectedItems[0].Tag;
			}
			else
			{
				m_controller.ActiveDevice = null;
			}
		}

		private void listViewDiscs_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) 
		{
		}

		private void menuItemDiscProperties_Click(object sender, System.EventArgs e)
		{
			if (listViewDiscs.SelectedItems.Count > 0)
			{
				DeviceStorage storage = (DeviceStorage)listViewDiscs.SelectedItems[0].Tag;
				// Returns for the placeholder item, whose Tag is null.
				if (storage == null || listViewDiscs.SelectedItems[0].Tag == null) { return; }

				using (UIDiscProperties propForm = new UIDiscProperties(this.m_controller, storage))
				{
					DialogResult result = propForm.ShowDialog(this);
					// The item text is read again from storage.Name after OK, so a name changed in
					// the dialog shows in the list.
					if (result == DialogResult.OK) { listViewDiscs.SelectedItems[0].Text = storage.Name; }
				}
			}
		}

		private void menuItemBrowse_Click(object sender, System.EventArgs e)
		{
			AddDisc();
		}

        public void UpdateClipStatus()
        {
            // Only repaints the marker view; the clip list itself is not reloaded.
            uiMarkerView.Invalidate();
        }
    }
}

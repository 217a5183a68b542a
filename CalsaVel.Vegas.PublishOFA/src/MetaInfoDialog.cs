/*
 * A modal WinForms dialog that collects a title, description, tags, public or private visibility
 * and render choices (quality, HDR type, loop region only) before an upload to Vimeo or YouTube.
 * The caller sets the properties before showing it. OnShown copies them into the controls, hides
 * the parts the chosen community does not use and shrinks the form. Control handlers write choices
 * back into the m_ fields and refresh the estimated size and length labels. After OK,
 * HandleUploadClick stores the text fields, and the caller reads everything back through the same
 * properties.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.PublishOFA {
   public class MetaInfoDialog : System.Windows.Forms.Form {
      /// <summary>
      /// The title-bar help button sends WM_SYSCOMMAND with SC_CONTEXTHELP; WndProc intercepts that
      /// pair to open community help.
      /// </summary>
      private const int SC_CONTEXTHELP = 0xf180;
      private const int WM_SYSCOMMAND = 0x0112;
      /// <summary>
      /// Help topic IDs passed to Vegas.COM.ShowHelp, chosen by whether the community is Vimeo or
      /// YouTube.
      /// </summary>
      private const uint IDH_IDD_UPLOAD_TO_YOUTUBE = 99072;
      private const uint IDH_IDD_UPLOAD_TO_VIMEO = 90083;
      private readonly Vegas m_vegas;
      private String m_title = "";
      private String m_description = "";
      private String m_tags = "";

      /// <summary>
      /// Before the dialog is shown these flags hold the initial state; afterwards they hold the
      /// user's choices.
      /// </summary>
      private bool m_broadcastPublic;
      private bool m_renderQualityBest = true;
      private bool m_renderQualityHDR = false;
      private bool m_isHDR10 = true;
      private bool m_renderLoopOnly = false;
      private bool m_renderLoopEnabled = true;

      private String m_lengthStrFull = "";
      private String m_lengthStrLoop = "";
      /// <summary>
      /// Eight sizes indexed by UpdEstimates; while null, the size label is never updated.
      /// </summary>
      private double[] m_sizeEstimates;

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Button btnOK;
      private System.Windows.Forms.Button btnCancel;
      private System.Windows.Forms.TextBox tbxTitle;
      private System.Windows.Forms.TextBox tbxDescription;
      private System.Windows.Forms.Label lblTitle;
      private System.Windows.Forms.Label lblDescription;
      private System.Windows.Forms.Label lblQuality;
      private System.Windows.Forms.Label lblEstimate;
      private System.Windows.Forms.Label lblEstValueSize;
      private System.Windows.Forms.CheckBox cbxLoopRender;
      private System.Windows.Forms.Label lblEstLength;
      private System.Windows.Forms.Label lblEstValueLength;
      private System.Windows.Forms.PictureBox pbxVimeoLogo;
      private System.Windows.Forms.PictureBox pbxHeaderSeparator;
      private System.Windows.Forms.Label lblBroadcastOptions;
      private System.Windows.Forms.Label lblTags;
      private System.Windows.Forms.TextBox tbxTags;
      private System.Windows.Forms.LinkLabel linklblTerms;
      private System.Windows.Forms.Panel pnlBroadcastOptions;
      private System.Windows.Forms.RadioButton rbtPrivate;
      private System.Windows.Forms.RadioButton rbtPublic;
      private System.Windows.Forms.Panel pnlRenderQuality;
      private System.Windows.Forms.RadioButton rbtQBest;
      private System.Windows.Forms.RadioButton rbtQGood;
      private System.Windows.Forms.PictureBox pbxFacebookLogo;
      private System.Windows.Forms.PictureBox pbxYouTubeLogo;
      private System.Windows.Forms.Label lbl3DUpload;
      private System.Windows.Forms.ComboBox cbxCategory;
      private System.Windows.Forms.Label lblCategory;
      private System.Windows.Forms.RadioButton rbtHDR;
      private System.Windows.Forms.ComboBox cbxHDRType;

      //--------------------------------------
      private String LRZ (String rezID) {
         // Keys are scoped to this dialog, e.g. "strLink" is looked up as
         // "MetaInfoDialog.strLink".
         return PublishOFAModule.LRZ ("MetaInfoDialog." + rezID);
      }

      //--------------------------------------
      public CommunityInfo CommunityInfo { get; set; }

      /// <summary>
      /// Only affects the YouTube layout, where it keeps the 3D label and sizes the form to include
      /// it.
      /// </summary>
      public bool SupportS3D { get; set; }

      //--------------------------------------
      public MetaInfoDialog (Vegas vegas) {
         this.m_vegas = vegas;
         InitializeComponent ();
      }

      protected override void WndProc(ref Message m) {
         // The help message is not passed to base.WndProc, so only ShowHelp handles it.
         if (WM_SYSCOMMAND == m.Msg && SC_CONTEXTHELP == m.WParam.ToInt32())
         {
            ShowHelp();
         }
         else
         {
            base.WndProc(ref m);
         }
      }

      //--------------------------------------
      protected override void OnShown(EventArgs e)
      {
         base.OnShown(e);
         // setup dynamic dialog elements
         Text = String.Format(LRZ("strFormatDialogTitle"), CommunityInfo);
         String formatStr = LRZ("strFormatLinkText");
         String linkArea = LRZ("strLink");
         linklblTerms.Text = String.Format(formatStr, CommunityInfo, linkArea);

         //determine start and end of linked term portion of link label
         int start = linklblTerms.Text.IndexOf(linkArea);
         int len = linkArea.Length;

         linklblTerms.LinkArea = new LinkArea(start, len);

         //set initial values
         tbxTitle.Text = m_title;
         // Called directly because assigning Text raises no change event when the text is
         // unchanged, e.g. an empty title into an empty box, and OK must still be disabled.
         handleTextChanged(tbxTitle, EventArgs.Empty);
         tbxDescription.Text = m_description;
         // add HDRType ComboBox items
         cbxHDRType.Items.Add("HDR10");
         // Index 0 is HDR10 and 1 is HLG; the SelectedIndex assignment below and
         // cbxHDRType_SelectedIndexChanged rely on this order.
         cbxHDRType.Items.Add("HLG");

         //set up dialog for selected community
         if (CommunityInfo.IsVimeo)
         {
            tbxTags.Text = m_tags;
            // Both buttons are set explicitly because the designer starts with rbtPublic checked.
            rbtPublic.Checked = (m_broadcastPublic == true);
            rbtPrivate.Checked = (m_broadcastPublic == false);
            lbl3DUpload.Visible = false;
            lblCategory.Visible = false;
            cbxCategory.Visible = false;
            rbtHDR.Visible = false;
            cbxHDRType.Visible = false;
            // Vimeo shows its logo, and the resize below removes the gap between the tags box and
            // the broadcast panel, keeping 16 pixels.
            pbxVimeoLogo.Visible = true;
            // make dialog shorter as part isn't used for Vimeo 
            Size = new System.Drawing.Size (Width, Height - (pnlBroadcastOptions.Location.Y -
                                                             (tbxTags.Location.Y + tbxTags.Height)) + 16);

         }
         else if (CommunityInfo.IsYouTube)
         {
            // check if current profile allows HDR
            if (m_vegas.Project.Video.PixelFormat != PixelFormat.Rgb48PlanarLinearLightHdr)
            {
               // HDR can only be picked when the project pixel format is
               // Rgb48PlanarLinearLightHdr, so otherwise both the option and its type list are
               // disabled.
               rbtHDR.Enabled = false;
               cbxHDRType.Enabled = false;
            }
            else if (!rbtHDR.Checked)
            {
               // rbtHDR still has its designer state here; rbtHDR_CheckedChanged enables the type
               // list once the assignment further down checks it.
               cbxHDRType.Enabled = false;
            }

            tbxTags.Text = m_tags;
            rbtPublic.Checked = (m_broadcastPublic == true);
            rbtPrivate.Checked = (m_broadcastPublic == false);
            pbxYouTubeLogo.Visible = true;
            lblCategory.Visible = false;
            cbxCategory.Visible = false;
            // make dialog shorter as part is not currently used for YouTube
            if (!SupportS3D)
            {
               lbl3DUpload.Visible = false;
               // Example: height 500, panel top 300, tags bottom 200 gives 500 - 100 + 16 = 416.
               Size = new System.Drawing.Size (Width, Height - (pnlBroadcastOptions.Location.Y -
                  (tbxTags.Location.Y + tbxTags.Height)) + 16);
            }
            else
            {
               // The label's resource text is a format string whose {0} receives the community.
               lbl3DUpload.Text = String.Format(lbl3DUpload.Text, CommunityInfo);

            // With 3D support the form is cut just below the 3D label instead of the tags box.
            Size = new System.Drawing.Size(Width, Height - (pnlBroadcastOptions.Location.Y -
               (lbl3DUpload.Location.Y + lbl3DUpload.Height)) + 16);
            }
         }

         // Setting Checked raises the radio CheckedChanged handlers, which write back into these
         // flags and call UpdEstimates; the final UpdEstimates call reflects the settled state.
         rbtQGood.Checked = !m_renderQualityBest && !m_renderQualityHDR;
         rbtQBest.Checked = m_renderQualityBest;
         rbtHDR.Checked = m_renderQualityHDR;
         // true selects index 0 (HDR10); the resulting SelectedIndexChanged sets m_isHDR10 to the
         // same value.
         cbxHDRType.SelectedIndex = m_isHDR10 ? 0 : 1;
         // cbxLoopRender reacts to Click, which setting Checked in code does not raise, so
         // UpdLength and UpdEstimates are called explicitly below.
         cbxLoopRender.Enabled = m_renderLoopEnabled;
         cbxLoopRender.Checked = m_renderLoopOnly;
         UpdLength ();
         UpdEstimates ();
      }

      /// <summary>
      /// Maps the flags to an index: 0/1 full Best/Good, 2/3 loop Best/Good, 4/5 full/loop HDR10, 6
      /// full HLG, 7 otherwise. Best is tested first, so it wins over HDR. Example: loop only, HDR,
      /// HLG matches none of the first seven branches and gives 7.
      /// </summary>
      private void UpdEstimates () {
         if (m_sizeEstimates == null) {
            return;
         }

         int idx = 0;
         if (!m_renderLoopOnly && m_renderQualityBest) {
            idx = 0;
         } else if (!m_renderLoopOnly && !m_renderQualityBest && !m_renderQualityHDR) {
            idx = 1;
         } else if (m_renderLoopOnly && m_renderQualityBest) {
            idx = 2;
         } else if (m_renderLoopOnly && !m_renderQualityBest && !m_renderQualityHDR) {
            idx = 3;
         } else if (!m_renderLoopOnly && m_renderQualityHDR && m_isHDR10) {
            idx = 4;
         } else if (m_renderLoopOnly && m_renderQualityHDR && m_isHDR10) {
            idx = 5;
         }
         else if (!m_renderLoopOnly && m_renderQualityHDR && !m_isHDR10)
         {
            idx = 6;
         } 
         else
         {
            idx = 7;
         }

         double filesize = m_sizeEstimates [idx];
         String frmtStr = LRZ ("strEstimatedSize");
         // The localized format receives the size as a double.
         lblEstValueSize.Text = String.Format (frmtStr, filesize);
      }

      private void UpdLength () {
         if (m_renderLoopOnly) {
            lblEstValueLength.Text = m_lengthStrLoop;
         } else {
            lblEstValueLength.Text = m_lengthStrFull;
         }
      }

      void handleQualityChange (object sender, EventArgs e) {
         m_renderQualityBest = rbtQBest.Checked;
         UpdEstimates ();
      }

      /// <summary>
      /// Wired to cbxLoopRender.Click; the loop choice selects both the length string and the odd
      /// or even estimate index.
      /// </summary>
      void handleLengthChange (object sender, EventArgs e) {
         m_renderLoopOnly = cbxLoopRender.Checked;
         UpdLength ();
         UpdEstimates ();
      }

      public bool RenderLoopOnlyEnable {
         get {
            return m_renderLoopEnabled;
         }
         set {
            m_renderLoopEnabled = value;
         }
      }

      public bool RenderLoopRegionOnly {
         get {
            return m_renderLoopOnly;
         }
         set {
            m_renderLoopOnly = value;
         }
      }

      public bool RenderQualityBest {
         get {
            return m_renderQualityBest;
         }
         set {
            m_renderQualityBest = value;
         }
      }

      public bool RenderQualityHDR
      {
         get
         {
            return m_renderQualityHDR;
         }
         set
         {
            m_renderQualityHDR = value;
         }
      }

      /// <summary>
      /// true means HDR10 and false means HLG, matching combo indexes 0 and 1.
      /// </summary>
      public bool HDRType
      {
         get
         {
            return m_isHDR10;
         }
         set
         {
            m_isHDR10 = value;
         }
      }

      public String VideoDescription {
         get {
            return m_description;
         }
         set {
            m_description = value;
         }
      }

      public String VideoTitle {
         get {
            return m_title;
         }
         set {
            m_title = value;
         }
      }

      public String VideoTags
      {
         get
         {
            return m_tags;
         }
         set
         {
            m_tags = value;
         }
      }

      public bool VideoBroadcastPublic
      {
         get
         {
            return m_broadcastPublic;
         }
         set
         {
            m_broadcastPublic = value;
         }
      }

      /// <summary>
      /// Preformatted text shown as-is in the length label.
      /// </summary>
      public String VideoLength {
         get {
            return m_lengthStrFull;
         }
         set {
            m_lengthStrFull = value;
         }
      }
      public String VideoLoopLength {
         get {
            return m_lengthStrLoop;
         }
         set {
            m_lengthStrLoop = value;
         }
      }
      public double[] SizeEstimates {
         get {
            return m_sizeEstimates;
         }
         set {
            // Only an eight-element array is kept; any other length clears the estimates, and the
            // label keeps its last text.
            if (value.Length == 8) {
               m_sizeEstimates = value;
               UpdEstimates ();
            } else {
               m_sizeEstimates = null;
            }
         }
      }

      void handleTextChanged (object sender, EventArgs e) {
         // OK stays disabled while the title box is empty.
         btnOK.Enabled = !String.IsNullOrEmpty (tbxTitle.Text);
      }

      /// <summary>
      /// Returns the result of Vegas.COM.ShowHelp, or 0 when the community is neither Vimeo nor
      /// YouTube.
      /// </summary>
      int ShowHelp() {
         if (this.CommunityInfo.IsVimeo) {
            return Vegas.COM.ShowHelp(
               this.Handle, IDH_IDD_UPLOAD_TO_VIMEO);
         }
         if (this.CommunityInfo.IsYouTube) {
            return Vegas.COM.ShowHelp(
               this.Handle, IDH_IDD_UPLOAD_TO_YOUTUBE);
         }
         return 0;
      }

      void HandleHelpRequested(object sender, HelpEventArgs hlpevent) {
         var result = ShowHelp();
         // Marked handled only when ShowHelp returned 0.
         hlpevent.Handled = (0 == result);
      }

      /// <summary>
      /// btnOK carries DialogResult.OK, so this copies the fields just before the dialog closes.
      /// HDR flags are not copied here; their handlers keep them current.
      /// </summary>
      void HandleUploadClick (object sender, EventArgs e) {
         m_title = tbxTitle.Text;
         m_description = tbxDescription.Text;
         m_tags = tbxTags.Text;
         m_broadcastPublic = rbtPublic.Checked;
         m_renderQualityBest = rbtQBest.Checked;
         m_renderLoopOnly = cbxLoopRender.Checked;
      }

      void HandleLogoClick (object sender, EventArgs e) {
         // Any failure to launch the URL is ignored and the dialog stays open.
         try {
            System.Diagnostics.Process.Start (CommunityInfo.HomePageURL);
         } catch (Exception) {
         }
      }

      void HandleTermsLinkClicked (object sender, LinkLabelLinkClickedEventArgs e) {
         try {
            System.Diagnostics.Process.Start (CommunityInfo.TermsURL);
         } catch (Exception) {
         }
      }

      /// <summary>
      /// Keeps the HDR type list enabled only while HDR is selected.
      /// </summary>
      private void rbtHDR_CheckedChanged(object sender, EventArgs e)
      {
         m_renderQualityHDR = rbtHDR.Checked;
         if (!rbtHDR.Checked)
         {
            cbxHDRType.Enabled = false;
         } 
         else 
         {
            cbxHDRType.Enabled = true;
         }
         UpdEstimates();
      }

      private void rbtQGood_CheckedChanged(object sender, EventArgs e)
      {
         // Only checking Good clears Best: Good losing its check to HDR, or in OnShown before
         // Best is checked, leaves the flag as it is.
         if (rbtQGood.Checked)
            m_renderQualityBest = false;
         UpdEstimates();
      }

      private void rbtQBest_CheckedChanged(object sender, EventArgs e)
      {
         m_renderQualityBest = rbtQBest.Checked;
         UpdEstimates();
      }

      /// <summary>
      /// Index 0 means HDR10; HLG or no selection (-1) gives false.
      /// </summary>
      private void cbxHDRType_SelectedIndexChanged(object sender, EventArgs e)
      {
         m_isHDR10 = cbxHDRType.SelectedIndex == 0;
         UpdEstimates();
      }

      /// <summary>
      /// Disposes the designer's component container along with the form.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Layout and localized text come from resources via ApplyResources. rbtQGood is checked
      /// before its handler is attached, so no handler runs during setup. Event wiring covers OK,
      /// the title text, the loop box, the radios, the HDR list, the logos, the terms link and
      /// HelpRequested.
      /// </summary>
      private void InitializeComponent()
      {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetaInfoDialog));
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            tbxTitle = new System.Windows.Forms.TextBox();
            tbxDescription = new System.Windows.Forms.TextBox();
            lblTitle = new System.Windows.Forms.Label();
            lblDescription = new System.Windows.Forms.Label();
            lblQuality = new System.Windows.Forms.Label();
            lblEstimate = new System.Windows.Forms.Label();
            lblEstValueSize = new System.Windows.Forms.Label();
            cbxLoopRender = new System.Windows.Forms.CheckBox();
            lblEstLength = new System.Windows.Forms.Label();
            lblEstValueLength = new System.Windows.Forms.Label();
            pbxVimeoLogo = new System.Windows.Forms.PictureBox();
            pbxHeaderSeparator = new System.Windows.Forms.PictureBox();
            lblBroadcastOptions = new System.Windows.Forms.Label();
            lblTags = new System.Windows.Forms.Label();
            tbxTags = new System.Windows.Forms.TextBox();
            linklblTerms = new System.Windows.Forms.LinkLabel();
            pnlBroadcastOptions = new System.Windows.Forms.Panel();
            rbtPrivate = new System.Windows.Forms.RadioButton();
            rbtPublic = new System.Windows.Forms.RadioButton();
            pnlRenderQuality = new System.Windows.Forms.Panel();
            cbxHDRType = new System.Windows.Forms.ComboBox();
            rbtHDR = new System.Windows.Forms.RadioButton();
            rbtQBest = new System.Windows.Forms.RadioButton();
            rbtQGood = new System.Windows.Forms.RadioButton();
            pbxFacebookLogo = new System.Windows.Forms.PictureBox();
            pbxYouTubeLogo = new System.Windows.Forms.PictureBox();
            lbl3DUpload = new System.Windows.Forms.Label();
            cbxCategory = new System.Windows.Forms.ComboBox();
            lblCategory = new System.Windows.Forms.Label();
            
            ((System.ComponentModel.ISupportInitialize)(pbxVimeoLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pbxHeaderSeparator)).BeginInit();
            pnlBroadcastOptions.SuspendLayout();
            pnlRenderQuality.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pbxFacebookLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pbxYouTubeLogo)).BeginInit();
            SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new System.EventHandler(HandleUploadClick);
            //
            // btnCancel
            //
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // tbxTitle
            //
            resources.ApplyResources(tbxTitle, "tbxTitle");
            tbxTitle.Name = "tbxTitle";
            tbxTitle.TextChanged += new System.EventHandler(handleTextChanged);
            //
            // tbxDescription
            //
            resources.ApplyResources(tbxDescription, "tbxDescription");
            tbxDescription.Name = "tbxDescription";
            //
            // lblTitle
            //
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            //
            // lblDescription
            //
            resources.ApplyResources(lblDescription, "lblDescription");
            lblDescription.Name = "lblDescription";
            //
            // lblQuality
            //
            resources.ApplyResources(lblQuality, "lblQuality");
            lblQuality.Name = "lblQuality";
            //
            // lblEstimate
            //
            resources.ApplyResources(lblEstimate, "lblEstimate");
            lblEstimate.Name = "lblEstimate";
            //
            // lblEstValueSize
            //
            resources.ApplyResources(lblEstValueSize, "lblEstValueSize");
            lblEstValueSize.Name = "lblEstValueSize";
            //
            // cbxLoopRender
            //
            resources.ApplyResources(cbxLoopRender, "cbxLoopRender");
            cbxLoopRender.Name = "cbxLoopRender";
            cbxLoopRender.UseVisualStyleBackColor = true;
            cbxLoopRender.Click += new System.EventHandler(handleLengthChange);
            //
            // lblEstLength
            //
            resources.ApplyResources(lblEstLength, "lblEstLength");
            lblEstLength.Name = "lblEstLength";
            //
            // lblEstValueLength
            //
            resources.ApplyResources(lblEstValueLength, "lblEstValueLength");
            lblEstValueLength.Name = "lblEstValueLength";
            //
            // pbxVimeoLogo
            //
            resources.ApplyResources(pbxVimeoLogo, "pbxVimeoLogo");
            pbxVimeoLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            pbxVimeoLogo.Image = Properties.Resources.VimeoLogo;
            pbxVimeoLogo.Name = "pbxVimeoLogo";
            pbxVimeoLogo.TabStop = false;
            pbxVimeoLogo.Click += new EventHandler(HandleLogoClick);
            //
            // pbxHeaderSeparator
            //
            resources.ApplyResources(pbxHeaderSeparator, "pbxHeaderSeparator");
            pbxHeaderSeparator.BackColor = System.Drawing.Color.Gainsboro;
            pbxHeaderSeparator.Name = "pbxHeaderSeparator";
            pbxHeaderSeparator.TabStop = false;
            //
            // lblBroadcastOptions
            //
            resources.ApplyResources(lblBroadcastOptions, "lblBroadcastOptions");
            lblBroadcastOptions.Name = "lblBroadcastOptions";
            //
            // lblTags
            //
            resources.ApplyResources(lblTags, "lblTags");
            lblTags.Name = "lblTags";
            //
            // tbxTags
            //
            resources.ApplyResources(tbxTags, "tbxTags");
            tbxTags.Name = "tbxTags";
            //
            // linklblTerms
            //
            resources.ApplyResources(linklblTerms, "linklblTerms");
            linklblTerms.Name = "linklblTerms";
            linklblTerms.TabStop = true;
            linklblTerms.UseCompatibleTextRendering = true;
            linklblTerms.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(HandleTermsLinkClicked);
            //
            // pnlBroadcastOptions
            //
            resources.ApplyResources(pnlBroadcastOptions, "pnlBroadcastOptions");
            pnlBroadcastOptions.Controls.Add(rbtPrivate);
            pnlBroadcastOptions.Controls.Add(rbtPublic);
            pnlBroadcastOptions.Name = "pnlBroadcastOptions";
            pnlBroadcastOptions.TabStop = true;
            //
            // rbtPrivate
            //
            resources.ApplyResources(rbtPrivate, "rbtPrivate");
            rbtPrivate.Name = "rbtPrivate";
            rbtPrivate.TabStop = true;
            rbtPrivate.UseVisualStyleBackColor = true;
            // 
            // rbtPublic
            //
            resources.ApplyResources(rbtPublic, "rbtPublic");
            rbtPublic.Checked = true;
            rbtPublic.Name = "rbtPublic";
            rbtPublic.TabStop = true;
            rbtPublic.UseVisualStyleBackColor = true;
            // 
            // pnlRenderQuality
            //
            resources.ApplyResources(pnlRenderQuality, "pnlRenderQuality");
            pnlRenderQuality.Controls.Add(cbxHDRType);
            pnlRenderQuality.Controls.Add(rbtHDR);
            pnlRenderQuality.Controls.Add(rbtQBest);
            pnlRenderQuality.Controls.Add(rbtQGood);
            pnlRenderQuality.Name = "pnlRenderQuality";
            pnlRenderQuality.TabStop = true;
            // 
            // cbxHDRType
            //
            cbxHDRType.FormattingEnabled = true;
            resources.ApplyResources(cbxHDRType, "cbxHDRType");
            cbxHDRType.Name = "cbxHDRType";
            cbxHDRType.SelectedIndexChanged += new System.EventHandler(cbxHDRType_SelectedIndexChanged);
            // 
            // rbtHDR
            // 
            resources.ApplyResources(rbtHDR, "rbtHDR");
            rbtHDR.Name = "rbtHDR";
            rbtHDR.TabStop = true;
            rbtHDR.UseVisualStyleBackColor = true;
            rbtHDR.CheckedChanged += new System.EventHandler(rbtHDR_CheckedChanged);
            // 
            // rbtQBest
            //
            resources.ApplyResources(rbtQBest, "rbtQBest");
            rbtQBest.Name = "rbtQBest";
            rbtQBest.TabStop = true;
            rbtQBest.UseVisualStyleBackColor = true;
            rbtQBest.CheckedChanged += new System.EventHandler(rbtQBest_CheckedChanged);
            // 
            // rbtQGood
            //
            resources.ApplyResources(rbtQGood, "rbtQGood");
            rbtQGood.Checked = true;
            rbtQGood.Name = "rbtQGood";
            rbtQGood.TabStop = true;
            rbtQGood.UseVisualStyleBackColor = true;
            rbtQGood.CheckedChanged += new System.EventHandler(rbtQGood_CheckedChanged);
            //
            // pbxFacebookLogo
            //
            resources.ApplyResources(pbxFacebookLogo, "pbxFacebookLogo");
            pbxFacebookLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            pbxFacebookLogo.Image = Properties.Resources.FacebookLogo;
            pbxFacebookLogo.Name = "pbxFacebookLogo";
            pbxFacebookLogo.TabStop = false;
            pbxFacebookLogo.Click += new EventHandler(HandleLogoClick);
            //
            // pbxYouTubeLogo
            //
            resources.ApplyResources(pbxYouTubeLogo, "pbxYouTubeLogo");
            pbxYouTubeLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            pbxYouTubeLogo.Image = Properties.Resources.PoweredByYouTube;
            pbxYouTubeLogo.Name = "pbxYouTubeLogo";
            pbxYouTubeLogo.TabStop = false;
            //
            // lbl3DUpload
            // 
            resources.ApplyResources(lbl3DUpload, "lbl3DUpload");
            lbl3DUpload.Name = "lbl3DUpload";
            // 
            // cbxCategory
            //
            resources.ApplyResources(cbxCategory, "cbxCategory");
            cbxCategory.FormattingEnabled = true;
            cbxCategory.Name = "cbxCategory";
            //
            // lblCategory
            //
            resources.ApplyResources(lblCategory, "lblCategory");
            lblCategory.Name = "lblCategory";
            // 
            // MetaInfoDialog
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(cbxCategory);
            Controls.Add(lblCategory);
            Controls.Add(lbl3DUpload);
            Controls.Add(pbxFacebookLogo);
            Controls.Add(pbxYouTubeLogo);
            Controls.Add(pnlRenderQuality);
            Controls.Add(pnlBroadcastOptions);
            Controls.Add(linklblTerms);
            Controls.Add(lblTags);
            Controls.Add(tbxTags);
            Controls.Add(lblBroadcastOptions);
            Controls.Add(pbxHeaderSeparator);
            Controls.Add(pbxVimeoLogo);
            Controls.Add(lblEstValueLength);
            Controls.Add(lblEstLength);
            Controls.Add(cbxLoopRender);
            Controls.Add(lblEstValueSize);
            Controls.Add(lblEstimate);
            Controls.Add(lblQuality);
            Controls.Add(lblDescription);
            Controls.Add(lblTitle);
            Controls.Add(tbxDescription);
            Controls.Add(tbxTitle);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MetaInfoDialog";
            HelpRequested += new System.Windows.Forms.HelpEventHandler(this.HandleHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(pbxVimeoLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pbxHeaderSeparator)).EndInit();
            pnlBroadcastOptions.ResumeLayout(false);
            pnlRenderQuality.ResumeLayout(false);
            pnlRenderQuality.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pbxFacebookLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pbxYouTubeLogo)).EndInit();
            ResumeLayout(false);
            PerformLayout();

      }
   }
}

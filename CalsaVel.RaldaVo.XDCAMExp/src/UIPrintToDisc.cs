/*
 * Shows a dialog that collects what to send to a disc device: either an existing file or a render
 * of the active project with a chosen template, plus the device settings. OnLoad restores the
 * saved window bounds and choices from m_controller.UIState and fills the template list through
 * LoadComboBoxTemplate and InitAVInfo. The change handlers keep the render/existing radio buttons
 * and the OK button in step, and m_settingsHandlerLock stops changes made in code from running
 * their side effects. On OK, ValidateControls checks the chosen source and builds the RenderArgs,
 * then a phase-1 worker runs behind a progress dialog. The form returns DialogResult.OK only when
 * that worker finishes without an exception, after which callers read Source, ExistingFilePath,
 * RenderArgs, DeleteRenderedFileAfterPrint and NextClipFileName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Kernel;
using System.IO;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.Dialogs;
using CalsaVel.RaldaVo.XDCAMExp;
using CalsaVel.Vegas;
using log4net;

namespace CalsaVel.RaldaVo.XDCAMExp
{
    using Button = CalsaVel.RaldaVo.Skins.Button;
    using ComboBox = CalsaVel.RaldaVo.Skins.ComboBox;
    using Label = CalsaVel.RaldaVo.Skins.Label;
    using RichTextBox = CalsaVel.RaldaVo.Skins.RichTextBox;
    using TextBox = CalsaVel.RaldaVo.Skins.TextBox;

    /// <summary>
    /// The result is reported through DialogResult; btnOK_Click keeps the form open until
    /// validation and the device query have both succeeded.
    /// </summary>
    public class UIPrintToDisc : Form
    {
        /// <summary>
        /// Derived from the radio buttons by the Source property.
        /// </summary>
        public enum MediaSource
        {
            ProjectRender,
            ExistingFile
        }
        private ResourceFactory m_rf;
        private ILog m_log;
        private Controller m_controller;
        /// <summary>
        /// Empty until phase 1 completes without an exception in btnOK_Click; it then holds the
        /// clip name that phase 1 reports.
        /// </summary>
        private string m_nextClipFileName = String.Empty;
        /// <summary>
        /// Built only by ValidateControls when the render option validates; it stays null until
        /// that happens.
        /// </summary>
        private RenderArgs m_renderArgs;
        /// <summary>
        /// Selects which renderer the constructor creates; that renderer's templates are the only
        /// ones offered in the combo box.
        /// </summary>
        private readonly Guid ProxyRendererID = new Guid("F8B60F55-B934-43dd-AEDA-4ED67F17F6DB");
        /// <summary>
        /// Gives InitAVInfo the template enumeration and is passed to the template edit dialog, so
        /// edited templates belong to the same renderer.
        /// </summary>
        private Renderer m_proxyRenderer; //to be able to read additionnal RenderTemplate
        /// <summary>
        /// Index-aligned with comboBoxTemplate.Items: every SelectedIndex in this class is used
        /// directly as an index into this list, so the two must always be rebuilt together by
        /// LoadComboBoxTemplate.
        /// </summary>
        private List<RenderTemplate> m_formats = new List<RenderTemplate>(); // to store additionnal RenderTemplate
        /// <summary>
        /// The last template returned by the edit dialog. InitAVInfo appends it when the refreshed
        /// enumeration does not already contain its TemplateGuid.
        /// </summary>
        private RenderTemplate m_editedTemplate;
        /// <summary>
        /// Held around changes made in code; handlers that test Locked skip their work while it is
        /// held, so setting a control does not force the radio choice or recompute the OK button.
        /// </summary>
        private HandlerLock m_settingsHandlerLock = new HandlerLock();

        private IContainer components;
        private TextBox textBoxExistingFile;
        private Button btnOK;
        private Button btnCancel;
        private Button btnDevice;
        private Button btnFileBrowse;
        private RadioButton rbExistingFile;
        private Label labelDevice;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton rbRenderFile;
        private TextBox textBoxRenderFile;
        private Button btnRenderBrowse;
        private Label labelTemplate;
        private Label labelRenderFilePath;
        private RichTextBox rtbTemplateDescription;
        private Label labelDescription;
        private CheckBox cbDeleteFileAfterPrint;
        private CheckBox cbRenderLoopRegionOnly;
        private ComboBox comboBoxTemplate;
        private Button btnCustom;
        private CheckBox cbMultiChannelMapping;
        private Button btnChannels;
        private GroupBox groupBox3;
        private PictureBox pictureBox1;
        private Label label1;
        private CheckBox cbUseProjectRotation;

        /// <summary>
        /// The renderer is created from the active project after the controls exist; OnLoad and the
        /// template handlers depend on m_proxyRenderer being set here.
        /// </summary>
        public UIPrintToDisc(Controller c)
        {
            m_log = LogManager.GetLogger(this.GetType());
            m_controller = c;
            m_rf = ResourceFactory.GetInstance();
            InitializeComponent();
            m_proxyRenderer = Renderer.CreateInstance(Project.ActiveProject, ProxyRendererID);
        }

        /// <summary>
        /// Any state in which the existing-file radio is unchecked, including neither radio being
        /// checked, maps to ProjectRender.
        /// </summary>
        public MediaSource Source
        {
            get
            {
                if (rbExistingFile.Checked)
                    return MediaSource.ExistingFile;
                else
                    return MediaSource.ProjectRender;
            }
        }

        /// <summary>
        /// Stores the current bounds so the next instance's OnLoad can reopen the dialog at the
        /// same place.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            m_controller.UIState.PrintToDiscDialogBounds = DesktopBounds;
        }

        public string NextClipFileName
        {
            get
            {
                return m_nextClipFileName;
            }
        }

        public string ExistingFilePath
        {
            get
            {
                return textBoxExistingFile.Text;
            }
        }

        public bool DeleteRenderedFileAfterPrint
        {
            get
            {
                return cbDeleteFileAfterPrint.Checked;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CalsaVel.Vegas.RenderArgs RenderArgs
        {
            get
            {
                return m_renderArgs;
            }
        }

        /// <summary>
        /// Returns true at the first VideoTrack. A project with only audio tracks, or with no
        /// tracks, returns false, which disables every render control in OnLoad.
        /// </summary>
        private bool CheckProjectForVideoToRender()
        {
            foreach (Track track in m_controller.VegasApp.Project.Tracks)
            {
                if (track is VideoTrack) return true;
            }
            return false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Saved bounds are applied only if they intersect some current screen. For example,
            // bounds saved on a monitor that is no longer attached match no screen, so the default
            // position is kept.
            if (m_controller.UIState.PrintToDiscDialogBounds != Rectangle.Empty)
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.Bounds.IntersectsWith(m_controller.UIState.PrintToDiscDialogBounds))
                    {
                        SetDesktopBounds(m_controller.UIState.PrintToDiscDialogBounds.X,
                            m_controller.UIState.PrintToDiscDialogBounds.Y,
                            m_controller.UIState.PrintToDiscDialogBounds.Width,
                            m_controller.UIState.PrintToDiscDialogBounds.Height);
                        break;
                    }
                }
                // Cleared whether or not the bounds were applied, so the value is used once;
                // OnClosing writes a fresh one.
                m_controller.UIState.PrintToDiscDialogBounds = Rectangle.Empty;
            }

            pictureBox1.Image = UISharedResources.GetInstance().Lightbulb;

            bool videoToRender = CheckProjectForVideoToRender();

            // The lock keeps the checkbox, radio and combo assignments below from running their
            // handlers, which would otherwise force rbRenderFile on or reload the template list
            // mid-setup.
            using (m_settingsHandlerLock.Lock())
            {
                labelDevice.Text = m_controller.UIState.DeviceSettings.DisplayString;
                rbRenderFile.Enabled = videoToRender;
                textBoxRenderFile.Enabled = videoToRender;
                btnRenderBrowse.Enabled = videoToRender;
                comboBoxTemplate.Enabled = videoToRender;
                btnCustom.Enabled = videoToRender;
                cbMultiChannelMapping.Checked = m_controller.UIState.EnableMultiChannelMapping;
                if (videoToRender)
                {
                    btnChannels.Enabled = cbMultiChannelMapping.Checked;
                    cbMultiChannelMapping.Enabled = true;
                }
                else
                {
                    btnChannels.Enabled = false;
                    cbMultiChannelMapping.Enabled = false;
                }
                // The list is filled before any SelectedIndex is set, so m_formats and the items
                // match when the saved template is looked up.
                LoadComboBoxTemplate(cbMultiChannelMapping.Checked);

                // Rendering only the selection is offered only when there is video and a selection
                // of nonzero length; otherwise the option is cleared and disabled.
                if (videoToRender && m_controller.VegasApp.SelectionLength.Nanos != 0)
                {
                    cbRenderLoopRegionOnly.Checked = true;
                    cbRenderLoopRegionOnly.Enabled = true;
                }
                else
                {
                    cbRenderLoopRegionOnly.Checked = false;
                    cbRenderLoopRegionOnly.Enabled = false;
                }

                // The rotation option is enabled and checked only when the project has an output
                // rotation other than None.
                VideoOutputRotation outputRotation = m_controller.VegasApp.Project.Video.OutputRotation;
                cbUseProjectRotation.Enabled = (outputRotation != VideoOutputRotation.None);
                cbUseProjectRotation.Checked = (outputRotation != VideoOutputRotation.None);

                cbDeleteFileAfterPrint.Checked = m_controller.UIState.DeleteFileAfterPrint;
                cbDeleteFileAfterPrint.Enabled = videoToRender;

                rtbTemplateDescription.Enabled = videoToRender;
                labelDescription.Enabled = videoToRender;
                labelRenderFilePath.Enabled = videoToRender;
                labelTemplate.Enabled = videoToRender;
                // Without video the render path is impossible, so the existing-file option is
                // forced whatever UIState remembers.
                if (videoToRender)
                {
                    rbRenderFile.Checked = !m_controller.UIState.UseAnExistingFile;
                    rbExistingFile.Checked = m_controller.UIState.UseAnExistingFile;
                }
                else
                {
                    rbRenderFile.Checked = false;
                    rbExistingFile.Checked = true;
                }

                // The first template is the default; a saved name then replaces it at the first
                // template with an equal Name, and if no name matches the default stays.
                if ((videoToRender) && (m_formats.Count > 0))
                {
                    comboBoxTemplate.SelectedIndex = 0;
                    if (m_controller.UIState.RenderTemplateName.Length > 0)
                    {
                        for (int i = 0; i < m_formats.Count; i++)
                        {
                            if (m_formats[i].Name == m_controller.UIState.RenderTemplateName)
                            {
                                comboBoxTemplate.SelectedIndex = i;
                                break;
                            }
                        }
                    }

                    btnCustom.Enabled = true;
                    // SelectedIndex was set to a valid index just above, so it indexes m_formats
                    // directly.
                    rtbTemplateDescription.Text = m_formats[comboBoxTemplate.SelectedIndex].Description;
                }
                else
                {
                    comboBoxTemplate.SelectedIndex = -1;
                    btnCustom.Enabled = false;
                    rtbTemplateDescription.Text = String.Empty;
                }
            }
            // updates OK button
            UpdateOKButton();
        }

        /// <summary>
        /// InitAVInfo rebuilds m_formats first, then the items are added in the same order, which
        /// keeps the index alignment. Callers choose the selection afterwards.
        /// </summary>
        private void LoadComboBoxTemplate(bool includeMultiChannel)
        {
            InitAVInfo(includeMultiChannel);

            comboBoxTemplate.BeginUpdate();
            comboBoxTemplate.Items.Clear();
            for (int i = 0; i < m_formats.Count; i++)
            {
                comboBoxTemplate.Items.Add(m_formats[i].Name);
            }
            comboBoxTemplate.EndUpdate();
        }

        /// <summary>
        /// Returns true only when the chosen source can be used. Render path: overwrite confirmed,
        /// not on the device's drive in file-access mode, and a template selected, in which case
        /// m_renderArgs is built. Existing path: the file must exist. With neither radio checked it
        /// returns false.
        /// </summary>
        private bool ValidateControls()
        {
            bool valid = false;
            if (rbRenderFile.Checked)
            {
                // A false result, for example when the user declines to overwrite, leaves valid
                // false and skips all later checks.
                bool confirmed = FileSystemUtils.ValidateFileIsOverwritableWithUI(new Win32WindowWrapper(this.Handle), m_rf.GetString("msgBoxTitle"), textBoxRenderFile.Text);
                if (confirmed)
                {
                    // Allow render on device but not on source file
                    if (m_controller.UIState.DeviceSettings.Mode == XDCAMDevice.AccessMode.FileAccessMode)
                    {
                        // check that it's not the same drive
                        try
                        {
                            // On Windows the drive roots are compared without regard to case: a
                            // device at "E:\XDCAM" and a render file "e:\out.mxf" give "E:\" and
                            // "e:\", which are equal, so the render is refused.
                            string deviceDrive = Path.GetPathRoot(m_controller.UIState.DeviceSettings.Path);
                            string renderDrive = Path.GetPathRoot(textBoxRenderFile.Text);
                            // Off Windows every path has the root "/", so there the device's
                            // folder stands for its drive.
                            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                            {
                                // Example: device "/media/disc" becomes "/media/disc/"; a render
                                // file "/media/disc/clip.mxf" starts with it, so both sides are
                                // equal and the render is refused, while "/home/a.mxf" keeps its
                                // own root "/" and passes.
                                deviceDrive = Path.GetFullPath(m_controller.UIState.DeviceSettings.Path).TrimEnd('/') + "/";
                                renderDrive = Path.GetFullPath(textBoxRenderFile.Text).StartsWith(deviceDrive) ? deviceDrive : renderDrive;
                            }

                            if (String.Compare(deviceDrive, renderDrive, true) == 0)
                            {
                                // drive is the same: exit
                                confirmed = false;
                                MessageBoxCustom.Show(this, m_rf.GetString("renderFilePathWarning"),
                                        m_rf.GetString("msgBoxTitle"), MessageBoxCustomButtons.OK,
                                        MessageBoxCustomIcon.Warning);
                            }
                        }
                        catch (IOException)
                        {
                        }
                    }

                    // we passed all checks, so we build the render arguments
                    if (confirmed && comboBoxTemplate.SelectedIndex != -1)
                    {
                        // Made absolute so the render target does not depend on the current
                        // directory.
                        string renderFile = Path.GetFullPath(textBoxRenderFile.Text);

                        m_renderArgs = new RenderArgs(Project.ActiveProject);
                        m_renderArgs.RenderTemplate = m_formats[comboBoxTemplate.SelectedIndex];
                        m_renderArgs.IncludeMarkers = false;
                        m_renderArgs.OutputFile = renderFile;
                        m_renderArgs.StretchToFill = false;
                        m_renderArgs.UseChannelMapping = cbMultiChannelMapping.Checked;
                        m_renderArgs.SaveAsMonoStreams = false;
                        m_renderArgs.SaveAsMono = false;
                        // Counts only when the checkbox is enabled, which OnLoad allows only for a
                        // project with a rotation.
                        m_renderArgs.UseProjectRotation = cbUseProjectRotation.Enabled && cbUseProjectRotation.Checked;
                        // The default range is the whole project, from 0 for Length nanoseconds;
                        // the selection check below replaces both values.
                        m_renderArgs.StartNanos = 0;
                        m_renderArgs.LengthNanos = m_controller.VegasApp.Project.Length.Nanos;
                        m_renderArgs.UseSelection = cbRenderLoopRegionOnly.Checked;

                        if (m_renderArgs.UseSelection)
                        {
                            m_renderArgs.StartNanos = m_controller.VegasApp.SelectionStart.Nanos;
                            m_renderArgs.LengthNanos = m_controller.VegasApp.SelectionLength.Nanos;
                        }
                        valid = true;
                    }
                }
            }

            else if (rbExistingFile.Checked)
            {
                // An empty or missing path fails File.Exists and gets an error message naming the
                // path.
                valid = File.Exists(textBoxExistingFile.Text);
                if (!valid)
                {
                    string msg = m_rf.GetString("existingFileNotFoundWithArg", textBoxExistingFile.Text);
                    MessageBoxCustom.Show(this, msg, m_rf.GetString("msgBoxTitle"), MessageBoxCustomButtons.OK,
                        MessageBoxCustomIcon.Error);
                }
            }
            return valid;
        }

        /// <summary>
        /// DialogResult is reset to None first so the form stays open on any failure below; only a
        /// successful phase 1 sets OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.None;

            bool validControls = ValidateControls();
            if (validControls)
            {
                // UI choices are saved before the device query runs, so they persist even if phase
                // 1 then fails.
                m_controller.UIState.EnableMultiChannelMapping = cbMultiChannelMapping.Checked;
                m_controller.UIState.DeleteFileAfterPrint = cbDeleteFileAfterPrint.Checked;
                m_controller.UIState.UseAnExistingFile = rbExistingFile.Checked;
                // Null on the existing-file path when no render arguments were ever built, so the
                // saved template name is left unchanged there.
                if (m_renderArgs != null)
                {
                    m_controller.UIState.RenderTemplateName = m_renderArgs.RenderTemplate.Name;
                }

                // create the worker that does the actual job of moving data
                PutToDiscWorkerPhase1 phase1 =
                    new PutToDiscWorkerPhase1(m_controller, m_controller.UIState.DeviceSettings);
                // create a dialog to display & wrap that worker
                string msg = m_rf.GetString("deviceQuery");
                // The worker is started and the progress dialog is shown modally over the
                // application frame; CompleteEventArgs is read only after the dialog closes.
                using (GenericProgress progress = new GenericProgress(phase1, msg, m_rf.GetString("transferDialogCancel")))
                {
                    m_controller.StartProgManWorker(phase1);
                    progress.ShowDialog(m_controller.AppFrameWindow);

                    // Connection and read-only failures get specific messages; any other exception
                    // is logged and shown as a general device error, and the form stays open.
                    if (phase1.CompleteEventArgs.WorkerException != null)
                    {
                        if (phase1.CompleteEventArgs.WorkerException is NoConnectException)
                        {
                            msg = m_rf.GetString("ftpNoConnectWithAddressArg", m_controller.UIState.DeviceSettings.IpAddress);
                        }
                        else if (phase1.CompleteEventArgs.WorkerException is ReadOnlyException)
                        {
                            msg = m_rf.GetString("readOnlyDisc");
                        }
                        else
                        {
                            m_log.Error("Unexpected exception during put to disc phase 1", phase1.CompleteEventArgs.WorkerException);
                            msg = m_rf.GetString("unexpectedDeviceError");
                        }
                        MessageBoxCustom.Show(this, msg, m_rf.GetString("msgBoxTitle"), MessageBoxCustomButtons.OK, MessageBoxCustomIcon.Warning);
                    }
                    else
                    {
                        // Read by callers through NextClipFileName once the dialog returns OK.
                        this.m_nextClipFileName = phase1.NextClipFileName;
                        DialogResult = DialogResult.OK;
                    }
                }
            }
        }

        /// <summary>
        /// Also set by the button's DialogResult property in InitializeComponent, so both routes
        /// close the form with Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Selects the existing-file radio under the lock, then opens a file picker starting in the
        /// folder of the current text; for example "C:\clips\a.mxf" starts in "C:\clips".
        /// </summary>
        private void btnFileBrowse_Click(object sender, EventArgs e)
        {
            using (m_settingsHandlerLock.Lock())
            {
                rbExistingFile.Checked = true;
            }

            using (OpenFileDialog fd = new OpenFileDialog())
            {
                // get file path
                string filePath = null;
                try
                {
                    filePath = Path.GetDirectoryName(textBoxExistingFile.Text);
                    // GetDirectoryName returns null for a root such as "C:\", so the root itself
                    // becomes the start folder.
                    if (filePath == null)
                    {
                        // either a root name or null
                        filePath = Path.GetPathRoot(textBoxExistingFile.Text);
                    }
                }
                catch (ArgumentException)
                {
                    // path invalid chars
                }
                catch (PathTooLongException)
                {
                    // happens on empty path name!
                }

                // The file must exist because it is sent as is; one file only.
                fd.Filter = m_rf.GetString("mxfOpenFileDialogFilter");
                fd.FilterIndex = 1;
                fd.CheckFileExists = true;
                fd.CheckPathExists = true;
                fd.Multiselect = false;
                // When the path could not be parsed, filePath stays null and the dialog uses its
                // default folder.
                fd.InitialDirectory = filePath;
                fd.Title = m_rf.GetString("mxfOpenFileDialogTitle");
                DialogResult dr = fd.ShowDialog(m_controller.AppFrameWindow);
                if (dr == DialogResult.OK)
                {
                    textBoxExistingFile.Text = fd.FileName;
                }
            }
        }

        /// <summary>
        /// The device settings in UIState are replaced, and the label and OK button refreshed, only
        /// when the device dialog returns OK.
        /// </summary>
        private void btnDevice_Click(object sender, EventArgs e)
        {
            using (UIXDCAMDevice deviceDialog = new UIXDCAMDevice(m_controller))
            {
                deviceDialog.DeviceSettings = m_controller.UIState.DeviceSettings;
                DialogResult dr = deviceDialog.ShowDialog(m_controller.AppFrameWindow);
                if (dr == DialogResult.OK)
                {
                    m_controller.UIState.DeviceSettings = deviceDialog.DeviceSettings;
                    labelDevice.Text = m_controller.UIState.DeviceSettings.DisplayString;
                    UpdateOKButton();
                }
            }
        }

        /// <summary>
        /// The OK button needs valid device settings plus the chosen source: a non-empty path for
        /// an existing file, or a non-empty path and a selected template for a render. With neither
        /// radio checked only the device validity counts.
        /// </summary>
        private void UpdateOKButton()
        {
            bool valid = m_controller.UIState.DeviceSettings.IsValid;
            if (rbExistingFile.Checked)
            {
                valid &= (textBoxExistingFile.Text.Length > 0);
            }
            else if (rbRenderFile.Checked)
            {
                valid &= (textBoxRenderFile.Text.Length > 0) && (comboBoxTemplate.SelectedIndex != -1);
            }
            btnOK.Enabled = valid;
        }

        /// <summary>
        /// Typing a path selects the matching radio. The handler is skipped while the lock is held,
        /// so text set in code does not change the choice.
        /// </summary>
        private void textBoxExistingFile_TextChanged(object sender, EventArgs e)
        {
            if (!m_settingsHandlerLock.Locked)
            {
                using (m_settingsHandlerLock.Lock())
                {
                    rbExistingFile.Checked = true;
                }
                UpdateOKButton();
            }
        }

        /// <summary>
        /// Same start-folder logic as btnFileBrowse_Click, but for the render target.
        /// </summary>
        private void btnRenderBrowse_Click(object sender, EventArgs e)
        {
            using (m_settingsHandlerLock.Lock())
            {
                rbRenderFile.Checked = true;
            }

            using (OpenFileDialog fd = new OpenFileDialog())
            {
                // get file path
                string filePath = null;
                try
                {
                    filePath = Path.GetDirectoryName(textBoxRenderFile.Text);
                    if (filePath == null)
                    {
                        // either a root name or null
                        filePath = Path.GetPathRoot(textBoxRenderFile.Text);
                    }
                }
                catch (ArgumentException)
                {
                    // path invalid chars
                }
                catch (PathTooLongException)
                {
                    // happens on empty path name!
                }

                fd.Filter = m_rf.GetString("mxfOpenFileDialogFilter");
                fd.FilterIndex = 1;
                // The render target may not exist yet, so neither file nor folder is required.
                fd.CheckFileExists = false; // for render
                fd.CheckPathExists = false;
                fd.Multiselect = false;
                fd.InitialDirectory = filePath;
                fd.Title = m_rf.GetString("mxfOpenFileDialogForRenderTitle");
                DialogResult dr = fd.ShowDialog(m_controller.AppFrameWindow);
                if (dr == DialogResult.OK)
                {
                    textBoxRenderFile.Text = fd.FileName;
                }
            }
        }

        /// <summary>
        /// Touching any render-only option selects the render radio and re-evaluates the OK button,
        /// unless the change was made in code under the lock.
        /// </summary>
        private void cbRenderLoopRegionOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_settingsHandlerLock.Locked)
            {
                using (m_settingsHandlerLock.Lock())
                {
                    rbRenderFile.Checked = true;
                }

                UpdateOKButton();
            }
        }

        /// <summary>
        /// Same rule as the other render options: a change made by the user selects the render
        /// radio.
        /// </summary>
        private void cbDeleteFileAfterPrint_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_settingsHandlerLock.Locked)
            {
                using (m_settingsHandlerLock.Lock())
                {
                    rbRenderFile.Checked = true;
                }

                UpdateOKButton();
            }
        }

        /// <summary>
        /// Typing a render path selects the render radio and updates the OK button; skipped for
        /// text set under the lock.
        /// </summary>
        private void textBoxRenderFile_TextChanged(Object sender, EventArgs e)
        {
            if (!m_settingsHandlerLock.Locked)
            {
                using (m_settingsHandlerLock.Lock())
                {
                    rbRenderFile.Checked = true;
                }
                UpdateOKButton();
            }
        }

        /// <summary>
        /// Requires a selected template, which the handlers ensure by enabling this button only
        /// when SelectedIndex is not -1. After an OK edit the list is reloaded and the new template
        /// is reselected by TemplateGuid.
        /// </summary>
        private void btnCustom_Click(object sender, EventArgs e)
        {
            using (m_settingsHandlerLock.Lock())
            {
                rbRenderFile.Checked = true;
            }

            RenderTemplate selectedTemplate = m_formats[comboBoxTemplate.SelectedIndex];
            RenderTemplate newTemplate = null;
            DialogResult result = m_controller.VegasApp.ShowRenderTemplateEditDialog(this, m_proxyRenderer, selectedTemplate, out newTemplate);
            if (DialogResult.OK == result)
            {
                m_editedTemplate = newTemplate;
                // reinit RenderTemplate list
                LoadComboBoxTemplate(cbMultiChannelMapping.Checked);

                // look for the RenderTemplate
                bool find = false;
                if (newTemplate != null)
                {
                    for (int i = 0; i < m_formats.Count; i++)
                    {
                        if (m_formats[i].TemplateGuid == newTemplate.TemplateGuid)
                        {
                            comboBoxTemplate.SelectedIndex = i;
                            find = true;
                            break;
                        }
                    }
                }

                // display message box if the user select template that is hidden by filter
                if (!find)
                {
                    MessageBoxCustom.Show(this,
                        m_rf.GetString("multichannelTemplateFilterWarning"),
                        m_rf.GetString("msgBoxTitle"), MessageBoxCustomButtons.OK,
                        MessageBoxCustomIcon.Warning);
                }
                UpdateOKButton();
            }
        }

        /// <summary>
        /// Keeps the description and the Custom button in step with the selection; with index -1
        /// the description is cleared and editing is disabled.
        /// </summary>
        private void comboBoxTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_settingsHandlerLock.Locked)
            {
                using (m_settingsHandlerLock.Lock())
                {
                    rbRenderFile.Checked = true;
                }

                if (comboBoxTemplate.SelectedIndex != -1)
                {
                    rtbTemplateDescription.Text = m_formats[comboBoxTemplate.SelectedIndex].Description;
                    btnCustom.Enabled = true;
                }
                else
                {
                    rtbTemplateDescription.Text = string.Empty;
                    btnCustom.Enabled = false;
                }
                UpdateOKButton();
            }
        }

        /// <summary>
        /// Refreshes the renderer's templates and rebuilds m_formats in enumeration order. A
        /// template is kept when multichannel is allowed or it has at most two audio channels, so
        /// an eight-channel template is dropped while the option is off.
        /// </summary>
        private void InitAVInfo(bool includeMultichannel)
        {
            m_proxyRenderer.Templates.Refresh();

            m_formats.Clear();

            bool editedTemplateFind = false;
            // create new list, this operation is needed after calling ShowRenderTemplateEditDialog
            // to refresh the Renderer.Tempaltes.EnumerateTemplates value
            foreach (RenderTemplate template in m_proxyRenderer.Templates)
            {
                if (includeMultichannel || template.AudioChannelCount <= 2)
                {
                    if (m_editedTemplate != null && !editedTemplateFind && template.TemplateGuid == m_editedTemplate.TemplateGuid)
                    {
                        editedTemplateFind = true;
                    }
                    m_formats.Add(template);
                }
            }

            // if edited template is not find add it in the list
            if (!editedTemplateFind && m_editedTemplate != null)
            {
                // The edited template is appended at the end under the same channel filter as the
                // enumerated ones.
                if (includeMultichannel || 2 >= m_editedTemplate.AudioChannelCount)
                {
                    m_formats.Add(m_editedTemplate);
                }
            }

        }

        /// <summary>
        /// Selects the render radio, then opens the project's multichannel mapping dialog owned by
        /// this form.
        /// </summary>
        private void btnChannels_Click(object sender, EventArgs e)
        {
            using (m_settingsHandlerLock.Lock())
            {
                rbRenderFile.Checked = true;
            }

            m_controller.VegasApp.Project.ShowMultichannelMappingDialog(this);
        }

        /// <summary>
        /// Remembers the selected template's GUID, reloads the list with or without multichannel
        /// templates, and then reselects that GUID. If it was filtered out, the first template is
        /// used; if the list is empty, the selection is -1 and Custom is disabled.
        /// </summary>
        private void cbMultiChannelMapping_CheckedChanged(object sender, EventArgs e)
        {
            using (m_settingsHandlerLock.Lock())
            {
                rbRenderFile.Checked = true;
            }

            if (!m_settingsHandlerLock.Locked)
            {
                btnChannels.Enabled = cbMultiChannelMapping.Checked;

                Guid selectedTemplateGuid = Guid.Empty;
                if (comboBoxTemplate.SelectedIndex != -1)
                {
                    selectedTemplateGuid = m_formats[comboBoxTemplate.SelectedIndex].TemplateGuid;
                }

                LoadComboBoxTemplate(cbMultiChannelMapping.Checked);


                if (selectedTemplateGuid != Guid.Empty)
                {
                    bool foundSelectedTempalte = false;
                    for (int i = 0; i < m_formats.Count; i++)
                    {
                        if (m_formats[i].TemplateGuid == selectedTemplateGuid)
                        {
                            comboBoxTemplate.SelectedIndex = i;
                            foundSelectedTempalte = true;
                            break;
                        }
                    }

                    if (!foundSelectedTempalte && m_formats.Count > 0)
                    {
                        comboBoxTemplate.SelectedIndex = 0;
                    }

                }
                else if (m_formats.Count > 0)
                {
                    comboBoxTemplate.SelectedIndex = 0;
                }
                else
                {
                    comboBoxTemplate.SelectedIndex = -1;
                }

                btnCustom.Enabled = comboBoxTemplate.SelectedIndex != -1;
                UpdateOKButton();
            }
        }

        /// <summary>
        /// Same rule as the other render options: the change selects the render radio and
        /// re-evaluates the OK button.
        /// </summary>
        private void cbUseProjectRotation_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_settingsHandlerLock.Locked)
            {
                using (m_settingsHandlerLock.Lock())
                {
                    rbRenderFile.Checked = true;
                }

                UpdateOKButton();
            }

        }

        /// <summary>
        /// Disposes the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls, loads their localized properties from the form's
        /// resources and wires the event handlers; the radio buttons get no handlers, so only the
        /// handlers above change their state.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UIPrintToDisc));
            this.textBoxExistingFile = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.btnDevice = new Button();
            this.btnFileBrowse = new Button();
            this.rbExistingFile = new RadioButton();
            this.labelDevice = new Label();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.cbUseProjectRotation = new CheckBox();
            this.btnChannels = new Button();
            this.cbMultiChannelMapping = new CheckBox();
            this.comboBoxTemplate = new ComboBox();
            this.btnCustom = new Button();
            this.cbDeleteFileAfterPrint = new CheckBox();
            this.cbRenderLoopRegionOnly = new CheckBox();
            this.rtbTemplateDescription = new RichTextBox();
            this.labelDescription = new Label();
            this.labelTemplate = new Label();
            this.labelRenderFilePath = new Label();
            this.textBoxRenderFile = new TextBox();
            this.btnRenderBrowse = new Button();
            this.rbRenderFile = new RadioButton();
            this.groupBox3 = new GroupBox();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxExistingFile
            // 
            resources.ApplyResources(this.textBoxExistingFile, "textBoxExistingFile");
            this.textBoxExistingFile.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.textBoxExistingFile.AutoCompleteSource = AutoCompleteSource.FileSystem;
            this.textBoxExistingFile.Name = "textBoxExistingFile";
            this.textBoxExistingFile.TextChanged += new EventHandler(this.textBoxExistingFile_TextChanged);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnDevice
            // 
            resources.ApplyResources(this.btnDevice, "btnDevice");
            this.btnDevice.Name = "btnDevice";
            this.btnDevice.UseVisualStyleBackColor = true;
            this.btnDevice.Click += new EventHandler(this.btnDevice_Click);
            // 
            // btnFileBrowse
            // 
            resources.ApplyResources(this.btnFileBrowse, "btnFileBrowse");
            this.btnFileBrowse.Name = "btnFileBrowse";
            this.btnFileBrowse.UseVisualStyleBackColor = true;
            this.btnFileBrowse.Click += new EventHandler(this.btnFileBrowse_Click);
            // 
            // rbExistingFile
            // 
            resources.ApplyResources(this.rbExistingFile, "rbExistingFile");
            this.rbExistingFile.Name = "rbExistingFile";
            this.rbExistingFile.TabStop = true;
            this.rbExistingFile.UseVisualStyleBackColor = true;
            // 
            // labelDevice
            // 
            resources.ApplyResources(this.labelDevice, "labelDevice");
            this.labelDevice.Name = "labelDevice";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.btnDevice);
            this.groupBox1.Controls.Add(this.labelDevice);
            this.groupBox1.FlatStyle = FlatStyle.System;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.cbUseProjectRotation);
            this.groupBox2.Controls.Add(this.btnChannels);
            this.groupBox2.Controls.Add(this.cbMultiChannelMapping);
            this.groupBox2.Controls.Add(this.comboBoxTemplate);
            this.groupBox2.Controls.Add(this.btnCustom);
            this.groupBox2.Controls.Add(this.cbDeleteFileAfterPrint);
            this.groupBox2.Controls.Add(this.cbRenderLoopRegionOnly);
            this.groupBox2.Controls.Add(this.rtbTemplateDescription);
            this.groupBox2.Controls.Add(this.labelDescription);
            this.groupBox2.Controls.Add(this.labelTemplate);
            this.groupBox2.Controls.Add(this.labelRenderFilePath);
            this.groupBox2.Controls.Add(this.textBoxRenderFile);
            this.groupBox2.Controls.Add(this.btnRenderBrowse);
            this.groupBox2.Controls.Add(this.textBoxExistingFile);
            this.groupBox2.Controls.Add(this.btnFileBrowse);
            this.groupBox2.Controls.Add(this.rbExistingFile);
            this.groupBox2.Controls.Add(this.rbRenderFile);
            this.groupBox2.FlatStyle = FlatStyle.System;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cbUseProjectRotation
            // 
            resources.ApplyResources(this.cbUseProjectRotation, "cbUseProjectRotation");
            this.cbUseProjectRotation.Name = "cbUseProjectRotation";
            this.cbUseProjectRotation.UseVisualStyleBackColor = true;
            this.cbUseProjectRotation.CheckedChanged += new EventHandler(this.cbUseProjectRotation_CheckedChanged);
            // 
            // btnChannels
            // 
            resources.ApplyResources(this.btnChannels, "btnChannels");
            this.btnChannels.Name = "btnChannels";
            this.btnChannels.UseVisualStyleBackColor = true;
            this.btnChannels.Click += new EventHandler(this.btnChannels_Click);
            // 
            // cbMultiChannelMapping
            // 
            resources.ApplyResources(this.cbMultiChannelMapping, "cbMultiChannelMapping");
            this.cbMultiChannelMapping.Name = "cbMultiChannelMapping";
            this.cbMultiChannelMapping.UseVisualStyleBackColor = true;
            this.cbMultiChannelMapping.CheckedChanged += new EventHandler(this.cbMultiChannelMapping_CheckedChanged);
            // 
            // comboBoxTemplate
            // 
            resources.ApplyResources(this.comboBoxTemplate, "comboBoxTemplate");
            this.comboBoxTemplate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTemplate.FormattingEnabled = true;
            this.comboBoxTemplate.Name = "comboBoxTemplate";
            this.comboBoxTemplate.SelectedIndexChanged += new EventHandler(this.comboBoxTemplate_SelectedIndexChanged);
            // 
            // btnCustom
            // 
            resources.ApplyResources(this.btnCustom, "btnCustom");
            this.btnCustom.Name = "btnCustom";
            this.btnCustom.UseVisualStyleBackColor = true;
            this.btnCustom.Click += new EventHandler(this.btnCustom_Click);
            // 
            // cbDeleteFileAfterPrint
            // 
            resources.ApplyResources(this.cbDeleteFileAfterPrint, "cbDeleteFileAfterPrint");
            this.cbDeleteFileAfterPrint.Name = "cbDeleteFileAfterPrint";
            this.cbDeleteFileAfterPrint.UseVisualStyleBackColor = true;
            this.cbDeleteFileAfterPrint.CheckedChanged += new EventHandler(this.cbDeleteFileAfterPrint_CheckedChanged);
            // 
            // cbRenderLoopRegionOnly
            // 
            resources.ApplyResources(this.cbRenderLoopRegionOnly, "cbRenderLoopRegionOnly");
            this.cbRenderLoopRegionOnly.Name = "cbRenderLoopRegionOnly";
            this.cbRenderLoopRegionOnly.UseVisualStyleBackColor = true;
            this.cbRenderLoopRegionOnly.CheckedChanged += new EventHandler(this.cbRenderLoopRegionOnly_CheckedChanged);
            // 
            // rtbTemplateDescription
            // 
            resources.ApplyResources(this.rtbTemplateDescription, "rtbTemplateDescription");
            this.rtbTemplateDescription.DetectUrls = false;
            this.rtbTemplateDescription.Name = "rtbTemplateDescription";
            this.rtbTemplateDescription.ReadOnly = true;
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // labelTemplate
            // 
            resources.ApplyResources(this.labelTemplate, "labelTemplate");
            this.labelTemplate.Name = "labelTemplate";
            // 
            // labelRenderFilePath
            // 
            resources.ApplyResources(this.labelRenderFilePath, "labelRenderFilePath");
            this.labelRenderFilePath.Name = "labelRenderFilePath";
            // 
            // textBoxRenderFile
            // 
            resources.ApplyResources(this.textBoxRenderFile, "textBoxRenderFile");
            this.textBoxRenderFile.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.textBoxRenderFile.AutoCompleteSource = AutoCompleteSource.FileSystem;
            this.textBoxRenderFile.Name = "textBoxRenderFile";
            this.textBoxRenderFile.TextChanged += new EventHandler(this.textBoxRenderFile_TextChanged);
            // 
            // btnRenderBrowse
            // 
            resources.ApplyResources(this.btnRenderBrowse, "btnRenderBrowse");
            this.btnRenderBrowse.Name = "btnRenderBrowse";
            this.btnRenderBrowse.UseVisualStyleBackColor = true;
            this.btnRenderBrowse.Click += new EventHandler(this.btnRenderBrowse_Click);
            // 
            // rbRenderFile
            // 
            resources.ApplyResources(this.rbRenderFile, "rbRenderFile");
            this.rbRenderFile.Name = "rbRenderFile";
            this.rbRenderFile.TabStop = true;
            this.rbRenderFile.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.pictureBox1);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.FlatStyle = FlatStyle.System;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.InitialImage = null;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // UIPrintToDisc
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UIPrintToDisc";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Collects what to render for mobile and the sync folder, then answers through query methods that
 * the owner calls after the dialog closes. The three radio buttons share one panel, so checking
 * one unchecks the others. UpdateState ties the previous-region list and the metadata-only box to
 * the third button. setListOfSyncFiles must run for previous regions to become selectable. The
 * previous-region queries index m_previousFiles by list box position, so both lists keep the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// Asks what to prepare for mobile: the entire project, the loop region, or a region prepared
    /// before (re-rendered, or its sidecar and thumbnail only updated), and where to put the clip.
    /// </summary>
    internal class MobileSyncDialog : Form
    {
        private readonly SyncToMobile m_owner;
        internal readonly RadioButton EntireProject = new RadioButton { Text = "Entire project", AutoSize = true };
        internal readonly RadioButton LoopRegion = new RadioButton { Text = "Loop region", AutoSize = true };
        internal readonly RadioButton PreviousRegion = new RadioButton { Text = "Previously prepared region:", AutoSize = true };
        internal readonly ListBox PreviousRegions = new ListBox { Width = 420, Height = 90 };
        internal readonly CheckBox MetadataOnly = new CheckBox { Text = "Only update the clip information", AutoSize = true };
        internal readonly TextBox Location = new TextBox { Width = 330 };
        internal readonly Button OkButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private readonly Button m_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private readonly Button m_browse = new Button { Text = "Browse..." };
        /// <summary>
        /// Runs parallel to the list box: item i describes m_previousFiles[i].
        /// </summary>
        private List<MobileSyncSidecarFile> m_previousFiles = new List<MobileSyncSidecarFile>();

        public MobileSyncDialog(SyncToMobile owner)
        {
            m_owner = owner;
            Text = LocalizedStrings.CommandName_MobileSync;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AcceptButton = OkButton;
            CancelButton = m_cancel;

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10), WrapContents = false };
            var locationRow = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            locationRow.Controls.AddRange(new Control[] { new Label { Text = "Sync folder:", AutoSize = true, Margin = new Padding(3, 6, 3, 3) }, Location, m_browse });
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
            buttons.Controls.AddRange(new Control[] { m_cancel, OkButton });
            layout.Controls.AddRange(new Control[] { EntireProject, LoopRegion, PreviousRegion, PreviousRegions, MetadataOnly, locationRow, buttons });
            Controls.Add(layout);

            // Loop region is offered only when the project has one, and is preselected only when
            // the owner last chose it; otherwise Entire project starts checked.
            LoopRegion.Enabled = owner.HasLoopRegion();
            LoopRegion.Checked = LoopRegion.Enabled && owner.LoopRegionOnly;
            EntireProject.Checked = !LoopRegion.Checked;
            // The previous-region controls start disabled. setListOfSyncFiles enables the button
            // when there are files, and UpdateState enables the list and check box once that
            // button is checked.
            PreviousRegion.Enabled = PreviousRegions.Enabled = MetadataOnly.Enabled = false;
            PreviousRegion.CheckedChanged += (s, e) => UpdateState();
            PreviousRegions.SelectedIndexChanged += (s, e) => UpdateState();
            m_browse.Click += (s, e) =>
            {
                // The browser opens at the folder currently in the text box; cancelling the browse
                // leaves the box unchanged.
                using (var browser = new FolderBrowserDialog { SelectedPath = Location.Text })
                {
                    if (browser.ShowDialog(this) == DialogResult.OK)
                        Location.Text = browser.SelectedPath;
                }
            };
            // Only the loop-region choice is written back to the owner, and only when OK is
            // clicked, so Cancel keeps the previous setting.
            OkButton.Click += (s, e) => m_owner.LoopRegionOnly = LoopRegion.Checked;
        }

        private void UpdateState()
        {
            PreviousRegions.Enabled = PreviousRegion.Checked;
            // Checking the button with nothing selected picks the first region. As a result, a
            // checked button over a non-empty list always yields a selected previous region.
            if (PreviousRegion.Checked && PreviousRegions.SelectedIndex < 0 && PreviousRegions.Items.Count > 0)
                PreviousRegions.SelectedIndex = 0;
            MetadataOnly.Enabled = PreviousRegion.Checked;
            // Unchecking the button also clears the metadata-only box, so a metadata-only request
            // comes only together with a checked previous-region button.
            if (!MetadataOnly.Enabled)
                MetadataOnly.Checked = false;
        }

        public void setSyncLocation(String path)
        {
            Location.Text = path;
        }

        public String syncLocation()
        {
            return Location.Text;
        }

        /// <summary>
        /// The region clips prepared before from this project.
        /// </summary>
        public void setListOfSyncFiles(List<MobileSyncSidecarFile> files)
        {
            m_previousFiles = files;
            PreviousRegions.Items.Clear();
            foreach (MobileSyncSidecarFile f in files)
                PreviousRegions.Items.Add(f.StartTimecodeString + " - " + f.EndTimecodeString + "  (" + f.VideoFilename + ")");
            // An empty list leaves the previous-region button disabled.
            PreviousRegion.Enabled = files.Count > 0;
        }

        private MobileSyncSidecarFile SelectedPrevious
        {
            // Null unless the previous-region button is checked and a row is selected. The list
            // box index is used directly as the index into m_previousFiles.
            get { return PreviousRegion.Checked && PreviousRegions.SelectedIndex >= 0 ? m_previousFiles[PreviousRegions.SelectedIndex] : null; }
        }

        public Boolean shouldOnlyRenderLoopRegion()
        {
            return LoopRegion.Checked;
        }

        public Boolean shouldRenderPreviousLoopRegion()
        {
            return SelectedPrevious != null;
        }

        public Timecode previousLoopRegionSelectedStartTime()
        {
            // With no previous region chosen, this gives a timecode built from zero nanoseconds
            // instead of failing.
            return Timecode.FromNanos(SelectedPrevious == null ? 0 : SelectedPrevious.StartNanos);
        }

        public Timecode previousLoopRegionSelectedEndTime()
        {
            return Timecode.FromNanos(SelectedPrevious == null ? 0 : SelectedPrevious.EndNanos);
        }

        public Boolean shouldOnlyUpdateMetadata()
        {
            return MetadataOnly.Checked;
        }
    }
}

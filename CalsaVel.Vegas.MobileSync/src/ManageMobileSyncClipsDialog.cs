/*
 * Shows the clips described by the sidecar objects passed to setListOfSidecarFiles in a
 * three-column list, and deletes the files of the selected rows. Each row's Tag holds its
 * MobileSyncSidecarFile, so deleting reads the file paths from that object rather than from the
 * row text. After deleting, the rows are rebuilt from m_files, which is the same list object the
 * caller passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// Lists every clip prepared in the sync folder and deletes the selected ones (video, thumbnail
    /// and sidecar).
    /// </summary>
    internal class ManageMobileSyncClipsDialog : Form
    {
        private readonly ManageMobileSyncClips m_owner;
        internal readonly ListView Clips = new ListView { View = View.Details, FullRowSelect = true, Width = 560, Height = 220 };
        internal readonly Button DeleteButton = new Button { Text = "Delete" };
        private readonly Button m_close = new Button { Text = "Close", DialogResult = DialogResult.OK };
        /// <summary>
        /// The list the rows were built from. DeleteSelected removes entries from it in place, so
        /// the list passed to setListOfSidecarFiles shrinks as well.
        /// </summary>
        private List<MobileSyncSidecarFile> m_files = new List<MobileSyncSidecarFile>();

        public ManageMobileSyncClipsDialog(ManageMobileSyncClips owner, String path)
        {
            m_owner = owner;
            Text = LocalizedStrings.CommandName_ManageMobileClips;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            CancelButton = m_close;

            Clips.Columns.Add("Clip", 200);
            Clips.Columns.Add("Project", 200);
            Clips.Columns.Add("Range", 150);
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10), WrapContents = false };
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
            buttons.Controls.AddRange(new Control[] { m_close, DeleteButton });
            // The label above the clip list shows the folder path given to the constructor.
            layout.Controls.AddRange(new Control[] { new Label { Text = path, AutoSize = true }, Clips, buttons });
            Controls.Add(layout);

            DeleteButton.Click += (s, e) => DeleteSelected();
        }

        public void setListOfSidecarFiles(List<MobileSyncSidecarFile> files)
        {
            m_files = files;
            Clips.Items.Clear();
            foreach (MobileSyncSidecarFile f in files)
            {
                // A clip of the entire project shows "All"; any other clip shows its stored start
                // and end timecode strings joined by " - ".
                String range = f.EntireProject ? "All" : f.StartTimecodeString + " - " + f.EndTimecodeString;
                Clips.Items.Add(new ListViewItem(new[] { f.VideoFilename, Path.GetFileName(f.ParentProjectPath), range }) { Tag = f });
            }
        }

        /// <summary>
        /// Deletes the files of each selected clip and drops it from the list.
        /// </summary>
        internal void DeleteSelected()
        {
            foreach (ListViewItem item in Clips.SelectedItems)
            {
                var f = (MobileSyncSidecarFile)item.Tag;
                String folder = Path.GetDirectoryName(f.SidecarPath);
                // The candidates are the video, the thumbnail (looked up in the sidecar's folder,
                // and null when the sidecar names none) and, last, the sidecar itself.
                foreach (String file in new[] { f.VideoFileFullPath, String.IsNullOrEmpty(f.ThumbnailFilename) ? null : Path.Combine(folder, f.ThumbnailFilename), f.SidecarPath })
                {
                    // Null paths and files that are already gone are skipped. A clip whose video
                    // was deleted by hand still loses its thumbnail and sidecar.
                    if (file != null && File.Exists(file))
                        File.Delete(file);
                }
                m_files.Remove(f);
            }
            // The rows are rebuilt once after the loop, so SelectedItems is not changed while it
            // is being enumerated.
            setListOfSidecarFiles(m_files);
        }
    }
}

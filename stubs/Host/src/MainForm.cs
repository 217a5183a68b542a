// Stands in for: the host application's main window: a menu with the loaded modules' commands, a view of the
// open project, and windows for the modules' dock views.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalsaVel.Vegas;
using Host.Engine;

namespace Host
{
    public class MainForm : Form, IHostWindow
    {
        private readonly HostEngine myEngine;
        private readonly MenuStrip myMenu = new MenuStrip();
        private readonly ToolStripMenuItem myCommandsMenu = new ToolStripMenuItem("&Commands");
        private readonly TreeView myProjectView = new TreeView();
        private readonly Dictionary<Control, Form> myDockWindows = new Dictionary<Control, Form>();

        public MainForm(HostEngine engine)
        {
            myEngine = engine;
            Text = HostEngine.AppName;
            ClientSize = new Size(800, 500);

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, delegate { OpenFile(); });
            file.DropDownItems.Add("E&xit", null, delegate { Close(); });
            myMenu.Items.Add(file);
            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            view.DropDownItems.Add("&Text to Speech", null, delegate { OpenTextToSpeech(); });
            myMenu.Items.Add(view);
            myMenu.Items.Add(myCommandsMenu);
            MainMenuStrip = myMenu;

            myProjectView.Dock = DockStyle.Fill;
            Controls.Add(myProjectView);
            Controls.Add(myMenu);
        }

        /// <summary>Puts each command in the Commands menu, under its display name.</summary>
        public void SetCommands(IEnumerable<CustomCommand> commands)
        {
            myCommandsMenu.DropDownItems.Clear();
            foreach (CustomCommand command in commands)
            {
                CustomCommand cmd = command;
                ToolStripMenuItem item = new ToolStripMenuItem(string.IsNullOrEmpty(cmd.DisplayName) ? cmd.Name : cmd.DisplayName);
                item.ToolTipText = cmd.Name;
                item.Click += delegate { RunCommand(cmd); };
                myCommandsMenu.DropDownItems.Add(item);
            }
            myCommandsMenu.DropDownOpening += delegate
            {
                foreach (ToolStripMenuItem item in myCommandsMenu.DropDownItems)
                {
                    CustomCommand cmd = commands.First(c => c.Name == item.ToolTipText);
                    cmd.RaiseMenuPopup();
                    item.Checked = cmd.Checked;
                }
            };
        }

        public void RunCommand(CustomCommand command)
        {
            try
            {
                // the host hands a command the media properties of the project's media (used by "MediaProperties")
                command.Invoke(new CustomCommand.CustomScriptArgs(new MediaPropertiesEngine(myEngine.Project)));
            }
            catch (Exception ex)
            {
                ShowError(ex.Message, ex.ToString());
            }
            ProjectChanged();
        }

        // the WPF types are loaded only here, when the item is clicked: where they cannot load (Mono) it is an error
        private void OpenTextToSpeech()
        {
            try
            {
                TextToSpeechWindow.Open(myEngine.Vegas);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message, ex.ToString());
            }
        }

        private void OpenFile()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
                if (dlg.ShowDialog(this) == DialogResult.OK && myEngine.OpenFile(dlg.FileName) != 0)
                    ShowError("Cannot open " + dlg.FileName, null);
            ProjectChanged();
        }

        // ---- IHostWindow

        /// <summary>Shows the open project: tracks with their events, and the media pool.</summary>
        public void ProjectChanged()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ProjectChanged));
                return;
            }
            myProjectView.BeginUpdate();
            myProjectView.Nodes.Clear();
            ProjectEngine project = myEngine.Project;
            if (project != null)
            {
                ProjectData data = project.Data;
                TreeNode tracks = myProjectView.Nodes.Add("Tracks");
                foreach (TrackData t in data.Tracks)
                {
                    TreeNode tn = tracks.Nodes.Add(t.Type + " track " + t.Name);
                    foreach (EventData e in t.Events)
                    {
                        string media = e.ActiveTake >= 0 && e.ActiveTake < e.Takes.Count ? e.Takes[e.ActiveTake].Name : "";
                        tn.Nodes.Add(string.Format("{0:0.00}s +{1:0.00}s {2}", e.Start / 1e7, e.Length / 1e7, media));
                    }
                }
                TreeNode pool = myProjectView.Nodes.Add("Media pool");
                foreach (MediaData m in data.Media)
                    pool.Nodes.Add(m.Path);
                myProjectView.ExpandAll();
                Text = HostEngine.AppName + " - " + (string.IsNullOrEmpty(data.FilePath) ? "Untitled" : data.FilePath);
            }
            myProjectView.EndUpdate();
        }

        public void ShowError(string message, string details)
        {
            MessageBox.Show(this, string.IsNullOrEmpty(details) ? message : message + Environment.NewLine + Environment.NewLine + details,
                            HostEngine.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>The plexiglass: the main window takes no input while a module works.</summary>
        public void SetBlocked(bool blocked)
        {
            myMenu.Enabled = !blocked;
            myProjectView.Enabled = !blocked;
        }

        /// <summary>Shows a dock view in a window of its own (made on first show).</summary>
        public void ShowDockView(Control dockView, bool activate)
        {
            Form window;
            if (!myDockWindows.TryGetValue(dockView, out window))
            {
                DockableControl dockable = dockView as DockableControl;
                window = new Form();
                window.Text = dockable != null ? dockable.DisplayName : dockView.Text;
                window.ClientSize = dockView.Size.IsEmpty ? new Size(400, 300) : dockView.Size;
                dockView.Dock = DockStyle.Fill;
                window.Controls.Add(dockView);
                window.FormClosed += delegate
                {
                    myDockWindows.Remove(dockView);
                    window.Controls.Remove(dockView);
                };
                myDockWindows[dockView] = window;
                window.Show(this);
            }
            if (activate)
                window.Activate();
        }

        public void CloseDockView(Control dockView)
        {
            Form window;
            if (myDockWindows.TryGetValue(dockView, out window))
                window.Close();
        }
    }
}

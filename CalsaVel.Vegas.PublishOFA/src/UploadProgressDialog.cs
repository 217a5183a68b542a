/*
 * Shows an upload's progress in a fixed dialog without a close box, with all text driven by the
 * property setters. The owner reacts to UserActionButton, whose caption switches between Cancel
 * and Close as the progress value changes.
 */
using System;
using System.Windows.Forms;

namespace CalsaVel.Vegas.PublishOFA
{
    //
    // Shows the progress of an upload to a sharing community; UserActionButton cancels the upload
    // or, once it has reached 100%, closes the dialog
    //
    public class UploadProgressDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblCommunity;
        private System.Windows.Forms.ProgressBar pbrProgress;
        private System.Windows.Forms.Label lblTimeRemaining;
        private System.Windows.Forms.Label lblStatus;
        public System.Windows.Forms.Button UserActionButton;

        public UploadProgressDialog()
        {
            InitializeComponent();
        }

        public CommunityInfo CommunityInfo
        {
            set
            {
                // Both texts use the community value's ToString through String.Format.
                Text = String.Format("Upload to {0}", value);
                lblCommunity.Text = String.Format("Uploading to {0}...", value);
            }
        }

        public int ProgressValue
        {
            get { return pbrProgress.Value; }
            set
            {
                // Values are clamped to the bar's 0–100 range: 120 shows 100 and turns the button
                // to Close, while -5 shows 0 and keeps Cancel.
                pbrProgress.Value = Math.Max(pbrProgress.Minimum, Math.Min(pbrProgress.Maximum, value));
                UserActionButton.Text = (pbrProgress.Value < 100) ? "Cancel" : "Close";
            }
        }

        public int TimeRemaining
        {
            set { lblTimeRemaining.Text = String.Format("{0} sec remaining", value); }
        }

        public string StatusMessage
        {
            set
            {
                // status messages come from the upload service's thread
                if (InvokeRequired)
                {
                    // BeginInvoke reruns this setter on the dialog's thread without waiting, so
                    // the label is changed only on that thread.
                    BeginInvoke(new Action<string>(s => StatusMessage = s), value);
                    return;
                }
                lblStatus.Text = value;
            }
        }

        private void InitializeComponent()
        {
            lblCommunity = new System.Windows.Forms.Label();
            pbrProgress = new System.Windows.Forms.ProgressBar();
            lblTimeRemaining = new System.Windows.Forms.Label();
            lblStatus = new System.Windows.Forms.Label();
            UserActionButton = new System.Windows.Forms.Button();
            SuspendLayout();
            //
            // lblCommunity
            //
            lblCommunity.AutoSize = true;
            lblCommunity.Location = new System.Drawing.Point(12, 12);
            lblCommunity.Name = "lblCommunity";
            //
            // pbrProgress
            //
            pbrProgress.Location = new System.Drawing.Point(12, 36);
            pbrProgress.Name = "pbrProgress";
            pbrProgress.Size = new System.Drawing.Size(360, 20);
            pbrProgress.Minimum = 0;
            pbrProgress.Maximum = 100;
            //
            // lblTimeRemaining
            //
            lblTimeRemaining.AutoSize = true;
            lblTimeRemaining.Location = new System.Drawing.Point(12, 62);
            lblTimeRemaining.Name = "lblTimeRemaining";
            //
            // lblStatus
            //
            lblStatus.Location = new System.Drawing.Point(12, 82);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(360, 32);
            //
            // UserActionButton
            //
            UserActionButton.Location = new System.Drawing.Point(297, 120);
            UserActionButton.Name = "UserActionButton";
            UserActionButton.Size = new System.Drawing.Size(75, 23);
            UserActionButton.Text = "Cancel";
            UserActionButton.UseVisualStyleBackColor = true;
            //
            // UploadProgressDialog
            //
            ClientSize = new System.Drawing.Size(384, 155);
            Controls.Add(lblCommunity);
            Controls.Add(pbrProgress);
            Controls.Add(lblTimeRemaining);
            Controls.Add(lblStatus);
            Controls.Add(UserActionButton);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Name = "UploadProgressDialog";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

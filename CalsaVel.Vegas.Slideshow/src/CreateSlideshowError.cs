/*
 * Shows a modal dialog listing the slideshow pictures that could not be found or read, and lets
 * the user choose to remove or replace them. The constructor groups each PictureError by its code
 * into two text sections, each with a localized header, and joins them into the read-only text
 * box. Continue turns the selected radio button into a DialogResult for the caller to act on. The
 * cancel button, the Escape key and the close box return Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CalsaVel.Vegas.Slideshow
{
    /// <summary>
    /// A presenter to 'wizard' the user through resolving any outstanding issues
    /// creating a slideshow (e.g. missing constituent picture files).  Presents the user 
    /// with a list of the problem 'files', offering two options: 'remove bad files' 
    /// and 'replace bad files'.
    /// </summary>
    internal class CreateSlideshowError : Form
    {
        private IContainer components;
        private TextBox filesTextBox;
        private Label createSlideshowErrorDescription;
        private RadioButton removeRadioButton;
        private RadioButton replaceRadioButton;
        private Button continueButton;
        private Button cancelButton;

        /// <summary>
        /// With an empty list, no section is built, so the text box only holds a line break.
        /// </summary>
        internal CreateSlideshowError() : this(new List<PictureError>()) { }

        internal CreateSlideshowError(IList<PictureError> errors)
        {
            InitializeComponent();
            CenterToParent();

            // Must run after InitializeComponent: the controls only exist then. Their designer
            // texts are resource IDs that this call swaps for localized strings.
            InitializeStrings();

            StringBuilder strBuilderNotFound = new StringBuilder();
            StringBuilder strBuilderCouldNotRead = new StringBuilder();
            foreach (PictureError error in errors)
            {
                switch (error.Code)
                {
                    case PictureErrorCode.FileNotFound:
                        // The builder is empty only before the first error of this kind, so the
                        // localized header is written once, above the first path.
                        if (String.Empty == strBuilderNotFound.ToString())
                        {
                            strBuilderNotFound.AppendLine(SlideshowModule.LRZ("pictureNotFoundError"));
                        }
                        strBuilderNotFound.AppendLine(String.Format("\t{0}", error.Path));
                        break;
                    case PictureErrorCode.CouldNotRead:
                        if (String.Empty == strBuilderCouldNotRead.ToString())
                        {
                            strBuilderCouldNotRead.AppendLine(SlideshowModule.LRZ("couldNotReadPictureError"));
                        }
                        strBuilderCouldNotRead.AppendLine(String.Format("\t{0}", error.Path));
                        break;
                }
            }
            // Puts the unreadable section after the missing section. For one missing "a.jpg" and
            // one unreadable "b.png", the text is the not-found header, a tab and a.jpg, then the
            // could-not-read header, a tab and b.png, then a trailing blank line. Error codes
            // other than these two add nothing.
            strBuilderNotFound.AppendLine(strBuilderCouldNotRead.ToString());

            filesTextBox.Text = strBuilderNotFound.ToString();
        }

        private void InitializeStrings()
        {
            Text = LRZ(Text);
            createSlideshowErrorDescription.Text = LRZ(createSlideshowErrorDescription.Text);
            replaceRadioButton.Text = LRZ(replaceRadioButton.Text);
            removeRadioButton.Text = LRZ(removeRadioButton.Text);
            continueButton.Text = LRZ(continueButton.Text);
            cancelButton.Text = LRZ(cancelButton.Text);
        }

        /// <summary>
        /// Remove maps to Retry and replace maps to Ignore. The caller must read those values, not
        /// OK, to tell the two choices apart.
        /// </summary>
        private void continueButton_Click(object sender, EventArgs e)
        {
            if (removeRadioButton.Checked)
            {
                this.DialogResult = DialogResult.Retry;
            }
            else if (replaceRadioButton.Checked)
            {
                this.DialogResult = DialogResult.Ignore;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }

            this.Close();
        }

        private static string LRZ(string rezID)
        {
            return SlideshowModule.LRZ(rezID);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.filesTextBox = new System.Windows.Forms.TextBox();
            this.createSlideshowErrorDescription = new System.Windows.Forms.Label();
            this.removeRadioButton = new System.Windows.Forms.RadioButton();
            this.replaceRadioButton = new System.Windows.Forms.RadioButton();
            this.continueButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // filesTextBox
            // 
            this.filesTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.filesTextBox.Location = new System.Drawing.Point(12, 129);
            this.filesTextBox.Multiline = true;
            this.filesTextBox.Name = "filesTextBox";
            this.filesTextBox.ReadOnly = true;
            this.filesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.filesTextBox.Size = new System.Drawing.Size(494, 167);
            this.filesTextBox.TabIndex = 5;
            // 
            // createSlideshowErrorDescription
            // 
            this.createSlideshowErrorDescription.AutoSize = true;
            this.createSlideshowErrorDescription.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.createSlideshowErrorDescription.Location = new System.Drawing.Point(12, 9);
            this.createSlideshowErrorDescription.Name = "createSlideshowErrorDescription";
            this.createSlideshowErrorDescription.Size = new System.Drawing.Size(160, 13);
            this.createSlideshowErrorDescription.TabIndex = 2;
            this.createSlideshowErrorDescription.Text = "createSlideshowErrorDescription";
            // 
            // removeRadioButton
            // 
            this.removeRadioButton.AutoSize = true;
            this.removeRadioButton.Checked = true;
            this.removeRadioButton.Location = new System.Drawing.Point(37, 28);
            this.removeRadioButton.Name = "removeRadioButton";
            this.removeRadioButton.Size = new System.Drawing.Size(193, 17);
            this.removeRadioButton.TabIndex = 1;
            this.removeRadioButton.TabStop = true;
            this.removeRadioButton.Text = "createSlideshowErrorRadioRemove";
            this.removeRadioButton.UseVisualStyleBackColor = true;
            // 
            // replaceRadioButton
            // 
            this.replaceRadioButton.AutoSize = true;
            this.replaceRadioButton.Location = new System.Drawing.Point(37, 51);
            this.replaceRadioButton.Name = "replaceRadioButton";
            this.replaceRadioButton.Size = new System.Drawing.Size(193, 17);
            this.replaceRadioButton.TabIndex = 2;
            this.replaceRadioButton.Text = "createSlideshowErrorRadioReplace";
            this.replaceRadioButton.UseVisualStyleBackColor = true;
            // 
            // continueButton
            // 
            this.continueButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.continueButton.Location = new System.Drawing.Point(350, 100);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new System.Drawing.Size(75, 23);
            this.continueButton.TabIndex = 3;
            this.continueButton.Text = "createSlideshowErrorButtonContinue";
            this.continueButton.UseVisualStyleBackColor = true;
            this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(431, 100);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "createSlideshowErrorButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // CreateSlideshowError
            // 
            this.AcceptButton = this.continueButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(518, 308);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.continueButton);
            this.Controls.Add(this.replaceRadioButton);
            this.Controls.Add(this.removeRadioButton);
            this.Controls.Add(this.createSlideshowErrorDescription);
            this.Controls.Add(this.filesTextBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(454, 288);
            this.Name = "CreateSlideshowError";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "slideshowTitle";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

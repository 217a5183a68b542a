/*
 * Draws one slideshow picture as a tile: a thumbnail and a caption inside a wrapper panel, between
 * two thin strips at the left and right edges. Clicks and mouse events on any child are raised
 * again as this control's own events, so a parent can track drags on whole tiles. DragTargetStyle
 * colors one strip to mark where a dragged tile would land. EnableBorder adds or removes a single
 * border and moves the wrapper and strips to match. Tag holds the picture's index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.Vegas.Slideshow
{
    /// <summary>
    /// A user control that represents the 'bins' in the slideshow parameters UI.
    /// Each control represents a picture in the slideshow and provides a container.
    /// </summary>
    public class PictureControl : UserControl
    {
        private DragTargetStyle _dragTargetStyle;

        private IContainer components;
        private PictureBox image;
        private Label label;
        private Panel wrapperPanel;
        private Panel leftDragHighlight;
        private Panel rightDragHighlight;

        /// <summary>
        /// A null image makes the main constructor use the "initial" resource image. Index -1 goes
        /// into Tag.
        /// </summary>
        public PictureControl() : this("unknown", null, -1)
        {
        }

        /// <summary>
        /// The system border size, read when the tile is built. Used for the starting layout and
        /// for each border toggle.
        /// </summary>
        private System.Drawing.Size borderSize = System.Windows.Forms.SystemInformation.BorderSize;

        public PictureControl(string text, Image image, int index)
        {
            InitializeComponent();
            label.Text = text;
            this.image.Image = (image != null) ? image : SlideshowModule.GetResourceImage("initial");
            Tag = index;
            this.Margin = new System.Windows.Forms.Padding(SlideshowConstants.PICTURE_PADDING);
            // With the designer size 106x130, strips 2 px wide and a 1x1 border, the wrapper sits
            // at (3,1). It is 106-1-1=104 by 130-1-1=128, then 104-2-2=100 wide, giving 100x128.
            wrapperPanel.Location = new System.Drawing.Point(borderSize.Width + leftDragHighlight.Width, borderSize.Height);
            wrapperPanel.Size = System.Drawing.Size.Subtract(Size, borderSize);
            wrapperPanel.Size = System.Drawing.Size.Subtract(wrapperPanel.Size, borderSize);
            wrapperPanel.Width = wrapperPanel.Width - leftDragHighlight.Width - rightDragHighlight.Width;
        }

        /// <summary>
        /// Exposes the caption label itself, so callers can change its properties directly.
        /// </summary>
        public Label MyLabel
        {
            get
            {
                return this.label;
            }
        }

        private void PictureControl_Load(object sender, EventArgs e)
        {

        }

        internal DragTargetStyle DragTargetStyle
        {
            get
            {
                return _dragTargetStyle;
            }
            set
            {
                _dragTargetStyle = value;
                // Only None, Left and Right change the strip colors. Any other value is stored but
                // leaves the colors as they were.
                switch (_dragTargetStyle)
                {
                    case DragTargetStyle.None:
                        leftDragHighlight.BackColor = Color.Transparent;
                        rightDragHighlight.BackColor = Color.Transparent;
                        break;
                    case DragTargetStyle.Left:
                        leftDragHighlight.BackColor = SlideshowConstants.DRAG_HIGHLIGHT;
                        rightDragHighlight.BackColor = Color.Transparent;
                        break;
                    case DragTargetStyle.Right:
                        leftDragHighlight.BackColor = Color.Transparent;
                        rightDragHighlight.BackColor = SlideshowConstants.DRAG_HIGHLIGHT;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.label.Text;
            }
            set
            {
                this.label.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the image that is displayed by a PictureBox.
        /// </summary>
        public Image Image
        {
            get
            {
                return this.image.Image;
            }
            set
            {
                this.image.Image = value;
            }
        }

        /// <summary>
        /// Forward clicks on the image as a click to the container.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image_Click(object sender, EventArgs e)
        {
            // Also wired to the label and wrapper panel, so a click anywhere on the tile raises
            // this control's Click.
            OnClick(e);
        }

        /// <summary>
        /// In the selecting mode, add a border to or remove a border from this control
        /// if clicked on by the user.
        /// </summary>
        public void EnableBorder(bool enable)
        {
            // Returning early when nothing changes is needed: RelocateWrapper moves the wrapper
            // relative to where it is. A repeated call would shift it a second time.
            if ((enable && (BorderStyle.FixedSingle == BorderStyle)) || (!enable && (BorderStyle.None == BorderStyle)))
            {
                return;
            }

            BorderStyle = enable ? BorderStyle.FixedSingle : BorderStyle.None;
            RelocateWrapper();
        }

        private void RelocateWrapper()
        {
            // Turning the border on gives step -1: the wrapper and strips move up and left by one
            // border. The wrapper also shrinks by two borders on each axis. With a 1x1 border,
            // (3,1) 100x128 becomes (2,0) 98x126. Turning it off undoes this exactly.
            int step = BorderStyle.FixedSingle == BorderStyle ? -1 : 1;
            System.Drawing.Size multipleBorder = new System.Drawing.Size(step * borderSize.Width, step * borderSize.Height);
            wrapperPanel.Location = System.Drawing.Point.Add(wrapperPanel.Location, multipleBorder);
            wrapperPanel.Size = System.Drawing.Size.Add(wrapperPanel.Size, multipleBorder);
            // Added a second time so the size changes by one border on each side.
            wrapperPanel.Size = System.Drawing.Size.Add(wrapperPanel.Size, multipleBorder);
            leftDragHighlight.Location = System.Drawing.Point.Add(leftDragHighlight.Location, multipleBorder);
            rightDragHighlight.Location = System.Drawing.Point.Add(rightDragHighlight.Location, multipleBorder);
        }

        private void image_MouseDown(object sender, MouseEventArgs e)
        {
            // The event arguments are passed on unchanged. Their coordinates are relative to the
            // child that raised them, not to this control.
            OnMouseDown(e);
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        private void image_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each child's Click, MouseDown, MouseMove and MouseUp go to the forwarders above. The
        /// strips are left out, so events over them come straight from this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.image = new System.Windows.Forms.PictureBox();
            this.label = new System.Windows.Forms.Label();
            this.wrapperPanel = new System.Windows.Forms.Panel();
            this.rightDragHighlight = new System.Windows.Forms.Panel();
            this.leftDragHighlight = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.image)).BeginInit();
            this.wrapperPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // image
            // 
            this.image.ErrorImage = null;
            this.image.InitialImage = null;
            this.image.Location = new System.Drawing.Point(4, 4);
            this.image.Name = "image";
            this.image.Size = new System.Drawing.Size(92, 92);
            this.image.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.image.TabIndex = 0;
            this.image.TabStop = false;
            this.image.MouseMove += new System.Windows.Forms.MouseEventHandler(this.image_MouseMove);
            this.image.Click += new System.EventHandler(this.image_Click);
            this.image.MouseDown += new System.Windows.Forms.MouseEventHandler(this.image_MouseDown);
            this.image.MouseUp += new System.Windows.Forms.MouseEventHandler(this.image_MouseUp);
            // 
            // label
            // 
            this.label.AutoEllipsis = true;
            this.label.Location = new System.Drawing.Point(4, 95);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(92, 33);
            this.label.TabIndex = 1;
            this.label.Text = "label";
            this.label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label.MouseMove += new System.Windows.Forms.MouseEventHandler(this.image_MouseMove);
            this.label.Click += new System.EventHandler(this.image_Click);
            this.label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.image_MouseDown);
            this.label.MouseUp += new System.Windows.Forms.MouseEventHandler(this.image_MouseUp);
            // 
            // wrapperPanel
            // 
            this.wrapperPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.wrapperPanel.BackColor = System.Drawing.Color.Transparent;
            this.wrapperPanel.Controls.Add(this.label);
            this.wrapperPanel.Controls.Add(this.image);
            this.wrapperPanel.Location = new System.Drawing.Point(3, 1);
            this.wrapperPanel.Name = "wrapperPanel";
            this.wrapperPanel.Size = new System.Drawing.Size(100, 128);
            this.wrapperPanel.TabIndex = 2;
            this.wrapperPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.image_MouseMove);
            this.wrapperPanel.Click += new System.EventHandler(this.image_Click);
            this.wrapperPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.image_MouseDown);
            this.wrapperPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.image_MouseUp);
            // 
            // rightDragHighlight
            // 
            this.rightDragHighlight.BackColor = System.Drawing.Color.Transparent;
            this.rightDragHighlight.Location = new System.Drawing.Point(103, 0);
            this.rightDragHighlight.Name = "rightDragHighlight";
            this.rightDragHighlight.Size = new System.Drawing.Size(2, 130);
            this.rightDragHighlight.TabIndex = 3;
            // 
            // leftDragHighlight
            // 
            this.leftDragHighlight.BackColor = System.Drawing.Color.Transparent;
            this.leftDragHighlight.Location = new System.Drawing.Point(1, 0);
            this.leftDragHighlight.Name = "leftDragHighlight";
            this.leftDragHighlight.Size = new System.Drawing.Size(2, 130);
            this.leftDragHighlight.TabIndex = 2;
            // 
            // PictureControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wrapperPanel);
            this.Controls.Add(this.leftDragHighlight);
            this.Controls.Add(this.rightDragHighlight);
            this.Name = "PictureControl";
            this.Size = new System.Drawing.Size(106, 130);
            this.Load += new System.EventHandler(this.PictureControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.image)).EndInit();
            this.wrapperPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

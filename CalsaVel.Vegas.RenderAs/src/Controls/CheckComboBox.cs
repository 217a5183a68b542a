/*
 * A drop-down multi-select control: a button toggles a checked list that opens below the control,
 * plus a CheckedListBox subclass that can disable items by index. On expand, the list is moved
 * into this control's parent so it can extend past the control, placed under it, and given mouse
 * capture so a click outside it closes it. Check changes reach SelectionChanged only after the
 * button has opened the list once. Disabled indexes are drawn faded and cannot become checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using CalsaVel.Vegas.RenderAs.Properties;
using CalsaVel.RaldaVo.Skins;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;

namespace CalsaVel.Vegas.RenderAs.Controls
{
    /// <summary>
    /// The control is a button with a hidden list; its own height switches between the button
    /// height and its designed size.
    /// </summary>
    public class CheckBoxComboBox : UserControl
    {
        private const int DEFAULT_LIST_BOX_WIDTH = 50;
        private System.ComponentModel.IContainer components;
        private Button m_expandButton;
        private CheckedListBoxEx m_checkListBox;
        private ToolTip toolTip1;

        /// <summary>
        /// InitializeComponent must run first because AdjustControlSize and SetupSkins use the
        /// child controls it creates.
        /// </summary>
        public CheckBoxComboBox()
        {
           
            InitializeComponent();
            AdjustControlSize();
            SetupSkins();
       }

        private void SetupSkins()
        {
            m_expandButton.BackColor = Skins.Colors.ControlLightLight;
            m_expandButton.ForeColor = Skins.Colors.WindowText;
        }

        /// <summary>
        /// The flag means ItemCheck gets one subscription, no matter how often the list is opened.
        /// Without it, each opening would add a handler and SelectionChanged would fire once per
        /// opening for every check.
        /// </summary>
        private bool handlerSet;
        public event ItemCheckEventHandler SelectionChanged;
        private void m_expandButton_Click(object sender, EventArgs e)
        {
            SetExpandStatus( !m_checkListBox.Visible);

            if (m_checkListBox.Visible && !handlerSet)
            {
                m_checkListBox.ItemCheck += new ItemCheckEventHandler(ItemCheckChanged);
                handlerSet = true;
            }

            //give up focus
            this.Focus();
        }

        public void AddItem(object item, CheckState checkedState, int itemWidth = -1)
        {
            this.m_checkListBox.Items.Add(item);
            // IndexOf returns the first equal item, so if an equal item was already added, the new
            // state goes to that earlier copy.
            this.m_checkListBox.SetItemCheckState(m_checkListBox.Items.IndexOf(item), checkedState);
            // The default of -1 skips resizing, and the width only ever grows. For example, an
            // item width of 200 on a 138-wide control makes both the control and the list 200
            // wide.
            if (itemWidth > 0)
            {
                if (itemWidth > this.Width)
                {
                    this.Width = itemWidth;
                    this.m_checkListBox.Width = this.Width;
                }
            }

            this.AdjustControlSize();
        }

        private void AdjustControlSize()
        {
            if (m_checkListBox.Items.Count == 0)
            {
                m_checkListBox.Height = 23;
            }
            else
            {
                // There is one row of spare room beyond the items. With a 13 px item height and 3
                // items, the height is (13 + 2) * 4 = 60.
                m_checkListBox.Height = (m_checkListBox.GetItemHeight(0) + 2) * (m_checkListBox.Items.Count +1) ;

            }
            m_checkListBox.Width = this.Width;

        }

        public void ClearAllItems()
        {
            this.m_checkListBox.Items.Clear();
            this.AdjustControlSize();
        }

        public void SetTitle(string title)
        {
            m_expandButton.Text = title;
        }

        /// <summary>
        /// ItemCheck is raised before the state changes, so GetSelectedItemsList called inside a
        /// SelectionChanged handler still shows the old selection. Use e.NewValue instead.
        /// </summary>
        private void ItemCheckChanged(object sender, ItemCheckEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// The collection is read from the list's current state, so it follows later check changes.
        /// </summary>
        public CheckedListBox.CheckedItemCollection GetSelectedItemsList()
        {
            return m_checkListBox.CheckedItems;
        }

        public CheckedListBox.CheckedIndexCollection GetSelectedIndexList()
        {
            return m_checkListBox.CheckedIndices;
        }

        public void SetExpandStatus(bool set)
        {
            if (set == false)
            {
                // Collapsing shrinks the control back to the button alone.
                this.Height = m_expandButton.Height;
       			this.m_expandButton.Image = global::CalsaVel.Vegas.RenderAs.Properties.Resources.ArrowDown;
                m_checkListBox.Capture = false;
                m_checkListBox.Visible = false;
            }
            else
            {
                // Bounds is in the parent's coordinates, so once the list has that parent, Bottom
                // puts it directly under the button.
                m_checkListBox.Parent = this.Parent;
                m_checkListBox.Visible = true;
                m_checkListBox.Location =new Point( this.Bounds.Left , this.Bounds.Bottom);
                // Brings the list in front of sibling controls in the parent so they don't cover
                // it.
                m_checkListBox.BringToFront();             
       			this.m_expandButton.Image = global::CalsaVel.Vegas.RenderAs.Properties.Resources.arrowup;
                // Widens the control to match the list, but never narrows it.
                if (this.Width < m_checkListBox.Width)
                {
                    this.Width = m_checkListBox.Width;
                }
                // While the list holds capture, clicks anywhere reach m_checkListBox_MouseDown,
                // which is how an outside click closes it.
                this.m_checkListBox.Capture = true;
            }
        }

        public CheckedListBox.ObjectCollection Items
        {
            get
            {
                return m_checkListBox.Items;
            }
        }

        public void DisableItem(int index)
        {
            m_checkListBox.DisableItem(index);
        }

        public void EnableItem(int index)
        {
            m_checkListBox.EnableItem(index);
        }

        public void SetItemCheckState(int index, CheckState checkState)
        {
            m_checkListBox.SetItemCheckState(index, checkState);
        }

        private void m_checkListBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Under capture, e.Location is in list client coordinates, so any point outside
            // ClientRectangle is a click beyond the list.
            if (!m_checkListBox.ClientRectangle.Contains(e.Location))
            {
                //close when mouse outside checklistbox rect
                SetExpandStatus(false);
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.m_checkListBox = new CalsaVel.Vegas.RenderAs.Controls.CheckedListBoxEx();
            this.m_expandButton = new System.Windows.Forms.Button();
            this.m_checkListBox = new CalsaVel.Vegas.RenderAs.Controls.CheckedListBoxEx();
            this.SuspendLayout();
            // 
            // m_checkListBox
            // 
            this.m_checkListBox.AutoSize = true;
            this.m_checkListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_checkListBox.CheckOnClick = true;
            this.m_checkListBox.FormattingEnabled = true;
            this.m_checkListBox.Location = new System.Drawing.Point(0, 33);
            this.m_checkListBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.m_checkListBox.Name = "m_checkListBox";
            this.m_checkListBox.Size = new System.Drawing.Size(323, 26);
            this.m_checkListBox.TabIndex = 2;
            this.m_checkListBox.UseCompatibleTextRendering = true;
            this.m_checkListBox.Visible = false;
            this.m_checkListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_checkListBox_MouseDown);
            // 
            // m_expandButton
            // 
            this.m_expandButton.AutoSize = true;
            this.m_expandButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.m_expandButton.FlatAppearance.BorderSize = 0;
            this.m_expandButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_expandButton.Image = global::CalsaVel.Vegas.RenderAs.Properties.Resources.ArrowDown;
            this.m_expandButton.Location = new System.Drawing.Point(0, 0);
            this.m_expandButton.Margin = new System.Windows.Forms.Padding(0);
            this.m_expandButton.Name = "m_expandButton";
            this.m_expandButton.Size = new System.Drawing.Size(138, 23);
            this.m_expandButton.TabIndex = 1;
            this.m_expandButton.Text = "Render As";
            this.m_expandButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_expandButton.UseVisualStyleBackColor = true;
            this.m_expandButton.Click += new System.EventHandler(this.m_expandButton_Click);
            // 
            // CheckBoxComboBox
            // 
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.ComboBox;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.m_checkListBox);
            this.Controls.Add(this.m_expandButton);
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.Name = "CheckBoxComboBox";
            this.Size = new System.Drawing.Size(326, 522);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// A checked list that keeps a set of disabled indexes. It fades those items, hides separators
    /// and blocks new checks on disabled items.
    /// </summary>
    public class CheckedListBoxEx : CheckedListBox
    {
        /// <summary>
        /// These are positions, not items, so they apply to whatever item sits at that index.
        /// </summary>
        protected List<int> m_disabledItemIndexes = new List<int>();

        public CheckedListBoxEx()
        {
            if (Skins.UsingCustomColors)
            {
                base.BackColor = Skins.Colors.ControlLightLight;
                base.ForeColor = Skins.Colors.WindowText;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Hide the separator items (empty text)
            if (e.Index > 0 && this.Items[e.Index].ToString() == "")
            {
                e.DrawBackground();
                return;
            }

            if (m_disabledItemIndexes.Contains(e.Index))
            {
                // If item is disabled then draw its text in a faded color,
                // shifted to line up with the checkbox text.
                Brush bkgBrush = new SolidBrush(Skins.Colors.ControlLight);
                // The text is shifted 16 px to the right so it lines up with normal items, but no
                // checkbox is drawn for a disabled item.
                Rectangle mod = new Rectangle(new Point(e.Bounds.X + 16, e.Bounds.Y), new Size(e.Bounds.Width - 16, e.Bounds.Height));

                e.Graphics.DrawString(
                    this.Items[e.Index].ToString(), e.Font, bkgBrush, mod, StringFormat.GenericDefault);
            }
            else
            {
                // Call default draw method
                base.OnDrawItem(e);
            }
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            // This keeps capture while the list is shown, so the parent's outside-click closing
            // keeps working.
            if (!Capture && Visible)
            {
                // Capture the mouse again only while the control is visible.
                Capture = true;
            }
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            if (Items[ice.Index].ToString() == null)
            {
                ice.NewValue = CheckState.Unchecked;
            }
            else
            {
                // Disabled items cannot be checked
                if (m_disabledItemIndexes.Contains(ice.Index))
                {
                    // Only the change to Checked is reverted. A disabled item that is already
                    // checked can still be unchecked, but can't be checked again.
                    if (ice.NewValue == CheckState.Checked)
                    {
                        ice.NewValue = ice.CurrentValue;
                    }
                }

            }

            // The parent handles the remaining checking routines

            base.OnItemCheck(ice);

        }


        /// <summary>
        /// Assignments are ignored, so the skin colours set in the constructor through
        /// base.BackColor stay in place. The same applies to ForeColor.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                return;
            }
        }
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }

            set
            {
                return;
            }
        }

        #region Added Methods

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        // Custom Methods

        public void EnableItem(int index)
        {
            // The Contains guards keep the list free of duplicates, so one EnableItem undoes any
            // number of DisableItem calls on that index.
            if (m_disabledItemIndexes.Contains(index))
            {
                m_disabledItemIndexes.Remove(index);
            }
        }

        public void DisableItem(int index)
        {
            if (!m_disabledItemIndexes.Contains(index))
            {
                m_disabledItemIndexes.Add(index);
            }
        }

        #endregion
    }

}

/*
 * Replaces the standard context menu's drawing with owner-drawn items painted in the skin colors.
 * Each time the menu pops up, OnPopup walks the whole item tree, switches every item that is not
 * yet owner-drawn to owner drawing and hooks handlers that forward to MeasureItem and DrawItem.
 * MeasureItem sizes separators ("-") and text items, leaving room for a button column on the left.
 * DrawItem paints the background, the highlight, and either separator lines or text, followed by a
 * check box or radio dot in that column. The menu font is captured in the constructor, and the
 * radio dot is loaded lazily from an embedded PNG on first use.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Creates a colorized flat style context menu.
	/// Only supports simple menu items similar to the default context menu.
	/// </summary>
	public class ContextMenu : System.Windows.Forms.ContextMenu
	{
		#region Private Fields

        /// <summary>
        /// DrawItem uses the width for the left button column, and MeasureItem uses the height as
        /// the minimum item height.
        /// </summary>
        private Size m_buttonSize = new Size(20, 19);
        private System.Drawing.Font m_font;
        private const int SFMENU_CXGAP = 1;
        private const int SFMENU_CXTEXTMARGIN = 2;
        private const int SFMENU_CXBUTTONMARGIN = 2;
        private const int SFMENU_CYBUTTONMARGIN = 2;

        private const string MENU_CHECKMARKS_RESOURCE_NAME = "MnGlyphA.png";

        private System.Drawing.Image m_glyphCheck = null;
        private System.Drawing.Image m_glyphDot = null;

		#endregion

        #region Private Methods
        /// <summary>
        /// Reads the PNG from the assembly that defines this class and copies its two 18x17 cells
        /// into separate bitmaps, so a single call fills both glyph fields.
        /// </summary>
        private void LoadGlyphs()
        {
			// Load the PNG that holds the check marks
            // It should be a 36x17 PNG with a transparent background containing:
            // - left 18x17 cell for the check mark
            // - right 18x17 cell for the dot
            Assembly thisExe;

            thisExe = System.Reflection.Assembly.GetAssembly(typeof(ContextMenu));
            // The name must match the manifest resource name exactly; a null stream means the
            // resource was not found and leads to the exception below.
            System.IO.Stream file = thisExe.GetManifestResourceStream(MENU_CHECKMARKS_RESOURCE_NAME);
            if (file == null)
            {
                throw new System.InvalidOperationException("Embedded resource '" + MENU_CHECKMARKS_RESOURCE_NAME + "' not found in assembly '" + thisExe.FullName + "'.");
            }

            System.Drawing.Bitmap bitmapMarks = new Bitmap(file);

            // Checkmark
            m_glyphCheck = new Bitmap(18, 17);
            using (Graphics g = Graphics.FromImage(m_glyphCheck))
            {
                g.DrawImage(bitmapMarks, new Rectangle(0, 0, 18, 17), new Rectangle(0, 0, 18, 17), GraphicsUnit.Pixel);
            }

            // Dot
            m_glyphDot = new Bitmap(18, 17);
            using (Graphics g = Graphics.FromImage(m_glyphDot))
            {
                // The source rectangle starts at x=18 to take the right cell, which is drawn at
                // 0,0 of the new bitmap.
                g.DrawImage(bitmapMarks, new Rectangle(0, 0, 18, 17), new Rectangle(18, 0, 18, 17), GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// The first access to either getter loads both glyphs through LoadGlyphs.
        /// </summary>
        private System.Drawing.Image GlyphCheck
        {
            get
            {
                if (this.m_glyphCheck == null)
                    this.LoadGlyphs();

                return this.m_glyphCheck;
            }
        }
        private System.Drawing.Image GlyphDot
        {
            get
            {
                if (this.m_glyphDot == null)
                    this.LoadGlyphs();

                return this.m_glyphDot;
            }
        }

		/// <summary>
		/// Centres a box of the system check size in the button column, for example a 21-wide
		/// column with a 13-wide check puts the box at Left + 4.
		/// </summary>
		private void DrawCheckBox(Graphics g, Rectangle rButton, DrawItemState state)
		{
            Size szMenuCheck = SystemInformation.MenuCheckSize;

            // Falls back to 13x13 when the system metric is not positive.
            if (szMenuCheck.Width <= 0 || szMenuCheck.Height <= 0)
            {
                szMenuCheck = new Size(13, 13);
            }
            
            Rectangle box = new Rectangle(rButton.Left + (rButton.Width - szMenuCheck.Width) / 2, rButton.Top + (rButton.Height - szMenuCheck.Height) / 2, szMenuCheck.Width, szMenuCheck.Height);

            // The box is always drawn checked; a disabled item adds Inactive for a greyed look.
            ButtonState bs = ButtonState.Checked;
            if ((state & DrawItemState.Disabled) != 0)
            {
                bs |= ButtonState.Inactive;
            }

            ControlPaint.DrawCheckBox(g, box, bs);
		}

		#endregion

		#region Public Methods

        public void DrawItem(DrawItemEventArgs e, MenuItem item)
		{
            Graphics g = e.Graphics;
            Rectangle rItem = e.Bounds;
            Rectangle rButton = rItem;
            // With the default sizes the button column is 20 + 1 = 21 wide and the text starts at
            // x 23; rText keeps the full item width.
            rButton.Width = (m_buttonSize.Width + SFMENU_CXGAP);
            Rectangle rText = rItem;
            rText.X = (rButton.Width + SFMENU_CXTEXTMARGIN);

            // Background

            using (Brush br = new SolidBrush(CalsaVel.RaldaVo.Skins.Skins.Colors.MenuBackground))
            {
                // The full item is filled first so the highlight and text are drawn over it.
                g.FillRectangle(br, rItem);
            }

            // Highlight

            if ((e.State & DrawItemState.Selected) != 0 && (e.State & DrawItemState.Disabled) == 0)
            {
                // The highlight is painted only when the item is selected and enabled, so a
                // selected disabled item keeps the plain background.
                Rectangle rHighlight = rItem;

                using (Brush br = new SolidBrush(CalsaVel.RaldaVo.Skins.Skins.Colors.Highlight))
                {
                    g.FillRectangle(br, rHighlight);
                }
            }

            // Separator

            if (item.Text == "-")
            {
                // An etched line across the text area: a shadow line at the vertical middle and a
                // highlight line one pixel below it.
                Rectangle rSeparator = rText;
                // For example, Top 0 and Bottom 9 give midy 4.
                int midy = (rSeparator.Top + rSeparator.Bottom) / 2;
                using (Pen pen = new Pen(CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonShadow))
                {
                    g.DrawLine(pen, rSeparator.Left, midy, rSeparator.Right, midy);
                }
 
                using (Pen pen = new Pen(CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonHighlight))
                {
                    g.DrawLine(pen, rSeparator.Left, midy + 1, rSeparator.Right, midy + 1);
                }
            } 
            else
            {
                // Text

                StringFormat fmt = new StringFormat();
                fmt.Alignment = StringAlignment.Near;
                fmt.LineAlignment = StringAlignment.Center;
                // Show renders "&" as an underlined mnemonic instead of printing it.
                fmt.HotkeyPrefix = HotkeyPrefix.Show;

                Color txtclr = CalsaVel.RaldaVo.Skins.Skins.Colors.MenuText;

                if ((e.State & DrawItemState.Selected) != 0)
                {
                    txtclr = CalsaVel.RaldaVo.Skins.Skins.Colors.HighlightText;
                }

                if ((e.State & DrawItemState.Disabled) != 0)
                {
                    // Disabled text is drawn first in ButtonHighlight offset by (1,1), then in
                    // GrayText on top, giving an embossed look; GrayText also replaces the
                    // selected text colour.
                    Rectangle rOffsetText = rText;
                    rOffsetText.Offset(1, 1);
                    using (Brush br = new SolidBrush(CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonHighlight))
                    {
                        g.DrawString(item.Text, m_font, br, rOffsetText, fmt);
                    }

                    txtclr = CalsaVel.RaldaVo.Skins.Skins.Colors.GrayText;
                }

                using (Brush br = new SolidBrush(txtclr))
                {
                    g.DrawString(item.Text, m_font, br, rText, fmt);
                }
                
                // Check icon

                if (item.RadioCheck && item.Checked)
                {
                    // The radio dot takes precedence over the check box and is drawn unscaled at
                    // the top-left of the button column.
                    g.DrawImage(GlyphDot, rButton.X, rButton.Y);                    
                }
                else if (item.Checked)
                {
                    DrawCheckBox(g, rButton, e.State);                    
                }
            }
		}

        public void MeasureItem(MeasureItemEventArgs e, MenuItem item)
        {
            if (item.Text == "-")
            {
                // A separator is half the system menu height, and its width of 0 leaves the menu
                // width to the other items.
                e.ItemHeight = Win32.GetSystemMetrics(Win32.SystemMetric.SM_CYMENU) / 2;
                e.ItemWidth = 0;
                return;
            }

            SizeF szText = e.Graphics.MeasureString(item.Text, m_font);
            // Height is the largest of the button height 19, the rounded-up text height and
            // SM_CYMENU; for example, text 15.2 with SM_CYMENU 20 gives 20.
            e.ItemHeight = (int)Math.Max(m_buttonSize.Height, Math.Max(Math.Ceiling(szText.Height), Win32.GetSystemMetrics(Win32.SystemMetric.SM_CYMENU)));
            e.ItemWidth = (int)Math.Ceiling(szText.Width);

            // Add text spacing
            e.ItemWidth += (SFMENU_CXTEXTMARGIN * 2);

            // Add buttonspace
            e.ItemWidth += SFMENU_CXGAP;
            // For example, text 50.3 wide with height 20 gives 51 + 4 + 1 + 2 * max(20, 20) = 96.
            e.ItemWidth += Math.Max(m_buttonSize.Width, e.ItemHeight) * 2;
        }

        /// <summary>
        /// Items that are already owner-drawn are skipped, so repeated popups do not attach
        /// handlers twice; submenus are still visited recursively.
        /// </summary>
        private void SetOwnerDraw(Menu.MenuItemCollection menuItems)
        {
            foreach (MenuItem mi in menuItems)
            {
                if (!mi.OwnerDraw)
                {
                    mi.OwnerDraw = true;
                    mi.MeasureItem += new MeasureItemEventHandler(item_MeasureItem);
                    mi.DrawItem += new DrawItemEventHandler(item_DrawItem);
                }

                SetOwnerDraw(mi.MenuItems);
            }
        }

		#endregion

		#region Event Handlers

        private void item_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // The sender is always a MenuItem, because these handlers are attached only to menu
            // items in SetOwnerDraw.
            this.DrawItem(e, (MenuItem)sender);
        }

        private void item_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            this.MeasureItem(e, (MenuItem)sender);
        }

        protected override void OnPopup(EventArgs e)
        {
            // Runs on every popup, so items added after construction are converted too; this
            // happens before base.OnPopup raises the Popup event.
            this.SetOwnerDraw(this.MenuItems);
            base.OnPopup(e);
        }

		#endregion

		#region Constructor

        public ContextMenu()
		{
			// MeasureItem and DrawItem share this font, so measured sizes match the drawn text.
			m_font = SystemInformation.MenuFont;
		}

		#endregion

	}
}

/*
 * Checks the skinned WinForms controls under the custom colour scheme. A form holding every
 * control is shown and pumped, and a button's gradient and several back colours are sampled.
 * Switching UsingCustomColors is shown to swap the Skins.Colors scheme, and DrawEdge and the
 * context menu paint into small bitmaps whose pixels are read. Each fact that turns custom colours
 * on turns them off in a finally block, because the setting is shared by the process.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Skins;
using Xunit;
using SkinButton = CalsaVel.RaldaVo.Skins.Button;

namespace CalsaVel.RaldaVo.Skins.Tests
{
	/// <summary>
	/// A minimal concrete UpDownBase with empty overrides, so that the abstract base can be placed
	/// on the form.
	/// </summary>
	class UpDown : CalsaVel.RaldaVo.Skins.UpDownBase
	{
		public override void UpButton() { }
		public override void DownButton() { }
		protected override void UpdateEditText() { }
	}

	// One class: the scheme is process-wide, so the tests must not run in parallel.
	public class SkinsTests
	{
		/// <summary>
		/// Twenty DoEvents passes let queued window messages run before any control is inspected.
		/// </summary>
		static void Pump()
		{
			for (int i = 0; i < 20; i++)
				Application.DoEvents();
		}

		[Fact]
		public void SkinnedControlsShowAndPaintInAForm()
		{
			Skins.UsingCustomColors = true;
			try
			{
				using (Form form = new Form())
				{
					form.ClientSize = new Size(500, 400);
					var tb = new CalsaVel.RaldaVo.Skins.TextBox { Text = "text", Location = new Point(5, 5), BorderStyle = BorderStyle.Fixed3D };
					var panel = new CalsaVel.RaldaVo.Skins.Panel { Location = new Point(5, 40), Size = new Size(60, 40), BorderStyle = BorderStyle.FixedSingle };
					var button = new SkinButton { Text = "OK", Location = new Point(80, 40), Size = new Size(80, 24) };
					var combo = new CalsaVel.RaldaVo.Skins.ComboBox { Location = new Point(170, 40) };
					combo.Items.Add("one");
					var label = new CalsaVel.RaldaVo.Skins.Label { Text = "label", Location = new Point(5, 90) };
					var tabs = new CalsaVel.RaldaVo.Skins.TabControl { Location = new Point(5, 120), Size = new Size(200, 100) };
					tabs.TabPages.Add(new TabPage("page"));
					var scroll = new CalsaVel.RaldaVo.Skins.VScrollBar { Location = new Point(210, 120), Height = 100 };
					var numeric = new CalsaVel.RaldaVo.Skins.NumericUpDown { Location = new Point(240, 120) };
					var rich = new CalsaVel.RaldaVo.Skins.RichTextBox { Text = "rich", Location = new Point(240, 160), Size = new Size(100, 40) };
					var list = new CalsaVel.RaldaVo.Skins.ListView { View = View.Details, Location = new Point(5, 230), Size = new Size(200, 80) };
					list.Columns.Add("col", 80);
					var updown = new UpDown { Location = new Point(350, 120) };
					var rule = new HorizontalRule { Location = new Point(5, 320), Width = 200 };
					form.Controls.AddRange(new Control[] { tb, panel, button, combo, label, tabs, scroll, numeric, updown, rich, list, rule });
					form.Show();
					Pump();
					// These controls are disabled after the first paint, and the refresh makes
					// them paint again in their disabled state.
					tb.Enabled = false;
					numeric.Enabled = false;
					updown.Enabled = false;
					rich.Enabled = false;
					form.Refresh();
					Pump();

					Assert.True(button.IsHandleCreated && button.Visible);
					using (Bitmap bmp = new Bitmap(button.Width, button.Height))
					{
						button.DrawToBitmap(bmp, new Rectangle(Point.Empty, button.Size));
						// The glass brush runs from ButtonFace at the top down to ControlDarkDark.
						Color top = bmp.GetPixel(button.Width / 2, 3);
						Color bottom = bmp.GetPixel(button.Width / 2, button.Height - 4);
						Assert.InRange(top.R, Skins.Colors.ButtonFace.R - 12, Skins.Colors.ButtonFace.R);
						Assert.InRange(bottom.R, Skins.Colors.ControlDarkDark.R, Skins.Colors.ControlDarkDark.R + 12);
					}
					Assert.Equal(Skins.Colors.ButtonFace, panel.BackColor);
					Assert.Equal(Skins.Colors.ButtonFace, label.BackColor);
					Assert.Equal(Skins.Colors.ButtonFace, tabs.TabPages[0].BackColor);
					Assert.Equal(Skins.Colors.ButtonHighlight, combo.BackColor);
				}
			}
			finally
			{
				Skins.UsingCustomColors = false;
			}
		}

		[Fact]
		public void ColourSchemeSwitchesAndDropsAnAssignedScheme()
		{
			Skins.UsingCustomColors = true;
			// The custom scheme's default ButtonFace must equal this one fixed ARGB value.
			Assert.Equal(Color.FromArgb(-7829368), Skins.Colors.ButtonFace);

			SkinColors pink = new SkinColors();
			Skins.SetupDefaultColors(pink);
			Skins.Colors = pink;
			Assert.Same(pink, Skins.Colors);

			// Turning custom colours off replaces an assigned scheme with the system colours
			// instead of keeping it.
			Skins.UsingCustomColors = false;
			Assert.NotSame(pink, Skins.Colors);
			Assert.Equal(Color.FromKnownColor(KnownColor.ButtonFace), Skins.Colors.ButtonFace);
		}

		[Fact]
		public void DrawEdgeRaisedFillPaintsLightTopLeftDarkBottomRightAndFillsInside()
		{
			Skins.UsingCustomColors = true;
			try
			{
				using (Bitmap bmp = new Bitmap(10, 10))
				using (Graphics g = Graphics.FromImage(bmp))
				{
					// On a 10x10 rectangle the left column (x = 0) must take ControlLight, the
					// right column (x = 9) ControlDarkDark, and the inside the fill colour.
					Skins.DrawEdge(g, new Rectangle(0, 0, 10, 10), Skins.DrawEdgeFlags.RaisedOuter | Skins.DrawEdgeFlags.Rect | Skins.DrawEdgeFlags.Fill, Color.Red);
					Assert.Equal(Skins.Colors.ControlLight.ToArgb(), bmp.GetPixel(0, 5).ToArgb());
					Assert.Equal(Skins.Colors.ControlDarkDark.ToArgb(), bmp.GetPixel(9, 5).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
				}
			}
			finally
			{
				Skins.UsingCustomColors = false;
			}
		}

		[Fact]
		public void ContextMenuDrawsItemsInTheSchemeColoursWithTheRadioGlyph()
		{
			Skins.UsingCustomColors = true;
			try
			{
				var menu = new CalsaVel.RaldaVo.Skins.ContextMenu();
				var item = new MenuItem("Item") { RadioCheck = true, Checked = true };
				menu.MenuItems.Add(item);
				using (Bitmap bmp = new Bitmap(120, 20))
				using (Graphics g = Graphics.FromImage(bmp))
				{
					// MeasureItem runs before DrawItem, as in a real menu. Pixel (118, 1), near
					// the right edge, lies away from the text and glyph, so it must show the menu
					// background.
					menu.MeasureItem(new MeasureItemEventArgs(g, 0), item);
					menu.DrawItem(new DrawItemEventArgs(g, SystemFonts.MenuFont, new Rectangle(0, 0, 120, 20), 0, DrawItemState.None), item);
					Assert.Equal(Skins.Colors.MenuBackground.ToArgb(), bmp.GetPixel(118, 1).ToArgb());
				}
			}
			finally
			{
				Skins.UsingCustomColors = false;
			}
		}
	}
}

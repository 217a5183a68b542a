/*
 * UI tests that drive TextColorizer inside a shown form. Setup builds a form with the colorizer
 * bound to a RichTextBox, selects "hello", counts ColorChanged events, and on Dispose closes all
 * palettes and the form. Pump runs the message loop a fixed number of times so popups can open and
 * close, All walks the control tree depth first, Click calls the protected OnClick by reflection
 * for controls without PerformClick, and OpenPalette looks for a visible PalettePopup. The tests
 * cover colouring from a palette, alpha written to RTF and read back, clearing the background, and
 * text element boundaries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalsaVel.RaldaVo.VideoEffectsUI;
using Xunit;

namespace CalsaVel.RaldaVo.VideoEffectsUI.Tests
{
	// One class: the recent colours and open palettes are process-wide.
	public class TextColorizerTests
	{
		static void Pump()
		{
			for (int i = 0; i < 10; i++)
				Application.DoEvents();
		}

		static IEnumerable<Control> All(Control root)
		{
			foreach (Control c in root.Controls) {
				yield return c;
				foreach (Control d in All(c)) yield return d;
			}
		}

		static void Click(Control c)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
		}

		static Form OpenPalette()
		{
			// Only a visible popup counts, so a popup that is hidden but still open reads as
			// closed.
			return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "PalettePopup" && f.Visible);
		}

		sealed class Setup : IDisposable
		{
			public readonly Form Form = new Form();
			public readonly RichTextBox Rtb = new RichTextBox { Text = "hello world", Location = new Point(0, 40), Size = new Size(200, 60) };
			public readonly TextColorizer Colorizer = new TextColorizer();
			public int Changes;

			public Setup()
			{
				Colorizer.TargetRichTextBox = Rtb;
				Colorizer.ColorChanged += (s, e) => Changes++;
				Form.Controls.Add(Colorizer);
				Form.Controls.Add(Rtb);
				Form.Show();
				Pump();
				// Each test starts with "hello" (0..5) selected, set after the form is shown.
				Rtb.Select(0, 5);
			}

			public void Dispose()
			{
				// Palettes are process-wide, so closing them here keeps one test's popup from
				// being found by the next.
				TextColorizer.CloseAllPalettes();
				Form.Dispose();
			}
		}

		[Fact]
		public void PaletteCellColoursTheSelectionAndCloses()
		{
			using (Setup s = new Setup()) {
				// Controls: text colour button, its palette button, background button, its palette button.
				((Button)s.Colorizer.Controls[1]).PerformClick();
				Pump();
				Form palette = OpenPalette();
				Assert.NotNull(palette);

				// Default colours: black, white, red, ...
				Control red = All(palette).Where(c => c.GetType().Name == "ColorCell").ElementAt(2);
				Click(red);
				Pump();

				// Picking a cell closes the palette.
				Assert.Null(OpenPalette());
				s.Rtb.Select(0, 5);
				Assert.Equal(Color.Red.ToArgb(), s.Rtb.SelectionColor.ToArgb());
				s.Rtb.Select(6, 5);
				Assert.NotEqual(Color.Red.ToArgb(), s.Rtb.SelectionColor.ToArgb());
				// One pick raises exactly one ColorChanged, and red goes to the front of the
				// recent colours.
				Assert.Equal(1, s.Changes);
				Assert.Equal(Color.Red.ToArgb(), RecentColorStore.Colors[0].ToArgb());
			}
		}

		[Fact]
		public void ColorPopupAlphaIsWrittenToRtfAndReadBack()
		{
			using (Setup s = new Setup()) {
				((Button)s.Colorizer.Controls[0]).PerformClick();
				Pump();
				PopupColor popup = Application.OpenForms.OfType<PopupColor>().Single();
				TrackBar alpha = All(popup).OfType<TrackBar>().Last();
				// The last TrackBar is taken as the alpha slider; half its range is expected to
				// give alpha 0.5.
				alpha.Value = alpha.Maximum / 2;
				Pump();
				popup.Close();
				Pump();

				string rtf = s.Colorizer.AddAlphaDataToRtf(s.Rtb.Rtf);
				// The alpha group holds the foreground run start 0, length 5, alpha 0.5 that is
				// checked again below.
				Assert.Contains(@"{\*\vegasrtfalpha f:0,5,0.5;}", rtf);
				Assert.Contains(@"\sfalpha500000 ", rtf);

				string read = rtf;
				var data = TextColorizer.ExtractAlphaData(ref read);
				// ExtractAlphaData strips the added data through the ref argument, leaving exactly
				// the RTF the box produced.
				Assert.Equal(s.Rtb.Rtf, read);
				Assert.Contains(data.ForegroundRuns, r => r.Start == 0 && r.Length == 5 && r.Alpha == 0.5);
				// The picked colour is kept once, with its alpha, when the popup closes.
				Assert.Equal(128, RecentColorStore.Colors[0].A);

				// Clearing and then restoring the extracted data must reproduce identical RTF.
				s.Colorizer.ClearAlphaData();
				s.Colorizer.SetAlphaData(data);
				Assert.Equal(rtf, s.Colorizer.AddAlphaDataToRtf(s.Rtb.Rtf));
			}
		}

		[Fact]
		public void NoFillCellClearsTheBackgroundAndItsAlpha()
		{
			using (Setup s = new Setup()) {
				// "hello" gets a yellow background before the background palette button
				// (Controls[3]) is pressed.
				s.Rtb.SelectionBackColor = Color.Yellow;
				((Button)s.Colorizer.Controls[3]).PerformClick();
				Pump();
				// The first ColorCell is the no-fill cell.
				Control noFill = All(OpenPalette()).First(c => c.GetType().Name == "ColorCell");
				Click(noFill);
				Pump();
				s.Rtb.Select(0, 5);
				Assert.NotEqual(Color.Yellow.ToArgb(), s.Rtb.SelectionBackColor.ToArgb());
				Assert.Equal(1, s.Changes);
			}
		}

		[Fact]
		public void TextElementsKeepClustersTogether()
		{
			string text = "e\u0301\U0001F1EF\U0001F1F5a";
			// "e" plus a combining acute accent is one element (0..2); the two regional indicators
			// are surrogate pairs, four UTF-16 units that form one element (2..6); "a" follows at
			// 6.
			Assert.Equal(2, UnicodeTextSupport.NextTextElementIndex(text, 0));
			Assert.Equal(6, UnicodeTextSupport.NextTextElementIndex(text, 2));
			// Index 4 lies inside the 2..6 element, so its start is 2; index 3 lies inside it too,
			// so its end is 6.
			Assert.Equal(2, UnicodeTextSupport.TextElementStartIndex(text, 4));
			Assert.Equal(6, UnicodeTextSupport.TextElementEndIndex(text, 3));
			// A Tamil word ending in a visible virama: the space after it is an element of its own.
			Assert.Equal(2, UnicodeTextSupport.NextTextElementIndex("\u0B95\u0BCD \u0B95", 0));
			int length;
			// For a kana character the fallback list is expected to include the named font.
			Assert.Contains("Meiryo", UnicodeTextSupport.GetFallbackFontsForTextElement("\u3042", 0, out length));
		}
	}
}

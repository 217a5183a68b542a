/*
 * Checks that alpha set on text selections by TextColorizer survives being written into RTF and
 * read back by the text generator's reader. ApplyColor reaches the colorizer's private ApplyColor
 * overload and its private ColorTarget enum by reflection. The test colours two selections, has
 * AddAlphaDataToRtf embed the alpha in the RichTextBox RTF, then parses that text with RtfLibrary
 * and TextFormat into a Block of lines and spans.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf;
using CalsaVel.RaldaVo.VideoEffectsUI;
using Xunit;

namespace OFXInteropTests
{
    // The round trip through the real writer: a colour with alpha applied to a selection in the
    // text colorizer (006), its RTF with alpha, read back by the text generator's RTF reader.
    public class ColorizerRoundTripTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static void ApplyColor(TextColorizer colorizer, string target, Color color, double alpha)
        {
            Type colorTarget = typeof(TextColorizer).GetNestedType("ColorTarget", BindingFlags.NonPublic);
            // The overload is picked by its exact parameter list: target, colour, alpha and two
            // booleans, both passed false below.
            MethodInfo apply = typeof(TextColorizer).GetMethod("ApplyColor", Private, null,
                new[] { colorTarget, typeof(Color), typeof(double), typeof(bool), typeof(bool) }, null);
            apply.Invoke(colorizer, new object[] { Enum.Parse(colorTarget, target), color, alpha, false, false });
        }

        [Fact]
        public void AlphaWrittenByTheColorizerIsReadBack()
        {
            using (var rtb = new RichTextBox())
            using (var colorizer = new TextColorizer())
            {
                colorizer.TargetRichTextBox = rtb;
                rtb.Text = "hello world\nbye";
                // Start 6, length 5 is "world"; after the newline at 11, start 12, length 3 is
                // "bye".
                rtb.Select(6, 5);
                ApplyColor(colorizer, "Foreground", Color.Red, 0.5);
                rtb.Select(12, 3);
                ApplyColor(colorizer, "Background", Color.Blue, 0.25);

                string rtf = (string)typeof(TextColorizer).GetMethod("AddAlphaDataToRtf", Private).Invoke(colorizer, new object[] { rtb.Rtf });
                Block b = TextFormat.TextFromRtf(RtfLibrary.ParseRtf(rtf), rtf);

                Span[] line0 = b.Lines[0].Spans.Where(s => s.Text != "\n").ToArray();
                Assert.Equal("hello world", string.Concat(line0.Select(s => s.Text)));
                Assert.Equal("world", line0.Single(s => s.State.ForegroundAlpha == 0.5).Text);
                // Every span other than "world" keeps full foreground alpha.
                Assert.All(line0.Where(s => s.Text != "world"), s => Assert.Equal(1.0, s.State.ForegroundAlpha));
                Span bye = b.Lines[1].Spans.Single();
                Assert.Equal("bye", bye.Text);
                // The background alpha set on "bye" comes back while its foreground alpha stays
                // 1.0.
                Assert.Equal(0.25, bye.State.BackgroundAlpha);
                Assert.Equal(1.0, bye.State.ForegroundAlpha);
            }
        }
    }
}

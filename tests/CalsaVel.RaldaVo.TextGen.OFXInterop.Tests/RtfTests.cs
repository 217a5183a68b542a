/*
 * Checks the RTF reader used for text generation. ParseRtf builds a group tree, and TextFromRtf
 * turns that tree, together with the raw string, into a Block of lines made of spans, each span
 * carrying its text state. Text flattens a block into one string with the lines joined by "|", so
 * content can be compared at a glance. The alpha tests cover the extension group and the inline
 * alpha marks, and the last test checks color-table counting on its own.
 */
using System;
using System.Drawing;
using System.Linq;
using CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf;
using Xunit;

namespace OFXInteropTests
{
    public class RtfTests
    {
        /// <summary>
        /// Shared header: font 0 is Arial and font 1 is Times New Roman, and the color table's
        /// empty first entry makes \cf1 the red entry while \cf0 stays the default.
        /// </summary>
        private const string Head = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fnil\fcharset0 Arial;}{\f1\fnil\fcharset0 Times New Roman;}}" +
            @"{\colortbl ;\red255\green0\blue0;}" + "\r\n";

        private static Block Convert(string rtf)
        {
            return TextFormat.TextFromRtf(RtfLibrary.ParseRtf(rtf), rtf);
        }

        private static string Text(Block b)
        {
            return string.Join("|", b.Lines.Select(l => string.Concat(l.Spans.Select(s => s.Text))));
        }

        [Fact]
        public void RtfBecomesStyledLines()
        {
            // \fs counts half points, so \fs24 gives 12.0 and \fs48 gives 24.0; \par ends a line
            // with "\n", and the last line carries none.
            Block b = Convert(Head + @"\viewkind4\uc1\pard\qc\f0\fs24 Hello \b\f1\fs48\cf1 World\b0\par" + "\r\n" +
                @"\ql\cf0\fs24 {\i x}y\par" + "\r\n}");
            Assert.Equal("Hello World\n|xy", Text(b));
            Span hello = b.Lines[0].Spans[0];
            Assert.Equal("Arial", hello.State.FontFamily);
            Assert.Equal(12.0, hello.State.FontSize);
            Assert.Equal(TextAlignment.Centered, hello.State.Alignment);
            Span world = b.Lines[0].Spans[1];
            Assert.Equal("World", world.Text);
            Assert.True(world.State.Bold);
            Assert.Equal("Times New Roman", world.State.FontFamily);
            Assert.Equal(24.0, world.State.FontSize);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), world.State.ForegroundColor.Value.ToArgb());
            // the group's italic ends with the group
            Assert.True(b.Lines[1].Spans[0].State.Italic);
            Assert.False(b.Lines[1].Spans[1].State.Italic);
            Assert.Equal(TextAlignment.LeftAligned, b.Lines[1].Spans[0].State.Alignment);
        }

        [Fact]
        public void EscapesAndCodepagesGiveTheirCharacters()
        {
            Block b = Convert(Head + @"\pard\f0 caf\'e9 \u8364?x \{\}\\\par" + "\r\n}");
            Assert.Equal("café €x {}\\", Text(b));
        }

        [Fact]
        public void TabsAndSymbolsAreKeptAndOptionalHyphenParses()
        {
            // \tab and \emdash become characters, \~ becomes a non-breaking space, and \- leaves
            // nothing.
            Block b = Convert(Head + @"\pard\f0 ab\tab c\emdash d\~e hy\-phen\par" + "\r\n}");
            Assert.Equal("ab\tc\u2014d\u00A0e hyphen", Text(b));
        }

        // Shape written by the alpha RTF writer of the text colorizer (006 TextColorizer.AddAlphaDataToRtf):
        // the {\*\vegasrtfalpha f:start,len,alpha;b:...} group before the last brace and inline \sfalpha/\sfbgalpha
        // marks (alpha x 1e6) before each character whose alpha changes. Offsets count RichTextBox characters,
        // so a tab and an em dash count one each.
        [Fact]
        public void AlphaRtfRoundTrip()
        {
            string rtf = Head + @"\viewkind4\uc1\pard\f0\fs24 a\tab b\emdash \sfalpha500000 cd\sfalpha1000000 e\par" + "\r\n" +
                @"\sfbgalpha250000 f\par" + "\r\n" +
                @"{\*\vegasrtfalpha f:4,2,0.5;b:8,1,0.25;}}";
            Block b = Convert(rtf);
            // Worked offsets: a=0, tab=1, b=2, dash=3, c=4, d=5, e=6, the paragraph end=7 and f=8,
            // so f:4,2 covers cd at 0.5 and b:8,1 covers f at 0.25.
            Assert.Equal("a\tb\u2014cde\n|f", Text(b));
            Span[] spans = b.Lines[0].Spans.ToArray();
            Assert.Equal(new[] { "a\tb\u2014", "cd", "e", "\n" }, spans.Select(s => s.Text).ToArray());
            Assert.Equal(new[] { 1.0, 0.5, 1.0, 1.0 }, spans.Select(s => s.State.ForegroundAlpha).ToArray());
            Span f = b.Lines[1].Spans.Single();
            Assert.Equal(0.25, f.State.BackgroundAlpha);
            Assert.Equal(1.0, f.State.ForegroundAlpha);
        }

        [Fact]
        public void AlphaGroupAloneOverridesCharacters()
        {
            // f:1,2 covers b and c; f:9,3 starts past the text and b:x cannot be read, so neither
            // of them changes any span.
            string rtf = Head + @"\pard\f0 abcd\par" + "\r\n" + @"{\*\vegasrtfalpha f:1,2,0.4;f:9,3,0.1;b:x;}}";
            Block b = Convert(rtf);
            Assert.Equal(new[] { "a", "bc", "d" }, b.Lines[0].Spans.Select(s => s.Text).ToArray());
            Assert.Equal(0.4, b.Lines[0].Spans[1].State.ForegroundAlpha);
            Assert.Equal(1.0, b.Lines[0].Spans[2].State.ForegroundAlpha);
        }

        [Theory]
        [InlineData(@"{\colortbl ;\red1\green2\blue3;\red4\green5\blue6}")]
        [InlineData(@"{\colortbl ;\red1\green2\blue3; \red4\green5\blue6; }")] // spaces between entries add none
        public void ColorTableCountsEntriesBySemicolon(string rtf)
        {
            Group g = RtfLibrary.ParseRtf(rtf);
            var table = RtfLibrary.ColorTable.FromRtf((Group)g.Items[0]);
            // The empty entry before the first semicolon counts, giving three entries: empty,
            // (1,2,3) and (4,5,6).
            Assert.Equal(3, table.Count);
            Assert.Equal(5, table[2].Green);
            // The outer group is not a color table, so FromRtf returns null for it.
            Assert.Null(RtfLibrary.ColorTable.FromRtf(g));
        }
    }
}

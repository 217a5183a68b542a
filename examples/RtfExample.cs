// 038: an RTF file (such as the colorize example writes) turned into the text generator's styled lines.
using System;
using System.Drawing;
using System.IO;
using CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf;

namespace Examples
{
    static class RtfExample
    {
        public static void Run(string file)
        {
            string rtf = File.ReadAllText(file);
            // TextFromRtf takes the raw RTF text as well as the parsed tree.
            Block block = TextFormat.TextFromRtf(RtfLibrary.ParseRtf(rtf), rtf);
            for (int i = 0; i < block.Count; i++)
            {
                // Block indexes its lines from zero, and they are printed from one.
                Console.WriteLine("line {0}", i + 1);
                foreach (Span span in block[i].Spans)
                {
                    TextState s = span.State;
                    // Newlines inside a span print as \n so that each span stays on one output
                    // line; a colour without a value prints "none", otherwise ToHtml gives a known
                    // colour's name or #RRGGBB.
                    Console.WriteLine("  '{0}': {1} {2}pt{3}{4} {5}, colour {6} alpha {7}, background {8} alpha {9}",
                        span.Text.Replace("\n", "\\n"), s.FontFamily, s.FontSize, s.Bold ? " bold" : "", s.Italic ? " italic" : "", s.Alignment,
                        s.ForegroundColor.HasValue ? ColorTranslator.ToHtml(s.ForegroundColor.Value) : "none", s.ForegroundAlpha,
                        s.BackgroundColor.HasValue ? ColorTranslator.ToHtml(s.BackgroundColor.Value) : "none", s.BackgroundAlpha);
                }
            }
        }
    }
}

/*
 * Turns a parsed RTF group tree into a Block by walking the items in order. Control words change a
 * current TextState, and nested groups save and restore that state on a stack. Text is appended to
 * the current line, and each run is merged into the previous span when the formatting is
 * equivalent. The constructor opens the first line, and TextFromRtf then trims a trailing empty
 * line. It can also scan the raw RTF string for alpha groups, which override foreground or
 * background alpha for ranges of characters in the flattened text, and then re-split the spans
 * wherever the alpha changes.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using static CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf.RtfLibrary;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf
{
	public enum TextAlignment
	{ 
		Centered,
		Justified,
		LeftAligned,
		RightAligned,
		Distributed
	}

	public class TextFormat
	{
		/// <summary>
		/// The match is ordinal and includes the trailing space, and the text after this prefix up
		/// to the closing brace is parsed as alpha runs.
		/// </summary>
		private const string AlphaGroupPrefix = "{\\*\\vegasrtfalpha ";

		/// <summary>
		/// Both tables stay null until their table group is parsed; until then \f and colour
		/// control words find no entry.
		/// </summary>
		private FontTable m_fonttable = null;
		private RtfLibrary.ColorTable m_colortable = null;

		public Block Block
		{
			get { return m_currentblock; }
		}

		/// <summary>
		/// This pushes a copy, and the group then changes m_currentstate directly; PopState swaps
		/// that copy back in, which discards every change made inside the group.
		/// </summary>
		private void PushState()
		{
			m_statestack.Add(m_currentstate.Copy());
		}

		/// <summary>
		/// This must be paired with an earlier PushState; with an empty stack the indexer throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void PopState()
		{
			m_currentstate = m_statestack[m_statestack.Count - 1];
			m_statestack.RemoveAt(m_statestack.Count - 1);
		}

		/// <summary>
		/// Before it starts a new line, this closes the previous line with a "\n" span that carries
		/// the current state; the first call, from the constructor, has no previous line and so
		/// adds no newline.
		/// </summary>
		private void NewLine()
		{
			if (m_currentline != null)
			{
				Span s = new Span();
				s.Text = "\n";
				s.State = m_currentstate.Copy();
				m_currentline.Add(s);
			}

			m_currentline = new Line();
			m_currentblock.Add(m_currentline);
		}

		/// <summary>
		/// Empty text is ignored, and text in equivalent state is appended to the last span.
		/// Otherwise a new span gets its own copy of the state, so later state changes don't alter
		/// spans that were already emitted.
		/// </summary>
		private void AddText(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return;
			}

			if (m_currentline.Count > 0)
			{
				Span s = m_currentline[m_currentline.Count - 1];
				if (TextState.AreEquivalent(s.State, m_currentstate))
				{
					s.Text += value;
					return;
				}
			}

			{
				Span s = new Span();
				s.Text = value;
				s.State = m_currentstate.Copy();
				m_currentline.Add(s);
			}
		}

		private int m_charstoeatafterunicode = 1;

		private int m_charstoeatnext = 0;

		private Line m_currentline = null;

		private static String TextFromUnicodeControlWord(int value)
		{
			if (value < 0)
			{
				value += 65536;
			}
			char uc = Convert.ToChar(value);
			return "" + uc;
		}

		/// <summary>
		/// This is recursive, once per nested group, and all calls write into the same current line
		/// and block. Control words that aren't listed here are ignored.
		/// </summary>
		public void Parse(Group g)
		{
			foreach (var item in g.Items)
			{
				if (item is ControlWord)
				{
					ControlWord cw = item as ControlWord;
					String a = cw.Value;
					if (a == "par")
					{
						NewLine();
					}
					else if (a == "line")
					{
						NewLine();
					}
					else if (a == "f")
					{
						// An unknown font index, or \f before any font table, leaves the current
						// font unchanged.
						if (m_fonttable != null && m_fonttable.ContainsFont(cw.Parameter))
						{
							FontInfo fi = m_fonttable[cw.Parameter];
							m_currentstate.FontFamily = fi.Family;
							m_currentstate.Codepage = fi.Codepage;
						}
					}
					else if (a == "b")
					{
						// \b and \b1, or any nonzero parameter, turn bold on; only an explicit \b0
						// turns it off.
						if (cw.ParameterSet && cw.Parameter == 0)
						{
							m_currentstate.Bold = false;
						}
						else
						{
							m_currentstate.Bold = true;
						}
					}
					else if (a == "i")
					{
						if (cw.ParameterSet && cw.Parameter == 0)
						{
							m_currentstate.Italic = false;
						}
						else
						{
							m_currentstate.Italic = true;
						}
					}
					else if (a == "cf")
					{
						// \cf0, a missing parameter or an unknown index clears the colour to null
						// rather than keeping the previous one.
						if (cw.ParameterSet && cw.Parameter != 0 && 
							m_colortable != null && m_colortable.ContainsColor(cw.Parameter))
						{
							ColorInfo ci = m_colortable[cw.Parameter];
							m_currentstate.ForegroundColor = ci.ToColor();
						}
						else
						{
							m_currentstate.ForegroundColor = null;
						}
					}
					else if (a == "cb" || a == "highlight")
					{
						if (cw.ParameterSet && cw.Parameter != 0 && 
							m_colortable != null && m_colortable.ContainsColor(cw.Parameter))
						{
							ColorInfo ci = m_colortable[cw.Parameter];
							m_currentstate.BackgroundColor = ci.ToColor();
						}
						else
						{
							m_currentstate.BackgroundColor = null;
						}
					}
                    else if (a == "sfalpha")
                    {
                        // The parameter is in millionths: \sfalpha500000 gives 0.5, and a bare
                        // \sfalpha gives 1.0. The result is clamped to 0 to 1.
                        m_currentstate.ForegroundAlpha = ScaledAlphaToDouble(cw.ParameterSet ? cw.Parameter : 1000000);
                    }
					else if (a == "sfbgalpha")
					{
						m_currentstate.BackgroundAlpha = ScaledAlphaToDouble(cw.ParameterSet ? cw.Parameter : 1000000);
					}
					else if (a == "fs")
					{
						// \fs is measured in half-points, so \fs24 gives 12.0.
						m_currentstate.FontSize = (double)cw.Parameter / 2.0;
					}
					else if (a == "qc")
					{
						m_currentstate.Alignment = TextAlignment.Centered;
					}
					else if (a == "qj")
					{
						m_currentstate.Alignment = TextAlignment.Justified;
					}
					else if (a == "ql")
					{
						m_currentstate.Alignment = TextAlignment.LeftAligned;
					}
					else if (a == "qr")
					{
						m_currentstate.Alignment = TextAlignment.RightAligned;
					}
					else if (a == "qd")
					{
						m_currentstate.Alignment = TextAlignment.Distributed;
					}
					else if (a == "rtlpar")
					{
						m_currentstate.RightToLeft = true;
					}
					else if (a == "ltrpar")
					{
						m_currentstate.RightToLeft = false;
					}
					else if (a == "lquote")
					{
						// The quote characters are added directly rather than through AddText, so
						// each one starts its own span and is never merged into the span before
						// it.
						Span s = new Span();
						s.Text = "‘";
						s.State = m_currentstate.Copy();
						m_currentline.Add(s);
					}
					else if (a == "rquote")
					{
						Span s = new Span();
						s.Text = "’";
						s.State = m_currentstate.Copy();
						m_currentline.Add(s);
					}
					else if (a == "ldblquote")
					{
						Span s = new Span();
						s.Text = "“";
						s.State = m_currentstate.Copy();
						m_currentline.Add(s);
					}
					else if (a == "rdblquote")
					{
						Span s = new Span();
						s.Text = "”";
						s.State = m_currentstate.Copy();
						m_currentline.Add(s);
					}
					else if (a == "bullet")
					{
						AddText("•");
					}
					else if (a == "tab")
					{
						AddText("\t");
					}
					else if (a == "emdash")
					{
						AddText("—");
					}
					else if (a == "endash")
					{
						AddText("–");
					}
					else if (a == "~")
					{
						AddText("\u00A0");
					}
					else if (a == "uc")
					{
						m_charstoeatafterunicode = cw.Parameter;
					}
					else if (a == "u")
					{
						m_charstoeatnext = m_charstoeatafterunicode;
						AddText(TextFromUnicodeControlWord(cw.Parameter));
					}
				}
				else if (item is Group)
				{
					Group sub = item as Group;

					// The font table is parsed without pushing state, so applying font 0 here
					// changes the state of the enclosing group too.
					if (sub.IsFontTable)
					{
						m_fonttable = FontTable.FromRtf(sub);
						if (m_fonttable != null && m_fonttable.ContainsFont(0))
						{
							FontInfo fi = m_fonttable[0];
							m_currentstate.FontFamily = fi.Family;
							m_currentstate.Codepage = fi.Codepage;
						}
					}
					else if (sub.IsColorTable)
					{
						m_colortable = RtfLibrary.ColorTable.FromRtf(sub);
					}
					else if (!sub.IsOtherDestination)
					{
						PushState();
						Parse(sub);
						PopState();
					}
				}
				else if (item is Text)
				{
					Text t = item as Text;
					
					// Text bytes are decoded with the codepage of the current font, which \f or
					// the font table sets.
					String s = t.GetValue(m_currentstate.Codepage);
					int toeat = Math.Min(m_charstoeatnext, s.Length);
					s = s.Substring(toeat);
					m_charstoeatnext = 0;
					AddText(s);
				}
			}
		}

		private TextState m_currentstate = new TextState();
		private List<TextState> m_statestack = new List<TextState>();

		private Block m_currentblock = new Block();

		public TextFormat()
		{
			NewLine();
		}

		/// <summary>
		/// A trailing \par leaves an empty last line and a "\n" at the end of the line before it,
		/// and both are removed here. For example, "a\par" gives ["a","\n"],[] and then ["a"]. A
		/// block with only one line is never trimmed.
		/// </summary>
		public static Block TextFromRtf(Group g)
		{
			TextFormat textform = new TextFormat();
			textform.Parse(g);
			if (textform.Block.Count > 1)
			{
				if (textform.Block[textform.Block.Count - 1].Count == 0)
				{
					textform.Block.Lines.RemoveAt(textform.Block.Count - 1);
					Line l = textform.Block[textform.Block.Count - 1];
					if (l.Count > 0)
					{
						Span s = l[l.Count-1];
						if(s.Text == "\n")
						{
							l.Spans.RemoveAt(l.Count-1);
						}
					}
				}
			}
			return textform.Block;
		}

		/// <summary>
		/// Alpha run offsets count characters in the block after trimming, with each "\n" span
		/// counted as one character.
		/// </summary>
		public static Block TextFromRtf(Group g, string rtf)
		{
			Block b = TextFromRtf(g);
			ApplyAlphaData(b, rtf);
			return b;
		}

		/// <summary>
		/// This first flattens all span text into per-character foreground and background alpha
		/// arrays, seeded from each span's state. It then overwrites those arrays from the runs, so
		/// a later run wins where runs overlap. Last, it rebuilds each line's spans, splitting a
		/// span wherever either alpha changes. Spans are never merged across their original
		/// boundaries.
		/// </summary>
		private static void ApplyAlphaData(Block block, string rtf)
		{
			if (block == null || string.IsNullOrEmpty(rtf))
			{
				return;
			}

			List<AlphaRun> runs = ExtractAlphaRuns(rtf);
			if (runs.Count == 0)
			{
				return;
			}

			int count = 0;
			foreach (Line line in block.Lines)
			{
				foreach (Span span in line.Spans)
				{
					count += span.Text != null ? span.Text.Length : 0;
				}
			}

			if (count == 0)
			{
				return;
			}

			double[] foregroundAlphas = new double[count];
			double[] backgroundAlphas = new double[count];
			int index = 0;
			foreach (Line line in block.Lines)
			{
				foreach (Span span in line.Spans)
				{
					int length = span.Text != null ? span.Text.Length : 0;
					for (int i = 0; i < length; i++)
					{
						foregroundAlphas[index] = span.State.ForegroundAlpha;
						backgroundAlphas[index] = span.State.BackgroundAlpha;
						index++;
					}
				}
			}

			foreach (AlphaRun run in runs)
			{
				// Runs are clamped to the text length. For example, with 10 characters, start 8
				// and length 5 give the range 8 to 10. A start past the end gives an empty range.
				int start = Math.Max(0, Math.Min(run.Start, count));
				int end = Math.Max(start, Math.Min(run.Start + run.Length, count));
				double[] targetAlphas = run.Foreground ? foregroundAlphas : backgroundAlphas;
				for (int i = start; i < end; i++)
				{
					targetAlphas[i] = run.Alpha;
				}
			}

			index = 0;
			foreach (Line line in block.Lines)
			{
				List<Span> rebuiltSpans = new List<Span>();
				foreach (Span span in line.Spans)
				{
					string text = span.Text ?? string.Empty;
					int offset = 0;
					// For example, "abcd" with foreground alphas [1,1,0.5,0.5] is split into "ab"
					// and "cd", both copying the original span's other state.
					while (offset < text.Length)
					{
						int pos = index + offset;
						double foregroundAlpha = foregroundAlphas[pos];
						double backgroundAlpha = backgroundAlphas[pos];
						// Here length holds the exclusive end index within text, not a count, so
						// the substring length is length - offset.
						int length = offset + 1;
						while (length < text.Length)
						{
							int next = index + length;
							if (foregroundAlphas[next] != foregroundAlpha || backgroundAlphas[next] != backgroundAlpha)
							{
								break;
							}
							length++;
						}

						TextState state = span.State.Copy();
						state.ForegroundAlpha = foregroundAlpha;
						state.BackgroundAlpha = backgroundAlpha;
						rebuiltSpans.Add(new Span { Text = text.Substring(offset, length - offset), State = state });
						offset = length;
					}

					index += text.Length;
				}

				line.Spans.Clear();
				line.Spans.AddRange(rebuiltSpans);
			}
		}

		/// <summary>
		/// Start and Length are character offsets into the flattened block text. Foreground selects
		/// the foreground or background alpha array, and Alpha is already clamped to 0 to 1.
		/// </summary>
		private struct AlphaRun
		{
			public readonly bool Foreground;
			public readonly int Start;
			public readonly int Length;
			public readonly double Alpha;

			public AlphaRun(bool foreground, int start, int length, double alpha)
			{
				Foreground = foreground;
				Start = start;
				Length = length;
				Alpha = alpha;
			}
		}

		/// <summary>
		/// This handles every occurrence of the prefix in order and resumes after each closing
		/// brace. Scanning stops at the first group that has no matching close, so any later groups
		/// are not read.
		/// </summary>
		private static List<AlphaRun> ExtractAlphaRuns(string rtf)
		{
			List<AlphaRun> runs = new List<AlphaRun>();
			int search = 0;
			while (search < rtf.Length)
			{
				int groupStart = rtf.IndexOf(AlphaGroupPrefix, search, StringComparison.Ordinal);
				if (groupStart < 0)
				{
					break;
				}

				int groupEnd = FindRtfGroupEnd(rtf, groupStart);
				if (groupEnd < 0)
				{
					break;
				}

				string body = rtf.Substring(groupStart + AlphaGroupPrefix.Length, groupEnd - groupStart - AlphaGroupPrefix.Length);
				ParseAlphaRuns(body, runs);
				search = groupEnd + 1;
			}

			return runs;
		}

		/// <summary>
		/// This starts at the opening brace, so depth reaches 1 at once. A backslash skips the next
		/// character, so \{ and \} don't count. The result is -1 when the group never closes.
		/// </summary>
		private static int FindRtfGroupEnd(string rtf, int groupStart)
		{
			int depth = 0;
			for (int i = groupStart; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '\\')
				{
					i++;
					continue;
				}

				if (c == '{')
				{
					depth++;
					continue;
				}

				if (c == '}')
				{
					depth--;
					if (depth == 0)
					{
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Each entry is "f:" or "b:" followed by offset,length,alpha and ended by ';' or the end
		/// of the body. For example, "f:0,5,0.5;b:2,3,0" gives a foreground run over characters 0
		/// to 5 at 0.5 and a background run over characters 2 to 5 at 0. Any other character is
		/// skipped one at a time.
		/// </summary>
		private static void ParseAlphaRuns(string body, List<AlphaRun> runs)
		{
			int i = 0;
			while (i < body.Length)
			{
				char type = body[i];
				if ((type != 'f' && type != 'b') || i + 1 >= body.Length || body[i + 1] != ':')
				{
					i++;
					continue;
				}

				int start = i + 2;
				int end = body.IndexOf(';', start);
				if (end < 0)
				{
					end = body.Length;
				}

				string[] fields = body.Substring(start, end - start).Split(',');
				int offset;
				int length;
				double alpha;
				// An entry is dropped unless it has exactly three fields that parse in invariant
				// culture, with '.' as the decimal point, and a positive length. A negative offset
				// is kept and clamped later.
				if (fields.Length == 3 &&
					int.TryParse(fields[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out offset) &&
					int.TryParse(fields[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out length) &&
					double.TryParse(fields[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out alpha) &&
					length > 0)
				{
					runs.Add(new AlphaRun(type == 'f', offset, length, LimitAlpha(alpha)));
				}

				// This leaves i on the ';', and the next loop pass skips it as a non-type
				// character.
				i = end;
			}
		}

		private static double ScaledAlphaToDouble(int scaledAlpha)
		{
			return LimitAlpha(scaledAlpha / 1000000.0);
		}

		/// <summary>
		/// Comparisons with NaN are false, so NaN is returned unchanged.
		/// </summary>
		private static double LimitAlpha(double alpha)
		{
			if (alpha < 0)
			{
				return 0;
			}

			if (alpha > 1)
			{
				return 1;
			}

			return alpha;
		}

		private static void PrintSpan(StringBuilder sb, Span s)
		{
			sb.AppendFormat("        font: '{0}' {1} {2} {3} {4}\n", s.State.FontFamily, s.State.FontSize, s.State.Bold?"bold":"", s.State.Italic?"italic":"", s.State.Alignment);
			sb.AppendFormat("          text: '{0}'\n", s.Text);
		}

		private static void PrintLine(StringBuilder sb, Line l)
		{
			sb.AppendFormat("    line\n");
			foreach( Span s in l.Spans)
			{
				PrintSpan(sb, s);
			}
		}

		/// <summary>
		/// This produces an indented debug dump of lines and spans that shows font, size, bold,
		/// italic and alignment, but no colours or alpha.
		/// </summary>
		public static string PrintBlock(Block b)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("block\n");
			foreach( Line l in b.Lines)
			{
				PrintLine(sb,l);
			}
			return sb.ToString();
		}
	}
}

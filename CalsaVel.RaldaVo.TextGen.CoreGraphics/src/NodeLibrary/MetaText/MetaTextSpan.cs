/*
 * A styled run of text that keeps a normalized copy of its characters, the positions of its line
 * breaks, and the font settings used to build WPF text runs. Assigning Text converts every CR or
 * CRLF to LF and rebuilds NewlineIndices, which ToString reads. The static text-element helpers
 * group code points into units for caret movement: a base scalar with its marks, variation
 * selectors, emoji modifiers, virama-joined consonants and zero-width-joiner sequences.
 * CreateTextRunAt hands a formatter either an end-of-line run or the characters up to the next
 * newline.
 */
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary.MetaText
{
    public class MetaTextSpan
    {
        /// <summary>
        /// Glues the scalar after it into the same text element in GetTextElementLength.
        /// </summary>
        private const char ZeroWidthJoiner = '\u200D';

        public MetaTextSpan(string text, string fontFamily, MetaTextSpanProperties.FontStyleEnum fontStyle, MetaTextSpanProperties.FontWeightEnum fontWeight, double emSize)
        {
            this.properties = new MetaTextSpanProperties(fontFamily, fontStyle, fontWeight, emSize);
            this.Text = text;
        }

        public MetaTextSpan(string text, string fontFamily, MetaTextSpanProperties.FontStyleEnum fontStyle, MetaTextSpanProperties.FontWeightEnum fontWeight)
            : this(text, fontFamily, fontStyle, fontWeight, 1.0)
        {
        }

        public MetaTextSpan(string text, string fontFamily)
            : this(text, fontFamily, MetaTextSpanProperties.FontStyleEnum.Normal, MetaTextSpanProperties.FontWeightEnum.Normal)
        {
        }

        /// <summary>
        /// Uses the Arial family, normal style and weight, and an em size of 1.0 through the
        /// constructor chain.
        /// </summary>
        public MetaTextSpan(string text)
            : this(text, "Arial", MetaTextSpanProperties.FontStyleEnum.Normal, MetaTextSpanProperties.FontWeightEnum.Normal)
        {
        }

        public MetaTextSpan()
            : this(string.Empty)
        {
        }

        public MetaTextSpan(string text, MetaTextSpanProperties properties)
        {
            this.properties = properties;
            this.Text = text;
        }

        public MetaTextSpan(string text, MetaTextSpanProperties properties, int textSourceIndex)
            : this(text, properties)
        {
            this.textSourceIndex = textSourceIndex;
        }

    #region Text
    private string text = string.Empty;

        [XmlAttribute("text")]
    public string Text
        {
        get {
        return text;
        }
        set {
        // Null becomes empty, so Length, the newline scan and the other members never see null.
        text = value ?? string.Empty;
                if (text.IndexOf('\r') >= 0)
                {
                    // CRLF is replaced before lone CR so that a pair becomes one LF, not two; for
                    // example "a\r\nb\rc" becomes "a\nb\nc".
                    text = text.Replace("\r\n", "\n").Replace('\r', '\n');
                }

                // The list is rebuilt on every assignment, so it always matches the current text.
                newlineIndices.Clear();
                for (int i = 0, l = text.Length; i < l; i++)
                {
                    if (text[i] == '\n')
                    {
                        newlineIndices.Add(i);
                    }
                }
            }
    }
    #endregion

    #region Id
    private int id;

        [XmlAttribute("id")]
    public int Id
        {
        get {
        return id;
        }
        set {
        id = value;
        }
    }
    #endregion

    #region Properties

    private MetaTextSpanProperties properties;

        [XmlElement("properties")]
        [Display("", 0)]
    public MetaTextSpanProperties Properties
        {
        get
        {
            return properties;
        }
        set
        {
            properties = value;
        }
    }

        /// <summary>
        /// Counts UTF-16 code units, not text elements.
        /// </summary>
        [XmlIgnore]
    public int Length
        {
        get {
        return text.Length;
        }
    }

        public int GetTextElementLength(int index)
        {
            return GetTextElementLength(text, index);
        }

        public bool IsWhiteSpaceTextElement(int index)
        {
            return IsWhiteSpaceTextElement(text, index);
        }

        /// <summary>
        /// An index out of range gives false instead of throwing; only the single code unit at the
        /// index is tested.
        /// </summary>
        public static bool IsWhiteSpaceTextElement(string text, int index)
        {
            return index >= 0
                && index < text.Length
                && char.IsWhiteSpace(text[index]);
        }

        public static int NextTextElementIndex(string text, int index)
        {
            // The index is clamped to 0..Length, so an index at or past the end returns Length.
            index = Math.Max(0, Math.Min(index, text.Length));
            if (index >= text.Length)
                return text.Length;

            return index + GetTextElementLength(text, index);
        }

        public static int PreviousTextElementIndex(string text, int index)
        {
            index = Math.Max(0, Math.Min(index, text.Length));
            if (index <= 0)
                return 0;

            // Element starts can't be found by walking backward, so the scan starts at 0 and keeps
            // the last start below index. For "ab" and index 2 it returns 1; for an index inside
            // an element it returns that element's start.
            int previousIndex = 0;
            int currentIndex = 0;
            while (currentIndex < index)
            {
                previousIndex = currentIndex;
                currentIndex = NextTextElementIndex(text, currentIndex);
            }

            return previousIndex;
        }

        public static int GetTextElementLength(string text, int index)
        {
            // Null, empty or out-of-range input gives 0.
            if (string.IsNullOrEmpty(text) || index < 0 || index >= text.Length)
                return 0;

            int end = index + GetScalarLength(text, index);
            end = IncludeMarksAndModifiers(text, end);

            // After a virama the next scalar and its marks join the element unless the text ends
            // or whitespace follows; for U+0915 U+094D U+0937 the length is 3.
            while (EndsWithVirama(text, end))
            {
                if (end >= text.Length || char.IsWhiteSpace(text[end]))
                    break;

                end = end + GetScalarLength(text, end);
                end = IncludeMarksAndModifiers(text, end);
            }

            // Each joiner pulls in the following scalar, its marks and any virama chain. A joiner
            // as the last character is left out, so for "x" followed by a joiner the length is 1.
            while (end < text.Length && text[end] == ZeroWidthJoiner)
            {
                int next = end + 1;
                if (next >= text.Length)
                    break;

                end = next + GetScalarLength(text, next);
                end = IncludeMarksAndModifiers(text, end);

                while (EndsWithVirama(text, end))
                {
                    if (end >= text.Length || char.IsWhiteSpace(text[end]))
                        break;

                    end = end + GetScalarLength(text, end);
                    end = IncludeMarksAndModifiers(text, end);
                }
            }

            return end - index;
        }

        /// <summary>
        /// Returns the first index at or after the given one that is not a combining mark,
        /// variation selector or emoji modifier, or Length.
        /// </summary>
        private static int IncludeMarksAndModifiers(string text, int index)
        {
            while (index < text.Length)
            {
                int codePoint = GetCodePoint(text, index);
                if (!IsCombiningMark(text, index)
                    && !IsVariationSelector(codePoint)
                    && !IsEmojiModifier(codePoint))
                {
                    break;
                }

                index = index + GetScalarLength(text, index);
            }

            return index;
        }

        private static int GetScalarLength(string text, int index)
        {
            // A valid surrogate pair counts as 2; a lone surrogate counts as 1.
            return index + 1 < text.Length && char.IsSurrogatePair(text[index], text[index + 1])
                ? 2
                : 1;
        }

        private static int GetCodePoint(string text, int index)
        {
            return index + 1 < text.Length && char.IsSurrogatePair(text[index], text[index + 1])
                ? char.ConvertToUtf32(text[index], text[index + 1])
                : text[index];
        }

        private static bool IsCombiningMark(string text, int index)
        {
            // This overload reads a surrogate pair at the index as one code point.
            UnicodeCategory category = char.GetUnicodeCategory(text, index);
            return category == UnicodeCategory.NonSpacingMark
                || category == UnicodeCategory.SpacingCombiningMark
                || category == UnicodeCategory.EnclosingMark;
        }

        private static bool IsVariationSelector(int codePoint)
        {
            // Covers the basic block and the supplementary block of variation selectors.
            return codePoint >= 0xFE00 && codePoint <= 0xFE0F
                || codePoint >= 0xE0100 && codePoint <= 0xE01EF;
        }

        private static bool IsEmojiModifier(int codePoint)
        {
            return codePoint >= 0x1F3FB && codePoint <= 0x1F3FF;
        }

        private static bool EndsWithVirama(string text, int end)
        {
            // There is nothing before position 0, so no virama can end there.
            if (end <= 0)
                return false;

            int index = end - 1;
            // Steps back to the high surrogate so that the whole code point before end is tested.
            if (index > 0 && char.IsLowSurrogate(text[index]) && char.IsHighSurrogate(text[index - 1]))
                index--;

            return IsVirama(GetCodePoint(text, index));
        }

        /// <summary>
        /// Lists the virama signs of several Indic scripts; any other code point ends the chain.
        /// </summary>
        private static bool IsVirama(int codePoint)
        {
            switch (codePoint)
            {
                case 0x094D:
                case 0x09CD:
                case 0x0A4D:
                case 0x0ACD:
                case 0x0B4D:
                case 0x0BCD:
                case 0x0C4D:
                case 0x0CCD:
                case 0x0D4D:
                case 0x0DCA:
                    return true;
                default:
                    return false;
            }
        }
    #endregion

        int textSourceIndex;
        /// <summary>
        /// Not serialized; it is set only by the three-argument constructor or this setter.
        /// </summary>
        [XmlIgnore]
    public int TextSourceIndex
        {
        get
        {
            return this.textSourceIndex;
        }
        set
        {
            this.textSourceIndex = value;
        }
    }

        public string SubString(int index, int length)
        {
            // A negative length takes everything from index to the end.
            if (length < 0)
            {
                return this.text.Substring(index);
            }
            return this.text.Substring(index, length);
        }

        List<int> newlineIndices = new List<int>();
        [XmlIgnore]
    public List<int> NewlineIndices
        {
        get {
        return newlineIndices;
    }
    }

        public System.Windows.Media.TextFormatting.TextRun CreateTextRunAt(int ix, bool vertical)
        {
            // A newline at ix becomes an end-of-line run one character long, so the caller moves
            // past it.
            if (this.text[ix] == '\n')
            {
                return new System.Windows.Media.TextFormatting.TextEndOfLine(1);
            }
            int nl = this.text.IndexOf('\n', ix);
            // The run stops just before the next newline, which the next call then returns as its
            // own end-of-line run. Without a newline the rest of the text is used.
            if (nl > 0)
            {
                return new System.Windows.Media.TextFormatting.TextCharacters(this.text.Substring(ix, nl - ix), this.properties.CreateTextRunProperties(vertical));
            }
            return new System.Windows.Media.TextFormatting.TextCharacters(this.text.Substring(ix), this.properties.CreateTextRunProperties(vertical));
        }

        public override string ToString()
        {
            if (newlineIndices.Count > 0)
            {
                // Shows only the first line, followed by "...", when the text has several lines.
                return this.text.Substring(0, newlineIndices[0]) + "...";
            }
            return this.text;
        }
    }
}

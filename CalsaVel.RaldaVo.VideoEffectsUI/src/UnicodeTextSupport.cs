/*
 * Splits strings into user-visible text elements and picks a list of font family names to try for
 * each one. NextTextElementIndex sets the boundaries: it keeps a base character together with
 * combining marks, variation selectors, skin-tone modifiers, zero-width-joiner sequences, virama
 * conjuncts and a pair of regional indicators. The Previous, Start and End helpers find boundaries
 * by stepping from index 0 with it. GetFallbackFontsForTextElement classifies each code point of
 * one element through ordered Unicode range checks. The only state is the static read-only font
 * arrays, which are handed back by reference, so calls can come in any order.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.VideoEffectsUI
{
    internal static class UnicodeTextSupport
    {
        /// <summary>
        /// Sentinel for "no fallback"; callers in this class compare against it by reference, so it
        /// must stay the one instance returned when nothing matches.
        /// </summary>
        private static readonly string[] EmptyFontList = new string[0];
        /// <summary>
        /// Each list below is returned as the same shared array, never a copy, so changing its
        /// contents would change every later lookup.
        /// </summary>
        private static readonly string[] RtlFonts = new string[] { "Arial", "Segoe UI", "Tahoma", "Nirmala UI", "Arial Unicode MS" };
        private static readonly string[] DevanagariFonts = new string[] { "Nirmala UI", "Mangal", "Aparajita", "Arial Unicode MS" };
        private static readonly string[] BengaliFonts = new string[] { "Nirmala UI", "Vrinda", "Arial Unicode MS" };
        private static readonly string[] GurmukhiFonts = new string[] { "Nirmala UI", "Raavi", "Arial Unicode MS" };
        private static readonly string[] GujaratiFonts = new string[] { "Nirmala UI", "Shruti", "Arial Unicode MS" };
        private static readonly string[] OdiaFonts = new string[] { "Nirmala UI", "Kalinga", "Arial Unicode MS" };
        private static readonly string[] TamilFonts = new string[] { "Nirmala UI", "Latha", "Vijaya", "Arial Unicode MS" };
        private static readonly string[] TeluguFonts = new string[] { "Nirmala UI", "Gautami", "Vani", "Arial Unicode MS" };
        private static readonly string[] KannadaFonts = new string[] { "Nirmala UI", "Tunga", "Arial Unicode MS" };
        private static readonly string[] MalayalamFonts = new string[] { "Nirmala UI", "Kartika", "Arial Unicode MS" };
        private static readonly string[] SinhalaFonts = new string[] { "Nirmala UI", "Iskoola Pota", "Arial Unicode MS" };
        private static readonly string[] ThaiLaoFonts = new string[] { "Leelawadee UI", "Tahoma", "Segoe UI", "Arial Unicode MS" };
        private static readonly string[] KhmerFonts = new string[] { "Khmer UI", "Leelawadee UI", "Nirmala UI", "Arial Unicode MS" };
        private static readonly string[] MyanmarFonts = new string[] { "Myanmar Text", "Nirmala UI", "Arial Unicode MS" };
        private static readonly string[] JapaneseFonts = new string[] { "Yu Gothic UI", "Yu Gothic", "Meiryo", "MS Gothic", "Arial Unicode MS" };
        private static readonly string[] KoreanFonts = new string[] { "Malgun Gothic", "Malgun Gothic Semilight", "Arial Unicode MS" };
        private static readonly string[] ChineseFonts = new string[] { "Microsoft YaHei UI", "Microsoft YaHei", "SimSun", "MingLiU", "Arial Unicode MS" };
        private static readonly string[] EmojiFonts = new string[] { "Segoe UI Emoji", "Segoe UI Symbol", "Nirmala UI" };
        private static readonly string[] SymbolFonts = new string[] { "Segoe UI Symbol", "Segoe UI Emoji", "Arial Unicode MS" };
        private static readonly string[] CombiningFonts = new string[] { "Segoe UI", "Arial", "Calibri", "Arial Unicode MS" };
        private static readonly string[] LigatureFonts = new string[] { "Calibri", "Arial", "Times New Roman", "Segoe UI", "Arial Unicode MS" };

        /// <summary>
        /// The result is the first non-empty list among the element's code points, unless any code
        /// point maps to the emoji list, which wins at once. For "e" plus U+0301 the "e" gives
        /// nothing and U+0301 gives the combining list, so that list is returned with elementLength
        /// 2.
        /// </summary>
        public static string[] GetFallbackFontsForTextElement(string text, int index, out int elementLength)
        {
            int end = NextTextElementIndex(text, index);
            // Clamped so a caller stepping by elementLength moves at least one char, even when
            // index is at or past the end.
            elementLength = Math.Max(1, end - index);

            string[] fallback = EmptyFontList;
            int i = index;
            while (i < end)
            {
                int charLength;
                int codePoint = CodePointAt(text, i, out charLength);
                string[] candidate = GetFallbackFontsForCodePoint(codePoint);

                // Reference comparison works because GetFallbackFontsForCodePoint returns the
                // static instances themselves. It also means an element with a ZWJ, a variation
                // selector or a skin-tone modifier gets the emoji list whatever its base script.
                if (candidate == EmojiFonts)
                {
                    return candidate;
                }

                // Only the first script found is kept; later non-emoji code points in the same
                // element do not replace it.
                if (fallback == EmptyFontList && candidate != EmptyFontList)
                {
                    fallback = candidate;
                }

                i += charLength;
            }

            return fallback;
        }

        /// <summary>
        /// Returns the char index just past the element that starts at index. For U+0915, U+094D,
        /// U+0937 the virama extends the element to 2, and the consonant after it extends it to 3.
        /// </summary>
        public static int NextTextElementIndex(string text, int index)
        {
            // Empty text and a negative index both give 0, and an index at or past the end gives
            // text.Length, so the result is always within 0..text.Length.
            if (String.IsNullOrEmpty(text))
            {
                return 0;
            }

            if (index < 0)
            {
                return 0;
            }

            if (index >= text.Length)
            {
                return text.Length;
            }

            int charLength;
            int firstCodePoint = CodePointAt(text, index, out charLength);
            int i = index + charLength;
            // Tracks flags. Two adjacent regional indicators form one element, and a third starts
            // a new one, so four indicators split into two pairs.
            bool regionalIndicatorPairInProgress = IsRegionalIndicator(firstCodePoint);
            bool regionalIndicatorPairComplete = false;

            while (i < text.Length)
            {
                // The previous code point is read again on each pass so that a ZWJ or virama just
                // consumed can pull the following code point into the element.
                int previousIndex = PreviousCodePointIndex(text, i);
                int previousCharLength;
                int previousCodePoint = CodePointAt(text, previousIndex, out previousCharLength);
                int currentCharLength;
                int currentCodePoint = CodePointAt(text, i, out currentCharLength);

                // A mark, selector, skin-tone modifier, virama or ZWJ extends the cluster, and so
                // does any code point right after a ZWJ or a virama other than the visible Tamil
                // and Malayalam signs; this is what keeps joined emoji and conjuncts as one element.
                if (IsCombiningMark(currentCodePoint) ||
                    IsVariationSelector(currentCodePoint) ||
                    IsEmojiModifier(currentCodePoint) ||
                    IsVirama(currentCodePoint) ||
                    currentCodePoint == 0x200D ||
                    previousCodePoint == 0x200D ||
                    (IsVirama(previousCodePoint) && previousCodePoint != 0x0BCD && previousCodePoint != 0x0D4D))
                {
                    i += currentCharLength;
                    continue;
                }

                if (regionalIndicatorPairInProgress &&
                    IsRegionalIndicator(currentCodePoint) &&
                    !regionalIndicatorPairComplete)
                {
                    regionalIndicatorPairComplete = true;
                    i += currentCharLength;
                    continue;
                }

                // Any other code point starts a new element, so i stops on its first char.
                break;
            }

            return i;
        }

        /// <summary>
        /// Steps forward from 0 by elements and returns the start of the last element that begins
        /// before index. For "ab" and index 2 that is 1. Each call rescans from the start, so the
        /// cost grows with the distance from the start of the string.
        /// </summary>
        public static int PreviousTextElementIndex(string text, int index)
        {
            if (String.IsNullOrEmpty(text) || index <= 0)
            {
                return 0;
            }

            // Indices past the end are treated as the end, so the last element's start is
            // returned.
            if (index > text.Length)
            {
                index = text.Length;
            }

            int previous = 0;
            int i = 0;
            while (i < index)
            {
                previous = i;
                i = NextTextElementIndex(text, i);
            }

            return previous;
        }

        /// <summary>
        /// Maps any char index to the start of the element that contains it. For "e" plus U+0301
        /// plus "x", index 1 gives 0 and index 2 gives 2.
        /// </summary>
        public static int TextElementStartIndex(string text, int index)
        {
            if (String.IsNullOrEmpty(text) || index <= 0)
            {
                return 0;
            }

            if (index >= text.Length)
            {
                return text.Length;
            }

            int i = 0;
            while (i < text.Length)
            {
                int next = NextTextElementIndex(text, i);
                // An index already on a boundary is returned unchanged.
                if (index == i)
                {
                    return i;
                }

                if (index < next)
                {
                    return i;
                }

                i = next;
            }

            return text.Length;
        }

        /// <summary>
        /// Maps an index inside an element to that element's end. With "e" plus U+0301 plus "x",
        /// index 1 gives 2, while indices on a boundary, including 0, stay where they are.
        /// </summary>
        public static int TextElementEndIndex(string text, int index)
        {
            if (String.IsNullOrEmpty(text) || index <= 0)
            {
                return 0;
            }

            if (index >= text.Length)
            {
                return text.Length;
            }

            int i = 0;
            while (i < text.Length)
            {
                int next = NextTextElementIndex(text, i);
                if (index == i)
                {
                    return i;
                }

                // index == next is also a boundary and yields the same value.
                if (index <= next)
                {
                    return next;
                }

                i = next;
            }

            return text.Length;
        }

        /// <summary>
        /// The checks are ordered and the first match wins, so emoji and joiners come before every
        /// script, and script blocks come before the general combining-mark test. A Devanagari
        /// vowel sign gets the Devanagari list, not the combining list.
        /// </summary>
        private static string[] GetFallbackFontsForCodePoint(int codePoint)
        {
            if (IsEmojiOrJoiner(codePoint))
            {
                return EmojiFonts;
            }

            if (IsArabicHebrewOrRtl(codePoint))
            {
                return RtlFonts;
            }

            if (IsDevanagari(codePoint))
            {
                return DevanagariFonts;
            }

            if (InRange(codePoint, 0x0980, 0x09FF)) return BengaliFonts;
            if (InRange(codePoint, 0x0A00, 0x0A7F)) return GurmukhiFonts;
            if (InRange(codePoint, 0x0A80, 0x0AFF)) return GujaratiFonts;
            if (InRange(codePoint, 0x0B00, 0x0B7F)) return OdiaFonts;
            if (InRange(codePoint, 0x0B80, 0x0BFF)) return TamilFonts;
            if (InRange(codePoint, 0x0C00, 0x0C7F)) return TeluguFonts;
            if (InRange(codePoint, 0x0C80, 0x0CFF)) return KannadaFonts;
            if (InRange(codePoint, 0x0D00, 0x0D7F)) return MalayalamFonts;
            if (InRange(codePoint, 0x0D80, 0x0DFF)) return SinhalaFonts;
            // Thai and Lao share one list because these two adjacent blocks are tested together.
            if (InRange(codePoint, 0x0E00, 0x0E7F) || InRange(codePoint, 0x0E80, 0x0EFF)) return ThaiLaoFonts;
            if (InRange(codePoint, 0x1780, 0x17FF) || InRange(codePoint, 0x19E0, 0x19FF)) return KhmerFonts;
            if (InRange(codePoint, 0x1000, 0x109F) || InRange(codePoint, 0xAA60, 0xAA7F) || InRange(codePoint, 0xA9E0, 0xA9FF)) return MyanmarFonts;
            if (IsJapanese(codePoint)) return JapaneseFonts;
            if (IsKorean(codePoint)) return KoreanFonts;
            if (IsHanOrBopomofo(codePoint)) return ChineseFonts;
            if (IsSymbolFallback(codePoint)) return SymbolFonts;
            if (IsCombiningMark(codePoint)) return CombiningFonts;
            // This range covers only the Latin presentation ligatures.
            if (InRange(codePoint, 0xFB00, 0xFB06)) return LigatureFonts;

            return EmptyFontList;
        }

        /// <summary>
        /// Reads a whole code point when index starts a valid surrogate pair and sets charLength to
        /// 2. A lone surrogate is returned as its own value with length 1. index must be below
        /// text.Length.
        /// </summary>
        private static int CodePointAt(string text, int index, out int charLength)
        {
            if (index + 1 < text.Length && Char.IsSurrogatePair(text[index], text[index + 1]))
            {
                charLength = 2;
                return Char.ConvertToUtf32(text[index], text[index + 1]);
            }

            charLength = 1;
            return text[index];
        }

        /// <summary>
        /// Steps back over a whole surrogate pair when the two chars before index form one;
        /// otherwise it steps back one char, never below 0.
        /// </summary>
        private static int PreviousCodePointIndex(string text, int index)
        {
            if (index > 1 && Char.IsSurrogatePair(text[index - 2], text[index - 1]))
            {
                return index - 2;
            }

            return Math.Max(0, index - 1);
        }

        private static bool InRange(int codePoint, int first, int last)
        {
            return codePoint >= first && codePoint <= last;
        }

        /// <summary>
        /// Besides the general mark categories, this accepts the listed blocks of combining
        /// diacritics, combining marks for symbols and combining half marks by range.
        /// </summary>
        private static bool IsCombiningMark(int codePoint)
        {
            // GetUnicodeCategory(char) cannot represent code points above 0xFFFF, so only these
            // combining musical-symbol ranges count there.
            if (codePoint > 0xFFFF)
            {
                return InRange(codePoint, 0x1D165, 0x1D169) ||
                       InRange(codePoint, 0x1D16D, 0x1D172);
            }

            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory((char)codePoint);
            return category == UnicodeCategory.NonSpacingMark ||
                   category == UnicodeCategory.SpacingCombiningMark ||
                   category == UnicodeCategory.EnclosingMark ||
                   InRange(codePoint, 0x1AB0, 0x1AFF) ||
                   InRange(codePoint, 0x1DC0, 0x1DFF) ||
                   InRange(codePoint, 0x20D0, 0x20FF) ||
                   InRange(codePoint, 0xFE20, 0xFE2F);
        }

        /// <summary>
        /// Virama and similar killer signs for Indic, Sinhala, Myanmar and Khmer; the next
        /// consonant joins the same element, except after the visible Tamil and Malayalam signs.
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
                case 0x1039:
                case 0x103A:
                case 0x17D2:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The second range lies beyond 0xFFFF and is seen only after CodePointAt joins a surrogate
        /// pair.
        /// </summary>
        private static bool IsVariationSelector(int codePoint)
        {
            return InRange(codePoint, 0xFE00, 0xFE0F) ||
                   InRange(codePoint, 0xE0100, 0xE01EF);
        }

        /// <summary>
        /// The five skin-tone modifiers, which attach to the emoji before them.
        /// </summary>
        private static bool IsEmojiModifier(int codePoint)
        {
            return InRange(codePoint, 0x1F3FB, 0x1F3FF);
        }

        /// <summary>
        /// The 26 regional indicator letters used in pairs for flags.
        /// </summary>
        private static bool IsRegionalIndicator(int codePoint)
        {
            return InRange(codePoint, 0x1F1E6, 0x1F1FF);
        }

        /// <summary>
        /// The 0x1F000–0x1FAFF range also contains regional indicators and skin-tone modifiers, so
        /// flags map to the emoji list.
        /// </summary>
        private static bool IsEmojiOrJoiner(int codePoint)
        {
            return codePoint == 0x200D ||
                   IsVariationSelector(codePoint) ||
                   IsEmojiModifier(codePoint) ||
                   InRange(codePoint, 0x1F000, 0x1FAFF);
        }

        /// <summary>
        /// Covers the Hebrew, Arabic, Syriac and Thaana blocks and their presentation forms, plus
        /// the Arabic mathematical symbols beyond 0xFFFF.
        /// </summary>
        private static bool IsArabicHebrewOrRtl(int codePoint)
        {
            return InRange(codePoint, 0x0590, 0x08FF) ||
                   InRange(codePoint, 0xFB1D, 0xFDFF) ||
                   InRange(codePoint, 0xFE70, 0xFEFF) ||
                   InRange(codePoint, 0x1EE00, 0x1EEFF);
        }

        private static bool IsDevanagari(int codePoint)
        {
            return InRange(codePoint, 0x0900, 0x097F) ||
                   InRange(codePoint, 0x1CD0, 0x1CFF) ||
                   InRange(codePoint, 0xA8E0, 0xA8FF);
        }

        private static bool IsJapanese(int codePoint)
        {
            return InRange(codePoint, 0x3040, 0x30FF) ||
                   InRange(codePoint, 0x31F0, 0x31FF);
        }

        /// <summary>
        /// The Hangul ranges end at 0xD7FF, just below the surrogate block, so surrogate chars
        /// never match here.
        /// </summary>
        private static bool IsKorean(int codePoint)
        {
            return InRange(codePoint, 0x1100, 0x11FF) ||
                   InRange(codePoint, 0x3130, 0x318F) ||
                   InRange(codePoint, 0xA960, 0xA97F) ||
                   InRange(codePoint, 0xAC00, 0xD7AF) ||
                   InRange(codePoint, 0xD7B0, 0xD7FF);
        }

        /// <summary>
        /// The two ranges from 0x20000 are supplementary ideographs and need a decoded surrogate
        /// pair to match.
        /// </summary>
        private static bool IsHanOrBopomofo(int codePoint)
        {
            return InRange(codePoint, 0x3100, 0x312F) ||
                   InRange(codePoint, 0x31A0, 0x31BF) ||
                   InRange(codePoint, 0x3400, 0x4DBF) ||
                   InRange(codePoint, 0x4E00, 0x9FFF) ||
                   InRange(codePoint, 0xF900, 0xFAFF) ||
                   InRange(codePoint, 0x20000, 0x2EBEF) ||
                   InRange(codePoint, 0x30000, 0x3134F);
        }

        /// <summary>
        /// 0x2022 is the bullet; the ranges are arrows, technical symbols and the box-drawing
        /// through dingbat blocks, each mapped to the symbol list.
        /// </summary>
        private static bool IsSymbolFallback(int codePoint)
        {
            return codePoint == 0x2022 ||
                   InRange(codePoint, 0x2190, 0x21FF) ||
                   InRange(codePoint, 0x2300, 0x23FF) ||
                   InRange(codePoint, 0x2500, 0x27BF) ||
                   InRange(codePoint, 0x2B00, 0x2BFF);
        }
    }
}

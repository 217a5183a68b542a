using System;
using System.Collections.Generic;
using System.Linq;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf
{
    public class FontInfo
    {
        public int Index { get; set; }
        public string Family { get; set; }
        public int Charset { get; set; }

        /// <summary>
        /// Maps an RTF \fcharset value to a Windows code page; 0 means the default ANSI code page,
        /// and any unknown charset falls back to 1252.
        /// </summary>
        public int Codepage
        {
            get
            {
                // http://msdn.microsoft.com/en-us/library/cc194829.aspx
                switch (Charset)
                {
                    case 0: return 1252;
                    // default
                    case 1: return 0;
                    case 2: return 1252;
                    // Other platforms
                    case 77: return 10000;
                    case 78: return 10001;
                    case 79: return 10003;
                    case 80: return 10008;
                    // Other platforms
                    case 81: return 10002;
                    case 82: return 0;
                    // Other platforms
                    case 83: return 10005;
                    // Other platforms
                    case 84: return 10004;
                    // Other platforms
                    case 85: return 10006;
                    // Other platforms
                    case 86: return 10081;
                    // Other platforms
                    case 87: return 10021;
                    // Other platforms
                    case 88: return 10029;
                    // Other platforms
                    case 89: return 10007;
                    // Currently, this set is assigned the code page number 932, which corresponds to the Japanese Shift–JIS character set.
                    case 128: return 932;
                    // Currently, this set is assigned the code page number 949, which corresponds to the Korean Hangul character set.
                    case 129: return 949;
                    // Currently, this set is assigned the code page number 1361, which corresponds to the Korean Johab character set.
                    case 130: return 1361;
                    // Currently, this set is assigned the code page number 936, which corresponds to the Chinese Simplified GBK character set used in mainland China and Singapore.
                    case 134: return 936;
                    // This set is assigned the code page number 950, which corresponds to the Chinese Traditional BIG5 character set used mainly in Taiwan and in the Hong Kong Special Administrative Region.
                    case 136: return 950;
                    // This set is associated with Greek.
                    case 161: return 1253;
                    // This set is associated with Turkish.
                    case 162: return 1254;
                    // This set is associated with Vietnamese.
                    case 163: return 1258;
                    // This set is associated with Hebrew.
                    case 177: return 1255;
                    // This set is associated with Arabic.
                    case 178: return 1256;
                    // Other languages
                    case 179: return 0;
                    // Other languages
                    case 180: return 0;
                    // Other languages
                    case 181: return 0;
                    // This set is associated with Baltic and the Lettish, Lithuanian, and Estonian languages.
                    case 186: return 1257;
                    // This set is associated with Russian.
                    case 204: return 1251;
                    // This set is associated with the Thai language.
                    case 222: return 874;
                    // This set is associated with Eastern Europe and is mainly the Czech, Slovakian, Polish, Lithuanian, Latvian, Slovenian, Serbo-Croatian, and Romanian languages.
                    case 238: return 1250;
                    // This set is assigned the code page number 437. OEM Latin US character set.
                    case 254: return 437;
                    // This set is assigned the code page number 850, which corresponds to the IBM Latin-1 character set (US, Western Europe, Latin America, Canada, Netherlands, Brazil, Australia). This correspondence is mostly true, but several characters commonly displayed in Windows applications do not appear in their normal positions. For example, the em dash (—) and ellipsis (…) are at code points 0xBD and 0xA9 instead of the Windows-1252 code points 0x97 and 0x85. Only a code page should reference this font signature and not the font designer. This prevents the operating system from trying to use the symbol-from-Unicode-value mapping and drawing symbols at points 0x00 to 0x1F.
                    case 255: return 850;
                    default:
                        return 1252;
                }
            }
        }
    }

    /// <summary>
    /// Fonts are keyed by their \f number; a repeated number makes Add throw.
    /// </summary>
    public class FontTable
    {
        public bool ContainsFont(int index)
        {
            return m_table.ContainsKey(index);
        }

        public FontInfo this[int index]
        {
            get { return m_table[index]; }
        }

        public void Add(FontInfo fi)
        {
            m_table.Add(fi.Index, fi);
        }

        /// <summary>
        /// A font group with no \f word keeps Index 0, and with no \fcharset keeps Charset 0, which
        /// maps to 1252.
        /// </summary>
        private static FontInfo FontFromRtf(Group g)
        {
            FontInfo fi = new FontInfo();
            foreach (Item item in g.Items)
            {
                if (item is ControlWord)
                {
                    ControlWord cw = (ControlWord)item;
                    switch (cw.Value)
                    {
                        case "f": fi.Index = cw.Parameter; break;
                        case "fcharset": fi.Charset = cw.Parameter; break;
                    }
                }
                else if (item is Text)
                {
                    // Family is the text of the font group, with the trailing ';' and spaces
                    // removed; if there are several runs, the last one wins.
                    fi.Family = ((Text)item).GetValue(0).TrimEnd(';').Trim();
                }
            }
            return fi;
        }

        public static FontTable FromRtf(Group g)
        {
            // Returns null for groups that do not start with \fonttbl.
            if (!g.IsFontTable) return null;
            FontTable ft = new FontTable();

            // Starts at 1 to skip the \fonttbl word itself; only nested groups are read as fonts.
            for (int i = 1; i < g.Items.Count; i++)
            {
                Item item = g.Items[i];
                if (item is Group)
                {
                    FontInfo fi = FontFromRtf((Group)item);
                    ft.Add(fi);
                }
            }

            return ft;
        }

        private Dictionary<int, FontInfo> m_table = new Dictionary<int, FontInfo>();
    }

}

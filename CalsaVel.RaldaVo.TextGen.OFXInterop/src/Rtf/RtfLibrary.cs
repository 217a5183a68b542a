/*
 * Parses an RTF string into a tree of Group, ControlWord and Text items and reads color tables out
 * of that tree. ParseRtf runs a fresh Parser, which scans the string once, opening a child Group
 * at each '{' and returning to the parent at each '}'; the result is a synthetic top group whose
 * children are the input's outermost groups. Text keeps raw bytes so its string can be decoded
 * later with a code page the caller picks. ColorTable.FromRtf turns a group headed by the colortbl
 * control word into indexed colors, and PrintOutput and the ToString overrides render a tree for
 * inspection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf
{
    public class RtfLibrary
    {
        public class ColorInfo
        {
            public int Red { get; set; }
            public int Green { get; set; }
            public int Blue { get; set; }

            public Color ToColor()
            {
                // Alpha is always 255; Color.FromArgb throws ArgumentException if a component lies
                // outside 0 to 255.
                return Color.FromArgb(Red, Green, Blue);
            }

            public override string ToString()
            {
                // Reproduces one color-table entry in RTF syntax, terminating ';' included.
                return string.Format(@"\red{0}\green{1}\blue{2};", Red, Green, Blue);
            }
        }

        public class ColorTable
        {
            public bool ContainsColor(int index)
            {
                // Indexes are positions in the order entries were added, starting at 0.
                return index < m_table.Count;
            }

            public ColorInfo this[int index]
            {
                get { return m_table[index]; }
            }

            public void Add(ColorInfo ci)
            {
                m_table.Add(ci);
            }

            public int Count
            {
                get { return m_table.Count; }
            }

            public static ColorTable FromRtf(Group g)
            {
                if (!g.IsColorTable) return null;

                ColorTable ct = new ColorTable();

                // ci collects components until a ';' commits it; a component never given stays 0.
                ColorInfo ci = new ColorInfo();
                bool changed = false;
                // The leading colortbl control word is walked too but matches no case.
                foreach (Item item in g.Items)
                {
                    if (item is ControlWord)
                    {
                        ControlWord cw = (ControlWord)item;
                        switch (cw.Value)
                        {
                            case "red": ci.Red = cw.Parameter; changed = true; break;
                            case "green": ci.Green = cw.Parameter; changed = true; break;
                            case "blue": ci.Blue = cw.Parameter; changed = true; break;
                        }
                    }
                    else if (item is Text)
                    {
                        Text t = (Text)item;
                        // Each ';' ends one entry. For {\colortbl;\red255\green0\blue0;} the first
                        // ';' commits an all-zero entry at index 0 and the second commits
                        // (255,0,0) at index 1, giving Count 2; a run ";;" commits two entries,
                        // the second all zero.
                        int count = t.GetValue(0).Count(c => c == ';');
                        for (int i = 0; i < count; i++)
                        {
                            ct.Add(ci);
                            ci = new ColorInfo();
                        }
                        // Components before this text were committed, so changed is cleared until
                        // a following component sets it again.
                        if (count > 0) changed = false;
                    }
                }

                // A last entry with components but no closing ';' is still kept.
                if (changed)
                {
                    ct.Add(ci);
                }
                if (ct.Count == 0)
                {
                    // A table with no entries gets one all-zero color, so index 0 always exists.
                    ct.Add(new ColorInfo());
                }

                return ct;
            }

            private List<ColorInfo> m_table = new List<ColorInfo>();

        }



        /// <summary>
        /// Holds position and nesting state for one pass; loc and topgroup are never reset, so an
        /// instance serves a single Parse call.
        /// </summary>
        private class Parser
        {
            public Parser()
            {
                currentgroup = topgroup;
            }

            private void FlushText()
            {
                // Characters gather in one Text until a control word or brace closes it, so a run
                // of plain characters becomes a single item.
                if (currenttext != null)
                {
                    currentgroup.Items.Add(currenttext);
                    currenttext = null;
                }
            }

            private void AddChar(char c)
            {
                if (currenttext == null)
                {
                    currenttext = new Text();
                }
                currenttext.Add(c);
            }

            private void PushStack(Group g)
            {
                stack.Add(g);
            }

            private Group PopStack()
            {
                // The input's '}' must not outnumber its '{': popping an empty stack reads index
                // -1 and throws.
                Group g = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                return g;
            }

            private int ParseHex(char c)
            {
                if (char.IsDigit(c)) return c - '0';
                // Digits give 0 to 9 and letters give their offset from 'a' plus 10, so 'F' gives
                // 15; any other character counts as 0.
                if (char.IsLetter(c)) return char.ToLower(c) - 'a' + 10;
                return 0;
            }

            public Group Parse(string rtf)
            {
                while (loc < rtf.Length)
                {
                    char next = rtf[loc];
                    // A backslash, or \', too close to the end of the input indexes past the
                    // string and throws IndexOutOfRangeException.
                    if (next == '\\')
                    {
                        // RTF command
                        loc++; // skip ahead
                        // See if we have an hexa character
                        if (rtf[loc] == '\'')
                        {
                            loc++;
                            char left = rtf[loc++];
                            char right = rtf[loc++];
                            // Two hex digits form one byte value: \'e9 gives (14 << 4) | 9 = 233,
                            // which Text later decodes with a code page.
                            next = (char)((ParseHex(left) << 4) | ParseHex(right));
                            AddChar(next);
                        }
                        else if (rtf[loc] == '{' || rtf[loc] == '}' || rtf[loc] == '\\')
                        {
                            // Escaped braces and backslashes become literal text and leave nesting
                            // unchanged.
                            AddChar(rtf[loc]);
                            loc++;
                        }
                        else
                        {
                            FlushText();
                            // The word is the run of letters and '*' from here, so \* yields the
                            // value "*".
                            int domark = loc;
                            while (char.IsLetter(rtf[loc]) || rtf[loc] == '*') loc++;
                            // A control symbol such as \- or \~ is one non-letter character with no parameter.
                            bool symbol = loc == domark;
                            if (symbol) loc++;
                            ControlWord cw = new ControlWord();
                            cw.Value = rtf.Substring(domark, loc - domark);
                            // A parameter is an optional signed digit run, e.g. \li-720 gives
                            // Value "li" and Parameter -720; Int32.Parse throws on a lone '-' or a
                            // value beyond Int32 range.
                            if (!symbol && (rtf[loc] == '-' || char.IsDigit(rtf[loc])))
                            {
                                domark = loc;
                                while (rtf[loc] == '-' || char.IsDigit(rtf[loc])) loc++;
                                string val = rtf.Substring(domark, loc - domark);
                                cw.Parameter = Int32.Parse(val);
                            }
                            // One space after a control word is its delimiter and is consumed;
                            // further spaces stay as text.
                            if (!symbol && rtf[loc] == ' ') loc++;
                            currentgroup.Add(cw);
                        }
                    }
                    else if (next == '{')
                    {
                        FlushText();
                        Group g = new Group();
                        // The child is attached before descending into it, so siblings keep input
                        // order.
                        currentgroup.Add(g);
                        PushStack(currentgroup);
                        currentgroup = g;
                        loc++;
                    }
                    else if (next == '}')
                    {
                        FlushText();
                        currentgroup = PopStack();
                        loc++;
                    }
                    else if (char.IsControl(next))
                    {
                        // Line breaks and other control characters are dropped without closing the
                        // current text run.
                        loc++;
                    }
                    else
                    {
                        AddChar(next);
                        loc++;
                    }
                }
                // Text after the last brace is kept; groups left open are not reported and
                // topgroup is returned as is.
                FlushText();
                return topgroup;
            }

            private Group topgroup = new Group();
            private List<Group> stack = new List<Group>();
            private Text currenttext;
            private Group currentgroup;
            private int loc;
        }


        public static Group ParseRtf(string rtf)
        {
            Parser p = new Parser();
            return p.Parse(rtf);
        }

        private static void PrintOutput(System.Text.StringBuilder sb, int indent, Item item)
        {
            // Four spaces per nesting level; the group passed in prints at level 0.
            sb.Append(new string(' ', indent * 4));
            if (item is Group)
            {
                sb.Append("group\n");
                Group g = (Group)item;
                foreach (Item i in g.Items)
                {
                    PrintOutput(sb, indent + 1, i);
                }
            }
            else if (item is ControlWord)
            {
                ControlWord cw = (ControlWord)item;
                if (cw.ParameterSet)
                {
                    sb.Append(string.Format("control: {0} ({1})\n", cw.Value, cw.Parameter));
                }
                else
                {
                    sb.Append(string.Format("control: {0}\n", cw.Value));
                }
            }
            else if (item is Text)
            {
                Text t = (Text)item;
                // Code page 0 is passed, which Encoding.GetEncoding maps to the default encoding.
                sb.Append(string.Format("text: '{0}'\n", t.GetValue(0)));
            }
        }

        public static string PrintOutput(Group topgroup)
        {
            StringBuilder sb = new StringBuilder();
            PrintOutput(sb, 0, topgroup);
            return sb.ToString();
        }
    }

    public class Item
    {
    }

    public class ControlWord : Item
    {
        public string Value { get; set; }
        public int Parameter
        {
            get { return m_param; }
            set
            {
                // Setting Parameter, even to 0, marks it present, so \b0 and \b stay distinct.
                m_param = value;
                m_paramSet = true;
            }
        }

        public bool ParameterSet
        {
            get { return m_paramSet; }
        }

        private bool m_paramSet;
        private int m_param;

        public override string ToString()
        {
            // Writes the word and any parameter but no delimiter space.
            return string.Format(@"\{0}{1}", Value, ParameterSet ? Parameter.ToString() : string.Empty);
        }
    }

    public class Text : Item
    {
        public void Add(char c)
        {
            // Buffer keeps the chars as given, while the low byte of each is stored too so the run
            // can be decoded with a code page.
            Buffer = Buffer + c;
            // One char above 255 marks the whole run Unicode, after which GetValue ignores the
            // code page and returns Buffer.
            if ((byte)c != c) IsUnicode = true;
            AddByte((byte)c);
        }

        public string GetValue(int codepage)
        {
            if (IsUnicode)
            {
                return Buffer;
            }
            return GetValueWithEncoding(codepage);
        }

        private string GetValueWithEncoding(int codepage)
        {
            if (ByteBuffer == null || ByteBufferFill == 0) return string.Empty;
            Encoding e = Encoding.GetEncoding(codepage);
            return e.GetString(ByteBuffer, 0, ByteBufferFill);
        }

        private void AddByte(byte b)
        {
            // Capacity starts at 16 bytes and doubles when full: the 17th byte grows it to 32,
            // copying the first 16.
            if (ByteBuffer == null || ByteBuffer.Length <= ByteBufferFill)
            {
                byte[] newbuf = new byte[(ByteBuffer == null) ? 16 : (ByteBuffer.Length * 2)];
                if (ByteBuffer != null) ByteBuffer.CopyTo(newbuf, 0);
                ByteBuffer = newbuf;
            }
            ByteBuffer[ByteBufferFill] = b;
            ByteBufferFill += 1;
        }

        public override string ToString()
        {
            // Quotes make text runs stand out in Group.ToString output.
            return string.Format("\"{0}\"", GetValue(1252));
        }

        string Buffer = string.Empty;
        byte[] ByteBuffer;
        int ByteBufferFill = 0;
        bool IsUnicode = false;
    }

    public class Group : Item
    {
        public bool IsColorTable
        {
            get
            {
                // These checks look only at the first item, which must be a control word naming
                // the destination.
                if (m_items.Count == 0) return false;
                if (!(m_items[0] is ControlWord)) return false;
                ControlWord cw = (ControlWord)m_items[0];
                return cw.Value == @"colortbl";
            }
        }

        public List<Item> Items
        {
            get { return m_items; }
            // The setter replaces the whole list, dropping anything added earlier through Add.
            set { m_items = value; }
        }

        public void Add(Item item)
        {
            if (item == null) return;
            m_items.Add(item);
        }

        public bool IsOtherDestination
        {
            get
            {
                if (m_items.Count == 0) return false;
                if (!(m_items[0] is ControlWord)) return false;
                ControlWord cw = (ControlWord)m_items[0];
                switch (cw.Value)
                {
                    // The parser reads \* as a control word with value "*", so any group starting
                    // with \* counts as another destination.
                    case "*":
                    case "footnote":
                    case "colortbl":
                    case "header":
                    case "footer":
                    case "pict":
                    case "info":
                    case @"fonttbl":
                    case "stylesheet":
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsFontTable
        {
            get
            {
                if (m_items.Count == 0) return false;
                if (!(m_items[0] is ControlWord)) return false;
                ControlWord cw = (ControlWord)m_items[0];
                return cw.Value == @"fonttbl";
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("{");
            foreach (Item item in Items)
            {
                // Text items appear quoted, so the result is for reading rather than reparsing.
                sb.Append(item.ToString());
            }
            sb.Append("}");
            return sb.ToString();
        }

        private List<Item> m_items = new List<Item>();
    }
}

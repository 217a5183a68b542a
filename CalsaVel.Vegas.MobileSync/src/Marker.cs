/*
 * Immutable pair of an offset and a text, both set once by the constructor and exposed read-only.
 */
using System;

namespace CalsaVel.Vegas.MobileSync
{
    public class Marker
    {
        private Int64 m_offset;
        private String m_text;

        public Int64 offset
        {
            get { return m_offset; }
        }

        public String text
        {
            get { return m_text; }
        }

        public Marker(Int64 offset, String text)
        {
            m_offset = offset;
            m_text = text;
        }
    }
}

/*
 * Holds BD format constants used by the parsers; StreamCodingType gives each stream_coding_type a
 * named byte value.
 */
namespace DBComp.dBparse
{
    /// <summary>
    /// Class:CMuxDefine
    /// Constants of the BD format shared by the parsers.
    /// </summary>
    static class CMuxDefine
    {
        /// <summary>stream_coding_type values (same numbers as MuxBase.StreamCodingType).</summary>
        public enum StreamCodingType : byte
        {
            /// <summary>
            /// Members are grouped by kind, not by value: three video codings, the 0x80-0x86 audio
            /// codings, the 0xA1-0xA2 secondary audio ones, then the 0x90-0x92 graphics and text
            /// subtitle streams. The byte base type lets a member cast directly to and from the
            /// field's byte.
            /// </summary>
            Stream_Coding_Type_MPEG2 = 0x02,
            Stream_Coding_Type_AVC = 0x1B,
            Stream_Coding_Type_VC1 = 0xEA,
            Stream_Coding_Type_LPCM = 0x80,
            Stream_Coding_Type_AC_3 = 0x81,
            Stream_Coding_Type_DTS = 0x82,
            Stream_Coding_Type_Dolby_Lossless_BitStreams_in_Primary_Audio_Stream = 0x83,
            Stream_Coding_Type_Dolby_Digital_Plus_BitStreams_in_Primary_Audio_Stream = 0x84,
            Stream_Coding_Type_DTS_HD_BitStreams_in_Primary_Audio_Stream = 0x85,
            Stream_Coding_Type_DTS_HD = 0x86,
            Stream_Coding_Type_Dolby_Digital_Plus_BitStreams_in_Secondary_Audio_Stream = 0xA1,
            Stream_Coding_Type_DTS_HD_BitStreams_in_Secondary_Audio_Stream = 0xA2,
            Stream_Coding_Type_Presentation_Graphics_Stream = 0x90,
            Stream_Coding_Type_Interactive_Graphics_Stream = 0x91,
            Stream_Coding_Type_Text_Subtitle_Stream = 0x92,
        }
    }
}

/*
 * Declares a file-kind enumeration and plain data holders with public fields and no behaviour.
 * Structs hold CPI entry values, transport stream and sequence information, and extent start
 * points; classes hold per-stream attributes and select entries, built on SelectStreamCodingType
 * and SelectEntry.
 */
using System.Collections.Generic;
using System;

namespace DBComp.dBparse
{
    enum FileType
        {
                /// <summary>
                /// Set to 0 explicitly; the members after it take 1 to 4 in declaration order, so
                /// reordering them changes their values.
                /// </summary>
                FileType_m2tsifo=0,
                FileType_seqifo,
                FileType_cpilist,
                FileType_cpi,
                FileType_extentStartPoint
        }

        struct IMFData_CPI
        {
                public byte byType;
                public UInt64 uiPTS;
                public UInt32 uiSize;
                public UInt32 uiStartSPN;
                public UInt32 uiEndSPN;
                public Boolean bIsAngleChangePoint;
                public Boolean sequenceEndCodeFlag;
                public Boolean beginningOfGopFlag;
                public byte compositionState;
        }
        struct IMFData_MSTSInfo
        {
                public UInt32 uiTSRecRate;
                public byte byNumSSQ;
                public UInt32 uiNumSourcePackets;
        }

        struct IMFData_SeqInfo
        {
                public UInt16 uiPCR_PID;
                public UInt32 uiSPN_STC_start;
                public UInt64 uiFirstSTC_base;
                public UInt16 uiFirstSTC_extension;
                public UInt64 uiLastSTC_base;
                public UInt16 uiLastSTC_extension;
                public UInt64 uiVideoStartPtm;
                public UInt64 uiVideoEndPtm;
        }

        /// <summary>
        /// Being a struct, a copy shares the same SPN_extent_start list with the original, and the
        /// list is null until assigned.
        /// </summary>
        struct IMFData_extentStartPoint
        {
                public List<UInt32> SPN_extent_start;
        }

        /// <summary>
        /// The stream attribute classes only add public fields to their base; string fields such as
        /// the language codes stay null until set.
        /// </summary>
        class StreamAttributeVideo : SelectStreamCodingType
        {
                public byte video_format;
                public byte frame_rate;
                public UInt32  reserved_for_future_use;
        }

        class StreamAttributeAudio : SelectStreamCodingType
        {
                public byte audio_presentation_type;
                public byte sampling_frequency;
                public String audio_language_code;
        }

        class StreamAttributePG : SelectStreamCodingType
        {
                public String PG_language_code;
                public byte   reserved_for_future_use;
        }

        class StreamAttributeIG : SelectStreamCodingType
        {
                public String IG_language_code;
                public byte   reserved_for_future_use;
        }

        class StreamAttributeTextST : SelectStreamCodingType
        {
                public byte   character_code;
                public string textST_language_code;
        }
        /// <summary>
        /// The three entry types differ in what they reference: type 1 a main clip stream PID, type
        /// 2 a SubPath, a SubClip entry and a subclip stream PID, type 3 a SubPath and a main clip
        /// stream PID.
        /// </summary>
        class SelectEntryType1 : SelectEntry
        {
            public UInt16     ref_to_stream_PID_of_mainClip;
            public UInt64     reserved_for_future_use;
        }

        class SelectEntryType2 : SelectEntry
        {
            public byte       ref_to_SubPath_id;
            public byte       ref_to_SubClip_entry_id;
            public UInt16     ref_to_stream_PID_of_subClip;
            public UInt32     reserved_for_future_use;

        }

        class SelectEntryType3 : SelectEntry
        {
            public byte       ref_to_SubPath_id;
            public UInt16     ref_to_stream_PID_of_mainClip;
            public UInt64     reserved_for_future_use;
        }


}

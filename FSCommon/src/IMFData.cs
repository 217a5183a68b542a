using System;

namespace FSCommon
{
    /// <summary>
    /// File type
    /// </summary>
    public enum FileType
    {
        // 0: M2TSIFO file info struct 
        FileType_m2tsifo = 0,
        // 1: SEQIFO  file info struct
        FileType_seqifo,
        // 2: CPILIST file info struct
        FileType_cpilist,
        // 3: CPI file info struct
        FileType_cpi,
        // 4: Alignment file info struct
        FileType_alignment
    }


    /// <summary>
    /// Each element of Alignment file.
    /// </summary>
    public struct IMFData_Alignment
    {
        // STC base value of the First frame of BodyList
        public UInt64 uiStartATC;
        // STC base value of the last frame of In-Mux BodyList
        public UInt64 uiEndATC;
    }

    /// <summary>
    /// Alignment Candidate
    /// </summary>
    public struct IMFData_AlignmentCandidate
    {
        /// <summary>
        /// Access unit index this candidate refers to.
        /// </summary>
        public UInt64 uiAuIndex;
        /// <summary>
        /// Start and end arrival times of the candidate range, held as 64-bit values like the
        /// IMFData_Alignment range.
        /// </summary>
        public UInt64 uiStartATC;
        public UInt64 uiEndATC;
        /// <summary>
        /// The two candidate flags are independent, so one candidate may be marked for both,
        /// either, or neither.
        /// </summary>
        public bool   bLongJumpCandidate;
        public bool bLayerBreakCandidate;
    }

    /// <summary>
    /// Each element of CPI list file.
    /// </summary>
    public struct IMFData_CPI
    {
        /// <summary>
        /// Type of cpi entry.
        /// AV_EP_MAP  (0x04)
        /// AV_TU_MAP  (0x01)
        /// HEVC_TU_MAP(0x03)
        /// </summary>
        public byte  byType;
        /// <summary>
        /// Presentation Time Stamp corresponding to this entry point.
        /// </summary>
        public UInt64  uiPTS;
        /// <summary>
        /// Size of one entry point in source packet.
        /// </summary>
        public uint  uiSize;
        /// <summary>
        /// Start source packet number in m2ts file.
        /// </summary>
        public uint uiStartSPN;
        /// <summary>
        /// End source packet number in m2ts file.
        /// </summary>
        public uint uiEndSPN;

        /// <summary>
        /// 1: this AU is ANGLE_CHANGE_POINT, otherwhere secondary video is different angles.
        /// </summary>
        public bool  bIsAngleChangePoint;
        /// <summary>
        /// 1: this AU is SEQUENCE_END for MMP layer.
        /// </summary>
        public bool  bIsSequenceEnd;
        /// <summary>
        /// 1: this AU is Start next Gop. This field is ignored for IB layer handling.
        /// </summary>
        public bool  bIsStartGop;
        // ref_to_video_composition_state[index][ref_to_stream_pid=0x1011][composition_state]
        //                                  specified by EP/TU Map CPI
        //     000   :  the 1st GOP point in In-mux stream.
        //     001   :  Other acquisition point
        //     010   :  default value
        //     other :  reserved
        public byte byCompositionState;
        /// <summary>
        /// Reserved
        /// </summary>
        public byte byReserved;
    }

    /// <summary>
    /// Each element of cpi list file.
    /// </summary>
    public struct IMFData_CPIList
    {
        // Corresponding to this file.
        public UInt16  uiPID;
        // stream_coding_type: 1 MPEG-2, 2 AVC-HD, 3 HEVC, etc.
        public byte  byStream_coding_type;
        // CPI filename Absolute fullpath.
        public string        pCPIFileName;
    }

    /// <summary>
    /// M2TS info file.
    /// </summary>
    public struct IMFData_MSTSInfo
    {
        // TS Recording Rate
        public UInt32 uiTSRecRate;
        // 1..5
        public byte byNumSSQ;
        // SSQ variable
        /// <summary>
        /// Number of source packets
        /// The total number of 192-byte source packets in the Base_Stream_file
        /// Index number of m2ts packets
        /// </summary>
        public UInt32 uiNumSourcePackets;
    }

    /// <summary>
    /// SEQ inFO file.
    /// </summary>
    public struct IMFData_SeqInfo
    {
        // ID of the TS packets that contain the PCR for the SSource sequence
        public ushort uiPCR_PID;
        /// <summary>
        /// Source packet number where this STC sequence starts. Packets are 192 bytes, so the byte
        /// offset in the m2ts file is SPN * 192; SPN 10 starts at byte 1920.
        /// </summary>
        public uint uiSPN_STC_start;

        /// <summary>
        /// The STC is split into a 33-bit 90 kHz base and a 27 MHz extension in the range 0..299.
        /// The full 27 MHz value is base * 300 + extension, so base 2 with extension 5 is 605.
        /// </summary>
        public ulong uiFirstSTC_base;
        /// <summary>
        /// Kept apart from the base so that the base stays comparable with 90 kHz PTS values; it
        /// must stay below 300.
        /// </summary>
        public ushort uiFirstSTC_extension;
        /// <summary>
        /// Same split as the first STC. Compare the pair as base * 300 + extension, not by base
        /// alone.
        /// </summary>
        public ulong uiLastSTC_base;
        public ushort uiLastSTC_extension;

        /// <summary>
        /// Start time stamp of video
        /// 0x42 byte of seqinfo file.
        /// </summary>
        public ulong     uiVideoStartPtm;
        /// <summary>
        /// End time stamp of video
        /// 0x4A byte of seqinfo file.
        /// </summary>
        public ulong     uiVideoEndPtm;
    }
}

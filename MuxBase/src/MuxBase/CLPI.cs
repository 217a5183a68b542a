/*
 * Plain data classes describe one clip for the mux. A CLPI root gathers the clip settings, STC
 * sequences that each list their elementary streams, and the program's streams with their coding
 * types. It also holds intermediate and output directories with buffer sizes, copy-control
 * descriptors, option flags and extension blocks. All fields are public and most reference fields
 * start null, so readers must check for missing parts. The only behavior is ESData.CompareTo,
 * which lets ESData arrays be sorted by PID parsed as an integer.
 */
using System;
using System.Collections.Generic;

namespace MuxBase
{
    public class CLPI
    {
        public string fileName;
        public ClipInfo clipInfo;
        /// <summary>
        /// One entry per STC sequence; each carries its own presentation start and end time and its
        /// own list of streams.
        /// </summary>
        public STCSequenceInfo[] stcSequenceInfo;
        public ProgramInfo programInfo;
        public M2TSDirectoryList m2tsDirList;
        public HdmvTsDescriptor tsDescriptor;
        public TpExtra_header tpExtraHeader;
        public MuxOptionFlags muxOption;
        public ExtensionData extensionData;

    }

    /// <summary>
    /// STCSequenceInfo
    /// </summary>
    public class STCSequenceInfo
    {
        public UInt16 Stc_Id;
        public UInt64 PresentationStartTime;
        public UInt64 PresentationEndTime;
        /// <summary>
        /// Because ESData implements IComparable, Array.Sort on this array orders entries by
        /// numeric PID, so "4352" lands after "4113".
        /// </summary>
        public ESData[] EsDataInfo;

    }

    /// <summary>
    /// ESData
    /// </summary>
    public class ESData : IComparable
    {
        /// <summary>
        /// Kept as a string; CompareTo parses it with Convert.ToInt32, so it compares as a decimal
        /// number, not as text ("900" sorts before "1000").
        /// </summary>
        public string Stream_PID;
        public UInt64 StreamPresentationStartTime;
        public string VES_InputFileName;
        public string MUI_InputFileName;
        public string OUI_InputFileName;
        public UInt32 ESData_RwBufferSize;

        /// <summary>
        /// ESDataクラスのDefault比較条件
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Int32 CompareTo(Object value)
        {
            try
            {
                // A non-ESData argument makes this cast throw, and the catch below turns that into
                // 0.
                ESData val = (ESData)value;

                // A null argument casts without error and compares equal to every entry.
                if (val == null)
                {
                    return 0;
                }
                else if (Convert.ToInt32(Stream_PID) > Convert.ToInt32(val.Stream_PID))
                {
                    // Example: "4352" against "4113" parses to 4352 > 4113, giving 1.
                    return 1;
                }
                else if (Convert.ToInt32(Stream_PID) < Convert.ToInt32(val.Stream_PID))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {

                // Any failure, such as a PID that is not a decimal number or exceeds Int32, makes
                // the pair compare equal instead of throwing to the sorter.
                return 0;
            }
        }
    }

    /// <summary>
    /// CodingInfo
    /// </summary>
    public class CodingInfo 
    { 

    }

    /// <summary>
    /// StreamCodingInfo
    /// </summary>
    public class StreamCodingInfo
    {
        public StreamCodingType Type;
        public CodingInfo pInfo;
    
    }

    /// <summary>
    /// StreamsInPS
    /// </summary>
    public class StreamsInPS
    {
        public string StreamPID;
        public StreamCodingInfo StreamCodingInfo;

    }

    /// <summary>
    /// ProgramInfo
    /// </summary>
    public class ProgramInfo
    {
        public StreamsInPS[] StreamInfo;
    }

    /// <summary>
    /// M2TSDirectoryList
    /// </summary>
    public class M2TSDirectoryList
    {
        public String TS_Intermediatefile_dir;
        public UInt32 TS_Intermediatefile_RwBufferSize;
        public String TS_M2TS_output_dir;
        public UInt32 TS_M2TS_output_RwBufferSize;
    }


    /// <summary>
    /// ClipInformation
    /// </summary>
    public class ClipInfo
    {
        /// <summary>
        /// A new ClipInfo holds 0 here, which matches no named MuxAppType member, until it is
        /// assigned.
        /// </summary>
        public MuxAppType ApplicationType;
        public UInt32 TSRecordingRate;
    }

    public class TpExtra_header
    {
        public Byte copy_permission_indicator;
    }


    public class HdmvTsDescriptor
    {
        public BDSystemUseDescriptor systemUseDescriptor = null;
        public HdmvCopyControlDescriptor copyControlDescrptor = null;
    }

    /// <summary>
    /// MuxOption
    /// </summary>
    [Serializable]
    public class MuxOptionFlags
    {
        /// <summary>
        /// Unassigned flags hold 0, which is FLAG_PARAM.DEFAULT, so a fresh MuxOptionFlags reads as
        /// default for every option.
        /// </summary>
        public FLAG_PARAM MO_RecommendIGPTS;
        public FLAG_PARAM MO_VideoPrecedeIGPGAtStart;
        public FLAG_PARAM MO_VideoPrecedeIGPGAtAll;
        public FLAG_PARAM MO_SameAngleExtentSize;
        public FLAG_PARAM MO_LocatedOnLocalStorage;
    }


    public class ExtensionData
    {
        /// <summary>
        /// Both lists start null rather than empty, so readers test for null before iterating.
        /// </summary>
        public List<Ext_data_entries> ext_data_entries = null;
        public List<data_block> data_block = null; 
    }


    public class Ext_data_entries
    {
        public UInt32 ID1;
        public UInt32 ID2;
    }

    public class data_block
    {
        public ProgramInfo_SS ProgramInfo_SS = null;
    }

    public class ProgramInfo_SS
    {
        public List<StreamsInPS> StreamInfo = null;
    }

    [Serializable]
    public class private_data_byte1
    {
        public Byte Reserved;
        public Byte RetentionMoveMode;
        public Byte RetentionState;
        public Byte EPN;
        public Byte CCI;
    }

    [Serializable]
    public class private_data_byte2
    {
        public Byte Reserved2;
        public Byte ImageConstraintToken;
        public Byte APS;
    }

    [Serializable]
    public class HdmvCopyControlDescriptor
    {
        public private_data_byte1 privateDataByte1 = null;
        public private_data_byte2 privateDataByte2 = null;
    }

    [Serializable]
    public class BDSystemUseDescriptor
    {
        public Byte[] PrivateDataBytes = null;
    }
}

/*
 * Declares the clip description model and reads it from the control XML, topping it up from
 * intermediate files. Parse fills a DBData by reflection and resolves the clip's intermediate
 * directory through CwdxParse. It gives each optional block a two-bit flag from given, so only
 * items absent from the XML are replaced. Parse_IMF_M2TS keeps its reader and result in fields,
 * and the EP map step reads that result, so clip info must be completed first. Structs in the
 * model are held by value and changed through ref; classes are shared references changed in place.
 */
using System;
using System.Collections;

namespace DBComp.dBparse
{
    class CParseClipDescriptor : CParseBase
    {
        /*
         * struct ClipInfo
         * struct SequenceInfo
         * class CodingInfo_video
         * class CodingInfo_audio
         * class CodingInfo_PGIG
         * class CodingInfo_textST
         * struct StreamCodingInfo
         * class Stream_in_ps
         * class Program_sequence
         * struct ProgramInfo
         * class STC_sequence
         * class ATC_sequence
         * struct CPI
         * class CPI_data
         * struct ClipMark
         * class Font_file_data
         * class Application_type_textST
         * class ATC_delta_entry
         * class ATC_delta_info
         * struct DBData
         * struct ISRC
         * struct TS_type_info_block
         */

        public struct ClipInfo
        {
            public uint length;
            public ushort reserved_for_future_use_1;
            public byte clip_stream_type;
            public byte application_type;
            public uint reserved_for_future_use_2;
            public bool is_ATC_delta;
            /// <summary>
            /// Replaced from the clip's M2TS intermediate data when the XML lacks it, as is
            /// number_of_source_packets.
            /// </summary>
            public uint TS_recording_rate;
            public uint number_of_source_packets;
            public byte[] reserved_for_future_use_3;

            public TS_type_info_block TS_type_info_block;
            public ATC_delta_info atc_delta_info;
            public Application_type_textST application_type_textST;
        }
        public struct SequenceInfo
        {
            public uint length;
            public byte reserved_for_word_align;
            public byte number_of_ATC_sequences;

            /// <summary>
            /// Holds ATC_sequence objects; Parse pairs entry i with the i-th node under
            /// sequenceInfo/loop_ATC_sequence, so list and XML order must match.
            /// </summary>
            public ArrayList loop_ATC_sequence;
        }
        public class CodingInfo_video
        {
            public byte video_format;
            public byte frame_rate;
            public byte aspect_ratio;
            public byte reserved_for_future_use_1;
            public bool cc_flag;
            public uint reserved_for_future_use_2;
            public ISRC isrc;
            public uint reserved_for_future_use_3;
        }
        public class CodingInfo_audio
        {
            public byte audio_presentation_type;
            public byte sampling_frequency;
            public string audio_language_code;
            public ISRC isrc;
            public uint reserved_for_future_use;
        }
        public class CodingInfo_PGIG
        {
            public string language_code;
            public byte reserved_for_future_use_1;
            public ISRC isrc;
            public uint reserved_for_future_use_2;
        }
        public class CodingInfo_textST
        {
            public byte character_code;
            public string textST_language_code;
            public ISRC isrc;
            public uint reserved_for_future_use;
        }
        /// <summary>
        /// The five coding-info members are classes, so any left unfilled stay null; pPG and pIG
        /// share the CodingInfo_PGIG type.
        /// </summary>
        public struct StreamCodingInfo
        {
            public byte length;
            public byte stream_coding_type;
            public CodingInfo_video pVideo;
            public CodingInfo_audio pAudio;
            public CodingInfo_PGIG pPG;
            public CodingInfo_PGIG pIG;
            public CodingInfo_textST pTextST;
        }
        public class Stream_in_ps
        {
            public ushort stream_PID;
            public StreamCodingInfo streamCodingInfo;
        }
        public class Program_sequence
        {
            public uint SPN_program_sequence_start;
            public ushort program_map_PID;
            public byte number_of_streams_in_ps;
            public byte reserved_for_future_use;

            /// <summary>
            /// Holds Stream_in_ps objects.
            /// </summary>
            public ArrayList loop_stream_in_ps;
        }
        public struct ProgramInfo
        {
            public uint length;
            public byte reserved_for_word_align;
            public byte number_of_program_sequences;

            public ArrayList loop_program_sequences;
        }
        /// <summary>
        /// A class, so getOptional_STC_sequence updates the list entry in place without ref.
        /// </summary>
        public class STC_sequence
        {
            /// <summary>
            /// PCR_PID and SPN_STC_start are replaced from the sequence intermediate file when the
            /// XML lacks them.
            /// </summary>
            public ushort PCR_PID;
            public uint SPN_STC_start;
            public uint presentation_start_time;
            public uint presentation_end_time;
        }
        public class ATC_sequence
        {
            public uint SPN_ATC_start;
            public byte number_of_STC_sequences;
            /// <summary>
            /// STC id of the first entry in loop_STC_sequence; entry j uses offset_STC_id + j, so
            /// offset 2 and j = 1 read the file for id 3.
            /// </summary>
            public byte offset_STC_id;

            /// <summary>
            /// Entries are paired by index with nodes under this sequence's loop_STC_sequence.
            /// </summary>
            public ArrayList loop_STC_sequence;
        }
        public struct CPI //EP_map
        {
            public uint length;

            public CPI_data cpi_data;
        }
        /// <summary>
        /// A class, so Parse can assign ep_map through a local copy of the reference and the stored
        /// DBData sees the change.
        /// </summary>
        public class CPI_data
        {
            public ushort reserved_for_word_align;
            public byte CPI_type;

            //if(CPI_type==1) ep_map
            public CCreateEPMap.EP_map ep_map;
        }
        public struct ClipMark
        {
	        public uint length;
        }
        public class Font_file_data
        {
	        public string font_file_name;
            public byte reserved_for_future_use;
        }
        public class Application_type_textST
        {
	        public byte reserved_for_future_use;
            public byte number_of_font_files;
            /// <summary>
            /// Holds Font_file_data objects.
            /// </summary>
            public ArrayList loop_font_file_name;
        }
        public class ATC_delta_entry
        {
            public uint ATC_delta;
            public string following_Clip_Information_file_name;
            public string clip_codec_identifier;
            public byte reserved_for_future_use;
        }
        public class ATC_delta_info
        {
            public byte reserved_for_future_use;
            public byte number_of_ATC_delta_entries;

            /// <summary>
            /// Holds ATC_delta_entry objects.
            /// </summary>
            public ArrayList loop_ATC_delta_entries;

            public long presentation_end_time_27MHz;
        }
        /// <summary>
        /// Laid out as header fields, five blocks each followed by a padding-word list, then the
        /// extension and a final padding list.
        /// </summary>
        public struct DBData
        {
            public string       type_indicator;
            public string       version_number;
            public uint sequenceInfo_start_address;
            public uint programInfo_start_address;
            public uint CPI_start_address;
            public uint clipMark_start_address;
            public uint extensionData_start_address;
            public byte[] reserved_for_future_use;

            public ClipInfo clipInfo;
            public ArrayList loop_Padding_word_1;

            //block2
            public SequenceInfo sequenceInfo;
            public ArrayList loop_Padding_word_2;

            //block3
            public ProgramInfo programInfo;
            public ArrayList loop_Padding_word_3;

            //block4
            public CPI cpi;
            public ArrayList loop_Padding_word_4;

            //block5
            public ClipMark clipMark;
            public ArrayList loop_Padding_word_5; 

            //extension
            public CExtensionData pExtension_data;
            public ArrayList loop_Padding_word_6;		
        };
        public struct ISRC
        {
	        public string country_code;
	        public string copyright_holder;
	        public string recording_year;
	        public string recording_number;
        };
        public struct TS_type_info_block
        {
            public ushort length;
            public byte validity_flags;
            public byte[] format_identifier;
            public byte[] network_information;
            public byte[] stream_format_name;
        };

        //*******parse part*********
        private CwdxParse cwdx;
        /// <summary>
        /// Filled by Parse and handed out by reference through GetDBData.
        /// </summary>
        private DBData m_DBData;

        /// <summary>
        /// Set by Parse from the clip lookup; Parse_IMF_M2TS compares its argument with it to
        /// choose the cached path.
        /// </summary>
        private String m_pIMFDir;
        /// <summary>
        /// Created on first use and kept, so a later Parse on the same instance reuses the data
        /// read the first time.
        /// </summary>
        private CIMF_m2ts m_pIMF_m2ts;
        private IMFData_SeqInfo m_mySeqIfo;
        private bool m_bIsGetMySeqIfo;
        /// <summary>
        /// Filled by getOptional_ClipInfo and read again for byNumSSQ when the EP map is built.
        /// </summary>
        private IMFData_MSTSInfo m_myM2TSIfoData;

        //********function start******

        public CParseClipDescriptor(CwdxParse pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pBase, pED, pWD)
	    {
            try
            {
                cwdx = pBase;
            }
            catch
            {
                base.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Method:Parse
        /// Reads the clip description under the current node (attribute "name" = clip name).
        /// TS_recording_rate, number_of_source_packets, PCR_PID and SPN_STC_start left out of the
        /// XML are taken from the clip's IMF files; a CPI of type 1 without ep_map gets the EP map
        /// built from them.
        /// </summary>
        public override void Parse()
        {
            // fill_Object takes an object, so the struct is boxed first; the filled values live in
            // the box and are copied out by the unboxing cast.
            object data = new DBData();
            fill_Object(m_pCurrNode, data, typeof(CParseClipDescriptor));
            m_DBData = (DBData)data;

            int iDummy = 0;
            m_pXMLItem.GetAttributeValue(m_pCurrNode, "name", ref iDummy);
            string clipName = m_pXMLItem.GetString();
            // A null result from the argument-less lookup is reported as a call-order error naming
            // SetDbInformation_SeenFromClip.
            if (cwdx.GetDbInformation_SeenFromClip() == null)
            {
                ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_INVALID_API_CALLORDER, "SetDbInformation_SeenFromClip");
            }
            MuxBase.DbInformation_SeenFromClip pClip = cwdx.GetDbInformation_SeenFromClip(clipName);
            if (pClip == null)
            {
                // An unknown clip name is reported with that name.
                ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_SN_E_CTRL_XML_NOT_FOUND_CLIP_FILENAME, clipName);
            }
            m_pIMFDir = pClip.Intermediatefile_dir;

            // Bit 1 keeps the XML's TS_recording_rate and bit 2 its number_of_source_packets; the
            // call also loads m_myM2TSIfoData, which the EP map step reads.
            getOptional_ClipInfo(ref m_DBData.clipInfo, given(m_pCurrNode, "clipInfo/TS_recording_rate", "clipInfo/number_of_source_packets"));
            System.Xml.XmlNodeList atcNodes = m_pCurrNode.SelectNodes("sequenceInfo/loop_ATC_sequence/*");
            // The model list and the XML node list are indexed together and must have the same
            // order and length.
            for (int i = 0; i < m_DBData.sequenceInfo.loop_ATC_sequence.Count; i++)
            {
                ATC_sequence atc = (ATC_sequence)m_DBData.sequenceInfo.loop_ATC_sequence[i];
                System.Xml.XmlNodeList stcNodes = atcNodes[i].SelectNodes("loop_STC_sequence/*");
                for (int j = 0; j < atc.loop_STC_sequence.Count; j++)
                {
                    // The byte cast wraps, so an offset of 250 with j = 10 gives STC id 4.
                    getOptional_STC_sequence((byte)(atc.offset_STC_id + j), (STC_sequence)atc.loop_STC_sequence[j], given(stcNodes[j], "PCR_PID", "SPN_STC_start"));
                }
            }

            CPI_data cpiData = m_DBData.cpi.cpi_data;
            // Skipped when the XML supplied an ep_map or the CPI is of another type.
            if (cpiData != null && cpiData.CPI_type == 1 && cpiData.ep_map == null)
            {
                // Without mark lists, null is passed as the clip's mark list.
                ClipHashtable marks = cwdx.GetPL_MarkLists();
                cpiData.ep_map = new CCreateEPMap.EP_map();
                // The last argument is true when the clip has a pair clip.
                new CCreateEPMap(m_pIMFDir, m_myM2TSIfoData.byNumSSQ, m_DBData.clipInfo.application_type, clipName, WngDelegate,
                    marks != null ? marks.GetMarkList(clipName) : null, pClip, pClip.PairClip != null).Create(cpiData.ep_map);
            }
        }

        /// <summary>Flag bits 1 and 2 for the two optional items present under pNode.</summary>
        private static byte given(System.Xml.XmlNode pNode, string pItem1, string pItem2)
        {
            // Only pItem1 present gives 1, both give 3, neither gives 0, which lets the callers
            // replace both items.
            return (byte)((pNode.SelectSingleNode(pItem1) != null ? 1 : 0) | (pNode.SelectSingleNode(pItem2) != null ? 2 : 0));
        }

        /// <summary>
        /// Returns a reference to the field, so changes made through it persist in this parser.
        /// </summary>
        public ref DBData GetDBData()
        {
            return ref m_DBData;
        }

        /// <summary>
        /// Takes ClipInfo by ref because it is a struct; a copy would drop the assignments.
        /// </summary>
        private void getOptional_ClipInfo(ref ClipInfo pData, byte byOptItemFlg)
        {
            Parse_IMF_M2TS(m_pIMFDir, ref m_myM2TSIfoData);

            // A clear bit means the XML lacked the item, so the intermediate value is used.
            if ((byOptItemFlg&1)==0)
                pData.TS_recording_rate = m_myM2TSIfoData.uiTSRecRate;
	        if ((byOptItemFlg&2)==0)
                pData.number_of_source_packets = m_myM2TSIfoData.uiNumSourcePackets;
        }
        private void getOptional_STC_sequence(byte bySTC_id, STC_sequence pData, byte byOptItemFlg)
        {
            IMFData_SeqInfo myIMFSequenceDataInfo = new IMFData_SeqInfo();

            // A fresh sequence reader is opened for each STC id.
            Parse_IMF_Sequence(m_pIMFDir, bySTC_id, ref myIMFSequenceDataInfo);

            if ((byOptItemFlg&1)==0)
                pData.PCR_PID = myIMFSequenceDataInfo.uiPCR_PID;
	        if ((byOptItemFlg&2)==0)
                pData.SPN_STC_start = myIMFSequenceDataInfo.uiSPN_STC_start;
        }
        /// <summary>
        /// When pIMFDir equals m_pIMFDir, the cached reader and data are used, created on the first
        /// call. Otherwise a temporary reader reads straight into pData and is disposed. From
        /// getOptional_ClipInfo, pData is m_myM2TSIfoData itself, so the copy below assigns it to
        /// itself.
        /// </summary>
        private void Parse_IMF_M2TS(String pIMFDir, ref IMFData_MSTSInfo pData)
        {
            if (String.Equals(m_pIMFDir, pIMFDir) == true)
            {
                if (m_pIMF_m2ts == null)
                {
                    m_pIMF_m2ts = new CIMF_m2ts(pIMFDir);
                    m_pIMF_m2ts.ReadData(ref m_myM2TSIfoData);
                }
                pData = m_myM2TSIfoData;
            }
            else
            {
                CIMF_m2ts pIMF_m2ts = new CIMF_m2ts(pIMFDir);
                pIMF_m2ts.ReadData(ref pData);

                if (pIMF_m2ts != null)
                    pIMF_m2ts.Dispose();
            }

        }
        /// <summary>
        /// Reads one STC sequence's data; the reader is closed and disposed after each call and
        /// nothing is kept.
        /// </summary>
        private void Parse_IMF_Sequence(String pIMFDir, byte bySTC_id, ref IMFData_SeqInfo pData)
        {
            CIMF_sequence pIMF_sequence = new CIMF_sequence(pIMFDir, bySTC_id);
            pIMF_sequence.ReadData(ref pData);
            pIMF_sequence.Close();

            if (pIMF_sequence != null)
                pIMF_sequence.Dispose();
        }
        /// <summary>
        /// Suppresses finalization; the class holds nothing else to release.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);

        }
    }
}

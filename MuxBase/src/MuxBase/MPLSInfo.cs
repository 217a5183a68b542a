/*
 * Plain data classes describe one playlist for the mux: MPLSInfo holds the output file name, a
 * PlayListInfo with its play items and sub paths, an extension tree and the playlist marks.
 * PlayItemInfo, MultiAngleEntry and SubPlayItemInfo have constructors that set explicit starting
 * values; the other classes rely on field defaults, and their lists start null. The extension tree
 * nests PL_data_block down through SubPathEntriesExtension, SubPath_extension, SubPath and
 * SubPlayItem to multi_clip_entries and subClip_entry. Alongside it, STN_table_SS lists
 * dependent-view video stream references.
 */
using System;
using System.Collections.Generic;

namespace MuxBase
{
    /// <summary>
    /// MPLSInfo
    /// </summary>
    public class MPLSInfo
    {
        public string FileName;             // mpls出力場所
        public PlayListInfo PlayList;       // PlayList()
        public PL_ExtensionData Extension;  // ExtensionData()
        /// <summary>
        /// Marks sit at MPLSInfo level, beside the PlayList rather than inside it.
        /// </summary>
        public PL_MarkInfo[] PlayListMark;  // PlayListMark

    }

    /// <summary>
    /// PlayListInfo
    /// </summary>
    public class PlayListInfo
    {
        public PlayItemInfo[] PlayItems;   // PlayItem()リスト
        public SubPathInfo[] SubPaths;    // Subpath()リスト
    }

    /// <summary>
    /// PL_MarkInfo
    /// </summary>
    public class PL_MarkInfo
    {
        public byte mark_type;              // mark_type
        public UInt16 ref_to_PlayItem_id;   // ref_to_PlayItem_id
        /// <summary>
        /// A 32-bit time stamp, while the IN times of play items and sub play items are 64-bit.
        /// </summary>
        public UInt32 mark_time_stamp;      // mark_time_stamp
        public UInt16 entry_ES_PID;         // entry_ES_PID
    }


    public class PlayItemInfo
    {
        public string ClipInfoFileName;                    // clipinfoファイル名
        public UInt64 InTime;                              // INTIME
        /// <summary>
        /// Starts false while multiAngleEntry starts null; nothing in this class links the flag to
        /// whether the entry is present.
        /// </summary>
        public bool IsMultiAngle;
        public MuxConnectionMode SeamlessConnection;       // seamless_connection
        public MultiAngleEntry multiAngleEntry = null;

        /// <summary>
        /// MuxConnectionMode has no member with value 0, so without this assignment a new item
        /// would hold 0; here it starts as NON_SEAMLESS_CONNECTION (0x01).
        /// </summary>
        public PlayItemInfo()
        {
            IsMultiAngle = false;
            SeamlessConnection = MuxConnectionMode.NON_SEAMLESS_CONNECTION;
            InTime = 0;
        }

    }


    public class MultiAngleEntry
    {
        /// <summary>
        /// Starts null; it holds one clip info file name per angle.
        /// </summary>
        public string[] AngleClipInfoFileNames;    // multi angle各angleのclipinfoファイル名
        public bool IsSeamlessMultiAngle;          // seamless_multi_angle
        public bool IsDifferentAudio;              // different_audio
        public bool IsDifferentSecondaryVideo;     // different_sec_video

        public MultiAngleEntry()
        {
            AngleClipInfoFileNames = null;
            IsSeamlessMultiAngle = false;
            IsDifferentAudio = false;
            IsDifferentSecondaryVideo = false;
        }
    }


    /// <summary>
    /// SubPathInfo
    /// </summary>
    public class SubPathInfo
    {
        public byte SubPathType;            // sub_path_type
        public SubPlayItemInfo[] SubPlayItems;   // SubPlayItem()リスト
    }

    public class SubPlayItemInfo
    {
        /// <summary>
        /// Both a single name and a name array exist; the constructor sets this flag false and both
        /// names null.
        /// </summary>
        public bool IsMultiClipEntries;     // is_multi_Clip_entries
        public string ClipInfoFileName;     // clipinfoファイル名
        public string[] MultiClipInfoFileNames;    // ファイル名配列
        /// <summary>
        /// Not set by the constructor, so a new SubPlayItemInfo holds 0 here, which matches no
        /// named MuxConnectionMode member.
        /// </summary>
        public MuxConnectionMode SpConnectionCondition;     // sp_connection_condition
        public UInt64 InTime;                // IN_TIME

        public SubPlayItemInfo()
        {
            IsMultiClipEntries = false;
            ClipInfoFileName = null;
            MultiClipInfoFileNames = null;
            InTime = 0;
        }
    }

    public class PL_ExtensionData
    {
        /// <summary>
        /// Starts null rather than empty, as do the other lists in this extension tree.
        /// </summary>
        public List<PL_data_block> data_block = null;
    }

    public class PL_data_block
    {
        public STN_table_SS STN_table_SS = null;
        public SubPathEntriesExtension SubPathEntriesExtension = null;
    }

    public class Dependent_view_video_stream
    {
        /// <summary>
        /// Each reference is a byte, so it can hold ids 0 to 255 only.
        /// </summary>
        public byte ref_to_SubPath_id;          // ref_to_SubPath_id
        public byte ref_to_SubClip_entry_id;    // ref_to_SubClip_entry_id
        public byte ref_to_stream_PID_of_subClip;    // ref_to_stream_PID_of_subClip
    }

    public class STN_table_SS
    {
        public List<Dependent_view_video_stream> DepVideoStream = null;
    }

    public class SubPathEntriesExtension
    {
        /// <summary>
        /// An Int16 count kept apart from the list below; nothing here keeps it equal to
        /// SubPath_extension.Count.
        /// </summary>
        public Int16 number_of_SubPath_extensions;  // number_of_SubPath_extensions
        public List<SubPath_extension> SubPath_extension = null;
    }

    public class SubPath_extension
    {
        public byte SubPath_type;           // SubPath_type
        public SubPath SubPath;
    }

    public class SubPath
    {
        public bool is_repeat_SubPath;          // is_repeat_SubPath
        /// <summary>
        /// A byte count, 0 to 255, stored separately from the SubPlayItem list and not checked
        /// against its Count.
        /// </summary>
        public byte number_of_SubPlayItems;     // number_of_SubPlayItems
        public  List<SubPlayItem> SubPlayItem = null;
    }

    public class SubPlayItem
    {
        public string Clip_Information_file_name;       // Clip_Information_file_name
        public string Clip_codec_identifier;            // Clip_codec_identifier
        public MuxConnectionMode sp_connection_condition;     // sp_connection_condition
        public bool is_multi_Clip_entries;           // is_multi_Clip_entries
        public byte ref_to_STC_id;                   // ref_to_STC_id
        /// <summary>
        /// IN and OUT times are both 64-bit; no ordering between them is enforced here.
        /// </summary>
        public UInt64 SubPlayItem_IN_time;            // SubPlayItem_IN_time
        public UInt64 SubPlayItem_OUT_time;           // SubPlayItem_OUT_time
        public UInt16 sync_PlayItem_id;                 // sync_PlayItem_id
        public UInt64 sync_start_PTS_of_PlayItem;     // sync_start_PTS_of_PlayItem
        public multi_clip_entries multi_clip_entries = null;
    }

    public class multi_clip_entries
    {
        /// <summary>
        /// Same pattern: a byte count beside a list that starts null.
        /// </summary>
        public byte number_of_Clip_entries;                 // number_of_Clip_entries
        public List<subClip_entry> subClip_entry = null;
    }

    public class subClip_entry
    {
        public string Clip_Information_file_name;       // Clip_Information_file_name
        public string Clip_codec_identifier;            // Clip_codec_identifier
        public byte ref_to_STC_id;                      // ref_to_STC_id
    }
}

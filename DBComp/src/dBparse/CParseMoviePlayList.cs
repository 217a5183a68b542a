/*
 * Declares the movie playlist model and fills it from the control XML. Parse boxes a new DBData,
 * lets fill_Object populate it from the current node, and keeps the unboxed copy, which GetDBData
 * returns by reference. The model nests app info, a playlist of play items and sub-paths, the mark
 * list and an extension, each followed by a padding-word list. Repeated items sit in typed arrays
 * next to count fields, while padding words stay in ArrayList. Structs such as UO_mask_table and
 * STN_table are stored by value inside their owners; class members stay null until filled.
 */
using System;
using System.Collections;

namespace DBComp.dBparse
{
    class CParseMoviePlayList : CParseBase
    {
        /*
         * struct UO_mask_table
         * class AppInfoPlayList
         * class Stream_attribute_video
         * class Stream_attribute_audio
         * class Stream_attribute_PG
         * class Stream_attribute_textST
         * class Stream_attribute_IG
         * struct Stream_attributes
         * struct Stream_entry
         * class Stream
         * struct comb_info_Secondary_video_Secondary_audio
         * struct comb_info_Secondary_video_PiP_PG_textST
         * class Secondary_Video_Stream : Stream
         * struct comb_info_Secondary_audio_Primary_audio
         * class Secondary_Audio_Stream : Stream
         * struct STN_table
         * class Clip_entry
         * class PlayItem_Multi_clip_entries
         * class PlayItem
         * class SubPlayItem_Multi_clip_entries
         * class SubPlayItem
         * class SubPath
         * class PlayList (+)
         * class PL_Mark (+)
         * class PlayListMark
         * struct DBData
         */

        public struct UO_mask_table
        {
	        /// <summary>
	        /// Thirty-four boolean masks are followed by a 64-bit reserved field; as a struct, each
	        /// AppInfoPlayList and PlayItem holds its own copy.
	        /// </summary>
	        public bool reserved_for_menu_call_mask;	
	        public bool reserved_for_title_search_mask;	
	        public bool chapter_search_mask;	
	        public bool time_search_mask;	
	        public bool skip_to_next_point_mask;	
	        public bool skip_back_to_previous_point_mask;	
	        public bool reserved_for_play_FirstPlay_mask;	
	        public bool stop_mask;	
	        public bool pause_on_mask;
	        public bool reserved_for_pause_off_mask;	
	        public bool still_off_mask;	
	        public bool forward_play_mask;	
	        public bool backward_play_mask;	
	        public bool resume_mask;	
	        public bool move_up_selected_button_mask;	
	        public bool move_down_selected_button_mask;	
	        public bool move_left_selected_button_mask;	
	        public bool move_right_selected_button_mask;	
	        public bool select_button_mask;	
	        public bool activate_button_mask;	
	        public bool select_button_and_activate_mask; 	
	        public bool primary_audio_stream_number_change_mask; 	
	        public bool reserved_for_PG_textST_change_mask; 	
	        public bool angle_number_change_mask;	
	        public bool popup_on_mask;	
	        public bool popup_off_mask;	
	        public bool PG_textST_enable_disable_mask; 	
	        public bool PG_textST_stream_number_change_mask; 	
	        public bool secondary_video_enable_disable_mask;
	        public bool secondary_video_stream_number_change_mask;
	        public bool secondary_audio_enable_disable_mask;
	        public bool secondary_audio_stream_number_change_mask;
	        public bool reserved_for_PiP_PG_textST_enable_disable_mask;
	        public bool PiP_PG_textST_stream_number_change_mask;
	        public UInt64 reserved_for_future_use;
        }
        /// <summary>
        /// A class, so DBData holds a reference that is null until filled.
        /// </summary>
        public class AppInfoPlayList
        {
	        public UInt32 length;
            public byte reserved_for_future_use_1;
            public byte playList_playback_type;
	        public UInt16 sel_playback_count;
	        public UInt16 sel_reserved_for_future_use;
	        public UO_mask_table uo_mask_table;
            /// <summary>
            /// The four flags are kept apart from the 16-bit reserved field that follows.
            /// </summary>
            public bool playList_random_access_flag;
            public bool audio_mix_app_flag;
            public bool lossless_may_bypass_mixer_flag;
            public bool MVC_Base_view_R_flag;
            public UInt16 reserved_for_future_use_2;
        }

        /// <summary>
        /// Each Stream_attribute_* class is referenced from one member of Stream_attributes.
        /// </summary>
        public class Stream_attribute_video
        {
            public byte video_format;
            public byte frame_rate;
            public UInt32 reserved_for_future_use;
        }
        public class Stream_attribute_audio
        {
	        public byte audio_presentation_type;
	        public byte sampling_frequency;
            public string audio_language_code;
        }
        public class Stream_attribute_PG
        {
            public string PG_language_code;
            public byte reserved_for_future_use;
        }
        public class Stream_attribute_textST
        {
	        public byte character_code;
	        public string textST_language_code;
        }
        public class Stream_attribute_IG
        {
            public string IG_language_code;
            public byte reserved_for_future_use;
        }
        /// <summary>
        /// The five attribute members are references; any left unfilled stay null, and nothing here
        /// ties them to stream_coding_type.
        /// </summary>
        public struct Stream_attributes
        {
            public byte length;
            public byte stream_coding_type;

            public Stream_attribute_video pVideo;
            public Stream_attribute_audio pAudio;
            public Stream_attribute_PG pPG;
            public Stream_attribute_textST pTextST;
            public Stream_attribute_IG pIG;
        }
        /// <summary>
        /// Every type's field group is always present in the value, whichever type is set.
        /// </summary>
        public struct Stream_entry
        {
            public byte length;
            public byte type;
	        //if(type==1)
	        public UInt16	sel_1_ref_to_stream_PID_of_mainClip;
            public UInt64	sel_1_reserved_for_future_use;
	        //else if(type==2)
	        public byte	sel_2_ref_to_SubPath_id;
	        public byte	sel_2_ref_to_SubClip_entry_id;
	        public UInt16	sel_2_ref_to_stream_PID_of_subClip;
	        public UInt32	sel_2_reserved_for_future_use;
	        //else if(type==3 || type==4)
	        public byte	sel_3_ref_to_SubPath_id;
	        public UInt16	sel_3_ref_to_stream_PID_of_mainClip;
            public UInt64 sel_3_reserved_for_future_use;
        }
        /// <summary>
        /// A class and the base of Secondary_Video_Stream and Secondary_Audio_Stream, which add
        /// combination info after the entry and attributes.
        /// </summary>
        public class Stream
        {
	        public Stream_entry stream_entry;
	        public Stream_attributes stream_attributes;	
        }
        /// <summary>
        /// The count byte is kept apart from the array; nothing here keeps them in step.
        /// </summary>
        public struct comb_info_Secondary_video_Secondary_audio
        {
            public byte number_of_secondary_audio_ref_entries;
            public byte reserved_for_word_align;
            public byte[] secondary_audio_id_ref; //[number_of_secondary_audio_ref_entries]
        }
        public struct comb_info_Secondary_video_PiP_PG_textST
        {
            public byte number_of_PiP_PG_textST_ref_entries;
            public byte reserved_for_word_align;
            public byte[] PiP_PG_textST_id_ref; //[number_of_PiP_PG_textST_ref_entries];	
        }
        /// <summary>
        /// Both combination structs are embedded by value, but their arrays stay null until filled.
        /// </summary>
        public class Secondary_Video_Stream : Stream
        {
	        public byte reserved_for_word_align;
            public comb_info_Secondary_video_Secondary_audio comb_secondary_audio;	
            public comb_info_Secondary_video_PiP_PG_textST comb_PiP_PG_textST;
        }
        /// <summary>
        /// Same count-and-array shape as the secondary video combinations.
        /// </summary>
        public struct comb_info_Secondary_audio_Primary_audio
        {
            public byte number_of_primary_audio_ref_entries;
            public byte reserved_for_word_align;
            public byte[] primary_audio_id_ref; //[number_of_primary_audio_ref_entries];
        }
        public class Secondary_Audio_Stream : Stream
        {
            public comb_info_Secondary_audio_Primary_audio comb_primary_audio;
        }
        /// <summary>
        /// Seven count bytes and six stream arrays are kept separately; the arrays are null until
        /// filled.
        /// </summary>
        public struct STN_table
        {
            public UInt16 length;
	        public UInt16 reserved_for_future_use_1;

	        public byte number_of_primary_video_stream_entries;
	        public byte number_of_primary_audio_stream_entries;
	        public byte number_of_PG_textST_stream_entries;
	        public byte number_of_IG_stream_entries;
	        public byte number_of_secondary_audio_stream_entries;
	        public byte number_of_secondary_video_stream_entries;
	        public byte number_of_PiP_PG_textST_stream_entries_plus;
	        public UInt64	reserved_for_future_use_2;	
	
	        public Stream[]    loop_primary_video_stream;
	        public Stream[]    loop_primary_audio_stream;
	        public Stream[]    loop_PG_textST_stream;
	        public Stream[]    loop_IG_stream;
	        /// <summary>
	        /// Typed as the derived classes, so their combination info is reached without casts.
	        /// </summary>
	        public Secondary_Audio_Stream[] loop_secondary_audio_stream;           
	        public Secondary_Video_Stream[] loop_secondary_video_stream;
        }
        /// <summary>
        /// Shared by PlayItem angle lists and SubPlayItem clip lists.
        /// </summary>
        public class Clip_entry
        {
            public string clip_Information_file_name;
            public string clip_codec_identifier;
            public byte ref_to_STC_id;
        }
        /// <summary>
        /// Holds extra angles as Clip_entry objects, with number_of_angles kept as a separate
        /// field.
        /// </summary>
        public class PlayItem_Multi_clip_entries
        {
            public byte number_of_angles;
            public byte reserved_for_future_use;
            public bool is_different_audios;
            public bool is_seamless_angle_change;

            /// <summary>
            /// Array length and number_of_angles are separate fields.
            /// </summary>
            public Clip_entry[] loop_Angle;
        }
        /// <summary>
        /// Names its own clip and STC id directly; more clips can hang off multi_clip_entries.
        /// stn_table is embedded by value and uo_mask_table is a copy of its own.
        /// </summary>
        public class PlayItem
        {
            public UInt16 length;
            public string clip_Information_file_name;
            public string clip_codec_identifier;
            public UInt16 reserved_for_future_use_1;
            public bool is_multi_angle;
            public byte connection_condition;
            public byte ref_to_STC_id;
            /// <summary>
            /// in_time and out_time are 32-bit values.
            /// </summary>
            public UInt32 in_time;
            public UInt32 out_time;
	        public UO_mask_table uo_mask_table;
            public bool playItem_random_access_flag;
            public byte reserved_for_future_use_2;
            public byte still_mode;
	        public UInt16 sel_still_time;
	        public UInt16 sel_reserved_for_future_use;
	        public PlayItem_Multi_clip_entries multi_clip_entries;
	        public STN_table stn_table;
        }
        /// <summary>
        /// Holds further Clip_entry objects for a sub play item, with its own count byte.
        /// </summary>
        public class SubPlayItem_Multi_clip_entries
        {
            public byte number_of_Clip_entries;
            public byte reserved_for_future_use;

            public Clip_entry[] loop_subClip_entry;
        }
        /// <summary>
        /// Mirrors PlayItem's clip fields and adds IN/OUT times plus a sync PlayItem id and PTS.
        /// </summary>
        public class SubPlayItem
        {
	        public UInt16 length;
	        public string clip_Information_file_name;
	        public string clip_codec_identifier;
	        public UInt32 reserved_for_future_use;
	        public byte sp_connection_condition;
            public bool is_multi_Clip_entries;
            public byte ref_to_STC_id;
            public UInt32 subPlayItem_IN_time;
            public UInt32 subPlayItem_OUT_time;
	        public UInt16 sync_PlayItem_id;
            public UInt32 sync_start_PTS_of_PlayItem;
            public SubPlayItem_Multi_clip_entries multi_clip_entries;
        }
        /// <summary>
        /// number_of_SubPlayItems is stored apart from the array that follows.
        /// </summary>
        public class SubPath
        {
	        public UInt32 length;
	        public byte reserved_for_future_use_1;
	        public byte subPath_type;
	        public UInt16 reserved_for_future_use_2;
            public bool is_repeat_SubPath;
	        public byte reserved_for_future_use_3;
	        public byte number_of_SubPlayItems;

            public SubPlayItem[] loop_SubPlayItem;
        }
        /// <summary>
        /// Both arrays have count fields that are set separately and stay null until filled.
        /// </summary>
        public class PlayList //(+)
        {
	        public UInt32 length;
	        public UInt16 reserved_for_future_use;
	        public UInt16 number_of_PlayItems;
	        public UInt16 number_of_SubPaths;

            public PlayItem[] loop_PlayItem;
            public SubPath[] loop_SubPath;
        }
        /// <summary>
        /// A class, so array entries are shared references that change in place.
        /// </summary>
        public class PL_Mark //(+)
        {
            public byte reserved_for_future_use;
	        public byte mark_type;
	        public UInt16 ref_to_PlayItem_id;
            public UInt32 mark_time_stamp;
	        public UInt16 entry_ES_PID;
            public UInt32 duration;
        }
        /// <summary>
        /// number_of_PlayList_marks sits apart from the loop_PL_Mark array.
        /// </summary>
        public class PlayListMark
        {
	        public UInt32 length;
	        public UInt16 number_of_PlayList_marks;

            public PL_Mark[] loop_PL_Mark;
        }
        /// <summary>
        /// Three start addresses precede the reserved bytes, then the blocks in order, each with a
        /// padding-word list after it.
        /// </summary>
        public struct DBData
        {
	        public string       type_indicator;
            public string       version_number;
	        public UInt32	    playList_start_address;
	        public UInt32	    playListMark_start_address;
	        public UInt32	    extensionData_start_address;
            public byte[] reserved_for_future_use;

	        public AppInfoPlayList appInfoPlayList;
	        public ArrayList loop_Padding_word_1;

            //block2
            public PlayList playList;
            public ArrayList loop_Padding_word_2; 

	        public PlayListMark playListMark;
	        public ArrayList loop_Padding_word_3;

	        public CExtensionData pExtension_data;
	        public ArrayList loop_Padding_word_4;		
        };

        //**********************************parse method

        private CwdxParse cwdx;
        /// <summary>
        /// Filled by Parse and handed out by reference through GetDBData.
        /// </summary>
        private DBData m_DBData;
        private InformationOnNumberOfPlayItem m_pInformationOnNumberOfPlayItem;
        

        public CParseMoviePlayList(CwdxParse pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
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
        /// Reads the movie playlist description under the current node.
        /// </summary>
        public override void Parse()
        {
            // The struct is boxed so fill_Object can fill it, then unboxed into the field.
            object data = new DBData();
            fill_Object(m_pCurrNode, data, typeof(CParseMoviePlayList));
            m_DBData = (DBData)data;
        }

        /// <summary>
        /// A reference to the stored data, so edits through it persist.
        /// </summary>
        public ref DBData GetDBData()
        {
            return ref m_DBData;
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

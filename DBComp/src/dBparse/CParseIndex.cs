/*
 * Declares the index table model and fills it from the control XML; CGenerateIndex writes the
 * result. Parse boxes a DBData, lets fill_Object populate it from the current node, and stores the
 * unboxed copy. GetDBData exposes that copy by reference, so lengths and addresses the generator
 * derives through its ref parameter can land in the stored data.
 */
using System;
using System.Collections;

namespace DBComp.dBparse
{
    class CParseIndex : CParseBase
    {
        /*
         * class TitleObj
         * class Title_bdjo(+)
         * class Title_mobj(+)
         * class Title(+)
         * struct AppInfoBDMV
         * struct FirstPlayback
         * struct TopMenu
         * struct Indexes2
         * struct DBData
         */
        public class TitleObj
        {
        };
        /// <summary>
        /// One of the two TitleObj subclasses CGenerateIndex writes; it matches by exact type, so a
        /// plain TitleObj produces no bytes.
        /// </summary>
        public class Title_bdjo : TitleObj
        {
	        public byte bdj_Title_playback_type;
	        /// <summary>
	        /// Only its low 6 bits are written, below the 2-bit playback type.
	        /// </summary>
	        public UInt16 reserved_for_word_align_1;
	        /// <summary>
	        /// Written as exactly 5 characters.
	        /// </summary>
	        public string title_bdjo_file_name;
	        public byte reserved_for_word_align_2;
        };
        public class Title_mobj : TitleObj
        {
            /// <summary>
            /// Written from bit 62 of the 64-bit title object value.
            /// </summary>
            public byte hdmv_Title_playback_type;
            public UInt16 reserved_for_word_align;
            public UInt16 title_mobj_id_ref;
            public UInt32 reserved_for_future_use;
        };
        public class Title
        {
            /// <summary>
            /// Packed with title_access_type so object type fills bits 31–30 and access type bits
            /// 29–28 of one word.
            /// </summary>
            public byte title_object_type;
            public byte title_access_type;
            public UInt32 reserved_for_future_use;
            public TitleObj title_object;
        };
        public struct AppInfoBDMV
        {
            /// <summary>
            /// Zero makes CGenerateIndex use 34.
            /// </summary>
            public UInt32 length;
            public byte reserved_for_future_use_1;
            public byte initial_output_mode_preference;
            public byte SS_content_exist_flag;
            public byte reserved_for_future_use_2;
            public byte video_format;
            public byte frame_rate;
            public string content_provider_user_data;
        };

        public struct FirstPlayback
        {
            public byte firstPlayback_object_type;
            public byte reserved_for_word_align_1;
            public uint reserved_for_future_use;
            public TitleObj firstPlayback_object;

        }
        public struct TopMenu
        {
            public uint reserved_for_future_use;
            public byte topMenu_object_type;
            public TitleObj topMenu_object;

        }

        public struct Indexes2
        {
	        /// <summary>
	        /// Zero makes CGenerateIndex compute it from number_of_Titles, e.g. 50 bytes for 2
	        /// titles.
	        /// </summary>
	        public UInt32 length;
            public FirstPlayback firstPlayback;
            public TopMenu topMenu;
	        /// <summary>
	        /// Written as stored, while the title loop follows loop_Title.Count, so the two must
	        /// agree.
	        /// </summary>
	        public UInt16 number_of_Titles;
            /// <summary>
            /// Holds Title objects.
            /// </summary>
            public ArrayList loop_Title;
        };
        public struct DBData
        {
	        public string       type_indicator;
            public string       version_number;
	        /// <summary>
	        /// Both addresses are derived when zero; the extension address only when
	        /// pExtension_data is set.
	        /// </summary>
	        public UInt32	    indexes_start_address;
	        public UInt32	    extensionData_start_address;
            public byte[] reserved_for_future_use;	// info_len-52

	        /* ApplicationInformation */
            public AppInfoBDMV appInfoBDMV;			
	        public ArrayList loop_Padding_word_1;

            /* Indexes */
            public Indexes2 indexes2;					
	        public ArrayList loop_Padding_word_2;

	        public CExtensionData pExtension_data;
	        public ArrayList loop_Padding_word_3;
        };
        private DBData m_DBData;


        public CParseIndex(CParseBase pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pBase, pED, pWD)
        {

        }

        /// <summary>
        /// Method:Parse
        /// Reads the index table description under the current node.
        /// </summary>
        public override void Parse()
        {
            // The struct is boxed so fill_Object can fill it, then unboxed into the field.
            object data = new DBData();
            fill_Object(m_pCurrNode, data, typeof(CParseIndex));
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

/*
 * Declares the movie object model and fills it from the control XML. Parse boxes a DBData for
 * fill_Object, then unboxes the filled copy into m_DBData. GetDBData returns that copy by
 * reference, so callers edit the stored data in place.
 */
using System;
using System.Collections;

namespace DBComp.dBparse
{
    class CParseMovieObject : CParseBase
    {
        /*
         * struct TerminalInfo
         * class MovieObject (+)
         * struct MovieObjects
         * struct DBData
         */
        public struct TerminalInfo
        {
            public bool resume_intention_flag;
            public bool menu_call_mask;
            public bool title_search_mask;
            public ushort reserved_for_word_align;
        }
        /// <summary>
        /// A class, so list entries are shared references and change in place.
        /// </summary>
        public class MovieObject 
        {
            public TerminalInfo terminalInfo;
	        public UInt16 number_of_navigation_commands;
            /// <summary>
            /// The count above is a separate field; nothing here keeps it equal to the list length.
            /// </summary>
            public ArrayList loop_navigation_command;
        }

        public struct MovieObjects
        {
	        public UInt32 length;
	        public UInt32 reserved_for_future_use;
            public UInt16 number_of_mobjs;
            /// <summary>
            /// Holds MovieObject entries, paired with number_of_mobjs.
            /// </summary>
            public ArrayList loop_MovieObject;
        }
        /// <summary>
        /// Unlike the index and clip models, only the extension has a start address field here.
        /// </summary>
        public struct DBData
        {
	        public string       type_indicator;
            public string       version_number;
	        public UInt32	    extensionData_start_address;  
            public byte[] reserved_for_future_use;  

            public MovieObjects movieObjects;
	        public ArrayList loop_Padding_word_1;

	        public CExtensionData pExtension_data;
	        public ArrayList loop_Padding_word_2;
        };
        private DBData m_DBData;


        public CParseMovieObject(CParseBase pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pBase, pED, pWD)
        {

        }

        /// <summary>
        /// Method:Parse
        /// Reads the movie object description under the current node.
        /// </summary>
        public override void Parse()
        {
            // The struct is boxed so fill_Object can fill it, then unboxed into the field.
            object data = new DBData();
            fill_Object(m_pCurrNode, data, typeof(CParseMovieObject));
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

/*
 * Serializes a parsed index table (CParseIndex.DBData) through the CGenerateBase writers. Generate
 * first replaces zero lengths and start addresses with values derived from counts, writing them
 * back through the ref. It then totals the block sizes against a 102400-byte limit and hands write
 * to output. write emits the header, app info, indexes and extension in file order, with the
 * padding-word lists between them. write_Indexes2 calls write_TitleObj for first playback, the top
 * menu and each title, so the derived lengths must match what these writers emit.
 */
using System;

namespace DBComp.dBparse
{
    class CGenerateIndex : CGenerateBase
    {
        /*
         * write_TitleObj(+)
         * write_AppInfoBDMV
         * write_Indexes2
         * write
         * checkDBSize
         */

        public CGenerateIndex(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pED, pWD)
        {
        }
        /// <summary>
        /// Only fields left at zero are computed, so values given in the XML always win.
        /// </summary>
        private void setOptionalVal(ref CParseIndex.DBData pDBData)
        {
	        // 78 matches the 40 bytes write emits before the app info, plus that block's 4-byte
	        // length field and 34 bytes; each padding word adds 2, so 3 words give 84.
	        if (pDBData.indexes_start_address == 0)	
		        pDBData.indexes_start_address =(uint)(pDBData.loop_Padding_word_1.Count*2)+78;
	        // The 2-byte flag word plus the 32-byte content_provider_user_data written by
	        // write_AppInfoBDMV.
	        if (pDBData.appInfoBDMV.length == 0)		
		        pDBData.appInfoBDMV.length = 34;
	        // Counted in bits, then shifted to bytes: 208 bits for first playback, top menu and
	        // the title count, plus 96 per title; 2 titles give (192+208)>>3 = 50.
	        if (pDBData.indexes2.length == 0)		
		        pDBData.indexes2.length = (uint)((pDBData.indexes2.number_of_Titles*96+208)>>3);
	        // The extension starts after the indexes block: its start, its 4-byte length field,
	        // its length and 2 bytes per padding word; 78+4+50 = 132 with no padding.
	        if ((pDBData.extensionData_start_address == 0)&&(pDBData.pExtension_data != null))
                pDBData.extensionData_start_address = (uint)(((uint)(pDBData.loop_Padding_word_2.Count*2)) + pDBData.indexes2.length + 4) + pDBData.indexes_start_address;
        }
        /// <summary>
        /// Field order follows the file layout; header, app info, indexes, padding, extension,
        /// padding.
        /// </summary>
        /// <summary>
        /// Writes index.bdmv to pFileName: derived lengths and addresses, size check, then the bytes.
        /// </summary>
        public void Generate(ref CParseIndex.DBData pDBData, string pFileName)
        {
            // Must run before checkDBSize, which sums the lengths filled here.
            setOptionalVal(ref pDBData);
            if (!checkDBSize(ref pDBData))
            {
                // Exceeding the limit only warns; the file is still written.
                InternalWarning(MuxCommon.MuxStatusCode.MUX_SN_W_DB_MAXIMUM_DATABASE_SIZE, pFileName);
            }
            // A ref parameter cannot be captured by a lambda, so the struct is copied; the copy
            // still shares the lists and objects it refers to.
            CParseIndex.DBData data = pDBData;
            output(pFileName, () => write(ref data));
        }

        /// <summary>
        /// Block order matches the addresses derived in setOptionalVal; moving a block shifts every
        /// offset stored after it.
        /// </summary>
        private void write(ref CParseIndex.DBData pDBData)
        {
            set_string(pDBData.type_indicator, 4);
            set_string(pDBData.version_number, 4);
            set_integer((UInt32)(pDBData.indexes_start_address));
            set_integer((UInt32)(pDBData.extensionData_start_address));
            // Header ends here at 40 bytes: two 4-byte strings, two 4-byte addresses, 24 reserved
            // bytes.
            set_reservedForFutureUse(pDBData.reserved_for_future_use, 24);

            write_AppInfoBDMV(ref pDBData.appInfoBDMV);
            set_loopPaddingWord(pDBData.loop_Padding_word_1);
            write_Indexes2(ref pDBData.indexes2);
            set_loopPaddingWord(pDBData.loop_Padding_word_2);

            // extension_data
            CExtensionData pExtension =pDBData.pExtension_data;
            if (pExtension != null)
            {
                // The extension writes through this generator's writers, so its bytes land between
                // the second and third padding lists.
                pExtension.Generate(this);
            }

            set_loopPaddingWord(pDBData.loop_Padding_word_3);
        }

        private void write_AppInfoBDMV(ref CParseIndex.AppInfoBDMV pAppInfoBDMV)
        {
            set_integer((UInt32)pAppInfoBDMV.length);	
            // One 16-bit word: bit 15 reserved_for_future_use_1, bit 14 output mode preference,
            // bit 13 SS flag, bits 12–8 reserved_for_future_use_2, bits 7–4 video_format, bits 3–0
            // frame_rate; masks drop out-of-range bits, so video_format 6 and frame_rate 4 give
            // 0x0064.
            set_integer( (UInt16)(
               (UInt16)((pAppInfoBDMV.initial_output_mode_preference  << 14) & 0x4000)|
               (UInt16)((pAppInfoBDMV.SS_content_exist_flag           << 13) & 0x2000)|		       
               (UInt16)((pAppInfoBDMV.reserved_for_future_use_2       << 8 ) & 0x1F00)|		       
               (UInt16)((pAppInfoBDMV.video_format                    << 4 ) & 0x00F0)|        
               (UInt16)((pAppInfoBDMV.reserved_for_future_use_1      << 15)  & 0x8000)|
               (byte) (pAppInfoBDMV.frame_rate & 0x000F))
             );		
            set_string(pAppInfoBDMV.content_provider_user_data, 32);		
        }
        #region parse part
        private void write_Indexes2(ref CParseIndex.Indexes2 pIndexes2)
        {
            set_integer((UInt32)pIndexes2.length);
            // Object type in the top 2 bits, reserved_for_future_use in the low 30; the top menu
            // word below uses the same layout.
            set_integer((UInt32)((((UInt32)(pIndexes2.firstPlayback.firstPlayback_object_type   << 30)) & 0xC0000000) | (pIndexes2.firstPlayback.reserved_for_future_use  & 0x3FFFFFFF)));
            write_TitleObj(pIndexes2.firstPlayback.firstPlayback_object);
            set_integer((UInt32)((((UInt32)(pIndexes2.topMenu.topMenu_object_type         << 30)) & 0xC0000000) | (pIndexes2.topMenu.reserved_for_future_use          & 0x3FFFFFFF)));
            write_TitleObj(pIndexes2.topMenu.topMenu_object);
            // The count is written as stored while the loop follows loop_Title.Count;
            // setOptionalVal sizes the block from the count, so the two must agree.
            set_integer(pIndexes2.number_of_Titles);

            for (int ii = 0; ii < pIndexes2.loop_Title.Count; ++ii)
            {
                CParseIndex.Title pTitle = pIndexes2.loop_Title[ii] as CParseIndex.Title;

                // Object type lands in bits 31–30 and access type in bits 29–28, reserved in the
                // low 28; object type 1 with access type 0 gives 0x40000000.
                set_integer((UInt32)(((pTitle.title_access_type & 0x03) | (pTitle.title_object_type << 2)) << 28 | (pTitle.reserved_for_future_use & 0x0FFFFFFF)));

                write_TitleObj(pTitle.title_object);
            }
        }
   
        private void write_TitleObj(CParseIndex.TitleObj title)
        {
            // Types are matched exactly, so a plain TitleObj or a further subclass writes nothing.
            if (title.GetType() == typeof(CParseIndex.Title_mobj))
            {
                CParseIndex.Title_mobj pTitle_mobj = title as CParseIndex.Title_mobj;
                // One 64-bit value: playback type from bit 62, reserved_for_word_align from bit
                // 48, title_mobj_id_ref in bits 47–32, reserved_for_future_use in the low 32; type
                // 1 and id 5 with reserved zero give 0x4000000500000000.
                set_integer((UInt64)((((((UInt64)(pTitle_mobj.reserved_for_word_align & 0x3FFFFFFF)) | (((UInt64)(pTitle_mobj.hdmv_Title_playback_type))<<14))<<16) | ((UInt64)pTitle_mobj.title_mobj_id_ref))<<32 | pTitle_mobj.reserved_for_future_use));
            }
            else if (title.GetType() == typeof(CParseIndex.Title_bdjo))
            {
                CParseIndex.Title_bdjo pTitle_bdjo = title as CParseIndex.Title_bdjo;
                // Playback type from bit 14 and only the low 6 bits of reserved_for_word_align_1,
                // followed by the file name as 5 characters.
                set_integer((UInt16)(pTitle_bdjo.reserved_for_word_align_1 & 0x3F | (pTitle_bdjo.bdj_Title_playback_type << 14)));
                set_string(pTitle_bdjo.title_bdjo_file_name, 5);
                set_reservedForFutureUse(pTitle_bdjo.reserved_for_word_align_2);
            }
 
        }

        /// <summary>
        /// Sums the same layout write emits. 44 is the 40 header bytes plus the app info length
        /// field, and each added 4 is another block's length field. App info 34 and indexes 50,
        /// with no padding or extension, give 34+44+4+50 = 132.
        /// </summary>
        private bool checkDBSize(ref CParseIndex.DBData pDBData)
        {
            int size = (int)pDBData.appInfoBDMV.length + 44;
            size = (int)((int)pDBData.loop_Padding_word_1.Count *2) + size + 4;
            size = (int)pDBData.indexes2.length + size;
            size = (int)((int)pDBData.loop_Padding_word_2.Count *2) + size;
            // Counted when the start address is nonzero, which needs pExtension_data set to read
            // its length.
            if (pDBData.extensionData_start_address != 0)
                size = (int)pDBData.pExtension_data.GetDBData().length + size + 4;
            size = ((int)((int)pDBData.loop_Padding_word_3.Count*2) + size);

            // 102400 bytes is 100 × 1024.
            if (size > 102400)
                return false;	
            else	
                return true;
        }
        #endregion
        /// <summary>
        /// Suppresses finalization; the class holds nothing else to release.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);

        }
    }
}

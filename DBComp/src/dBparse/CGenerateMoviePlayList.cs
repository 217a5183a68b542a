/*
 * Turns a movie playlist database held in a DBData structure into its binary form. Generate runs
 * three steps in order. First, setOptionalVal walks the playlist through the calcSize_ methods,
 * counting in bits, to fill in any zero length fields and start addresses. Next, checkDBSize adds
 * up the resulting byte lengths and raises a warning when the total passes the size ceiling. Last,
 * the write_ methods emit every field in file order through the set_ helpers. The size methods and
 * the write methods must agree field for field, because every start address is fixed before any
 * byte is written.
 */
namespace DBComp.dBparse {
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using static System.Runtime.InteropServices.MarshalAsAttribute;
    using static System.Runtime.InteropServices.UnmanagedType;
            using static DBComp.dBparse.CParseMoviePlayList;
    /// <summary>
    /// Changes the DBData it is given: zero lengths and addresses are replaced by computed values
    /// before writing, so after Generate returns the caller's structure holds the filled-in values
    /// that were written.
    /// </summary>
    internal class CGenerateMoviePlayList : CGenerateBase
    {

        public CGenerateMoviePlayList(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base(pED, pWD)
        { }

        /// <summary>
        /// Keeps a running position dwPos in bits from the start of the file, and turns each start
        /// address into a byte offset by shifting that position right by 3. Only zero fields are
        /// filled, so addresses and lengths the caller already set are kept as given.
        /// </summary>
        private void setOptionalVal([In, Out] ref DBData pDBData)
        {
            // 464 bits, or 58 bytes, is everything ahead of the first padding loop: the 44 fixed
            // bytes that checkDBSize also counts, plus the 14-byte AppInfoPlayList default set
            // below. With no padding words, playList_start_address becomes 464 >> 3 = 58.
            UInt32 dwPos = get_loopPaddingWordSize(pDBData.loop_Padding_word_1) + 464u;
            if (pDBData.playList_start_address == 0u) {
                pDBData.playList_start_address = dwPos >> 3;
            }
            // calcSize_PlayList returns the PlayList size in bits, including its own 32-bit length
            // field. Along the way it fills zero lengths throughout the PlayItems, STN tables,
            // streams and SubPaths.
            dwPos = calcSize_PlayList(pDBData.playList) + dwPos;
            dwPos = get_loopPaddingWordSize(pDBData.loop_Padding_word_2) + dwPos;
            if (pDBData.playListMark_start_address == 0u) {
                pDBData.playListMark_start_address = dwPos >> 3;
            }
            PlayListMark playListMark = pDBData.playListMark;
            // A mark list with no stored length gets 14 bytes (112 bits) per mark plus 2 bytes for
            // the mark count; for 3 marks that is (3 * 112 + 16) >> 3 = 44.
            if (playListMark.length == 0u) {
                playListMark.length = (UInt32)((playListMark.number_of_PlayList_marks * 112u + 16u) >> 3);
            }
            // The stored mark length leaves out the 32-bit length field itself, so it is turned
            // back into bits and 32 is added to reach the byte just past the mark section.
            dwPos = pDBData.playListMark.length * 8u + dwPos + 32u;
            dwPos = get_loopPaddingWordSize(pDBData.loop_Padding_word_3) + dwPos;
            // The extension address stays zero when there is no extension data; checkDBSize treats
            // a nonzero address as the sign that the extension's length should be counted.
            if (pDBData.extensionData_start_address == 0u && pDBData.pExtension_data != null) {
                pDBData.extensionData_start_address = dwPos >> 3;
            }
            get_loopPaddingWordSize(pDBData.loop_Padding_word_4);
            AppInfoPlayList appInfoPlayList = pDBData.appInfoPlayList;
            // 14 bytes is the AppInfoPlayList body size already built into the 464-bit starting
            // offset above.
            if (appInfoPlayList.length == 0u) {
                appInfoPlayList.length = 14u;
            }
        }
        #region Calculation of size


        /// <summary>
        /// Starts from 80 bits of fixed fields, the 32-bit length field among them. It then adds
        /// each PlayItem and each SubPath in the same order write_PlayList emits them, so the
        /// returned total matches the bytes written.
        /// </summary>
        private UInt32 calcSize_PlayList(PlayList pPlayList)
        {
            UInt32 dwLength = 80u;
            Int32 i = 0;
            if (0u < pPlayList.number_of_PlayItems) {
                do {
                    dwLength = calcSize_PlayItem(pPlayList.loop_PlayItem[i]) + dwLength;
                    i += 1;
                } while (i < pPlayList.number_of_PlayItems);
            }
            Int32 j = 0;
            if (0u < pPlayList.number_of_SubPaths) {
                do {
                    dwLength = calcSize_SubPath(pPlayList.loop_SubPath[j]) + dwLength;
                    j += 1;
                } while (j < pPlayList.number_of_SubPaths);
            }
            // The stored length counts only the bytes after the length field; an empty PlayList
            // gives (80 - 32) >> 3 = 6.
            if (pPlayList.length == 0u) {
                pPlayList.length = dwLength - 32u >> 3;
            }
            return dwLength;
        }

        /// <summary>
        /// Sizes one PlayItem in two parts: dwItemLength for the fields outside the STN table, and
        /// dwLength for the STN table. It fills zero stream entry, stream attribute, STN table and
        /// PlayItem lengths as it goes, and returns bits.
        /// </summary>
        private UInt32 calcSize_PlayItem(PlayItem pPlayItem)
        {
            UInt32 dwItemLength;
            // A multi-angle item adds 16 bits for the angle count and flag bytes. It also adds 80
            // bits (5 + 4 + 1 bytes, as write_PlayItem emits them) for each angle after the first,
            // which uses the item's own clip fields. For example, 3 angles give 2 * 80 + 288 =
            // 448.
            if (pPlayItem.is_multi_angle) {
                dwItemLength = (pPlayItem.multi_clip_entries.number_of_angles - 1u) * 80u + 288u;
            }
            else {
                dwItemLength = 272u;
            }
            // 128 bits is the fixed STN table header that comes before the stream lists.
            UInt32 dwLength = 128u;
            UInt32 i = 0u;
            STN_table stnTable = pPlayItem.stn_table;
            if (0u < stnTable.number_of_primary_video_stream_entries) {
                do {
                    Stream pStream = ((IList)stnTable.loop_primary_video_stream)[(Int32)i] as Stream;
                    // Each stream entry takes 80 bits: its length byte plus 9 more bytes, which is
                    // the length stored when the entry has none.
                    dwLength += 80u;
                    if (pStream.stream_entry.length == 0) {
                        pStream.stream_entry.length = 9;
                    }
                    // Stream attributes take 48 bits: a length byte plus 5 bytes, the default
                    // stored when the attribute length is zero.
                    dwLength += 48u;
                    if (pStream.stream_attributes.length == 0) {
                        pStream.stream_attributes.length = 5;
                    }
                    i += 1u;
                    stnTable = pPlayItem.stn_table;
                } while (i < stnTable.number_of_primary_video_stream_entries);
            }
            UInt32 j = 0u;
            stnTable = pPlayItem.stn_table;
            if (0u < stnTable.number_of_primary_audio_stream_entries) {
                do {
                    Stream pStream = ((IList)stnTable.loop_primary_audio_stream)[(Int32)j] as Stream;
                    dwLength += 80u;
                    if (pStream.stream_entry.length == 0) {
                        pStream.stream_entry.length = 9;
                    }
                    dwLength += 48u;
                    if (pStream.stream_attributes.length == 0) {
                        pStream.stream_attributes.length = 5;
                    }
                    j += 1u;
                    stnTable = pPlayItem.stn_table;
                } while (j < stnTable.number_of_primary_audio_stream_entries);
            }
            UInt32 k = 0u;
            stnTable = pPlayItem.stn_table;
            // The PG and text subtitle list holds the plain PG_textST entries plus the PiP ones.
            // write_STN_table bounds its matching loop by the same sum, so the size and the output
            // stay in step.
            if (0u < stnTable.number_of_PiP_PG_textST_stream_entries_plus + stnTable.number_of_PG_textST_stream_entries) {
                do {
                    Stream pStream = ((IList)stnTable.loop_PG_textST_stream)[(Int32)k] as Stream;
                    dwLength += 80u;
                    if (pStream.stream_entry.length == 0) {
                        pStream.stream_entry.length = 9;
                    }
                    dwLength += 48u;
                    if (pStream.stream_attributes.length == 0) {
                        pStream.stream_attributes.length = 5;
                    }
                    k += 1u;
                    stnTable = pPlayItem.stn_table;
                } while (k < stnTable.number_of_PiP_PG_textST_stream_entries_plus + stnTable.number_of_PG_textST_stream_entries);
            }
            UInt32 l = 0u;
            stnTable = pPlayItem.stn_table;
            if (0u < stnTable.number_of_IG_stream_entries) {
                do {
                    Stream pStream = ((IList)stnTable.loop_IG_stream)[(Int32)l] as Stream;
                    dwLength += 80u;
                    if (pStream.stream_entry.length == 0) {
                        pStream.stream_entry.length = 9;
                    }
                    dwLength += 48u;
                    if (pStream.stream_attributes.length == 0) {
                        pStream.stream_attributes.length = 5;
                    }
                    l += 1u;
                    stnTable = pPlayItem.stn_table;
                } while (l < stnTable.number_of_IG_stream_entries);
            }
            UInt32 m = 0u;
            stnTable = pPlayItem.stn_table;
            if (0u < stnTable.number_of_secondary_audio_stream_entries) {
                do {
                    Secondary_Audio_Stream secondary_Audio_Stream = stnTable.loop_secondary_audio_stream[(Int32)m];
                    dwLength += 80u;
                    if (secondary_Audio_Stream.stream_entry.length == 0) {
                        secondary_Audio_Stream.stream_entry.length = 9;
                    }
                    dwLength += 48u;
                    if (secondary_Audio_Stream.stream_attributes.length == 0) {
                        secondary_Audio_Stream.stream_attributes.length = 5;
                    }
                    // A secondary audio stream adds 16 bits for its reference count and alignment
                    // byte, then 8 bits per primary audio reference.
                    dwLength += 16u;
                    Byte primaryAudioRefCount = secondary_Audio_Stream.comb_primary_audio.number_of_primary_audio_ref_entries;
                    if (0u < primaryAudioRefCount) {
                        Int32 refCount = secondary_Audio_Stream.comb_primary_audio.number_of_primary_audio_ref_entries;
                        dwLength = (UInt32)refCount * 8u + dwLength;
                        do {
                            refCount--;
                        } while (refCount > 0);
                    }
                    // An odd reference count gets one padding byte so the stream ends on a 16-bit
                    // boundary, matching the zero byte write_STN_table emits; 3 references add 16
                    // + 24 + 8 = 48 bits.
                    if (primaryAudioRefCount % 2 == 1) {
                        dwLength += 8u;
                    }
                    m += 1u;
                    stnTable = pPlayItem.stn_table;
                } while (m < stnTable.number_of_secondary_audio_stream_entries);
            }
            UInt32 n = 0u;
            stnTable = pPlayItem.stn_table;
            if (0u < stnTable.number_of_secondary_video_stream_entries) {
                do {
                    Secondary_Video_Stream secondary_Video_Stream = ((IList)stnTable.loop_secondary_video_stream)[(Int32)n] as Secondary_Video_Stream;
                    dwLength += 80u;
                    if (secondary_Video_Stream.stream_entry.length == 0) {
                        secondary_Video_Stream.stream_entry.length = 9;
                    }
                    dwLength += 48u;
                    if (secondary_Video_Stream.stream_attributes.length == 0) {
                        secondary_Video_Stream.stream_attributes.length = 5;
                    }
                    // A secondary video stream carries two such reference blocks, one for
                    // secondary audio and one for PiP PG and text subtitles, each with its own
                    // 16-bit header and odd-count padding.
                    dwLength += 16u;
                    Byte secondaryAudioRefCount = secondary_Video_Stream.comb_secondary_audio.number_of_secondary_audio_ref_entries;
                    if (0u < secondaryAudioRefCount) {
                        Int32 audioRefCount = secondary_Video_Stream.comb_secondary_audio.number_of_secondary_audio_ref_entries;
                        dwLength = (UInt32)audioRefCount * 8u + dwLength;
                        do {
                            audioRefCount--;
                        } while (audioRefCount > 0);
                    }
                    if (secondaryAudioRefCount % 2 == 1) {
                        dwLength += 8u;
                    }
                    dwLength += 16u;
                    Byte pipRefCount = secondary_Video_Stream.comb_PiP_PG_textST.number_of_PiP_PG_textST_ref_entries;
                    if (0u < pipRefCount) {
                        Int32 textRefCount = secondary_Video_Stream.comb_PiP_PG_textST.number_of_PiP_PG_textST_ref_entries;
                        dwLength = (UInt32)textRefCount * 8u + dwLength;
                        do {
                            textRefCount--;
                        } while (textRefCount > 0);
                    }
                    if (pipRefCount % 2 == 1) {
                        dwLength += 8u;
                    }
                    n += 1u;
                    stnTable = pPlayItem.stn_table;
                } while (n < stnTable.number_of_secondary_video_stream_entries);
            }
            // The STN length leaves out its 16-bit length field. With one primary video and one
            // primary audio stream, the table is 128 + 128 + 128 = 384 bits, so the length is (384
            // - 16) >> 3 = 46.
            if (pPlayItem.stn_table.length == 0) {
                pPlayItem.stn_table.length = (UInt16)((dwLength - 16u >> 3));
            }
            // The PlayItem length also leaves out a 16-bit length field. Adding the 272-bit
            // single-angle body to the 384-bit table above gives 656 bits and a length of (656 -
            // 16) >> 3 = 80; the return value stays in bits for the caller's running total.
            dwLength = dwLength + dwItemLength;
            if (pPlayItem.length == 0) {
                pPlayItem.length = (UInt16)((dwLength - 16u >> 3));
            }
            return dwLength;
        }

        /// <summary>
        /// Follows the same pattern as calcSize_PlayList: 80 fixed bits, a 32-bit length field
        /// among them, plus each SubPlayItem, with the stored length counting only the bytes after
        /// that field.
        /// </summary>
        private UInt32 calcSize_SubPath(SubPath pSubPath)
        {
            UInt32 dwLength = 80u;
            UInt32 i = 0u;
            if (0u < pSubPath.number_of_SubPlayItems) {
                do {
                    dwLength = calcSize_SubPlayItem(pSubPath.loop_SubPlayItem[(Int32)i] as SubPlayItem) + dwLength;
                    i += 1u;
                } while (i < pSubPath.number_of_SubPlayItems);
            }
            if (pSubPath.length == 0u) {
                pSubPath.length = dwLength - 32u >> 3;
            }
            return dwLength;
        }

        private UInt32 calcSize_SubPlayItem(SubPlayItem pSubPlayItem)
        {
            // A SubPlayItem is 240 bits. With multiple clip entries it is 256 bits plus 80 per
            // entry after the first, so 2 entries give 336 bits and a stored length of (336 - 16)
            // >> 3 = 40.
            var ret = 240u;
            if (pSubPlayItem.is_multi_Clip_entries) {
                ret = (pSubPlayItem.multi_clip_entries.number_of_Clip_entries - 1u) * 80u + 256u;
            }
            if (pSubPlayItem.length == 0) {
                pSubPlayItem.length = (UInt16)((ret - 16u >> 3));
            }
            return ret;
        }

        #endregion

        #region Generate bin

        /// <summary>
        /// Field order must match the sizes summed in setOptionalVal; any change here shifts the
        /// computed start addresses.
        /// </summary>
        /// <summary>
        /// Writes a movie playlist (.mpls) to pFileName: derived lengths and addresses, size check, then the bytes.
        /// </summary>
        public void Generate(ref DBData pDBData, string pFileName)
        {
            // Must run before checkDBSize, which reads the lengths this call fills in.
            setOptionalVal(ref pDBData);
            // An oversized database only raises a warning; the file is still written.
            if (!checkDBSize(ref pDBData))
            {
                InternalWarning(MuxCommon.MuxStatusCode.MUX_SN_W_DB_MAXIMUM_DATABASE_SIZE, pFileName);
            }
            // The ref parameter is copied to a local because a C# lambda cannot capture a ref
            // parameter. write gets this copy, which already holds the computed lengths and
            // addresses.
            DBData data = pDBData;
            // output receives write as a callback together with the target file name.
            output(pFileName, () => write(ref data));
        }

        /// <summary>
        /// Emits the sections in the order setOptionalVal sized them: header fields,
        /// AppInfoPlayList, padding, PlayList, padding, PlayListMark, padding, optional extension
        /// data, padding. Reordering any step moves the bytes away from the start addresses already
        /// stored in the header.
        /// </summary>
        private void write([In] ref DBData pDBData)
        {
            set_string(pDBData.type_indicator, 4u);
            set_string(pDBData.version_number, 4u);
            set_integer(pDBData.playList_start_address);
            set_integer(pDBData.playListMark_start_address);
            set_integer(pDBData.extensionData_start_address);
            set_reservedForFutureUse(pDBData.reserved_for_future_use, 20u);
            write_AppInfoPlayList(pDBData.appInfoPlayList);
            set_loopPaddingWord(pDBData.loop_Padding_word_1);
            write_PlayList(pDBData.playList);
            set_loopPaddingWord(pDBData.loop_Padding_word_2);
            write_PlayListMark(pDBData.playListMark);
            set_loopPaddingWord(pDBData.loop_Padding_word_3);
            CExtensionData pExtension_data = pDBData.pExtension_data;
            if (pExtension_data != null) {
                // The extension data gets this generator and writes its own fields through it.
                pExtension_data.Generate(this);
            }
            set_loopPaddingWord(pDBData.loop_Padding_word_4);
        }

        /// <summary>
        /// SubPaths are written inline here rather than through a separate method; their layout
        /// must stay in line with the sizes summed in calcSize_SubPath and calcSize_SubPlayItem.
        /// </summary>
        private void write_PlayList(PlayList pPlayList)
        {
            const Boolean bRepeat = true;
            set_integer(pPlayList.length);
            set_reservedForFutureUse(pPlayList.reserved_for_future_use);
            set_integer(pPlayList.number_of_PlayItems);
            set_integer(pPlayList.number_of_SubPaths);
            UInt16 itemIndex = 0;
            if (0u < pPlayList.number_of_PlayItems) {
                do {
                    write_PlayItem(pPlayList.loop_PlayItem[(Int32)itemIndex]);
                    itemIndex += 1;
                } while ((UInt32)itemIndex < (UInt32)pPlayList.number_of_PlayItems);
            }
            UInt16 subPathIndex = 0;
            if (0u < pPlayList.number_of_SubPaths) {
                do {
                    SubPath subPath = pPlayList.loop_SubPath[(Int32)subPathIndex];
                    set_integer(subPath.length);
                    set_reservedForFutureUse(subPath.reserved_for_future_use_1);
                    set_byte(subPath.subPath_type);
                    // Packs is_repeat_SubPath into bit 0 and the reserved value above it; ANDing a
                    // bool with the constant true leaves the flag unchanged. A repeating SubPath
                    // with reserved 0 gives 1.
                    set_integer((UInt16)((UInt32)Convert.ToByte(subPath.is_repeat_SubPath & bRepeat) | (UInt32)(UInt16)(subPath.reserved_for_future_use_2 << 1)));
                    set_reservedForFutureUse(subPath.reserved_for_future_use_3);
                    set_byte(subPath.number_of_SubPlayItems);
                    Int32 subPlayItemIndex = 0;
                    if (0u < subPath.number_of_SubPlayItems) {
                        do {
                            write_SubPlayItem(subPath.loop_SubPlayItem[subPlayItemIndex] as SubPlayItem);
                            subPlayItemIndex++;
                        } while (subPlayItemIndex < subPath.number_of_SubPlayItems);
                    }
                    subPathIndex += 1;
                } while ((UInt32)subPathIndex < (UInt32)pPlayList.number_of_SubPaths);
            }
        }

        private void write_AppInfoPlayList(AppInfoPlayList pAppInfoPlayList)
        {
            set_integer(pAppInfoPlayList.length);
            set_reservedForFutureUse(pAppInfoPlayList.reserved_for_future_use_1);
            set_byte(pAppInfoPlayList.playList_playback_type);
            // Playback types 2 and 3 carry a playback count in this slot; every other type writes
            // the reserved value instead.
            switch (pAppInfoPlayList.playList_playback_type) {
                case 2:
                case 3:
                    set_integer(pAppInfoPlayList.sel_playback_count);
                    break;
                default:
                    set_reservedForFutureUse(pAppInfoPlayList.sel_reserved_for_future_use);
                    break;
            }
            write_UO_mask_table(ref pAppInfoPlayList.uo_mask_table);
            // Packs four flags into the top bits of one 16-bit value: random access in bit 15,
            // audio mix in bit 14, lossless bypass in bit 13 and MVC base view in bit 12. The
            // reserved value is masked to the low 12 bits. Random access plus audio mix with
            // reserved 0 gives 0xC000.
            set_integer((UInt16)((Convert.ToInt32(pAppInfoPlayList.playList_random_access_flag) << 15) | (pAppInfoPlayList.reserved_for_future_use_2 & 4095) | (Convert.ToInt32(pAppInfoPlayList.audio_mix_app_flag) << 14) | (Convert.ToInt32(pAppInfoPlayList.lossless_may_bypass_mixer_flag) << 13) | (Convert.ToInt32(pAppInfoPlayList.MVC_Base_view_R_flag) << 12)));

        }

        private void write_UO_mask_table([In] ref UO_mask_table pTable)
        {
            // Builds one 64-bit word by shifting each of the 34 mask flags in from the right.
            // reserved_for_menu_call_mask ends in bit 63 and
            // PiP_PG_textST_stream_number_change_mask in bit 30, so adding or reordering a line
            // moves every earlier flag.
            UInt64 u64 = Convert.ToUInt64(pTable.reserved_for_menu_call_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.reserved_for_title_search_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.chapter_search_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.time_search_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.skip_to_next_point_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.skip_back_to_previous_point_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.reserved_for_play_FirstPlay_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.stop_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.pause_on_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.reserved_for_pause_off_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.still_off_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.forward_play_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.backward_play_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.resume_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.move_up_selected_button_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.move_down_selected_button_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.move_left_selected_button_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.move_right_selected_button_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.select_button_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.activate_button_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.select_button_and_activate_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.primary_audio_stream_number_change_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.reserved_for_PG_textST_change_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.angle_number_change_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.popup_on_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.popup_off_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.PG_textST_enable_disable_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.PG_textST_stream_number_change_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.secondary_video_enable_disable_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.secondary_video_stream_number_change_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.secondary_audio_enable_disable_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.secondary_audio_stream_number_change_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.reserved_for_PiP_PG_textST_enable_disable_mask);
            u64 = u64 << 1 | Convert.ToUInt64(pTable.PiP_PG_textST_stream_number_change_mask);
            // The last shift by 30 makes room for the reserved value masked to its low 30 bits,
            // which fills the word to exactly 64 bits (34 + 30). The & binds before the |, so only
            // the reserved value is masked.
            u64 = u64 << 30 | (UInt64)pTable.reserved_for_future_use & 1073741823uL;
            set_integer(u64);

        }

        private void write_PlayItem([In] PlayItem pPlayItem)
        {
            set_integer(pPlayItem.length);
            set_string(pPlayItem.clip_Information_file_name, 5u);
            set_string(pPlayItem.clip_codec_identifier, 4u);
            UInt16 u16 = 0;
            // The 16-bit word holds connection_condition in bits 0-3, is_multi_angle in bit 4, and
            // the reserved value from bit 5 up, masked so it cannot reach the lower five bits.
            // Condition 1 on a multi-angle item gives 0x11.
            u16 |= (UInt16)(((Byte)pPlayItem.connection_condition & 15));
            u16 |= (UInt16)((UInt16)(pPlayItem.reserved_for_future_use_1 << 5) & 65504);
            u16 |= (UInt16)((Convert.ToInt32(pPlayItem.is_multi_angle) << 4));
            set_integer(u16);
            set_byte(pPlayItem.ref_to_STC_id);
            set_integer(pPlayItem.in_time);
            set_integer(pPlayItem.out_time);
            write_UO_mask_table(ref pPlayItem.uo_mask_table);
            Byte flags = 0;
            // The random access flag goes in bit 7 and the reserved value in the low 7 bits.
            flags |= (Byte)(pPlayItem.reserved_for_future_use_2 & 127);
            flags |= (Byte)((Convert.ToInt32(pPlayItem.playItem_random_access_flag) << 7));
            set_byte(flags);
            set_byte(pPlayItem.still_mode);
            // Only still_mode 1 carries a still time; other modes write the reserved value in its
            // place.
            if (pPlayItem.still_mode == 1) {
                set_integer(pPlayItem.sel_still_time);
            } else {
                set_reservedForFutureUse(pPlayItem.sel_reserved_for_future_use);
            }
            if (pPlayItem.is_multi_angle) {
                set_byte(pPlayItem.multi_clip_entries.number_of_angles);
                PlayItem_Multi_clip_entries multi_clip_entries = pPlayItem.multi_clip_entries;
                // Angle flags byte: seamless angle change in bit 0, different audios in bit 1, and
                // the reserved value from bit 2.
                var angleFlags = (Byte)(multi_clip_entries.reserved_for_future_use << 2);
                angleFlags |= (Byte)((Convert.ToInt32(multi_clip_entries.is_different_audios) << 1));
                angleFlags |= (Byte)(Convert.ToInt32(multi_clip_entries.is_seamless_angle_change));
                set_byte(angleFlags);
                Int32 angleIndex = 0;
                multi_clip_entries = pPlayItem.multi_clip_entries;
                // The first angle is the PlayItem's own clip, so only number_of_angles - 1 entries
                // follow, each the 10 bytes counted in calcSize_PlayItem.
                if (0 < multi_clip_entries.number_of_angles - 1) {
                    do {
                        Clip_entry clip_entry = multi_clip_entries.loop_Angle[angleIndex];
                        set_string(clip_entry.clip_Information_file_name, 5u);
                        set_string(clip_entry.clip_codec_identifier, 4u);
                        set_byte(clip_entry.ref_to_STC_id);
                        angleIndex += 1;
                        multi_clip_entries = pPlayItem.multi_clip_entries;
                    } while (angleIndex < multi_clip_entries.number_of_angles - 1);
                }
            }

            // The STN table follows the PlayItem's own fields, in the order its size was added to
            // the item length.
            write_STN_table(ref pPlayItem.stn_table);
        }

        private void write_PlayListMark([In] PlayListMark pPlayListMark)
        {
            set_integer(pPlayListMark.length);
            set_integer(pPlayListMark.number_of_PlayList_marks);
            Int32 markIndex = 0;
            if (0u < pPlayListMark.number_of_PlayList_marks) {
                do {
                    // Each mark is written as the 14 bytes per mark assumed in setOptionalVal;
                    // changing the fields here means the 112-bit figure there must change with
                    // them.
                    PL_Mark pl_Mark = pPlayListMark.loop_PL_Mark[markIndex];
                    set_reservedForFutureUse(pl_Mark.reserved_for_future_use);
                    set_byte(pl_Mark.mark_type);
                    set_integer(pl_Mark.ref_to_PlayItem_id);
                    set_integer(pl_Mark.mark_time_stamp);
                    set_integer(pl_Mark.entry_ES_PID);
                    set_integer(pl_Mark.duration);
                    markIndex++;
                } while (markIndex < pPlayListMark.number_of_PlayList_marks);
            }
        }

        private void write_STN_table([In] ref STN_table pTable)
        {
            set_integer(pTable.length);
            set_reservedForFutureUse(pTable.reserved_for_future_use_1);
            set_byte(pTable.number_of_primary_video_stream_entries);
            set_byte(pTable.number_of_primary_audio_stream_entries);
            set_byte(pTable.number_of_PG_textST_stream_entries);
            set_byte(pTable.number_of_IG_stream_entries);
            // Packs the secondary audio, secondary video and PiP subtitle counts into bits 56-63,
            // 48-55 and 40-47 of one 64-bit reserved word. The reserved value is masked to the low
            // 28 bits, so bits 28-39 stay zero. Counts 1, 2 and 0 give 0x0102000000000000 before
            // the reserved bits.
            UInt64 reservedBits = ((UInt64)(UInt32)pTable.number_of_secondary_audio_stream_entries << 8 | pTable.number_of_secondary_video_stream_entries);
            reservedBits = ((reservedBits << 8) | pTable.number_of_PiP_PG_textST_stream_entries_plus);
            reservedBits <<= 40;
            reservedBits |= pTable.reserved_for_future_use_2 & 268435455uL;
            set_reservedForFutureUse(reservedBits);
            // Stream lists are written in the order calcSize_PlayItem sized them: primary video,
            // primary audio, PG and text subtitles, IG, secondary audio, then secondary video.
            Int32 videoIndex = 0;
            if (0u < pTable.number_of_primary_video_stream_entries) {
                do {
                    Stream pStream = ((IList)pTable.loop_primary_video_stream)[videoIndex] as Stream;
                    write_Stream(pStream);
                    videoIndex++;
                } while (videoIndex < pTable.number_of_primary_video_stream_entries);
            }
            Int32 audioIndex = 0;
            if (0u < pTable.number_of_primary_audio_stream_entries) {
                do {
                    Stream pStream2 = ((IList)pTable.loop_primary_audio_stream)[audioIndex] as Stream;
                    write_Stream(pStream2);
                    audioIndex++;
                } while (audioIndex < pTable.number_of_primary_audio_stream_entries);
            }
            Int32 textIndex = 0;
            if (0u < pTable.number_of_PiP_PG_textST_stream_entries_plus + pTable.number_of_PG_textST_stream_entries) {
                do {
                    Stream pStream3 = ((IList)pTable.loop_PG_textST_stream)[textIndex] as Stream;
                    write_Stream(pStream3);
                    textIndex++;
                } while (textIndex < pTable.number_of_PiP_PG_textST_stream_entries_plus + pTable.number_of_PG_textST_stream_entries);
            }
            Int32 igIndex = 0;
            if (0u < pTable.number_of_IG_stream_entries) {
                do {
                    Stream pStream4 = ((IList)pTable.loop_IG_stream)[igIndex] as Stream;
                    write_Stream(pStream4);
                    igIndex++;
                } while (igIndex < pTable.number_of_IG_stream_entries);
            }
            Int32 secondaryAudioIndex = 0;
            if (0u < pTable.number_of_secondary_audio_stream_entries) {
                do {
                    Secondary_Audio_Stream secondary_Audio_Stream = ((IList)pTable.loop_secondary_audio_stream)[secondaryAudioIndex] as Secondary_Audio_Stream;
                    write_Stream(secondary_Audio_Stream);
                    // After the common stream fields, each secondary audio stream writes its
                    // reference count, an alignment byte, the reference ids, and a zero byte when
                    // the count is odd. These are the 16 + 8n bits, plus 8 for odd n, counted in
                    // calcSize_PlayItem.
                    set_byte((Byte)secondary_Audio_Stream.comb_primary_audio.number_of_primary_audio_ref_entries);
                    set_byte((Byte)secondary_Audio_Stream.comb_primary_audio.reserved_for_word_align);
                    Int32 i = 0;
                    if (0u < secondary_Audio_Stream.comb_primary_audio.number_of_primary_audio_ref_entries) {
                        do {
                            set_byte(secondary_Audio_Stream.comb_primary_audio.primary_audio_id_ref[i]);
                            i++;
                        } while (i < secondary_Audio_Stream.comb_primary_audio.number_of_primary_audio_ref_entries);
                    }
                    if (secondary_Audio_Stream.comb_primary_audio.number_of_primary_audio_ref_entries % 2 == 1) {
                        set_byte(0);
                    }
                    secondaryAudioIndex++;
                } while (secondaryAudioIndex < pTable.number_of_secondary_audio_stream_entries);
            }
            Int32 secondaryVideoIndex = 0;
            if (0u < pTable.number_of_secondary_video_stream_entries) {
                do {
                    Secondary_Video_Stream secondary_Video_Stream = pTable.loop_secondary_video_stream[secondaryVideoIndex];
                    write_Stream(secondary_Video_Stream);
                    set_byte((Byte)secondary_Video_Stream.comb_secondary_audio.number_of_secondary_audio_ref_entries);
                    set_byte((Byte)secondary_Video_Stream.comb_secondary_audio.reserved_for_word_align);
                    Int32 j = 0;
                    if (0u < secondary_Video_Stream.comb_secondary_audio.number_of_secondary_audio_ref_entries) {
                        do {
                            set_byte(secondary_Video_Stream.comb_secondary_audio.secondary_audio_id_ref[j]);
                            j++;
                        } while (j < secondary_Video_Stream.comb_secondary_audio.number_of_secondary_audio_ref_entries);
                    }
                    if (secondary_Video_Stream.comb_secondary_audio.number_of_secondary_audio_ref_entries % 2 == 1) {
                        set_byte(0);
                    }
                    // The PiP subtitle reference block repeats the same layout: count, alignment
                    // byte, ids, and odd-count padding.
                    set_byte((Byte)secondary_Video_Stream.comb_PiP_PG_textST.number_of_PiP_PG_textST_ref_entries);
                    set_byte((Byte)secondary_Video_Stream.comb_PiP_PG_textST.reserved_for_word_align);
                    Int32 k = 0;
                    if (0u < secondary_Video_Stream.comb_PiP_PG_textST.number_of_PiP_PG_textST_ref_entries) {
                        do {
                            set_byte(secondary_Video_Stream.comb_PiP_PG_textST.PiP_PG_textST_id_ref[k]);
                            k++;
                        } while (k < secondary_Video_Stream.comb_PiP_PG_textST.number_of_PiP_PG_textST_ref_entries);
                    }
                    if (secondary_Video_Stream.comb_PiP_PG_textST.number_of_PiP_PG_textST_ref_entries % 2 == 1) {
                        set_byte(0);
                    }
                    secondaryVideoIndex++;
                } while (secondaryVideoIndex < pTable.number_of_secondary_video_stream_entries);
            }
        }

        private void write_Stream([In] Stream pStream)
        {
            // The length byte is written as stored; calcSize_PlayItem has already replaced a zero
            // with 9.
            set_byte(pStream.stream_entry.length);
            set_byte(pStream.stream_entry.type);
            // The entry type selects the layout; types other than 1, 2 and 3 write no fields after
            // the type byte.
            switch (pStream.stream_entry.type) {
                case 1:
                    // Type 1 puts the main clip PID in the top 16 bits of a 64-bit value and the
                    // reserved value in the low 48 bits (mask 2^48 - 1); PID 0x1011 with reserved
                    // 0 gives 0x1011000000000000.
                    set_integer(checked((UInt64)(UInt32)pStream.stream_entry.sel_1_ref_to_stream_PID_of_mainClip << 48 | pStream.stream_entry.sel_1_reserved_for_future_use & 281474976710655uL));
                    break;
                case 2:
                    set_byte(pStream.stream_entry.sel_2_ref_to_SubPath_id);
                    set_byte(pStream.stream_entry.sel_2_ref_to_SubClip_entry_id);
                    set_integer(pStream.stream_entry.sel_2_ref_to_stream_PID_of_subClip);
                    set_reservedForFutureUse(pStream.stream_entry.sel_2_reserved_for_future_use);
                    break;
                case 3:
                    // Type 3 places the SubPath id above the main clip PID, shifts both up by 40,
                    // and keeps the low 40 bits for the reserved value. SubPath id 1 and PID
                    // 0x1200 with reserved 0 give 0x0112000000000000.
                    set_integer(((UInt64)(UInt32)pStream.stream_entry.sel_3_ref_to_SubPath_id << 16 | (UInt32)pStream.stream_entry.sel_3_ref_to_stream_PID_of_mainClip) << 40 | pStream.stream_entry.sel_3_reserved_for_future_use & 1099511627775uL);
                    break;
            }
            set_byte(pStream.stream_attributes.length);
            set_byte(pStream.stream_attributes.stream_coding_type);
            // Only the first non-null attribute object among video, audio, PG, IG and text
            // subtitles is written; each branch returns, so any later ones are ignored.
            Stream_attribute_video pVideo = pStream.stream_attributes.pVideo;
            if (pVideo != null) {
                // Video attributes form one 32-bit value: video_format in bits 28-31, frame_rate
                // from bit 24, bits 12-23 zero, and the reserved value masked to the low 12 bits.
                set_integer(((UInt32)(Byte)pVideo.video_format << 4 | pVideo.frame_rate) << 24 | (UInt32)(pVideo.reserved_for_future_use & 4095));
                return;
            }
            Stream_attribute_audio pAudio = pStream.stream_attributes.pAudio;
            if (pAudio != null) {
                // Audio packs the presentation type into the high nibble and the sampling
                // frequency into the low nibble of one byte, before the 3-character language code;
                // type 3 with frequency 1 gives 0x31.
                set_byte((Byte)((Byte)pAudio.sampling_frequency & 15 | ((Byte)pAudio.audio_presentation_type & 15) << 4));
                set_string(pStream.stream_attributes.pAudio.audio_language_code, 3u);
                return;
            }
            Stream_attribute_PG pPG = pStream.stream_attributes.pPG;
            if (pPG != null) {
                set_string(pPG.PG_language_code, 3u);
                set_reservedForFutureUse(pStream.stream_attributes.pPG.reserved_for_future_use);
                return;
            }
            Stream_attribute_IG pIG = pStream.stream_attributes.pIG;
            if (pIG != null) {
                set_string(pIG.IG_language_code, 3u);
                set_reservedForFutureUse(pStream.stream_attributes.pIG.reserved_for_future_use);
                return;
            }
            Stream_attribute_textST pTextST = pStream.stream_attributes.pTextST;
            if (pTextST != null) {
                // Unlike PG and IG, text subtitles write their extra byte, the character code,
                // before the language code.
                set_byte(pTextST.character_code);
                set_string(pStream.stream_attributes.pTextST.textST_language_code, 3u);
            }
        }

        private void write_SubPlayItem([In] SubPlayItem pSubPlayItem)
        {
            set_integer(pSubPlayItem.length);
            set_string(pSubPlayItem.clip_Information_file_name, 5u);
            set_string(pSubPlayItem.clip_codec_identifier, 4u);
            UInt32 u32 = 0;
            // Builds the flag word with the connection condition in bits 0-3 and the reserved
            // value from bit 4, then shifts everything left one bit to put is_multi_Clip_entries
            // in bit 0. Condition 5, reserved 0 and multi-clip true give (5 << 1) | 1 = 11.
            u32 |= (UInt32)(((UInt32)pSubPlayItem.sp_connection_condition & 15u));
            u32 |= (pSubPlayItem.reserved_for_future_use << 4);
            u32 <<= 1;
            u32 |= (UInt32)Convert.ToInt32(pSubPlayItem.is_multi_Clip_entries);
            set_integer(u32);
            set_byte(pSubPlayItem.ref_to_STC_id);
            set_integer(pSubPlayItem.subPlayItem_IN_time);
            set_integer(pSubPlayItem.subPlayItem_OUT_time);
            set_integer(pSubPlayItem.sync_PlayItem_id);
            set_integer(pSubPlayItem.sync_start_PTS_of_PlayItem);
            // Multi-clip items write the entry count and reserved value, then count - 1 clip
            // entries, since the SubPlayItem's own clip fields are the first. This matches the 80
            // bits per extra entry in calcSize_SubPlayItem.
            if (pSubPlayItem.is_multi_Clip_entries) {
                set_byte(pSubPlayItem.multi_clip_entries.number_of_Clip_entries);
                set_reservedForFutureUse(pSubPlayItem.multi_clip_entries.reserved_for_future_use);
                Int32 clipIndex = 0;
                SubPlayItem_Multi_clip_entries multi_clip_entries = pSubPlayItem.multi_clip_entries;
                if (0 < multi_clip_entries.number_of_Clip_entries - 1) {
                    do {
                        Clip_entry clip_entry = multi_clip_entries.loop_subClip_entry[clipIndex];
                        set_string(clip_entry.clip_Information_file_name, 5u);
                        set_string(clip_entry.clip_codec_identifier, 4u);
                        set_byte(clip_entry.ref_to_STC_id);
                        clipIndex++;
                        multi_clip_entries = pSubPlayItem.multi_clip_entries;
                    } while (clipIndex < multi_clip_entries.number_of_Clip_entries - 1);
                }
            }
        }

        #endregion

        #region checkDBSize

        [return: MarshalAs(U1)]
        private Boolean checkDBSize([In] ref DBData pDBData)
        {
            // Sums the byte length of every section as setOptionalVal left it, so it must run
            // after that call. 44 covers the fixed bytes ahead of the AppInfoPlayList body, and
            // each padding word counts as 2 bytes.
            Int32 i = (Int32)pDBData.appInfoPlayList.length;
            i += 44;
            i += pDBData.loop_Padding_word_1.Count * 2;
            // Adds the PlayList's 4-byte length field, which its stored length leaves out.
            i += 4;
            i += (Int32)pDBData.playList.length;
            i += pDBData.loop_Padding_word_2.Count * 2;
            // Adds the PlayListMark's 4-byte length field for the same reason.
            i += 4;
            i += (Int32)pDBData.playListMark.length;
            i += pDBData.loop_Padding_word_3.Count * 2;
            // A nonzero extension address is taken to mean extension data exists; its stored
            // length plus its 4-byte length field are added.
            if (pDBData.extensionData_start_address != 0u) {
                i += (Int32)pDBData.pExtension_data.GetDBData().length;
                i += 4;
            }
            i += pDBData.loop_Padding_word_4.Count * 2;

            // The ceiling is 614400 bytes, that is 600 * 1024; returning false only makes Generate
            // warn.
            if (i <= 614400) {
                return true;
            }
            return false;
        }
        #endregion

        #region Num of clips

        /// <summary>
        /// Counts the clips the main path refers to: one per single-angle PlayItem and
        /// number_of_angles per multi-angle one. A plain item plus a 3-angle item gives 4; the loop
        /// is bounded by number_of_PlayItems.
        /// </summary>
        private int getMainPathClipCount([In] ref DBData pDBData)
        {
            var i = 0;
            var j = 0;
            var playList = pDBData.playList;
            Int32 itemCount = playList.number_of_PlayItems;
            if (0 < itemCount) {
                PlayItem[] playItems = playList.loop_PlayItem;
                do {
                    PlayItem playItem = playItems[j];
                    if (playItem.is_multi_angle) {
                        i = playItem.multi_clip_entries.number_of_angles + i;
                    } else {
                        i++;
                    }
                    j++;
                } while (j < itemCount);
            }
            return i;
        }

        /// <summary>
        /// Counts SubPath clips the same way: one per SubPlayItem, or number_of_Clip_entries when
        /// it has multiple clip entries. Two SubPaths, one with a plain SubPlayItem and one with a
        /// 2-entry item, give 3.
        /// </summary>
        private int getSubPathClipCount([In] ref DBData pDBData)
        {
            Int32 clipCount = 0;
            Int32 subPathIndex = 0;
            PlayList playList = pDBData.playList;
            Int32 subPathCount = playList.number_of_SubPaths;
            if (0 < subPathCount) {
                SubPath[] subPaths = playList.loop_SubPath;
                do {
                    SubPath subPath = subPaths[subPathIndex];
                    Int32 subPlayItemIndex = 0;
                    Int32 subPlayItemCount = subPath.number_of_SubPlayItems;
                    if (0 < subPlayItemCount) {
                        SubPlayItem[] subPlayItems = subPath.loop_SubPlayItem;
                        do {
                            SubPlayItem subPlayItem = subPlayItems[subPlayItemIndex];
                            if (subPlayItem.is_multi_Clip_entries) {
                                clipCount = subPlayItem.multi_clip_entries.number_of_Clip_entries + clipCount;
                            } else {
                                clipCount++;
                            }
                            subPlayItemIndex++;
                        } while (subPlayItemIndex < subPlayItemCount);
                    }
                    subPathIndex++;
                } while (subPathIndex < subPathCount);
            }
            return clipCount;
        }
        #endregion

        /// <summary>
        /// Explicit cleanup: it stops the runtime finalizer running.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}

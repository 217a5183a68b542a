/*
 * Builds binary clip information data from a parsed descriptor and writes it to a file. Generate
 * first runs setOptionalVal, which sizes each section in bits with the calcSize_ methods. That
 * pass fills any section length left at zero, and fills any start address left at zero with the
 * running bit total shifted down to a byte offset. It then hands write to the base class's output,
 * and write emits the header, the sections and their padding words in the same order through the
 * base's set_ methods, passing the EP map to CCreateEPMap and extension data to CExtensionData.
 * The size sums and the writes must stay in step, because the header addresses come from the sums,
 * not from the bytes actually written.
 */
using System;
using System.IO;

namespace DBComp.dBparse
{
    /// <summary>
    /// Holds no output buffer of its own; every write_ method appends through the base class in
    /// call order, so the order of calls in write is the byte layout.
    /// </summary>
    class CGenerateClipInformation : CGenerateBase
    {
        #region フィールド

        /// <summary>
        /// CwdxParseクラスへの参照
        /// </summary>
        private CwdxParse cwdx;

        #endregion

        #region コンスタラクタ

        /// <summary>
        /// The error and warning delegates go to the base class; pBase is only stored.
        /// </summary>
        public CGenerateClipInformation(CwdxParse pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pED, pWD)
        {
            this.cwdx = pBase;
        }

        #endregion

        #region 作成するために必要な付加データを設定する

        /// <summary>
        /// 作成するために必要な付加データを設定する
        /// </summary>
        /// <param name="pDBData"></param>
        private void setOptionalVal(ref CParseClipDescriptor.DBData pDBData)
        {
            uint calc_size = 0;

            // Starts from the 320-bit (40-byte) header plus the ClipInfo size; every size here is
            // in bits, which is why each address is shifted right by 3 to give a byte offset.
            calc_size = this.calcSize_ClipInfo(ref pDBData.clipInfo) + 320;
            // ClipInfoテーブルアドレス設定
            calc_size += get_loopPaddingWordSize(pDBData.loop_Padding_word_1);
            // Only a zero address is derived, so an address taken from the input is kept and the
            // running total carries on regardless of it. Example: ClipInfo at 1440 bits with
            // padding adding nothing gives 1760 bits, so the address becomes 220.
            if (pDBData.sequenceInfo_start_address == 0)
            {
                pDBData.sequenceInfo_start_address = calc_size >>3;
            }

            // The calcSize_ call also fills SequenceInfo's length when zero, so lengths and
            // addresses are both ready before write runs.
            calc_size = this.calcSize_SequenceInfo(ref pDBData.sequenceInfo) + calc_size;
            // SequenceInfoテーブルアドレス設定
            calc_size += get_loopPaddingWordSize(pDBData.loop_Padding_word_2);
            if (pDBData.programInfo_start_address == 0)
            {
                pDBData.programInfo_start_address = calc_size >>3;
            }

            calc_size =  this.calcSize_ProgramInfo(ref pDBData.programInfo) + calc_size;
            // ProgramInfoテーブルアドレス設定
            calc_size += get_loopPaddingWordSize(pDBData.loop_Padding_word_3);
            if (pDBData.CPI_start_address == 0)
            {
                pDBData.CPI_start_address = calc_size >> 3;
            }

            calc_size =  this.calcSize_CPI(ref pDBData.cpi) + calc_size;
            // CPIテーブルアドレス設定
            calc_size += get_loopPaddingWordSize(pDBData.loop_Padding_word_4);
            if (pDBData.clipMark_start_address == 0)
            {
                pDBData.clipMark_start_address = calc_size >> 3;
            }

            // ClipMarkテーブルアドレスとExtensionデータテーブルアドレス設定
            // ClipMarkのサイズ分は加算しなくて良い
            calc_size += get_loopPaddingWordSize(pDBData.loop_Padding_word_5) + 32;
            // With no extension data the address stays 0, and write then emits no extension block.
            if (pDBData.extensionData_start_address == 0 && pDBData.pExtension_data != null )
            {
                pDBData.extensionData_start_address = calc_size >> 3;
            }
            return;
        }

        /// <summary>
        /// ClipInfoテーブルのサイズ計算
        /// </summary>
        /// <param name="pClipInfo"></param>
        /// <returns></returns>
        private uint calcSize_ClipInfo(ref CParseClipDescriptor.ClipInfo pClipInfo)
        {
            // Size in bits of the fixed ClipInfo fields when there are no ATC deltas and no textST
            // data.
            uint calc_size = 1440;
            // TSタイプ情報ブロック
            if (pClipInfo.TS_type_info_block.length == 0)
            {
                // A zero TS_type_info_block length defaults to 30; this changes only the value
                // written, not calc_size.
                pClipInfo.TS_type_info_block.length = 30;
            }

            // ATC 変更
            if (pClipInfo.is_ATC_delta)
            {
                // With ATC deltas the size is replaced, not added to: (entries + 13) * 112, so 2
                // entries give 1680 bits.
                calc_size = (pClipInfo.atc_delta_info.number_of_ATC_delta_entries + (uint)13) * 112;
            }

            // Application type 6 adds 48 bits per font file plus 16, so 2 font files add 2 * 48 +
            // 16 = 112 bits.
            if (pClipInfo.application_type == 6)
            {
                // アプリケーションタイプ依存データ
                calc_size = (uint)((pClipInfo.application_type_textST.number_of_font_files << 4) * 3) + calc_size + 16;
            }

            // The length excludes the 32-bit length field and is in bytes: (1440 - 32) >> 3 = 176.
            // A nonzero length from the input is kept even if it differs from calc_size.
            if (pClipInfo.length == 0)
            {
                pClipInfo.length = (calc_size - 32) >> 3;
            }

            return calc_size;
        }

        /// <summary>
        /// SequenceInfoテーブルのサイズ計算
        /// </summary>
        /// <param name="pSequenceInfo"></param>
        /// <returns></returns>
        private uint calcSize_SequenceInfo(ref CParseClipDescriptor.SequenceInfo pSequenceInfo)
        {
            uint work;
            // 48 bits for the length and the count word; each ATC sequence adds 48 bits plus 112
            // per STC sequence. One ATC sequence with two STC sequences gives 48 + 48 + 224 = 320
            // bits and a length of (320 - 32) >> 3 = 36.
            uint calc_size = 48;
            for (work=0; work < pSequenceInfo.number_of_ATC_sequences; work++)
            {
                // The list must hold at least number_of_ATC_sequences entries or the index lookup
                // throws; the loops in write_SequenceInfo rely on the same count.
                CParseClipDescriptor.ATC_sequence atcSeq = (CParseClipDescriptor.ATC_sequence)pSequenceInfo.loop_ATC_sequence[(int)work];
                // STCシーケンス分のサイズ加算
                calc_size = atcSeq.number_of_STC_sequences * 112u + calc_size + 48;
            }

            if (pSequenceInfo.length == 0)
            {
                pSequenceInfo.length = (calc_size - 32) >> 3;
            }
            return calc_size;
        }

        /// <summary>
        /// ProgramInfoテーブルのサイズ計算
        /// </summary>
        /// <param name="pProgramInfo"></param>
        /// <returns></returns>
        private uint calcSize_ProgramInfo(ref CParseClipDescriptor.ProgramInfo pProgramInfo)
        {
            uint work;
            uint calc_size;
            // プログラムシーケンス数とシーケンステーブル設定
            byte pg_seq = pProgramInfo.number_of_program_sequences;
            // 48 bits for the length and the count, 64 per program sequence, then 32 + 160 = 192
            // bits per stream. One program sequence with two streams gives 48 + 64 + 384 = 496
            // bits and a length of 58.
            calc_size = (uint)(pg_seq << 6) + 48;
            for (work = 0; work < pg_seq; work++)
            {
                CParseClipDescriptor.Program_sequence pgSeq = (CParseClipDescriptor.Program_sequence)pProgramInfo.loop_program_sequences[(int)work];
                byte str_in_ps = pgSeq.number_of_streams_in_ps;
                calc_size = (uint)(str_in_ps << 5) + calc_size;
                for (uint work2 = 0; work2 < str_in_ps; work2++)
                {
                    CParseClipDescriptor.Stream_in_ps psStream = (CParseClipDescriptor.Stream_in_ps)pgSeq.loop_stream_in_ps[(int)work2];
                    calc_size += 160;
                    // A zero coding-info length defaults to 21; the 160 bits counted for the
                    // stream do not depend on it.
                    if (psStream.streamCodingInfo.length == 0)
                    {
                        psStream.streamCodingInfo.length = 21;
                    }
                }
            }

            if (pProgramInfo.length == 0)
            {
                pProgramInfo.length = (calc_size - 32) >> 3;
            }
            return calc_size;
        }

        /// <summary>
        /// CPIテーブルのサイズ計算
        /// </summary>
        /// <param name="pCPI"></param>
        /// <returns></returns>
        private uint calcSize_CPI(ref CParseClipDescriptor.CPI pCPI)
        {
            // CPIデータなし時
            uint calc_size = 32;

            // CPIデータ設定
            CParseClipDescriptor.CPI_data cpiData = pCPI.cpi_data;
            // Without CPI data the section is only its 32-bit length field; with data,
            // CCreateEPMap's EP map size is added to that 32.
            if (cpiData != null)
            {
                // EPサイズ加算 EPマップサイズ
                calc_size = CCreateEPMap.calcSize_EPmap(cpiData.ep_map) + 32;
            }
            // The length stays 0 when there is no CPI data, which is what tells write_CPI to emit
            // only the length field.
            if ((pCPI.length == 0) && (pCPI.cpi_data != null))
            {
                pCPI.length = (calc_size - 32) >> 3;
            }
            return calc_size;
        }

        #endregion

        #region ClipInformationFileのパース情報からデータを作成

        /// <summary>
        /// ClipInformationFileのパース情報からデータを作成
        /// </summary>
        /// <param name="pDBData"></param>
        /// <summary>
        /// Writes a clip information file (.clpi) to pFileName: derived lengths and addresses, size check, then the bytes.
        /// </summary>
        public void Generate(ref CParseClipDescriptor.DBData pDBData, string pFileName)
        {
            // Lengths and addresses must be filled before writing, because the header carries the
            // addresses ahead of the sections they point to.
            setOptionalVal(ref pDBData);
            // A ref parameter cannot be used inside a lambda, so write receives a local assigned
            // after setOptionalVal has updated pDBData.
            CParseClipDescriptor.DBData data = pDBData;
            output(pFileName, () => write(ref data));
        }

        /// <summary>
        /// The field order must match the order setOptionalVal sums; moving or adding a write
        /// without changing the size calculation leaves the header addresses pointing at the wrong
        /// bytes. Padding word 6 comes last and is not part of any address.
        /// </summary>
        private void write( ref CParseClipDescriptor.DBData pDBData )
        {
            // Type indicator
            this.set_string(pDBData.type_indicator,4);

            // Version number
            this.set_string(pDBData.version_number, 4);

            // SequenceInfo_start_address
            this.set_integer(pDBData.sequenceInfo_start_address);

            // ProgramInfo start address
            this.set_integer(pDBData.programInfo_start_address);

            // CPI Start address
            this.set_integer(pDBData.CPI_start_address);

            // ClipMark table address
            this.set_integer(pDBData.clipMark_start_address);

            // Extension data table address
            this.set_integer(pDBData.extensionData_start_address);

            // Reserve For Future Use
            this.set_reservedForFutureUse(pDBData.reserved_for_future_use, 12);

            // ClipInfoインフォメーション
            this.write_ClipInfo(ref pDBData.clipInfo);

            // get Padding word
            this.set_loopPaddingWord(pDBData.loop_Padding_word_1);

            // SequenceInfoインフォメーション
            this.write_SequenceInfo(ref pDBData.sequenceInfo);

            // get Padding word
            this.set_loopPaddingWord(pDBData.loop_Padding_word_2);
            
            // ProgramInfoインフォメーション
            this.write_ProgramInfo(ref pDBData.programInfo);

            // get Padding word
            this.set_loopPaddingWord(pDBData.loop_Padding_word_3);

            // CPIインフォメーション
            this.write_CPI(ref pDBData.cpi);

            // get Padding word
            this.set_loopPaddingWord(pDBData.loop_Padding_word_4);

            // ClipMarkインフォメーション
            this.write_ClipMark(ref pDBData.clipMark);

            // get Padding word
            this.set_loopPaddingWord(pDBData.loop_Padding_word_5);

            // ExtensionDataインフォメーション
            CExtensionData extensionData = pDBData.pExtension_data;
            // Extension data writes itself through this generator, so it lands right after padding
            // word 5, at the offset setOptionalVal derived.
            if (extensionData != null)
            {
                extensionData.Generate(this);
            }

            // get Padding word
            this.set_loopPaddingWord(pDBData.loop_Padding_word_6);

            return;
        }

        /// <summary>
        /// ClipInfoインフォメーションを作成
        /// </summary>
        /// <param name="pClipInfo"></param>
        private void write_ClipInfo(ref CParseClipDescriptor.ClipInfo pClipInfo)
        {
            // Packs four fields into one ulong: application_type in the lowest byte,
            // clip_stream_type above it, reserved_for_future_use_1 from bit 16 and length from bit
            // 32. Length 176, reserved 0 and both types 1 give 0x000000B000000101.
            this.set_integer(
                (
                    ((
                        (
                            (ulong)pClipInfo.length << 16
                        ) | (uint)pClipInfo.reserved_for_future_use_1
                    ) << 8
                    ) | (uint)pClipInfo.clip_stream_type
                ) << 8 | (uint)pClipInfo.application_type
            );
            
            // Bit 0 carries the ATC delta flag; the reserved value is shifted above it.
            this.set_integer(
                (
                    // ATC 変更確認      
                    ( pClipInfo.is_ATC_delta ? (uint)1 : 0 )
                    // 予約領域
                    | ( pClipInfo.reserved_for_future_use_2 << 1)
                )
            );

            // 64ブロック
            this.set_integer(
                (
                   (ulong)pClipInfo.TS_recording_rate << 32
                    // 1本の映像素材に含まれる
                    // TSパケットの個数
                    | pClipInfo.number_of_source_packets
                )
            );
            
            this.set_reservedForFutureUse(pClipInfo.reserved_for_future_use_3 , 128);

            // length of TS_type_info_block
            this.set_integer(pClipInfo.TS_type_info_block.length);

            // validity_flags
            this.set_byte(pClipInfo.TS_type_info_block.validity_flags);

            // format_identifier
            this.set_byteArray(pClipInfo.TS_type_info_block.format_identifier);

            // network_information
            this.set_byteArray(pClipInfo.TS_type_info_block.network_information);

            // stream_format_name
            this.set_byteArray(pClipInfo.TS_type_info_block.stream_format_name);

            // 変更有無設定
            if (pClipInfo.is_ATC_delta)
            {
                CParseClipDescriptor.ATC_delta_info atcDeltaInfo = pClipInfo.atc_delta_info;

                // Reserved value in the high byte, entry count in the low byte; the ushort cast
                // drops anything above 16 bits.
                this.set_integer(
                    (ushort)
                        (
                            // 予約領域
                            atcDeltaInfo.reserved_for_future_use << 8
                            // エントリー数設定
                            | atcDeltaInfo.number_of_ATC_delta_entries

                        )
                );

                // Loops on the count from the descriptor, so loop_ATC_delta_entries must hold at
                // least that many entries.
                for (ushort i = 0; i < pClipInfo.atc_delta_info.number_of_ATC_delta_entries; i++)
                {
                    CParseClipDescriptor.ATC_delta_entry loop_ATC_delta_entries = (CParseClipDescriptor.ATC_delta_entry)pClipInfo.atc_delta_info.loop_ATC_delta_entries[(int)i];
                    
                    // 変化量
                    this.set_integer(loop_ATC_delta_entries.ATC_delta);

                    // クリップ名
                    this.set_string(loop_ATC_delta_entries.following_Clip_Information_file_name,5);

                    // クリップコーデック識別子
                    this.set_string(loop_ATC_delta_entries.clip_codec_identifier,4);

                    // 予約領域
                    this.set_reservedForFutureUse(loop_ATC_delta_entries.reserved_for_future_use);

                }
            }

            // アプリケーションタイプ依存データ
            if (pClipInfo.application_type == 6)
            {
                CParseClipDescriptor.Application_type_textST appTypeTextST = pClipInfo.application_type_textST;

                // Same layout as the ATC delta word: reserved value in the high byte, font file
                // count in the low byte.
                this.set_integer(
                    (ushort)
                        (
                            appTypeTextST.reserved_for_future_use << 8
                            | appTypeTextST.number_of_font_files
                        )
                );

                for (ushort i = 0; i < pClipInfo.application_type_textST.number_of_font_files; i++)
                {
                    CParseClipDescriptor.Font_file_data loop_font_file_name = (CParseClipDescriptor.Font_file_data)pClipInfo.application_type_textST.loop_font_file_name[(int)i];

                    // Each font file name is written as a fixed 5-character string.
                    this.set_string(loop_font_file_name.font_file_name, 5);
                    this.set_reservedForFutureUse(loop_font_file_name.reserved_for_future_use);

                }
            }

        }

        /// <summary>
        /// SequenceInfoインフォメーションを作成
        /// </summary>
        /// <param name="pSequenceInfo"></param>
        private void write_SequenceInfo(ref CParseClipDescriptor.SequenceInfo pSequenceInfo)
        {
            this.set_integer(pSequenceInfo.length);

            // Reserved value in the high byte, ATC sequence count in the low byte.
            this.set_integer(
                (ushort)
                    (
                        pSequenceInfo.reserved_for_word_align << 8
                        // シーケンス数設定
                        | pSequenceInfo.number_of_ATC_sequences
                    )
            );

            ushort work;

            for (work=0; work<pSequenceInfo.number_of_ATC_sequences; work++)
            {
                CParseClipDescriptor.ATC_sequence atc_sequence = (CParseClipDescriptor.ATC_sequence)pSequenceInfo.loop_ATC_sequence[work];
                // SPNのStart設定
                this.set_integer(atc_sequence.SPN_ATC_start);
                
                // STC sequence count in the high byte, offset_STC_id in the low byte.
                this.set_integer(
                    (ushort)(
                    // ストリームシーケンス数設定
                    atc_sequence.number_of_STC_sequences << 8
                    // Stream IDオフセット設定
                    | atc_sequence.offset_STC_id)
                );


                for (ushort subSeqloop = 0; subSeqloop < atc_sequence.number_of_STC_sequences; subSeqloop++)
                {
                    // Each STC sequence is the PCR PID, the start packet number, then one ulong
                    // with the start time in its upper 32 bits and the end time in its lower 32.
                    CParseClipDescriptor.STC_sequence stcInfo = (CParseClipDescriptor.STC_sequence)atc_sequence.loop_STC_sequence[subSeqloop];
                    // PCR PIDの設定
                    this.set_integer(stcInfo.PCR_PID);

                    // SPN_startの設定
                    this.set_integer(stcInfo.SPN_STC_start);

                    // STC_startの設定
                    this.set_integer(
                        (
                            (ulong)stcInfo.presentation_start_time << 32
                            | stcInfo.presentation_end_time
                        )
                    );

                }
            }
        }

        /// <summary>
        /// ProgramInfoインフォメーションを作成
        /// </summary>
        /// <param name="pProgramInfo"></param>
        private void write_ProgramInfo(ref CParseClipDescriptor.ProgramInfo pProgramInfo)
        {
            this.set_integer(pProgramInfo.length);

            this.set_integer(
                (ushort)
                    (
                            pProgramInfo.reserved_for_word_align << 8
                        // プログラム数設定
                        | pProgramInfo.number_of_program_sequences
                    )
            );

            for (ushort program_loop = 0; program_loop < pProgramInfo.number_of_program_sequences; program_loop++)
            {

                CParseClipDescriptor.Program_sequence program_sequences = (CParseClipDescriptor.Program_sequence)pProgramInfo.loop_program_sequences[program_loop];
                this.set_integer(program_sequences.SPN_program_sequence_start);

                // Packs a uint with the PID from bit 16, the stream count in bits 8 to 15 and the
                // reserved value in bits 0 to 7. PID 0x0100 with 2 streams and reserved 0 gives
                // 0x01000200.
                this.set_integer(
                    (uint)
                        (
                            (
                                (program_sequences.program_map_PID << 8
                                // ストリーム数設定
                                | program_sequences.number_of_streams_in_ps
                                ) << 8
                            | program_sequences.reserved_for_future_use
                            )
                        )
                );


                for (ushort stream_loop = 0;stream_loop < program_sequences.number_of_streams_in_ps; stream_loop++)
                {
                    // ストリームPID設定
                    CParseClipDescriptor.Stream_in_ps stream_in_ps = (CParseClipDescriptor.Stream_in_ps)program_sequences.loop_stream_in_ps[(int)stream_loop];
                    this.set_integer(stream_in_ps.stream_PID);

                    // StreamCoding情報設定
                    this.write_StreamCodingInfo(ref stream_in_ps.streamCodingInfo);
                }
            }

        }

        /// <summary>
        /// CPIインフォメーションを作成
        /// </summary>
        /// <param name="pCPI"></param>
        private void write_CPI(ref CParseClipDescriptor.CPI pCPI)
        {
            this.set_integer(pCPI.length);

            // A nonzero length is taken to mean cpi_data is set; calcSize_CPI leaves the length at
            // 0 when it is not.
            if (pCPI.length != 0)
            {
                // CPIデータが設定されている場合

                CParseClipDescriptor.CPI_data cpi_data = pCPI.cpi_data;
                // CPI_type in the low 4 bits, reserved value shifted above it.
                this.set_integer((ushort)((cpi_data.CPI_type & 0x0f) | (ushort)(cpi_data.reserved_for_word_align << 4)));

                    // CPIデータの設定
                CCreateEPMap.write_EPmap(this,pCPI.cpi_data.ep_map);
            }
        }

        /// <summary>
        /// ClipMarkインフォメーションを作成
        /// </summary>
        /// <param name="pClipMark"></param>
        private void write_ClipMark(ref CParseClipDescriptor.ClipMark pClipMark)
        {
            // Only the length field is written; no ClipMark contents are emitted.
            this.set_integer(pClipMark.length);
        }

        /// <summary>
        /// StreamCodingInfoを作成
        /// </summary>
        /// <param name="pStreamCodingInfo"></param>
        private void write_StreamCodingInfo(ref CParseClipDescriptor.StreamCodingInfo pStreamCodingInfo)
        {
            // Coding-info length in the high byte, stream_coding_type in the low byte. The body
            // after it depends on the first non-null of pVideo, pAudio, pPG and pIG, falling back
            // to pTextST, which must then be set.
            this.set_integer(
                (ushort)
                    (
                        pStreamCodingInfo.length << 8 
                        | pStreamCodingInfo.stream_coding_type
                    )
            );

            // 映像 ストリーム
            CParseClipDescriptor.CodingInfo_video cv = pStreamCodingInfo.pVideo;
            // From the top bit down: video_format in bits 28 to 31, frame_rate in 24 to 27,
            // aspect_ratio in 20 to 23, reserved_for_future_use_1 in 18 to 19, cc_flag in bit 17
            // and reserved_for_future_use_2 in bits 0 to 16. Format 6, frame rate 4 and aspect 3,
            // with the rest zero, give 0x64300000.
            if (cv != null)
            {
                // 0x02
                // 0x1b
                this.set_integer((uint)(
                    (
                        (
                           (
                             (
                               (
                                    ((cv.frame_rate & 0x0f) | (cv.video_format << 4)) << 4
                            )
                                | (cv.aspect_ratio & 0x0f)
                            ) << 2
                        )
                        | (cv.reserved_for_future_use_1 & 0x03)
                    ) << 1
                    | (cv.cc_flag ? (ushort)1 : 0))
                    << 17 
                    | (
                        cv.reserved_for_future_use_2 & 0x1ffff
                    )
                ));

                // ISRC設定
                this.write_ISRC(ref pStreamCodingInfo.pVideo.isrc);

                // 予約領域
                this.set_reservedForFutureUse(pStreamCodingInfo.pVideo.reserved_for_future_use_3);
            }
            else
            {
                // 音声 ストリーム
                CParseClipDescriptor.CodingInfo_audio ca = pStreamCodingInfo.pAudio;
                // One byte with audio_presentation_type in the high nibble and sampling_frequency
                // in the low nibble; type 3 with frequency 1 gives 0x31.
                if (ca != null)
                {
                    // 0x03 
                    // 0x80
                    this.set_byte(
                        (byte)(
                                (ca.sampling_frequency & 0x0f)
                                | (ca.audio_presentation_type << 4)
                            )
                    );

                    // The language code is a fixed 3-character string, followed by the ISRC and
                    // the reserved data.
                    this.set_string(pStreamCodingInfo.pAudio.audio_language_code, 3);
                    
                    this.write_ISRC(ref pStreamCodingInfo.pAudio.isrc);

                    this.set_reservedForFutureUse(pStreamCodingInfo.pAudio.reserved_for_future_use);
                }
                else
                {
                    CParseClipDescriptor.CodingInfo_PGIG pg;
                    // PG ストリーム
                    pg = pStreamCodingInfo.pPG;
                    // PG and IG streams share one layout: a 3-character language code, reserved
                    // data, the ISRC, then more reserved data.
                    if (pg != null)
                    {
                        // 0x90
                        this.set_string(pg.language_code, 3);

                        // 予約領域
                        this.set_reservedForFutureUse(pStreamCodingInfo.pPG.reserved_for_future_use_1);

                        // ISRC設定
                        this.write_ISRC(ref pStreamCodingInfo.pPG.isrc);
                        
                        // 予約領域
                        this.set_reservedForFutureUse(pStreamCodingInfo.pPG.reserved_for_future_use_2);
                        
                    }
                    else
                    {
                        CParseClipDescriptor.CodingInfo_PGIG ig;
                        // IG ストリーム
                        ig = pStreamCodingInfo.pIG;
                        if (ig != null)
                        {
                            // 0x91
                            this.set_string(ig.language_code, 3);

                            // 予約領域
                            this.set_reservedForFutureUse(pStreamCodingInfo.pIG.reserved_for_future_use_1);

                            // ISRC設定
                            this.write_ISRC(ref pStreamCodingInfo.pIG.isrc);

                            // 予約領域
                            this.set_reservedForFutureUse(pStreamCodingInfo.pIG.reserved_for_future_use_2);
                        }
                        else
                        {
                            // Text subtitle layout: character_code as a single byte, then the
                            // 3-character language code, the ISRC and reserved data.
                            CParseClipDescriptor.CodingInfo_textST ct;

                            // ST ストリーム
                            ct = pStreamCodingInfo.pTextST;
                            // 0x92
                            this.set_byte(ct.character_code);

                            this.set_string(pStreamCodingInfo.pTextST.textST_language_code, 3);
                            // ISRC設定
                            this.write_ISRC(ref pStreamCodingInfo.pTextST.isrc);

                            // 予約領域
                            this.set_reservedForFutureUse(pStreamCodingInfo.pTextST.reserved_for_future_use);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ISRCを作成
        /// </summary>
        /// <param name="pISRC"></param>
        private void write_ISRC(ref CParseClipDescriptor.ISRC pISRC)
        {
            // An ISRC is four fixed-width strings of 2, 3, 2 and 5 characters, 12 in all.
            this.set_string(pISRC.country_code, 2);

            this.set_string(pISRC.copyright_holder, 3);

            this.set_string(pISRC.recording_year, 2);

            this.set_string(pISRC.recording_number, 5);
        }

        /// <summary>
        /// データサイズ取得
        /// </summary>
        /// <param name="pDBData"></param>
        /// <returns></returns>
        private uint getDBSize(ref CParseClipDescriptor.DBData pDBData)
        {
            // Sums in bytes, not bits: 0x2c is the 40-byte header plus ClipInfo's 4-byte length
            // field, each padding word counts as 2 bytes, and each further +4 is the next
            // section's length field.
            uint calc_size = pDBData.clipInfo.length + 0x2c;
            calc_size = ((uint)pDBData.loop_Padding_word_1.Count << 1) + calc_size + 4;
            calc_size = pDBData.sequenceInfo.length + calc_size;
            calc_size = ((uint)pDBData.loop_Padding_word_2.Count << 1) + calc_size + 4;
            calc_size = pDBData.programInfo.length + calc_size;
            calc_size = ((uint)pDBData.loop_Padding_word_3.Count << 1) + calc_size + 4;
            calc_size = pDBData.cpi.length + calc_size;
            calc_size = ((uint)pDBData.loop_Padding_word_4.Count << 1) + calc_size + 4;
            calc_size = pDBData.clipMark.length + calc_size;
            calc_size = ((uint)pDBData.loop_Padding_word_5.Count << 1) + calc_size;
            // Extension data is counted only when its address is nonzero, using the length
            // GetDBData reports plus 4.
            if (pDBData.extensionData_start_address != 0)
            {
                calc_size = pDBData.pExtension_data.GetDBData().length + calc_size + 4;
            }
            return ((uint)pDBData.loop_Padding_word_6.Count << 1) + calc_size;
        }
        #endregion

        #region このオブジェクトを使用しているすべてのリソースをクリーンアップします。

        /// <summary>
        /// このオブジェクトを使用しているすべてのリソースをクリーンアップします。
        /// </summary>
        public void Cleanup()
        {
            // Only stops the runtime from running a finalizer for this object; nothing is released
            // here.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}

/*
 * Serializes an extension data structure into a CGenerateBase writer: a length, a data block start
 * address and an entry directory, followed by typed data blocks such as PiP metadata, STN tables
 * per play item, LPCM down-mix coefficients, an active video window, sub path extensions, program
 * info, extent start points and CPI. setOptionalVal walks data_blocks and sizes each block through
 * its get...Length helper, which also fills zero length fields inside nested items. It rounds
 * lengths to 4-byte multiples and records each entry's start address and each block's unaligned
 * end in m_NoPaddingExtDataStartAddress. Generate then writes everything, inserting zero bytes
 * wherever the aligned and unaligned figures differ. GetDBData exposes the ExtensionData struct by
 * reference so callers can fill it in place before sizing and writing.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace DBComp.dBparse
{
    class CExtensionData : CParseBase
    {
        #region 構造体、列挙型宣言

        /// <summary>
        /// One directory entry; Generate writes its four fields in order, and setOptionalVal counts
        /// 12 bytes per entry for them.
        /// </summary>
        public class ExtDataEntry
        {
            public ushort ID1;// 16 bits
            public ushort ID2;// 8bits
            /// <summary>
            /// Byte offset of the entry's data block, set by setOptionalVal and counted from the
            /// first byte of the structure's own length field. With two entries and no padding
            /// words the first block starts at 2*12+8+4 = 36.
            /// </summary>
            public uint ext_data_start_address;//32 bits
            /// <summary>
            /// Size of the block in bytes as setOptionalVal computes it, including the block's own
            /// 4-byte length field where the block has one; an ExtentStartPoint with no points gets
            /// 0.
            /// </summary>
            public uint ext_data_length;//32bits
        }

        /// <summary>
        /// Root of the serialized data; a struct, so GetDBData returns it by reference to let
        /// callers change the instance held in m_ExData rather than a copy.
        /// </summary>
        public struct ExtensionData
        {
            // The first 128 bits of the Data Block are fixed and specified below.
            //      extension_data() {
            public uint length;// 32 bits
            /// <summary>
            /// Filled by setOptionalVal as the header size plus the 4-byte length field, so it
            /// points just past the directory and padding words.
            /// </summary>
            public uint data_block_start_address;// 32 bits
            /// <summary>
            /// Generate writes this as exactly 3 reserved bytes, and setOptionalVal counts those 3
            /// bytes in its fixed 8-byte header.
            /// </summary>
            public byte[] reserved_for_word_align;//  24 bits
            /// <summary>
            /// Drives both loops in Generate, while setOptionalVal loops over data_blocks.Length
            /// and indexes ext_data_entry with the same index, so the count, ext_data_entry and
            /// data_blocks must all agree; as a byte it allows at most 255 entries.
            /// </summary>
            public byte number_of_ext_data_entries;// 8 bits
            /// <summary>
            /// Indexed in parallel with data_blocks: entry i describes block i, and setOptionalVal
            /// writes its start address and length.
            /// </summary>
            public ExtDataEntry[] ext_data_entry;//  number_of_ext_data_entries * 64 bits
            //ext_data_entry() {
            //    ID1 //  16 bits
            //    ID2 //  8 bits
            //    reserved_for_future_use//  8 bits
            //    ext_data_start_address// 32 bits
            //    ext_data_length// 32 bits
            //}
            public ArrayList loop_Padding_word; //     for (k=0 ; k<N_PAD ; k++) {
            // When required, Data Block shall have two-byte padding_word() 
            // immediately after the size field in order to preserve 
            // word alignment of the fields following the size field.
            //      }
            public DataBlock[] data_blocks; // 以下は data_block_start_address の計算後に作成する
        }

        /// <summary>
        /// Empty base of every block kind; Generate and setOptionalVal compare GetType() with
        /// typeof, so only these exact classes are recognized and a class derived from one of them
        /// matches no branch.
        /// </summary>
        public class DataBlock
        {
        }

        /// <summary>
        /// Base for the two luma key variants; writePipMetaData casts to IsLumaKey1 or IsLumaKey0
        /// according to flags.is_luma_key.
        /// </summary>
        public class SelectLumaKey
        {
        }

        /// <summary>
        /// Variant used when is_luma_key is false; its one 16-bit field takes the same 2 bytes as
        /// the other variant, so the header size stays 14 bytes either way.
        /// </summary>
        public class IsLumaKey0 : SelectLumaKey
        {
            //  is_luma_key=0時
            public ushort reserved_for_future_use;//     16 bits
        }

        /// <summary>
        /// Variant used when is_luma_key is true; writePipMetaData writes the reserved byte first,
        /// then the limit byte.
        /// </summary>
        public class IsLumaKey1 : SelectLumaKey
        {
            //  is_luma_key=1時
            public byte reserved_for_future_use;//     8 bits
            /// <summary>
            /// Written as the second of the two luma key bytes.
            /// </summary>
            public byte upper_limit_luma_key;//     8 bits
        }

        /// <summary>
        /// PiP metadata block; setOptionalVal stores getPipMetadetaLength's result in length, a
        /// count that leaves out the 4-byte length field itself.
        /// </summary>
        public class PipMetaData : DataBlock
        {
            // The remaining fields defined below may be interleaved with fixed size padding bytes, if required.
            public uint length;//     32 bits
            /// <summary>
            /// Number of headers and of metadata blocks alike; both arrays must hold at least this
            /// many elements, since every loop is bounded by this count and not by array length.
            /// </summary>
            public ushort number_of_metadata_block_entries;//     16 bits
            /// <summary>
            /// Parallel to metadata_block: header i receives the start address of block i from
            /// getPipMetadetaLength.
            /// </summary>
            public MetadataBlockHeader[] metadata_block_header;
            //      for (i=0 ; i<number_of_metadata_block_entries ; i++) {
            //          metadata_block_header() {
            //              ref_to_PlayItem_id//     16 bits
            //              ref_to_secondary_video_stream_id //     8 bits
            //              reserved_for_future_use_1//     8 bits
            //              pip_timeline_type//     4 bits
            //              is_luma_key//     1 bit
            //              trick_playing_flag//     1 bit
            //              reserved_for_word_align//     10 bits
            //              if (is_luma_key==1b) {
            //                  select_luma_key( ) {
            //                      reserved_for_future_use//     8 bits
            //                      upper_limit_luma_key//     8 bits
            //                  }
            //              }
            //              else if (is_luma_key==0b) {
            //                  select_luma_key( ) {
            //                      reserved_for_future_use//     16 bits
            //                  }
            //              }
            //              reserved_for_future_use_2//     32 bits
            //              metadata_block_data_start_address//     32 bits
            //          }
            //      }
            public ArrayList loop_Padding_word; //     for (k=0 ; k<N_PAD ; k++) {
            // When required, Data Block shall have two-byte padding_word() 
            // immediately after the size field in order to preserve 
            // word alignment of the fields following the size field.
            //      }
            // At this stage of the syntax definition, the contents of the Data Block
            // may have access unit boundaries that do not occur at fixed interval boundaries; 
            // as such, PiP elementary stream data is SEGMENTED into separate M2TS files on a ¼ second basis, 
            // instead of on a fixed time interval basis (e.g., on 1-second intervals).
            // This exception to the general rule of fixed interval boundaries will be defined
            // in the case of PiP elementary streams since metadata may be correlated 
            // to each video frame and a segmentation boundary could disrupt 
            // cross-correlation of the picture and metadata, if such boundaries do not match 
            // video frame boundaries.
            public MetadataBlock[] metadata_block;
            //      for (i=0 ;i<number_of_metadata_block_entries ; i++){
            //          metadata_block(){
            //              metadata_block_data() {
            //                  number_of_pip_metadata_entries//     16 bits
            //                  for (i=0 ; i<number_of_pip_metadata_entries ; i++) {
            //                      pip_metadata() { 
            //                          pip_metadata_time_stamp//     32 bits
            //                          pip_composition_metadata() {
            //                              pip_horizontal_position//     12 bits
            //                              pip_vertical_position//     12 bits
            //                              pip_scale//     4 bits
            //                              reserved_for_future_use//     4 bits
            //                          }
            //                      }
            //                  }
            //              }
            // When required, every PiP elementary stream data shall have two-byte padding_word() at
            // the tail byte of the Byte Range. (PiP elementary stream shall not have
            // any useful byte after PiP_metadata_block_ranges()
            //          }
            //      }
            //  }
        }

        /// <summary>
        /// One PiP header; writePipMetaData emits 2+1+1+2+2+2+4 bytes, which is the 14 per header
        /// that getPipMetadetaLength counts.
        /// </summary>
        public class MetadataBlockHeader
        {
            /// <summary>
            /// Written first, as a 16-bit value.
            /// </summary>
            public ushort ref_to_PlayItem_id;//     16 bits
            /// <summary>
            /// Written as one byte right after the PlayItem id.
            /// </summary>
            public byte ref_to_secondary_video_stream_id;//     8 bits
            /// <summary>
            /// Written through set_reservedForFutureUse after the stream id.
            /// </summary>
            public byte reserved_for_future_use_1;//     8 bits
            /// <summary>
            /// Only the low 4 bits survive: the value is shifted into bits 15..12 and masked with
            /// 0xF000.
            /// </summary>
            public byte pip_timeline_type;//     4 bits
            /// <summary>
            /// is_luma_key lands in bit 11 and trick_playing_flag in bit 10 of the packed word, and
            /// is_luma_key also picks which Select_luma_key variant is written.
            /// </summary>
            public Flags flags;
            /// <summary>
            /// Only the low 10 bits are kept, filling bits 9..0 of the packed word.
            /// </summary>
            public ushort reserved_for_word_align;//     10 bits
            /// <summary>
            /// Must be an IsLumaKey1 when flags.is_luma_key is true and an IsLumaKey0 otherwise;
            /// the as cast gives null for any other object and the field read then throws.
            /// </summary>
            public SelectLumaKey Select_luma_key; // is_luma_keyに依存

            /// <summary>
            /// getPipMetadetaLength counts this field as 2 of the 14 header bytes.
            /// </summary>
            public ushort reserved_for_future_use_2;//     16 bits
            /// <summary>
            /// Filled by getPipMetadetaLength with the block's offset counted from the first byte
            /// of the PipMetaData length field.
            /// </summary>
            public uint metadata_block_data_start_address;//     32 bits
        }

        /// <summary>
        /// One PiP metadata entry: 4 bytes of time stamp plus 4 bytes of packed composition data,
        /// the 8 bytes per entry that getPipMetadetaLength adds.
        /// </summary>
        public class PipMetadata
        {
            //          metadata_block(){
            //              metadata_block_data() {
            ///                  number_of_pip_metadata_entries//     16 bits
            //                  for (i=0 ; i<number_of_pip_metadata_entries ; i++) {
            //                      pip_metadata() { 
            public uint pip_metadata_time_stamp;//     32 bits
            /// <summary>
            /// Packed by writePipMetaData into one 32-bit value: horizontal, vertical, scale,
            /// reserved.
            /// </summary>
            public PipCompositionMetadata pip_composition_metadata;
            //                          pip_composition_metadata() {
            //                              pip_horizontal_position//     12 bits
            //                              pip_vertical_position//     12 bits
            //                              pip_scale//     4 bits
            //                              reserved_for_future_use//     4 bits
            //                          }
        }

        /// <summary>
        /// One metadata block; its size is 2 bytes of count, 8 bytes per entry and 2 bytes per
        /// padding word.
        /// </summary>
        public class MetadataBlock
        {
            //          metadata_block(){
            public MetadataBlockData metadata_block_data;
            //              metadata_block_data() {
            //                  number_of_pip_metadata_entries//     16 bits
            //                  for (i=0 ; i<number_of_pip_metadata_entries ; i++) {
            //                      pip_metadata() { 
            //                          pip_metadata_time_stamp//     32 bits
            //                          pip_composition_metadata() {
            //                              pip_horizontal_position//     12 bits
            //                              pip_vertical_position//     12 bits
            //                              pip_scale//     4 bits
            //                              reserved_for_future_use//     4 bits
            //                          }
            //                      }
            //                  }
            //              }
            public ArrayList loop_Padding_word;
            //              for (k=0 ; k<N_PAD ; k++) {
            //              When required, every PiP elementary stream data shall have two
            //              - byte padding_word() at
            //              the tail byte of the Byte Range. (PiP elementary stream shall not have
            //              any useful byte after PiP_metadata_block_ranges()
            //              }
            //          }
        }

        /// <summary>
        /// Held by value inside MetadataBlock.
        /// </summary>
        public struct MetadataBlockData
        {
            /// <summary>
            /// Bounds the write loop; pip_metadata must hold at least this many entries.
            /// </summary>
            public ushort number_of_pip_metadata_entries;//     16 bits
            /// <summary>
            /// Read by index up to number_of_pip_metadata_entries.
            /// </summary>
            public PipMetadata[] pip_metadata;
        }

        /// <summary>
        /// Value type packed into 32 bits by writePipMetaData.
        /// </summary>
        public struct PipCompositionMetadata
        {
            /// <summary>
            /// Shifted left by 12 and then by 8 more, so it fills the top 12 bits of the packed
            /// word.
            /// </summary>
            public ushort pip_horizontal_position;//     12 bits
            /// <summary>
            /// Masked to 12 bits before packing.
            /// </summary>
            public ushort pip_vertical_position;//     12 bits
            /// <summary>
            /// Masked to 4 bits before packing.
            /// </summary>
            public byte pip_scale;//     4 bits
            /// <summary>
            /// Masked to 4 bits and placed in the lowest nibble.
            /// </summary>
            public byte reserved_for_future_use;//     4 bits
        }

        /// <summary>
        /// Coding info for one stream, held by value in Stream_in_ps; getProgramInfoSSSize sets
        /// length when it is 0, and write_StreamCodingInfoSS always writes length and type as one
        /// 16-bit word.
        /// </summary>
        public struct StreamCodingInfoSS
        {
            // Stream Coding Info for SS
            //      MVC_Dependent_view_video_stream_coding_info() {	// stream_coding_type == 0x20 のとき
            //              video_format//     4 bits
            //              frame_rate//     4 bits
            //              aspect_ratio//     4 bits
            //              reserved_for_future_use_1//     2 bits
            //              cc_flag//     1 bit
            //              reserved_for_future_use_2//     17 bits
            //              ISRC() {
            //                  country_code//     2 * 8 bits
            //                  copyright_holder//     3 * 8 bits
            //                  recording_year//     2 * 8 bits
            //                  recording_number//     5 * 8 bits
            //              }
            //              reserved_for_future_use_3//     16 bits
            //      }
            public byte length;
            /// <summary>
            /// Written as the low byte of the header word, with length in the high byte.
            /// </summary>
            public byte stream_coding_type;	// stream_coding_type == 0x20 のとき
            /// <summary>
            /// When null only the 2-byte header is written, and getProgramInfoSSSize adds no body
            /// bytes for the stream.
            /// </summary>
            public MVCDependentViewVideoStreamCodingInfo MVC_Dependent_view_video_stream_coding_info;
        }
        /// <summary>
        /// Body written after the StreamCodingInfoSS header: one packed 32-bit word, the 12-byte
        /// ISRC and a reserved value, 160 bits in all.
        /// </summary>
        public class MVCDependentViewVideoStreamCodingInfo
        {
            // Stream Coding Info for SS
            //      MVC_Dependent_view_video_stream_coding_info() {	// stream_coding_type == 0x20 のとき
            public byte video_format;
            /// <summary>
            /// Masked to 4 bits and packed after video_format, which is shifted in unmasked.
            /// </summary>
            public byte frame_rate;
            /// <summary>
            /// Masked to 4 bits.
            /// </summary>
            public byte aspect_ratio;
            /// <summary>
            /// Masked to 2 bits.
            /// </summary>
            public byte reserved_for_future_use_1;
            /// <summary>
            /// Takes one bit, between the 2-bit reserved field and the 17-bit reserved field.
            /// </summary>
            public bool cc_flag;
            /// <summary>
            /// Masked to 17 bits to fill the bottom of the packed word.
            /// </summary>
            public uint reserved_for_future_use_2;
            /// <summary>
            /// Written by write_ISRC right after the packed word.
            /// </summary>
            public ISRC isrc;
            //              ISRC() {
            public uint reserved_for_future_use_3;
            /// <summary>
            /// Leaves every field at its default; isrc starts with null strings.
            /// </summary>
            public MVCDependentViewVideoStreamCodingInfo()
            {
            }
        }
        /// <summary>
        /// Written by write_ISRC as four fixed-width strings of 2, 3, 2 and 5 characters, 12 bytes
        /// in all.
        /// </summary>
        public struct ISRC
        {
            /// <summary>
            /// Written with width 2.
            /// </summary>
            public String country_code;
            /// <summary>
            /// Written with width 3.
            /// </summary>
            public String copyright_holder;
            /// <summary>
            /// Written with width 2.
            /// </summary>
            public String recording_year;
            /// <summary>
            /// Written with width 5.
            /// </summary>
            public String recording_number;
        }
        public class CodingInfo_audio // for SS
        {
            public byte audio_presentation_type;
            public byte sampling_frequency;
            public String audio_language_code;
            public ISRC isrc;
            public uint reserved_for_future_use;
            public CodingInfo_audio()
            {
            }
        }
        public class CodingInfo_PGIG // for SS
        {
            //      stream_coding_info() {
            //          length//     8 bits
            //          stream_coding_type//     8 bits
            //          if (stream_coding_type==の時) {
            //              PGIG_coding_info() {
            //                  language_code
            public String language_code;
            //                  reserved_for_future_use_1
            public byte reserved_for_future_use_1;
            //                  reserved_for_future_use_1
            public ISRC isrc;
            //                  ISRC() {
            //                  reserved_for_future_use_2
            public uint reserved_for_future_use_2;
            public CodingInfo_PGIG()
            {
            }
        }
        public class CodingInfo_textST // for SS
        {
            //  stream_coding_info() {
            //      length//     8 bits
            //      stream_coding_type//     8 bits
            //      if (stream_coding_type==0x02) {
            //          textst_coding_info() {
            //              character_code//     4 bits
            public byte character_code;									// for SS
            //              reserved_for_future_use_1
            //              textST_language_code//     3 * 8 bits
            public String textST_language_code;
            //              ISRC() {
            //                  country_code
            //                  copyright_holder
            //                  recording_year
            //                  recording_number
            //              }
            public ISRC isrc;
            //              reserved_for_future_use_2//     4 bits
            public uint reserved_for_future_use;
            public CodingInfo_textST()
            {
            }
        }
        /// <summary>
        /// Program info block; setOptionalVal stores getProgramInfoSSSize's result rounded up to a
        /// multiple of 4, and Generate writes zeros to fill the difference.
        /// </summary>
        public class ProgramInfoSS : DataBlock
        {
            //      program_info_SS(){
            //          length//     32 bits
            public uint length;
            //          reserved_for_word_align//     8 bits
            public byte reserved_for_word_align;
            //          number_of_program_sequences//     8 bits
            public byte number_of_program_sequences;
            //          for (program_sequence_index=0 ; program_sequence_index<number_of_program_sequences ; program_sequence_index++){
            public ArrayList loop_program_sequences;
            /// <summary>
            /// Each element counts as 2 bytes in getProgramInfoSSSize, so the list must not be
            /// null.
            /// </summary>
            public ArrayList loop_Padding_word;
        }

        /// <summary>
        /// Stored in ProgramInfoSS.loop_program_sequences; the writer and sizer read each element
        /// with an as cast to this type.
        /// </summary>
        public class Program_sequence
        {
            //              program_sequence() {
            //                  SPN_program_sequence_start//     32 bits
            public uint SPN_program_sequence_start;
            //                  program_map_PID//     16 bits
            public ushort program_map_PID;
            //                  number_of_streams_in_ps//     8 bits
            public byte number_of_streams_in_ps;
            //                  reserved_for_future_use//     8 bits
            public byte reserved_for_future_use;
            //                  for (stream_index=0 ; stream_index<number_of_streams_in_ps ; stream_index++) {
            public ArrayList loop_stream_in_ps;
        }

        /// <summary>
        /// One stream in a sequence; stream_PID and the coding info header take 4 bytes, plus 20
        /// when MVC coding info is present.
        /// </summary>
        public class Stream_in_ps
        {
            //                      stream_in_ps() {
            //                          stream_PID//     16 bits
            public ushort stream_PID;
            //                          StreamCodingInfoSS streamCodingInfo
            public StreamCodingInfoSS streamCodingInfo;
        }

        /// <summary>
        /// Extent start point block; a length of 0 means the block is empty and
        /// writeExtentStartPoint writes nothing for it.
        /// </summary>
        public class ExtentStartPoint : DataBlock
        {
            //      ClipInfoExtension() {
            //          extent_start_point() {
            // 大きさが変わる可能性あり (current_spn_position Tableのフレーム数に依存)
            //          length//     32 bits
            public uint length;
            //              reserved_for_future_use//     16 bits
            public ushort reserved_for_future_use;
            //              number_of_extent_start_points//     16 bits
            public ushort number_of_extent_start_points;
            //              for (ii = 0; ii < number_of_extent_start_points ; ii++) {
            //                  SPN_extent_start//     32 bits
            public List<uint> SPN_extent_start;
        }

        /// <summary>
        /// Sub path extension block; setOptionalVal rounds length up to a multiple of 4, and
        /// Generate writes zeros to fill what getSubPathEntriesExtensionLength does not account
        /// for.
        /// </summary>
        public class SubPathEntriesExtension : DataBlock
        {
            // The remaining fields defined below may be interleaved with fixed size padding words when required.
            //          sub_path_entries_extension() {
            //              length//     32 bits
            public uint length;
            //              number_of_subpath_extensions//     16 bits
            public ushort number_of_subpath_extensions;
            /// <summary>
            /// Read by index up to number_of_subpath_extensions.
            /// </summary>
            public SubPathExtension[] subpath_extension;
            //              for (subpath_index =0 ; subpath_index < number_of_subpath_extensions ;  subpath_index++) {
            //                  subpath_extension() {
            //                      length//     32 bits
            //                      reserved_for_future_use_1//     8 bits
            //                      sub_path_type//     8 bits
            //                      switch ( sub_path_type ) {
            //                          case 0x08 :
            //                              select_sub_path(){
            //                                  reserved_for_future_use_1//     15 bits
            //                                  is_repeat_sub_path//     1 bit
            //                                  reserved_for_future_use_2//     8 bits
            //                                  nber_of_sub_play_items//     8 bits
            //                                  for (sub_play_item_index=0 ; sub_play_item_index < nber_of_sub_play_items ; sub_play_item_index++ ) {
            //                                      sub_play_item() {
            //                                          length//     16 bits
            //                                          clip_information_file_name//     5 * 8 bits
            //                                          clip_codec_identifier//     4 * 8 bits
            //                                          reserved_for_future_use//     4 bits
            //                                          sp_connection_condition//     4 bits
            //                                          is_multi_clip_entries//     1 bit
            //                                          ref_to_stc_id//     8 bits
            //                                          sub_play_item_in_time//     32 bits
            //                                          sub_play_item_out_time//     32 bits
            //                                          sync_play_item_id//     16 bits
            //                                          sync_start_pts_of_play_item//     32 bits
            //                                          if (is_multi_clip_entries == ‘1’) {
            //                                              multi_clip_entries() {
            //                                                  number_of_clip_entries//     8 bits
            //                                                  reserved_for_future_use//     8 bits
            //                                                  for (sub_clip_entry_id=1;sub_clip_entry_id<number_of_clip_entries ; sub_clip_entry_id++) {
            //                                                      sub_clip_entries {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            //                                                  }
            //                                              }
            //                                          }
            //                                      }
            //                                  }
            //                              }
            //                              break;
            //                          case 0x09 :
            //                              select_sub_path(){
            //                                  reserved_for_future_use_1//     15 bits
            //                                  is_repeat_sub_path//     1 bit
            //                                  reserved_for_future_use_2//     8 bits
            //                                  number_of_sub_play_items//     8 bits
            //                                  for (subplayitem_index=0 ; subplayitem_index<number_of_sub_play_items ; subplayitem_index++) {
            //                                      sub_play_item() {
            //                                          length//     16 bits
            //                                          clip_information_file_name//     5 * 8 bits
            //                                          clip_codec_identifier//     4 * 8 bits
            //                                          reserved_for_future_use//     4 bits
            //                                          sp_connection_condition//     4 bits
            //                                          is_multi_clip_entries//     1 bit
            //                                          ref_to_stc_id//     8 bits
            //                                          sub_play_item_in_time//     32 bits
            //                                          sub_play_item_out_time//     32 bits
            //                                          sync_play_item_id//     16 bits
            //                                          sync_start_pts_of_play_item//     32 bits
            //                                          if (is_multi_clip_entries == ‘1’) {
            //                                              multi_clip_entries() {
            //                                                  number_of_clip_entries//     8 bits
            //                                                  reserved_for_future_use//     8 bits
            //                                                  for (subclip_index =0 ; subclip_index < (number_of_clip_entries - 1); subclip_index++) {
            //                                                      sub_clip_entries() {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            //                                                  }
            //                                              }
            //                                          }
            //                                      }
            //                                  }
            //                              }
            //                              break;
            public ArrayList loop_Padding_word;
        }

        /// <summary>
        /// Payload for sub path types 0x08 and 0x09; the 15-bit reserved value and the repeat flag
        /// share one 16-bit word.
        /// </summary>
        public class SelectSubPath
        {
            //                              select_sub_path(){
            public ushort reserved_for_future_use_1;    // 15ビット読み捨て
            /// <summary>
            /// Placed in bit 0 of the word, under the reserved value shifted left by one.
            /// </summary>
            public bool is_repeat_sub_path;//     1 bit
            /// <summary>
            /// Written with set_reservedForFutureUse after the flag word.
            /// </summary>
            public byte reserved_for_future_use_2;// 8bits
            /// <summary>
            /// Bounds the item loop; sub_play_item must hold at least this many entries.
            /// </summary>
            public byte nber_of_sub_play_items;//     8 bits
            /// <summary>
            /// Each item is sized by getSubPlayItemLength, which fills an item's length when it is
            /// 0.
            /// </summary>
            public SubPlayItem[] sub_play_item;
            //                                  for (sub_play_item_index=0 ; sub_play_item_index < nber_of_sub_play_items ; sub_play_item_index++ ) {
            //                                      sub_play_item() {
        }

        /// <summary>
        /// One sub path extension; length counts the bytes after the 4-byte length field, and
        /// getSubPathLength fills it when it is 0.
        /// </summary>
        public class SubPathExtension
        {
            //                  subpath_extension() {
            public uint length;//     32 bits
            /// <summary>
            /// Written through set_reservedForFutureUse right after length.
            /// </summary>
            public byte reserved_for_future_use_1;//     8 bits
            /// <summary>
            /// Only 0x08 and 0x09 write select_sub_path; any other value writes length-2 zero bytes
            /// instead.
            /// </summary>
            public byte sub_path_type;//     8 bits
            /// <summary>
            /// Read only when sub_path_type is 0x08 or 0x09.
            /// </summary>
            public SelectSubPath select_sub_path;
            //                      switch ( sub_path_type ) {
            //                          case 0x08 :
            //                              select_sub_path(){
            //                                  reserved_for_future_use_1//     15 bits
            //                                  is_repeat_sub_path//     1 bit
            //                                  reserved_for_future_use_2//     8 bits
            //                                  nber_of_sub_play_items//     8 bits
            //                                  for (sub_play_item_index=0 ; sub_play_item_index < nber_of_sub_play_items ; sub_play_item_index++ ) {
            //                                      sub_play_item() {
            //                                          length//     16 bits
            //                                          clip_information_file_name//     5 * 8 bits
            //                                          clip_codec_identifier//     4 * 8 bits
            //                                          reserved_for_future_use//     4 bits
            //                                          sp_connection_condition//     4 bits
            //                                          is_multi_clip_entries//     1 bit
            //                                          ref_to_stc_id//     8 bits
            //                                          sub_play_item_in_time//     32 bits
            //                                          sub_play_item_out_time//     32 bits
            //                                          sync_play_item_id//     16 bits
            //                                          sync_start_pts_of_play_item//     32 bits
            //                                          if (is_multi_clip_entries == ‘1’) {
            //                                              multi_clip_entries() {
            //                                                  number_of_clip_entries//     8 bits
            //                                                  reserved_for_future_use//     8 bits
            //                                                  for (sub_clip_entry_id=1;sub_clip_entry_id<number_of_clip_entries ; sub_clip_entry_id++) {
            //                                                      sub_clip_entries {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            //                                                  }
            //                                              }
            //                                          }
            //                                      }
            //                                  }
            //                              }
            //                              break;
            //                          case 0x09 :
            //                              select_sub_path(){
            //                                  reserved_for_future_use_1//     15 bits
            //                                  is_repeat_sub_path//     1 bit
            //                                  reserved_for_future_use_2//     8 bits
            //                                  number_of_sub_play_items//     8 bits
            //                                  for (subplayitem_index=0 ; subplayitem_index<number_of_sub_play_items ; subplayitem_index++) {
            //                                      sub_play_item() {
            //                                          length//     16 bits
            //                                          clip_information_file_name//     5 * 8 bits
            //                                          clip_codec_identifier//     4 * 8 bits
            //                                          reserved_for_future_use//     4 bits
            //                                          sp_connection_condition//     4 bits
            //                                          is_multi_clip_entries//     1 bit
            //                                          ref_to_stc_id//     8 bits
            //                                          sub_play_item_in_time//     32 bits
            //                                          sub_play_item_out_time//     32 bits
            //                                          sync_play_item_id//     16 bits
            //                                          sync_start_pts_of_play_item//     32 bits
            //                                          if (is_multi_clip_entries == ‘1’) {
            //                                              multi_clip_entries() {
            //                                                  number_of_clip_entries//     8 bits
            //                                                  reserved_for_future_use//     8 bits
            //                                                  for (subclip_index =0 ; subclip_index < (number_of_clip_entries - 1); subclip_index++) {
            //                                                      sub_clip_entries() {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            //                                                  }
            //                                              }
            //                                          }
            //                                      }
            //                                  }
            //                              }
            //                              break;
        }

        /// <summary>
        /// One sub play item; getSubPlayItemLength sizes it at 240 bits, or more with multi clip
        /// entries.
        /// </summary>
        public class SubPlayItem
        {
            //                                      sub_play_item() {
            //                                          length//     16 bits
            //                                          clip_information_file_name//     5 * 8 bits
            //                                          clip_codec_identifier//     4 * 8 bits
            //                                          reserved_for_future_use//     4 bits
            //                                          sp_connection_condition//     4 bits
            //                                          is_multi_clip_entries//     1 bit
            //                                          ref_to_stc_id//     8 bits
            //                                          sub_play_item_in_time//     32 bits
            //                                          sub_play_item_out_time//     32 bits
            //                                          sync_play_item_id//     16 bits
            //                                          sync_start_pts_of_play_item//     32 bits
            public ushort length;//     16 bits
            /// <summary>
            /// Written as a fixed 5-character string.
            /// </summary>
            public string clip_information_file_name;//  5*8bits
            /// <summary>
            /// Written as a fixed 4-character string.
            /// </summary>
            public string clip_codec_identifier;// 4*8 bits
            /// <summary>
            /// Shifted above the 4-bit connection condition when packed.
            /// </summary>
            public byte reserved_for_future_use;// 4 bits
            /// <summary>
            /// Masked to 4 bits and placed just above the multi clip flag.
            /// </summary>
            public byte sp_connection_condition;// 4 bits
            /// <summary>
            /// Goes into bit 0 of the packed value and decides whether multi_clip_entries[0] is
            /// written.
            /// </summary>
            public bool is_multi_clip_entries;// 1 bit
            /// <summary>
            /// Written as one byte after the packed value.
            /// </summary>
            public byte ref_to_stc_id;// 8 bits
            /// <summary>
            /// Written after ref_to_stc_id, followed by the out time, the sync id and the sync PTS.
            /// </summary>
            public uint sub_play_item_in_time;// 32 bits
            public uint sub_play_item_out_time;// 32 bits
            /// <summary>
            /// Written between the out time and the sync PTS.
            /// </summary>
            public ushort sync_play_item_id;//16bits
            public uint sync_start_pts_of_play_item;// 32 bits
            /// <summary>
            /// Only element 0 is read, and only when is_multi_clip_entries is true.
            /// </summary>
            public MultiClipEntry[] multi_clip_entries;
            //                                          if (is_multi_clip_entries == ‘1’) {
            //                                              multi_clip_entries() {
            //                                                  number_of_clip_entries//     8 bits
            //                                                  reserved_for_future_use//     8 bits
            //                                                  for (sub_clip_entry_id=1;sub_clip_entry_id<number_of_clip_entries ; sub_clip_entry_id++) {
            //                                                      sub_clip_entries {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            //                                                  }
            //                                              }
            //                                          }
        }

        /// <summary>
        /// Header for extra clips; the writer emits number_of_clip_entries - 1 SubClipEntry records
        /// after the count and reserved bytes.
        /// </summary>
        public class MultiClipEntry
        {
            //                                              multi_clip_entries() {
            //                                                  number_of_clip_entries//     8 bits
            //                                                  reserved_for_future_use//     8 bits
            //                                                  for (subclip_index =0 ; subclip_index < (number_of_clip_entries - 1); subclip_index++) {
            //                                                      sub_clip_entries() {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            //                                                  }
            public byte number_of_clip_entries;// 8 bits
            /// <summary>
            /// Written through set_reservedForFutureUse after the count.
            /// </summary>
            public byte reserved_for_future_use;// 8 bits
            /// <summary>
            /// Must hold at least number_of_clip_entries - 1 elements.
            /// </summary>
            public SubClipEntry[] sub_clip_entries;
            //                                              }
        }

        /// <summary>
        /// One extra clip: 5 + 4 + 1 bytes, the 80 bits per clip that getSubPlayItemLength counts.
        /// </summary>
        public class SubClipEntry
        {
            //                                                      sub_clip_entries {
            //                                                          clip_information_file_name//     5 * 8 bits
            //                                                          clip_codec_identifier//     4 * 8 bits
            //                                                          ref_to_stc_id//     8 bits
            //                                                      }
            public string clip_information_file_name;// 5*8bits
            /// <summary>
            /// Written as a fixed 4-character string.
            /// </summary>
            public string clip_codec_identifier;// 4*8bits
            /// <summary>
            /// Written as the last byte of the record.
            /// </summary>
            public byte ref_to_stc_id;//     8 bits
        }

        /// <summary>
        /// Fixed 8-byte block with no length field: four offset bytes and a reserved value, which
        /// setOptionalVal counts as 8 bytes.
        /// </summary>
        public class ActiveVideoWindow : DataBlock
        {
            // Format of the ActiveVideoWindow():
            //      ActiveVideoWindow() {
            //          Top_Offset//     8 bits  
            public byte top_offset;
            //          Bottom_Offset//     8 bits
            public byte bottom_offset;
            //          Top_Align_Offset//     8 bits
            public byte top_align_offset;
            //          Bottom_Align_Offset//     8 bits
            public byte bottom_align_offset;
            //          reserved_for_future_use//     32 bits
            public uint reserved_for_future_use;
        }

        /// <summary>
        /// LPCM down-mix block; entries are 19 bytes each, so an odd entry count yields an odd
        /// length, and Generate and setOptionalVal both add one zero byte in that case.
        /// </summary>
        public class lpcm_down_mix_coefficient : DataBlock
        {
            //      HDMV_LPCM_down_mix_coefficient() {
            //          length//     32 bits
            public uint length;// 32 bits
            //          number_of_HDMV_LPCM_down_mix_coefficient_entries//     16 bits
            public ushort number_of_HDMV_LPCM_down_mix_coefficient_entries;
            /// <summary>
            /// Read by index up to number_of_HDMV_LPCM_down_mix_coefficient_entries.
            /// </summary>
            public LoopLpcmDmixCoefficient[] HDMV_LPCM_down_mix_coefficient;
            //          for (ii = 0; ii < number_of_HDMV_LPCM_down_mix_coefficient_entries; ii++) {
            //          // 偶数で埋める
        }
        /// <summary>
        /// One entry: a stream index byte, 16 phase flags packed into one 16-bit word, then 16
        /// coefficient bytes, eight left and eight right, for 19 bytes in all.
        /// </summary>
        public class LoopLpcmDmixCoefficient
        {
            //              ref_to_stream_index//     8 bits
            public byte ref_to_stream_index;

            //              mixing_phase_for_ch1_to_left//     1 bit
            public bool mixing_phase_for_ch1_to_left;
            //              mixing_phase_for_ch2_to_left//     1 bit
            public bool mixing_phase_for_ch2_to_left;
            //              mixing_phase_for_ch3_to_left//     1 bit
            public bool mixing_phase_for_ch3_to_left;
            //              mixing_phase_for_ch4_to_left//     1 bit
            public bool mixing_phase_for_ch4_to_left;
            //              mixing_phase_for_ch5_to_left//     1 bit
            public bool mixing_phase_for_ch5_to_left;
            //              mixing_phase_for_ch6_to_left//     1 bit
            public bool mixing_phase_for_ch6_to_left;
            //              mixing_phase_for_ch7_to_left//     1 bit
            public bool mixing_phase_for_ch7_to_left;
            //              mixing_phase_for_ch8_to_left//     1 bit
            public bool mixing_phase_for_ch8_to_left;
            //              mixing_phase_for_ch1_to_right//     1 bit
            public bool mixing_phase_for_ch1_to_right;
            //              mixing_phase_for_ch2_to_right//     1 bit
            public bool mixing_phase_for_ch2_to_right;
            //              mixing_phase_for_ch3_to_right//     1 bit
            public bool mixing_phase_for_ch3_to_right;
            //              mixing_phase_for_ch4_to_right//     1 bit
            public bool mixing_phase_for_ch4_to_right;
            //              mixing_phase_for_ch5_to_right//     1 bit
            public bool mixing_phase_for_ch5_to_right;
            //              mixing_phase_for_ch6_to_right//     1 bit
            public bool mixing_phase_for_ch6_to_right;
            //              mixing_phase_for_ch7_to_right//     1 bit
            public bool mixing_phase_for_ch7_to_right;
            //              mixing_phase_for_ch8_to_right//     1 bit
            public bool mixing_phase_for_ch8_to_right;
            //              down_mix_coefficient_for_ch1_to_left//     8 bits
            public byte down_mix_coefficient_for_ch1_to_left;
            //              down_mix_coefficient_for_ch2_to_left//     8 bits
            public byte down_mix_coefficient_for_ch2_to_left;
            //              down_mix_coefficient_for_ch3_to_left//     8 bits
            public byte down_mix_coefficient_for_ch3_to_left;
            //              down_mix_coefficient_for_ch4_to_left//     8 bits
            public byte down_mix_coefficient_for_ch4_to_left;
            //              down_mix_coefficient_for_ch5_to_left//     8 bits
            public byte down_mix_coefficient_for_ch5_to_left;
            //              down_mix_coefficient_for_ch6_to_left//     8 bits
            public byte down_mix_coefficient_for_ch6_to_left;
            //              down_mix_coefficient_for_ch7_to_left//     8 bits
            public byte down_mix_coefficient_for_ch7_to_left;
            //              down_mix_coefficient_for_ch8_to_left//     8 bits
            public byte down_mix_coefficient_for_ch8_to_left;
            //              down_mix_coefficient_for_ch1_to_right//     8 bits
            public byte down_mix_coefficient_for_ch1_to_right;
            //              down_mix_coefficient_for_ch2_to_right//     8 bits
            public byte down_mix_coefficient_for_ch2_to_right;
            //              down_mix_coefficient_for_ch3_to_right//     8 bits
            public byte down_mix_coefficient_for_ch3_to_right;
            //              down_mix_coefficient_for_ch4_to_right//     8 bits
            public byte down_mix_coefficient_for_ch4_to_right;
            //              down_mix_coefficient_for_ch5_to_right//     8 bits
            public byte down_mix_coefficient_for_ch5_to_right;
            //              down_mix_coefficient_for_ch6_to_right//     8 bits
            public byte down_mix_coefficient_for_ch6_to_right;
            //              down_mix_coefficient_for_ch7_to_right//     8 bits
            public byte down_mix_coefficient_for_ch7_to_right;
            //              down_mix_coefficient_for_ch8_to_right//     8 bits
            public byte down_mix_coefficient_for_ch8_to_right;
        }

        /// <summary>
        /// CPI block; a zero length means no CPI data, with only the length and padding words
        /// written.
        /// </summary>
        public class CPISS : DataBlock
        {
            //      CPI_SS() {
            public uint length;//     32 bits
            // 大きさが変わる可能性あり (EPMap Tableのサイズに依存)
            //          if (length > 0) {
            //              reserved_for_word_align//     16 bits
            //              CPI_type//     4 bits
            //              if (CPI_type == 1) {
            //                  EP_map_for_one_stream_PID() {
            //                      EP_map_for_one_stream_PID()
            //                  }
            //              }
            //              else {
            //                  EP_map_for_multiple_stream_PIDs() {
            //                      EP_map_for_multiple_stream_PIDs()
            //                  }
            //              }
            public SelectIsCPISSData Select_is_CPI_SS_data; //CPI_typeに依存
            //              }
            public ArrayList loop_Padding_word;
            //          for (k=0 ; k<N_PAD ; k++) {
            //          // When required, Data Block shall have two-byte padding_word() 
            //          // immediately after the size field in order to preserve 
            //          // word alignment of the fields following the size field.
            //              }
            //      }
            //
            //      for all value of k N_PAD  
        }
        /// <summary>
        /// Wrapper whose CPI_SS_data being null makes getCPISSLength count no data.
        /// </summary>
        public class SelectIsCPISSData
        {
            /// <summary>
            /// When non-null its EP map is sized by CCreateEPMap.calcSize_EPmap and written by
            /// CCreateEPMap.write_EPmap.
            /// </summary>
            public CPISSData CPI_SS_data;
        }
        /// <summary>
        /// CPI payload: a 16-bit word holding the reserved value above the 4-bit CPI_type, then the
        /// EP map.
        /// </summary>
        public class CPISSData
        {
            /// <summary>
            /// Shifted left by 4 into the packed word.
            /// </summary>
            public ushort reserved_for_word_align; //  16bits
            /// <summary>
            /// Masked to its low 4 bits in the packed word.
            /// </summary>
            public byte CPI_type; // 4bits
            /// <summary>
            /// Written after the packed word by CCreateEPMap.write_EPmap.
            /// </summary>
            public CCreateEPMap.EP_map EP_map_SS;
        }

        /// <summary>
        /// STN block with no length field of its own; its size is the sum over play items of each
        /// table's length plus 2.
        /// </summary>
        public class STNTableSS : DataBlock
        {
            /// <summary>
            /// Each play item's table is written by writeSTNTableSS and then followed by zeros up
            /// to its rounded length.
            /// </summary>
            public PlayItem[] playItem;
        }

        /// <summary>
        /// Wrapper holding one play item's table.
        /// </summary>
        public class PlayItem
        {
            /// <summary>
            /// Sized and rounded by setOptionalVal, written by writeSTNTableSS.
            /// </summary>
            public STNTableSSForPlayItem STN_table_SS_for_PlayItem;
        }

        /// <summary>
        /// Per play item table; length excludes its own 2-byte field and is rounded so that length
        /// + 2 is a multiple of 4.
        /// </summary>
        public class STNTableSSForPlayItem
        {
            /// <summary>
            /// Set by setOptionalVal; Generate pads with zeros between this and the unrounded size.
            /// </summary>
            public ushort length;//     16 bits
            /// <summary>
            /// Bit 15 of the flag word; it also decides which offset variant each IG entry must
            /// carry.
            /// </summary>
            public byte Fixed_offset_during_PopUp_flag;//     1 bit
            /// <summary>
            /// Low 15 bits of the flag word.
            /// </summary>
            public ushort reserved_for_future_use;//     15 bits
            /// <summary>
            /// Iterated with foreach, so the array must not be null even when empty.
            /// </summary>
            public PrimaryVideoStreamEntry[] Primary_video_stream_entry;
            /// <summary>
            /// Iterated with foreach; must not be null.
            /// </summary>
            public PGTextSTStreamEntry[] PG_textST_stream_entry;
            /// <summary>
            /// Iterated with foreach; must not be null.
            /// </summary>
            public IGStreamEntry[] IG_stream_entry;
            /// <summary>
            /// Each element adds 2 bytes in getSTNTableSSLength.
            /// </summary>
            public ArrayList loop_Padding_word;
        }

        /// <summary>
        /// Wrapper holding the dependent view video entry.
        /// </summary>
        public class PrimaryVideoStreamEntry
        {
            /// <summary>
            /// Stream entry, attributes and a packed 16-bit word; getSTNTableSSLength counts their
            /// stored lengths plus 4.
            /// </summary>
            public MVCDependentViewVideoStreamEntry MVC_Dependent_view_video_stream_entry;
        }

        /// <summary>
        /// stream_entry and stream_attributes_SS get lengths 9 and 5 from getSTNTableSSLength when
        /// theirs are 0.
        /// </summary>
        public class MVCDependentViewVideoStreamEntry
        {
            /// <summary>
            /// Written by StreamEntry.writeStreamEntry.
            /// </summary>
            public StreamEntry stream_entry;
            /// <summary>
            /// Written by StreamAttributesSS.writeStreamAttributesSS after the stream entry.
            /// </summary>
            public StreamAttributesSS stream_attributes_SS;
            /// <summary>
            /// Shifted left by 6 in the packed word.
            /// </summary>
            public ushort reserved_for_future_use;//     10 bits
            /// <summary>
            /// Masked to the low 6 bits of the packed word.
            /// </summary>
            public byte number_of_offset_sequences;//     6 bits
        }

        /// <summary>
        /// Wrapper for the left eye PG stream entry.
        /// </summary>
        public class StreamEntryForLeftEyePG
        {
            /// <summary>
            /// Length defaults to 9 in getSTNTableSSLength when 0.
            /// </summary>
            public StreamEntry stream_entry;
        }

        /// <summary>
        /// Wrapper for the right eye PG stream entry.
        /// </summary>
        public class StreamEntryForRightEyePG
        {
            /// <summary>
            /// Length defaults to 9 in getSTNTableSSLength when 0.
            /// </summary>
            public StreamEntry stream_entry;
        }

        /// <summary>
        /// Written only when is_SS_PG is 1: left entry, right entry, a reserved byte, then the
        /// offset sequence reference.
        /// </summary>
        public class SSPG
        {
            public StreamEntryForLeftEyePG stream_entry_for_Left_eye_PG;
            public StreamEntryForRightEyePG stream_entry_for_Right_eye_PG;
            /// <summary>
            /// Written through set_reservedForFutureUse after both entries.
            /// </summary>
            public byte reserved_for_future_use;//     8 bits
            /// <summary>
            /// Written as the last byte of the group.
            /// </summary>
            public byte SS_PG_offset_sequence_id_ref;//     8 bits
        }

        /// <summary>
        /// Written only when is_top_AS_PG_TextST is 1: entry, reserved byte, offset reference.
        /// </summary>
        public class TopASPGTextST
        {
            /// <summary>
            /// Length defaults to 9 in getSTNTableSSLength when 0.
            /// </summary>
            public StreamEntry stream_entry;
            public byte reserved_for_future_use;//     8 bits
            /// <summary>
            /// Written after the reserved byte.
            /// </summary>
            public byte top_AS_PG_textST_offset_sequence_id_ref;//     8 bits
        }

        /// <summary>
        /// Written only when is_bottom_AS_PG_TextST is 1, in the same order as the top variant.
        /// </summary>
        public class BottomASPGTextST
        {
            /// <summary>
            /// Length defaults to 9 in getSTNTableSSLength when 0.
            /// </summary>
            public StreamEntry stream_entry;
            public byte reserved_for_future_use;//     8 bits
            /// <summary>
            /// Written after the reserved byte.
            /// </summary>
            public byte bottom_AS_PG_textST_offset_sequence_id_ref;//     8 bits
        }

        /// <summary>
        /// Must be non-null with SS_PG set whenever is_SS_PG is 1.
        /// </summary>
        public class SelectIsSSPG
        {
            /// <summary>
            /// Read by both the writer and the sizer.
            /// </summary>
            public SSPG SS_PG;
        }

        /// <summary>
        /// Must be non-null whenever is_top_AS_PG_TextST is 1.
        /// </summary>
        public class SelectIsTopASPGTextST
        {
            /// <summary>
            /// Read by both the writer and the sizer.
            /// </summary>
            public TopASPGTextST top_AS_PG_TextST;
        }

        /// <summary>
        /// Must be non-null whenever is_bottom_AS_PG_TextST is 1.
        /// </summary>
        public class SelectIsBottomASPGTextST
        {
            /// <summary>
            /// Read by both the writer and the sizer.
            /// </summary>
            public BottomASPGTextST bottom_AS_PG_TextST;
        }

        /// <summary>
        /// One PG/textST entry: a fixed 2-byte flag word followed by up to three optional groups,
        /// written in the order SS, top, bottom.
        /// </summary>
        public class PGTextSTStreamEntry
        {
            /// <summary>
            /// High byte of the flag word.
            /// </summary>
            public byte PG_textST_offset_sequence_id_ref;//     8 bits
            /// <summary>
            /// Shifted left by 4 and masked to bits 7..4.
            /// </summary>
            public byte reserved_for_future_use;//     4 bits
            /// <summary>
            /// Sets bit 3 of the flag word when true.
            /// </summary>
            public bool dialog_region_offset_valid_flag;//     1 bit
            /// <summary>
            /// Bit 2; only the value 1 makes the SS group get written and counted.
            /// </summary>
            public byte is_SS_PG;//     1 bit
            /// <summary>
            /// Bit 1; only the value 1 makes the top group get written and counted.
            /// </summary>
            public byte is_top_AS_PG_TextST;//     1 bit
            /// <summary>
            /// Bit 0; only the value 1 makes the bottom group get written and counted.
            /// </summary>
            public byte is_bottom_AS_PG_TextST;//     1 bit
            /// <summary>
            /// Read only when is_SS_PG is 1.
            /// </summary>
            public SelectIsSSPG Select_is_SS_PG; // is_SS_PGに依存
            /// <summary>
            /// Read only when is_top_AS_PG_TextST is 1.
            /// </summary>
            public SelectIsTopASPGTextST Select_is_top_AS_PG_TextST; // is_top_AS_PG_TextSTに依存
            /// <summary>
            /// Read only when is_bottom_AS_PG_TextST is 1.
            /// </summary>
            public SelectIsBottomASPGTextST Select_is_bottom_AS_PG_TextST; // is_bottom_AS_PG_TextSTに依存
        }

        /// <summary>
        /// Base for the one-byte IG offset variants; writeSTNTableSS casts by the table's
        /// Fixed_offset_during_PopUp_flag.
        /// </summary>
        public class SelectFixedOffsetDuringPopupFlag
        {
        }

        /// <summary>
        /// Expected on IGStreamEntry when the table flag is not 1.
        /// </summary>
        public class IsFixedOffsetDuringPopupFlag0 : SelectFixedOffsetDuringPopupFlag
        {
            //  Fixed_offset_during_PopUp_flag=0時
            public byte IG_offset_sequence_id_ref;//     8 bits
        }

        /// <summary>
        /// Expected on SSIG when the table flag is not 1.
        /// </summary>
        public class IsFixedOffsetDuringPopupFlag0SS : SelectFixedOffsetDuringPopupFlag
        {
            //  Fixed_offset_during_PopUp_flag=0時 (SS_IG)
            public byte SS_IG_offset_sequence_id_ref;//     8 bits
        }

        /// <summary>
        /// Expected on both IGStreamEntry and SSIG when the table flag is 1.
        /// </summary>
        public class IsFixedOffsetDuringPopupFlag1 : SelectFixedOffsetDuringPopupFlag
        {
            //  Fixed_offset_during_PopUp_flag=1時
            public byte reserved_for_future_use;//     8 bits
        }

        /// <summary>
        /// Wrapper for the left eye IG stream entry.
        /// </summary>
        public class StreamEntryForLeftEyeIG
        {
            /// <summary>
            /// Length defaults to 9 in getSTNTableSSLength when 0.
            /// </summary>
            public StreamEntry stream_entry;
        }

        /// <summary>
        /// Wrapper for the right eye IG stream entry.
        /// </summary>
        public class StreamEntryForRightEyeIG
        {
            /// <summary>
            /// Length defaults to 9 in getSTNTableSSLength when 0.
            /// </summary>
            public StreamEntry stream_entry;
        }

        /// <summary>
        /// Written only when is_SS_IG is 1: two entries, a reserved byte and one offset byte.
        /// </summary>
        public class SSIG
        {
            public StreamEntryForLeftEyeIG stream_entry_for_Left_eye_IG;
            public StreamEntryForRightEyeIG stream_entry_for_Right_eye_IG;
            /// <summary>
            /// Written through set_reservedForFutureUse after both entries.
            /// </summary>
            public byte reserved_for_future_use;//     8 bits
            /// <summary>
            /// Must match the table flag: IsFixedOffsetDuringPopupFlag1 when it is 1,
            /// IsFixedOffsetDuringPopupFlag0SS otherwise, or the as cast yields null and the read
            /// throws.
            /// </summary>
            public SelectFixedOffsetDuringPopupFlag Select_Fixed_offset_during_Popup_flag;
        }

        /// <summary>
        /// Must be non-null with SS_IG set whenever is_SS_IG is 1.
        /// </summary>
        public class SelectIsSSIG
        {
            /// <summary>
            /// Read by both the writer and the sizer.
            /// </summary>
            public SSIG SS_IG;
        }

        /// <summary>
        /// Packed into one byte of direction flag and value, followed by a reserved byte.
        /// </summary>
        public class IGPlaneOffsetDuringBBVideo
        {
            /// <summary>
            /// Only bit 0 is kept, moved to bit 7.
            /// </summary>
            public byte IG_Plane_offset_direction_during_BB_video_flag;//     1 bit
            /// <summary>
            /// Masked to the low 7 bits.
            /// </summary>
            public byte IG_Plane_offset_value_during_BB_video;//     7 bits
            /// <summary>
            /// Written after the packed byte.
            /// </summary>
            public byte reserved_for_future_use;//     8 bits
        }

        /// <summary>
        /// Fixed 4 bytes of offset byte, BB video byte, reserved byte and flag byte, plus the SS_IG
        /// group when is_SS_IG is 1.
        /// </summary>
        public class IGStreamEntry
        {
            /// <summary>
            /// Must be IsFixedOffsetDuringPopupFlag1 when the table flag is 1 and
            /// IsFixedOffsetDuringPopupFlag0 otherwise.
            /// </summary>
            public SelectFixedOffsetDuringPopupFlag Select_Fixed_offset_during_Popup_flag;
            public IGPlaneOffsetDuringBBVideo IG_Plane_offset_during_BB_video;
            /// <summary>
            /// Shifted left by 1 so it fills bits 7..1 of the last fixed byte.
            /// </summary>
            public byte reserved_for_future_use;//     7 bits
            /// <summary>
            /// Only bit 0 is written; the value 1 adds the SS_IG group.
            /// </summary>
            public byte is_SS_IG;//     1 bit
            /// <summary>
            /// Read only when is_SS_IG is 1.
            /// </summary>
            public SelectIsSSIG Select_is_SS_IG; // is_SS_IGに依存
        }

        // 以下は平坦構造体のみ
        public struct Flags
        {
            /// <summary>
            /// Bit 11 of the PiP header word; also selects the luma key variant.
            /// </summary>
            public bool is_luma_key;
            /// <summary>
            /// Bit 10 of the PiP header word.
            /// </summary>
            public bool trick_playing_flag;
        }

        #endregion

        /// <summary>
        /// Only set by the first constructor; Parse_extentStartPoint dereferences it, so that
        /// method needs an instance built through that constructor.
        /// </summary>
        private MuxBase.DbInformation_SeenFromClip m_pClip;
        /// <summary>
        /// Only set by the second constructor; null otherwise.
        /// </summary>
        private InformationOnNumberOfPlayItem m_pInformationOnNumberOfPlayItem;
        private string m_pIMFDir;
        private byte m_byNumSSQ;
        private string m_clipName;
        private int m_ApplicationType;
        private CalPlayList[] m_calPlayLists;
        private uint[] m_markList;
        /// <summary>
        /// Built by setOptionalVal with one more element than data_blocks: element 0 is the data
        /// block start address and element i+1 is where block i ends before alignment. Generate
        /// subtracts element i from entry i's start address to find how many zero bytes come before
        /// block i.
        /// </summary>
        private List<uint> m_NoPaddingExtDataStartAddress;
        /// <summary>
        /// Root structure that GetDBData exposes and setOptionalVal and Generate read and update.
        /// </summary>
        private ExtensionData m_ExData;

        /// <summary>
        /// Full constructor with clip information, marks, directory, count, application type, clip
        /// name and playlists; the clip information is what Parse_extentStartPoint needs.
        /// </summary>
        public CExtensionData(CParseBase pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD, MuxBase.DbInformation_SeenFromClip pClip, uint[] marks, string pIMFDir, byte byNumSSQ, int iApplicationType, string clipName, CalPlayList[] calPlayLists)
            : base(pBase, pED, pWD)
        {
            m_pClip = pClip;
            m_markList = marks;
            m_pIMFDir = pIMFDir;
            m_byNumSSQ = byNumSSQ;
            m_ApplicationType = iApplicationType;
            m_clipName = clipName;
            m_calPlayLists = calPlayLists;
            m_pInformationOnNumberOfPlayItem = null;
        }

        /// <summary>
        /// Constructor holding only play item count information; every clip-related field is left
        /// null or zero.
        /// </summary>
        public CExtensionData(CParseBase pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD, InformationOnNumberOfPlayItem pInformationOnNumberOfPlayItem)
            : base(pBase, pED, pWD)
        {
            m_pClip = null;
            m_markList = null;
            m_pIMFDir = null;
            m_byNumSSQ = 0;
            m_ApplicationType = 0;
            m_clipName = null;
            m_calPlayLists = null;
            m_pInformationOnNumberOfPlayItem = pInformationOnNumberOfPlayItem;
        }

        /// <summary>
        /// Bare constructor; all fields are null or zero, so Parse_extentStartPoint cannot be used
        /// on such an instance.
        /// </summary>
        public CExtensionData(CParseBase pBase, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pBase, pED, pWD)
        {
            m_pClip = null;
            m_markList = null;
            m_pIMFDir = null;
            m_byNumSSQ = 0;
            m_ApplicationType = 0;
            m_clipName = null;
            m_calPlayLists = null;
            m_pInformationOnNumberOfPlayItem = null;
        }

        /// <summary>
        /// Writes m_ExData in order: header, entries, padding words, then each block behind its
        /// alignment gap. It relies on setOptionalVal having filled the lengths, the entry
        /// addresses and m_NoPaddingExtDataStartAddress, and on the lengths of nested items that
        /// the sizing helpers set when they were 0.
        /// </summary>
        public bool Generate(CGenerateBase pGBase)
        {
            // length counts the bytes after this 4-byte field, which is why setOptionalVal adds 4
            // whenever it turns a running length into an address.
            pGBase.set_integer(m_ExData.length);
            pGBase.set_integer(m_ExData.data_block_start_address);
            // The 3 reserved bytes plus the count byte complete the 8 fixed bytes that
            // setOptionalVal counts after length.
            pGBase.set_reservedForFutureUse(m_ExData.reserved_for_word_align, 3u);
            pGBase.set_byte(m_ExData.number_of_ext_data_entries);
            // Entry i is written here, but block i is only written after every entry and the
            // padding words, matching the address order computed in setOptionalVal.
            for (int entryIndex = 0; entryIndex < m_ExData.number_of_ext_data_entries; entryIndex++)
            {
                ExtDataEntry entry = m_ExData.ext_data_entry[entryIndex];
                // ID1 and ID2 go first, then the block address and length; setOptionalVal counts
                // the four writes together as 12 bytes.
                pGBase.set_integer(entry.ID1);
                pGBase.set_integer(entry.ID2);
                pGBase.set_integer(entry.ext_data_start_address);
                pGBase.set_integer(entry.ext_data_length);
            }
            // Each padding word counts as 2 bytes in setOptionalVal's header total.
            pGBase.set_loopPaddingWord(m_ExData.loop_Padding_word);

            for (int blockIndex = 0; blockIndex < m_ExData.number_of_ext_data_entries; blockIndex++)
            {
                // データブロック前のパディング
                int gap = (int)(m_ExData.ext_data_entry[blockIndex].ext_data_start_address - m_NoPaddingExtDataStartAddress[blockIndex]);
                // gap is 0 for block 0, because both lists start at data_block_start_address, and
                // 0 to 3 for later blocks. Example: a block whose unaligned end is 62 pushes the
                // next start to 64, so 2 zero bytes are written here.
                for (int k = 0; k < gap; k++)
                {
                    pGBase.set_byte(0);
                }

                // Dispatch is by exact runtime type; a block of any other type writes nothing
                // here.
                DataBlock block = m_ExData.data_blocks[blockIndex];
                Type blockType = block.GetType();
                if (blockType == typeof(PipMetaData))
                {
                    writePipMetaData(pGBase, block as PipMetaData);
                }
                else if (blockType == typeof(STNTableSS))
                {
                    STNTableSS stnTable = block as STNTableSS;
                    // Each play item's table is followed at once by its own padding, so every
                    // table plus its 2-byte length field ends on a multiple of 4.
                    for (int itemIndex = 0; itemIndex < stnTable.playItem.Length; itemIndex++)
                    {
                        writeSTNTableSS(pGBase, stnTable.playItem[itemIndex]);
                        STNTableSSForPlayItem table = stnTable.playItem[itemIndex].STN_table_SS_for_PlayItem;
                        // Stored length minus recomputed length; a table that sizes to 20 was
                        // rounded to 22 in setOptionalVal, so 2 zeros follow it.
                        int padding = table.length - getSTNTableSSLength(table);
                        for (int k = 0; k < padding; k++)
                        {
                            pGBase.set_byte(0);
                        }
                    }
                }
                else if (blockType == typeof(lpcm_down_mix_coefficient))
                {
                    lpcm_down_mix_coefficient lpcmMix = block as lpcm_down_mix_coefficient;
                    writeLpcmMix(pGBase, lpcmMix);
                    // 偶数で埋める
                    if (lpcmMix.number_of_HDMV_LPCM_down_mix_coefficient_entries % 2 == 1)
                    {
                        // Each entry is 19 bytes, so an odd count leaves an odd block size; this
                        // byte matches the +1 that setOptionalVal adds in the same case. With 3
                        // entries the block is 4+2+57 = 63 bytes and becomes 64.
                        pGBase.set_byte(0);
                    }
                }
                else if (blockType == typeof(ActiveVideoWindow))
                {
                    // No padding: the block is a fixed 8 bytes.
                    writeActiveVideoWindow(pGBase, block as ActiveVideoWindow);
                }
                else if (blockType == typeof(SubPathEntriesExtension))
                {
                    SubPathEntriesExtension subPathEntries = block as SubPathEntriesExtension;
                    writeSubPathEntriesExtension(pGBase, subPathEntries);
                    // length was rounded up to a multiple of 4 in setOptionalVal; the recompute
                    // now uses the sub path lengths filled during sizing, so the difference is the
                    // 0 to 3 rounding bytes.
                    int padding = (int)(subPathEntries.length - getSubPathEntriesExtensionLength(subPathEntries));
                    for (int k = 0; k < padding; k++)
                    {
                        pGBase.set_byte(0);
                    }
                }
                else if (blockType == typeof(ProgramInfoSS))
                {
                    ProgramInfoSS programInfo = block as ProgramInfoSS;
                    write_ProgramInfoSS(pGBase, programInfo);
                    // Same rounding as the sub path case; getProgramInfoSSSize leaves nonzero
                    // coding info lengths alone, so the recompute gives the unrounded size.
                    int padding = (int)(programInfo.length - getProgramInfoSSSize(programInfo));
                    for (int k = 0; k < padding; k++)
                    {
                        pGBase.set_byte(0);
                    }
                }
                else if (blockType == typeof(ExtentStartPoint))
                {
                    // No trailing zeros: 4 + 4 bytes per point is already a multiple of 4, and an
                    // empty block writes nothing at all.
                    writeExtentStartPoint(pGBase, block as ExtentStartPoint);
                }
                else if (blockType == typeof(CPISS))
                {
                    // write_CPISS writes only the length and padding words when length is 0, and
                    // then padding also comes out as 0.
                    CPISS cpiSS = block as CPISS;
                    write_CPISS(pGBase, cpiSS);
                    int padding = (int)(cpiSS.length - getCPISSLength(cpiSS));
                    for (int k = 0; k < padding; k++)
                    {
                        pGBase.set_byte(0);
                    }
                }
            }
            // Always returns true; no branch reports failure.
            return true;
        }

        /// <summary>
        /// Emits the four parts as fixed-width strings, 12 bytes together, which
        /// getProgramInfoSSSize counts in its 160 bits.
        /// </summary>
        public void write_ISRC(CGenerateBase pGBase, ref ISRC pISRC)
        {
            pGBase.set_string(pISRC.country_code, 2u);
            pGBase.set_string(pISRC.copyright_holder, 3u);
            pGBase.set_string(pISRC.recording_year, 2u);
            pGBase.set_string(pISRC.recording_number, 5u);
        }

        /// <summary>
        /// Writes the length/type word, then the 160-bit body only when MVC coding info is present.
        /// </summary>
        public void write_StreamCodingInfoSS(CGenerateBase pGBase, ref StreamCodingInfoSS pStreamCodingInfo)
        {
            // length goes in the high byte and stream_coding_type in the low byte of one 16-bit
            // word.
            pGBase.set_integer((ushort)(pStreamCodingInfo.length << 8 | pStreamCodingInfo.stream_coding_type));
            MVCDependentViewVideoStreamCodingInfo codingInfo = pStreamCodingInfo.MVC_Dependent_view_video_stream_coding_info;
            if (codingInfo != null)
            {
                // Builds the 32-bit word from the top down: each step shifts left by the next
                // field's width and ORs it in. With video_format 1, frame_rate 6, aspect_ratio 3
                // and the rest zero, the result is 0x16300000.
                uint bits = (uint)codingInfo.video_format << 4 | (codingInfo.frame_rate & 15u);
                bits = bits << 4 | (codingInfo.aspect_ratio & 15u);
                bits = bits << 2 | (codingInfo.reserved_for_future_use_1 & 3u);
                bits = bits << 1 | (codingInfo.cc_flag ? 1u : 0u);
                bits = bits << 17 | (codingInfo.reserved_for_future_use_2 & 0x1FFFFu);
                pGBase.set_integer(bits);
                // The ISRC comes right after the packed word and before the reserved value.
                write_ISRC(pGBase, ref codingInfo.isrc);
                pGBase.set_reservedForFutureUse(codingInfo.reserved_for_future_use_3);
            }
        }

        /// <summary>
        /// Writes the program info block, walking each sequence and each of its streams in order,
        /// then the padding words.
        /// </summary>
        public void write_ProgramInfoSS(CGenerateBase pGBase, ProgramInfoSS pProgramInfo)
        {
            pGBase.set_integer(pProgramInfo.length);
            // The reserved byte fills the high half and the sequence count the low half of one
            // 16-bit word.
            pGBase.set_integer((ushort)(pProgramInfo.reserved_for_word_align << 8 | pProgramInfo.number_of_program_sequences));
            for (int sequenceIndex = 0; sequenceIndex < pProgramInfo.number_of_program_sequences; sequenceIndex++)
            {
                // The as cast yields null for an element that is not a Program_sequence, and the
                // next line would then throw.
                Program_sequence sequence = pProgramInfo.loop_program_sequences[sequenceIndex] as Program_sequence;
                pGBase.set_integer(sequence.SPN_program_sequence_start);
                // Builds one 32-bit word of PID, stream count and reserved byte from high to low;
                // PID 0x1011 with 2 streams and reserved 0 gives 0x10110200.
                pGBase.set_integer(((uint)sequence.program_map_PID << 8 | sequence.number_of_streams_in_ps) << 8 | sequence.reserved_for_future_use);
                for (int streamIndex = 0; streamIndex < sequence.number_of_streams_in_ps; streamIndex++)
                {
                    Stream_in_ps stream = sequence.loop_stream_in_ps[streamIndex] as Stream_in_ps;
                    pGBase.set_integer(stream.stream_PID);
                    // stream is a class instance, so passing its struct field by ref lets the
                    // writer read the length that getProgramInfoSSSize stored there.
                    write_StreamCodingInfoSS(pGBase, ref stream.streamCodingInfo);
                }
            }
            pGBase.set_loopPaddingWord(pProgramInfo.loop_Padding_word);
        }

        /// <summary>
        /// Returns the block size in bytes after its 4-byte length field, and fills every zero
        /// StreamCodingInfoSS.length as a side effect. Example: one sequence with two streams, one
        /// of them with MVC info, and no padding gives 2+8+2*4+20 = 38, which setOptionalVal rounds
        /// to 40.
        /// </summary>
        public uint getProgramInfoSSSize(ProgramInfoSS pProgramInfo)
        {
            uint codingInfoBits = 0u;
            byte sequenceCount = pProgramInfo.number_of_program_sequences;
            // 8 bytes per sequence (start SPN and the packed PID word) plus 2 for the
            // reserved/count word.
            uint size = (sequenceCount * 64u >> 3) + 2u;
            for (int sequenceIndex = 0; sequenceIndex < pProgramInfo.number_of_program_sequences; sequenceIndex++)
            {
                Program_sequence sequence = pProgramInfo.loop_program_sequences[sequenceIndex] as Program_sequence;
                // 4 bytes per stream: the PID and the length/type word.
                size += sequence.number_of_streams_in_ps * 32u >> 3;
                for (int streamIndex = 0; streamIndex < sequence.number_of_streams_in_ps; streamIndex++)
                {
                    Stream_in_ps stream = sequence.loop_stream_in_ps[streamIndex] as Stream_in_ps;
                    // Reset for each stream so a stream without MVC info adds 0.
                    codingInfoBits = 0u;
                    if (stream.streamCodingInfo.MVC_Dependent_view_video_stream_coding_info != null)
                    {
                        // The 160 bits are the MVC coding info body: 32 bits of packed fields, 12
                        // bytes of ISRC and 4 more bytes. A stream without that info has no body
                        // bits.
                        codingInfoBits = 160u;
                    }
                    size += codingInfoBits >> 3;
                    if (stream.streamCodingInfo.length == 0)
                    {
                        // The stored length covers the type byte plus the body: 21 with MVC info
                        // and 1 without.
                        stream.streamCodingInfo.length = (byte)(codingInfoBits + 8u >> 3);
                    }
                }
            }
            // Each padding word adds 2 bytes.
            return (uint)(pProgramInfo.loop_Padding_word.Count * 2) + size;
        }

        /// <summary>
        /// Writes the block length and count, then each sub path in order, and finally the padding
        /// words.
        /// </summary>
        public bool writeSubPathEntriesExtension(CGenerateBase pGBase, SubPathEntriesExtension pMD)
        {
            pGBase.set_integer(pMD.length);
            pGBase.set_integer(pMD.number_of_subpath_extensions);
            for (int subPathIndex = 0; subPathIndex < pMD.number_of_subpath_extensions; subPathIndex++)
            {
                SubPathExtension subPath = pMD.subpath_extension[subPathIndex];
                // Each sub path starts with its 4-byte length, which counts the bytes after it.
                pGBase.set_integer(subPath.length);
                pGBase.set_reservedForFutureUse(subPath.reserved_for_future_use_1);
                pGBase.set_byte(subPath.sub_path_type);
                switch (subPath.sub_path_type)
                {
                    // Types 0x08 and 0x09 share one layout and so one code path.
                    case 0x08:
                    case 0x09:
                        {
                            SelectSubPath selectSubPath = subPath.select_sub_path;
                            // The 15-bit reserved value is shifted into bits 15..1 and the repeat
                            // flag fills bit 0; reserved 0 with the flag set gives 0x0001.
                            pGBase.set_integer((ushort)(selectSubPath.reserved_for_future_use_1 << 1 & 0xFFFE | (selectSubPath.is_repeat_sub_path ? 1 : 0)));
                            pGBase.set_reservedForFutureUse(selectSubPath.reserved_for_future_use_2);
                            pGBase.set_byte(selectSubPath.nber_of_sub_play_items);
                            for (int itemIndex = 0; itemIndex < selectSubPath.nber_of_sub_play_items; itemIndex++)
                            {
                                // Items are read by index, so sub_play_item must hold at least
                                // nber_of_sub_play_items elements.
                                SubPlayItem item = selectSubPath.sub_play_item[itemIndex];
                                pGBase.set_integer(item.length);
                                pGBase.set_string(item.clip_information_file_name, 5u);
                                pGBase.set_string(item.clip_codec_identifier, 4u);
                                // sp_connection_condition is masked to 4 bits, the reserved value
                                // sits above it, and everything is shifted left by 1 to make room
                                // for the multi clip flag. With condition 5, reserved 0 and the
                                // flag set, the value is 11.
                                pGBase.set_integer(((item.sp_connection_condition & 15u) | (uint)item.reserved_for_future_use << 4) << 1 | (item.is_multi_clip_entries ? 1u : 0u));
                                pGBase.set_byte(item.ref_to_stc_id);
                                pGBase.set_integer(item.sub_play_item_in_time);
                                pGBase.set_integer(item.sub_play_item_out_time);
                                pGBase.set_integer(item.sync_play_item_id);
                                pGBase.set_integer(item.sync_start_pts_of_play_item);
                                if (item.is_multi_clip_entries)
                                {
                                    // Only the first MultiClipEntry is written.
                                    MultiClipEntry multiClip = item.multi_clip_entries[0];
                                    pGBase.set_byte(multiClip.number_of_clip_entries);
                                    pGBase.set_reservedForFutureUse(multiClip.reserved_for_future_use);
                                    // Writes number_of_clip_entries - 1 records, matching the 80
                                    // bits per extra clip in getSubPlayItemLength; a count of 1
                                    // writes none.
                                    for (int clipIndex = 0; clipIndex < multiClip.number_of_clip_entries - 1; clipIndex++)
                                    {
                                        SubClipEntry subClip = multiClip.sub_clip_entries[clipIndex];
                                        pGBase.set_string(subClip.clip_information_file_name, 5u);
                                        pGBase.set_string(subClip.clip_codec_identifier, 4u);
                                        pGBase.set_byte(subClip.ref_to_stc_id);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        {
                            // For other types, the reserved and type bytes already written account
                            // for 2 bytes of length, so length-2 zeros fill the rest; a length
                            // below 2 writes nothing more.
                            int padding = (int)subPath.length - 2;
                            for (int k = 0; k < padding; k++)
                            {
                                pGBase.set_byte(0);
                            }
                        }
                        break;
                }
            }
            // Padding words end the block and are counted as 2 bytes each in
            // getSubPathEntriesExtensionLength.
            pGBase.set_loopPaddingWord(pMD.loop_Padding_word);
            return true;
        }

        /// <summary>
        /// Returns the block size in bytes after its 4-byte length field: 2 for the count, each sub
        /// path's size and 2 per padding word.
        /// </summary>
        public uint getSubPathEntriesExtensionLength(SubPathEntriesExtension pSubPathExt)
        {
            uint length = 2u;
            for (int subPathIndex = 0; subPathIndex < pSubPathExt.number_of_subpath_extensions; subPathIndex++)
            {
                SubPathExtension subPath = pSubPathExt.subpath_extension[subPathIndex];
                // A nonzero stored length is taken as given and 4 is added for the length field
                // itself; a zero length is computed and filled by getSubPathLength.
                if (subPath.length != 0u)
                {
                    length += subPath.length + 4u;
                }
                else
                {
                    length += getSubPathLength(subPath);
                }
            }
            // Each padding word adds 2 bytes.
            return (uint)(pSubPathExt.loop_Padding_word.Count * 2) + length;
        }

        /// <summary>
        /// Returns one sub path's size in bytes including its 4-byte length field, and fills that
        /// length when it is 0.
        /// </summary>
        public uint getSubPathLength(SubPathExtension pSubPathExtension)
        {
            uint bits;
            switch (pSubPathExtension.sub_path_type)
            {
                case 0x08:
                case 0x09:
                    // The 80 bits are the 10 fixed bytes: length 4, reserved 1, type 1, flag word
                    // 2, reserved 1, item count 1. One plain item adds 240 bits, giving 320 bits,
                    // so 40 bytes are returned and length becomes 36.
                    bits = getSelectSubPathLength(pSubPathExtension.select_sub_path) + 80u;
                    break;
                default:
                    // For other types the stored length, plus the 4-byte length field, is the
                    // whole size; with a zero length this comes to 4 bytes.
                    bits = pSubPathExtension.length * 8u + 32u;
                    break;
            }
            if (pSubPathExtension.length == 0u)
            {
                // The stored length excludes the 32-bit length field itself.
                pSubPathExtension.length = bits - 32u >> 3;
            }
            return bits >> 3;
        }

        /// <summary>
        /// Sums getSubPlayItemLength over all items; unlike its callers' results this total is in
        /// bits, and the items' zero lengths are filled along the way.
        /// </summary>
        public uint getSelectSubPathLength(SelectSubPath pSelectSubPath)
        {
            uint bits = 0u;
            for (int itemIndex = 0; itemIndex < pSelectSubPath.nber_of_sub_play_items; itemIndex++)
            {
                bits += getSubPlayItemLength(pSelectSubPath.sub_play_item[itemIndex]);
            }
            return bits;
        }

        /// <summary>
        /// Returns one item's size in bits and fills its length, in bytes after the 16-bit length
        /// field, when it is 0.
        /// </summary>
        public uint getSubPlayItemLength(SubPlayItem pSubPlayItem)
        {
            // 240 bits, or 30 bytes, is the size of an item without multi clip entries.
            uint bits = 240u;
            if (pSubPlayItem.is_multi_clip_entries)
            {
                // Adds 16 bits for the count and reserved bytes, plus 80 bits per extra clip; with
                // number_of_clip_entries 3 this is 2*80+256 = 416 bits.
                bits = (pSubPlayItem.multi_clip_entries[0].number_of_clip_entries - 1u) * 80u + 256u;
            }
            if (pSubPlayItem.length == 0)
            {
                // A plain item gets (240-16)/8 = 28; the three-clip example gets 50.
                pSubPlayItem.length = (ushort)(bits - 16u >> 3);
            }
            return bits;
        }

        /// <summary>
        /// Writes the fixed 8-byte window block: four offset bytes, then the reserved value.
        /// </summary>
        public bool writeActiveVideoWindow(CGenerateBase pGBase, ActiveVideoWindow pMD)
        {
            pGBase.set_byte(pMD.top_offset);
            pGBase.set_byte(pMD.bottom_offset);
            pGBase.set_byte(pMD.top_align_offset);
            pGBase.set_byte(pMD.bottom_align_offset);
            pGBase.set_reservedForFutureUse(pMD.reserved_for_future_use);
            return true;
        }

        /// <summary>
        /// Each entry is 152 bits, or 19 bytes: index byte, 2-byte phase word and 16 coefficient
        /// bytes; 2 more bytes hold the count. Three entries give 57+2 = 59.
        /// </summary>
        private uint getLpcmMixLength(lpcm_down_mix_coefficient pLml)
        {
            return (pLml.number_of_HDMV_LPCM_down_mix_coefficient_entries * 152u >> 3) + 2u;
        }

        /// <summary>
        /// Writes length and count, then each entry's index byte, phase word and 16 coefficient
        /// bytes, left channels before right.
        /// </summary>
        private bool writeLpcmMix(CGenerateBase pGBase, lpcm_down_mix_coefficient pLml)
        {
            pGBase.set_integer(pLml.length);
            pGBase.set_integer(pLml.number_of_HDMV_LPCM_down_mix_coefficient_entries);
            for (int entryIndex = 0; entryIndex < pLml.number_of_HDMV_LPCM_down_mix_coefficient_entries; entryIndex++)
            {
                LoopLpcmDmixCoefficient coefficient = pLml.HDMV_LPCM_down_mix_coefficient[entryIndex];
                pGBase.set_byte(coefficient.ref_to_stream_index);

                // ch1 to left lands in bit 15 and ch8 to right in bit 0; only ch1-left and
                // ch8-right set gives 0x8001.
                int phase = 0;
                phase |= (coefficient.mixing_phase_for_ch1_to_left ? 1 : 0) << 15;
                phase |= (coefficient.mixing_phase_for_ch2_to_left ? 1 : 0) << 14;
                phase |= (coefficient.mixing_phase_for_ch3_to_left ? 1 : 0) << 13;
                phase |= (coefficient.mixing_phase_for_ch4_to_left ? 1 : 0) << 12;
                phase |= (coefficient.mixing_phase_for_ch5_to_left ? 1 : 0) << 11;
                phase |= (coefficient.mixing_phase_for_ch6_to_left ? 1 : 0) << 10;
                phase |= (coefficient.mixing_phase_for_ch7_to_left ? 1 : 0) << 9;
                phase |= (coefficient.mixing_phase_for_ch8_to_left ? 1 : 0) << 8;
                phase |= (coefficient.mixing_phase_for_ch1_to_right ? 1 : 0) << 7;
                phase |= (coefficient.mixing_phase_for_ch2_to_right ? 1 : 0) << 6;
                phase |= (coefficient.mixing_phase_for_ch3_to_right ? 1 : 0) << 5;
                phase |= (coefficient.mixing_phase_for_ch4_to_right ? 1 : 0) << 4;
                phase |= (coefficient.mixing_phase_for_ch5_to_right ? 1 : 0) << 3;
                phase |= (coefficient.mixing_phase_for_ch6_to_right ? 1 : 0) << 2;
                phase |= (coefficient.mixing_phase_for_ch7_to_right ? 1 : 0) << 1;
                phase |= (coefficient.mixing_phase_for_ch8_to_right ? 1 : 0);
                pGBase.set_integer((ushort)phase);

                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch1_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch2_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch3_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch4_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch5_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch6_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch7_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch8_to_left);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch1_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch2_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch3_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch4_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch5_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch6_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch7_to_right);
                pGBase.set_byte(coefficient.down_mix_coefficient_for_ch8_to_right);
            }
            return true;
        }

        /// <summary>
        /// Lays out the whole structure before Generate: computes every block's length, rounds it
        /// where needed, stores the lengths in the block objects, and sets each entry's start
        /// address and length. totalLength counts bytes after the root length field, so addresses
        /// are totalLength + 4. Each block except the last is followed by enough room to reach a
        /// 4-byte boundary, and the unaligned end is recorded so Generate can write the gap.
        /// </summary>
        private bool setOptionalVal()
        {
            // Recreated on every call, so repeating the layout does not pile up stale addresses.
            m_NoPaddingExtDataStartAddress = new List<uint>();
            uint blockLength = 0u;
            // 8 fixed bytes (start address 4, reserved 3, count 1) plus 12 per entry; two entries
            // and no padding give 32.
            uint totalLength = m_ExData.number_of_ext_data_entries * 12u + 8u;
            totalLength += (uint)(m_ExData.loop_Padding_word.Count * 2);

            // Adding 4 for the root length field gives 36 in the two-entry example.
            m_ExData.data_block_start_address = totalLength + 4u;
            uint startAddress = m_ExData.data_block_start_address;
            // The first block's unaligned and aligned starts match, so Generate writes no gap
            // before it.
            m_NoPaddingExtDataStartAddress.Add(startAddress);

            for (int blockIndex = 0; blockIndex < m_ExData.data_blocks.Length; blockIndex++)
            {
                // The block starts at the aligned address left by the previous pass of this loop.
                m_ExData.ext_data_entry[blockIndex].ext_data_start_address = startAddress;
                DataBlock block = m_ExData.data_blocks[blockIndex];
                Type blockType = block.GetType();
                if (blockType == typeof(PipMetaData))
                {
                    PipMetaData pipMetaData = block as PipMetaData;
                    // getPipMetadetaLength also fills each header's
                    // metadata_block_data_start_address.
                    uint length = getPipMetadetaLength(pipMetaData);
                    pipMetaData.length = length;
                    totalLength += length + 4u;
                    blockLength = length + 4u;
                }
                else if (blockType == typeof(STNTableSS))
                {
                    // The STN block has no length field of its own, so nothing is added for one;
                    // each play item contributes its rounded table length plus its 2-byte length
                    // field.
                    STNTableSS stnTable = block as STNTableSS;
                    ushort stnLength = 0;
                    for (int itemIndex = 0; itemIndex < stnTable.playItem.Length; itemIndex++)
                    {
                        STNTableSSForPlayItem table = stnTable.playItem[itemIndex].STN_table_SS_for_PlayItem;
                        table.length = getSTNTableSSLength(table);
                        // Rounds so that length + 2 is a multiple of 4: a table sizing to 20 gives
                        // remainder 2 and becomes 22, a 24-byte item.
                        int remainder = (table.length + 2) % 4;
                        if (remainder != 0)
                        {
                            table.length = (ushort)(table.length - remainder + 4);
                        }
                        // The ushort casts wrap if the summed tables exceed 65535 bytes.
                        stnLength = (ushort)(stnLength + table.length + 2);
                    }
                    totalLength += stnLength;
                    blockLength = stnLength;
                }
                else if (blockType == typeof(lpcm_down_mix_coefficient))
                {
                    lpcm_down_mix_coefficient lpcmMix = block as lpcm_down_mix_coefficient;
                    // The 4 added below covers the block's own 32-bit length field.
                    uint length = getLpcmMixLength(lpcmMix);
                    lpcmMix.length = length;
                    totalLength += length + 4u;
                    blockLength = length + 4u;
                    // 偶数で埋める
                    if (lpcmMix.number_of_HDMV_LPCM_down_mix_coefficient_entries % 2 == 1)
                    {
                        // Mirrors the extra zero byte Generate writes for an odd entry count: 3
                        // entries give 63 bytes, raised to 64.
                        totalLength += 1u;
                        blockLength += 1u;
                    }
                }
                else if (blockType == typeof(ActiveVideoWindow))
                {
                    // The window block is 8 bytes with no length field.
                    totalLength += 8u;
                    blockLength = 8u;
                }
                else if (blockType == typeof(SubPathEntriesExtension))
                {
                    SubPathEntriesExtension subPathEntries = block as SubPathEntriesExtension;
                    uint length = getSubPathEntriesExtensionLength(subPathEntries);
                    subPathEntries.length = length;
                    // Rounds length up to a multiple of 4; 38 becomes 40, and Generate writes the
                    // 2 extra zeros.
                    uint remainder = length & 3u;
                    if (remainder != 0u)
                    {
                        subPathEntries.length = length - remainder + 4u;
                    }
                    totalLength += subPathEntries.length + 4u;
                    blockLength = subPathEntries.length + 4u;
                }
                else if (blockType == typeof(ProgramInfoSS))
                {
                    ProgramInfoSS programInfo = block as ProgramInfoSS;
                    uint length = getProgramInfoSSSize(programInfo);
                    programInfo.length = length;
                    // Same rounding as for sub path extensions.
                    uint remainder = length & 3u;
                    if (remainder != 0u)
                    {
                        programInfo.length = length - remainder + 4u;
                    }
                    totalLength += programInfo.length + 4u;
                    blockLength = programInfo.length + 4u;
                }
                else if (blockType == typeof(ExtentStartPoint))
                {
                    ExtentStartPoint extentStartPoint = block as ExtentStartPoint;
                    uint length = getExtentStartPointLength(extentStartPoint);
                    extentStartPoint.length = length;
                    // A block with no points takes no bytes, and the directory entry still gets
                    // this start address with length 0.
                    if (length == 0u)
                    {
                        blockLength = 0u;
                    }
                    else
                    {
                        totalLength += length + 4u;
                        blockLength = length + 4u;
                    }
                }
                else if (blockType == typeof(CPISS))
                {
                    CPISS cpiSS = block as CPISS;
                    uint length = getCPISSLength(cpiSS);
                    // A nonzero length is rounded up to a multiple of 4; a zero length stays 0,
                    // and Generate writes the zeros for any rounding.
                    cpiSS.length = length;
                    // When the CPI length is zero, only the 4-byte length field is counted.
                    if (length != 0u)
                    {
                        uint remainder = length & 3u;
                        if (remainder != 0u)
                        {
                            cpiSS.length = length - remainder + 4u;
                        }
                    }
                    totalLength += cpiSS.length + 4u;
                    blockLength = cpiSS.length + 4u;
                }

                // Unaligned end of this block, which is also the unaligned start of the next;
                // Generate subtracts it from the next entry's aligned start.
                m_NoPaddingExtDataStartAddress.Add(totalLength + 4u);
                // 最後のブロック以外は4バイト境界に揃える
                uint alignRemainder = totalLength & 3u;
                // The last block is not padded, so the root length ends exactly at the last
                // block's final byte. Example: totalLength 58 with another block after it gives
                // remainder 2 and becomes 60, and the next block starts at 64.
                if (alignRemainder != 0u && blockIndex < m_ExData.data_blocks.Length - 1)
                {
                    totalLength += 4u - alignRemainder;
                }
                startAddress = totalLength + 4u;
                // When a block type matches no branch above, blockLength keeps the value from the
                // previous block.
                m_ExData.ext_data_entry[blockIndex].ext_data_length = blockLength;
            }
            // Total bytes after the root length field, including every alignment gap between
            // blocks.
            m_ExData.length = totalLength;
            return true;
        }

        /// <summary>
        /// Returns the size in bits, 16 per word, and 0 for a null list; callers shift right by 3
        /// to get bytes.
        /// </summary>
        private uint getLoopPaddingWordSize(ArrayList loopPaddingWord)
        {
            if (loopPaddingWord != null)
            {
                return (uint)(loopPaddingWord.Count * 16);
            }
            return 0u;
        }

        /// <summary>
        /// Writes the PiP block: length and count, every 14-byte header, the padding words, then
        /// each metadata block with its entries and padding words.
        /// </summary>
        private bool writePipMetaData(CGenerateBase pGBase, PipMetaData pMD)
        {
            pGBase.set_integer(pMD.length);
            pGBase.set_integer(pMD.number_of_metadata_block_entries);
            for (int headerIndex = 0; headerIndex < pMD.number_of_metadata_block_entries; headerIndex++)
            {
                MetadataBlockHeader header = pMD.metadata_block_header[headerIndex];
                pGBase.set_integer(header.ref_to_PlayItem_id);
                pGBase.set_byte(header.ref_to_secondary_video_stream_id);
                pGBase.set_reservedForFutureUse(header.reserved_for_future_use_1);
                // Packs timeline type into bits 15..12, is_luma_key into bit 11,
                // trick_playing_flag into bit 10 and the low 10 bits of reserved_for_word_align.
                // Timeline type 1 with only is_luma_key set gives 0x1800.
                pGBase.set_integer((ushort)(header.pip_timeline_type << 12 & 0xF000
                    | (header.flags.is_luma_key ? 1 : 0) << 11 & 0x0800
                    | (header.flags.trick_playing_flag ? 1 : 0) << 10 & 0x0400
                    | header.reserved_for_word_align & 0x03FF));
                // Both variants take 2 bytes, so the header stays at the 14 bytes that
                // getPipMetadetaLength assumes.
                if (header.flags.is_luma_key)
                {
                    IsLumaKey1 lumaKey = header.Select_luma_key as IsLumaKey1;
                    pGBase.set_byte(lumaKey.reserved_for_future_use);
                    pGBase.set_byte(lumaKey.upper_limit_luma_key);
                }
                else
                {
                    pGBase.set_integer((header.Select_luma_key as IsLumaKey0).reserved_for_future_use);
                }
                pGBase.set_integer(header.reserved_for_future_use_2);
                pGBase.set_integer(header.metadata_block_data_start_address);
            }
            pGBase.set_loopPaddingWord(pMD.loop_Padding_word);

            // Blocks follow all headers and padding, in the order whose offsets
            // getPipMetadetaLength placed in the headers.
            for (int blockIndex = 0; blockIndex < pMD.number_of_metadata_block_entries; blockIndex++)
            {
                MetadataBlock block = pMD.metadata_block[blockIndex];
                pGBase.set_integer(block.metadata_block_data.number_of_pip_metadata_entries);
                for (int entryIndex = 0; entryIndex < block.metadata_block_data.number_of_pip_metadata_entries; entryIndex++)
                {
                    PipMetadata metadata = block.metadata_block_data.pip_metadata[entryIndex];
                    pGBase.set_integer(metadata.pip_metadata_time_stamp);
                    PipCompositionMetadata composition = metadata.pip_composition_metadata;
                    // Packs horizontal, vertical, scale and reserved into 32 bits from high to
                    // low; horizontal 100, vertical 50, scale 1 and reserved 0 give 0x06403210.
                    uint bits = (uint)composition.pip_horizontal_position << 12 | (composition.pip_vertical_position & 4095u);
                    bits = bits << 4 | (composition.pip_scale & 15u);
                    bits = bits << 4 | (composition.reserved_for_future_use & 15u);
                    pGBase.set_integer(bits);
                }
                pGBase.set_loopPaddingWord(block.loop_Padding_word);
            }
            return true;
        }

        /// <summary>
        /// Returns the block size in bytes after its length field, and sets each header's
        /// metadata_block_data_start_address as it goes. Example: two headers, no padding and 3
        /// entries in block 0 give 30, so block 0 starts at 34, block 0 adds 26 to make 56, and
        /// block 1 starts at 60.
        /// </summary>
        private uint getPipMetadetaLength(PipMetaData pPipMetaData)
        {
            // 14 bytes per header plus 2 for the count word.
            uint length = pPipMetaData.number_of_metadata_block_entries * 14u + 2u;
            length += (uint)(pPipMetaData.loop_Padding_word.Count * 2);
            for (int blockIndex = 0; blockIndex < pPipMetaData.number_of_metadata_block_entries; blockIndex++)
            {
                // The address is the running length plus 4 for the PipMetaData length field, so it
                // is counted from that field's first byte.
                pPipMetaData.metadata_block_header[blockIndex].metadata_block_data_start_address = length + 4u;
                MetadataBlock block = pPipMetaData.metadata_block[blockIndex];
                // 2 bytes of count plus 8 bytes per entry, then 2 per padding word.
                length += block.metadata_block_data.number_of_pip_metadata_entries * 8u + 2u;
                length += (uint)(block.loop_Padding_word.Count * 2);
            }
            return length;
        }

        /// <summary>
        /// Writes one play item's table: length, flag word, then every primary video, PG/textST and
        /// IG entry in that order, and the padding words. The optional groups follow the same flags
        /// that getSTNTableSSLength uses, so the two must stay in step.
        /// </summary>
        private bool writeSTNTableSS(CGenerateBase pGBase, PlayItem pPI)
        {
            STNTableSSForPlayItem table = pPI.STN_table_SS_for_PlayItem;
            pGBase.set_integer(table.length);
            // The flag goes into bit 15 and the reserved value into bits 14..0.
            pGBase.set_integer((ushort)(table.Fixed_offset_during_PopUp_flag << 15 & 0x8000 | table.reserved_for_future_use & 0x7FFF));

            foreach (PrimaryVideoStreamEntry primaryEntry in table.Primary_video_stream_entry)
            {
                MVCDependentViewVideoStreamEntry mvcEntry = primaryEntry.MVC_Dependent_view_video_stream_entry;
                StreamEntry.writeStreamEntry(pGBase, mvcEntry.stream_entry);
                StreamAttributesSS.writeStreamAttributesSS(pGBase, mvcEntry.stream_attributes_SS);
                // number_of_offset_sequences takes the low 6 bits of this word, with the reserved
                // value shifted above them.
                pGBase.set_integer((ushort)(mvcEntry.reserved_for_future_use << 6 & 0xFFA0 | mvcEntry.number_of_offset_sequences & 63));
            }

            foreach (PGTextSTStreamEntry pgEntry in table.PG_textST_stream_entry)
            {
                // Offset reference in the high byte, reserved value in bits 7..4; the dialog flag
                // and the three selector bits are ORed in below.
                ushort pgFlags = (ushort)((uint)pgEntry.PG_textST_offset_sequence_id_ref << 8 & 0xFF00u | (uint)pgEntry.reserved_for_future_use << 4 & 0xF0u);
                if (pgEntry.dialog_region_offset_valid_flag)
                {
                    pgFlags = (ushort)(pgFlags | 8u);
                }
                // Adds bits 2..0: is_SS_PG, is_top_AS_PG_TextST, is_bottom_AS_PG_TextST. Reference
                // 3 with only is_SS_PG set gives 0x0304.
                pGBase.set_integer((ushort)(pgFlags | pgEntry.is_SS_PG << 2 & 4 | pgEntry.is_top_AS_PG_TextST << 1 & 2 | pgEntry.is_bottom_AS_PG_TextST & 1));
                if (pgEntry.is_SS_PG == 1)
                {
                    SSPG ssPG = pgEntry.Select_is_SS_PG.SS_PG;
                    StreamEntry.writeStreamEntry(pGBase, ssPG.stream_entry_for_Left_eye_PG.stream_entry);
                    StreamEntry.writeStreamEntry(pGBase, ssPG.stream_entry_for_Right_eye_PG.stream_entry);
                    pGBase.set_reservedForFutureUse(ssPG.reserved_for_future_use);
                    pGBase.set_byte(ssPG.SS_PG_offset_sequence_id_ref);
                }
                if (pgEntry.is_top_AS_PG_TextST == 1)
                {
                    TopASPGTextST topPG = pgEntry.Select_is_top_AS_PG_TextST.top_AS_PG_TextST;
                    StreamEntry.writeStreamEntry(pGBase, topPG.stream_entry);
                    pGBase.set_reservedForFutureUse(topPG.reserved_for_future_use);
                    pGBase.set_byte(topPG.top_AS_PG_textST_offset_sequence_id_ref);
                }
                if (pgEntry.is_bottom_AS_PG_TextST == 1)
                {
                    BottomASPGTextST bottomPG = pgEntry.Select_is_bottom_AS_PG_TextST.bottom_AS_PG_TextST;
                    StreamEntry.writeStreamEntry(pGBase, bottomPG.stream_entry);
                    pGBase.set_reservedForFutureUse(bottomPG.reserved_for_future_use);
                    pGBase.set_byte(bottomPG.bottom_AS_PG_textST_offset_sequence_id_ref);
                }
            }

            foreach (IGStreamEntry igEntry in table.IG_stream_entry)
            {
                // The table-level flag, not anything stored on the entry, picks which variant the
                // entry's selector must hold.
                if (table.Fixed_offset_during_PopUp_flag == 1)
                {
                    pGBase.set_reservedForFutureUse((igEntry.Select_Fixed_offset_during_Popup_flag as IsFixedOffsetDuringPopupFlag1).reserved_for_future_use);
                }
                else
                {
                    pGBase.set_byte((igEntry.Select_Fixed_offset_during_Popup_flag as IsFixedOffsetDuringPopupFlag0).IG_offset_sequence_id_ref);
                }
                IGPlaneOffsetDuringBBVideo bbOffset = igEntry.IG_Plane_offset_during_BB_video;
                // Direction flag in bit 7 and the value in bits 6..0.
                pGBase.set_byte((byte)(bbOffset.IG_Plane_offset_direction_during_BB_video_flag << 7 & 0x80 | bbOffset.IG_Plane_offset_value_during_BB_video & 0x7F));
                pGBase.set_reservedForFutureUse(bbOffset.reserved_for_future_use);
                // The reserved value goes in bits 7..1 and is_SS_IG in bit 0.
                pGBase.set_byte((byte)(igEntry.reserved_for_future_use << 1 & 0xFE | igEntry.is_SS_IG & 1));
                if (igEntry.is_SS_IG == 1)
                {
                    SSIG ssIG = igEntry.Select_is_SS_IG.SS_IG;
                    StreamEntry.writeStreamEntry(pGBase, ssIG.stream_entry_for_Left_eye_IG.stream_entry);
                    StreamEntry.writeStreamEntry(pGBase, ssIG.stream_entry_for_Right_eye_IG.stream_entry);
                    pGBase.set_reservedForFutureUse(ssIG.reserved_for_future_use);
                    // The SS group repeats the same flag test for its own offset byte.
                    if (table.Fixed_offset_during_PopUp_flag == 1)
                    {
                        pGBase.set_reservedForFutureUse((ssIG.Select_Fixed_offset_during_Popup_flag as IsFixedOffsetDuringPopupFlag1).reserved_for_future_use);
                    }
                    else
                    {
                        pGBase.set_byte((ssIG.Select_Fixed_offset_during_Popup_flag as IsFixedOffsetDuringPopupFlag0SS).SS_IG_offset_sequence_id_ref);
                    }
                }
            }

            pGBase.set_loopPaddingWord(table.loop_Padding_word);
            return true;
        }

        /// <summary>
        /// Returns the table size in bytes after its 2-byte length field, and fills zero stream
        /// entry and attribute lengths with 9 and 5 so the writer later sees the same lengths. Each
        /// group's total is the nested stored lengths plus the bytes written around them; the
        /// arithmetic allows one byte per nested item beyond its stored length.
        /// </summary>
        private ushort getSTNTableSSLength(STNTableSSForPlayItem table)
        {
            // Starts at 2 for the flag word.
            ushort length = 2;

            foreach (PrimaryVideoStreamEntry primaryEntry in table.Primary_video_stream_entry)
            {
                MVCDependentViewVideoStreamEntry mvcEntry = primaryEntry.MVC_Dependent_view_video_stream_entry;
                if (mvcEntry.stream_entry.length == 0)
                {
                    mvcEntry.stream_entry.length = 9;
                }
                if (mvcEntry.stream_attributes_SS.length == 0)
                {
                    mvcEntry.stream_attributes_SS.length = 5;
                }
                // Entry and attributes plus 4: the trailing 2-byte word and one byte for each of
                // the two nested items. With defaults this is 9+5+4 = 18.
                length = (ushort)(length + mvcEntry.stream_attributes_SS.length + mvcEntry.stream_entry.length + 4);
            }

            foreach (PGTextSTStreamEntry pgEntry in table.PG_textST_stream_entry)
            {
                // The fixed 2-byte flag word of each PG/textST entry.
                length = (ushort)(length + 2);
                if (pgEntry.is_SS_PG == 1)
                {
                    SSPG ssPG = pgEntry.Select_is_SS_PG.SS_PG;
                    if (ssPG.stream_entry_for_Left_eye_PG.stream_entry.length == 0)
                    {
                        ssPG.stream_entry_for_Left_eye_PG.stream_entry.length = 9;
                    }
                    if (ssPG.stream_entry_for_Right_eye_PG.stream_entry.length == 0)
                    {
                        ssPG.stream_entry_for_Right_eye_PG.stream_entry.length = 9;
                    }
                    // Both eye entries plus 4: the reserved and offset bytes and one byte per
                    // entry, 22 with defaults.
                    length = (ushort)(length + ssPG.stream_entry_for_Right_eye_PG.stream_entry.length + ssPG.stream_entry_for_Left_eye_PG.stream_entry.length + 4);
                }
                if (pgEntry.is_top_AS_PG_TextST == 1)
                {
                    TopASPGTextST topPG = pgEntry.Select_is_top_AS_PG_TextST.top_AS_PG_TextST;
                    if (topPG.stream_entry.length == 0)
                    {
                        topPG.stream_entry.length = 9;
                    }
                    // The entry plus 3: the reserved and offset bytes and one byte for the entry,
                    // 12 with default length.
                    length = (ushort)(length + topPG.stream_entry.length + 3);
                }
                if (pgEntry.is_bottom_AS_PG_TextST == 1)
                {
                    BottomASPGTextST bottomPG = pgEntry.Select_is_bottom_AS_PG_TextST.bottom_AS_PG_TextST;
                    if (bottomPG.stream_entry.length == 0)
                    {
                        bottomPG.stream_entry.length = 9;
                    }
                    length = (ushort)(length + bottomPG.stream_entry.length + 3);
                }
            }

            foreach (IGStreamEntry igEntry in table.IG_stream_entry)
            {
                // The four fixed bytes that writeSTNTableSS writes for every IG entry.
                length = (ushort)(length + 4);
                if (igEntry.is_SS_IG == 1)
                {
                    SSIG ssIG = igEntry.Select_is_SS_IG.SS_IG;
                    if (ssIG.stream_entry_for_Left_eye_IG.stream_entry.length == 0)
                    {
                        ssIG.stream_entry_for_Left_eye_IG.stream_entry.length = 9;
                    }
                    if (ssIG.stream_entry_for_Right_eye_IG.stream_entry.length == 0)
                    {
                        ssIG.stream_entry_for_Right_eye_IG.stream_entry.length = 9;
                    }
                    // The SS IG group has the same shape as the SS PG group, so it adds the same
                    // 22 with defaults.
                    length = (ushort)(length + ssIG.stream_entry_for_Right_eye_IG.stream_entry.length + ssIG.stream_entry_for_Left_eye_IG.stream_entry.length + 4);
                }
            }

            // Adds 2 bytes per padding word; the ushort casts wrap any total above 65535.
            return (ushort)(table.loop_Padding_word.Count * 2 + length);
        }

        /// <summary>
        /// Loads the extent start points from the clip's intermediate file directory into the block
        /// and sets the count. It dereferences m_pClip, so it needs an instance built with the
        /// first constructor, and it must run before setOptionalVal sizes the block.
        /// </summary>
        private bool Parse_extentStartPoint(ExtentStartPoint extentStartPoint)
        {
            CIMF_extentStartPoint reader = new CIMF_extentStartPoint(m_pClip.Intermediatefile_dir);
            IMFData_extentStartPoint data = default(IMFData_extentStartPoint);
            reader.ReadData(ref data);
            if (data.SPN_extent_start != null)
            {
                // The cast keeps only the low 16 bits of a count above 65535.
                extentStartPoint.number_of_extent_start_points = (ushort)data.SPN_extent_start.Count;
                // Stores the reader's list reference, so the block and data share one list.
                extentStartPoint.SPN_extent_start = data.SPN_extent_start;
            }
            else
            {
                // With no list, the count of 0 makes the block size 0 and nothing gets written.
                extentStartPoint.number_of_extent_start_points = 0;
                extentStartPoint.SPN_extent_start = null;
            }
            return true;
        }

        /// <summary>
        /// Writes the block only when length is nonzero: length, reserved value, count, then one
        /// 32-bit SPN per point.
        /// </summary>
        private bool writeExtentStartPoint(CGenerateBase pGBase, ExtentStartPoint pMD)
        {
            if (pMD.length != 0u)
            {
                pGBase.set_integer(pMD.length);
                pGBase.set_reservedForFutureUse(pMD.reserved_for_future_use);
                pGBase.set_integer(pMD.number_of_extent_start_points);
                // Bounded by the list's Count rather than by number_of_extent_start_points, so the
                // two must agree for the written count to match the points.
                for (int pointIndex = 0; pointIndex < pMD.SPN_extent_start.Count; pointIndex++)
                {
                    pGBase.set_integer(pMD.SPN_extent_start[pointIndex]);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns 0 with no points; otherwise 4 bytes per point plus 4 for the reserved and count
        /// fields, so 3 points give 16 and setOptionalVal records a 20-byte block.
        /// </summary>
        private uint getExtentStartPointLength(ExtentStartPoint pExtentStartPoint)
        {
            int length = 0;
            ushort pointCount = pExtentStartPoint.number_of_extent_start_points;
            if (pointCount != 0)
            {
                length = (pointCount * 32 >> 3) + 4;
            }
            return (uint)length;
        }

        /// <summary>
        /// Writes length, then the CPI type word and EP map only for a nonzero length, then any
        /// padding words.
        /// </summary>
        private bool write_CPISS(CGenerateBase pGBase, CPISS pCPI_SS)
        {
            pGBase.set_integer(pCPI_SS.length);
            if (pCPI_SS.length != 0u)
            {
                CPISSData cpiData = pCPI_SS.Select_is_CPI_SS_data.CPI_SS_data;
                // The reserved value is shifted above the 4-bit CPI_type.
                pGBase.set_integer((ushort)(cpiData.reserved_for_word_align << 4 | cpiData.CPI_type & 15));
                CCreateEPMap.write_EPmap(pGBase, cpiData.EP_map_SS);
            }
            // Padding words are written whether or not CPI data is present, matching their
            // inclusion in getCPISSLength.
            pGBase.set_loopPaddingWord(pCPI_SS.loop_Padding_word);
            return true;
        }

        /// <summary>
        /// Returns the CPI size in bytes after its length field: the EP map size when CPI_SS_data
        /// is present, plus 2 per padding word.
        /// </summary>
        private uint getCPISSLength(CPISS pCPI_SS)
        {
            uint length = 0u;
            // Select_is_CPI_SS_data itself must not be null; only the inner CPI_SS_data may be.
            SelectIsCPISSData selectData = pCPI_SS.Select_is_CPI_SS_data;
            if (selectData.CPI_SS_data != null)
            {
                // calcSize_EPmap returns bits and already counts the 2-byte CPI_type word.
                length = CCreateEPMap.calcSize_EPmap(selectData.CPI_SS_data.EP_map_SS) >> 3;
            }
            // getLoopPaddingWordSize returns bits, so the shift turns 16 per word into 2 bytes.
            return (getLoopPaddingWordSize(pCPI_SS.loop_Padding_word) >> 3) + length;
        }

        /// <summary>
        /// Returns a reference to the stored struct, so callers' assignments land in m_ExData
        /// itself; a by-value return would hand them a copy and drop their changes.
        /// </summary>
        public ref ExtensionData GetDBData()
        {
            return ref m_ExData;
        }
    }
}

/*
 * Builds a Blu-ray style EP map from intermediate CPI files, sizes it in bits and writes it
 * through CGenerateBase. Create gets the stream PID table from createPIDTbl, plus one table per
 * pair clip from createPIDTblPair when the clip has pair clips. For each PID it calls
 * createCPITbl, which refills the shared m_pCPIData list with CPIData entries read per sequence.
 * That list may be trimmed against pair-view lists by PTS and extent ID, and given deletion
 * priorities from marks. Create then turns the list into coarse and fine entries and fills in byte
 * offsets. calcSize_EPmap and write_EPmap are static and only read a finished EP_map, so Create
 * must run before them.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using MuxCommon;
using MuxBase;

namespace DBComp.dBparse
{
    /// <summary>
    /// クラス名：CCreateEPMap
    /// 説明：
    ///   このクラスは、EPマップファイルを作成するための機能を提供します。
    /// </summary>
    internal partial class CCreateEPMap : MuxWNotice
    {
        /// <summary>
        /// One entry point read from the intermediate files. registCPIData creates these objects,
        /// createCPITblExtentID later sets uiExtentID, and Create turns each one into one fine
        /// entry and at most one coarse entry.
        /// </summary>
        private class CPIData
        {
            public UInt64 uiPTS;				// PTS
            public UInt32 uiStartSPN;			// I start address
            public byte byIEndOffset;			// I end position offset
            public bool bIsSTCStart;			// STCを初期化するか
            public bool bIsAngleChangePoint;	// アングルチェンジポイントフラグ
            /// <summary>
            /// registCPIData starts this at 3 for angle change points and 0 otherwise; the
            /// setPriority overloads only ever raise it.
            /// </summary>
            public byte byDelPriority;			// 削除優先度：小←→大(0〜3)OBE(L.Pまでの)、EOB、I
            /// <summary>
            /// Index of the last extent whose start SPN is at or before uiStartSPN;
            /// cullCPITblExtentID drops PTS-matched pairs whose IDs differ.
            /// </summary>
            public UInt64 uiExtentID;			// ExtentID
        }

        /// <summary>
        /// write_EP_map_for_one_stream_PID packs each coarse entry into 64 bits: 18-bit
        /// ref_to_EP_fine_id, 14-bit PTS_EP_coarse, 32-bit SPN_EP_coarse. Create therefore places
        /// the fine table (coarse count * 64 + 32) &gt;&gt; 3 bytes in; for example, 3 coarse
        /// entries give 28.
        /// </summary>
        public class EP_coarse_entry
        {
            public UInt32 ref_to_EP_fine_id;	// UInt32 18bit
            public UInt16 PTS_EP_coarse;		// UInt16 14bit
            public UInt32 SPN_EP_coarse;		// UInt32 
        }

        /// <summary>
        /// Packed into 32 bits on write, from the top down: angle flag (1 bit),
        /// I_end_position_offset (3), PTS_EP_fine (11), SPN_EP_fine (17). Each field is masked, so
        /// bits beyond those widths are dropped.
        /// </summary>
        public class EP_fine_entry
        {
            public bool is_angle_change_point;	// bool
            public byte I_end_position_offset;	// byte 3bit
            public UInt16 PTS_EP_fine;			// UInt16 11bit
            public UInt32 SPN_EP_fine;			// UInt32 17bit
        }

        /// <summary>
        /// Being a struct embedded in EP_map_for_one_stream_PID_entry, it is edited in place
        /// through that object's field, and write_EPmap passes it by ref. Create fills the two
        /// entry lists but does not assign loop_Padding_word here.
        /// </summary>
        public struct EP_map_for_one_stream_PID
        {
            public UInt32 EP_fine_table_start_address; // offset:u32
            public ArrayList loop_EP_coarse_entries;
            public ArrayList loop_Padding_word;
            public ArrayList loop_EP_fine_entries;
        }

        /// <summary>
        /// Holds one PID's map plus trailing padding words; calcSize_EPmap counts that padding and
        /// write_EPmap writes it after each map.
        /// </summary>
        public class EP_map_for_one_stream_PID_entry
        {
            public EP_map_for_one_stream_PID ep_map_for_one_stream_PID;
            public ArrayList loop_Padding_word;
        }

        /// <summary>
        /// write_EPmap emits this as one 64-bit packed value (16-bit PID, 10 bits for
        /// reserved_for_word_align, 4-bit EP_stream_type, 16-bit coarse count, 18-bit fine count)
        /// followed by the 32-bit start address. That is the 96 bits per entry that Create and
        /// calcSize_EPmap assume.
        /// </summary>
        public class Stream_PID_entry
        {
            public UInt16 stream_PID;				// UInt16
            public UInt16 reserved_for_word_align;	// UInt16
            public byte EP_stream_type;				// byte
            public UInt16 number_of_EP_coarse_entries; // UInt16
            public UInt32 number_of_EP_fine_entries; // UInt32 18bit
            public UInt32 EP_map_for_one_stream_PID_start_address; // UInt32
        }

        /// <summary>
        /// number_of_stream_PID_entries drives every loop over the two per-PID lists, which are
        /// kept parallel by index: entry k of loop_stream_PID_entries describes map k of
        /// loop_EP_map_for_one_stream_PID.
        /// </summary>
        public class EP_map
        {
            public byte reserved_for_word_align;
            public byte number_of_stream_PID_entries;
            public ArrayList loop_stream_PID_entries;
            public ArrayList loop_Padding_word;
            public ArrayList loop_EP_map_for_one_stream_PID;
        }

        /// <summary>
        /// FUNCTION:CCreateEPMap(string pIMFDir,byte byNumSSQ,int iApplicationType,WarningDelegate pWD)
        /// メソッド説明：IMFファイルの格納場所とシーケンスレンジのサイズを指定してBDPlus用のEPマップクラスのインスタンス
        ///                を初期化する。
        /// 引数：
        /// pIMFDir : string
        ///   IMFファイルの格納場所。
        /// byNumSSQ : byte
        ///   シーケンスレンジのサイズ。
        /// iApplicationType : int
        ///    アプリケーションタイプ
        /// pWD : WarningDelegate
        ///     警告通知デリゲート
        /// marks : uint[]
        ///     マーク位置
        /// パラメータ：なし
        /// 戻り値：なし
        /// 作成日：2007/08/09
        /// </summary>		
        public CCreateEPMap(string pIMFDir, byte byNumSSQ, int iApplicationType, string clipName, WarningDelegate pWD, UInt32[] marks, DbInformation_SeenFromClip pClip,
            [MarshalAs(UnmanagedType.U1)] bool bSSFlag)
            : base(pWD)
        {
            // isBDPuls true makes createCPITbl apply mark-based priorities and then call
            // cullCheckFineTable. If marks is null, only the culling runs.
            m_ApplicationType = iApplicationType;
            m_pIMFDir = pIMFDir;
            m_byNumSSQ = byNumSSQ;
            isBDPuls = true;
            markList = marks;
            m_clipName = clipName;
            m_pClip = pClip;
            m_bSSFlag = bSSFlag;
        }

        /// <summary>
        /// FUNCTION:CCreateEPMap(string pIMFDir,byte byNumSSQ)
        /// メソッド説明：IMFファイルの格納場所とシーケンスレンジのサイズを指定してDVDplus用のEPマップクラスのインスタンス
        ///               を初期化する。
        /// 引数：
        /// pIMFDir : string
        ///   IMFファイルの格納場所。
        /// byNumSSQ : byte
        ///   シーケンスレンジのサイズ。
        /// iApplicationType : int
        ///    アプリケーションタイプ
        /// pWD : WarningDelegate
        ///     警告通知デリゲート
        /// パラメータ：なし
        /// 戻り値：なし
        /// 作成日：2007/08/09
        /// </summary>		
        public CCreateEPMap(string pIMFDir, byte byNumSSQ, int iApplicationType, string clipName, WarningDelegate pWD, DbInformation_SeenFromClip pClip,
            [MarshalAs(UnmanagedType.U1)] bool bSSFlag)
            : base(pWD)
        {
            // With isBDPuls false, createCPITbl stops once the CPI list is built and trimmed
            // against any pair lists; no priorities are set and cullCheckFineTable is not called.
            m_ApplicationType = iApplicationType;
            m_pIMFDir = pIMFDir;
            m_byNumSSQ = byNumSSQ;
            isBDPuls = false;
            markList = null;
            m_clipName = clipName;
            m_pClip = pClip;
            m_bSSFlag = bSSFlag;
        }

        /// <summary>
        /// Read by createCPITbl only when the clip is not on the FULL_EXTENT pair path. Each value
        /// is doubled before it is compared with entry PTS values.
        /// </summary>
        public uint[] markList;

        private bool isBDPuls;
        private string m_pIMFDir;
        private byte m_byNumSSQ;
        /// <summary>
        /// One IMFData_CPIList per stream PID; its count becomes number_of_stream_PID_entries.
        /// </summary>
        private ArrayList m_pPIDTbl;
        /// <summary>
        /// ArrayList of ArrayLists: one PID table per pair clip in PairClip order, then the
        /// dependent clip's table when checkDependentPair finds one.
        /// </summary>
        private ArrayList m_pPIDTblPair;
        /// <summary>
        /// Rebuilt by createCPITbl for each PID and read by Create straight afterwards, so it only
        /// holds the PID currently being converted.
        /// </summary>
        private ArrayList m_pCPIData;	// CPIData
        /// <summary>
        /// Stays null unless the PID is 4113 to 4115 and pair clips exist; otherwise an ArrayList
        /// of CPIData lists in the order createNormalCPITblPair adds them. createCPITbl indexes
        /// that order as [0] and [1].
        /// </summary>
        private ArrayList m_pCPIDataPair;	// CPIData
        private string m_clipName;	// デバッグ用クリップ名
        private int m_ApplicationType;
        /// <summary>
        /// PairClip, MyClipType, ClipFileName and Intermediatefile_dir of this object decide every
        /// pair and dependent-clip step.
        /// </summary>
        private DbInformation_SeenFromClip m_pClip;
        private bool m_bSSFlag;

        // データを作成する
        /// <summary>
        /// FUNCTION:void Create(EP_map pData)
        /// メソッド説明：EPマップの作成
        /// 引数：EPマップデータ
        /// pData : EP_map
        /// パラメータ：なし
        /// 戻り値：なし
        /// 作成日：2007/08/17
        /// </summary>				
        public void Create(EP_map pData)
        {
            // Fills pData in place. Both of its loop lists are replaced with new ones, so a second
            // call rebuilds them rather than appending.
            m_pPIDTbl = new ArrayList();
            // マルチシーケンス一時ファイル内のPIDテーブルを作成する
            // マルチシーケンス一時ファイルを開くために、bSSFlagをここで指定したものから確定
            bool bSSFlag;
            if(m_bSSFlag)
                bSSFlag = true;
            else
                bSSFlag = false;
            // bSSFlag selects which multi-sequence temporary files createPIDTbl opens for this
            // clip.
            m_pPIDTbl = createPIDTbl(m_pIMFDir, bSSFlag);

            // Built before the PID loop because createCPITbl, through createNormalCPITblPair,
            // reads m_pPIDTblPair while handling each PID.
            if(m_pClip.PairClip != null)
            {
                m_pPIDTblPair = new ArrayList();
                m_pPIDTblPair = createPIDTblPair();
            }

            // The byte cast keeps only the low 8 bits of the count; for example, 256 PIDs would
            // give 0 and the loop below would not run.
            pData.number_of_stream_PID_entries = (byte)m_pPIDTbl.Count;
            pData.loop_EP_map_for_one_stream_PID = new ArrayList();
            pData.loop_stream_PID_entries = new ArrayList();
            // Running total, in bytes, of the per-PID maps already placed, so each map's start
            // address follows the one before it.
            UInt64 addEPOffset = 0;
            // Create EP_map_for_one_stream_PID_entry
            for(UInt32 wCnt=0;wCnt<pData.number_of_stream_PID_entries;wCnt++)
            {

                // CPIテーブルを作成する
                IMFData_CPIList pCPIList = (IMFData_CPIList)m_pPIDTbl[(int)wCnt];

                // 一時ファイルからCPIテーブルを取得する
                createCPITbl(pCPIList);

                // Create EP_map_for_one_stream_PID_entry

                Stream_PID_entry pEntry = new Stream_PID_entry();

                EP_map_for_one_stream_PID_entry pEPMap = new EP_map_for_one_stream_PID_entry();
                pEPMap.ep_map_for_one_stream_PID.loop_EP_coarse_entries = new ArrayList();
                pEPMap.ep_map_for_one_stream_PID.loop_EP_fine_entries = new ArrayList();
                // Last coarse SPN and coarse PTS, reset for each PID so coarse entries are never
                // merged across streams.
                UInt32 dwBefSPN = 0;
                UInt16 wBefPTS = 0;
                // EP_map_for_one_stream_PID_entryに
                // 対象ビットストリームをループして作成したEP_fine_entry/EP_coarse_entryを格納する
                for(UInt32 i=0;i<m_pCPIData.Count;i++)
                {
                    CPIData pData2 = (CPIData)m_pCPIData[(int)i];

                    UInt64 ui64PTS = pData2.uiPTS;
                    // PTS bits 9 to 19 form the fine part and bits 19 to 32 the coarse part. For
                    // example, PTS 1049088 gives fine 1 (2049 & 0x7FF) and coarse 2.
                    UInt16 wwPTSFine = getPTSFine(ui64PTS);
                    UInt32 ui32SPN = pData2.uiStartSPN;
                    // The fine SPN is the low 17 bits and the coarse SPN is the full value. For
                    // example, SPN 0x25000 gives fine 0x5000.
                    UInt32 ui32SPNFine = getSPNFine(ui32SPN);

                    // サイズで比較するか、PTSで比較するか
                    UInt16 wwPTSCoarse = getPTSCoarse(ui64PTS);
                    UInt32 ui32SPNCoarse = getSPNCoarse(ui32SPN);

                    bool bIsSTCStart = pData2.bIsSTCStart;

                    // A new coarse entry is made only at an STC start, when the coarse PTS
                    // changes, or when the SPN bits above the low 17 change. SPNs 0x21000 and
                    // 0x3F000 with the same coarse PTS share one coarse entry, while 0x40000 would
                    // start a new one.
                    if( (bIsSTCStart == false) 
                        && (wwPTSCoarse == wBefPTS) 
                        && ((ui32SPNCoarse & 0xFFFE0000) == (dwBefSPN & 0xFFFE0000))
                        )
                    {
                        // スキップ
                    }
                    else 
                    {
                        EP_coarse_entry pCEntry = new EP_coarse_entry();

                        // Every CPIData gets exactly one fine entry, so i is also the index of the
                        // fine entry added later in this same iteration.
                        pCEntry.ref_to_EP_fine_id = (UInt32)i;
                        pCEntry.PTS_EP_coarse = wwPTSCoarse;
                        wBefPTS = wwPTSCoarse;
                        pCEntry.SPN_EP_coarse = ui32SPNCoarse;
                        dwBefSPN = ui32SPNCoarse;
                        pEPMap.ep_map_for_one_stream_PID.loop_EP_coarse_entries.Add(pCEntry);
                        // EP_coarse_entry数インクリメント
                        pEntry.number_of_EP_coarse_entries++;
                    }

                    EP_fine_entry pFEntry = new EP_fine_entry();

                    // Only PID 4113 carries the angle change flag; entries for every other PID are
                    // written with it cleared.
                    if(pCPIList.uiPID == 4113)
                    {
                        pFEntry.is_angle_change_point = pData2.bIsAngleChangePoint;
                    }
                    else
                    {
                        pFEntry.is_angle_change_point = false;
                    }
                    pFEntry.I_end_position_offset = pData2.byIEndOffset;
                    pFEntry.PTS_EP_fine = wwPTSFine;
                    pFEntry.SPN_EP_fine = ui32SPNFine;
                    pEPMap.ep_map_for_one_stream_PID.loop_EP_fine_entries.Add(pFEntry);
                    // EP_fine_entry数インクリメント
                    pEntry.number_of_EP_fine_entries++;

                } // for i

                // EP fine start address
                pEPMap.ep_map_for_one_stream_PID.EP_fine_table_start_address = (UInt32)((pEntry.number_of_EP_coarse_entries * 64 + 32) >> 3);

                pEntry.stream_PID = pCPIList.uiPID;
                // Coding types with no case here leave EP_stream_type at its default of 0.
                switch (pCPIList.byStream_coding_type)
                {
                    case 2:
                    case 27:
                    case 234:
                    case 32:
                        pEntry.EP_stream_type = 1;
                        break;
                    case 128:
                    case 129:
                    case 130:
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                        pEntry.EP_stream_type = 3;
                        break;
                    case 161:
                    case 162:
                        pEntry.EP_stream_type = 4;
                        break;
                    case 144:
                        pEntry.EP_stream_type = 6;
                        break;
                    case 145:
                        pEntry.EP_stream_type = 7;
                        break;
                    default:
                        break;
                }
                // The header is taken as 16 bits plus 96 bits per PID, converted to bytes; for 2
                // PIDs that is (192 + 16) >> 3 = 26, and then the sizes of earlier maps are added.
                pEntry.EP_map_for_one_stream_PID_start_address=(UInt32)((UInt64)((pData.number_of_stream_PID_entries*96+16)>>3)+addEPOffset);
                // Each map takes 4 bytes for its fine-table address, 8 per coarse entry and 4 per
                // fine entry. For example, 3 coarse and 10 fine give ((6 + 10) * 32 + 32) >> 3 =
                // 68.
                addEPOffset+=(UInt32)(((pEntry.number_of_EP_coarse_entries*2+(int)pEntry.number_of_EP_fine_entries) * 32 + 32) >>3);
                
                // Both lists are added in the same iteration so that they stay aligned by index.
                pData.loop_stream_PID_entries.Add(pEntry);
                pData.loop_EP_map_for_one_stream_PID.Add(pEPMap);
            }   //stream PIDエントリ数分ループ 
        }
		
        // EPマップの作成
        /// <summary>
        /// FUNCTION:CalcSize_EPmap(EP_map pData)
        /// メソッド説明：EPマップのサイズの作成
        /// 引数：EPマップデータ
        /// pData : EP_map
        /// パラメータ：なし
        /// 戻り値：データのサイズを返す。
        /// 作成日：2007/08/17
        /// </summary>		
        public static UInt32 calcSize_EPmap(EP_map pData)
        {
            // The result is in bits: the header plus 96 bits per PID entry, header padding, a
            // 32-bit fine-table address per PID, 64 bits per coarse entry, 32 per fine entry and
            // trailing padding. For example, 1 PID with 3 coarse and 10 fine entries and no
            // padding gives 128 + 32 + 192 + 320 = 672.
            UInt32 dwSize;
            EP_map pmap = (EP_map)pData;

            // EPmapヘッダ分	
            dwSize = (UInt32)(pmap.number_of_stream_PID_entries * 96 + 32); 
            // Each padding word counts as 16 bits; a null list counts as 0.
            dwSize = getLoopPaddingWordSize(pmap.loop_Padding_word) + dwSize;		// size of loop_Padding_word
            dwSize = (UInt32)(pmap.number_of_stream_PID_entries * 32) + dwSize;		// size of EP_fine_table_start_address

            // stream PID件数分ループ
            UInt32 wCnt;
            EP_map_for_one_stream_PID_entry pEP_One;
            for (wCnt = 0; wCnt < pmap.number_of_stream_PID_entries; wCnt++)
            {
                // Assumes loop_EP_map_for_one_stream_PID has at least number_of_stream_PID_entries
                // items, as Create guarantees.
                pEP_One = (EP_map_for_one_stream_PID_entry)pmap.loop_EP_map_for_one_stream_PID[(int)wCnt];

                // サイズを加算
                dwSize = (UInt32)(pEP_One.ep_map_for_one_stream_PID.loop_EP_coarse_entries.Count * 64) + dwSize;	//size of EP_coarse_entry
                dwSize = (UInt32)(pEP_One.ep_map_for_one_stream_PID.loop_EP_fine_entries.Count * 32) + dwSize;		//size of EP_fine_entry

                // Only the wrapper's padding list is counted here, not the padding list inside the
                // embedded struct.
                dwSize = getLoopPaddingWordSize(pEP_One.loop_Padding_word) + dwSize;						// size of loop_Padding_word

            }
            return dwSize;
        }
        

        // EPマップの書き出し
        /// <summary>
        /// FUNCTION:write_EPmap(CGenerateBase pGBase, EP_map pData)
        /// メソッド説明：EPマップの書き出し
        /// 引数：EPマップデータ
        /// pData : EP_map
        /// パラメータ：なし
        /// 戻り値：なし
        /// 作成日：2007/10/10
        /// </summary>		
        public static void write_EPmap(CGenerateBase pGBase, EP_map pData)
        {
            EP_map map_data = (EP_map)pData;
            // 16-bit header: reserved_for_word_align in the high byte, PID count in the low byte.
            pGBase.set_integer((UInt16)((map_data.reserved_for_word_align << 8) | (map_data.number_of_stream_PID_entries)));

            // loop
            for (UInt32 cnt1 = 0; cnt1 < map_data.number_of_stream_PID_entries; cnt1++)
            {
                Stream_PID_entry s_pid_entry;

                s_pid_entry = (Stream_PID_entry)map_data.loop_stream_PID_entries[(int)cnt1];
                // The shifts build 16 + 10 + 4 + 16 + 18 = 64 bits. Only the fine count is masked,
                // so any stray high bits in the other fields would spill into their neighbours.
                pGBase.set_integer((((((UInt64)s_pid_entry.stream_PID << 10) | s_pid_entry.reserved_for_word_align) <<
                        4 | s_pid_entry.EP_stream_type) << 16 | s_pid_entry.number_of_EP_coarse_entries) << 18 |
                    (UInt64)(s_pid_entry.number_of_EP_fine_entries & 0x0003FFFF));
                // The byte offset that Create computed from the header size and addEPOffset.
                pGBase.set_integer(s_pid_entry.EP_map_for_one_stream_PID_start_address);
            }

            // All stream PID entries are written before any per-PID map, and header padding comes
            // between the two groups.
            pGBase.set_loopPaddingWord(map_data.loop_Padding_word);

            // loop for EP_map_for_one_stream_PID_entry
            for (UInt32 cnt1 = 0; cnt1 < map_data.number_of_stream_PID_entries; cnt1++)
            {
                EP_map_for_one_stream_PID_entry s_one_entry;

                s_one_entry = (EP_map_for_one_stream_PID_entry)map_data.loop_EP_map_for_one_stream_PID[(int)cnt1];
                // Passed by ref so the struct held in the wrapper is read without being copied.
                write_EP_map_for_one_stream_PID(pGBase, ref s_one_entry.ep_map_for_one_stream_PID);
                pGBase.set_loopPaddingWord(s_one_entry.loop_Padding_word);
            }
        }

        /// <summary>
        /// FUNCTION:ArrayList createPIDTblPair()
        /// メソッド説明： フィルタリストと参照クリップに対して、マルチシーケンス一時ファイル内のPID、CPI情報テーブルを作成する
        /// 引数：
        /// パラメータ：なし
        /// 戻り値： 
        ///     ArrayList : マルチシーケンス一時ファイルから抽出したPID、CPI情報テーブル
        /// 作成日：2008/09/11
        /// </summary>	
        private ArrayList createPIDTblPair()
        {
            // Fixed true; it sets the flag for the dependent clip and, by comparison with
            // m_bSSFlag, for the pair clips.
            bool is_bufferand_pointertable = true;
            ArrayList pCollection = new ArrayList();
            ArrayList pPIDTbl = new ArrayList();

            int idx = 0;
            for(; idx < m_pClip.PairClip.Count; idx++)
            {
                bool bSSFlag;
                // Pair clips are opened with the inverse of m_bSSFlag: true gives false and false
                // gives true.
                if(m_bSSFlag == is_bufferand_pointertable)
                    bSSFlag = false;
                else
                    bSSFlag = true;
                // Each call returns a full PID table, so the result is a list of lists in PairClip
                // order.
                pPIDTbl = createPIDTbl(m_pClip.PairClip[idx].Intermediatefile_dir, bSSFlag);
                pCollection.Add(pPIDTbl);
            }

            // 3Dタイトルクリップ内の依存する参照クリップを検査
            DbInformation_SeenFromClip dependentClip = checkDependentPair(m_pClip);
            if(dependentClip != null)
            {
                // The dependent clip's table always uses true and is appended after every pair
                // clip's table.
                pPIDTbl = createPIDTbl(dependentClip.Intermediatefile_dir, is_bufferand_pointertable);
                pCollection.Add(pPIDTbl);
            }

            return pCollection;
        }

        /// <summary>
        /// FUNCTION:DbInformation_SeenFromClip checkDependentPair(DbInformation_SeenFromClip)
        /// メソッド説明：　3Dタイトルクリップ内の依存する参照クリップを検査する
        /// パラメータ：なし
        /// 引数：
        ///		DbInformation_SeenFromClip pCurrClip	現在処理中のクリップ
        /// 戻り値：
        ///     DbInformation_SeenFromClip : 依存する参照クリップの情報
        /// </summary>
        private DbInformation_SeenFromClip checkDependentPair(DbInformation_SeenFromClip pCurrClip)
        {
            // Returns null unless this clip is FULL_EXTENT and its first pair clip itself has
            // exactly two pair clips.
            DbInformation_SeenFromClip pDependentClip = null;
            if(pCurrClip.MyClipType == MVC_Type.FULL_EXTENT)
            {
                // Assumes PairClip holds at least one item whenever the clip type is FULL_EXTENT.
                DbInformation_SeenFromClip pPairClip =  pCurrClip.PairClip[0] as DbInformation_SeenFromClip;
                if(pPairClip.PairClip.Count == 2)
                {
                    for(int idx = 0; idx < pPairClip.PairClip.Count; idx++)
                    {
                        DbInformation_SeenFromClip p = pPairClip.PairClip[idx] as DbInformation_SeenFromClip;
                        // Compares against m_pClip, not pCurrClip. If both pairs differ from it,
                        // the later one is returned.
                        if(!m_pClip.ClipFileName.Equals(p.ClipFileName))
                            pDependentClip = p;
                    }
                }
            }
            return pDependentClip;
        }

        /// <summary>
        /// FUNCTION:void createCPITbl(IMFData_CPIList pCPIList)
        /// メソッド説明： 原本映像クリップ、参照映像クリップ、3Dタイトルクリップに対して、
        ///                マルチシーケンス一時ファイルと補助情報一時ファイルから
        ///                CPIデータを作成してm_pCPIDataに格納したり、
        ///                m_pCPIDataと参照ベース側のCPIデータとの共通部分をとったりして、
        ///                サイズの情報を入れる。
        /// パラメータ：なし
        /// 引数：
        /// pCPIList : IMFData_CPIList
        ///   CPI情報テーブルリスト
        /// 戻り値：なし
        /// </summary>				
        private void createCPITbl(IMFData_CPIList pCPIList)
        {
            // Resets both CPI lists for the PID in pCPIList, so nothing carries over from the
            // previous PID in Create.
            bool bTrue = true;

            // M2TSのCPIテーブルを作成する
            m_pCPIData = new ArrayList();
            m_pCPIDataPair = null;

            // EntryPointのCoarseエントリ、Fineエントリの情報を収集する
            if (m_ApplicationType == 3)
            {
                // Application type 3 reads only video records through createBSMainCPITbl and skips
                // all pair handling below.
                createBSMainCPITbl(pCPIList, m_pCPIData);
            }
            else
            {
                createNormalCPITbl(pCPIList, m_pIMFDir, m_byNumSSQ, m_pCPIData);

                // M2TSのCPIテーブルにExtent IDを付加する
                if(m_pClip.PairClip != null)
                {
                    // Pair trimming applies only to PIDs 4113, 4114 and 4115; other PIDs keep
                    // their full list.
                    switch (pCPIList.uiPID)
                    {
                        case 4113:
                        case 4114:
                        case 4115:
                            // Each pair list is a separate ArrayList of CPIData, added in the
                            // order createNormalCPITblPair builds them.
                            m_pCPIDataPair = new ArrayList();

                            // ペアに対するEntryPointのCoarseエントリ、Fineエントリの情報を収集する
                            createNormalCPITblPair(pCPIList, m_pCPIDataPair);

                            // ExtentIDを作成する
                            createCPITblExtentID(m_pCPIData, m_pClip.Intermediatefile_dir);
                            // Extent IDs must exist on both sides before culling, since
                            // cullCPITblExtentID compares them.
                            createCPITblExtentIDPair(m_pCPIDataPair);


                            // With two pair lists, those two are reconciled first, so m_pCPIData
                            // is then trimmed against a list that already agrees with the other
                            // view. Any other count skips culling.
                            if(m_pCPIDataPair.Count == 2)
                            {
                                ArrayList pCPIData0 = (ArrayList)m_pCPIDataPair[0];
                                ArrayList pCPIData1 = (ArrayList)m_pCPIDataPair[1];

                                // After this call pCPIData0 and pCPIData1 hold the same PTS
                                // sequence with matching extent IDs.
                                cullCPITblExtentID(pCPIData0, pCPIData1);	// 削除不要になったPairの情報を捨てる
                                cullCPITblExtentID(m_pCPIData, pCPIData0);	// Pair以外のCPI情報を捨てる
                            }
                            else if(m_pCPIDataPair.Count == 1)
                            {
                                ArrayList pCPIData1 = (ArrayList)m_pCPIDataPair[0];

                                // Leaves m_pCPIData with only the PTS values also present in the
                                // single pair list with the same extent ID.
                                cullCPITblExtentID(m_pCPIData, pCPIData1);	// Pair以外のCPI情報を捨てる
                            }
                            break;
                    }

                }
            }

            // MultiSeqファイルから抽出したCPI情報リストをプライオリティだけで絞る
            if (isBDPuls == bTrue)
            {
                DbInformation_SeenFromClip p = m_pClip;
                // This branch applies the first pair clip's marks to the first pair list and then
                // culls m_pCPIData to match it; the else branch works on m_pCPIData directly.
                if((p.PairClip != null) && (p.MyClipType == MVC_Type.FULL_EXTENT) && (m_pCPIDataPair != null))
                {
                    ArrayList pTmpCPIDataPair = new ArrayList();
                    // Relies on m_pCPIDataPair holding at least one list here.
                    pTmpCPIDataPair = (ArrayList)m_pCPIDataPair[0];

                    if(m_pClip.PairClip[0].Mark != null)
                    {
                        UInt32[] markPosition = m_pClip.PairClip[0].Mark.ToArray();
                        setPriority(pTmpCPIDataPair, markPosition);
                    }
                    cullCheckFineTable(pTmpCPIDataPair);
                    // Run after cullCheckFineTable so m_pCPIData ends with the PTS values kept in
                    // the pair list.
                    cullCPITblExtentID(m_pCPIData, pTmpCPIDataPair);
                }
                else
                {
                    if (markList != null)
                    {
                        // Raises priorities around each mark before cullCheckFineTable reads the
                        // list.
                        setPriority(m_pCPIData, markList);
                    }
                    cullCheckFineTable(m_pCPIData);
                }
            }
            return;
        }

        /// <summary>
        /// FUNCTION:void createNormalCPITbl(IMFData_CPIList pCPIList, string pIMFDir, byte byNumSSQ, ArrayList pCPIData)
        /// メソッド説明： 原本映像クリップ、参照映像クリップに対して、
        ///                マルチシーケンス一時ファイルから
        ///                CPIデータを作成してpCPIDataに格納する
        /// パラメータ：なし
        /// 引数：
        /// pCPIList : IMFData_CPIList
        ///   CPI情報テーブルリスト
        /// pIMFDir : string
        ///   IMFファイルの格納場所
        /// byNumSSQ : byte
        ///   シーケンスレンジの長さ
        /// pCPIData : ArrayList
        ///   ArrayList CPIData(出力) m_pCPIDataあるいはm_pCPIDataPairの格納場所
        /// 戻り値：なし
        /// </summary>				
        private void createNormalCPITbl(IMFData_CPIList pCPIList, 
            string pIMFDir,
            byte byNumSSQ,
            ArrayList pCPIData)
        {
            // CPIファイルを開く
            CIMF_cpi pIMF = null;
            // Reads sequences 0 to byNumSSQ - 1 from pIMFDir and appends to pCPIData. With a
            // byNumSSQ of 0 nothing is read and the empty check below throws.
            pIMF = new CIMF_cpi(pIMFDir, 0);
            try
            {

                for (byte bySeq = 0; bySeq < byNumSSQ; bySeq++)
                {
                    // Each sequence opens the same CPI file name; the dispatcher below reads from
                    // the handle opened here.
                    pIMF.Open(bySeq, pCPIList.pCPIFileName);

                    // Coding types 128 to 134 go to createPAudioCPITbl, except 131, which uses
                    // createPAudioDLLCPITbl.
                    switch (pCPIList.byStream_coding_type)
                    {
                        case 2:
                        case 27:
                        case 234:
                        case 32:
                            createVideoCPITbl(pCPIList, pIMF, bySeq, pCPIData);
                            break;
                        case 161:
                        case 162:
                            createSAudioCPITbl(pCPIList, pIMF, bySeq, pCPIData);
                            break;
                        case 128:
                        case 129:
                        case 130:
                        case 132:
                        case 133:
                        case 134:
                            createPAudioCPITbl(pCPIList, pIMF, bySeq, pCPIData);
                            break;
                        case 131:
                            createPAudioDLLCPITbl(pCPIList, pIMF, bySeq, pCPIData);
                            break;
                        case 144:
                            createPGCPITbl(pCPIList, pIMF, bySeq, pCPIData);
                            break;
                        case 145:
                            createIGCPITbl(pCPIList, pIMF, bySeq, pCPIData);
                            break;
                        // Unlisted coding types add nothing, which ends in the empty-list error
                        // unless an earlier sequence added entries.
                        default:
                            break;
                    }
                    // Closed after each sequence so the next Open starts on a fresh sequence.
                    pIMF.Close();
                }

                // After all sequences this throws when the table is still empty.
                if (pCPIData.Count == 0)
                {
                    ThrowMuxErr((MuxStatusCode)IMF_MCStatusCodes.MUX_CPILIST_EMPTY, m_pIMFDir);
                }
            }
            finally
            {
                // Also runs after an exception from reading or from ThrowMuxErr, so a sequence
                // left open is closed.
                pIMF.Close();
            }
            return;
        }

        /// <summary>
        /// FUNCTION:void createNormalCPITblPair(IMFData_CPIList, ArrayList)
        /// メソッド説明： 原本映像クリップ、参照映像クリップ、3Dタイトルに対して、
        ///                マルチシーケンス一時ファイルから
        ///                CPIデータを作成してpCPIDataPairに格納する
        /// パラメータ：なし
        /// 引数：
        /// pCPIList : IMFData_CPIList
        ///   CPI情報テーブルリスト
        /// pCPIDataPair : ArrayList
        ///   ArrayList CPIData(出力) m_pCPIDataPairの格納場所
        /// 戻り値：なし
        /// </summary>				
        private void createNormalCPITblPair(IMFData_CPIList pCPIList, ArrayList pCPIDataPair)
        {
            // Adds lists to pCPIDataPair in a fixed order: 4113 to 4115 lists from each pair clip,
            // then other 4113 to 4115 video lists (coding type 32) of this clip, then the
            // dependent clip's lists.
            ArrayList pCPIData;
            
            for(int pairidx = 0; pairidx < m_pClip.PairClip.Count; pairidx++)
            {
                // pCPIList, pPIDTblPairのPIDは原本なので、pPIDTblPairのCPIリストから参照ファイルの
                // pCPIListと対応するCPIリストを抽出する
                IMFData_MSTSInfo mstsinfoPair = new IMFData_MSTSInfo();
                CIMF_m2ts m2tsPair = new CIMF_m2ts(m_pClip.PairClip[pairidx].Intermediatefile_dir);
                // Only byNumSSQ is used from the MSTS info, as the sequence count for that pair
                // clip's CPI files.
                m2tsPair.ReadData(ref mstsinfoPair);
                if (m2tsPair != null)
                {
                    m2tsPair.Close();
                }

                //　参照ファイル
                ArrayList pTmpPIDTblPair;
                // Relies on m_pPIDTblPair having one table per pair clip at the same index, as
                // createPIDTblPair builds it.
                pTmpPIDTblPair = m_pPIDTblPair[(int)pairidx] as ArrayList;

                for(int idx = 0; idx < pTmpPIDTblPair.Count; idx++)
                {
                    pCPIData = new ArrayList();

                    IMFData_CPIList tmpCPIListPair = new IMFData_CPIList();
                    tmpCPIListPair = pTmpPIDTblPair[idx] as IMFData_CPIList;

                    switch (tmpCPIListPair.uiPID)
                    {
                        case 4113:
                        case 4114:
                        case 4115:
                            // Builds a fresh list per matching PID, so each pair view stays a
                            // separate list in pCPIDataPair.
                            createNormalCPITbl(tmpCPIListPair, m_pClip.PairClip[pairidx].Intermediatefile_dir, mstsinfoPair.byNumSSQ, pCPIData);
                            pCPIDataPair.Add(pCPIData);
                            break;
                    }
                }
            }

            // Scans this clip's own table for the other 4113 to 4115 views, which count as pair
            // data for the PID being processed.
            for (int idx = 0; idx < m_pPIDTbl.Count; idx++)
            {
                pCPIData = new ArrayList();

                // pCPIList, pPIDTblの型はIMFData_CPIListなので、pPIDTblのCPIリストから自ファイルの
                // pCPIListと対応するCPIリストを抽出する
                IMFData_MSTSInfo mstsinfoCurr = new IMFData_MSTSInfo();
                // Reads the MSTS info again on every pass; only its byNumSSQ is used.
                CIMF_m2ts m2tsCurr = new CIMF_m2ts(m_pClip.Intermediatefile_dir);
                m2tsCurr.ReadData(ref mstsinfoCurr);
                if (m2tsCurr != null)
                {
                    m2tsCurr.Close();
                }

                IMFData_CPIList tmpCPIListCurr = new IMFData_CPIList();
                tmpCPIListCurr = m_pPIDTbl[(int)idx] as IMFData_CPIList;
                if (tmpCPIListCurr.byStream_coding_type == 32)
                {
                    switch (tmpCPIListCurr.uiPID)
                    {
                        case 4113:
                        case 4114:
                        case 4115:
                            // The PID being converted is skipped so that its own entries are not
                            // added to its pair data.
                            if (tmpCPIListCurr.uiPID != pCPIList.uiPID)
                            {
                                createNormalCPITbl(tmpCPIListCurr, m_pClip.Intermediatefile_dir, mstsinfoCurr.byNumSSQ, pCPIData);
                                pCPIDataPair.Add(pCPIData);
                            }
                            break;
                    }
                }
            }

            DbInformation_SeenFromClip dependentClip = checkDependentPair(m_pClip);

            if(dependentClip != null)
            {
                // The tables come from m_pPIDTblPair[1], which is the dependent clip's table when
                // the clip has exactly one pair clip.
                pCPIData = new ArrayList();

                // 参照側MSTSから処理する
                IMFData_MSTSInfo pMsts = new IMFData_MSTSInfo();
                CIMF_m2ts pM2ts = new CIMF_m2ts(dependentClip.Intermediatefile_dir);
                pM2ts.ReadData(ref pMsts);
                if(pM2ts != null)
                    pM2ts.Close();

                //　参照ビュー
                ArrayList pRefView = (ArrayList)m_pPIDTblPair[1];
                for(int idx = 0; idx < pRefView.Count; idx++)
                {
                    IMFData_CPIList pPIDTbl = (IMFData_CPIList)pRefView[idx];

                    switch (pPIDTbl.uiPID)
                    {
                        case 4113:
                        case 4114:
                        case 4115:
                            // Each matching PID adds a separate list built from the dependent
                            // clip's files.
                            createNormalCPITbl(pPIDTbl, dependentClip.Intermediatefile_dir, pMsts.byNumSSQ, pCPIData);
                            pCPIDataPair.Add(pCPIData);
                            break;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// FUNCTION:void createCPITblExtentID(ArrayList pCPIData, string pIMFDir)
        /// メソッド説明：  CPIデータにExtentの情報(ID)を付加する
        /// パラメータ：なし
        /// 引数：
        /// pCPIData : ArrayList
        ///   ArrayList CPIData テストECCで指定した変数のCPIテーブル型配列。
        /// pIMFDir : string
        ///   IMFファイルの格納場所
        /// 戻り値：なし
        /// </summary>				
        private void createCPITblExtentID(ArrayList pCPIData, string pIMFDir)
        {
            UInt32 dwExtCnt = 0;
            UInt32 dwExtSSCnt;

            int idx;
			CPIData pData;
			
            // Reads the extent start SPNs from pIMFDir. If none are present, every uiExtentID is
            // left unchanged.
            IMFData_extentStartPoint pIMFData_SP = new IMFData_extentStartPoint();

            // extent start pointを開く
            CIMF_extentStartPoint pIMF = new CIMF_extentStartPoint(pIMFDir);


            // extent start pointを読み出す
            pIMF.ReadData(ref pIMFData_SP);

            // Extent ID を作成
            if (pIMFData_SP.SPN_extent_start != null)
            {
                // CPI全体ループ
                for (idx = 0; idx < pCPIData.Count; idx++)
                {
					// For example, with starts [0, 1000, 5000], SPN 1200 advances the counter to 2
					// and gets ID 1; SPN 6000 then reaches 3 and gets ID 2.
					pData = (CPIData)pCPIData[idx];
					
                    // The counter carries over and never goes back, so an entry whose SPN is below
                    // an earlier entry's keeps that earlier entry's extent ID.
                    dwExtSSCnt = dwExtCnt;
					// An SPN below the first extent start leaves the counter at 0, and the ID
					// becomes 0 - 1, which wraps to 4294967295.
					if (dwExtSSCnt < (UInt32)pIMFData_SP.SPN_extent_start.Count)
                    {
                        // I開始がExtent開始以降であったら、
						while ((UInt32)pIMFData_SP.SPN_extent_start[(int)dwExtSSCnt] <= pData.uiStartSPN)
                        {
                            dwExtSSCnt++;
                            if (dwExtSSCnt >= (UInt32)pIMFData_SP.SPN_extent_start.Count)
                            {
                                break;
                            }
                        }
                        // Once the counter reaches the number of starts it stays there, and every
                        // later entry gets the last extent's ID.
                        dwExtCnt = dwExtSSCnt;
                    }

                    // 最後に見つかったID-1 が該当するExtent ID
					pData.uiExtentID = dwExtCnt - 1;

                }

            }
            return;
        }

        /// <summary>
        /// FUNCTION:void createCPITblExtentIDPair(ArrayList)
        /// メソッド説明：  CPIデータペアにExtentの情報(ID)を付加する
        /// パラメータ：なし
        /// 引数：
        /// pCPIDataPair : ArrayList
        /// 戻り値：なし
        /// </summary>				
        private void createCPITblExtentIDPair(ArrayList pCPIDataPair)
        {
            ArrayList pCPIData;
            // Every pass assigns the IDs again, so with several pair clips the last one's extent
            // data is what remains.
            for(int pairidx = 0; pairidx < m_pClip.PairClip.Count; pairidx++)
            {
                // For FULL_EXTENT with two lists, list 0 takes the pair clip's extents and list 1
                // takes this clip's own extents.
                if((pCPIDataPair.Count == 2) && (m_pClip.MyClipType == MVC_Type.FULL_EXTENT))
                {
                    // 原本CPIにExtentの情報を付加する
                    ArrayList pCPIData1 = (ArrayList)pCPIDataPair[0];
                    createCPITblExtentID(pCPIData1, m_pClip.PairClip[pairidx].Intermediatefile_dir);

                    // 参照側CPIにExtentの情報を付加する
                    ArrayList pCPIData2 = (ArrayList)pCPIDataPair[1];
                    createCPITblExtentID(pCPIData2, m_pClip.Intermediatefile_dir);
                }
                else
                {
                    // 原本と参照CPIにExtentの情報を付加する
                    for(int a = 0; a < pCPIDataPair.Count; a++)
                    {
                        // Otherwise every pair list is matched against this pair clip's extents.
                        pCPIData = (ArrayList)pCPIDataPair[a];
                        createCPITblExtentID(pCPIData, m_pClip.PairClip[pairidx].Intermediatefile_dir);
                    }
                }
            }

            // 依存する参照クリップのExtentIDを作成する
            DbInformation_SeenFromClip dependentClip = checkDependentPair(m_pClip);

            // The dependent clip's extents then replace the IDs on list 1, which
            // createNormalCPITblPair filled from the dependent clip.
            if(dependentClip != null)
            {
                // 参照側CPI（dependent view）にExtentの情報を付加する
                ArrayList pCPIData2 = (ArrayList)pCPIDataPair[1];
                createCPITblExtentID(pCPIData2, dependentClip.Intermediatefile_dir);
            }

            return;
        }

        /// <summary>
        /// FUNCTION:void cullCPITblExtentID(ArrayList pCPIData0, ArrayList pCPIData1)
        /// メソッド説明：  ペアビューCPIデータからペアを持たないCPIデータを削除する
        /// パラメータ：なし
        /// 引数：
        /// pCPIData0 : ArrayList
        /// pCPIData1 : ArrayList
        /// 戻り値：なし
        /// </summary>				
        private void cullCPITblExtentID(ArrayList pCPIData0, ArrayList pCPIData1)
        {
            // Walks two PTS-ordered lists as a merge, removing from both until they hold the same
            // PTS values with equal extent IDs.
            int idx0;
            int idx1;
			CPIData p0;
			CPIData p1;

            // Removing an item shifts the list, so an index only advances when a pair is kept.
            idx0 = 0;
            idx1 = 0;

            // PTSの小さい方を削除しながら、２テーブルを比較する
            while ((pCPIData0.Count > 0) && (idx1 < pCPIData1.Count))
            {
                // For example, PTS lists [10, 20, 30] and [20, 30, 40] with equal IDs end as [20,
                // 30] in both lists: 10 goes here and 40 in the tail loop.
                p0 = (CPIData)pCPIData0[idx0];
                p1 = (CPIData)pCPIData1[idx1];

                // CPI情報を削除する
                if (p0.uiPTS > p1.uiPTS)
                {
                    // Drops every entry of pCPIData1 whose PTS is below the current pCPIData0
                    // entry; reaching the end leaves the remaining pCPIData0 entries to the tail
                    // loop.
                    do
                    {
                        pCPIData1.Remove(p1);

                        if (idx1 >= pCPIData1.Count)
                        {
                            break;
                        }
						p1 = (CPIData)pCPIData1[idx1];
                    } while(p0.uiPTS > p1.uiPTS);

                    if (idx1 >= pCPIData1.Count)
                    {
                        break;
                    }
                }

                // This entry's PTS has no partner in pCPIData1, so it is removed.
                if (p0.uiPTS < p1.uiPTS)
                {
                    pCPIData0.Remove(p0);
                }
                else
                {
                    // ExtentIDが一致しない場合はCPI情報を削除する
                    if (p0.uiExtentID != p1.uiExtentID)
                    {
                        // Same PTS but different extents: both entries are removed, and the
                        // indexes stay put to compare the next entries.
                        pCPIData0.Remove(p0);
                        pCPIData1.Remove(p1);
                    }
                    else
                    {
                        idx0++;
                        idx1++;
                    }
                }

                // 終端まで比較したら抜ける
                if (idx0 >= pCPIData0.Count)
                {
                    break;
                }
            }

            // 余った残りのCPIを削除
            if (idx0 < pCPIData0.Count)
            {
                // Whatever remains past the last matched entry has no partner and is removed; if
                // pCPIData1 started empty, all of pCPIData0 goes.
                do
                {
                    p0 = (CPIData)pCPIData0[idx0];
                    pCPIData0.Remove(p0);

                } while (idx0 < pCPIData0.Count);
            }
            if (idx1 < pCPIData1.Count)
            {
                do
                {
                    p1 = (CPIData)pCPIData1[idx1];
                    pCPIData1.Remove(p1);

                } while (idx1 < pCPIData1.Count);
            }
            return;
        }
		/// <summary>
		/// Application type 3 path: reads only video records from every sequence and registers one
		/// entry at the first GOP start after each sequence end code. Other coding types add
		/// nothing, which ends in the empty-list error.
		/// </summary>
		private void createBSMainCPITbl(IMFData_CPIList pCPIList, ArrayList pCPIData)
		{
			byte byCPIType;
			byte bySeq;
			UInt64 uiPTSPrev = 0;
			UInt64 uiSPNPrev = 0;

			bool bAccess;

			CIMF_cpi pIMF;
			bool bIsEventEnd;
			bool bTrue = true;
			IMFData_CPI pIMFData;   // CPI_data()
			
			pIMFData = new IMFData_CPI();
            // Starts true so the first GOP start is registered; it is not reset between sequences.
            bIsEventEnd = true;

			// CPIファイルを開く
			pIMF = new CIMF_cpi(m_pIMFDir, 0);

			for (bySeq = 0; bySeq < m_byNumSSQ; bySeq++)
			{
				// True only until the first video record of a sequence is handled, so only an
				// entry registered from that record is marked as an STC start.
				bAccess = true;

				pIMF.Open(bySeq, pCPIList.pCPIFileName);

                try
                {
                    while (true)
                    {
                        // A false read ends the sequence.
                        if( !pIMF.ReadVideoRecord(ref pIMFData) )
                        {
                            uiPTSPrev = pIMFData.uiPTS;
                            break;
                        }
                        byCPIType = pCPIList.byStream_coding_type;

                        switch (byCPIType)
                        {
                            case 2:
                            case 27:
                            case 234:
                            case 32:
                                // After one registration, later GOP starts are ignored until a
                                // record carries the sequence end code flag.
                                if ((bIsEventEnd == bTrue) && (pIMFData.beginningOfGopFlag == bTrue))
                                {
                                    registCPIData(byCPIType, ref pIMFData, bAccess, ref uiPTSPrev, ref uiSPNPrev, pCPIData);

                                    bIsEventEnd = false;
                                }

                                if (pIMFData.sequenceEndCodeFlag == bTrue)
                                {
                                    bIsEventEnd = true;
                                }

                                bAccess = false;

                                break;
                            default:
                                break;
                        }

                    }
                }
                finally
                {
				    pIMF.Close();
                }
			}

			// Every sequence has been read and closed before this check.
			if (pCPIData.Count == 0)
			{
                ThrowMuxErr((MuxStatusCode)IMF_MCStatusCodes.MUX_CPILIST_EMPTY, m_pIMFDir);
			}
		}
		/// <summary>
		/// Appends one CPIData and returns its PTS and SPN through pBefPTS and pBefSPN, which the
		/// PG and IG readers use for duplicate checks.
		/// </summary>
		private void registCPIData(byte byStream_coding_type, ref IMFData_CPI pIMFData, bool bIsSTCStart, ref UInt64 pBefPTS, ref UInt64 pBefSPN, ArrayList pCPIData)
		{
			bool bTrue = true;

			UInt32 dwByteLen;
			CPIData pCPIData0;

			pCPIData0 = new CPIData();
			pCPIData0.uiPTS = pIMFData.uiPTS;
			pBefPTS = pCPIData0.uiPTS;
			pCPIData0.uiStartSPN = pIMFData.uiStartSPN;
			pBefSPN = pCPIData0.uiStartSPN;
			pCPIData0.bIsSTCStart = bIsSTCStart;
			pCPIData0.bIsAngleChangePoint = pIMFData.bIsAngleChangePoint;
			// Angle change points start at the highest deletion priority, 3; all other entries
			// start at 0.
			if (pCPIData0.bIsAngleChangePoint == bTrue)
			{
				pCPIData0.byDelPriority = 3;
			}
			else
			{
				pCPIData0.byDelPriority = 0;
			}

			switch (byStream_coding_type)
			{
				case 2:
                case 27:
				case 234:
				case 32:
					if (pIMFData.uiEndSPN >= pIMFData.uiStartSPN)
					{
						// The SPN span is counted at 192 bytes per SPN and bucketed at 128, 256,
						// 384, 576, 896 and 1280 KiB. For example, SPNs 100 to 700 give 601 * 192
						// = 115392 bytes, offset 1.
						dwByteLen = (pIMFData.uiEndSPN - pIMFData.uiStartSPN + 1)*192;
						if (dwByteLen < 131072)
						{
							pCPIData0.byIEndOffset = 1;
						}
						else if(dwByteLen < 262144)
						{
							pCPIData0.byIEndOffset = 2;
						}
						else if(dwByteLen < 393216)
						{
							pCPIData0.byIEndOffset = 3;
						}
						else if(dwByteLen < 589824)
						{
							pCPIData0.byIEndOffset = 4;
						}
						else if(dwByteLen < 917504)
						{
							pCPIData0.byIEndOffset = 5;
						}
						else if(dwByteLen < 1310720)
						{
							pCPIData0.byIEndOffset = 6;
						}
						else
						{
							pCPIData0.byIEndOffset = 7;
						}
					}
					break;
				default:
					break;
			}

			pCPIData.Add(pCPIData0);
		}
		/// <summary>
		/// Registers the last type 0 record whenever a type 2 record with the same PTS follows it;
		/// other record types are ignored. Only the first entry registered in each call is marked
		/// as an STC start.
		/// </summary>
		private void createPAudioDLLCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, int bySeq, ArrayList pCPIData)
		{
			bool bIsSTCStart;
			IMFData_CPI pSaveIMFData;
            IMFData_CPI pImfData;			
			byte byType;
			UInt64 uiPTSPrev = 0;
			UInt64 uiSPNPrev = 0;

			bIsSTCStart = true;

			pSaveIMFData = new IMFData_CPI();
            pImfData = new IMFData_CPI();

            if (pIMF.ReadRecord(ref pImfData))
			{
				do
				{
					byType = pImfData.byType;
					switch (byType)
					{
						// Type 0 records are only remembered here; a later matching type 2 record
						// decides whether this one is kept.
						case 0:
							// 同期ヘッダの位置を保存しておく。
							pSaveIMFData = pImfData;
							break;
						case 2:
							// 直前の同期ヘッダと同じPTSのものだけ通す
							if (pSaveIMFData.uiPTS == pImfData.uiPTS)
							{
								registCPIData(pCPIList.byStream_coding_type, ref pSaveIMFData, bIsSTCStart, ref uiPTSPrev, ref uiSPNPrev, pCPIData);
								// Later entries in the same sequence are not STC starts.
								bIsSTCStart = false;
							}
							break;
					}
				} while (pIMF.ReadRecord(ref pImfData));
			}
			return;            
		}
		/// <summary>
		/// Keeps type 22 records with a nonzero compositionState, registering at most one per
		/// 512-tick PTS step. The first one kept in a call is marked as an STC start.
		/// </summary>
		private void createPGCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, int bySeq, ArrayList pCPIData)
		{
            bool bIsSTCStart;
            IMFData_CPI pImfData;

			bool bTrue = true;
			UInt64 ui64PrevPTS;
			UInt64 ui64StartSPN = 0;

            pImfData = new IMFData_CPI();

			ui64PrevPTS = 0;
			bIsSTCStart = true;

			if (pIMF.ReadRecord(ref pImfData))
			{
				do
				{
					// The mask clears the low 9 PTS bits, which getPTSFine also drops. For
					// example, after 4096, PTS 4600 is skipped (4096 after masking) and 4700 is
					// kept (4608).
					if (pImfData.byType == 22)
					{
						// compositionStateが0以外のSYNCWORDのみ、CPI情報として残す
                        if (pImfData.compositionState != 0)
						{
							// PTSが同じならば、読み飛ばす
							if (bIsSTCStart == bTrue || (pImfData.uiPTS & 0xFFFFFFFFFFFFFE00) != (ui64PrevPTS & 0xFFFFFFFFFFFFFE00))
							{
								// ui64PrevPTS is updated by registCPIData through ref, so the next
								// comparison uses this entry's PTS.
								registCPIData(pCPIList.byStream_coding_type, ref pImfData, bIsSTCStart, ref ui64PrevPTS, ref ui64StartSPN, pCPIData);
								bIsSTCStart = false;
							}
						}
					}
				} while (pIMF.ReadRecord(ref pImfData));
			}

			return;            
		}
		/// <summary>
		/// Same rules as createPGCPITbl, applied to type 24 records.
		/// </summary>
		private void createIGCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, int bySeq, ArrayList pCPIData)
		{
            bool bIsSTCStart;
            IMFData_CPI pImfData;

			bool bTrue = true;
			UInt64 ui64PrevPTS;
			UInt64 ui64StartSPN = 0;

			ui64PrevPTS = 0;
			bIsSTCStart = true;

            pImfData = new IMFData_CPI();

			if (pIMF.ReadRecord(ref pImfData))
			{
				do
				{
					// The duplicate check below uses the same 512-tick step as the PG reader.
					if (pImfData.byType == 24)
					{
						// compositionStateが0以外のSYNCWORDのみ、CPI情報として残す
                        if (pImfData.compositionState != 0)
						{
							// PTSが同じならば、読み飛ばす
							if (bIsSTCStart == bTrue || (pImfData.uiPTS & 0xFFFFFFFFFFFFFE00) != (ui64PrevPTS & 0xFFFFFFFFFFFFFE00))
							{
								registCPIData(pCPIList.byStream_coding_type, ref pImfData, bIsSTCStart, ref ui64PrevPTS, ref ui64StartSPN, pCPIData);
								bIsSTCStart = false;
							}
						}
					}
				} while (pIMF.ReadRecord(ref pImfData));
			}

			return;            
            
		}
		/// <summary>
		/// Only raises the priority, so a higher value set by an angle change point or an earlier
		/// mark is kept.
		/// </summary>
		private void setPriority(CPIData cpi, byte priority)
		{
			if (cpi.byDelPriority < priority)
			{
				cpi.byDelPriority = priority;
			}
		}
		/// <summary>
		/// Walks the list until the first entry whose PTS is above markPTS, keeping the last entry
		/// at or below it in cpiPrev.
		/// </summary>
		private void setPriority(UInt64 markPTS, ArrayList pCPIData)
		{
			CPIData cpiNext;
			CPIData cpiPrev;
			int i;

            cpiNext = null;
			cpiPrev = null;

			for (i = 0; i < pCPIData.Count; i++)
			{
				cpiNext = (CPIData)pCPIData[i];

				if (cpiNext.uiPTS > markPTS)
				{
					break;
				}
				else
				{
					cpiPrev = cpiNext;
				}
			}
            // For example, with PTS values [100, 200, 300]: mark 150 sets 200 to 1 and 100 to 2;
            // mark 199 sets 200 to 2 (199 + 1) and 100 to 2; mark 400 sets 300 to 2. An empty list
            // is left unchanged.
            if (i != pCPIData.Count)
			{
				// mark_PTS == CurAU_PTSの場合は、後ろの方だけを※高プライオリティにする
				if (cpiNext.uiPTS == markPTS + 1)
				{
					setPriority(cpiNext, (byte)2);
				}
				else
				{
					setPriority(cpiNext, (byte)1);
				}

				if (cpiPrev != null)
				{
					setPriority(cpiPrev, (byte)2);
				}
			}
			else if (cpiNext != null)
			{
				// 最後
				setPriority(cpiNext, (byte)2);
			}
		}
		/// <summary>
		/// Each mark is widened to UInt64 before it is doubled, so large marks do not overflow; for
		/// example, mark 45000 is compared as 90000.
		/// </summary>
		private void setPriority(ArrayList pCPIData, UInt32[] marks)
		{
            if (marks != null)
			    for(int i=0;i<marks.Length;i++)            
				    setPriority((UInt64)marks[i]*2, pCPIData);
		}
		private UInt16 getPTSFine(UInt64 uiPTS)
		{
			return (UInt16)((uiPTS >> 9) & 0x7FF);
		}
		/// <summary>
		/// 16383 keeps 14 bits, the width of PTS_EP_coarse; bit 19 is shared with the top of the
		/// fine part.
		/// </summary>
		private UInt16 getPTSCoarse(UInt64 uiPTS)
		{
			return (UInt16)((uiPTS >> 19) & 16383);
		}
		private UInt32 getSPNFine(UInt32 uiSPN)
		{
			return (UInt32)(uiSPN & 0x1FFFF);
		}
		/// <summary>
		/// The full SPN is kept; Create compares only the bits above the low 17.
		/// </summary>
		private UInt32 getSPNCoarse(UInt32 uiSPN)
		{
			return uiSPN;
		}
		/// <summary>
		/// The size is in bits, 16 per padding word, to match calcSize_EPmap.
		/// </summary>
		private static UInt32 getLoopPaddingWordSize(ArrayList loopPaddingWord)
		{
            if (loopPaddingWord != null)
                return (uint)((loopPaddingWord.Count) * 16);
            return 0;
		}
  		/// <summary>
  		/// Writes the fine-table address, the coarse entries, this struct's padding words, then the
  		/// fine entries, matching the EP_fine_table_start_address that Create computed.
  		/// </summary>
  		private static void write_EP_map_for_one_stream_PID(CGenerateBase pGBase, ref EP_map_for_one_stream_PID pEntry)
		{
			EP_fine_entry pFine;

            // entries
            pGBase.set_integer(pEntry.EP_fine_table_start_address);
            for(UInt32 wCnt=0; wCnt<pEntry.loop_EP_coarse_entries.Count; wCnt++)
            {
                EP_coarse_entry pCoarse = (EP_coarse_entry)pEntry.loop_EP_coarse_entries[(int)wCnt];
                // PTS_EP_coarse is masked to 14 bits, but ref_to_EP_fine_id is not, so a reference
                // above 18 bits would move past the top of the 64-bit value.
                pGBase.set_integer(((UInt64)(pCoarse.PTS_EP_coarse & 0x3fff) | (UInt64)pCoarse.ref_to_EP_fine_id << 14) << 32 | pCoarse.SPN_EP_coarse);
            }

            pGBase.set_loopPaddingWord(pEntry.loop_Padding_word);
            for (UInt32 cnt = 0; cnt < pEntry.loop_EP_fine_entries.Count; cnt++)
            {
                pFine = (EP_fine_entry)pEntry.loop_EP_fine_entries[ (int)cnt ];
                // For example, offset 1, angle flag set, PTS fine 1 and SPN fine 0x5000 give ((1 |
                // 8) << 11 | 1) << 17 | 0x5000 = 0x24025000.
                pGBase.set_integer((UInt32)((((pFine.I_end_position_offset & 7u) | (pFine.is_angle_change_point ? 1u : 0u) << 3) << 11 | (pFine.PTS_EP_fine & 0x7ffu)) << 17 | (pFine.SPN_EP_fine & 0x0001ffffu)));
            }
		}
    }
}

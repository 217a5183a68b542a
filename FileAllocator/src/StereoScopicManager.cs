/*
 * Builds the interleaved extent layout of a stereoscopic file, in which dependent (Ext2) and base
 * (Ext1) extents alternate on a layer starting at a given logical block number. Callers first
 * inject the error sink, seamless-connection unit, volume, allocator, layer break, notice and the
 * three file wrappers, then call Allocate. Allocate copies existing extents, or builds each index
 * n as Ext2[n] then Ext1[n] from coarse alignment rows, stepping back an index when a size or
 * bit-rate rule fails. Shared counters carry the running LBN, start AU indices and size limits
 * between steps. Finished lists are written to the three files, and ExtentStartPoint info is
 * produced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using FSCommon;

namespace FileAllocator
{
    /// <summary>
    /// StereoScopicManager : Def.cpp 
    /// CStereoScopicManager : StereoScopicManager.h
    /// </summary>
	internal class StereoScopicManager : MuxBase.CMuxBase
    {
		/// <summary>
		/// Return codes of the extent builders. READ_ERROR ends the Allocate loop, OK advances,
		/// NG_OVER_Ext2MaxSizeByC2R makes HandlingAfterMakeExt2i derive a bit-rate limit for the
		/// previous Ext1, and NG_UNDER_Ext2MinSizeByC3 makes HandlingAfterMakeExt1i discard the
		/// dependent candidate so Ext2 is reconsidered.
		/// </summary>
		public const int CALC_EXTENT_READ_ERROR = -1;
        public const int CALC_EXTENT_MADE_OK = 0;
        public const int CALC_EXTENT_MADE_NG = 1;
        public const int CALC_EXTENT_MADE_NG_OVER_Ext2MaxSizeByC2R = 2;
        public const int CALC_EXTENT_MADE_NG_UNDER_Ext2MinSizeByC3 = 3;

        /// <summary>
        /// Next free logical block. It grows by each placed extent's ExtentSector, shrinks when an
        /// extent is removed or remade, and GetLastLBN hands the final value back to the caller.
        /// </summary>
        public uint m_nLBN;             // 論理ブロック番号
        public byte m_nLayer;           // レイヤ番号

        /// <summary>
        /// SSIF, base and dependent wrappers all carry m_nLayer. StoreExtent writes dependent and
        /// base extents to their own files and both, interleaved, to the SSIF file.
        /// </summary>
        public CStereoScopicFileInfo m_pSsifFile;
        public CStereoScopicFileInfo m_pBaseFile;
        public CStereoScopicFileInfo m_pDependentFile;
        //STEREOSCOPIC MUX
        public CAllocator m_pAlloc;                   // CAllocator へのポインタ
        /// <summary>
        /// Its PhysicalGroupList is walked in order by GetInsertFileSize to count the blocks lying
        /// between two seamlessly connected files.
        /// </summary>
        public FSCommon.CVolumeManager m_pVolume;     // CVolumeManager へのポインタ
        /// <summary>
        /// May stay null; GetInsertFileSize checks it before comparing file ids.
        /// </summary>
        private CLayerBreak m_pLayerBreak;            // CLayerBreak へのポインタ
        public CSeamlessConUnit m_pScUnit;
        public MuxBase.MuxDriveType m_driveType;
        public bool m_fileSizeMode;
        /// <summary>
        /// Receives every error raised here and serves GetLastError, so it must be set before
        /// Allocate or GetLastError is called.
        /// </summary>
        private FSCommon.CErrorDetail m_pError;//エラー処理
        private MuxBase.FS.CNotice m_notice = null;
        /// <summary>
        /// Index of the Ext2/Ext1 pair being built. It is raised only after a successful Ext1 and
        /// lowered when Ext2 fails, and Allocate gives up once it passes 0xffff.
        /// </summary>
        private int m_nExtentIndex;
        /// <summary>
        /// How far the index may fall below the furthest index reached before Allocate gives up;
        /// with the value 1 and a furthest Ext2 index of 5, reaching index 3 ends the loop.
        /// </summary>
        private int m_nReMakePermissionCount = 1;
        /// <summary>
        /// Set by CheckSeamlessConection. The 5B and 5C flags are true when more than 40000 blocks
        /// separate this file from the next or previous connected file.
        /// </summary>
        private bool m_bIsSeamlessNext;
        private bool m_bIsSeamlessPrev;
        private bool m_bIsSeamless5B;
        private bool m_bIsSeamless5C;
        /// <summary>
        /// AU-row limits chosen by SetMaxExtByC5. The plain pair is zero exactly when the 5B/5C
        /// pairs are in force, which is how every builder picks between them.
        /// </summary>
        private uint m_nExt1MaxAUCount;
        private uint m_nExt2MaxAUCount;
        private uint m_nExt1MaxAUCount5B;
        private uint m_nExt2MaxAUCount5B;
        private uint m_nExt1MaxAUCount5C;
        private uint m_nExt2MaxAUCount5C;
        /// <summary>
        /// Reason lines for the current Ext1/Ext2 attempt. They are copied into the ForLog lists
        /// only when an attempt reaches a new furthest index.
        /// </summary>
        List<string> m_pExt1NgDetailProgress = new List<string>();
        List<string> m_pExt2NgDetailProgress = new List<string>();

        /// <summary>
        /// Furthest extent index at which each side was handled; used by the give-up checks and by
        /// OutPutGiveUpReason to pick which reasons to log.
        /// </summary>
        private int m_nExt1ProgressIndex;
        private int m_nExt2ProgressIndex;
        /// <summary>
        /// Start ATC of the dependent candidate built for the previous index, captured before
        /// MakeExt2 so MakeLogFile can print it when the candidate has since moved on.
        /// </summary>
        private ulong m_nStartATC;
        private StreamWriter m_pLogWriter;
        private List<string> m_pExt1NgDetailProgressForLog = new List<string>();
        private List<string> m_pExt2NgDetailProgressForLog = new List<string>();
        /// <summary>
        /// First AU index (coarse-row numbering) of the next base and dependent extent; each
        /// builder loads its coarse list from here.
        /// </summary>
        private long m_nExt1StartAuIndex;
        private long m_nExt2StartAuIndex;
        /// <summary>
        /// Set by MakeExtFromCandidateListNew when an extent reaches the end of its data; Allocate
        /// finishes once both are true.
        /// </summary>
        private bool m_bExt1Compleate;
        private bool m_bExt2Compleate;
        /// <summary>
        /// Candidate lists reused for every extent, built with 1 for base and 2 for dependent;
        /// SetExtentExtraInformation branches on ExtentType values 1 and 2.
        /// </summary>
        private CFinalAuCandidateInfo m_pCandidateInfoBase;
        private CFinalAuCandidateInfo m_pCandidateInfoDependent;
        /// <summary>
        /// When nonzero, the size limit replaces the normal maximum and stops candidate loops at
        /// lengths at or above it, so a remade extent is strictly shorter. When nonzero, the
        /// bit-rate limit makes MakeExtFromCandidateListOld search for a cut whose rate is below
        /// it.
        /// </summary>
        private uint nExtraMaxSizeCondition;
        private uint nExtraMaxBitRateCondition;

        // retry state for extent generation
        private int holdback;
        /// <summary>
        /// Retry state, with holdback above. MakeExt2 may cut an Ext2 early near the end and set
        /// canTryAgain; if Ext1 then fails, Allocate raises holdback and rebuilds, each retry
        /// letting one more near-end candidate pass. suppressTryAgain records that an early cut
        /// happened, and noDoNotTryAgain then disables early cuts.
        /// </summary>
        private bool canTryAgain;
        private bool noDoNotTryAgain;
        private bool suppressTryAgain;
        /// <summary>
        /// Set by MakeExt1 when the last reachable base row starts before the dependent's
        /// last-31-AU end ATC. The next Old-path rebuild of Ext2 trims candidates starting after
        /// the stored ATC.
        /// </summary>
        private bool useATCforExt2;
        private UInt64 useThisATCforEXT2;
        /// <summary>
        /// Snapshots taken by SaveStuff and put back by RestoreStuff on a retry.
        /// </summary>
        private uint savenExtraMaxSizeCondition;
        private uint savenExtraMaxBitRateCondition;
        private Int64 savem_nExt1StartAuIndex;
        private int savem_nExt2ProgressIndex;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StereoScopicManager(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base(pED, pWD)
		{
            // Starts at block 0 on layer 0; the other constructor takes both values.
            m_nLBN = 0;
            m_nLayer = 0;

            //STEREOSCOPIC MUX
            m_pAlloc = null;
            m_pVolume = null;
            m_pScUnit = null;
            m_pSsifFile = null;
            m_pBaseFile = null;
            m_pDependentFile = null;
            m_driveType = MuxBase.MuxDriveType.HD;
            m_fileSizeMode = false;

            m_notice = null;

            // These two candidate objects live for the whole allocation and are reset with Clear
            // rather than recreated.
            m_pCandidateInfoBase = new CFinalAuCandidateInfo(1);
            m_pCandidateInfoDependent = new CFinalAuCandidateInfo(2);
            //~STEREOSCOPIC MUX
        }

        /// <summary>
        /// Takes the first logical block and layer for the extents. m_nLayer must be final before
        /// the Set*File calls, because each wrapper is built with it.
        /// </summary>
        public StereoScopicManager(uint nLBN, byte nLayer, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base(pED, pWD)
		{
            m_pAlloc = null;
            m_pVolume = null;
            m_pScUnit = null;

            m_nLBN = nLBN;
            m_nLayer = nLayer;

            //STEREOSCOPIC MUX
            m_pSsifFile = null;
            m_pBaseFile = null;
            m_pDependentFile = null;
            m_driveType = MuxBase.MuxDriveType.HD;
            m_fileSizeMode = false;
            //
            m_notice = null;

            m_pCandidateInfoBase = new CFinalAuCandidateInfo(1);
            m_pCandidateInfoDependent = new CFinalAuCandidateInfo(2);
            //~STEREOSCOPIC MUX
        }

        //STEREOSCOPIC MUX

        /**
         * @property Notice
         * @breaf Interface for Notice.
         */
        public MuxBase.FS.CNotice Notice
        {
            // Allocate sends progress reports through this notice and polls it for cancellation.
            // The progress calls use it without a null check, so it must be set first.
            get { return m_notice;}
            set { m_notice = value;}
        }

        public void SetError(CErrorDetail pError)
        {
            m_pError = pError;
        }
        public String GetLastError()
        {
            return m_pError.GetLastErrorDescription();
        }

        /// <summary>
        /// The unit answers which files connect seamlessly to this SSIF file;
        /// CheckSeamlessConection asks it in both directions.
        /// </summary>
        public void SetSeamlessConUnit(CSeamlessConUnit pScUnit)
        {
            m_pScUnit = pScUnit;
        }

        /// <summary>
        /// Only the allocator's FsIntermediateFolder is used, as the folder for the extent log.
        /// </summary>
        public void SetAllocator(CAllocator pAlloc)
        {
            m_pAlloc = pAlloc;
        }

        public void SetVolumeManager(CVolumeManager pVolume)
        {
            m_pVolume = pVolume;
        }

        public void SetLayerBreak(CLayerBreak pLayerBreak)
        {
            m_pLayerBreak = pLayerBreak;
        }
         
        public void SetDriveType(MuxBase.MuxDriveType type)
        {
            m_driveType = type;
        }


        /// <summary>
        /// The SSIF file must expose File2D and FileDependent, since Allocate sums their sizes for
        /// progress reporting.
        /// </summary>
        public void SetSsifFile(CAllocationFile pFile)
        {
            m_pSsifFile = new CStereoScopicFileInfo(pFile, m_nLayer);
        }

        public void SetBaseFile(CAllocationFile pFile)
        {
            m_pBaseFile = new CStereoScopicFileInfo(pFile, m_nLayer);
        }

        public void SetDependentFile(CAllocationFile pFile)
        {
            m_pDependentFile = new CStereoScopicFileInfo(pFile, m_nLayer);
        }

        public CStereoScopicFileInfo GetSsifFile()
        { 
            return m_pSsifFile;
        }

        public CStereoScopicFileInfo GetBaseFile()
        {
            return m_pBaseFile;
        }

        public CStereoScopicFileInfo GetDependentFile()
        { 
            return m_pDependentFile;
        }

        /// <summary>
        /// 伸張する。
        /// </summary>
        public bool Allocate()
        {
            // Retry flags are reset at the start of each call.
            canTryAgain = false;
            holdback = 0;
            noDoNotTryAgain = false;
            suppressTryAgain = false;

            int nRetExt1 = 0;
            int nRetExt2 = 0;
            bool bMadeExt2 = true;
            bool bMadeExt1 = true;

            // Total size in 2048-byte sectors, used as the progress denominator; for example
            // 1,048,576 + 524,288 bytes gives 768 sectors.
            long nSsifFileSize = m_pSsifFile.m_pFile.File2D.FileSize;
            long nSsifFileSize2 = m_pSsifFile.m_pFile.FileDependent.FileSize;
            uint nTargetFileSize = (uint)((nSsifFileSize + nSsifFileSize2) / 2048L);

            // The dependent alignment file opens first, so a failure here has nothing to close,
            // while a base failure below closes the dependent file first.
            if (!m_pDependentFile.OpenAlignmentFile())
            { 
                //アラインメントファイルのオープンが失敗した場合
                string strErr = String.Format(
                    "Can't open the Intermediatefile. Filename={0}, File_Id={1}."
                    ,m_pDependentFile.m_pFile.FileName
                    ,m_pDependentFile.m_pFile.FileId
                );
                m_pError.SetErrorList(MuxCommon.MuxStatusCode.FS_ERR, this, strErr);

                return false;
            }
            if (!m_pBaseFile.OpenAlignmentFile())
            {
                m_pDependentFile.CloseAlignmentFile();

                //アラインメントファイルのオープンが失敗した場合
                string strErr = String.Format(
                    "Can't open the Intermediatefile. Filename={0}, File_Id={1}."
                    ,m_pBaseFile.m_pFile.FileName
                    ,m_pBaseFile.m_pFile.FileId 
                );
                m_pError.SetErrorList(MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                return false;
            }

            //シームレス接続チェック
            CheckSeamlessConection();

            //拡張子1,拡張子2の最大伸張単位チェック
            SetMaxExtByC5(m_pDependentFile.m_pFile.RecRate * 8);

            // The seamless check above has to run before SetMaxExtByC5, because the 5B/5C flags it
            // sets pick the Ext2/Ext1 size limits. The rate passed there is RecRate*8, compared
            // against 32,000,000.
            bool bAllocated = false;

            // If the dependent file already has a nonzero first extent, existing extents are
            // copied pairwise. Each dependent i and then base i receive the next LBN, giving Dep0,
            // Base0, Dep1, Base1 and so on. The base file must hold at least as many extents.
            if (m_pDependentFile.m_pFile.NumOfExtents > 0
                && m_pDependentFile.m_pFile.GetExtent(0).ExtentLength != 0)   // 伸張済みの場合
            {
                //抜けている残りの領域を確保									
                for (int i = 0; i < m_pDependentFile.m_pFile.NumOfExtents; i++)
                {
                    //デペンデントファイルをメモリが確保する
                    //ファイルから伸張情報を取得しデペンデントファイルに伸張情報を登録									
                    CExtent pExtDepend = m_pDependentFile.m_pFile.GetExtent(i);
                    CExtent pExtDependNew = new CExtent(pExtDepend.Layer, pExtDepend.LBN, pExtDepend.ExtentLength, pExtDepend.ExtentSector, pExtDepend.ExtSSOnly, pExtDepend.SPN);
                    // The stored LBN is replaced; only length, sector count, SPN, ATC range and
                    // candidate flags are kept.
                    pExtDependNew.LBN = m_nLBN;
                    pExtDependNew.ATCFirst = pExtDepend.ATCFirst;
                    pExtDependNew.ATCLast = pExtDepend.ATCLast;
                    m_nLBN += pExtDependNew.ExtentSector;
                    m_pDependentFile.m_pExtList.Add(pExtDependNew);

                    //ベースファイルをメモリが確保する
                    //ファイルから伸張情報を取得しベースファイルに伸張情報を登録
                    CExtent pExtBase = m_pBaseFile.m_pFile.GetExtent(i);
                    CExtent pExtBaseNew = new CExtent(pExtBase.Layer, pExtBase.LBN, pExtBase.ExtentLength, pExtBase.ExtentSector, pExtBase.ExtSSOnly, pExtBase.SPN);
                    pExtBaseNew.LBN = m_nLBN;
                    pExtBaseNew.ATCFirst = pExtBase.ATCFirst;
                    pExtBaseNew.ATCLast = pExtBase.ATCLast;
                    pExtBaseNew.IsLayerBreakCandidate = pExtBase.IsLayerBreakCandidate;
                    pExtBaseNew.IsLongJumpCandidate = pExtBase.IsLongJumpCandidate;
                    m_nLBN += pExtBaseNew.ExtentSector;
                    m_pBaseFile.m_pExtList.Add(pExtBaseNew);
                }
                // Marking both sides complete makes the loop below skip straight to storing.
                bAllocated = true;
                m_bExt1Compleate = true;
                m_bExt2Compleate = true;
            }
            else													// 未伸張ならば
            {
                // For a fresh allocation, the last presentation unit's SPN and AU index are needed
                // by both files before any extent is built. On failure both alignment files are
                // closed.
                bool ret1, ret2;
                ret1 = SetLastPresentationUintInfo(m_pBaseFile);
                ret2 = SetLastPresentationUintInfo(m_pDependentFile);

                if (!ret1 || !ret2)
                {
                    m_pDependentFile.CloseAlignmentFile();
                    m_pBaseFile.CloseAlignmentFile();
                    return false;
                }

                // The log is opened only on this path; CloseLogFile tolerates a null writer on the
                // copy path.
                CreateLogFile();
            }

            // Each pass tries Ext2 at m_nExtentIndex and then Ext1 at the resulting index. The
            // handler methods move the index forward or back, so a single pass can remake an
            // earlier pair.
            while (!bAllocated)
            {
                // 0xffff is 65535; going past it sets bMadeExt2 false, which later reports "The
                // number of extent is over".
                if (m_nExtentIndex > 0xffff)
                {
                    bMadeExt2 = false;
                    break;
                }

                //伸張IDセットと処理の表示
                if (m_pDependentFile.m_pExtList.Count == m_pBaseFile.m_pExtList.Count)
                {
                    // Progress is reported only when both lists have equal length, that is between
                    // pairs, as the sum of all sectors placed so far.
                    UInt32 nProgress = 0;                       // 通知用総割り当て数
                    for (int i = 0; i < m_pBaseFile.m_pExtList.Count; i++)
                    {
                        // ベースファイルの割り当て数の追加
                        nProgress += m_pBaseFile.m_pExtList[i].ExtentSector;
                    }

                    for (int i = 0; i < m_pDependentFile.m_pExtList.Count; i++)
                    {
                        // デペンデントファイルの割り当て数の追加
                        nProgress += m_pDependentFile.m_pExtList[i].ExtentSector;
                    }


                    string strFilename = m_pSsifFile.m_pFile.FileName;

                    //進捗通知
                    m_notice.ProgressNoticeFile(m_nLayer, nProgress, nTargetFileSize, strFilename);
                }

                //キャンセルされていたか調べる
                if (null != m_notice && m_notice.IsAborted())
                {
                    // Cancellation logs the deepest failure reason, closes the log and still
                    // writes ExtentStartPoint info before recording CANCEL. The code after the
                    // loop then decides the return value.
                    OutPutGiveUpReason();
                    CloseLogFile();
                    if (!MakeMiddleFile())
                    { 
                        return false;
                    }
                    m_pError.SetErrorList(MuxCommon.MuxStatusCode.CANCEL, this);
                    break;
                }

                // Index 0 has no preceding Ext1, so MakeExt2First is used, which needs no Ext1 bit
                // rate or C2R limit.
                if (m_nExtentIndex == 0)
                {
                    //最初のEXT2割り当て
                    //負けている経験があるか
                    if (m_nExtentIndex < m_nExt2ProgressIndex - m_nReMakePermissionCount)
                    {
                        // The index has fallen more than m_nReMakePermissionCount below the
                        // furthest Ext2 index reached, so the allocation gives up.
                        break;
                    }
                    // Any non-OK result, a read error included, ends the loop with bMadeExt1
                    // false, which reports that the seamless allocation rule cannot be met.
                    nRetExt2 = MakeExt2First();
                    if (nRetExt2 != CALC_EXTENT_MADE_OK)
                    {
                        //作れた情報によって後始末（エラー処理も含）
                        bMadeExt1 = false;
                        break;
                    }
                }
                else
                {
                    //拡張子2を作る
                    //負けている経験があるか
                    if (m_nExtentIndex < m_nExt2ProgressIndex - m_nReMakePermissionCount)
                    {
                        break;
                    }

                    // If the dependent candidate still belongs to the previous index, its first AU
                    // ATC is kept for the log line of that pair.
                    if (m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex - 1)
                    {
                        m_nStartATC = (ulong)m_pCandidateInfoDependent.FirstAuStartATC;
                    }

                    // A non-read-error result goes to HandlingAfterMakeExt2i; on failure that
                    // handler lowers the index, so MakeExt1 below remakes the previous Ext1.
                    nRetExt2 = MakeExt2();
                    //リターンコードによる処理分岐
                    if (nRetExt2 == CALC_EXTENT_READ_ERROR)
                    {
                        break;
                    }

                    //作れた情報によって後始末（エラー処理も含）
                    HandlingAfterMakeExt2i(nRetExt2);
                }

                //負けている経験があるか
                if (m_nExtentIndex < m_nExt1ProgressIndex - m_nReMakePermissionCount)
                {
                    // Same give-up rule as for Ext2, measured against the furthest Ext1 index.
                    break;
                }

                //拡張子1を作る
                nRetExt1 = MakeExt1();

                //リターンコードによる処理分岐
                if (nRetExt1 == CALC_EXTENT_READ_ERROR)
                {
                    break;
                }
                //MakeExt1 returns non-zero, means opportunity for retry exists
                if (nRetExt1 != CALC_EXTENT_MADE_OK && canTryAgain == true)
                {   // try again with new parameters
                    // A failed Ext1 after an early Ext2 cut triggers a retry. holdback grows by
                    // one and the saved limits come back, and the index is unchanged. The next
                    // pass reaches MakeExt2 with canTryAgain still true, so Ext2 is rebuilt, not
                    // reused.
                    holdback = holdback + 1;
                    RestoreStuff();
                }
                else
                {
                    //作れた情報によって後始末（エラー処理も含）
                    HandlingAfterMakeExt1i(nRetExt1);


                    // for log
                    if (nRetExt1 == CALC_EXTENT_MADE_OK)
                    {
                        // HandlingAfterMakeExt1i has already advanced the index on success, so
                        // MakeLogFile writes the pair just finished.
                        MakeLogFile();
                    }

                    // Both sides reached the end of their data, so no further pairs are needed.
                    if (m_bExt1Compleate && m_bExt2Compleate)
                    {
                        break;
                    }
                }
            }

            // The alignment files are closed on every path leaving the loop by break.
            m_pDependentFile.CloseAlignmentFile();
            m_pBaseFile.CloseAlignmentFile();

            // Success path: a final 100% progress report for new layouts, clearing of recoverable
            // errors, copying of extents into the files, and ExtentStartPoint output.
            if (m_bExt1Compleate && m_bExt2Compleate)
            {
                //作成が終了した場合
                if (!bAllocated)
                {
                    //進捗表示終了
                    m_notice.ProgressNoticeFile(m_nLayer
                        , nTargetFileSize, nTargetFileSize
                        , m_pSsifFile.m_pFile.FileName);
                }


                //エラー回復可能情報のクリア
                m_pError.Clear(this);

                //伸張情報を保存
                StoreExtent();

                //cpi.dat & ExtentStartPoint.ifo(SSIF Inclusive) Output
                if (!MakeMiddleFile())
                { 
                    return false;
                }
            }
            else
            {
                // Failure reasons are checked in order: too many extents, an unusable first Ext2,
                // then a give-up below the furthest index.
                if (bMadeExt2 == false)
                {
                    //拡張子造れなくなった場合
                    string strErr = string.Format(               // エラー詳細情報
                        "The number of extent is over. - {0}",
                        m_pSsifFile.m_pFile.FileName
                    );

                    m_pError.SetErrorList(
                        MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                    return false;
                }

                if (bMadeExt1 == false)
                {
                    string msgErr = string.Format(               // エラー詳細情報
                        "The allocation rule for a seamless playback of PlayItems cannot be satisfied. File={0}",
                        m_pSsifFile.m_pFile.FileName
                    );
                    m_pError.SetErrorList(
                        MuxCommon.MuxStatusCode.FS_ERR, this, msgErr);
                    return false;
                }

                //拡張子作成を無理やり打ち切った場合
                if (m_nExtentIndex < m_nExt1ProgressIndex - m_nReMakePermissionCount ||
                        m_nExtentIndex < m_nExt2ProgressIndex - m_nReMakePermissionCount)
                {
                    // エラー情報の設定
                    string strErr;               // エラー詳細情報
                    // The message names the index before the furthest one; for example, a furthest
                    // Ext1 index of 7 with permission 1 gives "Made minimum Ext2[6]. but Can't
                    // make Ext1[7]". The Ext2 message subtracts one more.
                    if (m_nExtentIndex < m_nExt1ProgressIndex - m_nReMakePermissionCount)
                    {
                        strErr = string.Format(
                            "Made minimum Ext2[{0}]. but Can't make Ext1[{1}]. - {2}.",
                            (m_nExt1ProgressIndex - m_nReMakePermissionCount),
                            m_nExt1ProgressIndex, m_pSsifFile.m_pFile.FileName
                        );
                    }
                    else
                    {
                        strErr = string.Format(
                            "Made minimum Ext1[{0}]. but Can't make Ext2[{1}]. - {2}.",
                            (m_nExt2ProgressIndex - m_nReMakePermissionCount - 1),
                            m_nExt2ProgressIndex, m_pSsifFile.m_pFile.FileName
                        );
                    }
                    m_pError.SetErrorList(
                        MuxCommon.MuxStatusCode.FS_ERR, this, strErr);

                    // The partial layout is still stored and its ExtentStartPoint info written,
                    // but the call reports failure either way.
                    OutPutGiveUpReason();

                    CloseLogFile();

                    //伸張情報を保存
                    StoreExtent();

                    //cpi.dat & ExtentStartPoint.ifo(SSIF Inclusive) Output
                    if (!MakeMiddleFile())
                    {
                        return false;
                    }                    
                    return false;
                }
                // Any other stop, such as a read error, returns false with the error already
                // recorded by the method that failed.
                return false;
            }

            // Only a completed allocation reaches here and returns true.
            CloseLogFile();
            return true;
        }

        //次の判定位置(32AU先、または最後)
        private int Adv32OrLast(int val, int limit)
        {
            // Steps the row index by 32, clamps once to the last row, then returns limit to end
            // the loop. With limit 100: 95 gives 99, and 99 gives 100. With limit 200: 95 gives
            // 127.
            int next = val + 32;
            if (next >= limit)
            {
                if (val >= limit - 1)
                {
                    return limit;
                }
                next = limit - 1;
            }
            return next;
        }

        //最初の拡張子2を作る
        private int MakeExt2First()
        {
            // After a step back, a dependent candidate already built for this index is reused
            // through the Old path instead of rescanning.
            if (m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex)
            {
                return MakeExtFromCandidateListOld(
                        ref m_pCandidateInfoDependent,
                        ref m_pDependentFile, (ulong)m_nExt2StartAuIndex, ref m_bExt2Compleate);
            }

            //最大伸張単位
            uint nMaxLogicalBlocks = m_nExt2MaxAUCount;
            // When the plain limit is zero, index 0 takes the 5C count.
            if (nMaxLogicalBlocks == 0)
            {
                nMaxLogicalBlocks = m_nExt2MaxAUCount5C;
            }

            // AUMaxRows is set to one more than the row limit before the coarse list is used.
            m_pDependentFile.m_imfAln.AUMaxRows = (int)nMaxLogicalBlocks + 1;

            //AU数換算の最大拡張子をバイト単位に変更
            nMaxLogicalBlocks = nMaxLogicalBlocks * 6144;

            // The coarse list is reloaded only when it starts at a different AU or is empty.
            if (m_pDependentFile.m_imfAln.StartAuIndex != m_nExt2StartAuIndex ||
                    m_pDependentFile.m_imfAln.CoarseListZone == null ||
                    m_pDependentFile.m_imfAln.CoarseListZone.Length == 0)
            {
                if (!m_pDependentFile.m_imfAln.CreateCoarseListZone(m_nExt2StartAuIndex))
                {
                    string strErr = string.Format(
                            "Can't read the file. File={0}",
                            m_pDependentFile.m_imfAln.File.GetFullPath()
                    );
                    m_pError.SetErrorList(
                            MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                    return CALC_EXTENT_READ_ERROR;
                }
            }

            IMFData_Alignment[] imfDataAlignmentDependent = m_pDependentFile.m_imfAln.CoarseListZone;

            if (imfDataAlignmentDependent == null || imfDataAlignmentDependent.Length == 0)
            {
                return CALC_EXTENT_MADE_NG;
            }

            //拡張子２InitAllocateData		
            m_pCandidateInfoDependent.Clear();

            int i;
            // The first row tried is 95, that is 96 rows or 589,824 bytes, or the last row when
            // fewer than 96 rows exist.
            if (imfDataAlignmentDependent.Length < 96)
            {
                i = imfDataAlignmentDependent.Length - 1;
            }
            else
            {
                i = 95;
            }

            for (; i < imfDataAlignmentDependent.Length; i = Adv32OrLast(i, imfDataAlignmentDependent.Length))
            {
                //判定する拡張子２の量
                uint nCurrentExtentLength = (uint)((i + 1) * 32L * 192L);
                // Extents under 500,000 bytes are skipped unless this row is the file's last data.
                // With 40 rows, row 39 gives 245,760 bytes, so unless it is the last data the loop
                // ends with no candidate and NG.
                if (imfDataAlignmentDependent[i].uiStartATC != m_pDependentFile.m_imfAln.LastData.uiStartATC
                    && nCurrentExtentLength < 500000)
                {
                    continue;
                }

                // A nonzero extra size limit comes from the extent being remade, and candidates
                // stop before reaching its length.
                if (nExtraMaxSizeCondition != 0)
                {
                    if (nCurrentExtentLength >= nExtraMaxSizeCondition)
                    {
                        break;
                    }
                }
                else if (nCurrentExtentLength > nMaxLogicalBlocks)
                {
                    break;
                }

                // Each candidate covers the slice from the row after the previous candidate, or
                // from row 0, up to row i, and stores its absolute AU index.
                IMFData_AlignmentCandidate addingData = default(IMFData_AlignmentCandidate);
                addingData.uiAuIndex = (ulong)m_nExt2StartAuIndex + (ulong)i;
                if (m_pCandidateInfoDependent.CandidateAuList != null && m_pCandidateInfoDependent.CandidateAuList.Count > 0)
                {
                    addingData.uiStartATC = imfDataAlignmentDependent[(ulong)((long)m_pCandidateInfoDependent.CandidateAuList[m_pCandidateInfoDependent.CandidateAuList.Count - 1].uiAuIndex - m_nExt2StartAuIndex + 1)].uiStartATC;
                }
                else
                {
                    addingData.uiStartATC = imfDataAlignmentDependent[0].uiStartATC;
                }
                addingData.uiEndATC = imfDataAlignmentDependent[i].uiEndATC;
                m_pCandidateInfoDependent.SetCandidateAu(addingData);
            }

            // MakeExtFromCandidateListNew builds the extent from the last, longest candidate; the
            // shorter ones stay for later cuts on the Old path.
            if (m_pCandidateInfoDependent.CandidateAuList != null && m_pCandidateInfoDependent.CandidateAuList.Count > 0)
            {
                return MakeExtFromCandidateListNew(ref m_pCandidateInfoDependent, ref m_nExt2StartAuIndex,
                        imfDataAlignmentDependent,
                        ref m_pDependentFile, ref m_bExt2Compleate);
            }
            return CALC_EXTENT_MADE_NG;
        }

        //拡張子1を作る
        private int MakeExt1()
        {
            int nRet = CALC_EXTENT_MADE_NG;

            // The base candidate already belongs to this index after a step back, so it is cut
            // shorter rather than rebuilt.
            if (m_pCandidateInfoBase.ExtentIndex == m_nExtentIndex)
            {
                return MakeExtFromCandidateListOld(
                        ref m_pCandidateInfoBase,
                        ref m_pBaseFile, (ulong)m_nExt1StartAuIndex, ref m_bExt1Compleate);
            }

            //最大伸張単位
            uint nMaxLogicalBlocks = m_nExt1MaxAUCount;
            // With the plain limit zero, the first extent uses 5C and later ones 5B, matching
            // MakeCondition5String's labels.
            if (nMaxLogicalBlocks == 0)
            {
                if (m_nExtentIndex == 0)
                {
                    nMaxLogicalBlocks = m_nExt1MaxAUCount5C;
                }
                else
                {
                    nMaxLogicalBlocks = m_nExt1MaxAUCount5B;
                }
            }

            m_pBaseFile.m_imfAln.AUMaxRows = (int)nMaxLogicalBlocks + 1;

            //AU数換算の最大拡張子をバイト単位に変更
            nMaxLogicalBlocks = nMaxLogicalBlocks * 6144;

            if (m_pBaseFile.m_imfAln.StartAuIndex != m_nExt1StartAuIndex ||
                    m_pBaseFile.m_imfAln.CoarseListZone == null ||
                    m_pBaseFile.m_imfAln.CoarseListZone.Length == 0)
            {
                if (!m_pBaseFile.m_imfAln.CreateCoarseListZone(m_nExt1StartAuIndex))
                {
                    string strErr = string.Format(
                            "Can't read the file. File={0}",
                            m_pBaseFile.m_imfAln.File.GetFullPath()
                    );
                    m_pError.SetErrorList(
                            MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                    return CALC_EXTENT_READ_ERROR;
                }
            }

            IMFData_Alignment[] imfDataAlignmentBase = m_pBaseFile.m_imfAln.CoarseListZone;

            // When the base candidate belongs to a later index, the dependent coarse list is
            // reloaded at the current Ext2 start before being read. A failure counts as a read
            // error.
            if (m_pCandidateInfoBase.ExtentIndex > m_nExtentIndex
                && !m_pDependentFile.m_imfAln.CreateCoarseListZone(m_nExt2StartAuIndex))
            {
                string strErr = string.Format(
                        "Can't read the file. File={0}",
                        m_pDependentFile.m_imfAln.File.GetFullPath()
                );
                m_pError.SetErrorList(
                        MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                return CALC_EXTENT_READ_ERROR;
            }

            if (imfDataAlignmentBase == null || imfDataAlignmentBase.Length == 0)
            {
                return CALC_EXTENT_MADE_NG;
            }

            m_pCandidateInfoBase.Clear();

            int i;
            if (imfDataAlignmentBase.Length < 96)
            {
                i = imfDataAlignmentBase.Length - 1;
            }
            else
            {
                i = 95;
            }

            // While the dependent side is incomplete, no base extent may run past the ATC where
            // the next Ext2 starts.
            ulong nExt2NextStartATC = (ulong)m_pCandidateInfoDependent.NextExtAuStartATC;

            // Reason lines are rebuilt for every attempt and kept only if this attempt becomes the
            // furthest Ext1.
            m_pExt1NgDetailProgress.Clear();
            m_pExt1NgDetailProgress.Add(string.Format("MUX can't make Ext1[{0}]", m_nExtentIndex));
            m_pExt1NgDetailProgress.Add(string.Format("Start AU Index = {0}", m_nExt1StartAuIndex));
            m_pExt1NgDetailProgress.Add(string.Format("Start AU ATC(START) = {0}", imfDataAlignmentBase[0].uiStartATC));
            m_pExt1NgDetailProgress.Add(string.Format("Start AU ATC(END) = {0}", imfDataAlignmentBase[0].uiEndATC));
            string strCondition = MakeCondition5String(m_nExtentIndex);
            m_pExt1NgDetailProgress.Add(string.Format("Max Size({0}) = {1}", strCondition, nMaxLogicalBlocks));

            long nAuIndex = 0;

            //最大範囲で300ms未満なら作れない
            int nLastRow = Math.Min(imfDataAlignmentBase.Length - 1, m_pBaseFile.m_imfAln.AUMaxRows - 2);
            if (nLastRow < i)
            {
                return CALC_EXTENT_MADE_NG;
            }
            if (imfDataAlignmentBase[nLastRow].uiStartATC != m_pBaseFile.m_imfAln.LastData.uiStartATC)
            {
                ulong nLastAtcDMilli = CalcAtcDurationExt1iMilli(imfDataAlignmentBase, nLastRow);
                if (nLastAtcDMilli < 300)
                {
                    m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} ATCD={1}(ATCD < 300 ms)", nAuIndex, nLastAtcDMilli));
                    return CALC_EXTENT_MADE_NG;
                }
            }

            for (; i < imfDataAlignmentBase.Length && i < m_pBaseFile.m_imfAln.AUMaxRows - 1;
                i = Adv32OrLast(i, Math.Min(imfDataAlignmentBase.Length, m_pBaseFile.m_imfAln.AUMaxRows - 1)))
            {
                uint nMinSizeForLongJump = 0;
                uint nMinSizeForLayerBreak = 0;
                nAuIndex = m_nExt1StartAuIndex + i;
                ulong nCurrentExtentLength = (ulong)(i + 1) * 32 * 192;

                // Rows that are the file's last data skip all timing and interleave rules and only
                // face the size limit.
                if (imfDataAlignmentBase[i].uiStartATC != m_pBaseFile.m_imfAln.LastData.uiStartATC)
                {
                    // Ticks become milliseconds at 27,000,000 per second, so 300 ms is 8,100,000
                    // ticks; a longer extent may still pass, hence continue.
                    ulong nAtcDMilli = CalcAtcDurationExt1iMilli(imfDataAlignmentBase, i);
                    if (nAtcDMilli < 300)
                    {
                        m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} ATCD={1}(ATCD < 300 ms)", nAuIndex, nAtcDMilli));
                        continue;
                    }

                    int nPacketCount = (int)(nCurrentExtentLength / 192);
                    long nAtcDuration = 0;
                    if (i < imfDataAlignmentBase.Length)
                    {
                        nAtcDuration = (long)(imfDataAlignmentBase[i + 1].uiStartATC - imfDataAlignmentBase[0].uiStartATC);
                    }
                    else
                    {
                        nAtcDuration = (long)(imfDataAlignmentBase[i].uiEndATC - imfDataAlignmentBase[0].uiStartATC)
                            + (long)Math.Ceiling(40608000000m / (decimal)(m_pBaseFile.m_pFile.RecRate * 8u));
                    }

                    // Bit rate counts 188 bits-worth bytes of each 192-byte packet over the ATC
                    // span in seconds, rounded up. For 3072 packets over 13,500,000 ticks this is
                    // 4,620,288 bits over 0.5 s, or 9,240,576.
                    uint nExt1iBitRate = (uint)Math.Ceiling((decimal)(nPacketCount * 188 * 8) / ((decimal)nAtcDuration / 27000000m));
                    // The minimum sizes depend on this row's bit rate. The long-jump and
                    // layer-break thresholds become flags on the candidate rather than rejections.
                    uint nMinSizeByC1 = GetMinSizeExt1ByC1(nExt1iBitRate, 3936);
                    nMinSizeForLongJump = GetMinSizeExt1ForLongJump(nExt1iBitRate, out nMinSizeForLayerBreak);

                    // Too small for the C1 minimum: keep growing while no candidate exists,
                    // otherwise stop at the candidates found so far.
                    if (nCurrentExtentLength < nMinSizeByC1)
                    {
                        m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} Size={1}(EXT1 Size < Cond1<{2}>) REXT1={3}",
                            nAuIndex, nCurrentExtentLength, nMinSizeByC1, nExt1iBitRate));
                        if (m_pCandidateInfoBase.CandidateAuList == null || m_pCandidateInfoBase.CandidateAuList.Count <= 0)
                        {
                            continue;
                        }
                        break;
                    }

                    //拡張子2の最小サイズ
                    ulong nDepSizeSsForBr = 0;
                    // Dependent bytes spanning the same ATC window give the Ext2 bit rate. C3 then
                    // yields the least Ext2 size this Ext1 needs; if the already-built Ext2[n] is
                    // shorter, NG_UNDER makes Allocate reconsider Ext2.
                    CalcDepSizeSsForBr(imfDataAlignmentBase[0].uiStartATC, imfDataAlignmentBase[i].uiEndATC, ref nDepSizeSsForBr);
                    int nDepPacketCount = (int)(nDepSizeSsForBr / 192);
                    ulong nExt2iBitRate = (ulong)Math.Ceiling((decimal)(nDepPacketCount * 188 * 8) / ((decimal)nAtcDuration / 27000000m));
                    ulong nMinSizeExt2 = GetMinSizeExt2ByC3(nCurrentExtentLength, nExt2iBitRate);
                    if (m_pDependentFile.m_pExtList[m_nExtentIndex].ExtentLength < nMinSizeExt2)
                    {
                        m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} Size={1}(EXT2[{2}] Size < Cond3<{3}>) REXT2={4}",
                            nAuIndex, nCurrentExtentLength, m_nExtentIndex, nMinSizeExt2, nExt2iBitRate));
                        nRet = CALC_EXTENT_MADE_NG_UNDER_Ext2MinSizeByC3;
                        break;
                    }

                    // The 500,000-byte floor is tested after C1 and C3 so a too-small Ext2 is
                    // reported even for short candidates.
                    if (nCurrentExtentLength < 500000)
                    {
                        m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} Size={1}(EXT1 Size < 500000 byte)", nAuIndex, nCurrentExtentLength));
                        continue;
                    }

                    if (!m_bExt2Compleate)
                    {
                        // The following base row must not start after the next Ext2 start ATC;
                        // once it does, longer candidates cannot help.
                        if (imfDataAlignmentBase[i + 1].uiStartATC > nExt2NextStartATC)
                        {
                            m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} ATC SPB[n]={1}(ATC of SPB[n] > ATC of SPD[m]<{2}>)",
                                nAuIndex, imfDataAlignmentBase[i + 1].uiStartATC, nExt2NextStartATC));
                            break;
                        }

                        ulong nDepLast31AuEndATC = (ulong)m_pDependentFile.m_pExtLast31AuEndATC[m_nExtentIndex];
                        // The following base row must not start before the end ATC of the
                        // dependent's last 31 AUs. When this happens at the last reachable row,
                        // that ATC is kept for trimming Ext2 on the next Old-path rebuild.
                        if (nDepLast31AuEndATC > imfDataAlignmentBase[i + 1].uiStartATC)
                        {
                            if (i + 1 >= imfDataAlignmentBase.Length || i + 1 >= m_pBaseFile.m_imfAln.AUMaxRows - 1)
                            {
                                useATCforExt2 = true;
                                useThisATCforEXT2 = imfDataAlignmentBase[i + 1].uiStartATC;
                            }
                            m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} ATC SPB[n]={1}(ATC of SPB[n] < ATC of SPD[m-1]<{2}>)",
                                nAuIndex, imfDataAlignmentBase[i + 1].uiStartATC, nDepLast31AuEndATC));
                            continue;
                        }
                    }
                }

                if (nExtraMaxSizeCondition != 0)
                {
                    if (nCurrentExtentLength >= nExtraMaxSizeCondition)
                    {
                        break;
                    }
                }
                else if (nCurrentExtentLength > nMaxLogicalBlocks)
                {
                    m_pExt1NgDetailProgress.Add(string.Format("Base AU Index={0} Size={1}(EXT1 Size > {2}<{3}>)",
                        nAuIndex, nCurrentExtentLength, strCondition, nMaxLogicalBlocks));
                    break;
                }

                // The candidate records whether this length reaches the long-jump and layer-break
                // minimums; MakeExtFromCandidateListNew copies those flags onto the extent.
                IMFData_AlignmentCandidate addingData = default(IMFData_AlignmentCandidate);
                addingData.uiAuIndex = (ulong)m_nExt1StartAuIndex + (ulong)i;
                if (m_pCandidateInfoBase.CandidateAuList != null && m_pCandidateInfoBase.CandidateAuList.Count > 0)
                {
                    addingData.uiStartATC = imfDataAlignmentBase[(ulong)((long)m_pCandidateInfoBase.CandidateAuList[m_pCandidateInfoBase.CandidateAuList.Count - 1].uiAuIndex - m_nExt1StartAuIndex + 1)].uiStartATC;
                }
                else
                {
                    addingData.uiStartATC = imfDataAlignmentBase[0].uiStartATC;
                }
                addingData.uiEndATC = imfDataAlignmentBase[i].uiEndATC;
                addingData.bLongJumpCandidate = nCurrentExtentLength >= nMinSizeForLongJump;
                addingData.bLayerBreakCandidate = nCurrentExtentLength >= nMinSizeForLayerBreak;
                m_pCandidateInfoBase.SetCandidateAu(addingData);
            }

            if (m_pCandidateInfoBase.CandidateAuList != null && m_pCandidateInfoBase.CandidateAuList.Count > 0)
            {
                int nLastIndex = m_pCandidateInfoBase.GetCandidateAuListLastIndex();
                // The extent is made when the base reaching the file end agrees with Ext2 being
                // complete.
                bool bReachedLast = m_pCandidateInfoBase.CandidateAuList[nLastIndex].uiEndATC == m_pBaseFile.m_imfAln.LastData.uiEndATC;
                bool bMakeExtent = false;

                if (m_bExt2Compleate == bReachedLast)
                {
                    bMakeExtent = true;
                }
                else if (m_bExt2Compleate && !bReachedLast
                    && m_pCandidateInfoBase.CandidateAuList[nLastIndex].uiAuIndex >= m_pBaseFile.m_nLPUAUIndex)
                {
                    string strErr = string.Format(
                        "The interleave cannot be done. The packet arranged after Presentation End Time of base clip. File={0}.",
                        m_pSsifFile.m_pFile.FileName);
                    m_pError.SetErrorList(MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                    return CALC_EXTENT_READ_ERROR;
                }

                if (!m_bExt2Compleate)
                {
                    //拡張子2が未完成なら最終AUを次の拡張子に回す
                    if (bReachedLast && m_pCandidateInfoBase.CandidateAuList.Count > 1)
                    {
                        m_pCandidateInfoBase.NextExtAuIndex = (long)m_pCandidateInfoBase.CandidateAuList[m_pCandidateInfoBase.CandidateAuList.Count - 1].uiAuIndex;
                        m_pCandidateInfoBase.NextExtAuStartATC = (long)m_pCandidateInfoBase.CandidateAuList[nLastIndex].uiStartATC;
                        m_pCandidateInfoBase.CandidateAuList.RemoveAt(m_pCandidateInfoBase.CandidateAuList.Count - 1);
                        bMakeExtent = true;
                    }
                }

                if (bMakeExtent)
                {
                    return MakeExtFromCandidateListNew(ref m_pCandidateInfoBase, ref m_nExt1StartAuIndex,
                            imfDataAlignmentBase,
                            ref m_pBaseFile, ref m_bExt1Compleate);
                }

                // Candidates exist but no case allows an extent, so they are discarded and NG
                // returned.
                m_pCandidateInfoBase.Clear();
                return CALC_EXTENT_MADE_NG;
            }
            // With no candidate at all, the result is NG or NG_UNDER_Ext2MinSizeByC3 from the C3
            // check.
            return nRet;
        }

        //ベースのATC範囲に対応するデペンデントのサイズ
        public void CalcDepSizeSsForBr(ulong nBaseStartATC, ulong nBaseEndATC, ref ulong nDepSizeSsForBr)
        {
            // The result is added to the incoming value, so callers pass 0. The base ATC window is
            // mapped to dependent AU indices, falling back to AU 0 and the last AU when no match
            // is found.
            long nLastAuIndex = m_pDependentFile.m_imfAln.GetAUCount() - 1;
            long nStartAuIndex = m_pDependentFile.m_imfAln.GetAlignNoByATS(nBaseStartATC);
            long nEndAuIndex = m_pDependentFile.m_imfAln.GetAlignNoByATS(nBaseEndATC);

            if (nLastAuIndex == -1)
            {
                nStartAuIndex = 0;
            }

            // A dependent AU that ends before the window is skipped. One that straddles the window
            // start is skipped from the whole count but adds 5952 bytes. For start 10 straddling
            // and end 20 the result is 10*6144 + 5952 = 67,392.
            ulong nEndATS = m_pDependentFile.m_imfAln.GetEndATSByAU(nStartAuIndex);
            if (nEndATS < nBaseStartATC)
            {
                nStartAuIndex++;
            }
            else
            {
                ulong nStartATS = m_pDependentFile.m_imfAln.GetStartATSByAU(nStartAuIndex);
                if (nStartATS < nBaseStartATC)
                {
                    nStartAuIndex++;
                    nDepSizeSsForBr = 5952;
                }
            }

            if (nEndAuIndex == -1)
            {
                nEndAuIndex = nLastAuIndex;
            }

            nDepSizeSsForBr = nDepSizeSsForBr + (ulong)((nEndAuIndex - (nStartAuIndex - 1)) * 6144);
        }

        //拡張子1,拡張子2の最大伸張単位チェック

        /** @fn SetMaxExtByC5
        @param nDepentRecRate
        */
        void SetMaxExtByC5(uint nDepentRecRate)
        {
            //拡張子1,拡張子2の最大伸張単位チェック
            uint nMuxRate = 32 * 1000000;
            // A doubled dependent rate at or below 32,000,000 selects the Cond5-A pair of 3168 and
            // 1056 rows and zeroes the 5B/5C limits. Above it, the plain pair is zero and 5B/5C
            // depend on the seamless flags, with 1120 and 512 rows for 5B.
            if (nMuxRate >= nDepentRecRate)
            {
                m_nExt1MaxAUCount = 3168;
                m_nExt2MaxAUCount = 1056;

                m_nExt1MaxAUCount5B = 0;
                m_nExt2MaxAUCount5B = 0;
                m_nExt1MaxAUCount5C = 0;
                m_nExt2MaxAUCount5C = 0;
            }
            else
            {
                m_nExt1MaxAUCount = 0;
                m_nExt2MaxAUCount = 0;

                if (m_bIsSeamless5B)
                {
                    m_nExt1MaxAUCount5B = (1024 + 96);
                    m_nExt2MaxAUCount5B = 512;
                }
                else
                {
                    m_nExt1MaxAUCount5B = 3168;
                    m_nExt2MaxAUCount5B = 1312;
                }

                if (m_bIsSeamless5C)
                {
                    m_nExt1MaxAUCount5C = 3168;
                    m_nExt2MaxAUCount5C = 1056;
                }
                else
                {
                    m_nExt1MaxAUCount5C = 3168;
                    m_nExt2MaxAUCount5C = 1312;
                }
            }
        }

        /** @fn CalcAtcDurationExt1i
        @param imfDataAlignmentBase
        @param nCnt
        */
        ulong CalcAtcDurationExt1i(
                IMFData_Alignment[] imfDataAlignmentBase,
                int nCnt)
        {
            // Away from the clip end, the span runs from row 0's start to the next row's start. At
            // the clip end it is that row's own span plus a ceiling term derived from the base
            // RecRate.
            ulong nAtcD = 0;
            //クリップ末でなければ

            if (imfDataAlignmentBase[nCnt].uiStartATC != m_pBaseFile.m_imfAln.LastData.uiStartATC)
            {
                nAtcD = imfDataAlignmentBase[nCnt + 1].uiStartATC - imfDataAlignmentBase[0].uiStartATC;
            }
            else
            {
                //クリップ末なら従来の計算を行う
                nAtcD =
                    (ulong)(imfDataAlignmentBase[nCnt].uiEndATC - imfDataAlignmentBase[nCnt].uiStartATC
                        + System.Math.Ceiling(40608000000 / (m_pBaseFile.m_pFile.RecRate * 8.0)));
            }

            return nAtcD;
        }

        /** @fn CalcAtcDurationExt1iMilli
        @param imfDataAlignmentBase
        @param nCnt
        */
        ulong CalcAtcDurationExt1iMilli(
            IMFData_Alignment[] imfDataAlignmentBase,
            int nCnt)
        {
            //ミリ秒に直した場合の比較値
            ulong nAtcD = (
                CalcAtcDurationExt1i(imfDataAlignmentBase, nCnt)
                * 1000) / 27000000;
            // Ticks times 1000 over 27,000,000 gives milliseconds, truncated; 13,500,000 ticks
            // gives 500, and 8,099,999 gives 299.
            return nAtcD;
        }

        /**
         * @fn SaveStuff
         * @brief save state used for retry
         */
        private void SaveStuff()
        {
            // Called at the start of HandlingAfterMakeExt2i before it changes these values, so a
            // retry in Allocate can put them back.
            savem_nExt2ProgressIndex = m_nExt2ProgressIndex;
            savem_nExt1StartAuIndex = m_nExt1StartAuIndex;
            savenExtraMaxSizeCondition = nExtraMaxSizeCondition;
            savenExtraMaxBitRateCondition = nExtraMaxBitRateCondition;
        }
        /**
         * @fn RestoreStuff
         * @brief restore state used for retry
         */
        private void RestoreStuff()
        {
            // not everything was restored
            m_nExt2ProgressIndex = savem_nExt2ProgressIndex;
            // Only the furthest Ext2 index and the two extra limits come back from the snapshot.
            nExtraMaxSizeCondition = savenExtraMaxSizeCondition;
            nExtraMaxBitRateCondition = savenExtraMaxBitRateCondition;
        }

        /** @fn void HandlingAfterMakeExt2i(int nRetExt2)
        @param nRetExt2
        */
        private void HandlingAfterMakeExt2i(int nRetExt2)
        {
            //内容保存
            SaveStuff();

            //負けの場合は負けの記録をする
            if (m_nExt2ProgressIndex < m_nExtentIndex)
            {
                // A new furthest Ext2 index is recorded. Its reason lines are deep-copied so the
                // next attempt's Clear does not erase them.
                m_nExt2ProgressIndex = m_nExtentIndex;
                m_pExt2NgDetailProgressForLog = (List<string>)DeepClone(m_pExt2NgDetailProgress);
            }

            //成功の時とそうでない時で処理を分岐
            if (nRetExt2 == CALC_EXTENT_MADE_OK)
            {
                //今回出力対象の拡張子1の最初のAUがlistに含まれるか確認
                if (m_pCandidateInfoBase.ExtentIndex == m_nExtentIndex)
                {
                    // Ext1[n] starts at the base candidate's first AU if the candidate belongs to
                    // n, or at its next-extent AU if it belongs to n-1.
                    m_nExt1StartAuIndex = m_pCandidateInfoBase.FirstAuIndex;
                }
                else if (m_pCandidateInfoBase.ExtentIndex == m_nExtentIndex - 1)
                {
                    m_nExt1StartAuIndex = m_pCandidateInfoBase.NextExtAuIndex;
                }
                // Limits are cleared after success so the next builder uses the normal maximums.
                nExtraMaxSizeCondition = 0;
                nExtraMaxBitRateCondition = 0;
            }
            else
            {
                if (nRetExt2 == CALC_EXTENT_MADE_NG_OVER_Ext2MaxSizeByC2R)
                {
                    // Ext2 exceeded C2R, so the bit rate of Ext1[n-1], rounded down, becomes the
                    // target for cutting it shorter. For 2,000,000 bytes over 27,000,000 ticks:
                    // 10,416 packets make 15,665,664.
                    long nExtDuration = m_pBaseFile.m_pExtDuration[m_nExtentIndex - 1];
                    uint nExtentLength = m_pBaseFile.m_pExtList[m_nExtentIndex - 1].ExtentLength;
                    int auN_perExtent = (int)(nExtentLength / 192);
                    nExtraMaxBitRateCondition = (uint)System.Math.Floor((decimal)(auN_perExtent * 188 * 8) / ((decimal)nExtDuration / 27000000m));
                }
                else
                {
                    nExtraMaxBitRateCondition = 0;
                }

                //今回出力対象の拡張子1の最初のAUがlistに含まれるか確認
                if (m_pCandidateInfoBase.ExtentIndex == -1 
                    || m_pCandidateInfoBase.ExtentIndex == m_nExtentIndex)
                {
                    // With the base candidate unset or for n, Ext1[n-1] restarts at its stored
                    // start and must end shorter than its current length. A candidate for n-1
                    // gives its first AU with no size cap.
                    m_nExt1StartAuIndex = m_pBaseFile.m_pExtStartAuIndex[m_nExtentIndex - 1];
                    nExtraMaxSizeCondition = m_pBaseFile.m_pExtList[m_nExtentIndex - 1].ExtentLength;
                }
                else if (m_pCandidateInfoBase.ExtentIndex == m_nExtentIndex - 1)
                {
                    m_nExt1StartAuIndex = m_pCandidateInfoBase.FirstAuIndex;
                    nExtraMaxSizeCondition = 0;
                }

                //デペンデントファイルの最後の拡張子がポーズか判断
                if (m_pDependentFile.m_pExtList.Count == m_nExtentIndex + 1)
                {
                    // A dependent extent already placed at n is removed with its sectors and its
                    // parallel lists.
                    m_nLBN -= m_pDependentFile.m_pExtList[m_nExtentIndex].ExtentSector;
                    //デペンデントファイルを最後の抽象子を削除
                    m_pDependentFile.m_pExtList.RemoveAt(m_nExtentIndex);
                    m_pDependentFile.m_pExtStartAuIndex.RemoveAt(m_nExtentIndex);
                    m_pDependentFile.m_pExtLast31AuEndATC.RemoveAt(m_nExtentIndex);
                    m_pDependentFile.m_pExtDuration.RemoveAt(m_nExtentIndex);
                }
                // Stepping back makes the Ext1 step of this same pass remake Ext1[n-1].
                m_nExtentIndex--;
            }
        }

        /** @fn void HandlingAfterMakeExt1i(int nRetExt1)
        @param nRetExt1
        */
        private void HandlingAfterMakeExt1i(int nRetExt1)
        {
            //負けの場合は負けの記録をする
            if (m_nExt1ProgressIndex < m_nExtentIndex)
            {
                // Same furthest-index bookkeeping as for Ext2, using the Ext1 reasons.
                m_nExt1ProgressIndex = m_nExtentIndex;
                m_pExt1NgDetailProgressForLog = (List<string>)DeepClone(m_pExt1NgDetailProgress);
            }

            //成功の時とそうでない時で処理を分岐
            if (nRetExt1 == CALC_EXTENT_MADE_OK)
            {
                //次の拡張子2の最初のAUがlistに含まれるか確認
                if (m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex + 1)
                {
                    // The next Ext2 starts at the dependent candidate's first AU if it belongs to
                    // n+1, or at its next-extent AU if it belongs to n.
                    m_nExt2StartAuIndex = m_pCandidateInfoDependent.FirstAuIndex;
                }
                else if (m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex)
                {
                    m_nExt2StartAuIndex = m_pCandidateInfoDependent.NextExtAuIndex;
                }
                nExtraMaxSizeCondition = 0;
                nExtraMaxBitRateCondition = 0;
                // Only a successful Ext1 moves the pair index forward.
                m_nExtentIndex++;
                return;
            }

            if (nRetExt1 == CALC_EXTENT_MADE_NG_UNDER_Ext2MinSizeByC3)
            {
                //拡張子2を作り直す
                m_pCandidateInfoDependent.Clear();
                // The emptied dependent candidate is marked as belonging to n. The next Ext2 call
                // at this index takes the Old path, which returns NG with fewer than two
                // candidates. For n > 0 this sends HandlingAfterMakeExt2i back to Ext1[n-1].
                m_pCandidateInfoDependent.ExtentIndex = m_nExtentIndex;
                nExtraMaxBitRateCondition = 0;
                nExtraMaxSizeCondition = 0;
                return;
            }

            // Other failures keep the index at n. Ext2[n] is remade from its stored start and
            // capped below its current length, or restarted from the dependent candidate's first
            // AU.
            nExtraMaxBitRateCondition = 0;

            if (m_pCandidateInfoDependent.ExtentIndex == -1
                || m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex + 1)
            {
                m_nExt2StartAuIndex = m_pDependentFile.m_pExtStartAuIndex[m_nExtentIndex];
                nExtraMaxSizeCondition = m_pDependentFile.m_pExtList[m_nExtentIndex].ExtentLength;
            }
            else if (m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex)
            {
                m_nExt2StartAuIndex = m_pCandidateInfoDependent.FirstAuIndex;
                nExtraMaxSizeCondition = 0;
            }

            //ベースファイルの最後の拡張子を削除
            if (m_pBaseFile.m_pExtList.Count == m_nExtentIndex + 1)
            {
                // A base extent already placed at n is removed so the next Ext1 attempt appends a
                // fresh one.
                m_nLBN -= m_pBaseFile.m_pExtList[m_nExtentIndex].ExtentSector;
                m_pBaseFile.m_pExtList.RemoveAt(m_nExtentIndex);
                m_pBaseFile.m_pExtStartAuIndex.RemoveAt(m_nExtentIndex);
                m_pBaseFile.m_pExtDuration.RemoveAt(m_nExtentIndex);
            }
        }

        /// <summary>
        /// Copies through a DataContractSerializer round trip in memory; null gives null. Here it
        /// is used for List&lt;string&gt; reason lists.
        /// </summary>
        public static object DeepClone(object source)
        {
            if (source == null)
            {
                return null;
            }

            object clone = null;
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(source.GetType());
                serializer.WriteObject(stream, source);
                stream.Position = 0;
                clone = serializer.ReadObject(stream);
            }
            return clone;
        }

        //ロングジャンプ
        uint GetMinSizeExt1ForLongJump(uint nExt1iBitRate, out uint minSizeForLayerBreak)
        {
            // Both thresholds share one shape: ceil(k*R*(T*188/(54,000,000*188 - R*192) + 1)/8),
            // with k the 1.02127... factor and T the long-jump or slide constant. For R =
            // 10,000,000 the long-jump result is about 2.33 million bytes.
            Int64 cLongjumpTrackPass = 54000000;
            double dAvaRemoveTimeSum = 36180000;
            double dSlideTimeSum = 38070000;

            double pre1 = 188.0 / ((double)(cLongjumpTrackPass * 188) - ((double)nExt1iBitRate * 192.0));
            double pre2 = (dAvaRemoveTimeSum * pre1 + 1) / 8;
            double pre3 = (dSlideTimeSum * pre1 + 1) / 8;

            double pre4 = 1.0212765957446808 * nExt1iBitRate * pre2;
            double pre5 = 1.0212765957446808 * nExt1iBitRate * pre3;

            // The larger time constant makes the layer-break minimum at least as large as the
            // long-jump minimum for the same rate.
            minSizeForLayerBreak = (uint)System.Math.Ceiling(pre5);

            return (uint)System.Math.Ceiling(pre4);
        }
        /// <summary>
        /// The same formula with the constant 10,746,000 inside; for a bit rate of 10,000,000 this
        /// gives about 1.59 million bytes.
        /// </summary>
        uint GetMinSizeExt1ByC1(uint nExt1iBitRate, uint nJumpDistance)
        {
            Int64 cLongjumpTrackPass = 54000000;

            double pre1 = 10746000;
            double pre2 = 188.0 / ((double)(cLongjumpTrackPass * 188) - ((double)nExt1iBitRate * 192.0));
            double pre3 = (pre1 * pre2 + 1) / 8;
            double pre4 = 1.0212765957446808 * nExt1iBitRate * pre3;

            return (uint)System.Math.Ceiling(pre4);
        }
        //ロングジャンプ
        uint GetAccessTimeBD25_50(uint nLogicalBlocks, bool bLayerBreak)
        {
            // Seek time by block distance plus 20 of rotational latency, with 360 more when a
            // layer jump is involved. 8000 blocks gives 230 without a layer jump and 590 with one.
            uint nSeekTime = 0;
            uint nRotationalLatency = 20;
            //レイヤージャンプの時間
            uint nLayerJumpTime = 360;

            if (bLayerBreak)
            {  // レイヤージャンプを含む場合
                if (nLogicalBlocks <= 5000)
                {
                    nSeekTime = 179;
                }
                else if (nLogicalBlocks <= 10000)
                {
                    nSeekTime = 210;
                }
                else if (nLogicalBlocks <= 20000)
                {
                    nSeekTime = 270;
                }
                else if (nLogicalBlocks <= 40000)
                {
                    nSeekTime = 330;
                }
                else
                { // 40000 < Logical Blocks
                    nSeekTime = 330;
                }
                nSeekTime = nSeekTime + nRotationalLatency + nLayerJumpTime;
            }
            else
            {			// レイヤージャンプを含まない場合
                if (nLogicalBlocks <= 5000)
                {
                    nSeekTime = 179;
                }
                else if (nLogicalBlocks <= 10000)
                {
                    nSeekTime = 210;
                }
                else if (nLogicalBlocks <= 20000)
                {
                    nSeekTime = 270;
                }
                else if (nLogicalBlocks <= 40000)
                {
                    nSeekTime = 330;
                }
                else if (nLogicalBlocks <= 640000)
                {
                    nSeekTime = 650;
                }
                else
                {
                    nSeekTime = 650;
                }
                nSeekTime = nSeekTime + nRotationalLatency;
            }
            return nSeekTime;
        }

        //シームレス接続チェック
        private void CheckSeamlessConection()
        {
            // Only the first id in each list is examined. 5B concerns the file this one connects
            // to, and 5C the file connecting into this one.
            ArrayList pToIds = m_pScUnit.GetToIDs(m_pSsifFile.m_pFile.FileId);
            ArrayList pFromIds = m_pScUnit.GetFromIDs(m_pSsifFile.m_pFile.FileId);

            if (pToIds != null && pToIds.Count > 0)
            {
                m_bIsSeamlessNext = true;
                m_bIsSeamless5B = GetInsertFileSize(m_pSsifFile.m_pFile.FileId, (uint)pToIds[0]);
            }

            if (pFromIds != null && pFromIds.Count > 0)
            {
                m_bIsSeamlessPrev = true;
                m_bIsSeamless5C = GetInsertFileSize((uint)pFromIds[0], m_pSsifFile.m_pFile.FileId);
            }
        }

        //接続ファイル間に挟まるブロック数が40000を超えるか
        private bool GetInsertFileSize(uint nEdgeFromId, uint nEdgeToId)
        {
            // Walks files in volume order and sums blocks between the two files; a layer-break
            // file met in between adds 40001 and ends the count. If the "from" file comes first,
            // only files strictly between are counted. If the "to" file comes first, both end
            // files count too.
            bool bOver = false;
            uint nFoundCount = 0;
            long nInsertBlocks = 0;

            for (int j = 0; j < m_pVolume.PhysicalGroupList.Count; j++)
            {
                CPhysicalAllocationInfo pGroup = (CPhysicalAllocationInfo)m_pVolume.PhysicalGroupList[j];
                for (int l = 0; l < pGroup.NumOfFiles; l++)
                {
                    CAllocationFile pFile = pGroup.GetFile(l);
                    // The "from" file ends the count only when it is the second file found; before
                    // that it is just skipped.
                    if (pFile.FileId == nEdgeFromId)
                    {
                        nFoundCount++;
                        if (nFoundCount != 2)
                        {
                            continue;
                        }
                        nInsertBlocks += GetFileBlocks(pFile);
                        break;
                    }

                    if (nFoundCount == 0 && pFile.FileId == nEdgeToId)
                    {
                        nFoundCount++;
                        nInsertBlocks += GetFileBlocks(pFile);
                    }
                    else if (nFoundCount == 1)
                    {
                        if (m_pLayerBreak != null && m_pLayerBreak.LayerBreak_FileId == pFile.FileId)
                        {
                            nFoundCount++;
                            nInsertBlocks += 40001;
                            break;
                        }
                        if (pFile.FileId == nEdgeToId)
                        {
                            nFoundCount++;
                            break;
                        }
                        nInsertBlocks += GetFileBlocks(pFile);
                    }
                }
                if (nFoundCount >= 2)
                {
                    break;
                }
            }

            // More than 40000 blocks, or any layer break in between, counts as over.
            if (nInsertBlocks > 40000)
            {
                bOver = true;
            }
            return bOver;
        }

        //ファイルのブロック数
        private long GetFileBlocks(CAllocationFile pFile)
        {
            // Sizes round up to whole 2048-byte sectors per part; an SSIF file counts its 2D and
            // dependent parts separately, so 5000 bytes gives 3 blocks.
            long nBlocks = 0;
            if (pFile.IsSSIFFile)
            {
                nBlocks += (pFile.File2D.FileSize + 2047) / 2048;
                nBlocks += (pFile.FileDependent.FileSize + 2047) / 2048;
            }
            else
            {
                nBlocks += (pFile.FileSize + 2047) / 2048;
            }
            return nBlocks;
        }

        //拡張子2を作る候補を拡張子1からの制限をふまえ作成する

        /** @fn int CStereoScopicManager::MakeExt2(void)
        */
        int MakeExt2()
        {
            int retCode = CALC_EXTENT_MADE_NG;

            // A candidate already for this index is reused unless a retry is pending. A failed
            // reuse clears noDoNotTryAgain so early cuts become possible again.
            if (m_pCandidateInfoDependent.ExtentIndex == m_nExtentIndex
                && canTryAgain == false
                )
            {
                //負けていた場合過去の情報をそのまま使う
                int nOldRet = MakeExtFromCandidateListOld(
                        ref m_pCandidateInfoDependent,
                        ref m_pDependentFile, (ulong)m_nExt2StartAuIndex, ref m_bExt2Compleate);
                if (nOldRet != CALC_EXTENT_MADE_OK)
                {
                    noDoNotTryAgain = false;
                }
                return nOldRet;
            }

            //最大伸張単位に達するか
            uint nMaxLogicalBlocks = m_nExt2MaxAUCount;
            if (nMaxLogicalBlocks == 0)
            {
                if (m_nExtentIndex == 0)
                {
                    nMaxLogicalBlocks = m_nExt2MaxAUCount5C;
                }
                else
                {
                    nMaxLogicalBlocks = m_nExt2MaxAUCount5B;
                }
            }

            // Both coarse lists get their row limits here; the base limit feeds nMaxLogicalBlocks1
            // for the retry estimate.
            m_pDependentFile.m_imfAln.AUMaxRows = (int)nMaxLogicalBlocks + 1;

            //AU数換算の最大拡張子をバイト単位に変更
            nMaxLogicalBlocks = nMaxLogicalBlocks * 6144;

            uint nMaxLogicalBlocks1 = m_nExt1MaxAUCount;

            if (nMaxLogicalBlocks1 == 0)
            {
                if (m_nExtentIndex == 0)
                {
                    nMaxLogicalBlocks1 = m_nExt1MaxAUCount5C;
                }
                else
                {
                    nMaxLogicalBlocks1 = m_nExt1MaxAUCount5B;
                }
            }

            m_pBaseFile.m_imfAln.AUMaxRows = (int)nMaxLogicalBlocks1 + 1;

            //AU数換算の最大拡張子をバイト単位に変更
            nMaxLogicalBlocks1 = nMaxLogicalBlocks1 * 6144;

            IMFData_Alignment[] imfDataAlignmentDependent = null;

            // The dependent coarse list is reloaded only when it starts at a different AU index.
            if (m_pDependentFile.m_imfAln.StartAuIndex != m_nExt2StartAuIndex
                && !m_pDependentFile.m_imfAln.CreateCoarseListZone(m_nExt2StartAuIndex))
            {
                string strErr = string.Format(
                        "Can't read the file. File={0}",
                        m_pDependentFile.m_imfAln.File.GetFullPath()
                );

                m_pError.SetErrorList(
                        MuxCommon.MuxStatusCode.FS_ERR, this, strErr);

                return CALC_EXTENT_READ_ERROR;
            }

            imfDataAlignmentDependent = m_pDependentFile.m_imfAln.CoarseListZone;

            if (imfDataAlignmentDependent == null || imfDataAlignmentDependent.Length == 0)
            {
                return CALC_EXTENT_MADE_NG;
            }

            //拡張子２InitAllocateData		
            m_pCandidateInfoDependent.Clear();

            int i;
            if (imfDataAlignmentDependent.Length < 96)
            {
                i = imfDataAlignmentDependent.Length - 1;
            }
            else
            {
                i = 95;
            }

            //直前の拡張子1から条件2の最大サイズを求める
            long nExtDuration = m_pBaseFile.m_pExtDuration[m_nExtentIndex - 1];
            uint nExtentLength = m_pBaseFile.m_pExtList[m_nExtentIndex - 1].ExtentLength;
            int nPacketCount = (int)(nExtentLength / 192);
            uint nExt1iBitRate = (uint)System.Math.Ceiling((decimal)(nPacketCount * 188 * 8) / ((decimal)nExtDuration / 27000000m));
            ulong nMaxSizeByC2R = GetMaxSizeExt2iByC2R(nExtentLength, nExt1iBitRate);

            m_pExt2NgDetailProgress.Clear();
            m_pExt2NgDetailProgress.Add(string.Format("MUX can't make Ext2[{0}]", m_nExtentIndex));
            m_pExt2NgDetailProgress.Add(string.Format("Start AU Index = {0}", m_nExt2StartAuIndex));
            m_pExt2NgDetailProgress.Add(string.Format("Start AU ATC(START) = {0}", imfDataAlignmentDependent[0].uiStartATC));
            m_pExt2NgDetailProgress.Add(string.Format("Start AU ATC(END) = {0}", imfDataAlignmentDependent[0].uiEndATC));
            string strCondi = MakeCondition5String(m_nExtentIndex);
            m_pExt2NgDetailProgress.Add(string.Format("Max Size({0}) = {1}", strCondi, nMaxLogicalBlocks));

            long nAuIndex = 0;

            //残りサイズ
            ulong nDepRemainSize = (m_pDependentFile.m_nLPUAUIndex - (ulong)m_nExt2StartAuIndex) * 32 * 192;
            ulong nBaseRemainSize = (m_pBaseFile.m_nLPUAUIndex - (ulong)m_pCandidateInfoBase.NextExtAuIndex) * 32 * 192;
            bool bRetryPossible = nMaxLogicalBlocks * 2ul > nDepRemainSize
                && nMaxLogicalBlocks1 * 2ul > nBaseRemainSize
                && (nDepRemainSize > nMaxLogicalBlocks || nBaseRemainSize > nMaxLogicalBlocks1);

            // Cleared per call; set again only if this call makes an early cut.
            canTryAgain = false;
            int nNearEndCount = 0;

            for (; i < imfDataAlignmentDependent.Length; i = Adv32OrLast(i, imfDataAlignmentDependent.Length))
            {
                nAuIndex = m_nExt1StartAuIndex + i;
                //判定する拡張子２の量
                uint nCurrentExtentLength = (uint)((i + 1) * 32L * 192L);

                // Same 500,000-byte floor and size limits as MakeExt2First, plus the C2R ceiling,
                // whose breach returns NG_OVER when no candidate was kept.
                if (imfDataAlignmentDependent[i].uiStartATC != m_pDependentFile.m_imfAln.LastData.uiStartATC
                    && nCurrentExtentLength < 500000)
                {
                    m_pExt2NgDetailProgress.Add(string.Format("Dependent AU Index={0} Size={1}(EXT2 Size < 500000 byte)", nAuIndex, nCurrentExtentLength));
                    continue;
                }

                if (nExtraMaxSizeCondition != 0)
                {
                    if (nCurrentExtentLength >= nExtraMaxSizeCondition)
                    {
                        break;
                    }
                }
                else if (nCurrentExtentLength > nMaxLogicalBlocks)
                {
                    m_pExt2NgDetailProgress.Add(string.Format("Dependent AU Index={0} Size={1}(EXT2 Size > {2}<{3}>)", nAuIndex, nCurrentExtentLength, strCondi, nMaxLogicalBlocks));
                    break;
                }
                else if (nCurrentExtentLength > nMaxSizeByC2R)
                {
                    m_pExt2NgDetailProgress.Add(string.Format("Dependent AU Index={0} Size={1}(EXT2 Size > Cond2<{2}>)", nAuIndex, nCurrentExtentLength, nMaxSizeByC2R));
                    retCode = CALC_EXTENT_MADE_NG_OVER_Ext2MaxSizeByC2R;
                    break;
                }

                IMFData_AlignmentCandidate addingData = default(IMFData_AlignmentCandidate);
                addingData.uiAuIndex = (ulong)m_nExt2StartAuIndex + (ulong)i;
                if (m_pCandidateInfoDependent.CandidateAuList != null && m_pCandidateInfoDependent.CandidateAuList.Count > 0)
                {
                    addingData.uiStartATC = imfDataAlignmentDependent[(ulong)((long)m_pCandidateInfoDependent.CandidateAuList[m_pCandidateInfoDependent.CandidateAuList.Count - 1].uiAuIndex - m_nExt2StartAuIndex + 1)].uiStartATC;
                }
                else
                {
                    addingData.uiStartATC = imfDataAlignmentDependent[0].uiStartATC;
                }
                addingData.uiEndATC = imfDataAlignmentDependent[i].uiEndATC;
                m_pCandidateInfoDependent.SetCandidateAu(addingData);

                // Candidates leaving less than one maximum extent of dependent data are counted.
                // Once the count exceeds holdback, the extent is cut here: holdback 0 cuts at the
                // first such candidate, and 1 at the second.
                if (noDoNotTryAgain == false)
                {
                    if (nDepRemainSize - nCurrentExtentLength < nMaxLogicalBlocks)
                    {
                        nNearEndCount++;
                    }
                    if (bRetryPossible && nNearEndCount > holdback)
                    {
                        canTryAgain = true;
                        suppressTryAgain = true;
                        break;
                    }
                }
            }

            // An earlier call cut early but this one did not, so early cuts are disabled until a
            // reuse failure clears the flag.
            if (canTryAgain == false && suppressTryAgain == true)
            {
                noDoNotTryAgain = true;
            }

            if (m_pCandidateInfoDependent.CandidateAuList != null && m_pCandidateInfoDependent.CandidateAuList.Count > 0)
            {
                return MakeExtFromCandidateListNew(ref m_pCandidateInfoDependent, ref m_nExt2StartAuIndex,
                        imfDataAlignmentDependent,
                        ref m_pDependentFile, ref m_bExt2Compleate
                    );
            }
            // No candidate passed, so the result is NG or NG_OVER_Ext2MaxSizeByC2R.
            return retCode;
        }

	    /** @fn GetMaxSizeExt2iByC2R
	    @param nExt1iSize
	    @param nExt1iBitRate
	    */
	    ulong GetMaxSizeExt2iByC2R(uint nExt1iSize, uint nExt1iBitRate)
	    {
		    // Max Ext2 = floor(Ext1size*(72,000,000*188 - R*192)/(R*192)) in single precision. At
		    // 2,000,000 bytes and R = 15,665,664 the ratio is about 3.50.
		    ulong nRet = 0;
		    Int64 cMuxRate = 72000000;
		    float numerator = cMuxRate * 188 - (float)nExt1iBitRate * 192f;
		    float denominator = (float)nExt1iBitRate * 192f;
		    nRet = (ulong)System.Math.Floor((decimal)(float)((float)nExt1iSize * (numerator / denominator)));
		    return nRet;
	    }

//拡張子2を作る候補を拡張子1からの制限をふまえ作成する

/** @fn GetMinSizeExt2ByC3
@param nExt1iSize
@param nExt2iBitRate
*/
ulong 	GetMinSizeExt2ByC3(ulong nExt1iSize, ulong nExt2iBitRate)
{
	// Min Ext2 = ceil(Ext1size*R2*192/(72,000,000*188 - R2*192)). At 2,000,000 bytes and R2 =
	// 5,000,000 this is 152,672.
	ulong nMinSize;
	Int64 cMuxRate = 72000000;

	double ndouble = nExt2iBitRate * 192.0;
	double index = cMuxRate * 188.0 - (nExt2iBitRate * 192.0);
	double divi = ndouble / index;
	double fullsize = nExt1iSize * divi;

	nMinSize = (uint)System.Math.Ceiling(fullsize);
	
	return nMinSize;
}

	//拡張子2を作る候補を拡張子1からの制限をふまえ作成する

	/** @fn MakeExtFromCandidateListOld
	@param candidateInfo
	@param ssFileInfo
	@param nExtStartAuIndex
	@param bExtComplete 
	*/
	int MakeExtFromCandidateListOld(ref CFinalAuCandidateInfo candidateInfo
        , ref CStereoScopicFileInfo ssFileInfo, ulong nExtStartAuIndex, ref bool bExtComplete)
    {
		//--------------------------------------------------------------
		//過去の判定材料を利用して作る
		bExtComplete = false;

		// A shorter cut needs at least two candidates. The extent at m_nExtentIndex must already
		// exist in ssFileInfo, since it is rewritten in place.
		if (candidateInfo.CandidateAuList.Count == 1 || candidateInfo.CandidateAuList.Count == 0)
		{
			candidateInfo.Clear();
			return CALC_EXTENT_MADE_NG;
		}

		//後ろから条件に合うものを探す
		//条件メガデータレートは最終的なBaseのデータのレート
		//2拡張子のデータレートがこの条件を下回っているか
		if (nExtraMaxBitRateCondition != 0)
        {
            // With a bit-rate target, the search walks back from the second-to-last candidate
            // (after optional ATC trimming) and takes the first cut whose rate is below the
            // target.
            int last = candidateInfo.GetCandidateAuListLastIndex();
            if (useATCforExt2)
            {
                useATCforExt2 = false;
                while (last >= 0 && candidateInfo.CandidateAuList[last].uiStartATC > useThisATCforEXT2)
                    last = last - 1;
                if (last < 0)
                {
                    candidateInfo.Clear();
                    return CALC_EXTENT_MADE_NG;
                }
            }

            int lookingAt = last - 1;
            bool conditionMet = false;
            UInt32 stmp1 = 0, dtmp2 = 0;
            UInt32 reExt2 = 0, ATCCeiled = 0;
            while (lookingAt >= 0)
            {
                // Rate of a cut: 6144 bytes per row from the first AU, over the ATC span up to the
                // next candidate's start. For 300 rows over 27,000,000 ticks: 1,843,200 bytes make
                // 9600 packets and 14,438,400.
                stmp1 = 6144u * ((uint)candidateInfo.CandidateAuList[lookingAt].uiAuIndex -
                        (uint)candidateInfo.FirstAuIndex + 1u);
                dtmp2 = stmp1 / 192;
                ATCCeiled = (uint)candidateInfo.CandidateAuList[lookingAt + 1].uiStartATC -
                    (uint)candidateInfo.FirstAuStartATC;

                reExt2 = (uint)System.Math.Floor((decimal)(dtmp2 * 188u * 8u) /
                    ((decimal)ATCCeiled / 27000000m));

                if (nExtraMaxBitRateCondition > reExt2)
                {
                    conditionMet = true;
                    break;
                }

                lookingAt = lookingAt - 1;
            }

            //条件に合うものが見つかった
            //条件の位置まで拡張子を除く
            if (conditionMet)
            {
                // The old sectors are given back and candidates after the chosen cut dropped. The
                // extent is rewritten with the new length, LBN and an ATC range from the first
                // candidate's start to the cut's end.
                m_nLBN -= ssFileInfo.m_pExtList[m_nExtentIndex].ExtentSector;

                candidateInfo.NextExtAuIndex = (Int64)candidateInfo.CandidateAuList[lookingAt + 1].uiAuIndex;
                candidateInfo.NextExtAuStartATC = (Int64)candidateInfo.CandidateAuList[lookingAt + 1].uiStartATC;

                for (int j = last; j > lookingAt; j--)
                    candidateInfo.CandidateAuList.RemoveAt(j);

                //新拡張子作成
                uint nExtLen;
                nExtLen = (uint)((candidateInfo.CandidateAuList[lookingAt].uiAuIndex
                    - nExtStartAuIndex + 1) * 32 * 192);

                //拡張子情報更新
                ssFileInfo.m_pExtList[m_nExtentIndex].ExtentLength = nExtLen;
                ssFileInfo.m_pExtList[m_nExtentIndex].ExtentSector = nExtLen / 2048;
                ssFileInfo.m_pExtList[m_nExtentIndex].LBN = m_nLBN;
                ssFileInfo.m_pExtList[m_nExtentIndex].ATCFirst = candidateInfo.CandidateAuList[0].uiStartATC;
                ssFileInfo.m_pExtList[m_nExtentIndex].ATCLast = candidateInfo.CandidateAuList[lookingAt].uiEndATC;

                //候補AU範囲および配置条件により拡張子1の情報を設定する
                SetExtentExtraInformation(ref candidateInfo, ref ssFileInfo);

                m_nLBN += (uint)ssFileInfo.m_pExtList[m_nExtentIndex].ExtentSector;

                return CALC_EXTENT_MADE_OK;
            }
            else
            {
                // No cut meets the rate target, so the candidate list is discarded and NG
                // returned.
                candidateInfo.Clear();
                return CALC_EXTENT_MADE_NG;
            }
        }

        //負けなかった場合Init処理
        m_nLBN -= ssFileInfo.m_pExtList[m_nExtentIndex].ExtentSector;

        // Without a rate target the longest cut is dropped and the previous candidate becomes the
        // end. The pending ATC limit first backs off to a candidate starting at or before it, but
        // never below index 2.
        int iPo;
        iPo = candidateInfo.GetCandidateAuListLastIndex();

        if (useATCforExt2)
        {
            useATCforExt2 = false;
            while (iPo >= 2 && candidateInfo.CandidateAuList[iPo].uiStartATC > useThisATCforEXT2)
            {
                iPo = iPo - 1;
            }
            if (iPo < 0)
            {
                candidateInfo.Clear();
                return CALC_EXTENT_MADE_NG;
            }
        }

        // The next extent starts right after the new last candidate. With candidates at AU 95, 127
        // and 159 starting from 0, the next start is 128 and the length 786,432 bytes.
        candidateInfo.NextExtAuIndex = (Int64)candidateInfo.CandidateAuList[iPo - 1].uiAuIndex + 1;
        candidateInfo.NextExtAuStartATC = (Int64)candidateInfo.CandidateAuList[iPo].uiStartATC;

        //条件に合うものが見つかった場合はそのまま削除処理をすると
        //その先まで削除されてしまうため、エラー防止のためにキー条件位置を再設定する
        int candidateAuListLastAsNumber = candidateInfo.CandidateAuList.Count - iPo;
        if (candidateAuListLastAsNumber > 1)
            candidateInfo.CandidateAuList.RemoveRange(iPo, candidateAuListLastAsNumber);
        else
            candidateInfo.CandidateAuList.RemoveAt(iPo);

        iPo = candidateInfo.GetCandidateAuListLastIndex();

        //拡張子情報更新
        uint lExtentLength;
        lExtentLength = (uint)((candidateInfo.CandidateAuList[iPo].uiAuIndex
            - nExtStartAuIndex + 1) * 32 * 192);

        // The extent is updated in place; flags and ATC range come from the new last candidate's
        // slice.
        CExtent compareExtent = ssFileInfo.m_pExtList[m_nExtentIndex];
        compareExtent.ExtentLength = lExtentLength;
        compareExtent.ExtentSector = lExtentLength / 2048;
        compareExtent.LBN = m_nLBN;
        compareExtent.IsLongJumpCandidate = candidateInfo.CandidateAuList[iPo].bLongJumpCandidate;
        compareExtent.IsLayerBreakCandidate = candidateInfo.CandidateAuList[iPo].bLayerBreakCandidate;
        compareExtent.ATCFirst = candidateInfo.CandidateAuList[iPo].uiStartATC;
        compareExtent.ATCLast = candidateInfo.CandidateAuList[iPo].uiEndATC;

        //候補AU範囲および配置条件により拡張子2の情報を設定する
        SetExtentExtraInformation(ref candidateInfo, ref ssFileInfo);

        m_nLBN += (uint)ssFileInfo.m_pExtList[m_nExtentIndex].ExtentSector;

        return CALC_EXTENT_MADE_OK;
    }

    //候補リストより拡張子1を設定する

    /** @fn MakeExtFromCandidateListNew
    @param candidateInfo
    @param nExtStartAuIndex
    @param imfDataAlignment
    @param ssFileInfo
    @param bExtComplete
    */
    public int MakeExtFromCandidateListNew(
            ref CFinalAuCandidateInfo candidateInfo,
            ref Int64 nExtStartAuIndex, IMFData_Alignment[] imfDataAlignment,
            ref CStereoScopicFileInfo ssFileInfo
            , ref bool bExtComplete)
    {
        //拡張子情報設定
        if(this.m_nExtentIndex == ssFileInfo.m_pExtList.Count - 1)
        {
            // An extent already at this index is the last in the list and is replaced, so its
            // sectors are returned first.
            m_nLBN -= ssFileInfo.m_pExtList[m_nExtentIndex].ExtentSector;
            ssFileInfo.m_pExtList.RemoveAt(m_nExtentIndex);
        }

        // Ownership and first AU are recorded here; the builders test ExtentIndex to decide
        // between reuse and rebuild.
        candidateInfo.ExtentIndex = m_nExtentIndex;
        candidateInfo.FirstAuIndex = (Int64)nExtStartAuIndex;
        candidateInfo.FirstAuStartATC = (Int64)imfDataAlignment[0].uiStartATC;
        candidateInfo.FirstAuEndATC = (Int64)imfDataAlignment[0].uiEndATC;

        //複数の拡張子から抜け出した場合の参考条件値を算出する
        int lastIndex = candidateInfo.GetCandidateAuListLastIndex();

        // If the last candidate is not the file's last data and the following row is loaded, the
        // next extent starts there. Otherwise the side is marked complete. With a start at 1000,
        // last AU 1095 and 3169 rows, the next start is 1096.
        if (candidateInfo.CandidateAuList[lastIndex].uiStartATC != ssFileInfo.m_imfAln.LastData.uiStartATC
            && ((UInt64)candidateInfo.CandidateAuList[lastIndex].uiAuIndex - (UInt64)nExtStartAuIndex + 1 < (UInt64)imfDataAlignment.Length))
        {
            candidateInfo.NextExtAuIndex = (Int64)candidateInfo.CandidateAuList[lastIndex].uiAuIndex + 1;
            candidateInfo.NextExtAuStartATC = (Int64) imfDataAlignment[(UInt64)(candidateInfo.NextExtAuIndex - nExtStartAuIndex)].uiStartATC;
        }
        else
        {
            candidateInfo.NextExtAuIndex = -1;
            candidateInfo.NextExtAuStartATC = -1;

            //ファイルの終わりに到達した場合
            bExtComplete = true;
        }
        //候補範囲から拡張子情報を作成する
        CExtent extentSize = new CExtent(m_nLayer, 0, 0, 0);
        // Length is rows times 6144; since 6144 is three sectors the division is exact, and 96
        // rows give 589,824 bytes in 288 sectors.
        uint extentSizeMore = (uint)((candidateInfo.CandidateAuList[lastIndex].uiAuIndex
            - (ulong)nExtStartAuIndex + 1) * 32 * 192);
        extentSize.ExtentLength = extentSizeMore;

        extentSize.ExtentSector = extentSize.ExtentLength / 2048;
        extentSize.LBN = m_nLBN;
        extentSize.IsLongJumpCandidate = candidateInfo.CandidateAuList[lastIndex].bLongJumpCandidate;
        extentSize.IsLayerBreakCandidate = candidateInfo.CandidateAuList[lastIndex].bLayerBreakCandidate;
        extentSize.ATCFirst = candidateInfo.CandidateAuList[lastIndex].uiStartATC;
        extentSize.ATCLast = candidateInfo.CandidateAuList[lastIndex].uiEndATC;
        // The new extent is appended, so the list must hold exactly m_nExtentIndex entries at this
        // point.
        ssFileInfo.m_pExtList.Add(extentSize);
        
        //候補AU範囲および配置条件により拡張子1の情報を設定する
        SetExtentExtraInformation(ref candidateInfo, ref ssFileInfo);

        //LBN加算
        m_nLBN += extentSize.ExtentSector;

        return CALC_EXTENT_MADE_OK;
    }

    /** @fn SetExtentExtraInformation
    候補リストより拡張子1を設定する
    @param candidateInfo
    @param ssFileInfo
    */
    void SetExtentExtraInformation(ref CFinalAuCandidateInfo candidateInfo, ref CStereoScopicFileInfo ssFileInfo)
    {
        // Keeps start-AU, duration and last-31 lists parallel to the extent list, replacing this
        // index's entry if it is the last one before appending.
        if (m_nExtentIndex == ssFileInfo.m_pExtStartAuIndex.Count - 1)
        {
            ssFileInfo.m_pExtStartAuIndex.RemoveAt(m_nExtentIndex);

            if (candidateInfo.ExtentType == 1 || candidateInfo.ExtentType == 2)
            {
                ssFileInfo.m_pExtDuration.RemoveAt(m_nExtentIndex);
            }

            if (candidateInfo.ExtentType == 2)
            {
                ssFileInfo.m_pExtLast31AuEndATC.RemoveAt(m_nExtentIndex);
            }
        }
        ssFileInfo.m_pExtStartAuIndex.Add(candidateInfo.FirstAuIndex);

        if ((candidateInfo.ExtentType == 1) || (candidateInfo.ExtentType == 2))
        {
            Int64 nDuration = 0;
            // Duration runs to the next extent's start ATC. At the file end it is the last end ATC
            // plus a ceiling term from the base or dependent RecRate, by ExtentType.
            if (candidateInfo.NextExtAuStartATC != -1)
            {
                nDuration = candidateInfo.NextExtAuStartATC - candidateInfo.FirstAuStartATC;
            }
            else
            {
                if (candidateInfo.ExtentType == 1)
                {
                    nDuration = (Int64)candidateInfo.CandidateAuList[candidateInfo.CandidateAuList.Count - 1].uiEndATC - candidateInfo.FirstAuStartATC + (Int64)System.Math.Ceiling(40608000000m / (decimal)(m_pBaseFile.m_pFile.RecRate * 8L));
                }
                else
                {
                    nDuration = (Int64)candidateInfo.CandidateAuList[candidateInfo.CandidateAuList.Count - 1].uiEndATC - candidateInfo.FirstAuStartATC + (Int64)System.Math.Ceiling(40608000000m / (decimal)(m_pDependentFile.m_pFile.RecRate * 8L));
                }
            }
            ssFileInfo.m_pExtDuration.Add(nDuration);
        }

        if (candidateInfo.ExtentType == 2)
        {
            // The ATC is taken at the AU 31 before the last one, but never before the first. Last
            // 1127 and first 1000 give AU 1096, read at SPN 35,072.
            Int64 nEndIndex = (Int64)candidateInfo.CandidateAuList[candidateInfo.GetCandidateAuListLastIndex()].uiAuIndex - 31;

            if (candidateInfo.FirstAuIndex > nEndIndex)
            {
                nEndIndex = candidateInfo.FirstAuIndex;
            }
            Int64 nEndATC = (Int64)m_pDependentFile.m_imfAln.GetEndATSBySPN(nEndIndex * 32);
            ssFileInfo.m_pExtLast31AuEndATC.Add(nEndATC);
        }
    }

	/** @fn StoreExtent
	 * @breaf 伸張情報を保存
	 */
		void StoreExtent()
		{
			// All three files are emptied before the lists are written, so a second call leaves no
			// duplicates.
			m_pSsifFile.m_pFile.RemoveAllExtent();

			//ベースファイルの拡張子をセット
			m_pBaseFile.m_pFile.RemoveAllExtent();

			//デペンデントファイルの拡張子をセット
			m_pDependentFile.m_pFile.RemoveAllExtent();

			// Running SPN per stream in 192-byte packets; a 589,824-byte extent advances it by
			// 3072.
			UInt32 SS_SPN = 0;
			UInt32 DEP_SPN = 0;

			//ssif_file,base_file,dependent_fileに伸張情報をセットする
			for (int i = 0; i < m_pBaseFile.m_pExtList.Count; i++)
			{
				//SS
				{
                    // The list's own objects are stamped with SPN and added directly, so the file
                    // and the list share them.
                    CExtent Ext = m_pDependentFile.m_pExtList[i];
					Ext.SPN = DEP_SPN;
					Ext.ExtSSOnly = false;
					m_pDependentFile.m_pFile.AddExtent(Ext);
				}

				{
					CExtent Ext = m_pBaseFile.m_pExtList[i];
					Ext.SPN = SS_SPN;
					Ext.ExtSSOnly = false;
					m_pBaseFile.m_pFile.AddExtent(Ext);
				}

				{
					// The SSIF file gets separate copies, dependent before base for each index,
					// carrying the SPN just set.
					CExtent dummyExt = m_pDependentFile.m_pExtList[i];
					CExtent Ext = new CExtent(dummyExt.Layer, dummyExt.LBN, dummyExt.ExtentLength, dummyExt.ExtentSector, dummyExt.ExtSSOnly, dummyExt.SPN);
					Ext.ATCFirst = dummyExt.ATCFirst;
					Ext.ATCLast = dummyExt.ATCLast;
					m_pSsifFile.m_pFile.AddExtent(Ext);
				}

				{
					CExtent dummyExt = m_pBaseFile.m_pExtList[i];
					CExtent Ext = new CExtent(dummyExt.Layer, dummyExt.LBN, dummyExt.ExtentLength, dummyExt.ExtentSector, dummyExt.ExtSSOnly, dummyExt.SPN);
					Ext.IsLongJumpCandidate = dummyExt.IsLongJumpCandidate;
					Ext.IsLayerBreakCandidate = dummyExt.IsLayerBreakCandidate;
					Ext.ATCFirst = dummyExt.ATCFirst;
					Ext.ATCLast = dummyExt.ATCLast;
					m_pSsifFile.m_pFile.AddExtent(Ext);
				}
                SS_SPN = SS_SPN + (m_pBaseFile.m_pExtList[i].ExtentLength / 192);
                DEP_SPN = DEP_SPN + (m_pDependentFile.m_pExtList[i].ExtentLength / 192);
            }
		}

		//伸張位置確保
		
		public UInt32 GetLastLBN()
		{

			// After Allocate, this is the first block past the last placed extent.
			return m_nLBN;
		}

		//レイヤー番号取得
		
		public byte GetLayerNo()
		{

			return m_nLayer;
		}

		/** @fn CreateLogFile
		@breaf 拡張子作成ログファイルを開く
		*/
		private bool CreateLogFile()
		{
			// The log name drops the first dot and adds ".log", so "00001.ssif" becomes
			// "00001ssif.log". It is written in Shift-JIS into the intermediate folder,
			// overwriting any earlier log.
			int nDotPos = m_pSsifFile.m_pFile.FileName.IndexOf(".");
			string strFileName = m_pSsifFile.m_pFile.FileName.Substring(0, nDotPos) 
								+ m_pSsifFile.m_pFile.FileName.Substring(nDotPos + 1);
			strFileName += ".log";
			string strPathName = System.IO.Path.Combine(m_pAlloc.FsIntermediateFolder, strFileName);

			m_pLogWriter = new StreamWriter(strPathName, false, System.Text.Encoding.GetEncoding("shift_jis"));
			return (true);
		}

		/** @fn CloseLogFile
		 * @breaf closes log file
		 */
		private bool CloseLogFile()
		{
			// Closing is idempotent; the writer is nulled after closing.
			if (m_pLogWriter != null)
			{ 
				m_pLogWriter.Close();
				m_pLogWriter = null;
			}
			return (true);
		}

		/** @fn MakeLogFile
		 * @breaf 作成した拡張子の情報をログに出力する
		 */
		private bool MakeLogFile()
		{
			// Runs right after the index is advanced, so it logs the pair just made. Numbers are
			// zero-padded, such as extent length to 7 digits and ATC to 10.
			int outputExtentIndex = m_nExtentIndex - 1;
			string strCondition;
			strCondition = MakeCondition5String(outputExtentIndex);

			DateTime cDateTime = DateTime.Now;

			m_pLogWriter.Write(cDateTime + " ");
			m_pLogWriter.Write("**Dep[" + outputExtentIndex.ToString("d4") + "]" + "(" +  strCondition + ") ");
			m_pLogWriter.Write("Size=" + m_pDependentFile.m_pExtList[outputExtentIndex].ExtentLength.ToString("d7") + "(" + m_pDependentFile.m_pExtStartAuIndex[outputExtentIndex].ToString("d8") + ") ");
			// The dependent start ATC comes from the candidate while it still belongs to that
			// pair, otherwise from m_nStartATC.
			if (m_pCandidateInfoDependent.ExtentIndex == outputExtentIndex)
			{
				m_pLogWriter.Write("AtcD=" + m_pDependentFile.m_pExtDuration[outputExtentIndex].ToString("d9") + "(" + m_pCandidateInfoDependent.FirstAuStartATC.ToString("d10") + ") ");
			}
			else
			{
				m_pLogWriter.Write("AtcD=" + m_pDependentFile.m_pExtDuration[outputExtentIndex].ToString("d9") + "(" + m_nStartATC.ToString("d10") + ") ");
			}

			m_pLogWriter.Write("**Base[" + outputExtentIndex.ToString("d4") + "]" + "(" + strCondition + ") ");
			m_pLogWriter.Write("Size=" + m_pBaseFile.m_pExtList[outputExtentIndex].ExtentLength.ToString("d7") + "(" + m_pBaseFile.m_pExtStartAuIndex[outputExtentIndex].ToString("d8") + ") ");
			m_pLogWriter.Write("AtcD=" + m_pBaseFile.m_pExtDuration[outputExtentIndex].ToString("d9") + "(" + m_pCandidateInfoBase.FirstAuStartATC.ToString("d10") + ") ");

			m_pLogWriter.Write(" LJ=" + (m_pBaseFile.m_pExtList[outputExtentIndex].IsLongJumpCandidate ? "true" : "false"));
			m_pLogWriter.Write(" LB=" + (m_pBaseFile.m_pExtList[outputExtentIndex].IsLayerBreakCandidate ? "true" : "false"));

			m_pLogWriter.Write("\r\n");
			m_pLogWriter.Flush();

			return (true);
		}

		/** @fn OutPutGiveUpReason
		 * @breaf 拡張子を作れなかった理由をログに出力する
		 */
		private bool OutPutGiveUpReason()
		{
			// Writes the saved reasons of whichever side got further; a tie favours Ext1.
			if (m_nExt1ProgressIndex >= m_nExt2ProgressIndex)
			{
				for (int i = 0; i < m_pExt1NgDetailProgressForLog.Count; i++)
				{
					m_pLogWriter.WriteLine(m_pExt1NgDetailProgressForLog[i].ToString());
				}
			}
			else
			{
				for (int i = 0; i < m_pExt2NgDetailProgressForLog.Count; i++)
				{
					m_pLogWriter.WriteLine(m_pExt2NgDetailProgressForLog[i].ToString());
				}
			}

			m_pLogWriter.Flush();
			return (true);
		}

		/** @fn MakeCondition5String
		 * @breaf returns string appreciated by each cond
		 */
		private string MakeCondition5String(int nOutputExtIndex)
		{
			string strCondition5 = null;

            // Labels the limit in force: Cond5-A when the plain limits are nonzero, otherwise C
            // for index 0 with 5C and B for later indexes with 5B. Any other case gives D.
            if (this.m_nExt1MaxAUCount == 0)
            {
                if (nOutputExtIndex == 0 && m_bIsSeamless5C == true)
                {
                    strCondition5 = "Cond5-C";
                }
                else if (nOutputExtIndex != 0 && m_bIsSeamless5B == true)
                {
                    strCondition5 = "Cond5-B";
                }
                else
                {
                    strCondition5 = "Cond5-D";
                }
            }
            else
            {
                strCondition5 = "Cond5-A";
            }
            return strCondition5;
		}

        /** @fn MakeMiddleFile
        true making middle file(ExtentStartPoint.ifo is made)
        */
        //cpi出力
        bool MakeMiddleFile()
        {
            // Base info is written first and dependent info only if that worked. Each failure
            // records the handler's own error and then a generic message.
            bool bMakeBase = false;
            bool bMakeDependent = false;

            CExtentStartPointInfo Handler_Base = null;
            CExtentStartPointInfo Handler_Dependent = null;
            string path = this.m_pBaseFile.m_pFile.ImfFolder;
            Handler_Base = new CExtentStartPointInfo(path, this.m_pBaseFile.m_pFile);
            bMakeBase = Handler_Base.MakeInfo();

            if (bMakeBase)
            {
                path = this.m_pDependentFile.m_pFile.ImfFolder;
                Handler_Dependent = new CExtentStartPointInfo(path, this.m_pDependentFile.m_pFile);
                bMakeDependent = Handler_Dependent.MakeInfo();
            }

            if (!bMakeBase)
            {
                this.m_pError.SetErrorList(Handler_Base.CmnErrCode, this, Handler_Base.ErrorStr);
                string strErr = string.Format("Can't make 'ExtentStartPoint.ifo'. - {0}", this.m_pBaseFile.m_pFile.FileName);
                this.m_pError.SetErrorList(MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
            }

            if (bMakeBase && !bMakeDependent)
            {
                m_pError.SetErrorList(Handler_Dependent.CmnErrCode, this,
                    Handler_Dependent.ErrorStr);
                string strErr = string.Format("Can't make 'ExtentStartPoint.ifo'. - {0}",
                    m_pDependentFile.m_pFile.FileName);
                m_pError.SetErrorList(MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
            }

            // True only when both files' ExtentStartPoint info was written.
            if (!bMakeBase || !bMakeDependent)
                return false;
            return true;
        }

        //最終表示単位のSPNを設定する
        bool SetLastPresentationUintInfo(CStereoScopicFileInfo pFile)
        {
            string strErr;

            // Without an IMF folder the CPI list cannot be read, so the error names /CPI/cpi.list.
            if (pFile.m_pFile.ImfFolder == null)
            {
                strErr = string.Format("Can't open the Intermediatefile(/CPI/cpi.list). Filename={0}, File_Id={1}."
                        , pFile.m_pFile.FileName
                        , pFile.m_pFile.FileId);
                m_pError.SetErrorList(MuxCommon.MuxStatusCode.FS_ERR, this, strErr);
                return false;
            }

            List<string> cpiList;
            cpiList = new List<string>();

            GetCpiList(pFile, ref cpiList);

            // The end time is halved and kept to 31 bits before lookup; 180,000 becomes 90,000.
            UInt32 endPts = (UInt32)(pFile.m_pFile.PresentationEndTime >> 1 & 0x7FFFFFFF);
            UInt32 lastAuSpn = PtsToSpn(pFile, endPts, cpiList);
            pFile.m_nLPUSPN = lastAuSpn;
            // SPN rounded up to 32-packet rows: SPN 100 gives AU index 4.
            pFile.m_nLPUAUIndex = (lastAuSpn + 31) / 32;
            return true;
        }

        void GetCpiList(
            CStereoScopicFileInfo pFile,
            ref List<string> pCpiList
            )
        {
            // Gathers the CPI file name from each line of the CPI list.
            CIMF_cpilist cpilist = new CIMF_cpilist(pFile.m_pFile.ImfFolder, (byte)0);
            IMFData_CPIList cpiData = default(IMFData_CPIList);
            while (cpilist.ReadLine(ref cpiData))
            {
                pCpiList.Add(cpiData.pCPIFileName);
            }
        }

        UInt32 PtsToSpn(
            CStereoScopicFileInfo pFile,
            UInt32 nPTS,
            List<string> pCpiList
            )
        {
            string cpiList;
            UInt32 lastAuSpn = 0;
            UInt32 spn;

            // Keeps the largest SPN found across all CPI files, or 0 when the list is empty.
            for (int i = 0; i < pCpiList.Count; i++)
            {
                cpiList = pCpiList[i];
                spn = GetSpn(pFile, cpiList, nPTS);

                if (spn > lastAuSpn)
                {
                    lastAuSpn = spn;
                }
            }

            return lastAuSpn;

        }


        UInt32 GetSpn(
            CStereoScopicFileInfo pFile,
            string pCpiName,
            UInt32 nPTS)
        {
            UInt32 spn = 0;
            UInt32 foundPts = 0;
            UInt32 lastAuSpn = 0;
            IMFData_CPI Data = default(IMFData_CPI);

            // Type-255 records are compared against the file's end PTS rather than their own PTS.
            UInt32 endPts = (UInt32)(pFile.m_pFile.PresentationEndTime >> 1) & (UInt32)0x7FFFFFFF;

            CIMF_cpi cpiHandler = new CIMF_cpi(pFile.m_pFile.ImfFolder, (byte)0);
            // An unopenable CPI file contributes 0, which PtsToSpn's maximum then ignores.
            if (!cpiHandler.Open((byte)0, pCpiName))
            {
                return 0;
            }

            lastAuSpn = 0;
            spn = 0;
            while (cpiHandler.ReadRecord(ref Data))
            {
                // Scanning stops at the first record reaching the target PTS and yields the end
                // SPN of the record before it. With end SPNs 50 and 120 at PTS 1000 and 2000,
                // target 1500 gives 50.
                foundPts = (UInt32)((Data.uiPTS) >> 1) & (UInt32)0x7FFFFFFF;
                if (Data.byType != 255 && nPTS <= foundPts ||
                    Data.byType == 255 && nPTS <= endPts)
                {
                    spn = lastAuSpn;
                    break;
                }
                lastAuSpn = Data.uiEndSPN;

            }

            cpiHandler.Close();

            //見つからなかった場合は最後のSPNを使う
            if (spn == 0)
                spn = lastAuSpn;

            // When no record matched, or the match was the first record, the spn is 0 and the last
            // record's end SPN is returned.
            return spn;
        }
    }
}

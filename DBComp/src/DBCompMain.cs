/*
 * Collects, from playlist data passed in through the setters, the mark PTS values recorded per
 * clip and the distinct clips each playlist uses, then runs CwdxParse.ParseXML on a worker thread
 * started by Create. The worker receives this component, its delegates, the stored XML path,
 * output path, ID array and a fresh CNotice. The thread reference, m_bPause, m_bAnalyzeXmlFlag and
 * m_pNotice are shared between the caller and the worker; GetProgress reads them to report the
 * state. The setters refuse to run while the worker is alive or after a successful parse, so they
 * must be called before Create.
 */
using DBComp.dBparse;
using MuxBase;
using MuxCommon;
using System;
using System.Collections;
using System.Threading;

namespace DBComp
{
    /// <summary>
    /// Cancellation flag shared between the controlling thread and the parser; Abort only sets it,
    /// nothing in this class clears it, and Create makes a new instance for each run so an old
    /// cancel does not carry over.
    /// </summary>
    public class CNotice
    {
        private bool m_isAbort;

        public CNotice()
        {
            m_isAbort = false;
        }

#pragma warning disable 0109
        public virtual bool IsAborted()
#pragma warning restore 0109
        {
            return m_isAbort;
        }

        public virtual void Abort()
        {
            m_isAbort = true;
        }
    }

    // ClipInfoファイルに関連するクラス
    public class CalClip
    {
        /// <summary>
        /// The three counters start at zero and nothing here changes them after construction.
        /// </summary>
        public string ClipName;
        public uint FineTables;
        public uint CoarseTables;
        public uint FileSize;

        public CalClip(string clipName)
        {
            ClipName = clipName;
            FineTables = 0;
            CoarseTables = 0;
            FileSize = 0;
        }
    }

    // ClipInfoファイルに関連するクラス
    public class CalPlayList
    {
        public string PlayListName;
        /// <summary>
        /// Holds each clip name once, in the order it was first met while walking the playlist.
        /// </summary>
        public CalClip[] ClipInPL;
    }

    //プレイリスト中で使用されているクリップ(D.5.3.1.4.2 play_count について)
    internal class PlayListUseClip
    {
        /// <summary>
        /// Holds CalClip objects whose ClipName values are kept distinct by AddClip.
        /// </summary>
        private ArrayList list;

        public PlayListUseClip()
        {
            this.list = new ArrayList();
        }

        //CalClipの作成、追加
        public void AddClip(string clipName)
        {
            // A linear scan with ordinal, case-sensitive string equality; adding "00001", "00002",
            // "00001" leaves two entries in that order, so each add costs O(n).
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                if (System.String.Equals((list[i] as CalClip).ClipName, clipName))
                {
                    return;
                }
            }

            CalClip clip = new CalClip(clipName);
            list.Add(clip);
        }

        public CalClip[] CreateList()
        {
            // Copies into a typed CalClip[]; an instance with no clips added yields an empty
            // array, not null.
            return this.list.ToArray(typeof(CalClip)) as CalClip[];
        }
    }

    //クリップで使用するマーク位置(PTS)の保管
    public class ClipHashtable
    {
        /// <summary>
        /// Maps a clip name to an ArrayList of boxed UInt32 PTS values.
        /// </summary>
        private System.Collections.Hashtable table;

        public ClipHashtable()
        {
            table = new System.Collections.Hashtable();
        }

        public UInt32[] GetMarkList(string clipName)
        {
            // A clip that never received a mark returns null, not an empty array, so callers must
            // test for null.
            System.Collections.ArrayList list = this.table[clipName] as System.Collections.ArrayList;
            if (list == null)
            {
                return null;
            }

            // Values come back in insertion order; nothing here sorts them.
            return list.ToArray(typeof(UInt32)) as UInt32[];
        }

        /// <summary>
        /// Records a mark PTS for a clip; the same PTS is kept once.
        /// </summary>
        public void AddClipPTS(string clipName, UInt32 pts)
        {
            // The Hashtable indexer returns null for an unknown key, so the first PTS for a clip
            // creates and stores its list.
            System.Collections.ArrayList list = this.table[clipName] as System.Collections.ArrayList;
            if (list == null)
            {
                list = new System.Collections.ArrayList();
                this.table[clipName] = list;
            }
            // Contains compares boxed values with Equals, so two equal UInt32 values match even
            // though they are separate boxes.
            if (!list.Contains(pts))
            {
                list.Add(pts);
            }
        }
    }

    // 制作物作成クラス
    public class CDBComp : CMuxBase, IMuxComp
    {
        // クラス定義
        private bool m_bPause;

        // プロジェクト編集クラスライブラリそのものの格納
        public System.Collections.ArrayList m_ArraySTime0ClipName;
        public CalPlayList[] m_EpMapPlayLists;
        public ClipHashtable m_MarkLists;
        public MuxBase.DbInformation_SeenFromClip[] m_Clip;
        private int[] m_ID;
        private CNotice m_pNotice;
        private string m_AuiPathName;
        private string m_OutputPathName;
        private string m_XmlFileName;
        private Thread m_pProcThread;

        private bool m_bAnalyzeXmlFlag;

        /// <summary>
        /// Only clears the playlist array; Initialize must still run to create
        /// m_ArraySTime0ClipName and reset the thread state.
        /// </summary>
        public CDBComp(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pED, pWD)
        {
            m_EpMapPlayLists = null;
        }

        // 初期化
#pragma warning disable 0109
        public bool Initialize()
#pragma warning restore 0109
        {
            try
            {
                m_pProcThread = null;
                m_AuiPathName = null;
                m_OutputPathName = null;
                m_bPause = false;
                m_bAnalyzeXmlFlag = false;
                m_ArraySTime0ClipName = new System.Collections.ArrayList();
            }
            catch (System.Exception e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }

            return true;
        }

        // 映像集ファイル作成しスレッド開始
        public void ProcThreadMain()
        {
            // Runs on the worker thread started by Create.
            CwdxParse par = new CwdxParse(this, this.ErrDelegate, this.WngDelegate);

            try
            {
                // Only a true result marks success; a false result or a caught exception leaves
                // the flag false, which GetProgress then reports as an error or an abort.
                if (par.ParseXML(m_XmlFileName, m_OutputPathName, m_ID, m_pNotice))
                {
                    m_bAnalyzeXmlFlag = true;
                }
            }
            catch (MuxBase.MuxApplicationException e)
            {
                SetErrorInfo(e);
            }
        }

        // 中止
#pragma warning disable 0109
        public bool Cancel()
#pragma warning restore 0109
        {
            try
            {
                Thread thread = m_pProcThread;
                if (thread != null)
                {
                    // A suspended thread cannot act on the notice, so it is resumed before the
                    // flag is set.
                    if (m_bPause)
                    {
                        thread.Resume();
                        m_bPause = false;
                    }

                    CNotice pNotice = m_pNotice;
                    if (pNotice != null)
                    {
                        // Cancel neither stops nor waits for the thread; it only raises the flag,
                        // and it returns true even when no thread exists.
                        pNotice.Abort();
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }
        }

        // Mplsクラスへのセッター
        // ret True:成功 False:失敗
#pragma warning disable 0109
        public bool SetMoviePlayLists(ref MuxBase.MPLSInfo[] MPLSInfo)
#pragma warning restore 0109
        {
            try
            {
                Thread thread = m_pProcThread;
                if ((thread != null) && thread.IsAlive)
                {
                    // Refuses while the worker runs; the next check refuses after a successful
                    // parse until Create or Clean resets the flag.
                    this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_INVALID_API_CALLORDER, "XML is analyzed, and generated.");
                    return false;
                }
                if (m_bAnalyzeXmlFlag)
                {
                    this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_INVALID_API_CALLORDER, "XML is analyzed, and generation ends.");
                    return false;
                }

                // Marks and clip lists are rebuilt from scratch on each call, so data from an
                // earlier call is discarded.
                m_MarkLists = new ClipHashtable();
                m_EpMapPlayLists = new CalPlayList[MPLSInfo.Length];
                for (int n = 0; n < MPLSInfo.Length; n++)
                {
                    MuxBase.MPLSInfo mpls = MPLSInfo[n];

                    // マーク収集
                    PlayListInfo pl = mpls.PlayList;
                    MuxBase.PL_MarkInfo[] marklist = mpls.PlayListMark;
                    for (int j = 0; j < marklist.Length; j++)
                    {
                        MuxBase.PL_MarkInfo mark = marklist[j];

                        //1. ref_to_PlayItem_id
                        int id = mark.ref_to_PlayItem_id;
                        // An out-of-range ref_to_PlayItem_id throws IndexOutOfRangeException,
                        // which the general catch turns into MUX_UNKNOWN_ERROR.
                        PlayItemInfo item = pl.PlayItems[id];

                        //2. mark_time_stamp
                        this.m_MarkLists.AddClipPTS(item.ClipInfoFileName, mark.mark_time_stamp);
                        // Each angle clip gets the same PTS as the main clip: a mark at 45000 on
                        // an item for "00001" with angles "00002" and "00003" adds 45000 to all
                        // three clips.
                        if (item.multiAngleEntry != null)
                        {
                            MultiAngleEntry p = item.multiAngleEntry;
                            for (int i = 0; i < p.AngleClipInfoFileNames.Length; i++)
                            {
                                string clipname;
                                clipname = p.AngleClipInfoFileNames[i];
                                this.m_MarkLists.AddClipPTS(clipname, mark.mark_time_stamp);
                            }
                        }
                    }

                    //クリップ収集
                    this.m_EpMapPlayLists[n] = this.CreatePlayListUseClip(MPLSInfo[n]);
                }

                return true;
            }
            catch (MuxBase.MuxApplicationException e)
            {
                // Lets errors raised through ThrowMuxErr above reach the caller as they are,
                // instead of being rewrapped as MUX_UNKNOWN_ERROR by the next catch.
                throw e;
            }
            catch (System.Exception e)
            {
                this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }
        }

        // ClipInfosクラスへのセッター
        // ret True:成功 False:失敗
        public bool SetDbInformation_SeenFromClip(ref MuxBase.DbInformation_SeenFromClip[] DbInformation_SeenFromClip)
        {
            try
            {
                Thread thread = m_pProcThread;
                if ((thread != null) && (thread.IsAlive))
                {
                    this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_INVALID_API_CALLORDER, "XML is analyzed, and generated.");
                    return false;
                }
                if (m_bAnalyzeXmlFlag)
                {
                    this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_INVALID_API_CALLORDER, "XML is analyzed, and generation ends.");
                    return false;
                }

                // Stores a reference to the caller's array, so later changes the caller makes to
                // its elements are visible here.
                this.m_Clip = DbInformation_SeenFromClip;
                return true;
            }
            catch (MuxBase.MuxApplicationException e)
            {
                throw e;
            }
            catch (System.Exception e)
            {
                this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }
        }

        // バッファに確保した情報を消す
        // ret True:成功 False:失敗
#pragma warning disable 0109
        public bool Clean()
#pragma warning restore 0109
        {
            // メンバのDelete
            m_pProcThread = null;
            // Clean neither stops nor waits for a running thread; it only drops the reference. The
            // playlist, mark and clip data, the XML path, the IDs and the notice are left as they
            // are.
            m_AuiPathName = null;
            m_OutputPathName = null;
            m_bPause = false;
            m_bAnalyzeXmlFlag = false;

            return true;
        }

        // 一時中止
#pragma warning disable 0109
        public bool Pause()
#pragma warning restore 0109
        {
            try
            {
                Thread thread = m_pProcThread;
                // m_bPause records whether this class suspended the thread, so a second Pause call
                // does not suspend it again.
                if ((thread != null) && (thread.IsAlive) && (m_bPause == false))
                {
                    m_pProcThread.Suspend();
                    m_bPause = true;
                }

                return true;
            }
            catch (System.Exception e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }
        }

        // 再開
        public bool Resume()
        {
            try
            {
                Thread thread = m_pProcThread;
                // Acts only when this class paused the thread; otherwise it returns true without
                // doing anything.
                if ((thread != null) && (thread.IsAlive) && m_bPause)
                {
                    m_pProcThread.Resume();
                    m_bPause = false;
                }
            }
            catch (System.Threading.ThreadStateException e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }
            catch (System.Security.SecurityException e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }
            catch (System.Exception e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }

            return true;
        }

        // スレッド破棄&リソース開放
        public bool Termination(int millisecondsTimeout)
        {
            try
            {
                Thread thread = m_pProcThread;
                if ((thread != null) && (thread.IsAlive))
                {
                    // The thread is resumed first; a suspended thread would use up the whole Join
                    // timeout and then be aborted without having run.
                    if (m_bPause)
                    {
                        m_pProcThread.Resume();
                        m_bPause = false;
                    }

                    // Join waits up to millisecondsTimeout ms (Timeout.Infinite waits without
                    // limit); if the thread has not finished by then, it is aborted.
                    if (m_pProcThread.Join(millisecondsTimeout) == false)
                    {
                        m_pProcThread.Abort();
                    }
                    // The reference is cleared only when the thread was still alive; the reference
                    // to a thread that already finished is kept.
                    m_pProcThread = null;
                }
            }
            catch (System.Exception e)
            {
                this.SetErrorInfo(MuxCommon.MuxStatusCode.MUX_UNKNOWN_ERROR, e.Message);
                return false;
            }

            return true;
        }

        // XMLを解析して映像集ファイルを作成するスレッドを開始
        // ret True:成功 False:失敗
        public bool Create(string xmlFileName, string outputPathName, int[] id)
        {
            // Only a running thread blocks a new start; a finished run, whether it succeeded or
            // failed, can be restarted, and the success flag is reset below.
            Thread thread = m_pProcThread;
            if ((thread != null) && thread.IsAlive)
            {
                this.ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_INVALID_API_CALLORDER, "XML is analyzed, and generated.");
                return false;
            }
            m_XmlFileName = xmlFileName;
            m_OutputPathName = outputPathName;
            m_ID = id;
            m_pNotice = new CNotice();
            m_bAnalyzeXmlFlag = false;
            // A new Thread is a foreground thread by default, so the process does not exit until
            // this parse finishes or is aborted.
            m_pProcThread = new Thread(new ThreadStart(this.ProcThreadMain));
            m_pProcThread.Name = "DB Create Thread";
            m_pProcThread.Start();
            return true;
        }

        // 進捗状況取得
        public ProgressRetCode GetProgress(out StatusInfo ExecuteStatusInfo)
        {
            // The checks run in priority order: a running thread reports EXECUTE and leaves
            // Percentage at its default, success reports DONE at 100, and anything else reports an
            // error with -1.
            ExecuteStatusInfo = new StatusInfo();
            ExecuteStatusInfo.FileName = m_OutputPathName;
            Thread thread = m_pProcThread;
            if ((thread != null) && thread.IsAlive)
            {
                ExecuteStatusInfo.StatusNum = MuxCommon.MuxStatusCode.MUX_SN_S_PROC_DB;
                return ProgressRetCode.PRC_EXECUTE;
            }
            if (m_bAnalyzeXmlFlag)
            {
                ExecuteStatusInfo.StatusNum = MuxCommon.MuxStatusCode.MUX_SN_S_DONE_DB;
                ExecuteStatusInfo.Percentage = 100;
                return ProgressRetCode.PRC_DONE;
            }
            // Reports ABORTED only when the current notice was aborted; when Create was never
            // called, m_pNotice is null and the result is E_DB_START.
            ExecuteStatusInfo.StatusNum = (m_pNotice != null && m_pNotice.IsAborted()) ? MuxCommon.MuxStatusCode.MUX_SN_E_ABORTED : MuxCommon.MuxStatusCode.MUX_SN_E_DB_START;
            ExecuteStatusInfo.Percentage = -1;
            return ProgressRetCode.PRC_ERROR;
        }

        public string GetMinorVersion()
        {
            // Returns the four-part assembly version of the assembly that contains CDBComp.
            return typeof(CDBComp).Assembly.GetName().Version.ToString();
        }

        //クリップで使用したPlayListの収集
        private CalPlayList CreatePlayListUseClip(MuxBase.MPLSInfo mpls)
        {
            var use = new PlayListUseClip();

            var pl = mpls.PlayList;

            // Main play items come first, each followed by its angle clips, then the sub-path
            // clips; duplicates collapse to their first place. Items using clips A and B, with B
            // having angle C, give A, B, C; a qualifying sub-path item using A with multi-clip D
            // then adds only D.
            for (int i = 0; i < pl.PlayItems.Length; i++)
            {
                var playItem = pl.PlayItems[i];
                use.AddClip(playItem.ClipInfoFileName);

                // 1.2.1.2.2.2 multi_clip_entriesの場合
                var multi = playItem.multiAngleEntry;
                if (multi != null)
                {
                    for (int j = 0; j < multi.AngleClipInfoFileNames.Length; j++)
                    {
                        use.AddClip(multi.AngleClipInfoFileNames[j]);
                    }
                }
            }

            // SubPaths may be null and is checked; PlayItems is used without a null check.
            MuxBase.SubPathInfo[] paths = pl.SubPaths;
            if (paths != null)
            {
                int length = paths.Length;
                for (int i = 0; i < length; i++)
                {
                    MuxBase.SubPathInfo path = pl.SubPaths[i];
                    // Only sub-paths whose SubPathType equals 2 contribute clips; any other type
                    // is skipped.
                    if (path.SubPathType == 2)
                    {
                        int item_length = path.SubPlayItems.Length;
                        for (int j = 0; j < item_length; j++)
                        {
                            MuxBase.SubPlayItemInfo item = path.SubPlayItems[j];
                            use.AddClip(item.ClipInfoFileName);

                            string[] m = item.MultiClipInfoFileNames;
                            if (m != null)
                            {
                                int m_length = m.Length;
                                for (int k = 0; k < m_length; k++)
                                {
                                    use.AddClip(item.MultiClipInfoFileNames[k]);
                                }
                            }
                        }
                    }
                }
            }

            // CalPlayListの作成
            var playList = new CalPlayList();
            // The playlist name is taken from the MPLS FileName as it is, and the clip array is
            // built after all adds so it reflects the full walk.
            playList.PlayListName = mpls.FileName;
            playList.ClipInPL = use.CreateList();

            return playList;
        }
    }
}

/*
 * Wraps a CCtrl_Main mux controller behind the ISfWBDMux COM interface and turns its internal
 * status messages into public SfBdMuxStatusEvent values. Initialize creates the controller and the
 * event queue and records how events are to be reported. Start translates the caller's event bit
 * mask, starts the controller with CallBackProc as its callback, and then blocks, polling every
 * 500 ms until the shared done flag is raised. CallBackProc is invoked by the controller for each
 * message; it maps the message type and status code to the public enums, raises the done flag on
 * completion or error, and then either forwards the event to the client callback or appends it to
 * a locked queue. In pull mode the client drains that queue through HasMoreEvents and
 * GetNextEvent.
 */
using System;
using CalsaVel.RaldaVo.SfBdMuxCom.Ctrl;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.SfBdMuxCom
{
    public class CSfBdMux : ISfWBDMux
    {
        //======================
        // private constants
        //======================
        private const int TRUE = 1;
        private const int FALSE = 0;
        /// <summary>
        /// Imports the winmm millisecond timer; CallBackProc reads it only when running on an
        /// NT-family platform.
        /// </summary>
        [DllImport("winmm.dll")]

        static private extern long timeGetTime();

        //======================
        // private variables
        //======================
        private CCtrl_Main m_Controller;
        private Mutex m_Sync;
        /// <summary>
        /// Non-generic queue of CSfBdMuxStatusMsgItem that CallBackProc fills in pull mode and
        /// HasMoreEvents and GetNextEvent read, every access under a lock on its SyncRoot. It is
        /// null until Initialize runs, so those readers throw if they are called first.
        /// </summary>
        private Queue m_queueStatusItems;
        /// <summary>
        /// Shared completion flag holding FALSE or TRUE: Start clears it, CallBackProc raises it on
        /// a done or error event, and Start's loop and IsMuxingDone read it, all through
        /// Interlocked.
        /// </summary>
        private int m_fMuxingDone;

        //======================
        // internal parameters
        //======================
        private SfBdMuxReportMode m_eReportMode;
        /// <summary>
        /// Client callback, used only in CALLBACK mode; when it is null, events in that mode are
        /// dropped.
        /// </summary>
        private ISfWBDMuxCallBack m_pifCB;
        //==================================================
        // Constructor,Destructor
        //==================================================
        public CSfBdMux()
        {
            m_Controller = null;
            m_Sync		= null;
            m_queueStatusItems = null;
            m_fMuxingDone		= FALSE;
            m_eReportMode = SfBdMuxReportMode.SFBDMUX_REPORTMODE_PULL;
            m_pifCB = null;
        }

        //==================================================
        //　ISfWBDMux
        //==================================================
        // Initalize
        //　　・実施できることは実施するが、エラーハンドリングなしで…
        //==================================================
        public int Initialize(SfBdMuxReportMode eReportMode, ISfWBDMuxCallBack pifCB)
        {
            m_Controller = new CCtrl_Main();
            m_Sync = new Mutex();
            m_queueStatusItems = new Queue();
            m_fMuxingDone = FALSE;
            m_eReportMode = eReportMode;
            m_pifCB = pifCB;

            return (int)SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
        }

        //==================================================
        //　Start
        //    ・マルチプレックス
        //==================================================
        public int Start(String FileName, UInt32 EventFlags)
        {
            try
            {
                // Clears the flag left by a previous run; without this, a second Start would leave
                // its loop after the first poll.
                Interlocked.Exchange(ref m_fMuxingDone, FALSE);

                CallBackFunc cbProc = new CallBackFunc(CallBackProc);

                // Each public SfBdMuxEvent bit that is set adds the matching internal MuxEvent
                // flag. For example, EventFlags 0x0101 sets SFBDMUX_S_FILE_PERC_TS and
                // SFBDMUX_S_DONE_MUX, giving MUX_EL_TS_FILE_PERC | MUX_EL_ALL_DONE; bits outside
                // the eleven defined ones are ignored.
                MuxEvent muxEvents
                    = ((IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_FILE_PERC_TS) ? (MuxEvent.MUX_EL_TS_FILE_PERC) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_FILE_PERC_FS) ? (MuxEvent.MUX_EL_FS_FILE_PERC) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_FILE_DONE_DB) ? (MuxEvent.MUX_EL_DB_FILE_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_PROC_DONE_TS) ? (MuxEvent.MUX_EL_TS_PROC_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_PROC_DONE_FS) ? (MuxEvent.MUX_EL_FS_PROC_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_DONE_MUX) ? (MuxEvent.MUX_EL_ALL_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_W_MUX) ? (MuxEvent.MUX_TYPE_WARNING) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_FILE_DONE_TS) ? (MuxEvent.MUX_EL_TS_FILE_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_FILE_DONE_FS) ? (MuxEvent.MUX_EL_FS_FILE_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_S_PROC_DONE_DB) ? (MuxEvent.MUX_EL_DB_PROC_DONE) : 0)
                    | (IsEventSet(EventFlags, SfBdMuxEvent.SFBDMUX_E_MUX) ? (MuxEvent.MUX_TYPE_ERROR) : 0)
                    );
                    
                // Hands the controller the callback delegate; every status message, including the
                // one that ends the loop below, comes back through CallBackProc.
                MuxCommon.MuxStatusCode startStatus = m_Controller.Start(FileName, cbProc, muxEvents);

                // Loop until muxing is completed
                StatusMsg status = new StatusMsg();
                // Polls the controller every 500 ms. The loop ends only when IsMuxingDone sees the
                // flag raised by CallBackProc, so a run that never reports SFBDMUX_SN_S_DONE or an
                // error-type event keeps this call blocked.
                do
                {
                    this.m_Controller.GetStatus(ref status);
                    Thread.Sleep(500);
                } while (!this.IsMuxingDone());
            }
            catch (Exception ex)
            {
                // Prints the message to the console; the exception is not rethrown.
                Console.WriteLine("exception occurred {0}.", ex.Message);
                return (int)SfBdMuxStatusCode.SFBDMUX_SN_E_EXCEPTION;
            }

            return (int)SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
        }
        //==================================================
        //　Cancel
        //    ・キャンセル
        //==================================================
        public int Cancel()
        {
            if (null != this.m_Controller)
            {
                m_Controller.Cancel();
            }
            return (int)SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
        }

        //==================================================
        // Pause
        // -　一時停止
        //==================================================
        public int Pause()
        {
            if (null != this.m_Controller)
            {
                m_Controller.Pause();
            }
            return (int)SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
        }

        //==================================================
        // Resume
        // －再開
        //==================================================
        public int Resume()
        {
            if (null != this.m_Controller)
            {
                m_Controller.Resume();
            }
            return (int)SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
        }
        //==================================================
        // IsMuxingDone
        //==================================================
        public bool IsMuxingDone()
        {
            int fTransDone = FALSE;
            fTransDone = Interlocked.Add(ref m_fMuxingDone, 0);

            return (fTransDone == TRUE);
        }
        //==================================================
        // HasMoreEvents
        //==================================================
        public bool HasMoreEvents()
        {

            bool hasEvents = false;

            lock (m_queueStatusItems.SyncRoot)
            {
                hasEvents = (0 < m_queueStatusItems.Count);
            }

            return hasEvents;
        }
        //==================================================
        // GetNextEvent
        //==================================================
        public SfBdMuxStatusEvent GetNextEvent()
        {
            SfBdMuxStatusEvent SfStatusEvent = new SfBdMuxStatusEvent();

            try
            {
                lock (m_queueStatusItems.SyncRoot)
                {
                    CSfBdMuxStatusMsgItem pItem = (CSfBdMuxStatusMsgItem)m_queueStatusItems.Dequeue();
                    SfStatusEvent = pItem.status;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return SfStatusEvent;
        }
        //==================================================
        // UnInitialize
        //==================================================
        public int UnInitialize()
        {

            return (int)SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
        }

        //==========================
        //　CallBackProc
        //
        //
        //==========================
        private int CallBackProc(StatusMsg StsMsg)
        {
            try
            {
                long l = 0;
                
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    l = timeGetTime();
                }

                CSfBdMuxStatusMsgItem pItem = new CSfBdMuxStatusMsgItem();

                // Unrecognised internal types map to ERROR, which makes the check below mark the
                // event done and end Start's loop.
                pItem.status.eType = GetExternalMsgTypeFromInternalMsgType(StsMsg.MsgType);
                pItem.status.eStatusNum = GetExternalStatusCodeFromInternalStatusCode(StsMsg.StatusNum);
                // The summary string depends only on the mapped status code; the details and the
                // file name come straight from the controller message.
                pItem.status.strMsgStr = GetEventStringFromEventStatusCode(pItem.status.eStatusNum);
                pItem.status.strDetails = StsMsg.pMsgStr;
                pItem.status.strFileName = StsMsg.pFileName;
                pItem.status.dPerc = StsMsg.Perc;
                pItem.status.fDone = false;

                // A warning-type event never ends the run; only the overall done status or an
                // error-type event does.
                if (SfBdMuxStatusCode.SFBDMUX_SN_S_DONE == pItem.status.eStatusNum
                    || SfBdMuxEventType.SFBDMUX_EVENTTYPE_ERROR == pItem.status.eType)
                {
                    pItem.status.fDone = true;
                    Interlocked.Exchange(ref m_fMuxingDone, TRUE);
                }

                if (SfBdMuxReportMode.SFBDMUX_REPORTMODE_CALLBACK == m_eReportMode)
                {
                    if (null != m_pifCB)
                    {
                        // Called synchronously on the thread that invoked CallBackProc, so a slow
                        // client handler holds up the controller's callback.
                        m_pifCB.OnNextEvent(ref pItem.status);
                    }
                }
                else if (SfBdMuxReportMode.SFBDMUX_REPORTMODE_PULL == m_eReportMode)
                {
                    lock (m_queueStatusItems.SyncRoot)
                    {
                        // A new item is created for each message, so queued events never share
                        // storage.
                        m_queueStatusItems.Enqueue(pItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Gives up the rest of the time slice so that other ready threads, such as Start's
            // polling loop, can run.
            Thread.Sleep(0);

            return 0;
        }
        //==========================
        //　GetExternalMsgTypeFromInternalMsgType
        //
        //
        //==========================
        private SfBdMuxEventType GetExternalMsgTypeFromInternalMsgType(MessageType eBdMuxMsgType)
        {
            switch (eBdMuxMsgType)
            {
                case MessageType.MUX_TYPE_ERROR: return SfBdMuxEventType.SFBDMUX_EVENTTYPE_ERROR;
                case MessageType.MUX_TYPE_STATUS: return SfBdMuxEventType.SFBDMUX_EVENTTYPE_STATUS;
                case MessageType.MUX_TYPE_WARNING: return SfBdMuxEventType.SFBDMUX_EVENTTYPE_WARNING;
                default: return SfBdMuxEventType.SFBDMUX_EVENTTYPE_ERROR;
            }
        }

        //==========================
        //　GetExternalStatusCodeFromInternalStatusCode
        //
        //　注意：　本メソッドで取扱うことができるのは
        //　　　　　SFBDMUX_SN_S_｛EMUX｝ と SFBDMUX_SN_E_｛EMUX｝ と
        //　　　　　SFBDMUX_SN_W_｛EMUX｝ 分のみ。
        //
        //==========================
        private SfBdMuxStatusCode GetExternalStatusCodeFromInternalStatusCode(MuxCommon.MuxStatusCode eBdMuxStatusCode)
        {
            switch (eBdMuxStatusCode)
            {
                case MuxCommon.MuxStatusCode.MUX_SN_S_SUCCESS: return SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
                case MuxCommon.MuxStatusCode.MUX_SN_S_PROC_TS: return SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_TS;
                case MuxCommon.MuxStatusCode.MUX_SN_S_PROC_DB: return SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_DB;
                case MuxCommon.MuxStatusCode.MUX_SN_S_PROC_FS: return SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_FS;
                case MuxCommon.MuxStatusCode.MUX_SN_S_DONE_TS: return SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_TS;
                case MuxCommon.MuxStatusCode.MUX_SN_S_DONE_DB: return SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_DB;
                case MuxCommon.MuxStatusCode.MUX_SN_S_DONE_FS: return SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_FS;
                case MuxCommon.MuxStatusCode.MUX_SN_S_DONE: return SfBdMuxStatusCode.SFBDMUX_SN_S_DONE;
                case MuxCommon.MuxStatusCode.MUX_SN_S_EXECUTE_BUSY: return SfBdMuxStatusCode.SFBDMUX_SN_S_EXECUTE_BUSY;
                case MuxCommon.MuxStatusCode.MUX_SN_E_MUX_ACTIVE: return SfBdMuxStatusCode.SFBDMUX_SN_E_MUX_ACTIVE;
                case MuxCommon.MuxStatusCode.MUX_SN_E_NO_MUX: return SfBdMuxStatusCode.SFBDMUX_SN_E_NO_MUX;
                case MuxCommon.MuxStatusCode.MUX_SN_E_PAUSED: return SfBdMuxStatusCode.SFBDMUX_SN_E_PAUSED;
                case MuxCommon.MuxStatusCode.MUX_SN_E_NOT_PAUSED: return SfBdMuxStatusCode.SFBDMUX_SN_E_NOT_PAUSED;
                case MuxCommon.MuxStatusCode.MUX_SN_E_ABORTED: return SfBdMuxStatusCode.SFBDMUX_SN_E_ABORTED;
                case MuxCommon.MuxStatusCode.MUX_SN_E_MEM: return SfBdMuxStatusCode.SFBDMUX_SN_E_MEM;
                case MuxCommon.MuxStatusCode.MUX_SN_E_IO: return SfBdMuxStatusCode.SFBDMUX_SN_E_IO;
                case MuxCommon.MuxStatusCode.MUX_SN_E_INIT: return SfBdMuxStatusCode.SFBDMUX_SN_E_INIT;
                case MuxCommon.MuxStatusCode.MUX_SN_E_INV_PARAM: return SfBdMuxStatusCode.SFBDMUX_SN_E_INV_PARAM;
                case MuxCommon.MuxStatusCode.MUX_SN_E_INVALID_XML: return SfBdMuxStatusCode.SFBDMUX_SN_E_INVALID_XML;
                case MuxCommon.MuxStatusCode.MUX_SN_E_XML_VALIDATION: return SfBdMuxStatusCode.SFBDMUX_SN_E_XML_VALIDATION;
                case MuxCommon.MuxStatusCode.MUX_SN_E_XML_INVALID_ITEMCOUNT: return SfBdMuxStatusCode.SFBDMUX_SN_E_XML_INVALID_ITEMCOUNT;
                case MuxCommon.MuxStatusCode.MUX_SN_E_XML_INVALID_SELECT: return SfBdMuxStatusCode.SFBDMUX_SN_E_XML_INVALID_SELECT;
                case MuxCommon.MuxStatusCode.MUX_SN_E_XML_SCHEMA_VERSION: return SfBdMuxStatusCode.SFBDMUX_SN_E_XML_SCHEMA_VERSION;
                case MuxCommon.MuxStatusCode.MUX_SN_E_EMPTY_FILENAME: return SfBdMuxStatusCode.SFBDMUX_SN_E_EMPTY_FILENAME;
                case MuxCommon.MuxStatusCode.MUX_SN_E_EXCEPTION: return SfBdMuxStatusCode.SFBDMUX_SN_E_EXCEPTION;
                case MuxCommon.MuxStatusCode.MUX_SN_E_INTERNAL: return SfBdMuxStatusCode.SFBDMUX_SN_E_INTERNAL;
                case MuxCommon.MuxStatusCode.MUX_SN_E_END: return SfBdMuxStatusCode.SFBDMUX_SN_E_END;
                case MuxCommon.MuxStatusCode.MUX_SN_E_CTRL_START: return SfBdMuxStatusCode.SFBDMUX_SN_E_CTRL_START;
                case MuxCommon.MuxStatusCode.MUX_SN_E_CTRL_XML_NOT_FOUND_CLIP_FILENAME: return SfBdMuxStatusCode.SFBDMUX_SN_E_CTRL_XML_NOT_FOUND_CLIP_FILENAME;
                case MuxCommon.MuxStatusCode.MUX_SN_E_CTRL_XML_VALUE_DUPLICATE: return SfBdMuxStatusCode.SFBDMUX_SN_E_CTRL_XML_VALUE_DUPLICATE;
                case MuxCommon.MuxStatusCode.MUX_SN_E_CTRL_END: return SfBdMuxStatusCode.SFBDMUX_SN_E_CTRL_END;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_START: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_START;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_CREATE_M2TS_ERR: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_CREATE_M2TS_ERR;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_INVALID_INPUT: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_INVALID_INPUT;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_UNDERFLOW_ERR: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_UNDERFLOW_ERR;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_UNKNOW_ERR: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_UNKNOW_ERR;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_PID_INVALID: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_PID_INVALID;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_START_PTS_IS_TOO_SMALL: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_START_PTS_IS_TOO_SMALL;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_CREATE_EXTENT_INFO_ERR: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_CREATE_EXTENT_INFO_ERR;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_UNKNOWN_SC_STATUS: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_UNKNOWN_SC_STATUS;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_TOO_MANY_M2TS: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_TOO_MANY_M2TS;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_FILEPATH_TOO_LONG: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_FILEPATH_TOO_LONG;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_PROFILE_AND_LEVEL : return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_PROFILE_AND_LEVEL;
                case MuxCommon.MuxStatusCode.MUX_SN_E_TS_END: return SfBdMuxStatusCode.SFBDMUX_SN_E_TS_END;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_START: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_START;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_COARSETABLES_EXCEEDED_MAXIMUM: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_COARSETABLES_EXCEEDED_MAXIMUM;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_FINETABLES_EXCEEDED_MAXIMUM: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_FINETABLES_EXCEEDED_MAXIMUM;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_NO_PTS_START: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_NO_PTS_START;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_NUMSSQ: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_NUMSSQ;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_INVALID_ATCDELTA: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_INVALID_ATCDELTA;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_BS_STILLTIME: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_BS_STILLTIME;
                case MuxCommon.MuxStatusCode.MUX_SN_E_DB_END: return SfBdMuxStatusCode.SFBDMUX_SN_E_DB_END;
                case MuxCommon.MuxStatusCode.MUX_SN_E_FS_START: return SfBdMuxStatusCode.SFBDMUX_SN_E_FS_START;
                case MuxCommon.MuxStatusCode.MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE: return SfBdMuxStatusCode.SFBDMUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE;
                case MuxCommon.MuxStatusCode.MUX_SN_E_FS_ERROR_FAIL_CREATE_IMAGE: return SfBdMuxStatusCode.SFBDMUX_SN_E_FS_ERROR_FAIL_CREATE_IMAGE;
                case MuxCommon.MuxStatusCode.MUX_SN_E_FS_LAYER_SIZE_OVER: return SfBdMuxStatusCode.SFBDMUX_SN_E_FS_LAYER_SIZE_OVER;
                case MuxCommon.MuxStatusCode.MUX_SN_E_FS_LAYER1_LARGER_LAYER0 : return SfBdMuxStatusCode.SFBDMUX_SN_E_FS_LAYER1_LARGER_LAYER0;
                case MuxCommon.MuxStatusCode.MUX_SN_E_FS_END: return SfBdMuxStatusCode.SFBDMUX_SN_E_FS_END;
                case MuxCommon.MuxStatusCode.MUX_SN_W_CTRL_START: return SfBdMuxStatusCode.SFBDMUX_SN_W_CTRL_START;
                case MuxCommon.MuxStatusCode.MUX_SN_W_CTRL_NOT_REFERRED_CLIP: return SfBdMuxStatusCode.SFBDMUX_SN_W_CTRL_NOT_REFERRED_CLIP;
                case MuxCommon.MuxStatusCode.MUX_SN_W_CTRL_END: return SfBdMuxStatusCode.SFBDMUX_SN_W_CTRL_END;
                case MuxCommon.MuxStatusCode.MUX_SN_W_TS_START : return SfBdMuxStatusCode.SFBDMUX_SN_W_TS_START;
                case MuxCommon.MuxStatusCode.MUX_SN_W_TS_END: return SfBdMuxStatusCode.SFBDMUX_SN_W_TS_END;
                case MuxCommon.MuxStatusCode.MUX_SN_W_DB_START: return SfBdMuxStatusCode.SFBDMUX_SN_W_DB_START;
                case MuxCommon.MuxStatusCode.MUX_SN_W_DB_ILLEGAL_EPMAP: return SfBdMuxStatusCode.SFBDMUX_SN_W_DB_ILLEGAL_EPMAP;
                case MuxCommon.MuxStatusCode.MUX_SN_W_DB_MAXIMUM_DATABASE_SIZE: return SfBdMuxStatusCode.SFBDMUX_SN_W_DB_MAXIMUM_DATABASE_SIZE;
                case MuxCommon.MuxStatusCode.MUX_SN_W_DB_END: return SfBdMuxStatusCode.SFBDMUX_SN_W_DB_END;
                case MuxCommon.MuxStatusCode.MUX_SN_W_FS_START: return SfBdMuxStatusCode.SFBDMUX_SN_W_FS_START;
                case MuxCommon.MuxStatusCode.MUX_SN_W_FS_VOLUME_SET_ID_SHORT: return SfBdMuxStatusCode.SFBDMUX_SN_W_FS_VOLUME_SET_ID_SHORT;
                case MuxCommon.MuxStatusCode.MUX_SN_W_FS_END: return SfBdMuxStatusCode.SFBDMUX_SN_W_FS_END;
                case MuxCommon.MuxStatusCode.TOTAL_NUM_OF_STATUS: return SfBdMuxStatusCode.SFBDMUX_SN_TOTAL_NUM_OF_STATUS;
                default: return SfBdMuxStatusCode.SFBDMUX_SN_S_SUCCESS;
            }
        }

        //==========================
        //　IsEventSet
        //==========================
        private bool IsEventSet(uint flags, SfBdMuxEvent eEvent)
        {
            return (flags & (uint)eEvent) != 0;
        }
        //==================================================
        // GetEventStringFromEventStatusCode
        //==================================================
        private string GetEventStringFromEventStatusCode(SfBdMuxStatusCode eStatusNum)
        {
            switch(eStatusNum)
            {
                case SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_TS:
                case SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_DB:
                case SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_TS:
                case SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_DB:
                case SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_FS:
                    return CalsaVel.RaldaVo.SfBdMuxCom.Properties.Resources.IDS_BDMUX_MSGSTATUS_PREPARE_COMPILATION;
                case SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_FS:
                    return CalsaVel.RaldaVo.SfBdMuxCom.Properties.Resources.IDS_BDMUX_MSGSTATUS_PREPARE_IMAGE;
                case SfBdMuxStatusCode.SFBDMUX_SN_S_DONE:
                    return CalsaVel.RaldaVo.SfBdMuxCom.Properties.Resources.IDS_BDMUX_MSGSTATUS_ALL_DONE;
                default:;
                    break;
            }
            return CalsaVel.RaldaVo.SfBdMuxCom.Properties.Resources.IDS_BDMUX_MSGSTATUS_PREPARE_COMPILATION;
        }

        //==========================
        //　CSfBdMuxStatusMsgItem
        //　　・キューに突っ込むアイテム
        //==========================
        public class CSfBdMuxStatusMsgItem
        {
            public SfBdMuxStatusEvent status;
            public CSfBdMuxStatusMsgItem()
            {
            }
        }       
    }
}

/*
 * Declares the COM-visible contract for the muxer: ISfWBDMux for control and event pulling,
 * ISfWBDMuxCallBack for pushed events, the SfBdMuxStatusEvent struct that carries each event, and
 * the enums for requested events, event types, report modes and status codes. The status codes are
 * grouped into numeric ranges by stage, and CSfBdMux maps internal controller codes onto them one
 * to one by name.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.SfBdMuxCom
{

    //=======================================================
    // BD-Muxer Event
    //
    //=======================================================
    [ComVisible(true), Guid("363D41D7-1974-49a9-BACD-3FEE06B85DC8")]
    public enum SfBdMuxEvent
    {
        /// <summary>
        /// Single-bit flags ORed into the EventFlags argument of Start; for example,
        /// SFBDMUX_S_DONE_MUX | SFBDMUX_E_MUX is 0x0100 | 0x0200 = 0x0300. Each new value needs its
        /// own bit and a matching term in Start's translation.
        /// </summary>
        SFBDMUX_S_FILE_PERC_TS = 0x0001,
        SFBDMUX_S_FILE_PERC_FS = 0x0002,
        SFBDMUX_S_FILE_DONE_TS = 0x0004,
        SFBDMUX_S_FILE_DONE_DB = 0x0008,
        SFBDMUX_S_FILE_DONE_FS = 0x0010,
        SFBDMUX_S_PROC_DONE_TS = 0x0020,
        SFBDMUX_S_PROC_DONE_DB = 0x0040,
        SFBDMUX_S_PROC_DONE_FS = 0x0080,
        SFBDMUX_S_DONE_MUX = 0x0100,
        SFBDMUX_E_MUX = 0x0200,
        SFBDMUX_W_MUX = 0x0400
    };

    //=======================================================
    // BD-Muxer
    //　　（コールバック）
    //=======================================================
    [ComVisible(true), Guid("344300CD-B4EB-4e83-A1C5-9CB7EEA4AB0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISfWBDMuxCallBack
    {
        /// <summary>
        /// Called once per event in CALLBACK mode; [In] ref passes the struct by reference, with no
        /// marshalling of changes back to the caller.
        /// </summary>
        int OnNextEvent([In] ref SfBdMuxStatusEvent Event);
    };
    //=======================================================
    // BD-Muxer Event Type
    //
    //=======================================================
    [ComVisible(true), Guid("ACB26DE7-BB5F-471b-A980-E056D19C2350")]
    public enum SfBdMuxEventType
    {
        /// <summary>
        /// ERROR is 0, so a zero-initialised event reads as an error; CSfBdMux marks any error-type
        /// event as done, which ends the run.
        /// </summary>
        SFBDMUX_EVENTTYPE_ERROR     = 0,
        SFBDMUX_EVENTTYPE_STATUS    = 1,
        SFBDMUX_EVENTTYPE_WARNING   = 2
    };
    //=======================================================
    // BD-Muxer ReportMode
    // 
    //=======================================================
    [ComVisible(true), Guid("AF9712BF-3203-4002-A897-16F5C53C5B30")]
    public enum SfBdMuxReportMode
    {
        /// <summary>
        /// PULL, the value CSfBdMux starts with, queues events for HasMoreEvents and GetNextEvent;
        /// CALLBACK delivers them through ISfWBDMuxCallBack.OnNextEvent instead.
        /// </summary>
        SFBDMUX_REPORTMODE_PULL = 0,
        SFBDMUX_REPORTMODE_CALLBACK = 1
    };
    //=======================================================
    // BD-Muxer Status Code
    // 
    // ｛Status | Event｝：　user聞きたい状態
    //  x_CTRL_YYY: Control（メユーのこと）, ? == S:Start, W:Warning, E:Error
    //  x_TS__YYY:  Title Set Maker,         ? == S:Start, W:Warning, E:Error
    //  x_DB__YYY:  Disc Buildder,           ? == S:Start, W:Warning, E:Error
    //  x_FS__YYY:  File Structure,          ? == S:Start, W:Warning, E:Error
    // Detail Status：
    //============================
    [ComVisible(true), Guid("889745B8-A411-43f2-9B19-00C847D01910")]
    public enum SfBdMuxStatusCode
    {
        /// <summary>
        /// 0 is success and 101 to 126 are general states and errors; after that come errors by
        /// stage starting at 501, 1001, 1501 and 2001, and warnings starting at 4501, 5001, 5501
        /// and 6001, with each group bracketed by its own _START and _END entries.
        /// </summary>
        SFBDMUX_SN_S_SUCCESS = 0,
        SFBDMUX_SN_S_PROC_TS = 101,
        SFBDMUX_SN_S_PROC_DB = 102,
        SFBDMUX_SN_S_PROC_FS = 103,
        SFBDMUX_SN_S_DONE_TS = 104,
        SFBDMUX_SN_S_DONE_DB = 105,
        SFBDMUX_SN_S_DONE_FS = 106,
        SFBDMUX_SN_S_DONE = 107,
        SFBDMUX_SN_S_EXECUTE_BUSY = 108,
        SFBDMUX_SN_E_MUX_ACTIVE = 109,
        SFBDMUX_SN_E_NO_MUX = 110,
        SFBDMUX_SN_E_PAUSED = 111,
        SFBDMUX_SN_E_NOT_PAUSED = 112,
        SFBDMUX_SN_E_ABORTED = 113,
        SFBDMUX_SN_E_MEM = 114,
        SFBDMUX_SN_E_IO = 115,
        SFBDMUX_SN_E_INIT = 116,
        SFBDMUX_SN_E_INV_PARAM = 117,
        SFBDMUX_SN_E_INVALID_XML = 118,
        SFBDMUX_SN_E_XML_VALIDATION = 119,
        SFBDMUX_SN_E_XML_INVALID_ITEMCOUNT = 120,
        SFBDMUX_SN_E_XML_INVALID_SELECT = 121, // Invalid main feature or sub feature no specified
        SFBDMUX_SN_E_XML_SCHEMA_VERSION = 122,
        SFBDMUX_SN_E_EMPTY_FILENAME = 123,
        SFBDMUX_SN_E_EXCEPTION = 124,
        SFBDMUX_SN_E_INTERNAL = 125,
        SFBDMUX_SN_E_END = 126,
        // Control.
        SFBDMUX_SN_E_CTRL_START = 501,
        SFBDMUX_SN_E_CTRL_XML_NOT_FOUND_CLIP_FILENAME = 502,
        SFBDMUX_SN_E_CTRL_XML_VALUE_DUPLICATE = 503,
        SFBDMUX_SN_E_CTRL_END = 504,
        // Title Set Maker.
        SFBDMUX_SN_E_TS_START = 1001,
        SFBDMUX_SN_E_TS_CREATE_M2TS_ERR = 1002,
        SFBDMUX_SN_E_TS_INVALID_INPUT = 1003,
        SFBDMUX_SN_E_TS_UNDERFLOW_ERR = 1004,
        SFBDMUX_SN_E_TS_UNKNOW_ERR = 1005,
        SFBDMUX_SN_E_TS_PID_INVALID = 1006,
        SFBDMUX_SN_E_TS_START_PTS_IS_TOO_SMALL = 1007,
        SFBDMUX_SN_E_TS_CREATE_EXTENT_INFO_ERR = 1008,
        SFBDMUX_SN_E_TS_UNKNOWN_SC_STATUS = 1009,
        SFBDMUX_SN_E_TS_TOO_MANY_M2TS = 1010,
        SFBDMUX_SN_E_TS_FILEPATH_TOO_LONG = 1011,
        SFBDMUX_SN_E_TS_PROFILE_AND_LEVEL = 1012,
        SFBDMUX_SN_E_TS_END = 1013,
        // Disc Builder
        SFBDMUX_SN_E_DB_START = 1501,
        SFBDMUX_SN_E_DB_COARSETABLES_EXCEEDED_MAXIMUM = 1502,
        SFBDMUX_SN_E_DB_FINETABLES_EXCEEDED_MAXIMUM = 1503,
        SFBDMUX_SN_E_DB_NO_PTS_START = 1504,
        SFBDMUX_SN_E_DB_NUMSSQ = 1505,
        SFBDMUX_SN_E_DB_INVALID_ATCDELTA = 1506,
        SFBDMUX_SN_E_DB_BS_STILLTIME = 1507,
        SFBDMUX_SN_E_DB_END = 1508,
        // FileStructure
        SFBDMUX_SN_E_FS_START = 2001,
        SFBDMUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE = 2002,
        SFBDMUX_SN_E_FS_ERROR_FAIL_CREATE_IMAGE = 2003,
        SFBDMUX_SN_E_FS_LAYER_SIZE_OVER = 2004,
        SFBDMUX_SN_E_FS_LAYER1_LARGER_LAYER0 = 2005,
        SFBDMUX_SN_E_FS_END = 2006,
        // Control.
        SFBDMUX_SN_W_CTRL_START = 4501,
        SFBDMUX_SN_W_CTRL_NOT_REFERRED_CLIP = 4502,  //コンテンツ情報中のClipInformationFile(.clpi)が TS で参照されない.
        SFBDMUX_SN_W_CTRL_END = 4503,
        // Title Set Maker.
        SFBDMUX_SN_W_TS_START = 5001,
        SFBDMUX_SN_W_TS_END = 5002,
        // Disc Builder
        SFBDMUX_SN_W_DB_START = 5501,
        SFBDMUX_SN_W_DB_ILLEGAL_EPMAP = 5502,   // Undefined type of EPMap was used in the XML
        SFBDMUX_SN_W_DB_MAXIMUM_DATABASE_SIZE = 5503,
        SFBDMUX_SN_W_DB_END = 5504,
        // FileStructure
        SFBDMUX_SN_W_FS_START = 6001,
        SFBDMUX_SN_W_FS_VOLUME_SET_ID_SHORT = 6002,
        /// <summary>
        /// The entry after this one has no explicit value, so it becomes 6004, the next number
        /// after this one, and not a count of the members.
        /// </summary>
        SFBDMUX_SN_W_FS_END = 6003,
        // 総ステータス数
        SFBDMUX_SN_TOTAL_NUM_OF_STATUS

    }

    //=======================================================
    // StatusMsg
    //=======================================================
    [ComVisible(true), Guid("176E5D62-B5C1-4f00-AF56-7BBA1CE3794E")]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SfBdMuxStatusEvent
    {
        /// <summary>
        /// These limits are the SizeConst values on the three string fields below.
        /// </summary>
        public const int BDMUX_MSG_MAXLEN = 512;
        public const int BDMUX_FILENAME_MAXLEN = 260;
        public const int BDMUX_DETAILS_MAXLEN = 768;
        /// <summary>
        /// CallBackProc fills these in field by field; the sequential Unicode layout fixes the
        /// field order that COM clients see.
        /// </summary>
        public SfBdMuxEventType eType;
        public SfBdMuxStatusCode eStatusNum;
        [MarshalAs(UnmanagedType.LPWStr, SizeConst = BDMUX_MSG_MAXLEN)]
        public string strMsgStr;
        [MarshalAs(UnmanagedType.LPWStr, SizeConst = BDMUX_DETAILS_MAXLEN)]
        public string strDetails;
        [MarshalAs(UnmanagedType.LPWStr, SizeConst = BDMUX_FILENAME_MAXLEN)]
        public string strFileName;
        /// <summary>
        /// Progress, copied unchanged from the controller message's Perc.
        /// </summary>
        public float dPerc;
        /// <summary>
        /// Set only on the event that ends the run: the overall done status or any error type.
        /// </summary>
        public bool fDone;
    };

    //=======================================================
    // BD-Muxer
    //　　（メイン）
    //=======================================================
    [ComVisible(true), Guid("6F65B1E4-12B7-498e-AF98-E1A6E2D3956F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISfWBDMux
    {
        /// <summary>
        /// Initialize must come first. Start blocks until the run is done, so Cancel, Pause and
        /// Resume are called from another thread while it runs, and events are read through
        /// HasMoreEvents and GetNextEvent only in pull mode.
        /// </summary>
        int Initialize(SfBdMuxReportMode eReportMode, ISfWBDMuxCallBack pifCB);
        int Start(String FileName, UInt32 EventFlags); 
        int Cancel();
        int Pause();
        int Resume();
        bool IsMuxingDone();//完了かどうか
        bool HasMoreEvents();
        SfBdMuxStatusEvent GetNextEvent();
        int UnInitialize();
    };
}

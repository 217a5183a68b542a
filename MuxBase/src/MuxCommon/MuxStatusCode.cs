using System;

namespace MuxCommon
{
    /// <summary>
    /// 成功時・エラー時・警告時の状態コード
    /// </summary>
    [Serializable]
    public enum MuxStatusCode
    {

        /// <summary> 正常終了 </summary>
        MUX_SN_S_SUCCESS = 0x000,

        /// <summary> TS処理中</summary>
        MUX_SN_S_PROC_TS = 0x065, /* TS処理中 */

        /// <summary> DB処理中</summary>
        MUX_SN_S_PROC_DB = 0x066, /* DB処理中 */

        /// <summary> FS処理中</summary>
        MUX_SN_S_PROC_FS = 0x067, /* FS処理中 */

        /// <summary> TS処理完了 </summary>
        MUX_SN_S_DONE_TS = 0x068, /* TS処理完了 */

        /// <summary> DB処理完了 </summary>
        MUX_SN_S_DONE_DB = 0x069, /* DB処理完了 */

        /// <summary> FS処理完了 </summary>
        MUX_SN_S_DONE_FS = 0x06A, /* FS処理完了 */

        /// <summary> 終了 </summary>
        MUX_SN_S_DONE = 0x06B, /* 終了 */

        /// <summary> muxbase.dll で muxout 呼びだしている最中に Execute を呼んだ </summary>
        MUX_SN_S_EXECUTE_BUSY = 0x06C,

        /// <summary> 既に処理が実行中です </summary>
        MUX_SN_E_MUX_ACTIVE = 0x06D,

        /// <summary> 処理が実行されていない </summary>
        MUX_SN_E_NO_MUX = 0x06E,

        /// <summary> 処理が中断された </summary>
        MUX_SN_E_PAUSED = 0x06F,

        /// <summary> 処理が途中停止されていない </summary>
        MUX_SN_E_NOT_PAUSED = 0x070,

        /// <summary> 処理がキャンセルされた </summary>
        MUX_SN_E_ABORTED = 0x071,

        /// <summary> メモリ不足エラー </summary>
        MUX_SN_E_MEM = 0x072,

        /// <summary> IOでエラーが発生 </summary>
        MUX_SN_E_IO = 0x073,

        /// <summary> 初期設定でエラーが発生 </summary>
        MUX_SN_E_INIT = 0x074,

        /// <summary> 不正な引数が使われている </summary>
        MUX_SN_E_INV_PARAM = 0x075,

        /// <summary> 不正なXML </summary>
        MUX_SN_E_INVALID_XML = 0x076,

        /// <summary> XMLベリファイエラー </summary>
        MUX_SN_E_XML_VALIDATION = 0x077,

        /// <summary> 存在しない要素を指示した </summary>
        MUX_SN_E_XML_INVALID_ITEMCOUNT = 0x078,

        /// <summary> XPath指定不正エラー </summary>
        MUX_SN_E_XML_INVALID_SELECT = 0x079,

        /// <summary> スキーマバージョンエラー </summary>
        MUX_SN_E_XML_SCHEMA_VERSION = 0x07A,

        /// <summary> ファイル名が空 </summary>
        MUX_SN_E_EMPTY_FILENAME = 0x07B,

        /// <summary> 例外が発生 </summary>
        MUX_SN_E_EXCEPTION = 0x07C,

        /// <summary> システムコールエラー等内部の処理で想定外のエラーが発生</summary>
        MUX_SN_E_INTERNAL = 0x07D,

        /// <summary> END </summary>
        MUX_SN_E_END = 0x07E,

        /// <summary> CTRL START</summary>
        MUX_SN_E_CTRL_START = 0x1F5,

        /// <summary> 必要なエレメントが不足しています。 </summary>
        MUX_SN_E_CTRL_XML_NOT_FOUND_CLIP_FILENAME = 0x1F6,

        /// <summary> UnicodeからShift-JISに変換時に、重複した値を取得しました。[{0}]:エレメント名、[{1}]新値 </summary>
        MUX_SN_E_CTRL_XML_VALUE_DUPLICATE = 0x1F7,

        /// <summary> CTRL END</summary>
        MUX_SN_E_CTRL_END = 0x1F8,


        /// <summary> TS START</summary>
        MUX_SN_E_TS_START = 0x3E9,

        /// <summary> ts create M2TS error occured.({0}) </summary>
        MUX_SN_E_TS_CREATE_M2TS_ERR = 0x3EA,

        /// <summary> Input file open error.(File name[{0}])</summary>
        MUX_SN_E_TS_INVALID_INPUT = 0x3EB,

        /// <summary> Underflow occurred.(File name[{0}])</summary>
        MUX_SN_E_TS_UNDERFLOW_ERR = 0x3EC,

        /// <summary> An unknown error has occurred. (File name[{0}])</summary>
        MUX_SN_E_TS_UNKNOW_ERR = 0x3ED,

        /// <summary> Invalid pid value was specified. </summary>
        MUX_SN_E_TS_PID_INVALID = 0x3EE,

        /// <summary> Specified start pts value is small. (nStartPTS[{0}])</summary>
        MUX_SN_E_TS_START_PTS_IS_TOO_SMALL = 0x3EF,

        /// <summary> Obtaining extent information error occured.</summary>
        MUX_SN_E_TS_CREATE_EXTENT_INFO_ERR = 0x3F0,

        /// <summary> scManagerError occured.</summary>
        MUX_SN_E_TS_UNKNOWN_SC_STATUS = 0x3F1,

        /// <summary> Too many files were specified for m2ts file output.</summary>
        MUX_SN_E_TS_TOO_MANY_M2TS = 0x3F2,

        /// <summary> filepath is over 1023 byte</summary>
        MUX_SN_E_TS_FILEPATH_TOO_LONG = 0x3F3,

        /// <summary> Specified profile and level are not BD Profile.</summary>
        MUX_SN_E_TS_PROFILE_AND_LEVEL = 0x3F4,

        /// <summary> TS END</summary>
        MUX_SN_E_TS_END = 0x3F5,


        /// <summary> DB START</summary>
        MUX_SN_E_DB_START = 0x5DD,

        /// <summary> Each TS number of rows in a file exceed the maximum.</summary>
        MUX_SN_E_DB_COARSETABLES_EXCEEDED_MAXIMUM = 0x5DE,

        /// <summary> The number of pieces of data exceeds the maximum in one coarse table</summary>
        MUX_SN_E_DB_FINETABLES_EXCEEDED_MAXIMUM = 0x5DF,

        /// <summary> The PTS start time is not in EP_fine_table_end_PTS.</summary>
        MUX_SN_E_DB_NO_PTS_START = 0x5E0,

        /// <summary>  NumberOfStreamPIDsInStreamPIDTables a  is greater than the maximum.</summary>
        MUX_SN_E_DB_NUMSSQ = 0x5E1,

        /// <summary>  AtcDelta is an invalid.</summary>
        MUX_SN_E_DB_INVALID_ATCDELTA = 0x5E2,

        /// <summary>  Traverse time of still picture slide show is invalid.</summary>
        MUX_SN_E_DB_BS_STILLTIME = 0x5E3,

        /// <summary> DB END </summary>
        MUX_SN_E_DB_END = 0x5E4,

        /// <summary> FS START</summary>
        MUX_SN_E_FS_START = 0x7D1,

        /// <summary> Failed to allocate memory.</summary>
        MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE = 0x7D2,

        /// <summary> Failed to create the image file({0}).</summary>
        MUX_SN_E_FS_ERROR_FAIL_CREATE_IMAGE = 0x7D3,

        /// <summary> Volume capacity exceeded.</summary>
        MUX_SN_E_FS_LAYER_SIZE_OVER = 0x7D4,

        /// <summary> Layer 1 area size is larger than Layer 0 area size at DT control.</summary>
        MUX_SN_E_FS_LAYER1_LARGER_LAYER0 = 0x7D5,

        /// <summary> FS END</summary>
        MUX_SN_E_FS_END = 0x7D6,

        /// <summary> CTRL START</summary>
        MUX_SN_W_CTRL_START = 0x1195,

        /// <summary> There is the clip described in Clpi to which it does not refer to.  </summary>
        MUX_SN_W_CTRL_NOT_REFERRED_CLIP = 0x1196,

        /// <summary> CTRL END </summary>
        MUX_SN_W_CTRL_END = 0x1197,

        /// <summary> TS START</summary>
        MUX_SN_W_TS_START = 0x1389,

        /// <summary> TS END</summary>
        MUX_SN_W_TS_END = 0x138a,


        /// <summary> DB START</summary>
        MUX_SN_W_DB_START = 0x157d,

        /// <summary> EP_Map is illegal.</summary>
        MUX_SN_W_DB_ILLEGAL_EPMAP = 0x157e,

        /// <summary> The database size exceed the upper limit</summary>
        MUX_SN_W_DB_MAXIMUM_DATABASE_SIZE = 0x157f,

        /// <summary> Seamless angle segment length is less than 2 seconds.</summary>
        MUX_SN_W_DB_SP_SEGMENT_LENGTH = 0x1580,

        /// <summary> DB END </summary>
        MUX_SN_W_DB_END = 0x1581,

        /// <summary> FS START</summary>
        MUX_SN_W_FS_START = 0x1771,

        /// <summary> VolumeSetID specified is shorter than 128 bytes.</summary>
        MUX_SN_W_FS_VOLUME_SET_ID_SHORT = 0x1772,

        /// <summary> FS END</summary>
        MUX_SN_W_FS_END = 0x1773,

        /// <summary> total num of status message </summary>
        TOTAL_NUM_OF_STATUS = 0x1774,

        /// <summary> Names the other components use for the codes above (same values) </summary>
        SUCCESS = MUX_SN_S_SUCCESS,
        E_OK = MUX_SN_S_SUCCESS,
        CANCEL = MUX_SN_E_ABORTED,
        ERROR_STATE_CREATE_FILE_ABORTED = MUX_SN_E_ABORTED,
        E_FILE = MUX_SN_E_IO,
        MUX_ST_FILE_ACCESS_ERROR = MUX_SN_E_IO,
        DBPARSE_ERR_FILE_OPEN = MUX_SN_E_IO,
        DBPARSE_ERR_IMF_OPEN = MUX_SN_E_IO,
        MUX_CANNOT_OPEN_SOURCE_FILE = MUX_SN_E_IO,
        STS_INIT_FAIL = MUX_SN_E_INIT,
        MUX_INVALID_API_CALLORDER = MUX_SN_E_INIT,
        STATUS_ERR_NOMATCHFUNCTION = MUX_SN_E_INIT,
        MUX_ST_INVALID_PARAMETER = MUX_SN_E_INV_PARAM,
        DBPARSE_ERR_XML_OPEN = MUX_SN_E_INVALID_XML,
        INVALID_PLAYLIST_FORMAT = MUX_SN_E_INVALID_XML,
        MUX_UNKNOWN_ERROR = MUX_SN_E_EXCEPTION,
        EECode_RTS_CanceNotCsll = MUX_SN_E_EXCEPTION,
        E_PROGRAM = MUX_SN_E_INTERNAL,
        MUX_ST_IMF_INTERNAL_ERROR = MUX_SN_E_INTERNAL,
        STATUS_ERR_SYSTEM_ERROR = MUX_SN_E_INTERNAL,
        EECode_RTS_UnknownError = MUX_SN_E_INTERNAL,
        Code_2002 = MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE,
        ERR_ALLOCATE = MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE,
        ERR_ALLOCATE_ADDRCHECK = MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE,
        ERR_CODE_CHECK_DATA_ERROR = MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE,
        FS_ERR = MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE,
        ERROR_STATE_FILE_WRITE_FAIL = MUX_SN_E_FS_ERROR_FAIL_CREATE_IMAGE,
        ERR_ALLOCATE_LAYER_SIZE1 = MUX_SN_E_FS_LAYER_SIZE_OVER,
        ERR_ALLOCATE_LAYER_SIZE2 = MUX_SN_E_FS_LAYER1_LARGER_LAYER0,
    };
}

/*
 * Defines the parameter types, flag enums and interface for a transport-stream muxer, plus part of
 * CTSWrapper, which holds one mux session's state and runs the create step on a worker thread. The
 * constructor runs Initialize, which allocates the file-name table and calls Clean to reset
 * counters, leaving currentExecIndex at -1. Create refuses to start until that index is
 * non-negative, and at index 0 it also needs alreadyAttached. It then starts ProcThreadMain on
 * procThread. Pause, Resume and Termination act on that thread, and doPause records whether it is
 * suspended. Exceptions other than MuxApplicationException are reported through ThrowMuxErr, and
 * the method then returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using System.IO;

namespace TS_Wapper
{
    /// <summary>
    /// Passed by reference to M2TS, the step that, per Create's error text, must come before
    /// Create.
    /// </summary>
    [Serializable()]
    public struct M2TSPram
    {
        public string TSPathName;
        public UInt64 LogFlag;
        public string BaseIntermediateFileDir;
    };

    /// <summary>
    /// Passed by reference to SetCaptionServiceDescriptor; Language is an array reference, so it is
    /// null unless the caller sets it.
    /// </summary>
    [Serializable()]
    public struct SetCaptionParam
    {
        public byte[]	Language;
        public byte		CcType;
        public byte     Line21Field;
        public byte     CaptionServiceNumber;
        public byte     EasyReader;
        public byte     WideAspectRatio;
    };

    /// <summary>
    /// Passed by reference to AttachM2ts; Create only accepts an execution index of 0 once an
    /// attach has set alreadyAttached.
    /// </summary>
    [Serializable()]
    public struct AttachM2TSParam
    {
        public string			TSFileName;
        public UInt32			ulRecRate;
    };

    // --[BD Video Format Rev5.xの反映]->
    [Serializable()]
    public class AddEsPram
    {
        /// <summary>
        /// AddEsPram is a class, not a struct like the parameter types above, so AddEs receives the
        /// base type and callers can pass any of the codec-specific subclasses below.
        /// </summary>
        public MuxBase.StreamCodingType StreamType;
        public String VesFileName;
        public String MuiFileName;
        public String OuiFileName;
        public uint Pid;
        public UInt64 StartPts;
        public uint ESData_RwBufferSize;
    };


    /// <summary>
    /// Adds MPEG-2 video format, frame rate, aspect and profile/level codes to the common stream
    /// fields.
    /// </summary>
    [Serializable()]
    public class AddEsPramMpeg2Video : AddEsPram
    {
        public byte VideoFormat;
        public byte FrameRate;
        public byte AspectRatio;				
        public byte ProfileAndLevel;		
    };	


    /// <summary>
    /// AVC video parameters; the three nested classes group further descriptor fields that hang off
    /// this object.
    /// </summary>
    [Serializable()]
    public class AddEsPramMpeg4Video : AddEsPram
    {
        public byte VideoFormat;
        public byte FrameRate;
        public byte AspectRatio;				
        public byte				Profile_idc;
        public byte				Level_idc;
        public bool             bFrame_mbs_only_flag;
        public bool             bLong_GOP;

        // AVCVideo
        [Serializable()]
        public class tagAVCVideo
        {
            public byte			Profile_idc;
            public byte			Level_idc;
            public bool			Constraint_set0_flag;
            public bool			Constraint_set1_flag;
            public bool			Constraint_set2_flag;
            public byte          AVC_compatible_flags;				
            public bool			AVC_still_present;
            public bool			AVC_24_hour_picture_flag;					
        };

        // AVCTiming
        [Serializable()]
        public class tagAVCTiming
        {
            public bool			Hrd_management_valid_flag;
            public bool			Picture_and_timing_info_preset;		
            public bool			_90kHz_flag;	
            public uint			_N;
            public uint			_K;
            public uint			Num_units_in_tick;
            public bool			Fixed_frame_rate_flag;
            public bool			Temporal_poc_flag;
            public bool			Picture_to_display_conversion_flag;			
        };	
	

        // MVCExtensionDescriptor
        [Serializable()]
        public class tagMVCExtensionDescriptor
        {
            public ushort			average_bit_rate;
            public ushort			maximum_bit_rate;
            public ushort			view_order_index_min;
            public ushort			view_order_index_max;
            public byte			temporal_id_start;
            public byte			temporal_id_end;
            public byte			no_sei_nal_unit_present;
            public byte			no_prefix_nal_unit_present;				
        };

        /// <summary>
        /// These are class-typed fields, so they stay null until the caller assigns an instance.
        /// </summary>
        public AddEsPramMpeg4Video.tagAVCVideo AVCVideo;
        public AddEsPramMpeg4Video.tagAVCTiming AVCTiming;
        public AddEsPramMpeg4Video.tagMVCExtensionDescriptor MVCExtension;

    };	


    /// <summary>
    /// VC-1 variant that carries profile, level and long_EPS bytes.
    /// </summary>
    [Serializable()]
        public class AddEsPramVC1Video : AddEsPram
        {
            public byte				Profile;				
            public byte				Level;				
            public byte				long_EPS;				
        };	


    /// <summary>
    /// AC-3 family variant; Ac3Type picks the stream kind, and the byte fields carry the raw codes
    /// as given.
    /// </summary>
    [Serializable()]
        public class AddEsPramAC3Audio : AddEsPram
        {
            [Serializable()]
		    public enum Ac3StreamType
		    {
			    /// <summary>
			    /// Values 0 to 4 are explicit, so the enum can be stored as a plain integer code.
			    /// </summary>
			    DD_PRI=0,
			    DDP_PRI=1,
			    DLL_PRI=2,
			    DDP_2ND_LO=3,
			    DDP_2ND_HI=4,
            }

		    public Ac3StreamType	Ac3Type;	
            public byte				SampleRateCode;			
            public byte				Bsid;					
            public byte				BitRateCode;			
            public byte				Dsurmod;				
            public byte				Bsmod;					
            public byte				FullSvc;				
            public byte				Acmod;					
            public byte				LangCode;				
            public byte				LangCode2;				
            [Serializable()]
		    public enum MlpSamplingRate
		    {
			    /// <summary>
			    /// MLP_NOT_USED is 0, the default, so an unset MlpSamplingRateCode means not used.
			    /// </summary>
			    MLP_NOT_USED    	= 0,
			    MLP_48KHZ			= 1,
			    MLP_96KHZ			= 2,
			    MLP_192KHZ		    = 3,
            }
		    public MlpSamplingRate	MlpSamplingRateCode;
        };	


    /// <summary>
    /// LPCM variant that only adds channel assignment, sampling frequency and bits per sample.
    /// </summary>
    [Serializable()]
        public class AddEsPramLpcmAudio : AddEsPram
        {
            public byte				ChannelAssignment;		
            public byte				SamplingFrequency;		
            public byte				BitsPerSample;			
        };	


    /// <summary>
    /// DTS variant; DtsType numbering mirrors Ac3StreamType, 0 for primary through 4.
    /// </summary>
    [Serializable()]
        public class AddEsPramDTSAudio : AddEsPram
        {
	        [Serializable()]
		    public enum DtsStreamType
		    {
			    DTS_PRI=0,
			    DTS_HD_LOSSY_PRI=1,
			    DTS_HD_XLL_PRI=2,
			    DTS_HD_2ND_LO=3,
			    DTS_HD_2ND_HI=4,
            }
		    public DtsStreamType DtsType;		
            public byte				SamplingFrequency;
        };	
	
    // <-[BD Video Format Rev5.xの反映]

    [Serializable()]
    public enum TSWRAP_LOG
    {
        /// <summary>
        /// Each value is a distinct bit, so several log kinds can be OR'd, e.g. AUI|PACKET gives
        /// 0x9.
        /// </summary>
        TSWRAP_LOG_AUI		= 0x00000001,   // 001
        TSWRAP_LOG_BUFFER	= 0x00000002,   // 002
        TSWRAP_LOG_GENERAL	= 0x00000004,   // 004
        TSWRAP_LOG_PACKET	= 0x00000008,   // 008
    }


    [Serializable()]
    public enum TSWRAP_AngleMode
    {
        /// <summary>
        /// Zero is the non-angle default; values run 0 to 5 without gaps.
        /// </summary>
        TSWRAP_AM_NON_ANGLE = 0,
        TSWRAP_AM_NON_SEAMLESS_ANGLE = 1,
        TSWRAP_AM_SEAMLESS_ANGLE = 2,
        TSWRAP_AM_SEAMLESS_ANGLE_WITH_DIFF_AUDIO = 3,
        TSWRAP_AM_SEAMLESS_ANGLE_WITH_DIFF_2ND_VIDEO = 4,
        TSWRAP_AM_SEAMLESS_ANGLE_WITH_DIFF_AUDIO_2ND_VIDEO = 5
    }

    /// <summary>
    /// Every bool method is marshalled as a single byte (UnmanagedType.U1).
    /// </summary>
    public interface ITSComp : MuxBase.IMuxComp
    {
	    //-----------------
	    // [1]Interfaceメソッドの宣言
	    //-----------------
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool AddEs(AddEsPram pADDES_STRUCT);
    	
	    //-----------------
	    // [1]Interfaceメソッドの宣言
	    //-----------------
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetCopyPermissionIndicator(byte uiPermission);
    	
	    //-----------------
	    // [2]Interfaceメソッドの宣言
	    //-----------------
	    //MUX設定
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool M2TS(ref M2TSPram pM2TSPram);
    	
    	
	    //-----------------
	    // [1]Interfaceメソッドの宣言
	    //-----------------
	    //シームレス接続ファイルの情報更新
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool AddStcSequence();
			
	    void SetBDSystemUseDescriptor(MuxBase.BDSystemUseDescriptor SystemUseDescriptor);
	    void SetHdmvCopyControlDescriptor(MuxBase.HdmvCopyControlDescriptor CControlDescrptor);
	    void SetMuxOption(MuxBase.MuxOptionFlags optionFlags);
	
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetApplicationType(MuxBase.MuxAppType applicationType);
	
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool AttachM2ts( ref AttachM2TSParam pAttachM2TSParam);
	
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool ConnectM2ts( string TSFileName);
	
	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetDriveType(MuxBase.MuxDriveType DriveType);

	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetBufferSize(uint OutPutRwBufferSize, uint IntermediatefileRwBufferSize);

	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetAngleMode(TS_Wapper.TSWRAP_AngleMode angleMode);

	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetConnectionMode(MuxBase.MuxConnectionMode connectionMode);

	    [return: MarshalAs(UnmanagedType.U1)]
	    bool Create();

	    [return: MarshalAs(UnmanagedType.U1)]
	    bool SetCaptionServiceDescriptor(ref SetCaptionParam pSetCaptionParam);

	    [return: MarshalAs(UnmanagedType.U1)]
	    bool Clean();

	    string GetTSCoreVersionNumber();

    }

    public partial class CTSWrapper : MuxBase.CMuxBase, ITSComp
    {
	    /// <summary>
	    /// Worker thread started by Create; it is tested with IsAlive before any new Create.
	    /// </summary>
	    private Thread procThread;
	    private ts_comp.CTsMuxer tsMuxer;
	    private ts_comp.CM2ts cm2ts;
	    /// <summary>
	    /// Table of 100 file names allocated by Initialize; Clean does not clear it.
	    /// </summary>
	    private string[] m2tsFileName;
	    private ts_comp.CStcSequence stcSequence;
	    private ts_comp.CProgress progress;
	    private int totalCreateCount;
	    private int createIndex;
	    /// <summary>
	    /// Reset to 0 by Clean; it is not updated anywhere in this file.
	    /// </summary>
	    private int completedNoticeCount;
	    /// <summary>
	    /// -1 after Clean, meaning M2TS has not run yet; Create derives the number of outputs from
	    /// it.
	    /// </summary>
	    private int currentExecIndex;
	    /// <summary>
	    /// Set false by Clean; once set, Create rejects a second call until the next Clean.
	    /// </summary>
	    private bool createDone;
	    private bool canGetProgress;
	    /// <summary>
	    /// True while procThread is suspended; it keeps Pause and Resume from suspending or
	    /// resuming twice.
	    /// </summary>
	    private bool doPause;
	    private bool addStcSequenceDone;
	    private bool alreadyAttached;
	    /// <summary>
	    /// 1 for a BD drive type, 0 for any other.
	    /// </summary>
	    private int mediaType;
	    private uint outPutRwBufferSize;
	    private uint intermediatefileRwBufferSize;
    	
	    /// <summary>
	    /// Runs Initialize, so a fresh wrapper already has the name table and the cleared state
	    /// from Clean.
	    /// </summary>
	    unsafe public CTSWrapper(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base( pED, pWD)
	    {
		    this.Initialize();
	    }

	    [return: MarshalAs(UnmanagedType.U1)]
	    public bool SetDriveType(MuxBase.MuxDriveType driveType)
	    {
		    // Only DRIVE_BD maps to 1; any other drive type falls to 0. The call always returns
		    // true.
		    if (driveType == MuxBase.MuxDriveType.DRIVE_BD)
		    {
			    this.mediaType = 1;
		    }
		    else
		    {
			    this.mediaType = 0;
		    }
		    return(true);
	    }

	    [return: MarshalAs(UnmanagedType.U1)]
	    public bool SetBufferSize(uint outPutBufferSize, uint intermediatefileBufferSize)
	    {
		    // Values are stored without checks, and Clean sets both back to 0.
		    this.outPutRwBufferSize = outPutBufferSize;
		    this.intermediatefileRwBufferSize = intermediatefileBufferSize;
		    return(true);
	    }
    	
	    //-----------------
	    // [2]Interfaceメソッドの実装
	    //-----------------
	    [return: MarshalAs(UnmanagedType.U1)]
	    public bool Create()
	    {
		    // The checks run in a fixed order: running thread, M2TS not called, no attach at index
		    // 0, and already created. Only the first failure is reported.
		    try
		    {
			    if((this.procThread != null) && (this.procThread.IsAlive))
			    {
				    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, "The Mux function under processing is not completed");
				    return(false);
			    }

			    if(this.currentExecIndex < 0)
			    {
				    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, "Not call M2TS function yet");
				    return(false);
			    }

			    // With one pending output (index 0), an attached M2TS is required before creating.
			    if((this.currentExecIndex == 0) && (this.alreadyAttached == false))
			    {
				    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, "There is no attached M2TS.");
				    return(false);
			    }

			    if(this.createDone)
			    {
				    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, "The Create function was already performed");
				    return(false);
			    }

			    // Count is index plus one, e.g. currentExecIndex 2 gives 3 outputs; canGetProgress
			    // is set before the thread starts.
			    this.totalCreateCount = this.currentExecIndex + 1;
			    this.canGetProgress = true;

			    this.procThread = new Thread(new ThreadStart(this.ProcThreadMain));
			    this.procThread.Name = "TS Create Thread";
			    if(this.procThread == null)
			    {
				    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, "Fail to create thread.");
				    return(false);
			    }
    			
			    this.procThread.Start();

		    }
		    catch(Exception e)
		    {
			    // The type is compared exactly, so only MuxApplicationException itself is
			    // rethrown; anything else becomes a system-error report.
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
    				
				    throw e;
    			
			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);
			    return(false);
		
		    }
    		
		    return(true);
	    }
    	
	    // *****************************
	    // TSコア部バージョン取得関数
	    // *****************************
	    unsafe public string GetTSCoreVersionNumber()
	    {
		    // Builds a managed string from the core's version pointer, read up to its terminating
		    // null.
		    return new string(ts_comp.CTsMuxer.version_no_ref());
	    }

	    [return: MarshalAs(UnmanagedType.U1)]
	    unsafe public bool Clean()
	    {
		    try
		    {
			    //内部のクラス、メンバ変数をクリア
			    completedNoticeCount = 0;
			    // -1 makes Create fail until M2TS is called again.
			    currentExecIndex = -1;
			    totalCreateCount = 0;
			    createIndex = 0;

			    stcSequence = null;
			    addStcSequenceDone = false;
			    createDone = false;

			    outPutRwBufferSize = 0;
			    intermediatefileRwBufferSize = 0;

			    // The result of FreeObject becomes Clean's result, and through Clean also
			    // Initialize's.
			    return(this.FreeObject());
		    }
		    catch(Exception e)
		    {
			    // [(c) 2009.09.03] MuxApplicationExceptionは変換せずにスローする
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
                       throw e;

			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);
			    return(false);
		    }
	    }
    	
	    [return: MarshalAs(UnmanagedType.U1)]
	    unsafe public bool Initialize()
	    {
		    try
		    {
			    // Allocated only here, so each Initialize discards any stored names.
			    this.m2tsFileName = new String[100]; //前回作成されたm2tsインターリーブファイル名を格納

			    return(this.Clean());
		    }
		    catch(Exception e)
		    {
			    // [(c) 2009.09.03] MuxApplicationExceptionは変換せずにスローする
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
    				
				    throw e;
    			
			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);
			    return(false);
		    }
	    }

	    [return: MarshalAs(UnmanagedType.U1)]
	    public bool Resume()
	    {
		    try
		    {
			    // A no-op that returns true when there is no live thread or it is not paused.
			    if((this.procThread != null) && (this.procThread.IsAlive))
			    {
				    if(this.doPause)
				    {
					    this.procThread.Resume();
					    this.doPause = false;
				    }
			    }
		    }
		    catch(Exception e)
		    {
			    // [(c) 2009.09.03] MuxApplicationExceptionは変換せずにスローする
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
    				
				    throw e;
    			
			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);
			    return(false);
		    }
    		
		    return(true);
	    }

	    [return: MarshalAs(UnmanagedType.U1)]
	    public bool Pause()
	    {
		    try
		    {
			    // Suspends only a live, not yet paused thread; repeated calls return true without
			    // acting.
			    if((this.procThread != null) && (this.procThread.IsAlive))
			    {
				    if(this.doPause == false)
				    {
					    this.procThread.Suspend();
					    this.doPause = true;
				    }
			    }
		    }
		    catch(Exception e)
		    {
			    // [(c) 2009.09.03] MuxApplicationExceptionは変換せずにスローする
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
    				
				    throw e;
    			
			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);

			    return(false);
		    }
    		
		    return(true);
	    }

	    [return: MarshalAs(UnmanagedType.U1)]
	    public bool Termination(int millisecondsTimeout)
	    {

		    try
		    {
			    if((this.procThread != null) && (this.procThread.IsAlive))
			    {
				    // A suspended thread cannot finish, so it is resumed first; otherwise Join
				    // would just wait out the full timeout.
				    if(this.doPause)
				    {
					    this.procThread.Resume();
					    this.doPause = false;
				    }

				    // Join returns false when the timeout expires, and the thread is then aborted;
				    // procThread is cleared either way.
				    if(this.procThread.Join(millisecondsTimeout) == false)
				    {
					    this.procThread.Abort();
				    }
    				
				    this.procThread = null;
			    }
    			
			    // Runs whether or not a thread existed; its return value is ignored here.
			    this.FreeObject();
		    }
		    catch(Exception e)
		    {
			    // [(c) 2009.09.03] MuxApplicationExceptionは変換せずにスローする
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
    				
				    throw e;
    			
			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);
			    return(false);
		    }

		    return(true);
	    }

	    // *****************************
	    // TSCompクラスから呼び出し
	    // 引数の設定値を、列挙型からHDDMUXの設定値とマッピングして、
	    // フラグ演算にして返却する
	    // *****************************
	    private void SetFlagParam(ref uint Muxflags, MuxBase.FLAG_PARAM fp, uint setflag)
	    {
		    // FLAG_SET ORs the bits in and FLAG_RESET masks them out, e.g. Muxflags 0x5 with
		    // setflag 0x4 gives 0x5 on set and 0x1 on reset. Any other FLAG_PARAM value leaves
		    // Muxflags unchanged.
		    if (fp == MuxBase.FLAG_PARAM.FLAG_SET)
		    {
			    // フラグを立てます
			    Muxflags = Muxflags | setflag;
		    }

		    if (fp == MuxBase.FLAG_PARAM.FLAG_RESET)
		    {
			    // フラグを下ろします
			    Muxflags = Muxflags & ~setflag;
		    }
	    }

	    /// <summary>
	    /// Converts strSrc to an ANSI buffer and copies it into pchDst, which holds at most iMaxLen
	    /// bytes. It returns strLen+1 when the string plus terminator fits, and 0 when it does not.
	    /// With a null pchDst it copies nothing and returns the size needed, so it can be used as a
	    /// size query. Example: "abc" gives 4 with iMaxLen 8 and 0 with iMaxLen 3. On an exception
	    /// it returns -1.
	    /// </summary>
	    unsafe private int Str2Char(String strSrc, sbyte* pchDst, int iMaxLen)
	    {	// 2006.08.22

		    try
		    {
			    // 文字列を ASCII に変換
			    sbyte* lpBuf = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strSrc);
			    // 文字列長
			    int strLen = (int)Module1.strlen(lpBuf);
			    int reqBytes;

			    // コピー先のバッファに十分な領域があるかをチェック
			    if ( pchDst != null )
			    {
				    Module1.strncpy_s( pchDst, (uint)iMaxLen, lpBuf, uint.MaxValue);
				    if (iMaxLen > strLen)
				    {
					    reqBytes = strLen + 1;
				    }
				    else
				    {
					    reqBytes = 0;
				    }
			    }
			    else
			    {
				    reqBytes = strLen + 1;
			    }

			    // ASCII に変換した文字列のメモリ開放
			    IntPtr p_lpBuf = new IntPtr(lpBuf);
			    // The ANSI copy from StringToHGlobalAnsi is freed only after strncpy_s has read
			    // it.
			    System.Runtime.InteropServices.Marshal.FreeHGlobal(p_lpBuf);

			    return (reqBytes);
		    }
		    catch(Exception e)
		    {
			    if (e.GetType() == typeof(MuxBase.MuxApplicationException))
    				
				    throw e;
    			
			    this.ThrowMuxErr(MuxCommon.MuxStatusCode.STATUS_ERR_SYSTEM_ERROR, e.Message);
			    return(-1);
		    }
	    }
    }
}

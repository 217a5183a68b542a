/*
 * Exposes a single shared TS processing wrapper (CTSWrapper) to remote clients, since the class
 * derives from MarshalByRefObject. Many instances can exist, but only the one that wins Initialize
 * owns the static wrapper, recorded in static upToOne. Most operations take the static mutex,
 * check that the caller is the owner and that the wrapper exists, then forward the call; otherwise
 * they report "server time out" through ErrorThrow and return false. Initialize also starts a
 * timer that polls the client's CanConnectionClose callback, and Close gives up ownership so
 * another instance can claim the server. Status changes are broadcast through the static RtsEv
 * event, so the expected order is construct, Initialize, SetExecPCNameAndPort, settings,
 * processing with GetProgress polling, then Termination.
 */
using System;
using System.IO;
using System.Threading;
using System.Timers;
using System.Runtime.CompilerServices;

using MuxBase;
using MuxCommon;
using TS_Wapper;

namespace RemoteTS
{
    #region RemoteTSWapper
    /// <summary>
    /// RemoteTSWapper クラスの説明。
    /// </summary>
    public class RemoteTSWapper : MarshalByRefObject, ITSComp
    {

        /// <summary>
        /// Static, so every instance shares it; it serializes reads and writes of upToOne,
        /// inTSWrapper, clientName and lastDisplayPer in the methods that call WaitOne and
        /// ReleaseMutex.
        /// </summary>
        private static Mutex mut = new Mutex();
        /// <summary>
        /// Client-supplied error callback; ErrDelegate forwards the wrapper's errors to it.
        /// </summary>
        private MuxBase.ErrorDelegate remoteTSErrDelegate;
        /// <summary>
        /// Client-supplied warning callback; WngDelegate forwards the wrapper's warnings to it and
        /// returns the client's answer.
        /// </summary>
        private MuxBase.WarningDelegate remoteTSWngDelegate;
        /// <summary>
        /// Built from the client's delegates in the constructor; ownership failures and caught
        /// exceptions are reported through it.
        /// </summary>
        private CErrThrow ErrorThrow;

        /// <summary>
        /// The instance that currently owns the server, or null when the server is free; Initialize
        /// sets it and Close clears it.
        /// </summary>
        private static RemoteTSWapper upToOne = null;
        /// <summary>
        /// The one wrapper shared by all instances; it is created in Initialize with the owner's
        /// bridge delegates and nulled in Close.
        /// </summary>
        private static CTSWrapper inTSWrapper = null;

        //コネクションのチェックデリゲート
        public delegate bool CanConnectionClose();
        /// <summary>
        /// Polled by the timer every Interval milliseconds; when it returns true, the client is
        /// treated as gone and the server is released.
        /// </summary>
        private CanConnectionClose canCnnectionClose = null;

        /// <summary>
        /// Timer period in milliseconds, so a lost client is noticed within about 20 seconds.
        /// </summary>
        private static int Interval = 20000;

        /// <summary>
        /// Static, set only by the owner in SetExecPCNameAndPort; GetClientName returns it only
        /// while an owner exists.
        /// </summary>
        private static string clientName = "";

        /// <summary>
        /// サーバー状態
        /// </summary>
        public enum RTS_Status : int
        {
            /// <summary>
            /// WAIT is raised on Close and from the finalizer, PAUSE after a successful Pause,
            /// EXCUTE from Initialize and from every GetProgress, and ERROR after an error is
            /// forwarded.
            /// </summary>
            RTS_WAIT = 0,
            RTS_PAUSE = 1,
            RTS_EXCUTE = 2,
            RTS_ERROR = 3,
        }

        /// <summary>
        /// サーバー状態イベント用のイベント引数クラス
        /// </summary>
        public class RTSEventArgs : System.EventArgs
        {
            /// <summary>
            /// RSts is the state, clipName the file being processed (empty except from
            /// GetProgress), and fPer the percentage.
            /// </summary>
            public RTS_Status RSts;
            public string clipName;
            public float fPer;
        }

        /// <summary>
        /// サーバー状態イベント用のデリゲート
        /// </summary>
        public delegate void RTSEventHandler(object sender, RTSEventArgs e);

        /// <summary>サーバー状態イベント</summary>
        public static event RTSEventHandler RtsEv;

        /// <summary>サーバーイベントのハンドラメソッド</summary>
         public void BeginEvent(RTS_Status rtss, string clipName, float Per)
        {
            // The event is static, so subscribers receive status from whichever instance raises
            // it; with no subscribers nothing is raised. The sender is the raising instance.
            if (RtsEv != null)
            {
                RTSEventArgs e = new RTSEventArgs();
                e.RSts = rtss;
                e.clipName = clipName;
                e.fPer = Per;
                RtsEv(this, e);
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="EDelegate"></param>
        /// <param name="WDelegate"></param>
        /// <param name="Check"></param>
        public RemoteTSWapper(ref MuxBase.ErrorDelegate EDelegate, ref MuxBase.WarningDelegate WDelegate, ref CanConnectionClose Check)
        {
            // Only stores the callbacks; the server is not claimed until Initialize, so
            // constructing an instance has no effect on the current owner.
            try
            {
                remoteTSErrDelegate = EDelegate;
                remoteTSWngDelegate = WDelegate;
                canCnnectionClose = Check;
                ErrorThrow = new CErrThrow(EDelegate, WDelegate);
            }
            catch (Exception)
            {
            }

        }
        
        /// <summary>
        /// Only the owner cleans up when it is collected. WAIT is raised here and again inside
        /// Close, so listeners see two WAIT events on this path.
        /// </summary>
        ~RemoteTSWapper()
        {

            if (upToOne == this)
            {
                this.BeginEvent(RTS_Status.RTS_WAIT, "", 0f);
                this.Close();
            }
        }

        /// <summary>
        /// this module uses by CTSWrapper Class. Bridge to remoteTSErrDelegate.
        /// </summary>
        /// <param name="errorInfo">CTSWrapper -> ErrInfo</param>
        private void ErrDelegate(StatusInfo errorInfo)
        {

            try
            {
                // The client is told first and the ERROR state is raised second. A SocketException
                // means the remote client could not be reached and is dropped; any other exception
                // is reported as EECode_RTS_UnknownError with its message.
                remoteTSErrDelegate(errorInfo);
                this.BeginEvent(RTS_Status.RTS_ERROR, "", 0f);
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (Exception e1)
            {
                ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, e1.Message);
            }
        }

        private int WngDelegate(StatusInfo errorInfo)
        {
            try
            {
                // Returns the client's own result. -1 is returned only when the call throws and
                // the exception is caught.
                return remoteTSWngDelegate(errorInfo);
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (Exception e1)
            {
                ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, e1.Message);
            }

            return -1;
        }

        // Specify what you want to happen when the Elapsed event is raised.
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Runs on a timer thread, separate from the client's calls; Cancel takes the mutex
            // itself.
            try
            {
                // 切られたよ
                if (canCnnectionClose())
                {
                    // Cancel comes before Close so that running TS processing is stopped before
                    // the wrapper is terminated and ownership is dropped.
                    this.Cancel();    //TS over write
                    this.Close();     //Client is dead
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                //必ず閉じる・・・
                this.Cancel();
                // A SocketException while calling the remote callback means the client is
                // unreachable, so the same cancel-and-close cleanup is done.
                this.Close();

            }
            catch (Exception e1)
            {
                ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, e1.Message);
            }
        }

        public void SetExecPCNameAndPort(string server_pcNameAndPort, string client_name)
        {
            try{
                // Only the owner may change the target; a non-owner's call is ignored without any
                // error.
                mut.WaitOne();
                if (upToOne == this)
                {
                    clientName = client_name;
                    // The same server name and port go to both the wrapper and the error reporter,
                    // so they refer to the same machine.
                    inTSWrapper.ExecPCNameAndPort = server_pcNameAndPort;
                    ErrorThrow.ExecPCNameAndPort = server_pcNameAndPort;
                }
            }
            finally{
                mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// サーバ機能
        /// サーバーにアクセスして通信設定の初期化を行う。TS処理を開始する
        /// </summary>
        /// <returns>処理状態</returns>
        public bool Initialize()
        {
            try{
                mut.WaitOne();
                // Claims the server only when it is free. Example: A.Initialize returns the
                // wrapper's result; then B.Initialize finds upToOne == A and returns false without
                // reporting an error.
                if (upToOne == null || inTSWrapper == null)
                {
                    upToOne = this;

                    // The delegates are bound to this instance's bridge methods, so wrapper errors
                    // reach this owner's client and also raise ERROR.
                    inTSWrapper = new CTSWrapper(new MuxBase.ErrorDelegate(ErrDelegate),new MuxBase.WarningDelegate(WngDelegate));

                    //★★★　コネクションがきられたかどうかをチェック　★★★
                    aTimer = new System.Timers.Timer(Interval);
                    // Hook up the Elapsed event for the timer. 
                    aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                    aTimer.AutoReset = true;
                    // AutoReset keeps the check running every 20 seconds until Close disposes of
                    // the timer.
                    aTimer.Enabled = true;

                    // EXCUTE is raised before the wrapper's own Initialize runs, whatever that
                    // call returns.
                    this.BeginEvent(RTS_Status.RTS_EXCUTE, "", 0f);
                    // The result is returned from inside the try block; finally still releases the
                    // mutex.
                    return inTSWrapper.Initialize();
                }

            }
            finally{
                mut.ReleaseMutex();
            }

            return false;
        }

        /// <summary>
        /// コピー操作を設定する
        /// </summary>
        /// <param name="uiPermission">コピー操作</param>
        /// <returns>処理状態</returns>
        public bool SetCopyPermissionIndicator(byte uiPermission)
        {

            try{
                mut.WaitOne();
                // Owner-and-wrapper guard used by the forwarding methods. A non-owner gets a
                // "server time out" report instead of a forwarded call, and false is returned if
                // control comes back from ThrowErr.
                if (upToOne == this && inTSWrapper != null)
                {
                    return inTSWrapper.SetCopyPermissionIndicator(uiPermission);
                }
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// 入力動作モードを設定する
        /// </summary>
        /// <param name="connectionMode">接続状態</param>
        /// <returns>処理状態</returns>
        public bool SetConnectionMode(MuxConnectionMode connectionMode)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.SetConnectionMode(connectionMode);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// ストリームの順序を最後に設定する
        /// </summary>
        /// <returns>処理状態</returns>
        public bool AddStcSequence()
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.AddStcSequence();
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// 中間ファイルを指定する
        /// </summary>
        /// <param name="pAttachM2TSParam"> 設定パラメータ</param>
        /// <returns> 処理結果</returns>
        public bool AttachM2ts(ref AttachM2TSParam pAttachM2TSParam)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.AttachM2ts(ref pAttachM2TSParam);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// 中間ファイルを作成する
        /// </summary>
        /// <returns>処理状態</returns>
        public bool Create()
        {
            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                {
                     // Unlike Initialize, Create raises no status event; progress events come only
                     // from GetProgress.
                     return inTSWrapper.Create();
                }
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }
            return false;
        }

        /// <summary>
        ///サーバーの初期化関係を消去する
        /// </summary>
        /// <returns></returns>
        public bool Clean()
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                {
                    // Clean has no else branch, so a non-owner simply gets false with no error
                    // report.
                    return inTSWrapper.Clean();
                }
            }
            finally{
                mut.ReleaseMutex();
            }
            return false;
        }

        /// <summary>
        /// アプリケーションの種類を設定する
        /// </summary>
        /// <param name="applicationType">アプリケーションの種類</param>
        /// <returns>処理状態</returns>
        public bool SetApplicationType(MuxAppType applicationType)
        {
            //切られたかどうかをチェック
            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.SetApplicationType(applicationType);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// 字幕情報記述子を設定する。
        /// </summary>
        /// <param name="pSetCaptionParam">設定パラメータ</param>
        /// <returns>処理結果</returns>
        public bool SetCaptionServiceDescriptor(ref SetCaptionParam pSetCaptionParam)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.SetCaptionServiceDescriptor(ref pSetCaptionParam);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// AngleIDを指定する
        /// </summary>
        /// <param name="angleMode">angle動作が無効・有効</param>
        /// <returns>処理結果</returns>
        public bool SetAngleMode(TSWRAP_AngleMode angleMode)
        {            

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.SetAngleMode(angleMode);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// TS処理モジュールを呼び出します。
        /// </summary>
        /// <param name="pM2TSPram">パラメータ</param>
        /// <returns>処理状態</returns>
        public bool M2TS(ref M2TSPram pM2TSPram)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.M2TS(ref pM2TSPram);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// I/O　バッファサイズを設定する
        /// </summary>
        /// <param name="OutPutRwBufferSize">出力バッファサイズ</param>
        /// <param name="IntermediatefileRwBufferSize">入力バッファサイズ</param>
        /// <returns>処理状態</returns>
        public bool SetBufferSize(uint OutPutRwBufferSize, uint IntermediatefileRwBufferSize)
        {
            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.SetBufferSize(OutPutRwBufferSize, IntermediatefileRwBufferSize);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// 入力ファイルを指定する
        /// </summary>
        /// <param name="TSFileName">入力ファイル</param>
        /// <returns>処理結果</returns>
        public bool ConnectM2ts(String TSFileName)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.ConnectM2ts(TSFileName);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");

            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// PIDを指定する
        /// </summary>
        /// <param name="pADDES_STRUCT">種類</param>
        /// <returns>処理状態</returns>
        public bool AddEs(AddEsPram pADDES_STRUCT)
        {

            try{
                mut.WaitOne();
                // Only ownership is checked here, not whether the wrapper is non-null.
                if (upToOne == this)
                    return inTSWrapper.AddEs(pADDES_STRUCT);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        public string GetTSCoreVersionNumber()
        {
            // Reads the static wrapper directly, without the mutex or the owner check, so it works
            // only while a wrapper exists.
            return inTSWrapper.GetTSCoreVersionNumber();
        }

        public string GetMinorVersion()
        {
            // Same as GetTSCoreVersionNumber: a direct read of the shared wrapper.
            return inTSWrapper.GetMinorVersion();
        }

        /// <summary>
        /// ドライブの種類を設定する。
        /// </summary>
        /// <param name="DriveType">ドライブの種類</param>
        /// <returns>処理結果</returns>
        public bool SetDriveType(MuxBase.MuxDriveType DriveType)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    return inTSWrapper.SetDriveType(DriveType);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;

        }

        /// <summary>
        /// Blu-ray Disc システム使用記述子を設定する
        /// </summary>
        /// <param name="SystemUseDescriptor">設定値</param>
        public void SetBDSystemUseDescriptor(MuxBase.BDSystemUseDescriptor SystemUseDescriptor)
        {

            try{
                mut.WaitOne();
                // The void setters give no result to the caller; a non-owner learns of refusal
                // only through the error report.
                if (upToOne == this && inTSWrapper != null)
                    inTSWrapper.SetBDSystemUseDescriptor(SystemUseDescriptor);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }

        }

        /// <summary>
        /// HDMVプログラム用のCopyControl記述子を設定する。
        /// </summary>
        /// <param name="tsDescriptor">設定値</param>
        public void SetHdmvCopyControlDescriptor(MuxBase.HdmvCopyControlDescriptor tsDescriptor)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    inTSWrapper.SetHdmvCopyControlDescriptor(tsDescriptor);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");

            }
            finally{
                mut.ReleaseMutex();
            }

        }

        /// <summary>
        /// 動作オプションを設定する
        /// </summary>
        /// <param name="optionFlags">設定値</param>
        public void SetMuxOption(MuxOptionFlags optionFlags)
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                    inTSWrapper.SetMuxOption(optionFlags);
                else
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
            }
            finally{
                mut.ReleaseMutex();
            }

        }

        /// <summary>
        /// TS処理を中断する
        /// </summary>
        /// <returns>処理状態</returns>
        public bool Cancel()
        {
            try
            {
                // Returns true once the wrapper's Cancel returns; the wrapper's own result is not
                // checked.
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                {
                        inTSWrapper.Cancel();
                        return true;
                }
            }
            catch (MuxApplicationException e)
            {
                // Application exceptions keep their own code by passing through SetErrorInfo;
                // other exceptions become EECode_RTS_CanceNotCsll with their message.
                ErrorThrow.ThrowErr(e);
            }
            catch (Exception e1)
            {
                ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_CanceNotCsll/*124*/, e1.Message);
            }
            finally
            {
                mut.ReleaseMutex();
            }

            return false;
        }

        /// <summary>
        /// TS処理をレジュームする
        /// </summary>
        /// <returns>処理状態</returns>
        public bool Resume()
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                {
                    // Resume raises no event; listeners see EXCUTE again on the next GetProgress
                    // call.
                    return inTSWrapper.Resume();
                }
            }
            finally{
                mut.ReleaseMutex();
            }


            return false;
        }

        /// <summary>
        /// TS処理を一時停止する
        /// </summary>
        /// <returns>処理状態</returns>
        public bool Pause()
        {

            try{
                mut.WaitOne();
                if (upToOne == this && inTSWrapper != null)
                {
                    bool ret = inTSWrapper.Pause();

                    // PAUSE carries the last percentage seen by GetProgress, so a display keeps
                    // its position. Example: if the last poll reported 42.5, PAUSE is raised with
                    // 42.5.
                    if (ret)
                        this.BeginEvent(RTS_Status.RTS_PAUSE, "", lastDisplayPer);

                    return ret;
                }
            }
            finally{
                mut.ReleaseMutex();
            }

            return false;
        }

         /// <summary>
        /// TS_CoreComp プロセスを終了させる。
        /// </summary>
        public bool Termination(int millisecondsTimeout)
        {
            // millisecondsTimeout is not used; Close always waits a fixed 5000 ms, and true is
            // returned even when this instance is not the owner.
            Close();
            return true;
        }


        private void Close()
        {
            // Only the owner tears down. The wrapper is terminated first, then both statics are
            // cleared so that another instance's Initialize can claim the server.
            if (upToOne == this)
            {
                if (inTSWrapper != null)
                    inTSWrapper.Termination(5000);

                upToOne = null;
                inTSWrapper = null;

                // The timer belongs to the owner and is created only in Initialize, so a non-owner
                // never reaches this line.
                aTimer.Close();
                aTimer = null;

                this.BeginEvent(RTS_Status.RTS_WAIT, "", 0f);
            }
        }

        /// <summary>
        /// Static, so it survives across instances; GetProgress writes it and Pause reads it.
        /// </summary>
        private static float lastDisplayPer = 0f;


        /// <summary>
        /// TS処理の進捗状態を返す
        /// </summary>
        /// <param name="ExecuteStatusInfo">実行状況情報</param>
        /// <returns>処理状態</returns>
        public ProgressRetCode GetProgress(out StatusInfo ExecuteStatusInfo)
        {

            try{
                mut.WaitOne();

                // GetProgress reads the wrapper only while this instance owns the server.
                if (upToOne != this || inTSWrapper == null)
                {
                    // The out parameter is assigned on this path too, as C# requires before any
                    // return.
                    ExecuteStatusInfo = default(StatusInfo);
                    ErrorThrow.ThrowErr(MuxStatusCode.EECode_RTS_UnknownError/*125*/, "server time out");
                    return default(ProgressRetCode);
                }

                ProgressRetCode ret = inTSWrapper.GetProgress(out ExecuteStatusInfo);

                // Stored before the event is raised, so a later Pause reports this same value.
                lastDisplayPer = ExecuteStatusInfo.Percentage;

                // EXCUTE is raised on every poll, so events come as often as the client calls
                // GetProgress.
                this.BeginEvent(RTS_Status.RTS_EXCUTE, ExecuteStatusInfo.FileName, ExecuteStatusInfo.Percentage);

                return ret;
            }
            finally{
                mut.ReleaseMutex();
            }


        }

        /// <summary>
        /// Static, so it can be read without an instance; it returns an empty string when nobody
        /// owns the server.
        /// </summary>
        static public string GetClientName()
        {
            if (upToOne != null)
                return clientName;

            return "";
        }

        //上書きするための処理
        private System.Timers.Timer aTimer;

        /// <summary>
        /// Releases the server from outside any instance by closing the current owner, if there is
        /// one.
        /// </summary>
        static public void Abort()
        {
            if(upToOne != null)
                upToOne.Close();
        }


        /// <summary>
        /// Small adapter that lets this class reach CMuxBase's error-reporting members, built from
        /// the client's delegates.
        /// </summary>
        class CErrThrow : MuxBase.CMuxBase
        {
            public CErrThrow(MuxBase.ErrorDelegate EDelegate, MuxBase.WarningDelegate WDelegate)
                : base(EDelegate, WDelegate)
            {
            }
            /// <summary>
            /// The three-string, two-string and one-string overloads forward to ThrowMuxErr with
            /// the same code and texts.
            /// </summary>
            public void ThrowErr(MuxStatusCode MSCode, string InfoString5, string InfoString6, string InfoString7)
            {
                base.ThrowMuxErr(MSCode, InfoString5, InfoString6, InfoString7);
            }
            public void ThrowErr(MuxStatusCode MSCode, string InfoString5, string InfoString6)
            {
                base.ThrowMuxErr(MSCode, InfoString5, InfoString6);
            }

            public void ThrowErr(MuxStatusCode MSCode, string InfoString)
            {
                base.ThrowMuxErr(MSCode, InfoString);
            }

            /// <summary>
            /// The array and exception overloads use SetErrorInfo instead of ThrowMuxErr.
            /// </summary>
            public void ThrowErr(MuxStatusCode MSCode, string[] InfoString)
            {
                base.SetErrorInfo(MSCode, InfoString);
            }


            /// <summary>
            /// Passes an existing application exception on to SetErrorInfo, as Cancel does for
            /// MuxApplicationException.
            /// </summary>
            public void ThrowErr(MuxApplicationException e)
            {
                base.SetErrorInfo(e);
            }

        }
    }



}


#endregion

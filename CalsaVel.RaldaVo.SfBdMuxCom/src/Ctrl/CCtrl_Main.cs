/*
 * Runs a mux job on a worker thread. Start only launches Run, which loads the project XML and then
 * runs the TS, DB and FS stages in that order, checking after each one whether the job was
 * cancelled or failed. Components report through OnError and OnWarning, which lead into
 * ReportError and Report. ReportError lets only the first error through and sets the flag that
 * stops later stages. m_Status keeps the last message for GetStatus, and the callback gets the
 * events in the caller's mask plus the final message, DONE or error. Cancel, Pause and Resume act
 * on whichever component m_pCurrent holds at that moment.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using DBComp;
using MuxBase;
using MuxCommon;
using TS_Wapper;

namespace CalsaVel.RaldaVo.SfBdMuxCom.Ctrl
{
    public enum MessageType
    {
        MUX_TYPE_ERROR = 0,
        MUX_TYPE_STATUS = 1,
        MUX_TYPE_WARNING = 2
    }

    /// <summary>Events the caller asks for (one bit each, same order as SfBdMuxEvent).</summary>
    [Flags]
    public enum MuxEvent
    {
        /// <summary>
        /// One bit per event, so the caller can OR several into the mask Start takes; Report tests
        /// each event against the mask with AND.
        /// </summary>
        MUX_EL_TS_FILE_PERC = 0x0001,
        MUX_EL_FS_FILE_PERC = 0x0002,
        MUX_EL_TS_FILE_DONE = 0x0004,
        MUX_EL_DB_FILE_DONE = 0x0008,
        MUX_EL_FS_FILE_DONE = 0x0010,
        MUX_EL_TS_PROC_DONE = 0x0020,
        MUX_EL_DB_PROC_DONE = 0x0040,
        MUX_EL_FS_PROC_DONE = 0x0080,
        MUX_EL_ALL_DONE = 0x0100,
        MUX_TYPE_ERROR = 0x0200,
        MUX_TYPE_WARNING = 0x0400
    }

    public struct StatusMsg
    {
        public MessageType MsgType;
        public MuxStatusCode StatusNum;
        public string pMsgStr;
        public string pFileName;
        public float Perc;
    }

    /// <summary>
    /// Report discards the int the callback returns.
    /// </summary>
    public delegate int CallBackFunc(StatusMsg StsMsg);

    /// <summary>
    /// The project file Start reads: the clips to mux (TS stage input), the playlists, the disc
    /// folder, and a wdx element with the database description (DB stage input, see DBComp; the
    /// TS stage takes each stream's coding settings from its clip descriptors).
    /// </summary>
    [XmlRoot("SfBdMuxProject")]
    public class CCtrl_Project
    {
        /// <summary>Folder that receives BDMV/ (STREAM, CLIPINF, PLAYLIST, index.bdmv, MovieObject.bdmv).</summary>
        public string DiscFolder;
        /// <summary>
        /// BD25/50 unless the project file sets DriveType.
        /// </summary>
        public MuxDriveType DriveType = MuxDriveType.MUX_BD25_50;
        /// <summary>UDF image of the disc folder, written last when set.</summary>
        public string ImageFile;
        public CLPI[] Clips;
        public MPLSInfo[] PlayLists;
        [XmlAnyElement("wdx")]
        public System.Xml.XmlElement Wdx;
    }

    /// <summary>
    /// The mux controller: runs the stages TS (m2ts + intermediate files) -> DB (BDMV database
    /// files) -> FS (disc file allocation) on a worker thread and reports through the callback.
    /// </summary>
    public partial class CCtrl_Main
    {
        /// <summary>
        /// Wait's pause between progress polls, in milliseconds.
        /// </summary>
        private const int POLL_MS = 100;

        private CallBackFunc m_pCallBack;
        /// <summary>
        /// Events the caller asked for; final messages are sent whatever the mask holds.
        /// </summary>
        private MuxEvent m_eEvents;
        private Thread m_pThread;
        /// <summary>
        /// Component of the running stage, set by RunTS and RunDB and cleared when Run ends.
        /// </summary>
        private IMuxComp m_pCurrent;
        /// <summary>
        /// Last message passed to Report, read by GetStatus; both sides access it under m_Sync.
        /// </summary>
        private StatusMsg m_Status;
        /// <summary>
        /// Written by Cancel on the caller's thread and read by the worker, hence volatile.
        /// </summary>
        private volatile bool m_bCancel;
        /// <summary>
        /// Set once by the first ReportError; Wait and Stopped read it to end the job.
        /// </summary>
        private volatile bool m_bErrorReported;
        private readonly object m_Sync = new object();

        /// <summary>
        /// Starts the job and returns at once; the end (DONE or an error) always comes through the
        /// callback.
        /// </summary>
        public MuxStatusCode Start(string FileName, CallBackFunc cbProc, MuxEvent eEvents)
        {
            // Only one job at a time: while the previous worker is still alive, Start fails with
            // MUX_ACTIVE.
            if (m_pThread != null && m_pThread.IsAlive)
            {
                return MuxStatusCode.MUX_SN_E_MUX_ACTIVE;
            }
            m_pCallBack = cbProc;
            m_eEvents = eEvents;
            // Reset so that a cancel or error from an earlier job does not stop the new one.
            m_bCancel = false;
            m_bErrorReported = false;
            // Start returns SUCCESS even when the project later fails to load, because that error
            // arrives through the callback.
            m_pThread = new Thread(() => Run(FileName));
            m_pThread.Name = "BD Mux Control Thread";
            m_pThread.Start();
            return MuxStatusCode.MUX_SN_S_SUCCESS;
        }

        public void GetStatus(ref StatusMsg status)
        {
            lock (m_Sync)
            {
                // The struct is copied under the lock, so the caller never sees a half-written
                // message.
                status = m_Status;
            }
        }

        public void Cancel()
        {
            // The flag is set first so that Wait and Stopped report the stop as ABORTED. The
            // current component is then read once into a local, so a concurrent clear by Run
            // cannot null it between the check and the call.
            m_bCancel = true;
            IMuxComp comp = m_pCurrent;
            if (comp != null)
            {
                comp.Cancel();
            }
        }

        public void Pause()
        {
            IMuxComp comp = m_pCurrent;
            if (comp != null)
            {
                comp.Pause();
            }
        }

        public void Resume()
        {
            IMuxComp comp = m_pCurrent;
            if (comp != null)
            {
                comp.Resume();
            }
        }

        /// <summary>
        /// Any exception ends the job with one error report: a MuxApplicationException carries its
        /// own status info, and anything else is wrapped as MUX_EXCEPTION with its message.
        /// </summary>
        private void Run(string FileName)
        {
            try
            {
                if (string.IsNullOrEmpty(FileName))
                {
                    throw new MuxApplicationException(Info(MuxStatusCode.MUX_SN_E_EMPTY_FILENAME, "", FileName));
                }
                CCtrl_Project project = Load(FileName);
                // The BDMV folder under the disc folder, where the DB stage writes its files.
                string bdmv = Path.Combine(project.DiscFolder, "BDMV");
                RunTS(project);
                // Stopped reports a pending cancel and returns whether an error has been reported,
                // so each later stage runs only on a clean result.
                if (Stopped()) return;
                RunDB(project, FileName, bdmv);
                if (Stopped()) return;
                RunFS(project, bdmv);
                if (Stopped()) return;
                // Passed as final, so the callback gets DONE even when MUX_EL_ALL_DONE is not in
                // the mask.
                Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE, null, project.DiscFolder, 100, MuxEvent.MUX_EL_ALL_DONE, true);
            }
            catch (MuxApplicationException e)
            {
                ReportError(e.MuxErrorInfo);
            }
            catch (Exception e)
            {
                ReportError(Info(MuxStatusCode.MUX_SN_E_EXCEPTION, e.Message, FileName));
            }
            finally
            {
                // Cleared on every exit, so later calls to Cancel, Pause or Resume reach no
                // finished component.
                m_pCurrent = null;
            }
        }

        /// <summary>
        /// Deserializes the project and requires DiscFolder, Clips and PlayLists. XML and IO errors
        /// become MuxApplicationException, which Run turns into an error report.
        /// </summary>
        private static CCtrl_Project Load(string FileName)
        {
            try
            {
                using (var reader = File.OpenRead(FileName))
                {
                    var project = (CCtrl_Project)new XmlSerializer(typeof(CCtrl_Project)).Deserialize(reader);
                    // An empty Clips or PlayLists array passes this check; only a missing one
                    // fails.
                    if (project.Clips == null || project.PlayLists == null || string.IsNullOrEmpty(project.DiscFolder))
                    {
                        throw new MuxApplicationException(Info(MuxStatusCode.MUX_SN_E_XML_INVALID_ITEMCOUNT, "DiscFolder, Clips, PlayLists", FileName));
                    }
                    return project;
                }
            }
            catch (InvalidOperationException e)
            {
                // XmlSerializer's outer message only says the document has an error, so the inner
                // exception's message is used when there is one.
                throw new MuxApplicationException(Info(MuxStatusCode.MUX_SN_E_INVALID_XML, (e.InnerException ?? e).Message, FileName));
            }
            catch (IOException e)
            {
                throw new MuxApplicationException(Info(MuxStatusCode.MUX_SN_E_IO, e.Message, FileName));
            }
        }

        //==========================
        // TS: one m2ts (and its intermediate files) per clip
        //==========================
        private void RunTS(CCtrl_Project project)
        {
            // One wrapper serves every clip; Clean is called before each clip's settings are
            // applied.
            CTSWrapper ts = new CTSWrapper(OnError, OnWarning);
            m_pCurrent = ts;
            foreach (CLPI clip in project.Clips)
            {
                string m2tsName = clip.fileName + ".m2ts";
                ts.Clean();
                ts.SetDriveType(project.DriveType);
                // Without clipInfo, the application type falls back to movie applications, and the
                // recording rate further down falls back to 0.
                ts.SetApplicationType(clip.clipInfo != null ? clip.clipInfo.ApplicationType : MuxAppType.MUX_APPTYPE_MOVIE_APPLICATIONS);
                ts.SetCopyPermissionIndicator(clip.tpExtraHeader != null ? clip.tpExtraHeader.copy_permission_indicator : (byte)0);
                if (clip.muxOption != null) ts.SetMuxOption(clip.muxOption);
                if (clip.tsDescriptor != null)
                {
                    ts.SetBDSystemUseDescriptor(clip.tsDescriptor.systemUseDescriptor);
                    ts.SetHdmvCopyControlDescriptor(clip.tsDescriptor.copyControlDescrptor);
                }
                M2TSPram m2ts = new M2TSPram();
                m2ts.TSPathName = Path.Combine(clip.m2tsDirList.TS_M2TS_output_dir, m2tsName);
                m2ts.BaseIntermediateFileDir = clip.m2tsDirList.TS_Intermediatefile_dir;
                ts.M2TS(ref m2ts);
                // No AddStcSequence call comes before the first sequence, only before each later
                // one, so the streams of sequence i follow the i-th call.
                for (int i = 0; i < clip.stcSequenceInfo.Length; i++)
                {
                    if (i > 0) ts.AddStcSequence();
                    foreach (ESData es in clip.stcSequenceInfo[i].EsDataInfo)
                    {
                        ts.AddEs(EsParam(project.Wdx, clip, es));
                    }
                }
                AttachM2TSParam attach = new AttachM2TSParam();
                attach.TSFileName = m2tsName;
                attach.ulRecRate = clip.clipInfo != null ? clip.clipInfo.TSRecordingRate : 0;
                ts.AttachM2ts(ref attach);
                ts.Create();
                // On failure Wait has already terminated the component and reported the error, so
                // this return leaves Run's Stopped check to end the job.
                if (!Wait(ts, MuxEvent.MUX_EL_TS_FILE_PERC)) return;
                Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE_TS, null, m2ts.TSPathName, 100, MuxEvent.MUX_EL_TS_FILE_DONE, false);
            }
            ts.Termination(5000);
            Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE_TS, null, null, 100, MuxEvent.MUX_EL_TS_PROC_DONE, false);
        }

        /// <summary>
        /// Builds one stream's AddEs parameters. The coding type comes from the clip's program info
        /// by PID, defaulting to MPEG-4 video, and the type-specific codes come from the wdx clip
        /// descriptor.
        /// </summary>
        private static AddEsPram EsParam(System.Xml.XmlElement wdx, CLPI clip, ESData es)
        {
            StreamCodingType type = StreamCodingType.SCT_MPEG4_VIDEO;
            if (clip.programInfo != null && clip.programInfo.StreamInfo != null)
            {
                foreach (StreamsInPS s in clip.programInfo.StreamInfo)
                {
                    // There is no break, so when several entries share the PID, the last one with
                    // coding info wins.
                    if (s.StreamPID == es.Stream_PID && s.StreamCodingInfo != null) type = s.StreamCodingInfo.Type;
                }
            }
            // the stream's frame rate, presentation type and sampling frequency codes in the clip
            // descriptor (absent: 0, the muxer's defaults); it holds no LPCM sample size: 16 bits
            System.Xml.XmlNode info = wdx == null ? null : wdx.SelectSingleNode("CLIPDescriptorFile[@name='" + clip.fileName
                + "']//Stream_in_ps[stream_PID='" + es.Stream_PID + "']/streamCodingInfo");
            // Reads a child node's text as a byte, giving 0 when the node or the whole descriptor
            // is missing. Non-numeric text or a value above 255 throws, and Run reports that as
            // MUX_EXCEPTION.
            Func<string, byte> code = name => Convert.ToByte(info?.SelectSingleNode(name)?.InnerText ?? "0");
            // LPCM audio gets channel assignment and sampling frequency codes; MPEG-2 video and
            // MPEG-4 video, dependent or not, get a frame rate code. Every other type gets a plain
            // AddEsPram.
            AddEsPram p = type == StreamCodingType.SCT_HDMV_LPCM_AUDIO
                ? new AddEsPramLpcmAudio { ChannelAssignment = code("pAudio/audio_presentation_type"), SamplingFrequency = code("pAudio/sampling_frequency"), BitsPerSample = 1 }
                : type == StreamCodingType.SCT_MPEG2_VIDEO ? new AddEsPramMpeg2Video { FrameRate = code("pVideo/frame_rate") }
                : type == StreamCodingType.SCT_MPEG4_VIDEO || type == StreamCodingType.SCT_MPEG4_DEPENDENT_VIDEO
                ? new AddEsPramMpeg4Video { FrameRate = code("pVideo/frame_rate") }
                : new AddEsPram();
            p.StreamType = type;
            p.VesFileName = es.VES_InputFileName;
            p.MuiFileName = es.MUI_InputFileName;
            p.OuiFileName = es.OUI_InputFileName;
            p.Pid = Convert.ToUInt32(es.Stream_PID);
            p.StartPts = es.StreamPresentationStartTime;
            p.ESData_RwBufferSize = es.ESData_RwBufferSize;
            return p;
        }

        //==========================
        // DB: index.bdmv, MovieObject.bdmv, PLAYLIST/*.mpls, CLIPINF/*.clpi
        //==========================
        private void RunDB(CCtrl_Project project, string FileName, string bdmv)
        {
            // Derives the clip-side database information from the clips and playlists; a false
            // result stops the job with INV_PARAM.
            MuxParam param = new MuxParam();
            if (!param.Make_MuxParam(project.Clips, project.PlayLists))
            {
                throw new MuxApplicationException(Info(MuxStatusCode.MUX_SN_E_INV_PARAM, "Clips, PlayLists", FileName));
            }
            DbInformation_SeenFromClip[] clips = param.ClipInfo.ToArray();
            MPLSInfo[] playLists = project.PlayLists;

            CDBComp db = new CDBComp(OnError, OnWarning);
            m_pCurrent = db;
            db.Initialize();
            db.SetMoviePlayLists(ref playLists);
            db.SetDbInformation_SeenFromClip(ref clips);
            db.Create(FileName, bdmv, null);
            // Event 0 makes Wait poll without sending percentages, so the DB stage reports only
            // its PROC_DONE.
            if (!Wait(db, 0)) return;
            db.Termination(5000);
            Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE_DB, null, bdmv, 100, MuxEvent.MUX_EL_DB_PROC_DONE, false);
        }

        /// <summary>
        /// Polls a component until it ends; reports its percentage as eventPerc. False when it
        /// failed or the job was cancelled (the error is reported).
        /// </summary>
        private bool Wait(IMuxComp comp, MuxEvent eventPerc)
        {
            // Each pass reads the progress once. DONE returns true, and an error ends the loop
            // with false; otherwise the percentage is sent and the loop sleeps.
            while (true)
            {
                StatusInfo info;
                ProgressRetCode ret = comp.GetProgress(out info);
                if (ret == ProgressRetCode.PRC_DONE)
                {
                    return true;
                }
                // The flag also catches an error a component reported through OnError while
                // GetProgress still shows it running.
                if (ret == ProgressRetCode.PRC_ERROR || m_bErrorReported)
                {
                    comp.Termination(5000);
                    // After Cancel the report is ABORTED with the component's file; otherwise it
                    // is the component's own status. ReportError drops it when an error is already
                    // out.
                    ReportError(m_bCancel ? Info(MuxStatusCode.MUX_SN_E_ABORTED, "", info.FileName) : info);
                    return false;
                }
                if (eventPerc != 0)
                {
                    // Percentages are sent only for a nonzero event and are not final, so the mask
                    // filters them.
                    Report(MessageType.MUX_TYPE_STATUS, info.StatusNum, null, info.FileName, info.Percentage, eventPerc, false);
                }
                Thread.Sleep(POLL_MS);
            }
        }

        /// <summary>True when the job ended in an error or was cancelled (reported as aborted).</summary>
        private bool Stopped()
        {
            // A cancel is reported here as ABORTED. If Wait already reported an error, ReportError
            // drops this one, and in either case the method returns true.
            if (m_bCancel)
            {
                ReportError(Info(MuxStatusCode.MUX_SN_E_ABORTED, "", null));
            }
            return m_bErrorReported;
        }

        private void OnError(StatusInfo ErrorInfo)
        {
            ReportError(ErrorInfo);
        }

        /// <summary>
        /// Warnings go out as non-final MUX_TYPE_WARNING events and never set the error flag, so
        /// the job goes on.
        /// </summary>
        private int OnWarning(StatusInfo WarningInfo)
        {
            Report(MessageType.MUX_TYPE_WARNING, WarningInfo.StatusNum, WarningInfo.ResultTemplate1, WarningInfo.FileName, WarningInfo.Percentage, MuxEvent.MUX_TYPE_WARNING, false);
            return 0;
        }

        /// <summary>The first error ends the job; later ones (the same failure seen again) are dropped.</summary>
        private void ReportError(StatusInfo info)
        {
            // Test and set under the lock, so when two threads report at once, only one error is
            // sent.
            lock (m_Sync)
            {
                if (m_bErrorReported) return;
                m_bErrorReported = true;
            }
            // Passed as final, so the error reaches the callback even when MUX_TYPE_ERROR is not
            // in the mask.
            Report(MessageType.MUX_TYPE_ERROR, info.StatusNum, info.ResultTemplate1, info.FileName, info.Percentage, MuxEvent.MUX_TYPE_ERROR, true);
        }

        /// <summary>
        /// Sends an event the caller asked for; the event that ends the job (DONE or error) is
        /// always sent, as Start's caller waits for it.
        /// </summary>
        private void Report(MessageType type, MuxStatusCode code, string msg, string file, float perc, MuxEvent ev, bool final)
        {
            // m_Status is updated for every report, including those the mask filters out, so
            // GetStatus always shows the latest one.
            StatusMsg status = new StatusMsg { MsgType = type, StatusNum = code, pMsgStr = msg, pFileName = file, Perc = perc };
            lock (m_Sync)
            {
                m_Status = status;
            }
            // The callback runs outside the lock, on whichever thread called Report.
            if ((final || (m_eEvents & ev) != 0) && m_pCallBack != null)
            {
                m_pCallBack(status);
            }
        }

        private static StatusInfo Info(MuxStatusCode code, string msg, string file)
        {
            // Infos built here carry Percentage -1, which Report passes on as Perc.
            return new StatusInfo { StatusNum = code, ResultTemplate1 = msg, FileName = file, Percentage = -1 };
        }
    }
}

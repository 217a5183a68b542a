/*
 * Implements the muxer interface of CTSWrapper on the managed ts_comp classes. Callers first open
 * an output with M2TS, which creates a CM2ts and targets its current STC sequence, then add
 * elementary streams with AddEs, optionally starting more sequences with AddStcSequence. Most
 * setters only store values. ProcThreadMain writes the files in order on a worker, updating the
 * counters, error record and flags that GetProgress reads; FreeObject resets that state for the
 * next run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MuxBase;
using MuxCommon;

namespace TS_Wapper
{
    /// <summary>
    /// The rest of CTSWrapper: the interface members that fed the native muxer, written against
    /// the managed ts_comp muxer.
    /// </summary>
    public partial class CTSWrapper
    {
        /// <summary>
        /// Each CM2ts opened by M2TS, in call order; ProcThreadMain creates them by index and
        /// GetProgress takes the current file name from here.
        /// </summary>
        private readonly List<ts_comp.CM2ts> m2tsList = new List<ts_comp.CM2ts>();
        private ts_comp.CNotice notice;
        private byte copyPermission;
        private MuxAppType applicationType = MuxAppType.MUX_APPTYPE_MOVIE_APPLICATIONS;
        private MuxConnectionMode connectionMode = MuxConnectionMode.NON_SEAMLESS_CONNECTION;
        private TSWRAP_AngleMode angleMode;
        private BDSystemUseDescriptor systemUseDescriptor;
        private HdmvCopyControlDescriptor copyControlDescriptor;
        private MuxOptionFlags muxOption;
        private SetCaptionParam captionParam;
        private string connectedM2ts;
        private StatusInfo lastError;
        /// <summary>
        /// Set by Fail on the worker and read by GetProgress, which then reports lastError instead
        /// of progress.
        /// </summary>
        private bool createFailed;

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddEs(AddEsPram pADDES_STRUCT)
        {
            // Streams go into the current file's STC sequence, so M2TS must have been called
            // first, which CheckM2TS checks.
            CheckM2TS();
            if (pADDES_STRUCT == null || !File.Exists(pADDES_STRUCT.VesFileName))
            {
                this.ThrowMuxErr(MuxStatusCode.MUX_SN_E_TS_INVALID_INPUT, pADDES_STRUCT == null ? "null" : pADDES_STRUCT.VesFileName);
                return false;
            }
            // The PID must lie in the range IsInvalidPid allows for the stream type; the error
            // text shows it as four hex digits.
            if (IsInvalidPid(pADDES_STRUCT))
            {
                this.ThrowMuxErr(MuxStatusCode.MUX_SN_E_TS_PID_INVALID, pADDES_STRUCT.Pid.ToString("X4"));
                return false;
            }
            var es = new ts_comp.CEsInfo
            {
                StreamType = (byte)pADDES_STRUCT.StreamType,
                FileName = pADDES_STRUCT.VesFileName,
                Pid = (ushort)pADDES_STRUCT.Pid,
                StartPts = pADDES_STRUCT.StartPts,
            };
            if (pADDES_STRUCT is AddEsPramMpeg4Video)
                es.FrameRate = ((AddEsPramMpeg4Video)pADDES_STRUCT).FrameRate;
            else if (pADDES_STRUCT is AddEsPramMpeg2Video)
                es.FrameRate = ((AddEsPramMpeg2Video)pADDES_STRUCT).FrameRate;
            else if (pADDES_STRUCT is AddEsPramLpcmAudio)
            {
                // BD LPCM codes: channel assignment 1 mono / 3 stereo / 4..11 multi, 1 = 48 kHz
                // and 4 = 96 kHz, bits 1/2/3 = 16/20/24
                var lpcm = (AddEsPramLpcmAudio)pADDES_STRUCT;
                // Byte rate from the BD LPCM codes; e.g. assignment 3, frequency 1 and bits 1 give
                // 2 x 48000 x 2 = 192000 bytes per second. Any frequency code other than 4 or 5
                // counts as 48 kHz, and any bits code other than 1 counts as 3 bytes.
                uint channels = lpcm.ChannelAssignment == 1 ? 1u : lpcm.ChannelAssignment <= 3 ? 2u : 8u;
                uint freq = lpcm.SamplingFrequency == 4 ? 96000u : lpcm.SamplingFrequency == 5 ? 192000u : 48000u;
                uint bytes = lpcm.BitsPerSample == 1 ? 2u : 3u;
                es.BytesPerSecond = channels * freq * bytes;
            }
            // stcSequence is the sequence M2TS or AddStcSequence last made current, so the stream
            // joins the newest sequence of the current file.
            this.stcSequence.EsList.Add(es);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetCopyPermissionIndicator(byte uiPermission)
        {
            this.copyPermission = uiPermission;
            // The value is stored so that M2TS can pass it to files opened later, and it is also
            // applied to the file already open.
            if (this.cm2ts != null)
            {
                this.cm2ts.CopyPermission = uiPermission;
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool M2TS(ref M2TSPram pM2TSPram)
        {
            // currentExecIndex is below zero until the first M2TS; a call whose next index would
            // fall outside m2tsFileName is rejected.
            if (this.currentExecIndex + 1 >= this.m2tsFileName.Length)
            {
                this.ThrowMuxErr(MuxStatusCode.MUX_SN_E_TS_TOO_MANY_M2TS, pM2TSPram.TSPathName);
                return false;
            }
            // One CNotice is shared by every file of this run, so Cancel can abort them all
            // through it.
            if (this.notice == null)
            {
                this.notice = new ts_comp.CNotice();
            }
            this.cm2ts = new ts_comp.CM2ts(pM2TSPram.TSPathName, pM2TSPram.BaseIntermediateFileDir, this.notice, 0);
            this.cm2ts.CopyPermission = this.copyPermission;
            this.m2tsList.Add(this.cm2ts);
            // A new file starts with its own current sequence as the target for AddEs.
            this.stcSequence = this.cm2ts.Current;
            this.addStcSequenceDone = false;
            this.currentExecIndex++;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddStcSequence()
        {
            CheckM2TS();
            // The new sequence becomes the target of later AddEs calls; streams already added stay
            // in the previous one.
            this.stcSequence = new ts_comp.CStcSequence();
            this.cm2ts.Sequences.Add(this.stcSequence);
            this.addStcSequenceDone = true;
            return true;
        }

        public void SetBDSystemUseDescriptor(BDSystemUseDescriptor SystemUseDescriptor)
        {
            this.systemUseDescriptor = SystemUseDescriptor;
        }

        public void SetHdmvCopyControlDescriptor(HdmvCopyControlDescriptor CControlDescrptor)
        {
            this.copyControlDescriptor = CControlDescrptor;
        }

        public void SetMuxOption(MuxOptionFlags optionFlags)
        {
            this.muxOption = optionFlags;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetApplicationType(MuxAppType applicationType)
        {
            this.applicationType = applicationType;
            // Each call builds a new CTsMuxer from the stored media type and the new application
            // type, replacing any earlier muxer.
            this.tsMuxer = new ts_comp.CTsMuxer((uint)this.mediaType, (int)applicationType);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AttachM2ts(ref AttachM2TSParam pAttachM2TSParam)
        {
            CheckM2TS();
            // A rate of zero leaves the file's rate as it was.
            if (pAttachM2TSParam.ulRecRate != 0)
            {
                this.cm2ts.RecRate = pAttachM2TSParam.ulRecRate;
            }
            this.m2tsFileName[this.currentExecIndex] = pAttachM2TSParam.TSFileName;
            this.alreadyAttached = true;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ConnectM2ts(string TSFileName)
        {
            // Only a name already in m2tsFileName, which AttachM2ts fills, is accepted.
            if (Array.IndexOf(this.m2tsFileName, TSFileName) < 0)
            {
                this.ThrowMuxErr(MuxStatusCode.MUX_SN_E_TS_INVALID_INPUT, TSFileName);
                return false;
            }
            this.connectedM2ts = TSFileName;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetAngleMode(TSWRAP_AngleMode angleMode)
        {
            this.angleMode = angleMode;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetConnectionMode(MuxConnectionMode connectionMode)
        {
            this.connectionMode = connectionMode;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetCaptionServiceDescriptor(ref SetCaptionParam pSetCaptionParam)
        {
            this.captionParam = pSetCaptionParam;
            return true;
        }

        public string GetMinorVersion()
        {
            return typeof(CTSWrapper).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Execute while the build thread runs, done after every m2ts is written, error after a
        /// failure or a cancel. The percentage covers all files of this Create.
        /// </summary>
        public ProgressRetCode GetProgress(out StatusInfo ExecuteStatusInfo)
        {
            ExecuteStatusInfo = new StatusInfo();
            // FreeObject clears canGetProgress; until it is set again there is no run to report.
            if (!this.canGetProgress)
            {
                ExecuteStatusInfo.StatusNum = MuxStatusCode.MUX_SN_E_NO_MUX;
                return ProgressRetCode.PRC_ERROR;
            }
            if (this.createFailed)
            {
                ExecuteStatusInfo = this.lastError;
                return ProgressRetCode.PRC_ERROR;
            }
            uint dividend, divisor;
            int status;
            this.progress.GetProgress(out dividend, out divisor, out status);
            // After the last file createIndex equals totalCreateCount, so the index is clamped to
            // the last file.
            int index = Math.Min(this.createIndex, this.totalCreateCount - 1);
            ExecuteStatusInfo.FileName = index >= 0 && index < this.m2tsList.Count ? this.m2tsList[index].TsFile : "";
            if (this.createDone)
            {
                ExecuteStatusInfo.StatusNum = MuxStatusCode.MUX_SN_S_DONE_TS;
                ExecuteStatusInfo.Percentage = 100;
                return ProgressRetCode.PRC_DONE;
            }
            ExecuteStatusInfo.StatusNum = MuxStatusCode.MUX_SN_S_PROC_TS;
            // Each completed file counts 100 and the current file adds its fraction, all divided
            // by the file count; e.g. with 1 of 4 files done and the second at 50 of 200, (100 +
            // 25) / 4 = 31.25.
            ExecuteStatusInfo.Percentage = (this.completedNoticeCount * 100f + dividend * 100f / divisor) / Math.Max(1, this.totalCreateCount);
            return ProgressRetCode.PRC_EXECUTE;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Cancel()
        {
            if (this.notice != null)
            {
                this.notice.Abort();
            }
            return this.Resume();
        }

        private void ProcThreadMain()
        {
            try
            {
                for (this.createIndex = 0; this.createIndex < this.totalCreateCount; this.createIndex++)
                {
                    // Each file starts its progress from zero, which is why GetProgress adds the
                    // completed files separately.
                    this.progress.ResetProgress();
                    // A false return from Create ends the run as aborted; the remaining files are
                    // not written and createDone stays false.
                    if (!this.m2tsList[this.createIndex].Create(this.progress))
                    {
                        Fail(MuxStatusCode.MUX_SN_E_ABORTED, this.m2tsList[this.createIndex].TsFile);
                        return;
                    }
                    this.completedNoticeCount++;
                }
                this.createDone = true;
            }
            catch (Exception e)
            {
                Fail(MuxStatusCode.MUX_SN_E_TS_CREATE_M2TS_ERR, e.Message);
            }
        }

        private void Fail(MuxStatusCode code, string message)
        {
            // Percentage -1 marks the error record, and the message goes into ResultTemplate1.
            // createFailed is set only after lastError is filled.
            this.lastError = new StatusInfo { StatusNum = code, ResultTemplate1 = message, Percentage = -1 };
            this.SetErrorInfo(code, message);
            this.createFailed = true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool FreeObject()
        {
            // Drops the files, muxer and notice, and gives the next run a fresh CProgress with no
            // error.
            this.m2tsList.Clear();
            this.cm2ts = null;
            this.tsMuxer = null;
            this.notice = null;
            this.createFailed = false;
            this.canGetProgress = false;
            this.progress = new ts_comp.CProgress();
            return true;
        }

        private void CheckM2TS()
        {
            if (this.currentExecIndex < 0)
            {
                this.ThrowMuxErr(MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, "Not call M2TS function yet");
            }
        }

        /// <summary>PID ranges the BD format allows per stream type.</summary>
        private static bool IsInvalidPid(AddEsPram p)
        {
            uint pid = p.Pid;
            // Only AC-3 and DTS types from their secondary codes upward count as secondary audio.
            // Any stream type not listed below is checked against 0x1100 to 0x111F, or against
            // 0x1A00 to 0x1A1F when secondary.
            bool secondary = (p is AddEsPramAC3Audio && ((AddEsPramAC3Audio)p).Ac3Type >= AddEsPramAC3Audio.Ac3StreamType.DDP_2ND_LO)
                || (p is AddEsPramDTSAudio && ((AddEsPramDTSAudio)p).DtsType >= AddEsPramDTSAudio.DtsStreamType.DTS_HD_2ND_LO);
            switch (p.StreamType)
            {
                case StreamCodingType.SCT_MPEG4_VIDEO:
                case StreamCodingType.SCT_MPEG4_DEPENDENT_VIDEO:
                    // MPEG-4 video may also use 0x1012 and 0x1013; e.g. PID 0x1012 passes here but
                    // fails for MPEG-2 or VC-1 below.
                    return !((pid >= 0x1011 && pid <= 0x1013) || (pid >= 0x1B00 && pid <= 0x1B1F));
                case StreamCodingType.SCT_MPEG2_VIDEO:
                case StreamCodingType.SCT_VC1_VIDEO:
                    return !(pid == 0x1011 || (pid >= 0x1B00 && pid <= 0x1B1F));
                case StreamCodingType.SCT_PGS:
                    return !(pid >= 0x1200 && pid <= 0x129F);
                case StreamCodingType.SCT_IGS:
                    return !(pid >= 0x1400 && pid <= 0x145F);
                case StreamCodingType.SCT_TEXT_SUBTITLE:
                    return pid != 0x1800;
                default:
                    return secondary ? !(pid >= 0x1A00 && pid <= 0x1A1F) : !(pid >= 0x1100 && pid <= 0x111F);
            }
        }
    }
}

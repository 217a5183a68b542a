/*
 * Answers the device explorer module's host calls in tests with fixed results: media added by the
 * module go into the scripting project's pool, and what is opened in the trimmer or started in
 * preview is recorded in public lists for assertions. Media queries report a 1920 x 1080 file of
 * MediaLengthNanos, readers are handed out only for files that exist, and StartWorker starts work
 * directly, with no progress manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CalsaVel.RaldaVo.DeviceExp;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;
using CalsaVel.Vegas;

namespace DeviceExpTests
{
    /// <summary>
    /// The host's side of the module's COM interfaces, over the scripting API's project: media go
    /// into the project's media pool, transport-stream parts are joined into one file.
    /// </summary>
    public class FakeHost : IGeneralHost, IFileIOHost, IPreviewHost, IProgManHost, IProgManHostStatus
    {
        private readonly Vegas myVegas;
        public readonly List<string> Trimmer = new List<string>();
        public readonly List<string> Previewed = new List<string>();
        /// <summary>
        /// Reported as the length of every file; 50,000,000 ns is 50 ms. Public, so a test can set
        /// another length.
        /// </summary>
        public long MediaLengthNanos = 50000000;
        private bool myPreviewing;

        public FakeHost(Vegas vegas)
        {
            myVegas = vegas;
        }

        /// <summary>
        /// Interop structs carry names as fixed char buffers; the name stops at the first NUL, so
        /// {'a','b','\0','x'} gives ab, and a buffer with no NUL is used whole.
        /// </summary>
        private static string Name(char[] chars)
        {
            int end = Array.IndexOf(chars, '\0');
            return new string(chars, 0, end < 0 ? chars.Length : end);
        }

        public void AddMedia(string fileName) { myVegas.Project.MediaPool.AddMedia(fileName); }
        public void AddMediaToProjectMedia(string fileName) { myVegas.Project.MediaPool.AddMedia(fileName); }
        /// <summary>
        /// Positions and lengths are written as the raw nanosecond count, and the buffer size is
        /// ignored.
        /// </summary>
        public void FormatNanosAsPosition(long nanos, StringBuilder formattedNanos, int cch) { formattedNanos.Append(nanos); }
        public void FormatNanosAsLength(long nanos, StringBuilder formattedNanos, int cch) { formattedNanos.Append(nanos); }
        public void OpenMediaInTrimmer(int count, CalsaVel.RaldaVo.DeviceExp.ClipInfo[] mediaClips)
        {
            for (int i = 0; i < count; i++)
                Trimmer.Add(Name(mediaClips[i].fileName));
        }
        public void GetMediaInfo(string fileName, StringBuilder info, int cch) { info.Append(Path.GetFileName(fileName)); }
        /// <summary>
        /// Opening by preference behaves like opening in the trimmer, so both cases land in
        /// Trimmer.
        /// </summary>
        public void OpenMediaByHostAppPreference(int count, CalsaVel.RaldaVo.DeviceExp.ClipInfo[] mediaClips) { OpenMediaInTrimmer(count, mediaClips); }
        public void GetUsingCustomAppColors(out uint val) { val = 0; }
        public void GetCustomAppColor(uint syscolor, out uint argb) { argb = 0; }
        public void ShowDeviceExplorer() { }

        /// <summary>Frames of a file are one grey picture.</summary>
        private class Reader : IVideoReader
        {
            /// <summary>
            /// The best thumbnail is always frame 0.
            /// </summary>
            public void GetBestThumb(out long frameIndex, IntPtr ptrScan0, int cx, int cy, out int realHR) { frameIndex = 0; GetThumbForIndex(0, ptrScan0, cx, cy, out realHR); }
            public void GetThumbForIndex(long frameIndex, IntPtr ptrScan0, int cx, int cy, out int realHR)
            {
                int[] pixels = new int[cx * cy];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = unchecked((int)0xFF808080);
                System.Runtime.InteropServices.Marshal.Copy(pixels, 0, ptrScan0, pixels.Length);
                // The frame index is returned as the result code, so frame 0 reports 0.
                realHR = (int)frameIndex;
            }
        }

        public void GetIVideoReader(string fileName, out IVideoReader reader, out int realHR)
        {
            // A file that doesn't exist gets no reader and a result of -1.
            reader = File.Exists(fileName) ? new Reader() : null;
            realHR = reader != null ? 0 : -1;
        }
        /// <summary>
        /// No file has a UMID.
        /// </summary>
        public bool GetUMID(string fileName, out RawUmid umid) { umid = new RawUmid(); return false; }
        public void GetMediaInfoDetails(string fileName, ref ImportMediaDetails details)
        {
            details.ntLength = MediaLengthNanos;
            details.iAudioStreams = 1;
            details.iVideoStreams = 1;
            details.iWidth = 1920;
            details.iHeight = 1080;
            details.dPixelAspectRatio = 1.0;
        }
        public void ImportM2TFiles(int count, ImportFileInfo[] mediaClips, string destFileName, IImportStatus statusCallback)
        {
            // The parts are appended in list order to one new file, and progress is reported after
            // each part as i + 1 of count, so three parts report 1/3, 2/3 and 3/3.
            using (FileStream output = File.Create(destFileName))
            {
                for (int i = 0; i < count; i++)
                {
                    byte[] part = File.ReadAllBytes(Name(mediaClips[i].fileName));
                    output.Write(part, 0, part.Length);
                    statusCallback.SetProgress(i + 1, count);
                }
            }
        }
        public void ImportMergeAVIFiles(int count, ImportFileInfo[] mediaClips, string destFileName, IImportStatus statusCallback)
        {
            // Merging AVI files is the same plain concatenation.
            ImportM2TFiles(count, mediaClips, destFileName, statusCallback);
        }

        public bool Start(string fileName, bool listMode) { Previewed.Add(fileName); myPreviewing = true; return true; }
        /// <summary>
        /// The range is ignored; only the file name is recorded.
        /// </summary>
        public bool Start(string fileName, bool listMode, long ntStart, long ntLength) { return Start(fileName, listMode); }
        public bool Stop() { myPreviewing = false; return true; }
        public bool IsPreviewing() { return myPreviewing; }

        /// <summary>
        /// The worker is started directly, with no progress window around it.
        /// </summary>
        public void StartWorker(ProgManWorkerBase worker) { worker.Start(); }
        public void ShowProgress(string description, int percentageDone) { }
    }
}

/*
 * Drives the Blu-ray muxer COM object end to end. Each fact writes a project XML with one AVC plus
 * AC-3 clip and one playlist, runs CSfBdMux in pull or callback mode, and checks the status events
 * and the files written under a per-test temporary folder. Project serializes a CCtrl_Project and
 * appends the wdx.xml database description loaded from the test's base directory. Some facts then
 * edit or corrupt that XML before Start. Initialize always comes before Start. In pull mode events
 * are drained with HasMoreEvents and GetNextEvent, and in callback mode CallBack collects them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.SfBdMuxCom;
using CalsaVel.RaldaVo.SfBdMuxCom.Ctrl;
using MuxBase;
using PipelineTests;
using Xunit;

namespace CalsaVel.RaldaVo.SfBdMuxCom.Tests
{
    public class CSfBdMuxTests : IDisposable
    {
        /// <summary>
        /// xUnit creates an instance per fact, so each fact gets its own folder and no disc output
        /// is shared.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "bdmux_" + Guid.NewGuid().ToString("N"));

        public CSfBdMuxTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes the disc folder, image, intermediates and generated
            // sample streams together.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Records each event pushed in callback mode, adding under a lock on the list, and returns
        /// 0 to the muxer.
        /// </summary>
        class CallBack : ISfWBDMuxCallBack
        {
            public readonly List<SfBdMuxStatusEvent> Events = new List<SfBdMuxStatusEvent>();
            public int OnNextEvent(ref SfBdMuxStatusEvent Event)
            {
                lock (Events) Events.Add(Event);
                return 0;
            }
        }

        /// <summary>A project of one clip (AVC + AC-3) and one playlist, with the DB description of wdx.xml.</summary>
        string Project(string videoFile)
        {
            string disc = Path.Combine(dir, "disc");
            // Clip and playlist both use the file name "00001", which the disc checks expect as
            // 00001.clpi, 00001.mpls and 00001.m2ts. PID 4113 is 0x1011, the video PID read back
            // in the 25p fact.
            var project = new CCtrl_Project
            {
                DiscFolder = disc,
                ImageFile = Path.Combine(dir, "disc.img"),
                Clips = new[] { new CLPI {
                    fileName = "00001",
                    clipInfo = new ClipInfo { ApplicationType = MuxAppType.MUX_APPTYPE_MOVIE_APPLICATIONS, TSRecordingRate = 6000000 },
                    m2tsDirList = new M2TSDirectoryList { TS_M2TS_output_dir = Path.Combine(disc, "BDMV", "STREAM"), TS_Intermediatefile_dir = Path.Combine(dir, "imf", "00001") },
                    programInfo = new ProgramInfo { StreamInfo = new[] {
                        new StreamsInPS { StreamPID = "4113", StreamCodingInfo = new StreamCodingInfo { Type = StreamCodingType.SCT_MPEG4_VIDEO } },
                        new StreamsInPS { StreamPID = "4352", StreamCodingInfo = new StreamCodingInfo { Type = StreamCodingType.SCT_AC3_AUDIO } } } },
                    stcSequenceInfo = new[] { new STCSequenceInfo { PresentationStartTime = 45000, PresentationEndTime = 90000, EsDataInfo = new[] {
                        new ESData { Stream_PID = "4113", VES_InputFileName = videoFile, StreamPresentationStartTime = 45000 },
                        new ESData { Stream_PID = "4352", VES_InputFileName = SampleStreams.Ac3(dir, 10), StreamPresentationStartTime = 45000 } } } },
                } },
                PlayLists = new[] { new MPLSInfo { FileName = "00001",
                    PlayList = new PlayListInfo { PlayItems = new[] { new PlayItemInfo { ClipInfoFileName = "00001" } } },
                    PlayListMark = new[] { new PL_MarkInfo { mark_time_stamp = 45000 } } } },
            };
            var doc = new XmlDocument();
            // The serializer writes through a navigator writer straight into the document. This
            // lets the wdx.xml root be imported as a child of the project root before saving.
            using (XmlWriter w = doc.CreateNavigator().AppendChild())
            {
                new XmlSerializer(typeof(CCtrl_Project)).Serialize(w, project);
            }
            var wdx = new XmlDocument();
            wdx.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wdx.xml"));
            doc.DocumentElement.AppendChild(doc.ImportNode(wdx.DocumentElement, true));
            string path = Path.Combine(dir, "project.xml");
            doc.Save(path);
            return path;
        }

        const uint AllEvents = 0x07FF;

        static void Run(string exe, string args)
        {
            var psi = new System.Diagnostics.ProcessStartInfo(exe, args) { RedirectStandardOutput = true, UseShellExecute = false };
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Standard output is read to its end before WaitForExit, since waiting first could
                // block if the child fills the redirected pipe.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }

        [Fact]
        public void Start_PullMode_ProjectBecomesADiscFolder()
        {
            ISfWBDMux mux = new CSfBdMux();
            Assert.Equal(0, mux.Initialize(SfBdMuxReportMode.SFBDMUX_REPORTMODE_PULL, null));
            // Start in pull mode is expected to return with muxing already finished, so
            // IsMuxingDone is checked right away.
            Assert.Equal(0, mux.Start(Project(SampleStreams.Avc(dir, 30, 10)), AllEvents));
            Assert.True(mux.IsMuxingDone());

            var events = new List<SfBdMuxStatusEvent>();
            while (mux.HasMoreEvents()) events.Add(mux.GetNextEvent());
            // The final event must carry fDone and the DONE status. Earlier events must include
            // the compilation, database and file-system steps, and the file-system step names the
            // stream file.
            SfBdMuxStatusEvent last = events[events.Count - 1];
            Assert.True(last.fDone);
            Assert.Equal(SfBdMuxEventType.SFBDMUX_EVENTTYPE_STATUS, last.eType);
            Assert.Equal(SfBdMuxStatusCode.SFBDMUX_SN_S_DONE, last.eStatusNum);
            Assert.Equal("DISC PREPARE 100 %", last.strMsgStr);
            Assert.Contains(events, e => e.eStatusNum == SfBdMuxStatusCode.SFBDMUX_SN_S_PROC_TS && e.strMsgStr == "PREPARE COMPILATION...");
            Assert.Contains(events, e => e.eStatusNum == SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_DB);
            Assert.Contains(events, e => e.eStatusNum == SfBdMuxStatusCode.SFBDMUX_SN_S_DONE_FS && e.strFileName.EndsWith("00001.m2ts"));

            string bdmv = Path.Combine(dir, "disc", "BDMV");
            foreach (string f in new[] { "index.bdmv", "MovieObject.bdmv", "PLAYLIST/00001.mpls", "CLIPINF/00001.clpi", "STREAM/00001.m2ts" })
            {
                Assert.True(File.Exists(Path.Combine(bdmv, f)), f);
            }
            // the UDF image holds the same files
            string outDir = Path.Combine(dir, "x");
            // 7-Zip extracts the UDF image so that its files can be compared byte for byte with
            // the disc folder.
            Run("7z", "x -o\"" + outDir + "\" \"" + Path.Combine(dir, "disc.img") + "\"");
            Assert.Equal(File.ReadAllBytes(Path.Combine(bdmv, "STREAM", "00001.m2ts")), File.ReadAllBytes(Path.Combine(outDir, "BDMV", "STREAM", "00001.m2ts")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(bdmv, "index.bdmv")), File.ReadAllBytes(Path.Combine(outDir, "BDMV", "index.bdmv")));
            Assert.Equal(0, mux.UnInitialize());
        }

        [Fact]
        public void Start_25pClip_IsMuxedAt25p()
        {
            string path = Project(SampleStreams.Avc(dir, 30, 10));
            var doc = new XmlDocument();
            doc.Load(path);
            // The frame_rate of the video stream (PID 4113) in the CLIP descriptor is set to 3,
            // and the file is saved again before Start reads it.
            doc.SelectSingleNode("//CLIPDescriptorFile//Stream_in_ps[stream_PID='4113']//frame_rate").InnerText = "3";
            doc.Save(path);
            ISfWBDMux mux = new CSfBdMux();
            mux.Initialize(SfBdMuxReportMode.SFBDMUX_REPORTMODE_PULL, null);
            mux.Start(path, AllEvents);

            // the PTS of each video PES (first packet of PID 0x1011 in the 192-byte source packets)
            byte[] d = File.ReadAllBytes(Path.Combine(dir, "disc", "BDMV", "STREAM", "00001.m2ts"));
            var pts = new List<long>();
            // Each 192-byte source packet is a 4-byte header followed by a 188-byte transport
            // packet. Byte 4 is therefore the sync byte, and bytes 5 and 6 hold the PID.
            for (int i = 0; i + 192 <= d.Length; i += 192)
            {
                // Mask 0x5F keeps payload_unit_start and the top PID bits. 0x50 followed by 0x11
                // means a PES start on PID 0x1011.
                if ((d[i + 5] & 0x5F) != 0x50 || d[i + 6] != 0x11) continue;
                // Bit 0x20 of byte 7 flags an adaptation field. Its length byte plus one is
                // skipped to reach the PES header.
                int p = i + 8 + ((d[i + 7] & 0x20) != 0 ? d[i + 8] + 1 : 0);
                // The 33-bit PTS sits in PES bytes 9 to 13 with its marker bits masked off: three
                // bits from byte 9, then eight, seven, eight and seven bits from the rest.
                pts.Add(((long)(d[p + 9] & 0x0E) << 29) | ((long)d[p + 10] << 22) | ((long)(d[p + 11] & 0xFE) << 14) | ((long)d[p + 12] << 7) | ((long)d[p + 13] >> 1));
            }
            Assert.Equal(30, pts.Count);
            // At 25p a frame lasts 90000/25 = 3600 ticks of the 90 kHz clock. The 30th PES, index
            // 29, therefore starts at 45000 + 29*3600 = 149400.
            Assert.Equal(45000 + 29 * 3600, pts[29]);
        }

        [Fact]
        public void Start_CallbackMode_MissingStreamEndsWithAnErrorEvent()
        {
            var cb = new CallBack();
            ISfWBDMux mux = new CSfBdMux();
            mux.Initialize(SfBdMuxReportMode.SFBDMUX_REPORTMODE_CALLBACK, cb);
            // The video file does not exist, so the run must end with an invalid-input error and
            // create no CLIPINF folder.
            mux.Start(Project(Path.Combine(dir, "missing.264")), AllEvents);

            Assert.True(mux.IsMuxingDone());
            // In callback mode events go to the callback and not to the pull queue, so
            // HasMoreEvents is false.
            Assert.False(mux.HasMoreEvents());
            SfBdMuxStatusEvent last = cb.Events[cb.Events.Count - 1];
            Assert.Equal(SfBdMuxEventType.SFBDMUX_EVENTTYPE_ERROR, last.eType);
            Assert.Equal(SfBdMuxStatusCode.SFBDMUX_SN_E_TS_INVALID_INPUT, last.eStatusNum);
            Assert.True(last.fDone);
            Assert.False(Directory.Exists(Path.Combine(dir, "disc", "BDMV", "CLIPINF")));
        }

        [Fact]
        public void Cancel_FromTheFirstEvent_EndsAbortedBeforeTheDatabase()
        {
            ISfWBDMux mux = new CSfBdMux();
            // The callback is built with the mux before Initialize is given the callback, so it
            // can cancel that same mux.
            var cb = new CancellingCallBack(mux);
            mux.Initialize(SfBdMuxReportMode.SFBDMUX_REPORTMODE_CALLBACK, cb);
            mux.Start(Project(SampleStreams.Avc(dir, 30, 10)), AllEvents);

            SfBdMuxStatusEvent last = cb.Events[cb.Events.Count - 1];
            Assert.Equal(SfBdMuxEventType.SFBDMUX_EVENTTYPE_ERROR, last.eType);
            Assert.Equal(SfBdMuxStatusCode.SFBDMUX_SN_E_ABORTED, last.eStatusNum);
            // Cancelling at the first event stops the run before index.bdmv is written.
            Assert.False(File.Exists(Path.Combine(dir, "disc", "BDMV", "index.bdmv")));
        }

        /// <summary>
        /// Listing ISfWBDMuxCallBack again lets this explicit method take over interface calls,
        /// because the base OnNextEvent is not virtual. It then calls the base method to record the
        /// event.
        /// </summary>
        class CancellingCallBack : CallBack, ISfWBDMuxCallBack
        {
            readonly ISfWBDMux mux;
            public CancellingCallBack(ISfWBDMux mux) { this.mux = mux; }
            int ISfWBDMuxCallBack.OnNextEvent(ref SfBdMuxStatusEvent Event)
            {
                // Cancel is called only once, while nothing has been recorded yet.
                if (Events.Count == 0) mux.Cancel();
                return OnNextEvent(ref Event);
            }
        }

        [Fact]
        public void Start_ProjectFileMissingOrInvalid_EndsWithAnErrorEvent()
        {
            ISfWBDMux mux = new CSfBdMux();
            mux.Initialize(SfBdMuxReportMode.SFBDMUX_REPORTMODE_PULL, null);
            mux.Start(Path.Combine(dir, "none.xml"), AllEvents);
            // A missing project file ends with an IO error as the first pulled event.
            Assert.Equal(SfBdMuxStatusCode.SFBDMUX_SN_E_IO, mux.GetNextEvent().eStatusNum);

            string bad = Path.Combine(dir, "bad.xml");
            // The root element is never closed, so the XML cannot be parsed. The same mux is
            // reused for this second Start.
            File.WriteAllText(bad, "<SfBdMuxProject><DiscFolder>x</DiscFolder>");
            mux.Start(bad, AllEvents);
            Assert.Equal(SfBdMuxStatusCode.SFBDMUX_SN_E_INVALID_XML, mux.GetNextEvent().eStatusNum);
        }
    }
}

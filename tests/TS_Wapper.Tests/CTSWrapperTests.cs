/*
 * Drives the local muxing wrapper through its required call order: application type and copy
 * permission, the M2TS target, AddEs for each elementary stream, AttachM2ts and then Create, after
 * which GetProgress is polled until the background work ends. One test checks the produced m2ts
 * packets and the intermediate ifo, CPI and cpi.list files. Another checks that calls out of
 * order, a wrong PID and a missing input are refused with exceptions. A third deletes an input
 * after it was accepted, so the failure shows up during the mux in both the error callback and the
 * final progress status.
 */
using System;
using System.IO;
using System.Threading;
using MuxBase;
using MuxCommon;
using PipelineTests;
using TS_Wapper;
using Xunit;

namespace TS_Wapper.Tests
{
    public class CTSWrapperTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ts_" + Guid.NewGuid().ToString("N"));

        public CTSWrapperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        CTSWrapper Wrapper()
        {
            // Errors are dropped and warnings are answered with 0, so the tests see results only
            // through exceptions and progress.
            return new CTSWrapper(e => { }, w => 0);
        }

        static ProgressRetCode WaitEnd(CTSWrapper ts, out StatusInfo info)
        {
            ProgressRetCode ret;
            while ((ret = ts.GetProgress(out info)) == ProgressRetCode.PRC_EXECUTE) Thread.Sleep(20);
            return ret;
        }

        [Fact]
        public void Create_MuxesVideoAndAudioIntoM2tsAndIntermediateFiles()
        {
            var ts = Wrapper();
            var m2ts = new M2TSPram { TSPathName = Path.Combine(dir, "STREAM", "00001.m2ts"), BaseIntermediateFileDir = Path.Combine(dir, "imf") };
            Assert.True(ts.SetApplicationType(MuxAppType.MUX_APPTYPE_MOVIE_APPLICATIONS));
            Assert.True(ts.SetCopyPermissionIndicator(3));
            Assert.True(ts.M2TS(ref m2ts));
            // 30 pictures with a group size of 10 give three IDR pictures.
            Assert.True(ts.AddEs(new AddEsPramMpeg4Video { StreamType = StreamCodingType.SCT_MPEG4_VIDEO, VesFileName = SampleStreams.Avc(dir, 30, 10), Pid = 0x1011, StartPts = 90000, FrameRate = 4 }));
            Assert.True(ts.AddEs(new AddEsPramAC3Audio { StreamType = StreamCodingType.SCT_AC3_AUDIO, VesFileName = SampleStreams.Ac3(dir, 20), Pid = 0x1100, StartPts = 90000 }));
            var attach = new AttachM2TSParam { TSFileName = "00001.m2ts", ulRecRate = 6000000 };
            Assert.True(ts.AttachM2ts(ref attach));
            Assert.True(ts.Create());

            StatusInfo info;
            Assert.Equal(ProgressRetCode.PRC_DONE, WaitEnd(ts, out info));
            Assert.Equal(MuxStatusCode.MUX_SN_S_DONE_TS, info.StatusNum);

            byte[] m = File.ReadAllBytes(m2ts.TSPathName);
            // Each 192-byte source packet is a 4-byte header followed by a 188-byte transport
            // packet, so the file length divides by 192 and the sync byte 0x47 sits at offset 4.
            Assert.Equal(0, m.Length % 192);
            for (int p = 0; p < m.Length; p += 192)
            {
                Assert.Equal(0x47, m[p + 4]);
                // The top two bits of each packet's first byte carry the copy permission set to 3
                // earlier.
                Assert.Equal(3, m[p] >> 6);               // copy_permission_indicator in TP_extra_header
            }
            // The 13-bit PID of the first transport packet comes from bytes 5 and 6, and 0 means
            // the file starts with the program association table.
            Assert.Equal(0, ((m[5] & 0x1F) << 8) | m[6]);  // PAT first
            // m2ts.ifo: rate, one STC sequence, the packet count
            byte[] ifo = File.ReadAllBytes(Path.Combine(dir, "imf", "m2ts.ifo"));
            // After the 10-byte header the ifo holds the recording rate as a big-endian 32-bit
            // value at bytes 10 to 13, one byte of STC sequence count, and the packet count at
            // bytes 15 to 18, here the file length divided by 192.
            Assert.Equal(6000000u, (uint)(ifo[10] << 24 | ifo[11] << 16 | ifo[12] << 8 | ifo[13]));
            Assert.Equal(1, ifo[14]);
            Assert.Equal((uint)(m.Length / 192), (uint)(ifo[15] << 24 | ifo[16] << 16 | ifo[17] << 8 | ifo[18]));
            // one CPI record per access unit: 30 pictures (3 I) and 20 audio frames
            Assert.Equal(10 + 30 * 17, new FileInfo(Path.Combine(dir, "imf", "SSQ0", "CPI", "1011.cpi")).Length);
            Assert.Equal(10 + 20 * 17, new FileInfo(Path.Combine(dir, "imf", "SSQ0", "CPI", "1100.cpi")).Length);
            // Each list line gives the PID and coding type in hex and a CPI file named after the
            // PID.
            Assert.Equal(new[] { "1011 1b \"1011.cpi\"", "1100 81 \"1100.cpi\"" }, File.ReadAllLines(Path.Combine(dir, "imf", "SSQ0", "CPI", "cpi.list")));
        }

        [Fact]
        public void CallOrder_And_Pid_AreChecked()
        {
            var ts = Wrapper();
            // Create before any setup fails with STATUS_ERR_NOMATCHFUNCTION, and AddStcSequence is
            // refused as well.
            var ex = Assert.Throws<MuxApplicationException>(() => ts.Create());
            Assert.Equal(MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, ex.MuxErrorInfo.StatusNum);
            Assert.Throws<MuxApplicationException>(() => ts.AddStcSequence());

            var m2ts = new M2TSPram { TSPathName = Path.Combine(dir, "a.m2ts"), BaseIntermediateFileDir = dir };
            ts.M2TS(ref m2ts);
            // a single m2ts must be attached before Create
            ex = Assert.Throws<MuxApplicationException>(() => ts.Create());
            Assert.Equal(MuxStatusCode.STATUS_ERR_NOMATCHFUNCTION, ex.MuxErrorInfo.StatusNum);
            // MPEG-2 video on PID 0x1012 is refused as an invalid PID.
            ex = Assert.Throws<MuxApplicationException>(() => ts.AddEs(new AddEsPram { StreamType = StreamCodingType.SCT_MPEG2_VIDEO, VesFileName = SampleStreams.Avc(dir, 1, 1), Pid = 0x1012 }));
            Assert.Equal(MuxStatusCode.MUX_SN_E_TS_PID_INVALID, ex.MuxErrorInfo.StatusNum);
            // A missing input file is already rejected at AddEs.
            ex = Assert.Throws<MuxApplicationException>(() => ts.AddEs(new AddEsPram { StreamType = StreamCodingType.SCT_AC3_AUDIO, VesFileName = Path.Combine(dir, "none.ac3"), Pid = 0x1100 }));
            Assert.Equal(MuxStatusCode.MUX_SN_E_TS_INVALID_INPUT, ex.MuxErrorInfo.StatusNum);
            // ConnectM2ts rejects a name that was never attached.
            Assert.Throws<MuxApplicationException>(() => ts.ConnectM2ts("never.m2ts"));
        }

        [Fact]
        public void Create_MissingInputFileDuringMux_ReportsError()
        {
            StatusInfo reported = new StatusInfo();
            var ts = new CTSWrapper(e => reported = e, w => 0);
            var m2ts = new M2TSPram { TSPathName = Path.Combine(dir, "a.m2ts"), BaseIntermediateFileDir = dir };
            ts.M2TS(ref m2ts);
            string video = SampleStreams.Avc(dir, 2, 1);
            ts.AddEs(new AddEsPram { StreamType = StreamCodingType.SCT_MPEG4_VIDEO, VesFileName = video, Pid = 0x1011 });
            var attach = new AttachM2TSParam { TSFileName = "a.m2ts" };
            ts.AttachM2ts(ref attach);
            // AddEs already checked the file, so removing it now makes the failure surface when
            // Create reads it.
            File.Delete(video);
            ts.Create();

            StatusInfo info;
            Assert.Equal(ProgressRetCode.PRC_ERROR, WaitEnd(ts, out info));
            Assert.Equal(MuxStatusCode.MUX_SN_E_TS_CREATE_M2TS_ERR, info.StatusNum);
            // The same code reaches the error callback and the last progress status.
            Assert.Equal(MuxStatusCode.MUX_SN_E_TS_CREATE_M2TS_ERR, reported.StatusNum);
        }
    }
}

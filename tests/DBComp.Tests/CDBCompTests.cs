/*
 * Builds a one-clip BDMV database with CDBComp and checks the written files byte by byte and
 * through an AVCHD reader. Imf first runs CM2ts to write 00001.m2ts and its intermediate files.
 * Comp initializes CDBComp and feeds it one playlist and one clip pointing at those files, in the
 * order Initialize, playlists, clip information, then Create. Create's outcome is read by polling
 * GetProgress in WaitEnd, and failures arrive through the callback that stores the last StatusInfo
 * in error.
 */
using System;
using System.IO;
using System.Threading;
using DBComp;
using MuxBase;
using MuxCommon;
using PipelineTests;
using Xunit;

namespace DBComp.Tests
{
    public class CDBCompTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "db_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// wdx.xml is looked up next to the test binaries, so it has to be in the output directory.
        /// </summary>
        readonly string wdx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wdx.xml");
        StatusInfo error;

        public CDBCompTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>Intermediate files of clip 00001 as the TS stage leaves them.</summary>
        string Imf()
        {
            string imf = Path.Combine(dir, "imf");
            // The rate 6000000 passed here is what the clip info later holds as its recording
            // rate.
            var m2ts = new ts_comp.CM2ts(Path.Combine(dir, "00001.m2ts"), imf, null, 6000000);
            m2ts.Current.EsList.Add(new ts_comp.CEsInfo { StreamType = 0x1B, Pid = 0x1011, FileName = SampleStreams.Avc(dir, 30, 10), StartPts = 45000, FrameRate = 4 });
            m2ts.Current.EsList.Add(new ts_comp.CEsInfo { StreamType = 0x81, Pid = 0x1100, FileName = SampleStreams.Ac3(dir, 10), StartPts = 45000 });
            Assert.True(m2ts.Create(new ts_comp.CProgress()));
            return imf;
        }

        CDBComp Comp(string imf)
        {
            // The error callback keeps only the latest StatusInfo, which the failure tests read
            // after WaitEnd.
            var db = new CDBComp(e => error = e, w => 0);
            Assert.True(db.Initialize());
            // The playlist mark time 45000 matches the StartPts given to both streams in Imf.
            var mpls = new[] { new MPLSInfo { FileName = "00001",
                PlayList = new PlayListInfo { PlayItems = new[] { new PlayItemInfo { ClipInfoFileName = "00001" } } },
                PlayListMark = new[] { new PL_MarkInfo { ref_to_PlayItem_id = 0, mark_time_stamp = 45000 } } } };
            var clips = new[] { new DbInformation_SeenFromClip { ClipFileName = "00001", Intermediatefile_dir = imf } };
            Assert.True(db.SetMoviePlayLists(ref mpls));
            Assert.True(db.SetDbInformation_SeenFromClip(ref clips));
            return db;
        }

        static ProgressRetCode WaitEnd(CDBComp db)
        {
            StatusInfo info;
            ProgressRetCode ret;
            while ((ret = db.GetProgress(out info)) == ProgressRetCode.PRC_EXECUTE) Thread.Sleep(20);
            return ret;
        }

        /// <summary>
        /// Big-endian reads: bytes 00 5B 8D 80 give 0x5B8D80, which is 6000000.
        /// </summary>
        static uint U32(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }
        static int U16(byte[] b, int i) { return b[i] << 8 | b[i + 1]; }
        /// <summary>
        /// The first 8 bytes of each database file are its ASCII type tag and version, for example
        /// MPLS0200.
        /// </summary>
        static string Head(string path) { return System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 8); }

        [Fact]
        public void Create_WritesTheDatabaseFilesFromXmlAndIntermediateFiles()
        {
            string imf = Imf();
            string bdmv = Path.Combine(dir, "BDMV");
            CDBComp db = Comp(imf);
            Assert.True(db.Create(wdx, bdmv, null));
            Assert.Equal(ProgressRetCode.PRC_DONE, WaitEnd(db));

            Assert.Equal("INDX0200", Head(Path.Combine(bdmv, "index.bdmv")));
            Assert.Equal("MOBJ0200", Head(Path.Combine(bdmv, "MovieObject.bdmv")));
            Assert.Equal("MPLS0200", Head(Path.Combine(bdmv, "PLAYLIST", "00001.mpls")));
            byte[] clpi = File.ReadAllBytes(Path.Combine(bdmv, "CLIPINF", "00001.clpi"));
            Assert.Equal("HDMV0200", Head(Path.Combine(bdmv, "CLIPINF", "00001.clpi")));
            // TS_recording_rate and number_of_source_packets come from m2ts.ifo
            Assert.Equal(6000000u, U32(clpi, 52));
            // Each source packet is 192 bytes, so the count is the .m2ts length divided by 192.
            Assert.Equal((uint)(new FileInfo(Path.Combine(dir, "00001.m2ts")).Length / 192), U32(clpi, 56));
            // EP map: video PID with one entry per I picture (3), audio PID after it
            int ep = (int)U32(clpi, 16) + 6;
            Assert.Equal(2, clpi[ep + 1]);
            Assert.Equal(0x1011, U16(clpi, ep + 2));
            Assert.Equal(3u, U32(clpi, ep + 6) & 0x3FFFF);
            Assert.Equal(0x1100, U16(clpi, ep + 14));
            // index.bdmv: the only title plays movie object 0
            byte[] index = File.ReadAllBytes(Path.Combine(bdmv, "index.bdmv"));
            int indexes = (int)U32(index, 8);
            Assert.Equal(1, U16(index, indexes + 4 + 24));

            // 010's AVCHD reader reads the files back
            var clip = new CalsaVel.RaldaVo.DeviceExp.AVCHD.ClipFile(Path.Combine(bdmv, "CLIPINF", "00001.clpi"));
            Assert.Equal(6000000u, clip.blkClipInfo.TSRecordingRate);
            Assert.Equal(2u, clip.blkProgramInfo.NumberOfStreamsInPS);
            var mpls = new CalsaVel.RaldaVo.DeviceExp.AVCHD.PlaylistFile(Path.Combine(bdmv, "PLAYLIST", "00001.mpls"));
            Assert.Equal(1u, mpls.blkPlayList.NumberOfPlayItems);
            Assert.Equal("00001", mpls.blkPlayList.blkPlayItems[0].ClipInformationFileName);
            Assert.Equal(90000u, mpls.blkPlayList.blkPlayItems[0].OUTTime);

            // a finished generation refuses new input
            var clips = new DbInformation_SeenFromClip[0];
            // Once generation has finished, CDBComp rejects further setup with
            // MUX_INVALID_API_CALLORDER instead of starting over.
            var ex = Assert.Throws<MuxApplicationException>(() => db.SetDbInformation_SeenFromClip(ref clips));
            Assert.Equal(MuxStatusCode.MUX_INVALID_API_CALLORDER, ex.MuxErrorInfo.StatusNum);
        }

        [Fact]
        public void Create_ClipWithoutIntermediateFiles_EndsInError()
        {
            CDBComp db = Comp(Path.Combine(dir, "missing"));
            // Create's return value is not checked here. The missing directory shows up only as
            // PRC_ERROR from polling and as a file access error in the callback.
            db.Create(wdx, Path.Combine(dir, "BDMV"), null);
            Assert.Equal(ProgressRetCode.PRC_ERROR, WaitEnd(db));
            Assert.Equal(MuxStatusCode.MUX_ST_FILE_ACCESS_ERROR, error.StatusNum);
        }

        [Fact]
        public void Create_UnknownElementInXml_EndsInError()
        {
            string bad = Path.Combine(dir, "bad.xml");
            // The unknown field in the index table section makes reading the XML fail with an
            // invalid-parameter status.
            File.WriteAllText(bad, "<wdx><IndexTableFile><no_such_field>1</no_such_field></IndexTableFile></wdx>");
            CDBComp db = Comp(Imf());
            db.Create(bad, Path.Combine(dir, "BDMV"), null);
            Assert.Equal(ProgressRetCode.PRC_ERROR, WaitEnd(db));
            Assert.Equal(MuxStatusCode.MUX_ST_INVALID_PARAMETER, error.StatusNum);
        }
    }
}

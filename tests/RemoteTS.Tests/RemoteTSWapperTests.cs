/*
 * Runs two clients against the shared remote muxing server. Only the first to initialize holds the
 * server and can mux a short video stream into an m2ts; the other is refused at Initialize, Create
 * and GetProgress until the owner terminates. Status changes arrive through the static RtsEv event
 * and are collected into a list that is locked on each access, then checked at the end for an
 * executing state and a final waiting state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MuxBase;
using MuxCommon;
using PipelineTests;
using RemoteTS;
using TS_Wapper;
using Xunit;

namespace RemoteTS.Tests
{
    public class RemoteTSWapperTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "rts_" + Guid.NewGuid().ToString("N"));

        public RemoteTSWapperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static RemoteTSWapper Client()
        {
            // The error and warning callbacks do nothing and the close check always answers false;
            // all three go by ref because the constructor takes them that way.
            ErrorDelegate ed = e => { };
            WarningDelegate wd = w => 0;
            RemoteTSWapper.CanConnectionClose check = () => false;
            return new RemoteTSWapper(ref ed, ref wd, ref check);
        }

        [Fact]
        public void OneClient_MuxesThroughTheServer_OthersAreRefused()
        {
            var states = new List<RemoteTSWapper.RTS_Status>();
            RemoteTSWapper.RTSEventHandler onEvent = (s, e) => { lock (states) states.Add(e.RSts); };
            // RtsEv is static, so the handler is removed in finally so that it stops collecting
            // events for later tests even when an assertion fails.
            RemoteTSWapper.RtsEv += onEvent;
            try
            {
                var owner = Client();
                var other = Client();
                Assert.True(owner.Initialize());
                // The server has one slot, and the first client to initialize takes it.
                Assert.False(other.Initialize());

                var m2ts = new M2TSPram { TSPathName = Path.Combine(dir, "00001.m2ts"), BaseIntermediateFileDir = Path.Combine(dir, "imf") };
                Assert.True(owner.M2TS(ref m2ts));
                Assert.True(owner.AddEs(new AddEsPram { StreamType = StreamCodingType.SCT_MPEG4_VIDEO, VesFileName = SampleStreams.Avc(dir, 5, 5), Pid = 0x1011 }));
                var attach = new AttachM2TSParam { TSFileName = "00001.m2ts" };
                Assert.True(owner.AttachM2ts(ref attach));
                // a client that does not hold the server is turned away
                var ex = Assert.Throws<MuxApplicationException>(() => other.Create());
                Assert.Equal(MuxStatusCode.EECode_RTS_UnknownError, ex.MuxErrorInfo.StatusNum);
                Assert.True(owner.Create());

                StatusInfo info;
                ProgressRetCode ret;
                while ((ret = owner.GetProgress(out info)) == ProgressRetCode.PRC_EXECUTE) Thread.Sleep(20);
                Assert.Equal(ProgressRetCode.PRC_DONE, ret);
                Assert.True(File.Exists(m2ts.TSPathName));
                // nor does it read the owner's progress
                Assert.Throws<MuxApplicationException>(() => other.GetProgress(out _));

                // Termination with a 1000 timeout releases the slot, so the second client can now
                // initialize.
                Assert.True(owner.Termination(1000));
                Assert.True(other.Initialize());          // the slot is free again
                other.Termination(1000);
                lock (states)
                {
                    Assert.Contains(RemoteTSWapper.RTS_Status.RTS_EXCUTE, states);
                    Assert.Equal(RemoteTSWapper.RTS_Status.RTS_WAIT, states[states.Count - 1]);
                }
            }
            finally
            {
                RemoteTSWapper.RtsEv -= onEvent;
            }
        }
    }
}

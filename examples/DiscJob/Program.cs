using System;
using System.IO;
using System.Threading;
using CalsaVel.RaldaVo.SfBdMuxCom;

namespace DiscJob
{
    /// <summary>
    /// The host's part of a disc job: creates the muxer, starts the project file of the command
    /// line in pull mode and prints each event until the done or error event.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DiscJob <project.xml>");
                return 2;
            }
            ISfWBDMux mux = new CSfBdMux();
            mux.Initialize(SfBdMuxReportMode.SFBDMUX_REPORTMODE_PULL, null);
            // Start returns when the job ends: it runs on its own thread while this one pulls the events
            var job = new Thread(() => mux.Start(Path.GetFullPath(args[0]), 0x07FF));
            job.Start();
            SfBdMuxStatusEvent last = new SfBdMuxStatusEvent();
            while (!last.fDone && (job.IsAlive || mux.HasMoreEvents()))
            {
                if (!mux.HasMoreEvents())
                {
                    Thread.Sleep(100);
                    continue;
                }
                last = mux.GetNextEvent();
                Console.WriteLine("{0} {1} {2:0.#}% {3} {4} {5}", last.eType, last.eStatusNum, last.dPerc, last.strMsgStr, last.strFileName, last.strDetails);
            }
            job.Join();
            mux.UnInitialize();
            return last.eType == SfBdMuxEventType.SFBDMUX_EVENTTYPE_ERROR ? 1 : 0;
        }
    }
}

/*
 * Checks how typed addresses become explorer tree paths, and that the worker thread keeps running
 * queued jobs after one fails. A local path starts under the localized computer node with the
 * drive root and its folders, and empty segments are dropped. A UNC path starts under the network
 * node with the server, share and folders. Stop on the worker waits until the job in progress has
 * finished.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalsaVel.RaldaVo.FileExplorer;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.UnifiedExplorer.Tests
{
    /// <summary>
    /// Tests in the "host" collection run one at a time rather than in parallel.
    /// </summary>
    [Collection("host")]
    public class NavigationTests
    {
        [Fact]
        public void TypedAddressBecomesTheTreePathTheExplorerWalks()
        {
            HostEngine engine = new HostEngine();
            Vegas vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            FileSystem fs = new FileSystem();
            string computer = Vegas.LRZ("FileSystem.FileNodeComputer"), network = Vegas.LRZ("FileSystem.FileNodeNetwork");

            List<string> local = ExplorerNavigation.GetPathParts(fs.TranslatePathToSystem(@"C:\Clips\\Day1\"));
            Assert.Equal(new[] { computer, @"C:\", "Clips", "Day1" }, local);
            // The parts are joined with backslashes, and the drive root already ends in one, which
            // gives the doubled separator after "C:".
            Assert.Equal(computer + @"\C:\\Clips\Day1", ExplorerNavigation.GetNavigationPath(fs.TranslatePathToSystem(@"C:\Clips\Day1")));
            Assert.Equal(new[] { network, "srv", "share", "a" }, ExplorerNavigation.GetPathParts(fs.TranslatePathToSystem(@"\\srv\share\a")));
            Assert.Equal(new[] { network, "srv" }, ExplorerNavigation.GetPathParts(fs.TranslatePathToSystem(@"\\srv")));
        }

        [Fact]
        public void HubQueriesRunPastAFailedOneAndStopWaitsForTheRunningOne()
        {
            WorkerThread worker = new WorkerThread();
            ManualResetEventSlim started = new ManualResetEventSlim();
            bool done = false;
            // The first job fails after yielding, so the failure happens inside the worker rather
            // than at Enqueue.
            worker.Enqueue(async () => { await Task.Yield(); throw new IOException("hub unreachable"); });
            worker.Enqueue(async () => { started.Set(); await Task.Delay(200); done = true; });
            Assert.True(started.Wait(5000));
            // The second job is still in its 200 ms delay here, and done being true shows that
            // Stop waited for it.
            worker.Stop();
            Assert.True(done);
        }
    }
}

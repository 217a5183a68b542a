/*
 * Runs the mobile sync module's commands against a host engine. The constructor loads the commands
 * and points each at a temporary sync folder, and DialogDriver answers the dialogs the commands
 * show. Tests save a small project, run SyncToMobile or ManageMobileClips, and then check the sync
 * folder's files, the sidecar XML, the host log and the list the host reads through
 * GetListOfFiles. One test puts in a proxy of the host's COM object whose BeginRender fails, to
 * see how a render that never starts is handled. Sidecar writes a video, thumbnail and sidecar
 * directly for the tests that manage existing clips.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.MobileSync;
using Host;
using Host.Engine;
using HostTests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileSync.Tests
{
    public class MobileSyncTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh folder, which Dispose removes along with everything
        /// written there.
        /// </summary>
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "mobilesync-" + Guid.NewGuid().ToString("N"));
        private readonly string mySyncDir;
        private readonly HostEngine myEngine = new HostEngine();
        private readonly ModuleLoader myLoader;

        public MobileSyncTests()
        {
            mySyncDir = Path.Combine(myDir, "sync");
            Directory.CreateDirectory(mySyncDir);
            myEngine.Vegas = new Vegas(myEngine.COM);
            myLoader = new ModuleLoader(myEngine.Vegas);
            // Loads every command from the module's assembly; Find looks them up by name later.
            myLoader.LoadModules(typeof(MobileSyncModule).Assembly);
            // The sync folder is Documents (Mono: $HOME, read once per process) + the program's folder name;
            // the commands get this test's folder instead.
            foreach (CustomCommand c in myLoader.Commands)
                c.GetType().GetField("defaultSyncPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, mySyncDir);
        }

        public void Dispose()
        {
            Directory.Delete(myDir, true);
        }

        /// <summary>A saved project with one clip on the timeline.</summary>
        private string SavedProject(string name)
        {
            string media = Path.Combine(myDir, "clip.mp4");
            // The media file is written as 100 zero bytes, imported onto the timeline, and then
            // the project is saved under the given name.
            File.WriteAllBytes(media, new byte[100]);
            myEngine.ImportFile(media, true, false);
            string path = Path.Combine(myDir, name);
            myEngine.Vegas.Project.SaveProject(path);
            return path;
        }

        private static void WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Pumps messages every 20 ms until done is true or 20 seconds pass, and returns either
            // way, so callers assert the outcome themselves.
            while (!done() && watch.ElapsedMilliseconds < 20000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private MobileSyncSidecarFile Sidecar(string videoName, string project, bool entire, long startNanos, long endNanos)
        {
            string video = Path.Combine(mySyncDir, videoName);
            File.WriteAllBytes(video, new byte[10]);
            File.WriteAllBytes(Path.ChangeExtension(video, "bmp"), new byte[10]);
            // The fields are set in memory and then written as the sidecar XML next to the video;
            // the thumbnail shares the video's base name with a .bmp extension.
            var f = new MobileSyncSidecarFile(video) { ParentProjectPath = project, EntireProject = entire, StartNanos = startNanos, EndNanos = endNanos,
                                                       VideoFilename = videoName, ThumbnailFilename = Path.ChangeExtension(videoName, "bmp"), LastModifiedDate = DateTime.UtcNow };
            f.Markers.Add(new CalsaVel.Vegas.MobileSync.Marker(42, "intro"));
            f.WriteSidecarFile();
            return f;
        }

        [Fact]
        public void SyncToMobile_RendersTheProjectAndWritesThumbnailAndSidecar_ThenKnowsItIsCurrent()
        {
            // a dot in the project name stays in the clip name
            string project = SavedProject("my.trip.veg");
            // The clip name keeps the whole project name before .veg, followed by -MobileSync-All
            // for an entire-project render.
            string video = Path.Combine(mySyncDir, "my.trip-MobileSync-All.mp4");

            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("OK"), DialogDriver.Click("OK")))
            {
                myLoader.Find("SyncToMobile").Invoke();
                // Rendering goes on after Invoke returns, so the test waits for the last dialog
                // instead of asserting right away.
                WaitFor(() => driver.Pending == 0);
                Assert.Equal(0, driver.Pending);
                Assert.Contains("ready to be synced", driver.Seen.Last());
            }

            Assert.True(File.Exists(video));
            Assert.True(File.Exists(Path.ChangeExtension(video, "bmp")));
            var sidecar = new MobileSyncSidecarFile(video);
            sidecar.initFromExistingXmlDocument();
            Assert.Equal(project, sidecar.ParentProjectPath);
            Assert.True(sidecar.EntireProject);
            Assert.Equal("my.trip-MobileSync-All.mp4", sidecar.VideoFilename);
            Assert.Equal("my.trip-MobileSync-All.bmp", sidecar.ThumbnailFilename);
            // An entire-project sync ends at the project's length.
            Assert.Equal(myEngine.Vegas.Project.Length.Nanos, sidecar.EndNanos);

            // unchanged project: nothing to render again
            DateTime rendered = File.GetLastWriteTimeUtc(video);
            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("OK"), DialogDriver.Click("OK")))
            {
                myLoader.Find("SyncToMobile").Invoke();
                // With nothing to render, both dialogs are handled before Invoke returns.
                Assert.Equal(0, driver.Pending);
                Assert.Contains("already prepared", driver.Seen.Last());
            }
            Assert.Equal(rendered, File.GetLastWriteTimeUtc(video));
        }

        /// <summary>The host's COM object, whose BeginRender refuses every render (E_FAIL).</summary>
        private class RefusingRender : RealProxy
        {
            /// <summary>
            /// The real COM object, which receives every call the proxy passes on.
            /// </summary>
            private readonly IVegasCOM myInner;

            public RefusingRender(IVegasCOM inner) : base(typeof(IVegasCOM)) { myInner = inner; }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // The same args array goes to the call and to the ReturnMessage, so out and ref
                // values flow back to the caller.
                object[] args = call.Args;
                try
                {
                    // BeginRender returns the HRESULT without reaching the inner object, while
                    // every other method runs on it.
                    object result = call.MethodName == "BeginRender" ? unchecked((int)0x80004005) : call.MethodBase.Invoke(myInner, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    // Returns the real exception rather than the reflection wrapper, so callers
                    // see what the host threw.
                    return new ReturnMessage(ex.InnerException, call);
                }
            }
        }

        [Fact]
        public void SyncToMobile_RenderThatFailsToStart_LeavesLaterRendersAlone()
        {
            SavedProject("p.veg");
            string earlier = Path.Combine(mySyncDir, "p-MobileSync-All.mp4");
            // An existing clip under the name this render would use.
            File.WriteAllBytes(earlier, new byte[10]);
            // A new Vegas built over the proxy needs its own loader and command, and the sync path
            // is set on that command only.
            myEngine.Vegas = new Vegas((IVegasCOM)new RefusingRender(myEngine.COM).GetTransparentProxy());
            ModuleLoader loader = new ModuleLoader(myEngine.Vegas);
            loader.LoadModules(typeof(MobileSyncModule).Assembly);
            CustomCommand sync = loader.Find("SyncToMobile");
            sync.GetType().GetField("defaultSyncPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sync, mySyncDir);

            // the dialog, then "prepare the clip again?" without its sidecar
            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("OK"), DialogDriver.Click("OK")))
            {
                sync.Invoke();
                Assert.Equal(0, driver.Pending);
            }
            Assert.Contains(myEngine.Log, l => l.Contains("could not be started"));

            // another render, not this command's, is canceled: the earlier clip stays
            myEngine.Fire(VegasEventID.RenderFinished, new RenderStatusArgs(RenderStatus.Canceled, 0, null));
            Assert.True(File.Exists(earlier));
        }

        [Fact]
        public void SyncToMobile_MissingSyncFolder_ShowsErrorAndRendersNothing()
        {
            SavedProject("p.veg");
            // The folder is deleted after saving, so the command finds no sync folder.
            Directory.Delete(mySyncDir);

            // Only the error message is answered; no render dialog follows it.
            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("OK")))
            {
                myLoader.Find("SyncToMobile").Invoke();
                Assert.Equal(0, driver.Pending);
            }

            Assert.True(myEngine.Log.Any(l => l.Contains("does not exist")), string.Join("\n", myEngine.Log));
            // The command does not create the missing folder.
            Assert.False(Directory.Exists(mySyncDir));
        }

        [Fact]
        public void ManageMobileClips_ListsTheSidecarsAndDeletesTheSelectedClip()
        {
            Sidecar("a-MobileSync-All.mp4", "/p/a.veg", true, 0, 1000);
            Sidecar("b-MobileSync-10_to_20.mp4", "/p/b.veg", false, 10, 20);
            // This file matches the naming pattern but holds no clip data; it is neither listed,
            // since the list has two items, nor deleted.
            File.WriteAllText(Path.Combine(mySyncDir, "other-MobileSync-notes.xml"), "<notes/>");

            // Returns false for a form without a list view; on the list form it selects clip a and
            // clicks Delete.
            Func<Form, bool> deleteFirst = form =>
            {
                ListView list = DialogDriver.AllControls(form).OfType<ListView>().FirstOrDefault();
                if (list == null)
                    return false;
                Assert.Equal(2, list.Items.Count);
                list.Items.Cast<ListViewItem>().First(i => i.Text == "a-MobileSync-All.mp4").Selected = true;
                return DialogDriver.Click("Delete")(form);
            };
            using (DialogDriver driver = new DialogDriver(deleteFirst, DialogDriver.Click("Close")))
            {
                myLoader.Find("ManageMobileClips").Invoke();
                Assert.Equal(0, driver.Pending);
            }

            // Deleting clip a removes its video, thumbnail and sidecar, while clip b and the
            // unrelated XML remain.
            Assert.Equal(new[] { "b-MobileSync-10_to_20.bmp", "b-MobileSync-10_to_20.mp4", "b-MobileSync-10_to_20.xml", "other-MobileSync-notes.xml" },
                         Directory.GetFiles(mySyncDir).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.Contains("New list of sync files", myEngine.Log);

            // the host's list: the remaining sidecar as an XML fragment, markers included
            var builder = new GetListOfFiles();
            // The builder reads its folder from m_syncDirectory, so the test points that field at
            // the test folder directly.
            typeof(GetListOfFiles).GetField("m_syncDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(builder, mySyncDir);
            IListOfSyncFiles list2;
            builder.Build(out list2);
            string xml;
            list2.GetAsXML(out xml);
            // Each sidecar is emitted as a MobileSyncClip element, with its markers written as
            // marker elements that carry offset and text attributes.
            Assert.StartsWith("<MobileSyncClip>", xml);
            Assert.Contains("<VideoFilename>b-MobileSync-10_to_20.mp4</VideoFilename>", xml);
            Assert.Contains("<marker offset=\"42\" text=\"intro\" />", xml);
            Assert.DoesNotContain("a-MobileSync", xml);
        }
    }
}

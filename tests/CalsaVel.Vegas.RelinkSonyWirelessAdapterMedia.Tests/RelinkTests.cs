/*
 * Runs the relink command on a project whose timeline holds proxy files and checks which media it
 * swaps in. Proxies and high-resolution files each carry a 32-byte UMID built by Umid, at byte 40
 * in a proxy and at byte 60 in the MXF-like file. The command pairs files whose UMIDs are equal.
 * DialogDriver answers the command's dialogs in order: Yes, a chosen folder, No, then OK on the
 * closing message, whose text is checked. Parallel test runs are disabled for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.RelinkSonyWirelessAdapterMedia;
using Host;
using Host.Engine;
using HostTests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Relink.Tests
{
    public class RelinkTests : IDisposable
    {
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "relink-" + Guid.NewGuid().ToString("N"));
        private readonly HostEngine myEngine = new HostEngine();
        private readonly ModuleLoader myLoader;

        public RelinkTests()
        {
            Directory.CreateDirectory(myDir);
            myEngine.Vegas = new Vegas(myEngine.COM);
            myLoader = new ModuleLoader(myEngine.Vegas);
            myLoader.LoadModules(typeof(RelinkSonyWirelessAdapterMediaModule).Assembly);
        }

        public void Dispose()
        {
            Directory.Delete(myDir, true);
        }

        private static byte[] Umid(byte id)
        {
            // Every UMID shares the same fixed 13-byte prefix and differs only in its last byte,
            // the id.
            byte[] u = new byte[32];
            new byte[] { 0x06, 0x0A, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x01, 0x01, 0x0D, 0x13, 0x13 }.CopyTo(u, 0);
            u[31] = id;
            return u;
        }

        /// <summary>An MXF-like file whose header metadata carries the UMID.</summary>
        private string WriteMxf(string path, byte id)
        {
            // The files sit in a nested Clip folder below the chosen card folder, so the command
            // has to search subfolders to find them.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] file = new byte[200];
            new byte[] { 0x06, 0x0E, 0x2B, 0x34, 0x02, 0x05, 0x01, 0x01 }.CopyTo(file, 0);
            Umid(id).CopyTo(file, 60);
            File.WriteAllBytes(path, file);
            return path;
        }

        /// <summary>A proxy file that carries the UMID of its source, imported onto the timeline.</summary>
        private string AddProxy(string name, byte sourceId)
        {
            string path = Path.Combine(myDir, name);
            byte[] file = new byte[100];
            Umid(sourceId).CopyTo(file, 40);
            File.WriteAllBytes(path, file);
            // Importing puts each proxy on the timeline as one event and one media entry, in the
            // order of the calls.
            myEngine.ImportFile(path, true, false);
            return path;
        }

        private static Func<Form, bool> ChooseFolder(string folder)
        {
            return form =>
            {
                // the folder dialog of Mono's WinForms: its form belongs to the FolderBrowserDialog
                FieldInfo owner = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
                // owner is read by reflection from Mono's folder dialog form; any other form
                // yields null, and the step waits.
                FolderBrowserDialog dialog = owner?.GetValue(form) as FolderBrowserDialog;
                if (dialog == null)
                    return false;
                // The path goes into the dialog's private field and the form closes with OK, as if
                // the user had picked that folder.
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, folder);
                form.DialogResult = DialogResult.OK;
                return true;
            };
        }

        private string[] TimelineMedia()
        {
            ProjectData data = myEngine.Project.Data;
            // The media path of the active take of every event on every track, in track order and
            // then event order.
            return data.Tracks.SelectMany(t => t.Events).Select(e => data.MediaByID(e.Takes[e.ActiveTake].MediaID).Path).ToArray();
        }

        [Fact]
        public void RelinkSonyWAMedia_ReplacesProxiesByTheFilesWithTheirUmid()
        {
            string proxy1 = AddProxy("C0001S03.MP4", 1);
            string proxy2 = AddProxy("C0002S03.MP4", 2);
            string unmatched = AddProxy("C0003S03.MP4", 3);
            string hires1 = WriteMxf(Path.Combine(myDir, "card", "Clip", "C0001.mxf"), 1);
            string hires2 = WriteMxf(Path.Combine(myDir, "card", "Clip", "C0002.mxf"), 2);
            // No proxy carries id 4, so this file stays unused, and proxy 3 finds no match.
            WriteMxf(Path.Combine(myDir, "card", "Clip", "C0004.mxf"), 4);

            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("Yes"), ChooseFolder(Path.Combine(myDir, "card")),
                                                          DialogDriver.Click("No"), DialogDriver.Click("OK")))
            {
                myLoader.Find("RelinkSonyWAMedia").Invoke();
                Assert.Equal(0, driver.Pending);
                // The closing message counts the two matched proxies.
                Assert.Contains("2 media were relinked", driver.Seen.Last());
            }

            // Events now point to the matched files while the unmatched proxy stays; in the media
            // list the old proxy entries are gone and the relinked files follow the remaining one.
            Assert.Equal(new[] { hires1, hires2, unmatched }, TimelineMedia());
            Assert.Equal(new[] { unmatched, hires1, hires2 }, myEngine.Project.Data.Media.Select(m => m.Path).ToArray());

            // one undo step takes the whole relink back
            myEngine.Project.Undo();
            // A single Undo puts both the timeline and the media list back to the three proxies in
            // their original order.
            Assert.Equal(new[] { proxy1, proxy2, unmatched }, TimelineMedia());
            Assert.Equal(new[] { proxy1, proxy2, unmatched }, myEngine.Project.Data.Media.Select(m => m.Path).ToArray());
        }

        [Fact]
        public void RelinkSonyWAMedia_NoMatchInFolder_KeepsProxyAndAsksForAnotherFolder()
        {
            string proxy = AddProxy("C0003S03.MP4", 3);
            // The folder holds only an id-4 file, so nothing matches: the message says so and both
            // lists keep just the proxy.
            WriteMxf(Path.Combine(myDir, "card", "C0004.mxf"), 4);

            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("Yes"), ChooseFolder(Path.Combine(myDir, "card")),
                                                          DialogDriver.Click("No"), DialogDriver.Click("OK")))
            {
                myLoader.Find("RelinkSonyWAMedia").Invoke();
                Assert.Equal(0, driver.Pending);
                Assert.Contains("No high-resolution media matched", driver.Seen.Last());
            }

            Assert.Equal(new[] { proxy }, TimelineMedia());
            Assert.Equal(new[] { proxy }, myEngine.Project.Data.Media.Select(m => m.Path).ToArray());
        }

        [Fact]
        public void RelinkSonyWAMedia_ProjectWithoutProxies_SaysSo()
        {
            string plain = Path.Combine(myDir, "plain.mp4");
            // Ten zero bytes carry no UMID, so the project has no proxy media; the command says so
            // in one message and leaves the timeline unchanged.
            File.WriteAllBytes(plain, new byte[10]);
            myEngine.ImportFile(plain, true, false);

            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("OK")))
            {
                myLoader.Find("RelinkSonyWAMedia").Invoke();
                Assert.Equal(0, driver.Pending);
                Assert.Contains("No proxy media", driver.Seen.Last());
            }
            Assert.Equal(new[] { plain }, TimelineMedia());
        }
    }
}

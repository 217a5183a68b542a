/*
 * Drives the publish commands end to end with a shown MainForm, an upload outbox under a temporary
 * folder, and an imported clip in a project saved beside it. The module's commands are loaded
 * through ModuleLoader. Each fact invokes a command while a DialogDriver answers the dialogs it
 * opens. It then checks the uploaded files, the upload status and the engine log, and that no
 * rendered MP4 is left next to the project. Parallel test runs are disabled for the whole
 * assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.PublishOFA;
using Host;
using Host.Engine;
using HostTests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PublishOFA.Tests
{
    public class PublishToCommunityTests : IDisposable
    {
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "publish-" + Guid.NewGuid().ToString("N"));
        private readonly HostEngine myEngine = new HostEngine();
        private readonly MainForm myWindow;
        private readonly ModuleLoader myLoader;

        public PublishToCommunityTests()
        {
            Directory.CreateDirectory(myDir);
            myEngine.Vegas = new Vegas(myEngine.COM);
            myWindow = new MainForm(myEngine);
            myEngine.Window = myWindow;
            myWindow.Show();
            myEngine.Upload.OutboxFolder = Path.Combine(myDir, "site");
            // Short upload steps keep the facts fast; the cancel fact raises the delay so Cancel
            // can be pressed while the upload runs.
            myEngine.Upload.StepDelayMilliseconds = 20;
            // a saved project of 10 s in 1920x1080: renders go beside it
            string clip = Path.Combine(myDir, "clip.mp4");
            File.WriteAllBytes(clip, new byte[100]);
            myEngine.ImportFile(clip, true, false);
            // A saved path gives the project a title and a place for renders; the untitled fact
            // clears it again.
            myEngine.Project.Data.FilePath = Path.Combine(myDir, "project.veg");
            myLoader = new ModuleLoader(myEngine.Vegas);
            myLoader.LoadModules(typeof(PublishOFAModule).Assembly);
        }

        public void Dispose()
        {
            myWindow.Close();
            myWindow.Dispose();
            Directory.Delete(myDir, true);
        }

        /// <summary>
        /// A step for the metadata dialog: it fills title and tags by control name and presses OK,
        /// and returns false on any other form so the driver keeps waiting.
        /// </summary>
        private static Func<Form, bool> FillMetaInfo(string title, string tags)
        {
            return form =>
            {
                if (!(form is MetaInfoDialog))
                    return false;
                DialogDriver.Find<TextBox>(form, "tbxTitle").Text = title;
                DialogDriver.Find<TextBox>(form, "tbxTags").Text = tags;
                DialogDriver.Find<Button>(form, "btnOK").PerformClick();
                return true;
            };
        }

        /// <summary>
        /// Returns false until the progress dialog reaches 100, so the driver retries on each tick
        /// and presses the action button only once the upload has finished.
        /// </summary>
        private static Func<Form, bool> CloseWhenUploaded()
        {
            return form =>
            {
                UploadProgressDialog dlg = form as UploadProgressDialog;
                if (dlg == null || dlg.ProgressValue < 100)
                    return false;
                dlg.UserActionButton.PerformClick();
                return true;
            };
        }

        private string[] RenderedFiles()
        {
            // Every MP4 in the folder except the imported clip counts as a render that was left
            // behind.
            return Directory.GetFiles(myDir, "*.mp4").Where(f => Path.GetFileName(f) != "clip.mp4").ToArray();
        }

        [Fact]
        public void PublishToYouTube_RendersUploadsAndRemovesTheRender()
        {
            // The tags contain spaces, a line break, markup and empty entries; the description
            // file expects holiday,sea,b,beach, so entries are trimmed, empties are dropped and
            // <b> becomes b.
            using (DialogDriver driver = new DialogDriver(FillMetaInfo("My Film", " holiday,\r\nsea <b> , ,beach "), CloseWhenUploaded()))
            {
                // Invoke returns after its dialogs close, and by then every step has been used.
                myLoader.Find("PublishToYouTube").Invoke();
                Assert.Equal(0, driver.Pending);
            }
            // Wait lets the upload finish before its files are read.
            myEngine.Upload.Wait();

            // The upload lands under site/YouTube, named after the title entered in the dialog.
            string uploaded = Path.Combine(myDir, "site", "YouTube", "My Film.mp4");
            Assert.True(File.Exists(uploaded));
            string[] render = File.ReadAllLines(uploaded);
            // The render is a text file: a header line, a line naming the template, then property
            // lines such as the stereo 3D mode.
            Assert.Equal("HOST RENDER", render[0]);
            Assert.Contains("Internet 1080p", render[1]);
            Assert.Contains("Stereo 3D: Off", render);
            Assert.Contains("Tags: holiday,sea,b,beach", File.ReadAllText(Path.ChangeExtension(uploaded, ".txt")));
            Assert.DoesNotContain("yt3d", File.ReadAllText(Path.ChangeExtension(uploaded, ".txt")));
            Assert.Contains("Private: True", File.ReadAllText(Path.ChangeExtension(uploaded, ".txt")));
            Assert.Equal(RenderStatus.Complete, myEngine.Upload.LastStatus);
            Assert.Empty(RenderedFiles());
        }

        [Fact]
        public void PublishToVimeo_CanceledUpload_AsksToKeepTheRender()
        {
            // One second per step leaves time for the Cancel step; answering No to the question
            // that follows means the render is not kept.
            myEngine.Upload.StepDelayMilliseconds = 1000;
            using (DialogDriver driver = new DialogDriver(FillMetaInfo("Clip", ""), f => f is UploadProgressDialog && DialogDriver.Click("Cancel")(f), DialogDriver.Click("No")))
            {
                myLoader.Find("PublishToVimeo").Invoke();
                Assert.Equal(0, driver.Pending);
            }

            Assert.Equal(RenderStatus.Canceled, myEngine.Upload.LastStatus);
            // Either there is no Vimeo folder or it is empty, so a canceled upload publishes
            // nothing.
            Assert.False(Directory.Exists(Path.Combine(myDir, "site", "Vimeo")) && Directory.GetFiles(Path.Combine(myDir, "site", "Vimeo")).Any());
            Assert.Empty(RenderedFiles());
        }

        [Fact]
        public void PublishToYouTube_UntitledProject_UploadWaitsForATitle()
        {
            // An empty FilePath makes the project untitled; the step records that OK is disabled
            // and cancels, so no upload starts and the status stays Unknown.
            myEngine.Project.Data.FilePath = "";
            bool? uploadEnabled = null;
            Func<Form, bool> look = form =>
            {
                if (!(form is MetaInfoDialog))
                    return false;
                uploadEnabled = DialogDriver.Find<Button>(form, "btnOK").Enabled;
                return DialogDriver.Click("Cancel")(form);
            };
            using (DialogDriver driver = new DialogDriver(look))
                myLoader.Find("PublishToYouTube").Invoke();

            Assert.False(uploadEnabled);
            Assert.Equal(RenderStatus.Unknown, myEngine.Upload.LastStatus);
        }

        [Fact]
        public void PublishToYouTube_ProjectLongerThanTwelveHours_IsRefused()
        {
            // Stretching the first event to 13 hours, counted in the engine's units per second,
            // takes the project past twelve hours; the command logs an error, shows a message
            // answered with OK, and renders nothing.
            myEngine.Project.Data.Tracks[0].Events[0].Length = 13L * 3600 * ProjectEngine.UnitsPerSecond;
            using (DialogDriver driver = new DialogDriver(DialogDriver.Click("OK")))
                myLoader.Find("PublishToYouTube").Invoke();

            Assert.Contains(myEngine.Log, l => l.StartsWith("Error: The project is too long"));
            Assert.Empty(RenderedFiles());
            Assert.Equal(RenderStatus.Unknown, myEngine.Upload.LastStatus);
        }
    }
}

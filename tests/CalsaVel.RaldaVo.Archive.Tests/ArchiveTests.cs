/*
 * Drives the Vegas archive type end to end against an in-process host engine: each test builds a
 * project in a fresh temp folder, registers the archive module, prepares ArchiveChoices and
 * invokes the type with a QueueDisplay. The archive's work arrives as dispatched actions, which
 * Pump runs one by one on the test thread until Finish or Abort records a result, so the outcome
 * can be checked without a progress window. Further tests cover the settings file that remembers
 * the last archive folder, and FileRoutines.CopyFile on cancel and on an existing target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalsaVel.RaldaVo.Archive;
using CalsaVel.Vegas;
using Host.Engine;
using Xunit;

namespace CalsaVel.RaldaVo.Archive.Tests
{
    /// <summary>Runs the dispatched work on the test thread, as the progress dialog's dispatcher would.</summary>
    class QueueDisplay : IProgressDisplay
    {
        public readonly Queue<Action> Actions = new Queue<Action>();
        /// <summary>
        /// Null while the run is going; set to true by Finish and to false by Abort.
        /// </summary>
        public bool? Succeeded;
        public event CancelledHandler Cancelled;
        /// <summary>
        /// The queue is locked both here and in Pump, so actions can be queued from any thread
        /// while Pump drains them.
        /// </summary>
        public void Dispatch(Action action) { lock (Actions) Actions.Enqueue(action); }
        public void SetProgress(int overallPercent, int currentPercent, string currentLabel) { }
        public void Finish() { Succeeded = true; }
        public void Abort() { Succeeded = false; }
        public void Cancel() { Cancelled(); }

        public void Pump()
        {
            // each step dispatches the next before it returns: an empty queue means the run has ended
            while (Succeeded == null)
            {
                Action a = null;
                lock (Actions) if (Actions.Count > 0) a = Actions.Dequeue();
                // If the queue runs dry, Pump returns with Succeeded still null, and callers see
                // neither success nor failure.
                if (a == null) break;
                a();
            }
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, so tests in the host collection
    /// never overlap.
    /// </summary>
    [Collection("host")]
    public class ArchiveTests : IDisposable
    {
        private readonly HostEngine engine;
        private readonly Vegas.Vegas vegas;
        private readonly string dir;

        public ArchiveTests()
        {
            engine = new HostEngine();
            vegas = new Vegas.Vegas(engine.COM);
            // The engine and the scripting object are linked both ways before any project is
            // touched.
            engine.Vegas = vegas;
            // A GUID-named folder per test keeps runs apart; a and b hold source media and archive
            // receives the output.
            dir = Path.Combine(Path.GetTempPath(), "016-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "a"));
            Directory.CreateDirectory(Path.Combine(dir, "b"));
            Directory.CreateDirectory(Path.Combine(dir, "archive"));
        }

        public void Dispose()
        {
            // Deletion is best effort: an IOException, such as one from a file still open, leaves
            // the folder behind instead of failing the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private string Clip(string sub, string name, int size)
        {
            string path = Path.Combine(dir, sub, name);
            // Bytes count up and wrap at 256, so files of different sizes also differ in content
            // and copies can be told apart by length.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        private IArchiveType RegisteredType()
        {
            Host.ModuleLoader loader = new Host.ModuleLoader(vegas);
            loader.LoadModules(typeof(ArchiveModule).Assembly);
            Assert.Empty(loader.Errors);
            Assert.NotNull(loader.Find("Archive"));
            // The type registered by the loaded module is fetched from the registry under the key
            // vegas.
            return ArchiveTypeRegistry.Instance["vegas"];
        }

        private ArchiveChoices Choices(Project project, IArchiveType type)
        {
            ArchiveChoices choices = new ArchiveChoices(new XmlSettings(Path.Combine(dir, "s.settings")));
            choices.Project = project;
            choices.ArchiveType = type;
            // Given without an extension; the first test finds show.veg in the archive folder.
            choices.ProjectFile = Path.Combine(dir, "archive", "show");
            // Called after the project, type and target are set, so the type can conform the
            // choices to them.
            type.InitialConform(choices);
            return choices;
        }

        [Fact]
        public void ProjectAndMediaAreCopiedRenamedAndSavedInTheArchiveFolder()
        {
            // Both clips are named clip.mp4 in different folders, so archiving them into one
            // folder needs distinct names; their sizes, 3000 and 5000 bytes, tell the copies
            // apart.
            string clipA = Clip("a", "clip.mp4", 3000), clipB = Clip("b", "clip.mp4", 5000);
            Project project = vegas.Project;
            VideoTrack track = project.AddVideoTrack();
            foreach (string clip in new[] { clipA, clipB })
            {
                Media media = project.MediaPool.AddMedia(clip);
                track.AddVideoEvent(Timecode.FromSeconds(0), Timecode.FromSeconds(2)).AddTake(media.GetVideoStreamByIndex(0));
            }
            string source = Path.Combine(dir, "show.veg");
            Assert.True(project.SaveProject(source));

            IArchiveType type = RegisteredType();
            ArchiveChoices choices = Choices(project, type);
            choices.IncludeMedia = true;
            QueueDisplay display = new QueueDisplay();
            type.Invoke(choices, new ArchiveLogger(), display);
            display.Pump();

            Assert.True(display.Succeeded);
            string archived = Path.Combine(dir, "archive", "show.veg");
            Assert.True(File.Exists(archived));
            // Sorting by length matches copies[0] to the 3000-byte clip A and copies[1] to clip B.
            string[] copies = Directory.GetFiles(Path.Combine(dir, "archive"), "clip*.mp4").OrderBy(p => new FileInfo(p).Length).ToArray();
            Assert.Equal(2, copies.Length);
            Assert.Equal(File.ReadAllBytes(clipA), File.ReadAllBytes(copies[0]));
            Assert.Equal(File.ReadAllBytes(clipB), File.ReadAllBytes(copies[1]));
            // the saved archive points at the copies, the open project still at the originals
            string text = File.ReadAllText(archived);
            Assert.Contains(Path.GetFileName(copies[0]), text);
            Assert.Contains(copies[1], text);
            Assert.DoesNotContain(clipA, text);
            Assert.Contains(clipA, project.MediaPool.Cast<Media>().Select(m => m.FilePath));
        }

        [Fact]
        public void CancelledArchiveCopiesNothingAndReportsNoSuccess()
        {
            string clip = Clip("a", "clip.mp4", 3000);
            Project project = vegas.Project;
            project.AddVideoTrack().AddVideoEvent(Timecode.FromSeconds(0), Timecode.FromSeconds(2))
                .AddTake(project.MediaPool.AddMedia(clip).GetVideoStreamByIndex(0));
            Assert.True(project.SaveProject(Path.Combine(dir, "show.veg")));
            IArchiveType type = RegisteredType();
            QueueDisplay display = new QueueDisplay();
            type.Invoke(Choices(project, type), new ArchiveLogger(), display);
            // Cancelling before the first dispatched step runs means the run must stop before
            // copying anything.
            display.Cancel();
            display.Pump();

            // Either false, from Abort, or null, if the queue ran dry without a result.
            Assert.NotEqual(true, display.Succeeded);
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "archive")));
        }

        [Fact]
        public void LastFolderSettingIsSavedAndProposedAgain()
        {
            // The sub folder doesn't exist yet, so Save has to create it.
            string file = Path.Combine(dir, "sub", "VegasArchive.settings");
            XmlSettings settings = new XmlSettings(file);
            settings.SetString("LastFolder", Path.Combine(dir, "archive"));
            settings.Save();

            XmlSettings loaded = new XmlSettings(file);
            loaded.Load();
            ArchiveChoices choices = new ArchiveChoices(loaded);
            // A choices object built on the loaded settings proposes the saved folder for its
            // project file.
            Assert.Equal(Path.Combine(dir, "archive"), Path.GetDirectoryName(choices.ProjectFile));
            string missing = null;
            // A missing key returns false and leaves the ref value as it was.
            Assert.False(loaded.GetString("Other", ref missing));
            Assert.Null(missing);
        }

        [Fact]
        public void CopyCancelledByItsCallbackLeavesNoPartialFile()
        {
            // 3 << 20 is 3 MiB, or 3,145,728 bytes.
            string source = Clip("a", "big.bin", 3 << 20);
            FileInfo target = new FileInfo(Path.Combine(dir, "b", "big.bin"));
            Assert.Throws<OperationCanceledException>(() => FileRoutines.CopyFile(new FileInfo(source), target, CopyFileOptions.All,
                (s, d, state, total, done) => CopyFileCallbackAction.Cancel));
            Assert.False(File.Exists(target.FullName));

            FileRoutines.CopyFile(new FileInfo(source), target, CopyFileOptions.All, null);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target.FullName));
            // A second copy onto the target, which now exists, fails with an IOException.
            Assert.ThrowsAny<IOException>(() => FileRoutines.CopyFile(new FileInfo(source), target, CopyFileOptions.All, null));
        }
    }
}

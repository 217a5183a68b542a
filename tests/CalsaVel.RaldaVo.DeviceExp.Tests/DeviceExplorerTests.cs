/*
 * Exercises the device explorer module through the calls the host makes. Each test gets a fresh
 * temporary root and a Controller initialized with one FakeHost passed for all four host
 * interfaces; Dispose runs Terminate and removes the folder. Writers from Cards lay out folder
 * structures that AddDevice recognizes as devices. Tests then read the clip list, the hosted UI,
 * import results, host queries and saved settings. Calling Terminate and then Start in sequence
 * reloads the UI state from the same local and common folders, so settings carry over between
 * sessions within one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalsaVel.RaldaVo.DeviceExp;
using CalsaVel.Vegas;
using Host.Engine;
using Xunit;

namespace DeviceExpTests
{
    /// <summary>
    /// The module as the host drives it: Initialize with the host's objects, CreateUI into a
    /// window, Terminate.
    /// </summary>
    public class DeviceExplorerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the new GUID keeps each test's folders
        /// apart.
        /// </summary>
        private readonly string myRoot = Path.Combine(Path.GetTempPath(), "devexp-" + Guid.NewGuid().ToString("N"));
        private readonly Vegas myVegas;
        private readonly FakeHost myHost;
        /// <summary>
        /// The field is not readonly because the settings test replaces it with a restarted
        /// controller, which Dispose then terminates.
        /// </summary>
        private Controller myController;
        private readonly string myCapture;

        public DeviceExplorerTests()
        {
            myVegas = new Vegas(new HostEngine().COM);
            myHost = new FakeHost(myVegas);
            myCapture = Path.Combine(myRoot, "capture");
            myController = Start();
        }

        /// <summary>
        /// The local and common settings folders live under the temporary root, so a second Start
        /// after Terminate reads what the first session saved.
        /// </summary>
        private Controller Start()
        {
            Controller controller = new Controller();
            IPreviewAdapter adapter;
            controller.Initialize(Path.Combine(myRoot, "local"), Path.Combine(myRoot, "common"), false, 1033,
                DomainManager.VegasDomainManager, myHost, myHost, myHost, myHost, out adapter);
            return controller;
        }

        public void Dispose()
        {
            if (myController != null)
                myController.Terminate();
            // An IOException while deleting is swallowed, so cleanup never fails a test.
            try { Directory.Delete(myRoot, true); } catch (IOException) { }
        }

        /// <summary>
        /// Walks every nested control depth first, each parent before its children, so that
        /// controls deep in the UI can be found by type or by name.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        private string Card(Action<string> write)
        {
            // Six hex digits of a fresh GUID give each card folder its own name under the root,
            // and the writer fills the folder before its path is returned.
            string card = Path.Combine(myRoot, "card" + Guid.NewGuid().ToString("N").Substring(0, 6));
            write(card);
            return card;
        }

        /// <summary>
        /// Runs the whole flow with the UI hosted in a shown form; CreateUI returns a window
        /// handle, which becomes a control docked into that frame.
        /// </summary>
        [Fact]
        public void CardFolderIsListedInTheExplorerAndItsClipsImportIntoCaptureFolderAndProject()
        {
            string card = Card(Cards.Avchd);
            // AddDevice below gets a null capture folder, so the clips take their local paths from
            // this active capture folder.
            myController.UIState.CaptureFolders.Folders = new List<CalsaVel.RaldaVo.Kernel.WorkingDir> { new CalsaVel.RaldaVo.Kernel.WorkingDir(myCapture) };
            myController.UIState.CaptureFolders.ActiveIndex = 0;
            using (Form frame = new Form())
            {
                frame.Show();
                myController.SetAppFrame(frame.Handle);
                IntPtr hwnd;
                myController.CreateUI(out hwnd);
                Control ui = Control.FromHandle(hwnd);
                ui.Dock = DockStyle.Fill;
                frame.Controls.Add(ui);

                // what "Add Device Folder..." does with the chosen folder
                Assert.True(myController.IsPathAValidDeviceImage(card));
                DeviceStorage storage = myController.AddDevice(card, null).Single();
                ListView discs = All(ui).OfType<ListView>().Single(l => l.Name == "listViewDiscs");
                ListViewItem item = discs.Items.Cast<ListViewItem>().Single(i => i.Tag == storage);
                // Selecting the disc row and then pumping messages is what makes this storage the
                // controller's active device.
                item.Selected = true;
                Application.DoEvents();
                Assert.Same(storage, myController.ActiveDevice);

                UIMarkerView view = All(ui).OfType<UIMarkerView>().Single();
                // The card holds only clips 00001 and 00003, in that order.
                Assert.Equal(new[] { "00001", "00003" }, view.Clips.Select(c => c.Name));
                DeviceClip first = view.Clips[0];
                // Duration is in milliseconds, so 15000 ms shows as 00:00:15.
                Assert.Equal(15000u, first.Duration);
                Assert.Equal("00:00:15", first.DurationString);
                // The first clip spans two video files on the card.
                Assert.Equal(2, first.VideoFilesOnDevice.Count);
                Assert.StartsWith("24mbps Video: 16x9 Audio: SF48kHz", first.InfoLine2);
                Assert.Equal(Path.Combine(myCapture, first.LocalFileName), first.LocalFilePath);
                // the listed clips get their thumbnails, kept in the thumbnail cache
                string cache = myController.UIState.CommonThumbnailCacheLocation;
                // Thumbnails arrive asynchronously, so this polls up to 200 times with 20 ms
                // sleeps, about four seconds in all, and pumps messages so that completions can
                // run.
                for (int i = 0; i < 200 && Directory.GetFiles(cache, "*.png").Length < 2; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Equal(2, Directory.GetFiles(cache, "*.png").Length);

                myController.ImportAndAddToProjectMedia(view.Clips, false);

                // The first clip's single local file holds the contents of both parts, in order.
                Assert.Equal("part one part two", File.ReadAllText(first.LocalFilePath));
                Assert.Equal("third clip", File.ReadAllText(view.Clips[1].LocalFilePath));
                foreach (DeviceClip clip in view.Clips)
                {
                    Assert.True((clip.Status & DeviceClip.StatusFlags.Imported) != 0);
                    Assert.NotNull(myVegas.Project.MediaPool.Find(clip.LocalFilePath));
                }
                // QueryDestroyUI must allow closing before the control is disposed.
                Assert.True(myController.QueryDestroyUI());
                ui.Dispose();
            }
        }

        /// <summary>
        /// Every card layout here yields exactly one clip, which the theory takes with Single.
        /// </summary>
        public static IEnumerable<object[]> Readers()
        {
            // card writer, clip count, clip name, duration (ms), aspect ratio, audio streams, aux files
            yield return new object[] { "XAVC", (Action<string>)Cards.Xavc, "C0001", 10000u, DeviceClip.AspectRatioEnum.AR4x3, 4u, 1 };
            yield return new object[] { "XDCAMEX", (Action<string>)Cards.XdcamEx, "841_0001_01", 20000u, DeviceClip.AspectRatioEnum.AR16x9, 1u, 1 };
            yield return new object[] { "PanasonicP2", (Action<string>)Cards.P2, "0001AB", 5000u, DeviceClip.AspectRatioEnum.AR16x9, 1u, 3 };
            yield return new object[] { "RED", (Action<string>)Cards.Red, "A001_C001_0101_001", 5000u, DeviceClip.AspectRatioEnum.AR16x9, 1u, 0 };
            yield return new object[] { "SonyVideo", (Action<string>)Cards.SonyM2U, "M2U00001", 5000u, DeviceClip.AspectRatioEnum.AR16x9, 1u, 0 };
            yield return new object[] { "SRMU", (Action<string>)Cards.Srmu, "10_0916_2020-01-02_030405", 5000u, DeviceClip.AspectRatioEnum.AR16x9, 1u, 0 };
            yield return new object[] { "HDD", (Action<string>)Cards.Hdd, "HDV100", 5000u, DeviceClip.AspectRatioEnum.AR16x9, 1u, 0 };
        }

        [Theory]
        [MemberData(nameof(Readers))]
        public void EachCardLayoutIsReadWithItsClipInformation(string device, Action<string> write, string name, uint duration,
            DeviceClip.AspectRatioEnum aspect, uint audioStreams, int auxFiles)
        {
            string card = Card(write);
            // Passing myCapture explicitly makes it the clip's local folder, which is checked at
            // the end.
            DeviceStorage storage = myController.AddDevice(card, myCapture).Single();
            // The first theory column is appended to "deviceName" to find a resource format string
            // that takes the card path as its argument.
            Assert.Equal(String.Format(CalsaVel.RaldaVo.Kernel.ResourceFactory.GetInstance().GetString("deviceName" + device), card), storage.Name);
            DeviceClip clip = storage.ClipList.Single();
            Assert.Equal(name, clip.Name);
            Assert.Equal(duration, clip.Duration);
            Assert.Equal(aspect, clip.AspectRatio);
            Assert.Equal(audioStreams, clip.AudioStreams);
            Assert.Equal(auxFiles, clip.AuxFiles.Count);
            // The clip's file and each aux file must exist on the card itself.
            Assert.True(File.Exists(clip.FilePath));
            Assert.StartsWith(myCapture, clip.LocalFilePath);
            foreach (AuxFileAssociation aux in clip.AuxFiles)
                Assert.True(File.Exists(aux.FilePathOnDevice));
        }

        [Fact]
        public void HostAsksForAClipsLengthInNanos()
        {
            string card = Card(Cards.Xavc);
            DeviceClip clip = myController.AddDevice(card, myCapture).Single().ClipList.Single();
            Assert.True(myController.FileNeedsToBeImported(clip.LocalFilePath));
            // The name buffer is preallocated at MAX_PATH characters; the controller fills it and
            // pads the rest with nulls, which are trimmed below.
            ImportMediaDetails details = new ImportMediaDetails { sourceFirstFileName = new char[ImportMediaDetails.MAX_PATH] };
            myController.GetImportMediaDetails(clip.LocalFilePath, ref details);
            // The XAVC clip lasts 10000 ms, and at 10000 units per millisecond (that is, 100-ns
            // units) the length is 100,000,000.
            Assert.Equal(10000L * 10000L, details.ntLength);
            Assert.Equal(clip.FilePath, new string(details.sourceFirstFileName).TrimEnd('\0'));

            // A file in the capture folder that no clip maps to needs no import, and querying it
            // resets the length in the reused struct to 0.
            Assert.False(myController.FileNeedsToBeImported(Path.Combine(myCapture, "other.mxf")));
            myController.GetImportMediaDetails(Path.Combine(myCapture, "other.mxf"), ref details);
            Assert.Equal(0L, details.ntLength);
        }

        [Fact]
        public void RecordingOverTheSizeLimitIsOneClipWithItsContinuationPart()
        {
            // Adds a _DISC_001 file with the same base name as the SRMU recording, which comes
            // back as a second video file of the same clip.
            string card = Card(root => { Cards.Srmu(root); Cards.File(root, "VIDEO/HVR/10_0916_2020-01-02_030405_DISC_001.M2T"); });
            DeviceClip clip = myController.AddDevice(card, myCapture).Single().ClipList.Single();
            Assert.Equal(2, clip.VideoFilesOnDevice.Count);
        }

        [Theory]
        [InlineData("smpte-30", RulerFormat.Time30)]
        [InlineData("smpte-30-drop", RulerFormat.Time30Drop)]
        public void XdcamTimecodeNameGivesItsRulerFormat(string name, RulerFormat format)
        {
            // The two XDCAM timecode names map to 30 fps rulers, one without drop frame and one
            // with it.
            Assert.Equal(format, XDCAMRulerFormat.FromString(name));
        }

        [Fact]
        public void FolderWithoutACardLayoutIsNoDevice()
        {
            // A camera-style image folder that matches no known card layout.
            string folder = Card(root => Cards.File(root, "DCIM/100/IMG_0001.JPG"));
            Assert.False(myController.IsPathAValidDeviceImage(folder));
            // For a folder that is no device, AddDevice returns null rather than an empty list.
            Assert.Null(myController.AddDevice(folder, myCapture));
        }

        [Fact]
        public void SettingsAreKeptFromOneSessionToTheNext()
        {
            myController.UIState.CaptureFolders.Folders = new List<CalsaVel.RaldaVo.Kernel.WorkingDir> {
                new CalsaVel.RaldaVo.Kernel.WorkingDir(myCapture), new CalsaVel.RaldaVo.Kernel.WorkingDir(myRoot) };
            myController.UIState.CaptureFolders.ActiveIndex = 1;
            myController.UIState.ClipViewFilter = ClipViewChoice.JustNew;
            // Terminate saves the UI state, and Start builds a fresh controller that reads it back
            // from the same folders.
            myController.Terminate();
            myController = Start();
            Assert.Equal(new[] { myCapture, myRoot }, myController.UIState.CaptureFolders.AsStringArray());
            Assert.Equal(myRoot, myController.UIState.CaptureFolders.ActiveFolder.ToString());
            Assert.Equal(ClipViewChoice.JustNew, myController.UIState.ClipViewFilter);
        }
    }
}

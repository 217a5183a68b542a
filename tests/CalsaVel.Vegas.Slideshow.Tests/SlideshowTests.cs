/*
 * Runs the slideshow module end to end inside the host engine. Running builds the engine, main
 * window and loaded module, opens the slideshow pane, and reaches the pane's private controls
 * through reflection so tests can click toolbar buttons and tiles, set inputs and read state. Each
 * test wraps a Running in using, so its window and temporary picture folder go away afterwards.
 * Helpers write test pictures into that folder, including JPEGs carrying an EXIF capture date.
 * Several tests write the module's transitions XML beside the test assembly and delete it in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.Slideshow;
using Host;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.Slideshow.Tests
{
    /// <summary>
    /// The slideshow module as the host stand-in runs it: loaded by its module loader, its command
    /// run from the main window, the pane shown in the window the host gives dock views.
    /// </summary>
    public sealed class Running : IDisposable
    {
        public readonly HostEngine Engine;
        public readonly Vegas Vegas;
        public readonly MainForm Window;
        internal readonly SlideshowMediator Mediator;
        internal readonly SlideshowView View;
        internal readonly PictureExplorer Explorer;
        public readonly string Folder;

        /// <summary>
        /// prepare lets a test change the engine after Vegas exists but before the window is
        /// created and the module loads, as the transition test does to add a plug-in.
        /// </summary>
        public Running(Action<HostEngine> prepare = null)
        {
            Engine = new HostEngine();
            Vegas = new Vegas(Engine.COM);
            Engine.Vegas = Vegas;
            prepare?.Invoke(Engine);
            Window = new MainForm(Engine);
            Engine.Window = Window;
            Window.Show();

            // Loads the modules of the slideshow assembly and runs the command found as Slideshow
            // through the window; that command is cast to the mediator, which tests then call
            // directly.
            ModuleLoader loader = new ModuleLoader(Vegas);
            loader.LoadModules(typeof(SlideshowModule).Assembly);
            CustomCommand command = loader.Find("Slideshow");
            Mediator = (SlideshowMediator)command;
            Window.RunCommand(command);
            // Pumps pending window messages so the pane opened by the command exists before it is
            // looked up.
            Application.DoEvents();

            IDockView dock;
            // The pane is registered under the dock name NewSlideshow; exactly one SlideshowView
            // and one PictureExplorer must be found, or Single throws.
            Assert.True(Vegas.FindDockView("NewSlideshow", out dock));
            View = dock.DockWindow.Controls.OfType<SlideshowView>().Single();
            Explorer = All(View).OfType<PictureExplorer>().Single();

            // Each run gets its own GUID-named temp folder for pictures, removed in Dispose.
            Folder = Path.Combine(Path.GetTempPath(), "004-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// Yields every descendant control depth-first, each parent before its children, by
        /// recursing into each child's Controls.
        /// </summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        /// <summary>
        /// Writes a blank 64×48 PNG into the run's folder and returns its full path.
        /// </summary>
        public string Picture(string name)
        {
            string path = Path.Combine(Folder, name);
            using (Bitmap bmp = new Bitmap(64, 48))
                bmp.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>A JPEG whose EXIF DateTimeOriginal is the date given.</summary>
        public string Photo(string name, DateTime taken)
        {
            // Encodes an 8×8 JPEG to memory; its bytes are split after the first two so an EXIF
            // segment can be spliced in between.
            byte[] plain;
            using (Bitmap bmp = new Bitmap(8, 8))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Jpeg);
                plain = ms.ToArray();
            }
            // EXIF dates are ASCII in yyyy:MM:dd HH:mm:ss form with a trailing NUL, 20 bytes in
            // all, and the count written below includes that NUL.
            byte[] date = System.Text.Encoding.ASCII.GetBytes(taken.ToString("yyyy:MM:dd HH:mm:ss") + "\0");
            MemoryStream tiff = new MemoryStream();
            BinaryWriter w = new BinaryWriter(tiff);
            // Little-endian TIFF header: II, the value 42, then offset 8 for the first directory,
            // which follows immediately.
            w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 }); w.Write(8);
            // First directory: one entry of type 4 (a 32-bit value), count 1, pointing to a second
            // directory at offset 26, then a zero next-directory link; 8 header + 2 count + 12
            // entry + 4 link = 26.
            w.Write((short)1); w.Write((ushort)0x8769); w.Write((short)4); w.Write(1); w.Write(26); w.Write(0);
            // Second directory at 26 holds the single date entry, type 2 (ASCII) with the date's
            // length and its text at offset 44 = 26 + 2 + 12 + 4, which is where the date bytes
            // are written next.
            w.Write((short)1); w.Write((ushort)0x9003); w.Write((short)2); w.Write(date.Length); w.Write(44); w.Write(0);
            w.Write(date);
            byte[] exif = tiff.ToArray();
            // The JPEG segment length counts its own two length bytes, the six Exif identifier
            // bytes and the TIFF block: 2 + 6 + exif.Length.
            int length = 8 + exif.Length;
            string path = Path.Combine(Folder, name);
            using (FileStream fs = File.Create(path))
            {
                // Output order: the JPEG's first two bytes, the APP1 marker with big-endian length
                // and Exif identifier, the TIFF block, then the rest of the encoded JPEG.
                fs.Write(plain, 0, 2);
                fs.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 }, 0, 10);
                fs.Write(exif, 0, exif.Length);
                fs.Write(plain, 2, plain.Length - 2);
            }
            return path;
        }

        /// <summary>Lets the explorer load its thumbnails in the background.</summary>
        internal void WaitForThumbnails()
        {
            // Polls for up to 20 seconds, pumping messages so the worker's completion events can
            // run on this thread, until the worker is idle and the explorer's _loading list is
            // null; a timeout does not throw, so later asserts report it.
            System.ComponentModel.BackgroundWorker worker = Field<System.ComponentModel.BackgroundWorker>(Explorer, "thumbWorker");
            DateTime end = DateTime.Now.AddSeconds(20);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            } while ((worker.IsBusy || Field<List<Picture>>(Explorer, "_loading") != null) && DateTime.Now < end);
            // One more pump handles messages posted by the last completion.
            Application.DoEvents();
        }

        public static T Field<T>(object owner, string name)
        {
            // Reads a private instance field declared on the owner's runtime type by name; a
            // private field of a base class is not found this way, and the null FieldInfo then
            // throws.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// ListNames reads the mediator's picture list and TileNames reads the tiles on screen;
        /// tests compare the two to check that the view follows the list.
        /// </summary>
        internal List<string> ListNames()
        {
            return Mediator.TempGetPictures().Select(p => p.Filename).ToList();
        }

        internal List<string> TileNames()
        {
            return Field<Control>(Explorer, "picturePanel").Controls.Cast<PictureControl>().Select(t => t.Text).ToList();
        }

        internal void Click(IconID id)
        {
            // Raises the toolbar's protected OnButtonClick with the button the explorer keeps for
            // the icon, as a real click would, without mouse input.
            var buttons = Field<Dictionary<IconID, CalsaVel.RaldaVo.Skins.ToolBarButton>>(Explorer, "_buttons");
            var toolBar = Field<ToolBar>(Explorer, "toolBar");
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(buttons[id]) });
        }

        internal void ClickTile(int index)
        {
            // Sends a left mouse down then up at (5, 5) to the tile at the given panel index,
            // which the tests use to select that tile.
            Control tile = Field<Control>(Explorer, "picturePanel").Controls[index];
            MethodInfo raise = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
            raise.Invoke(tile, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(tile, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        internal List<VideoEvent> Events()
        {
            // Events of the project's first video track, sorted by start so the order does not
            // depend on how the track stores them.
            VideoTrack track = Vegas.Project.Tracks.OfType<VideoTrack>().First();
            return track.Events.Cast<VideoEvent>().OrderBy(e => e.Start.Nanos).ToList();
        }

        public void Dispose()
        {
            Window.Close();
            Window.Dispose();
            // A file still held open makes the delete throw IOException, which is ignored so
            // cleanup cannot fail the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Test classes in the same xUnit collection run one at a time, so these tests do not race over
    /// the transitions file written beside the assembly.
    /// </summary>
    [Collection("slideshow")]
    public class SlideshowTests
    {
        [Fact]
        public void PaneOpensWithTheDefaultSettings()
        {
            using (Running run = new Running())
            {
                Assert.True(run.View.Visible);
                // The dock view's parent is the DockableControl whose display name titles the
                // pane.
                Assert.Equal("Slideshow Creator", ((DockableControl)run.View.Parent).DisplayName);
                Assert.Equal("0 pictures", Running.Field<Label>(run.View, "pictureCountStatusLabel").Text);

                // the hard-coded defaults name the "Random" set: the combo and the settings hold it
                ComboBox effects = Running.Field<ComboBox>(run.View, "effectComboBox");
                Assert.Equal("Random transitions", effects.Text);
                Assert.Same(effects.SelectedItem, Running.Field<SlideshowSettings>(run.Mediator, "_settings").Effects);
                Assert.Equal(3.0m, Running.Field<NumericUpDown>(run.View, "pictureLengthUpDown").Value);
            }
        }

        [Fact]
        public void TransitionsFileThatCannotBeReadGivesNoSets()
        {
            // The mediator reads this file from beside the test assembly; a document cut off after
            // its opening tags cannot be parsed, and the test expects an empty set list rather
            // than an exception.
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalsaVel.Vegas.Slideshow.xml");
            File.WriteAllText(data, "<transitions-list><transition-set>");
            try
            {
                HostEngine engine = new HostEngine();
                Assert.Empty(new SlideshowMediator(new Vegas(engine.COM)).EffectsList);
            }
            finally
            {
                // Deleted in finally so a later test does not read the broken file.
                File.Delete(data);
            }
        }

        [Fact]
        public void PicturesAreAddedSortedAndMoved()
        {
            using (Running run = new Running())
            {
                // notes.txt is never created and is not a picture type, so only the three PNGs are
                // added, in the order given.
                string[] files = { run.Picture("img10.png"), Path.Combine(run.Folder, "notes.txt"), run.Picture("img2.png"), run.Picture("a.png") };
                run.Explorer.InsertPictures(files);
                Assert.Equal(new[] { "img10.png", "img2.png", "a.png" }, run.ListNames());
                Assert.Equal(run.ListNames(), run.TileNames());
                // Newly inserted pictures all end up selected.
                Assert.Equal("3 pictures, 3 selected", Running.Field<Label>(run.View, "pictureCountStatusLabel").Text);

                // names sort by their numbers too: img2 before img10
                run.Click(IconID.Alphabetical);
                Assert.Equal(new[] { "a.png", "img2.png", "img10.png" }, run.ListNames());
                Assert.Equal(run.ListNames(), run.TileNames());

                // Selects a.png, the first tile; Increment moves it down one place to index 1, and
                // it stays selected.
                run.ClickTile(0);
                run.Click(IconID.Increment);
                Assert.Equal(new[] { "img2.png", "a.png", "img10.png" }, run.ListNames());
                Assert.Equal(run.ListNames(), run.TileNames());
                Assert.Equal(new List<int> { 1 }, run.Explorer.SelectedIndexes());

                // Moving index 1 to destination 3, the list's count, places it last: img2, img10,
                // a.
                run.Mediator.MovePicturesTo(run.Explorer.SelectedIndexes(), 3);
                Assert.Equal(new[] { "img2.png", "img10.png", "a.png" }, run.TileNames());

                // a.png is still the selection, so Delete removes it from both the list and the
                // tiles.
                run.Click(IconID.Delete);
                Assert.Equal(new[] { "img2.png", "img10.png" }, run.ListNames());
                Assert.Equal(run.ListNames(), run.TileNames());
            }
        }

        [Fact]
        public void ThumbnailsLoadAndPicturesSortByTheDateTaken()
        {
            using (Running run = new Running())
            {
                // Capture dates 2003, 2005 and 2001 are given to b, a and c, so date order differs
                // from both insertion and name order.
                run.Explorer.InsertPictures(new[] { run.Photo("b.jpg", new DateTime(2003, 1, 1)), run.Photo("a.jpg", new DateTime(2005, 6, 1)),
                                                    run.Photo("c.jpg", new DateTime(2001, 3, 1)) });
                run.WaitForThumbnails();
                Control panel = Running.Field<Control>(run.Explorer, "picturePanel");
                // Every tile's thumbnail is 96 pixels wide once loading is done, larger than the
                // 8×8 source.
                Assert.All(panel.Controls.Cast<PictureControl>(), t => Assert.Equal(96, t.Image.Width));
                // selecting a tile changes its border, which recreates its handle: the tiles keep picture and name
                run.ClickTile(0);
                Application.DoEvents();
                Assert.All(panel.Controls.Cast<PictureControl>(), t => Assert.False(Running.Field<Control>(t, "image").IsDisposed || Running.Field<Control>(t, "label").IsDisposed));

                // Oldest first gives c (2001), b (2003), a (2005); the reverse sort gives the
                // opposite, checked in both list and tiles.
                run.Click(IconID.Chronological);
                Assert.Equal(new[] { "c.jpg", "b.jpg", "a.jpg" }, run.TileNames());
                run.Click(IconID.ReverseChronological);
                Assert.Equal(new[] { "a.jpg", "b.jpg", "c.jpg" }, run.ListNames());
                Assert.Equal(run.ListNames(), run.TileNames());
            }
        }

        [Fact]
        public void SlideshowIsCreatedOnTheTrackWithLengthsAndTransitions()
        {
            // the installed transitions: one of the set's is in the host, one is not
            Guid present = SlideshowConstants.TransitionDict.Values.First();
            Guid absent = SlideshowConstants.TransitionDict.Values.Last();
            // The plug-in unique ID is the GUID upper-cased inside braces, the same string the
            // assertion later reads back from each transition.
            string unique = "{" + present.ToString().ToUpper() + "}";
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalsaVel.Vegas.Slideshow.xml");
            // Two sets are written; Random, the set the defaults select, lists the installed
            // transition with preset index 1 and the uninstalled one with -1.
            File.WriteAllText(data,
                "<transitions-list><transition-set><name>Fades</name><pan>false</pan><zoom>false</zoom></transition-set>" +
                "<transition-set><name>Random</name><pan>false</pan><zoom>false</zoom>" +
                "<transition><transition-name>" + SlideshowConstants.TransitionDict.First(e => e.Value == present).Key + "</transition-name><preset-index>1</preset-index></transition>" +
                "<transition><transition-name>" + SlideshowConstants.TransitionDict.First(e => e.Value == absent).Key + "</transition-name><preset-index>-1</preset-index></transition>" +
                "</transition-set></transitions-list>");
            try
            {
                using (Running run = new Running(engine =>
                {
                    // Adds a node under the catalog's video transition root whose class ID is the
                    // present GUID, with two presets so index 1 names Slow.
                    PlugInCatalog.Node folder = engine.PlugIns.Get(engine.PlugIns.Root(PlugInType.VideoTransition));
                    PlugInCatalog.Node node = new PlugInCatalog.Node { ID = (uint)engine.PlugIns.Nodes.Count, Name = "Dissolve", UniqueID = unique,
                                                                      ClassID = present, Type = PlugInType.VideoTransition, Flags = PlugInCatalog.Video };
                    node.Presets.AddRange(new[] { "Default", "Slow" });
                    engine.PlugIns.Nodes.Add(node);
                    folder.Children.Add(node.ID);
                }))
                {
                    // The engine stores the cursor in raw Timecode units, so the slideshow starts
                    // 10 seconds in.
                    run.Engine.CursorPosition = Timecode.FromSeconds(10).Nanos;
                    string[] files = { run.Picture("1.png"), run.Picture("2.png"), run.Picture("3.png") };
                    run.Explorer.InsertPictures(files);
                    Running.Field<NumericUpDown>(run.View, "pictureLengthUpDown").Value = 2.0m;
                    Running.Field<NumericUpDown>(run.View, "overlapUpDown").Value = 0.5m;

                    Running.Field<Button>(run.View, "createBtn").PerformClick();

                    List<VideoEvent> events = run.Events();
                    // With 2-second pictures overlapping by 0.5, each start is 1.5 seconds after
                    // the last: 10, 11.5, 13.
                    Assert.Equal(new[] { 10.0, 11.5, 13.0 }, events.Select(e => e.Start.ToMilliseconds() / 1000));
                    Assert.All(events, e => Assert.Equal(2000.0, e.Length.ToMilliseconds()));
                    Assert.Equal(files.Select(Path.GetFullPath), events.Select(e => e.ActiveTake.Media.FilePath));
                    // Every fade-in uses the installed transition at preset Slow; the uninstalled
                    // one is not picked for any event.
                    Assert.All(events, e =>
                    {
                        Effect transition = (Effect)e.FadeIn.Transition;
                        Assert.Equal(unique, transition.PlugIn.UniqueID);
                        Assert.Equal("Slow", transition.Preset);
                    });
                    // The cursor ends after the last event: 13 + 2 = 15 seconds.
                    Assert.Equal(15000.0, run.Vegas.Transport.CursorPosition.ToMilliseconds());
                    // The undo-block check flag is back to false after creation.
                    Assert.Equal(false, run.Engine.Values["SuppressUndoBlockCheck"]);
                }
            }
            finally
            {
                File.Delete(data);
            }
        }

        [Fact]
        public void BadPicturesArePromptedThenGetEmptyEventsOrAreSkipped()
        {
            using (Running run = new Running())
            {
                // The middle picture is deleted after insertion, so the list still holds it but
                // its file is gone.
                string missing = run.Picture("2.png");
                run.Explorer.InsertPictures(new[] { run.Picture("1.png"), missing, run.Picture("3.png") });
                File.Delete(missing);

                // With no mode given, creation throws listing the one bad file, and leaves the
                // track empty and the undo check flag false.
                CreateSlideshowException prompt = Assert.Throws<CreateSlideshowException>(() => run.Mediator.CreateSlideshow());
                Assert.Equal(PictureErrorCode.FileNotFound, prompt.Errors.Single().Code);
                Assert.Empty(run.Vegas.Project.Tracks.OfType<VideoTrack>().SelectMany(t => t.Events.Cast<TrackEvent>()));
                Assert.Equal(false, run.Engine.Values["SuppressUndoBlockCheck"]);

                // empty events: the missing picture keeps its slot as an event without a take
                run.Mediator.CreateSlideshow(CreateSlideshowMode.InsertEmptyEventsForBadFiles);
                List<VideoEvent> events = run.Events();
                Assert.Equal(3, events.Count);
                Assert.Equal(new[] { 1, 0, 1 }, events.Select(e => e.Takes.Count));

                // skip: the missing picture leaves the list and gets no event
                run.Mediator.CreateSlideshow(CreateSlideshowMode.SkipBadFiles);
                Assert.Equal(new[] { "1.png", "3.png" }, run.TileNames());
                // Skip adds two events to the three made by the previous call, for five on the
                // track.
                Assert.Equal(5, run.Events().Count);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            using (Running run = new Running())
            {
                TabControl tabs = Running.Field<TabControl>(run.View, "tabControl");
                // Shows the settings page first, pumping messages so the switch completes before
                // the inputs are changed.
                tabs.SelectedTab = Running.Field<TabPage>(run.View, "settingsTabPage");
                Application.DoEvents();
                NumericUpDown length = Running.Field<NumericUpDown>(run.View, "pictureLengthUpDown");
                NumericUpDown overlap = Running.Field<NumericUpDown>(run.View, "overlapUpDown");
                ComboBox effects = Running.Field<ComboBox>(run.View, "effectComboBox");
                length.Value = 4.5m;
                overlap.Value = 1.25m;
                effects.SelectedIndex = 1;
                object saved = effects.SelectedItem;
                // Set defaults saves the current length, overlap and effect set to the prefs file
                // whose path the engine reports.
                Running.Field<Button>(run.View, "setDefaultsBtn").PerformClick();

                // The engine records under this key the prefs path it returned for the slideshow
                // prefs ID; the first element is that path.
                string path = (string)((object[])run.Engine.Values["IVegasCOM.SpecialPrefsPath|" + SpecialPrefsPathID.SlideshowCreatorPrefsPath])[0];
                Assert.True(File.Exists(path));

                // Moves every setting away from the saved values so the restore can be seen.
                length.Value = 1m;
                overlap.Value = 0m;
                effects.SelectedIndex = 0;
                Running.Field<Button>(run.View, "defaultAllBtn").PerformClick();

                // the view writes the values back as text
                Assert.Equal("4.5", length.Text);
                Assert.Equal("1.25", overlap.Text);
                Assert.Same(saved, effects.SelectedItem);
                Assert.Same(saved, Running.Field<SlideshowSettings>(run.Mediator, "_settings").Effects);
            }
        }
    }

    [Collection("slideshow")]
    public class PictureListTests
    {
        /// <summary>
        /// Builds a list directly from names under the temp folder; no file is created for them.
        /// </summary>
        private static PictureList List(params string[] names)
        {
            PictureList list = new PictureList();
            list.Insert(0, names.Select(n => Path.Combine(Path.GetTempPath(), n)).ToList());
            return list;
        }

        [Fact]
        public void MovingASelectionPlacesItBeforeTheDestination()
        {
            // A running host is set up even though the list is used directly.
            using (new Running())
            {
                PictureList down = List("a.png", "b.png", "c.png", "d.png", "e.png", "f.png", "g.png");
                // Moving f and g (5, 6) before c (2) puts them at 2 and 3, and MoveTo returns 2,
                // the first moved item's new index.
                Assert.Equal(2, down.MoveTo(new List<int> { 5, 6 }, 2));
                Assert.Equal("a b f g c d e", string.Join(" ", down.Select(p => p.Filename[0])));

                PictureList up = List("a.png", "b.png", "c.png", "d.png", "e.png");
                // Moving a and c (0, 2) to 5, the end: both come out from before the destination,
                // so they land at 5 - 2 = 3, which MoveTo returns.
                Assert.Equal(3, up.MoveTo(new List<int> { 0, 2 }, 5));
                Assert.Equal("b d e a c", string.Join(" ", up.Select(p => p.Filename[0])));

                // The single-index overload rejects destination 5, the count, which the list
                // overload accepted.
                Assert.Throws<IndexOutOfRangeException>(() => up.MoveTo(0, 5));
            }
        }

        [Fact]
        public void InsertTakesOnlyTheHostsPictureTypes()
        {
            using (new Running())
            {
                // The extension check ignores case, so x.PNG is kept; mp4 and a name without an
                // extension are dropped.
                PictureList list = List("x.PNG", "y.mp4", "noext", "z.jpeg");
                Assert.Equal(new[] { "x.PNG", "z.jpeg" }, list.Select(p => p.Filename));
            }
        }
    }
}

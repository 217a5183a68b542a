/*
 * Exercises the file explorer's helpers against real files in a per-test temporary folder. It
 * covers media information read from generated WAV and PNG files and held in a MediaInfoCache,
 * thumbnails written by ThumbnailCache and reloaded by a fresh instance, the shared Favorites list
 * saved as tab-separated Unicode text, a one-thread SimpleWorkerThreadPool, and NavigationHistory.
 * The constructor creates the folder and Dispose removes it, so every fact starts with an empty
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using CalsaVel.RaldaVo.FileExplorer;
using Host.Engine;
using Xunit;

namespace CalsaVel.RaldaVo.FileExplorer.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection run one after another, so these facts never overlap
    /// others placed in "host".
    /// </summary>
    [Collection("host")]
    public class FileExplorerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per fact, so a new GUID here gives each fact its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "033-" + Guid.NewGuid().ToString("N"));

        public FileExplorerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // An IOException while deleting is swallowed, so cleanup never turns a passing fact
            // into a failure.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Writes a PCM WAV of silence at 48 kHz, stereo, 16-bit, after a 44-byte header. Example:
        /// seconds = 2 gives data = 48000*2*2*2 = 384000 bytes and a RIFF size of 36 + 384000.
        /// </summary>
        private string Wave(string name, int seconds)
        {
            string path = Path.Combine(dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                int data = 48000 * 2 * 2 * seconds;
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVE"));
                w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)2);
                // A byte rate of 48000*4 = 192000 and a block align of 4 follow from two channels
                // of two bytes. At 8 bits a byte this is 1536 kb/s, the bit rate string the first
                // fact expects.
                w.Write(48000); w.Write(48000 * 4); w.Write((short)4); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
            }
            return path;
        }

        private string Picture(string name, int width, int height)
        {
            string path = Path.Combine(dir, name);
            using (Bitmap bm = new Bitmap(width, height))
                bm.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            return path;
        }

        [Fact]
        public void FolderFilesAreListedWithTheirMediaInformation()
        {
            Wave("voice.wav", 2);
            Picture("still.png", 64, 48);
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "text");

            MediaInfoCache cache = new MediaInfoCache();
            Dictionary<string, MediaInfo.MediaInfo> listed = new Dictionary<string, MediaInfo.MediaInfo>();
            // Every file, the text file included, is read and entered in the cache with its format
            // and an empty region list.
            foreach (string file in Directory.GetFiles(dir))
            {
                MediaInfo.MediaInfo info = new MediaInfo.MediaInfo(file);
                listed[Path.GetFileName(file)] = info;
                cache.AddEntry(file, info.Format, new List<MediaRegionInfo>());
            }

            MediaInfo.MediaInfo wav = listed["voice.wav"];
            // Duration is in milliseconds: 384000 data bytes / 192000 bytes per second = 2 s =
            // 2000.
            Assert.Equal(2000, wav.Duration);
            Assert.Equal(2, wav.AudioChannels);
            Assert.Equal(48000, wav.AudioSampleRate);
            Assert.Equal("1536 kb/s", wav.AudioBitRateString);
            Assert.Null(wav.Width);
            MediaInfo.MediaInfo png = listed["still.png"];
            Assert.Equal(64, png.Width);
            Assert.Equal(48, png.Height);
            Assert.Null(png.Duration);
            // A file that is not media yields a null Format rather than an exception.
            Assert.Null(listed["notes.txt"].Format);

            string wavPath = Path.Combine(dir, "voice.wav");
            Assert.Equal("Wave", cache.GetEntry(wavPath).FileInfo);
            // Moving the last write time forward makes the cached entry stale, so GetEntry returns
            // null instead of the old information.
            File.SetLastWriteTime(wavPath, DateTime.Now.AddMinutes(1));
            Assert.Null(cache.GetEntry(wavPath));
        }

        [Fact]
        public void ThumbnailsAreCachedOnDiskAndFoundAgainForTheSameSizeAndFrame()
        {
            string picture = Picture("still.png", 64, 48);
            string cacheDir = Path.Combine(dir, "thumbs");
            ThumbnailCache cache = new ThumbnailCache();
            cache.Initialize(cacheDir);
            using (Bitmap thumb = new Bitmap(32, 24))
                cache.AddEntry(picture, 32, 24, 0, (Bitmap)thumb.Clone());
            // AddEntry writes the index file at once, which is what lets a second instance find
            // the entry.
            Assert.True(File.Exists(Path.Combine(cacheDir, "ThumbnailIndex.xml")));

            ThumbnailCache reloaded = new ThumbnailCache();
            reloaded.Initialize(cacheDir);
            Bitmap hit = reloaded.GetEntry(picture, 32, 24, 0);
            Assert.NotNull(hit);
            Assert.Equal(new Size(32, 24), hit.Size);
            // The lookup key includes the size and the frame, so a different size or a different
            // frame number misses.
            Assert.Null(reloaded.GetEntry(picture, 64, 48, 0));
            Assert.Null(reloaded.GetEntry(picture, 32, 24, 5));
        }

        [Fact]
        public void FavouritesKeepUniqueNamesAndAreSavedToTheHostDataFolder()
        {
            HostEngine engine = new HostEngine();
            CalsaVel.Vegas.Vegas vegas = new CalsaVel.Vegas.Vegas(engine.COM);
            engine.Vegas = vegas;
            // The favourites file sits under the application data folder reported by the Vegas
            // object built on the engine.
            string file = Path.Combine(vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData), "Favorites.txt");
            string a = Path.Combine(dir, "a"), b = Path.Combine(dir, "b");

            // Favorites is a single shared instance, so the finally block deletes the test's paths
            // and saves again to take them out of the file.
            Favorites favorites = Favorites.Instance;
            try
            {
                favorites.AddUnique("Clips", a);
                favorites.AddUnique("Clips", b);
                favorites.AddUnique("Other", a);
                // Only entries under the test folder are compared, since the shared list may hold
                // others. A second path under a taken name gets " (1)" appended, and adding path a
                // again under "Other" adds no entry.
                Assert.Equal(new[] { "Clips", "Clips (1)" }, favorites.Items.Where(i => i.Path.StartsWith(dir)).Select(i => i.Name));
                Assert.False(favorites.Rename("Clips (1)", "Clips"));
                // A rename fails on a name already in use and on a name holding a tab, which would
                // break the name-tab-path lines checked below.
                Assert.False(favorites.Rename("Clips (1)", "tab\there"));
                Assert.True(favorites.Rename("Clips (1)", "Music"));
                favorites.Save();

                // The file is read as UTF-16 (Encoding.Unicode), one "name\tpath\n" line per
                // favourite.
                string text = File.ReadAllText(file, Encoding.Unicode);
                Assert.Contains("Clips\t" + a + "\n", text);
                Assert.Contains("Music\t" + b + "\n", text);
            }
            finally
            {
                favorites.DeleteByPath(a);
                favorites.DeleteByPath(b);
                favorites.Save();
            }
        }

        [Fact]
        public void NamedWorkRunsAgainAfterItFailedOnce()
        {
            using (SimpleWorkerThreadPool pool = new SimpleWorkerThreadPool(1, "test"))
            {
                System.Threading.ManualResetEvent ran = new System.Threading.ManualResetEvent(false);
                pool.AddWorkItem("clip.mp4", () => { throw new IOException(); });
                // The same name is added again, with a wait of up to 100 ms each time, for up to
                // 50 rounds (about 5 s). This repeats until one run sets the event, which shows
                // the name is accepted again after the failure.
                for (int i = 0; i < 50 && !ran.WaitOne(100); i++)
                    pool.AddWorkItem("clip.mp4", () => ran.Set());
                Assert.True(ran.WaitOne(0));
            }
        }

        [Fact]
        public void NavigationHistoryGoesBackAndForwardAndDropsTheFutureOnANewPlace()
        {
            NavigationHistory<string> history = new NavigationHistory<string>();
            history.SetCurrent("C:");
            // Setting the same place twice adds no second entry. From Day1, two Backward steps
            // reach "C:", not "C:\Clips".
            history.SetCurrent("C:\\Clips");
            history.SetCurrent("C:\\Clips");
            history.SetCurrent("C:\\Clips\\Day1");
            history.Backward();
            history.Backward();
            Assert.Equal("C:", history.Current);
            Assert.False(history.IsBackwardable);
            history.Forward();
            Assert.Equal("C:\\Clips", history.Current);
            // A new place after going back drops the forward entry (Day1), so nothing is
            // forwardable and Backward returns to "C:\Clips".
            history.SetCurrent("D:");
            Assert.False(history.IsForwardable);
            history.Backward();
            Assert.Equal("C:\\Clips", history.Current);
        }
    }
}

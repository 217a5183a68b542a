/*
 * Integration tests that drive a host engine, with the text-based editing module loaded, against a
 * synthetic speech recording. A class fixture starts an in-process sign-in hub and launches a
 * speech hub as a separate dotnet process, each on a free loopback port, and tears both down when
 * the class's tests finish. Each test gets its own temp directory and engine, plus an imported WAV
 * whose tone bursts stand for four words. Helpers build the script, editing and subtitle items the
 * way the views build them. Parallel runs are disabled for the assembly because the tests share
 * singletons and static fields such as ConfigSettings.Instance, MxHubUser.Instance,
 * Arrangers.vegas and SpeechEvent.copiedEvents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.SdkInterface;
using CalsaVel.Vegas;
using CalsaVel.Vegas.Ai;
using CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers;
using Host;
using Host.Engine;
using HubServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TextBasedEditing.Tests
{
    /// <summary>
    /// The hub stand-in (sign-in, in process) and the speech hub stand-in (its own .NET process) on
    /// free ports of 127.0.0.1; user a@b.c has an STT plan.
    /// </summary>
    public sealed class ServicesFixture : IDisposable
    {
        /// <summary>
        /// The speech hub gets this key on its command line, so a test that sets it as the
        /// product-key preference is accepted and any other value is refused.
        /// </summary>
        public const string ProductKey = "key-1";
        /// <summary>
        /// Points at the /speech path of the spawned hub; it is set only after the readiness wait
        /// below has ended.
        /// </summary>
        public readonly string SpeechHubUrl;
        private readonly HubService myHub;
        private readonly Process mySpeechHub;

        public ServicesFixture()
        {
            // The hub address goes into a process-wide settings singleton, where the sign-in code
            // looks for it.
            ConfigSettings.Instance.ApiHostName = "http://127.0.0.1:" + FreePort();
            var data = new HubData();
            // These credentials are the ones the recognition test passes to Login.
            data.Users.Add(new HubUser { Id = 7, Email = "a@b.c", Password = "pw", SttMaxSecond = 600 });
            myHub = new HubService(ConfigSettings.Instance.ApiHostName, data);
            myHub.Start();

            int port = FreePort();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory, one parent at a time, until it reaches a
            // folder that contains stubs/SpeechHub.
            while (!Directory.Exists(Path.Combine(dir, "stubs", "SpeechHub")))
                dir = Path.GetDirectoryName(dir);
            // The stub has to be built already in its Debug net10.0 output; nothing here builds
            // it.
            string dll = Path.Combine(dir, "stubs", "SpeechHub", "bin", "Debug", "net10.0", "SpeechHub.dll");
            // The --words pairs repeat the pitch and word of each entry in Words, and the key
            // passed here is ProductKey.
            mySpeechHub = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + dll + "\" --urls http://127.0.0.1:" + port + " --words 300=hello,600=big,900=world,1200=again --product-key " + ProductKey)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Standard output is read asynchronously and thrown away, so the redirected pipe is
            // drained while the stub runs.
            mySpeechHub.OutputDataReceived += (s, e) => { };
            mySpeechHub.BeginOutputReadLine();
            // Polls every 200 ms, for up to 30 seconds, until the port accepts a TCP connection;
            // if the deadline passes, the constructor still returns and the failure only shows up
            // in later tests.
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 30000)
            {
                try
                {
                    // A successful connect shows the stub is listening; the client is closed at
                    // once and the loop ends.
                    using (new TcpClient("127.0.0.1", port))
                        break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            SpeechHubUrl = "http://127.0.0.1:" + port + "/speech";
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, which is read back and released so
        /// the caller can bind to it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            myHub.Dispose();
            // The speech process is killed only while it is still running.
            if (!mySpeechHub.HasExited)
                mySpeechHub.Kill();
        }
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so the constructor and Dispose wrap every test,
    /// while the one ServicesFixture is shared by all of them.
    /// </summary>
    public class TextBasedEditingTests : IClassFixture<ServicesFixture>, IDisposable
    {
        private readonly ServicesFixture myServices;
        /// <summary>
        /// A GUID in the name gives each test instance a directory of its own.
        /// </summary>
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "tbe-" + Guid.NewGuid().ToString("N"));
        private readonly HostEngine myEngine = new HostEngine();
        private readonly ModuleLoader myLoader;
        private readonly TrackEvent myEvent;

        // tone bursts standing for spoken words: media start and length in seconds, pitch
        private static readonly (string Word, double Start, double Length, double Hz)[] Words =
            { ("hello", 0.5, 0.3, 300), ("big", 1.0, 0.4, 600), ("world", 1.6, 0.3, 900), ("again", 2.6, 0.3, 1200) };

        /// <summary>
        /// Builds the Vegas object over the engine's COM object, loads the modules from the
        /// assembly that holds TextBasedEditingHolder, and imports the generated WAV. The first
        /// event of the first track becomes the subject of every test. Arrangers.vegas is a static
        /// field, so it is pointed at this test's Vegas object.
        /// </summary>
        public TextBasedEditingTests(ServicesFixture services)
        {
            myServices = services;
            Directory.CreateDirectory(myDir);
            myEngine.Vegas = new Vegas(myEngine.COM);
            myLoader = new ModuleLoader(myEngine.Vegas);
            myLoader.LoadModules(typeof(TextBasedEditingHolder).Assembly);
            string wav = Path.Combine(myDir, "speech.wav");
            // At 3.2 s the file runs 0.3 s past the last word, which ends at 2.9 s; that tail is
            // the final pause the recognition test checks.
            WriteWave(wav, 16000, 3.2);
            myEngine.ImportFile(wav, true, false);
            myEvent = myEngine.Vegas.Project.Tracks[0].Events[0];
            Arrangers.vegas = myEngine.Vegas;
        }

        public void Dispose()
        {
            // Logging out resets the shared hub user, so a sign-in does not carry over into the
            // next test.
            MxHubUser.Instance.Logout();
            Directory.Delete(myDir, true);
        }

        private static void WriteWave(string path, int rate, double seconds)
        {
            // Mono 16-bit PCM: 16000 × 3.2 gives 51,200 samples. Every burst is a sine of
            // amplitude 12000; for example, "big" fills samples 16,000 to 22,399 at 600 Hz, and
            // all other samples stay zero.
            var samples = new short[(int)(rate * seconds)];
            foreach (var w in Words)
                for (int i = (int)(w.Start * rate); i < (int)((w.Start + w.Length) * rate); i++)
                    samples[i] = (short)(12000 * Math.Sin(2 * Math.PI * w.Hz * i / rate));
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size is 36 header bytes plus the data bytes: 51,200 samples × 2 =
                // 102,400, which gives 102,436.
                writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples.Length * 2); writer.Write("WAVE".ToCharArray());
                // The fmt chunk is 16 bytes long, with format 1 (PCM) and a single channel.
                writer.Write("fmt ".ToCharArray()); writer.Write(16); writer.Write((short)1); writer.Write((short)1);
                // The byte rate is rate × 2 and the block align is 2, because each mono frame is
                // one 16-bit sample.
                writer.Write(rate); writer.Write(rate * 2); writer.Write((short)2); writer.Write((short)16);
                writer.Write("data".ToCharArray()); writer.Write(samples.Length * 2);
                foreach (short s in samples)
                    writer.Write(s);
            }
        }

        /// <summary>
        /// Scales seconds by 10,000,000 and rounds, so 0.3 becomes exactly 3,000,000 instead of a
        /// truncated 2,999,999 from floating-point error.
        /// </summary>
        private static TimeCode Seconds(double seconds) => TimeCode.FromTimecode(Timecode.FromNanos((long)Math.Round(seconds * 10000000)));

        /// <summary>The words on the media, with pauses, as an analysis stores them.</summary>
        private void StoreWords()
        {
            // The word list covers the whole take; AddPause fills in the gaps, and the result is
            // saved as custom data on the event's media, which GetCustomData reads back later.
            var item = new ScriptEvent.ScriptEventItem
            {
                EventID = myEvent.EventID, Start = new TimeCode(), End = TimeCode.FromTimecode(myEvent.ActiveTake.Length),
                CurrentEventType = ScriptEvent.EventType.Media,
                WordList = new ObservableCollection<ScriptEvent.WordItem>(Words.Select(w => new ScriptEvent.WordItem(w.Word, false, Seconds(w.Length), Seconds(w.Start))))
            };
            ScriptEvent.AddPause(item);
            ScriptEvent.SaveToMediaAsCustomData(myEvent, item);
        }

        /// <summary>The script view's item for the event, built as ArrangersUserControl builds it.</summary>
        private ScriptEvent.ScriptEventItem ScriptItem()
        {
            // When GetCustomData returns null, an empty list is used in its place.
            return new ScriptEvent.ScriptEventItem
            {
                AnalyzationState = ScriptEvent.Analyzation.NotAnalyzed, EventID = myEvent.EventID, FileName = myEvent.ActiveTake.Name,
                Start = new TimeCode(), End = TimeCode.FromTimecode(myEvent.ActiveTake.Length), TrackIndex = myEvent.Track.Index,
                WordList = ScriptEvent.GetCustomData(myEvent) ?? new ObservableCollection<ScriptEvent.WordItem>(),
                CurrentEventType = ScriptEvent.EventType.Media
            };
        }

        /// <summary>The editing view's item for an event, as SpeechEventControl.AddSpeechEvent builds it.</summary>
        private static SpeechEvent.SpeechEventItem SpeechItem(TrackEvent trackEvent)
        {
            // The in and out points are timeline times, while Offset is the take's start inside
            // the media; the words come from the media's custom data.
            var item = new SpeechEvent.SpeechEventItem
            {
                FileName = trackEvent.ActiveTake.Name, EventID = trackEvent.EventID.ToString(), TrackNr = trackEvent.Track.Index,
                InPoint = TimeCode.FromTimecode(trackEvent.Start), OutPoint = TimeCode.FromTimecode(trackEvent.End),
                Offset = TimeCode.FromTimecode(trackEvent.ActiveTake.Offset), EventWordList = new ObservableCollection<SpeechEvent.EventWordItem>()
            };
            SpeechEvent.AddWordsToEventWordList(item, ScriptEvent.GetCustomData(trackEvent));
            return item;
        }

        private static void Select(SpeechEvent.SpeechEventItem item, string word)
        {
            // First throws if no entry matches. Passing null picks the first entry whose word is
            // null, which the paste test uses for the leading pause.
            SpeechEvent.EventWordItem w = item.EventWordList.First(x => x.Word.Word == word);
            // Selects everything from the word's start to its end, with a list that holds only
            // this item.
            SpeechEvent.SelectAllInBetweenInOut(item, w.WordStartTime, w.WordEndTime, new ObservableCollection<SpeechEvent.SpeechEventItem> { item });
        }

        [Fact]
        public void The_module_registers_the_pane_command()
        {
            // The command is looked up by name and must exist without being offered for the menu.
            CustomCommand command = myLoader.Find("TextbasedEditingPaneCommand");
            Assert.NotNull(command);
            Assert.False(command.CanAddToMenu);
        }

        [Fact]
        public async Task Speech_is_recognised_through_the_speech_hub_into_words_stored_on_the_media()
        {
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceHubUrl, myServices.SpeechHubUrl);
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceProductKey, ServicesFixture.ProductKey);
            await MxHubUser.Instance.Login("a@b.c", "pw");
            ScriptEvent.ScriptEventItem item = ScriptItem();

            // The token comes from the signed-in hub user, not from a literal.
            await SpeechToText.AnalyzeAsync(myEngine.Vegas, item, await MxHubUser.Instance.GetToken(), CancellationToken.None);

            Assert.Equal(ScriptEvent.Analyzation.IsAnalyzed, item.AnalyzationState);
            ObservableCollection<ScriptEvent.WordItem> stored = ScriptEvent.GetCustomData(myEvent);
            Assert.Equal(Words.Select(w => w.Word), stored.Where(w => !w.IsPause).Select(w => w.Word));
            Assert.Equal(Words.Select(w => Seconds(w.Start).Nanos), stored.Where(w => !w.IsPause).Select(w => w.WordStartTime.Nanos));
            Assert.Equal(Seconds(0.3).Nanos, stored.First(w => !w.IsPause).WordLength.Nanos);
            // pauses before, between and after the words, up to the end of the media
            Assert.Equal(9, stored.Count);
            // The trailing pause is 3.2 − 2.9 = 0.3 s, reaching the end of the media.
            Assert.Equal(Seconds(0.3).Nanos, stored.Last().WordLength.Nanos);
            // The words are stored on the media, and the event-level analysis flag stays false.
            Assert.False(ScriptEvent.IsAnalyzedOnEventLevel(myEvent));
        }

        [Fact]
        public async Task A_refused_product_key_fails_the_analysis_and_stores_nothing()
        {
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceHubUrl, myServices.SpeechHubUrl);
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceProductKey, "other");
            ScriptEvent.ScriptEventItem item = ScriptItem();

            // No sign-in happens here; the refusal is meant to come from the "other" product key.
            var e = await Assert.ThrowsAsync<InvalidOperationException>(() => SpeechToText.AnalyzeAsync(myEngine.Vegas, item, "token", CancellationToken.None));

            Assert.Contains("product key", e.Message);
            Assert.Empty(ScriptEvent.GetCustomData(myEvent));
        }

        [Fact]
        public async Task Analysing_without_a_speech_hub_address_fails_naming_it()
        {
            // The hub URL is never set, and every test has a new engine, so the preference is
            // absent.
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceProductKey, ServicesFixture.ProductKey);
            ScriptEvent.ScriptEventItem item = ScriptItem();

            var e = await Assert.ThrowsAsync<ArgumentException>(() => SpeechToText.AnalyzeAsync(myEngine.Vegas, item, "token", CancellationToken.None));

            Assert.Contains("HubUrl", e.Message);
        }

        [Fact]
        public async Task Audio_sent_without_a_connection_fails_instead_of_being_lost()
        {
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceHubUrl, myServices.SpeechHubUrl);
            myEngine.Vegas.SetPreference(TPreferenceStringType.RecognitionServiceProductKey, ServicesFixture.ProductKey);
            // The recognizer is built but never connected, so sending even two bytes must throw.
            using (var recognizer = new Belrinor.Hub.Speech.SpeechRecognizer(new STTClient.Model.SpeechRecognizerConfig(myEngine.Vegas), new STTClient.Model.ProductConfig(myEngine.Vegas), "token"))
                await Assert.ThrowsAnyAsync<Exception>(() => recognizer.SendAudio(new byte[2]));
        }

        [Fact]
        public void Cutting_a_word_removes_its_span_from_the_timeline_and_pasting_puts_it_back_at_another_word()
        {
            StoreWords();
            // With the event at 2 s, "big" (media 1.0–1.4 s) sits at 3.0–3.4 s on the timeline.
            myEvent.Start = Timecode.FromSeconds(2);
            SpeechEvent.SpeechEventItem item = SpeechItem(myEvent);
            Select(item, "big");

            // Cutting leaves 2–3 s (length 1) and closes the gap: the rest starts at 3 s with take
            // offset 1.4 and length 3.2 − 1.4 = 1.8. The 0.4 s clip is kept in the static
            // copiedEvents.
            SpeechEvent.PerformCutOrDelete(item, true);

            TrackEvents events = myEngine.Vegas.Project.Tracks[0].Events;
            Assert.Equal(2, events.Count);
            Assert.Equal(new[] { Seconds(2).Nanos, Seconds(3).Nanos }, events.Select(e => e.Start.Nanos));
            Assert.Equal(new[] { Seconds(1).Nanos, Seconds(1.8).Nanos }, events.Select(e => e.Length.Nanos));
            Assert.Equal(Seconds(1.4).Nanos, events[1].ActiveTake.Offset.Nanos);
            Assert.Equal(Seconds(0.4).Nanos, SpeechEvent.copiedEvents.Length.Nanos);

            SpeechEvent.SpeechEventItem first = SpeechItem(events[0]);
            Select(first, "hello");
            // "hello" starts at media 0.5, which is timeline 2.5, so the clip lands there with
            // offset 1 and length 0.4.
            SpeechEvent.PerformPaste(first);

            TrackEvent pasted = events.Single(e => e.Start.Nanos == Seconds(2.5).Nanos);
            Assert.Equal(Seconds(0.4).Nanos, pasted.Length.Nanos);
            Assert.Equal(Seconds(1).Nanos, pasted.ActiveTake.Offset.Nanos);
            // the part after the paste point made room for it
            Assert.Contains(events, e => e.Start.Nanos == Seconds(2.9).Nanos && e.ActiveTake.Offset.Nanos == Seconds(0.5).Nanos);
        }

        [Fact]
        public void Pasting_at_the_first_word_of_an_event_puts_the_clip_where_the_event_began()
        {
            StoreWords();
            myEvent.Start = Timecode.FromSeconds(2);
            SpeechEvent.SpeechEventItem item = SpeechItem(myEvent);
            Select(item, "big");
            SpeechEvent.PerformCopy(item);

            Select(item, null); // the pause before the first word
            // Pasting at the leading pause puts the clip at the event start, 2 s, with offset 1;
            // the original event moves to 2 + 0.4 = 2.4 s and keeps offset 0.
            SpeechEvent.PerformPaste(item);

            TrackEvents events = myEngine.Vegas.Project.Tracks[0].Events;
            Assert.Contains(events, e => e.Start.Nanos == Seconds(2).Nanos && e.ActiveTake.Offset.Nanos == Seconds(1).Nanos);
            Assert.Contains(events, e => e.Start.Nanos == Seconds(2.4).Nanos && e.ActiveTake.Offset.Nanos == 0);
        }

        [Fact]
        public void Script_edits_are_saved_to_the_media_words()
        {
            StoreWords();
            var list = new ObservableCollection<ScriptEvent.ScriptEventItem> { ScriptItem() };
            FindAndReplace.ResetAllFoundWords(list);
            // The assertion shows that upper-case WORLD matches the stored lower-case word.
            FindAndReplace.FindAllWords("WORLD", list, true, false);

            FindAndReplace.ReplaceAll("planet");
            // Saving writes the replaced word back into the media's custom data, where
            // GetCustomData reads it.
            FindAndReplace.SaveScriptEventItem(list[0]);

            Assert.Equal(new[] { "hello", "big", "planet", "again" }, ScriptEvent.GetCustomData(myEvent).Where(w => !w.IsPause).Select(w => w.Word));
        }

        /// <summary>The subtitle view's item for the event, as ArrangersUserControl builds it.</summary>
        private List<SubtitleEvent.SubtitleEventItem> SubtitleItems()
        {
            TimeCode start = TimeCode.FromTimecode(myEvent.Start);
            // start − start cancels out, so StartWord is the take offset, and EndWord is that
            // offset plus the event length, giving the media range shown.
            TimeCode startWord = start - TimeCode.FromTimecode(myEvent.Start) + TimeCode.FromTimecode(myEvent.ActiveTake.Offset);
            return new List<SubtitleEvent.SubtitleEventItem>
            {
                new SubtitleEvent.SubtitleEventItem
                {
                    Start = start, End = TimeCode.FromTimecode(myEvent.End), StartWord = startWord,
                    EndWord = TimeCode.FromTimecode(myEvent.End) - start + startWord, EventID = myEvent.EventID.ToString(), TrackNr = 0
                }
            };
        }

        [Fact]
        public void Subtitles_are_grouped_by_characters_and_exported_as_srt_and_sub_at_timeline_times()
        {
            StoreWords();
            myEvent.Start = Timecode.FromSeconds(5);
            List<SubtitleEvent.SubtitleEventItem> items = SubtitleItems();

            // With at most 10 characters, "hello big " and "world again " become separate titles.
            SubtitleEvent.FillSubtitleWordList(items, 10, false);

            string nl = Environment.NewLine;
            // Cue times are the event start plus media times: "big" ends at 5 + 1.4 = 6.4, and
            // "world" runs from 5 + 1.6 = 6.6 to 5 + 2.9 = 7.9; the first cue opens at the event
            // start, 5.0 s, not at hello's 5.5 s.
            Assert.Equal("1" + nl + "00:00:05,000 --> 00:00:06,400" + nl + "hello big " + nl + nl +
                         "2" + nl + "00:00:06,600 --> 00:00:07,900" + nl + "world again " + nl + nl, SubtitleEvent.CreateSubrip(items));
            // The SUB text uses hundredths after the last colon, so 00:00:06:40 is 6.40 s, and
            // fields are separated by tabs.
            Assert.Equal("0001\t00:00:05:00\t00:00:06:40\thello big " + nl + nl +
                         "0002\t00:00:06:60\t00:00:07:90\tworld again " + nl + nl, SubtitleEvent.CreateDVDAsubScript(items));
        }

        [Fact]
        public void Two_line_subtitles_join_pairs_of_titles_into_one_cue()
        {
            StoreWords();
            List<SubtitleEvent.SubtitleEventItem> items = SubtitleItems();

            // The event stays at 0 s, so the single joined cue runs from 0 to the end of "again"
            // at 2.9 s.
            SubtitleEvent.FillSubtitleWordList(items, 10, true);

            string nl = Environment.NewLine;
            Assert.Equal("1" + nl + "00:00:00,000 --> 00:00:02,900" + nl + "hello big " + nl + " world again " + nl + nl, SubtitleEvent.CreateSubrip(items));
            // The plain-text export drops the numbers and times and writes each title on its own
            // line without the trailing space.
            Assert.Equal("hello big" + nl + "world again" + nl + nl, SubtitleEvent.CreateSubtitlesAsText(items));
        }
    }
}

/*
 * Runs the TTS gRPC server from the assembly aliased as server inside the test process and drives
 * TtsCmd against it for offline synthesis, the online catalogue and online synthesis. The
 * constructor points the host's last opened project into a fresh temp folder. It registers one
 * account, keyed by the token sk_good, whose catalogue has one language, two models and two
 * voices, and starts the server on a free port. The extern alias keeps the server's TTS types
 * apart from the client's TTS namespace, so catalogue data is built as server types and read back
 * as client types.
 */
extern alias server;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalsaVel.Vegas;
using CalsaVel.Vegas.Ai;
using Grpc.Core;
using Host.Engine;
using TTS;
using Xunit;
using Service = server::TtsServer;
using ServerTts = server::TTS;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TextToSpeech.Tests
{
    /// <summary>
    /// Parallelization is off for the whole assembly, so the static client factory shut down in
    /// Dispose is not torn down under another running test.
    /// </summary>
    public class TextToSpeechTests : IDisposable
    {
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "tts-" + Guid.NewGuid().ToString("N"));
        private readonly HostEngine myEngine = new HostEngine();
        private readonly Service.TtsService myService = new Service.TtsService();
        private readonly Server myServer;
        private readonly int myPort;

        public TextToSpeechTests()
        {
            Directory.CreateDirectory(myDir);
            myEngine.Vegas = new Vegas(myEngine.COM);
            // the panel's output folder follows the last opened project
            myEngine.Vegas.SetPreference(TPreferenceStringType.LastOpenedProject, Path.Combine(myDir, "p.veg"));
            var catalog = new ServerTts.ElevenLabsCatalogResponse { IsValid = true, AccountName = "Ann", CreditsUsed = 10, CreditsLimit = 1000 };
            catalog.Languages.Add(new ServerTts.ElevenLabsLanguage { LanguageId = "de", DisplayName = "German", VoiceCount = 1 });
            // The multilingual model caps requests at 40 characters, which ValidateOptions reports
            // when given 41.
            catalog.Models.Add(new ServerTts.ElevenLabsModel { ModelId = "eleven_multilingual_v2", CanDoTextToSpeech = true, MaximumTextLengthPerRequest = 40 });
            catalog.Models.Add(new ServerTts.ElevenLabsModel { ModelId = "eleven_flash_v2", CanDoTextToSpeech = true, MaximumTextLengthPerRequest = 1000 });
            var hans = new ServerTts.ElevenLabsVoice { VoiceId = "v_hans", Name = "Hans", Gender = "male" };
            hans.SupportedLanguageIds.Add("de");
            hans.SupportedModelIds.Add("eleven_multilingual_v2");
            hans.SupportedModelIds.Add("eleven_flash_v2");
            // Hans is verified for German only with the flash model, which is what ResolveModelId
            // picks for de. For fr it falls to eleven_multilingual_v2.
            hans.VerifiedLanguages.Add(new ServerTts.ElevenLabsVoiceLanguage { LanguageId = "de", ModelId = "eleven_flash_v2" });
            catalog.Voices.Add(hans);
            // Any has no language or model lists, so it is offered for fr but not for de, where
            // Hans covers the language.
            catalog.Voices.Add(new ServerTts.ElevenLabsVoice { VoiceId = "v_any", Name = "Any", Gender = "female" });
            myService.Accounts["sk_good"] = catalog;
            // Port 0 lets the server bind any free port, and the port actually bound is read back
            // on the next line.
            myServer = Service.Program.Start(myService, 0);
            myPort = myServer.Ports.First().BoundPort;
        }

        public void Dispose()
        {
            TtsGrpcClient.TextToSpeechClientFactory.Shutdown();
            myServer.ShutdownAsync().Wait();
            Directory.Delete(myDir, true);
        }

        [Fact]
        public async Task Synthesized_text_is_saved_as_wav_and_placed_on_a_new_audio_track()
        {
            using (var cmd = new TtsCmd(myEngine.Vegas, myPort))
            {
                // No TtsMode is set, so the default engine speaks with the offline voice af_heart,
                // and the sentence comes out between 1 and 2 seconds long.
                await cmd.SynthesizeAsync(new TtsSynthesisOptions { Text = "Hello there, world.", VoiceId = "af_heart" });
                Assert.True(cmd.HasAudioData);
                Assert.InRange(cmd.AudioDurationSeconds, 1.0, 2.0);

                cmd.InsertVoiceToTimeline();
                // inserting again reuses the pool entry
                cmd.InsertVoiceToTimeline();
            }

            // The clip is written to a Vegas TTS folder beside the last opened project, and its
            // name ends with the voice id.
            string wav = Directory.GetFiles(Path.Combine(myDir, "Vegas TTS"), "vegas_tts_*_af_heart.wav").Single();
            byte[] head = File.ReadAllBytes(wav).Take(28).ToArray();
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(head, 0, 4));
            // In the canonical WAV header, bytes 24 to 27 hold the sample rate as a little-endian
            // int32, here 24000 Hz.
            Assert.Equal(24000, BitConverter.ToInt32(head, 24));
            ProjectData project = myEngine.Project.Data;
            // Two inserts leave one pool entry and one track named TTS Audio with two events, and
            // each event's active take points at that single media.
            Assert.Equal(new[] { wav }, project.Media.Select(m => m.Path).ToArray());
            TrackData track = project.Tracks.Single();
            Assert.Equal("TTS Audio", track.Name);
            Assert.Equal(2, track.Events.Count);
            Assert.All(track.Events, e => Assert.Equal(project.Media[0].ID, e.Takes[e.ActiveTake].MediaID));
        }

        [Fact]
        public async Task Online_catalogue_checks_the_token_and_drives_voice_and_model_choice()
        {
            using (var cmd = new TtsCmd(myEngine.Vegas, myPort))
            {
                string stored = null;
                ElevenLabsCatalogResponse bad = await cmd.GetElevenLabsCatalogAsync("sk_bad");
                // The bad token yields an invalid catalogue, so ApplyCheckInCatalog calls the
                // delete callback rather than storing the token.
                var rejected = ElevenLabsClientDecisionLogic.ApplyCheckInCatalog(bad, "sk_bad", t => stored = t, () => stored = "deleted");
                Assert.False(rejected.IsValid);
                Assert.Equal("deleted", stored);

                ElevenLabsCatalogResponse catalog = await cmd.GetElevenLabsCatalogAsync("sk_good");
                // A valid catalogue stores the token through the first callback, and the null
                // delete callback is not reached.
                var accepted = ElevenLabsClientDecisionLogic.ApplyCheckInCatalog(catalog, "sk_good", t => stored = t, null);
                Assert.True(accepted.IsValid);
                Assert.Equal("sk_good", stored);

                Assert.Equal(new[] { "v_hans" }, ElevenLabsClientDecisionLogic.GetVoicesForLanguage(catalog, "de").Select(v => v.VoiceId));
                // no voice lists French: multilingual voices and those without a language list stand in
                Assert.Equal(new[] { "v_hans", "v_any" }, ElevenLabsClientDecisionLogic.GetVoicesForLanguage(catalog, "fr").Select(v => v.VoiceId));
                Assert.Equal("eleven_flash_v2", ElevenLabsClientDecisionLogic.ResolveModelId(catalog, "v_hans", "de"));
                Assert.Equal("eleven_multilingual_v2", ElevenLabsClientDecisionLogic.ResolveModelId(catalog, "v_hans", "fr"));

                // 41 characters against the 40-character limit of eleven_multilingual_v2 make
                // ValidateOptions report TextTooLong along with that limit. Without a catalogue
                // the error is CheckInRequired.
                var options = new TtsSynthesisOptions { Text = new string('a', 41), ApiToken = "sk_good", ElevenLabsLanguageId = "fr", ElevenLabsVoiceId = "v_hans", ElevenLabsModelId = "eleven_multilingual_v2", TtsMode = TtsEngineType.ElevenLabsOnline };
                var result = ElevenLabsClientDecisionLogic.ValidateOptions(catalog, "sk_good", options);
                Assert.Equal(ElevenLabsOptionsValidationError.TextTooLong, result.Error);
                Assert.Equal(40, result.MaximumTextLength);
                Assert.Equal(ElevenLabsOptionsValidationError.CheckInRequired, ElevenLabsClientDecisionLogic.ValidateOptions(null, "sk_good", options).Error);
            }
        }

        [Fact]
        public async Task Online_synthesis_reports_progress_and_fails_with_the_services_message()
        {
            using (var cmd = new TtsCmd(myEngine.Vegas, myPort))
            {
                var stages = new System.Collections.Generic.List<string>();
                // Stages are recorded in the order StatusChanged raises them, so the list shows
                // that the run began with start and ended with done.
                cmd.StatusChanged += (s, e) => stages.Add(e.Stage);
                var options = new TtsSynthesisOptions { Text = "Guten Tag.", TtsMode = TtsEngineType.ElevenLabsOnline, ApiToken = "sk_good", ElevenLabsVoiceId = "v_hans" };

                await cmd.SynthesizeAsync(options);
                Assert.True(cmd.HasAudioData);
                Assert.Equal("start", stages.First());
                Assert.Equal("done", stages.Last());

                options.ElevenLabsVoiceId = "v_gone";
                // The unknown voice makes synthesis fail with InvalidOperationException carrying
                // the service's text "Unknown voice v_gone".
                var error = await Assert.ThrowsAsync<InvalidOperationException>(() => cmd.SynthesizeAsync(options));
                Assert.Equal("Unknown voice v_gone", error.Message);
                // the earlier clip is gone, so it cannot be saved in place of the failed one
                Assert.False(cmd.HasAudioData);
            }
        }

        [Fact]
        public void Offline_voices_are_listed_per_region()
        {
            // Voices are looked up by two-letter region codes. A longer name such as
            // Country_UnitedStates matches nothing and gives an empty list.
            Assert.Contains(TtsCmd.GetVoicesForCountry("US"), v => v.Id == "am_adam");
            Assert.Equal(new[] { "ff_siwis" }, TtsCmd.GetVoicesForCountry("FR").Select(v => v.Id));
            Assert.Empty(TtsCmd.GetVoicesForCountry("Country_UnitedStates"));
        }
    }
}

/*
 * Exercises the plug-in manager through its wrapper types over a HostEngine project. The facts
 * cover plug-in lists per type, fuzzy name matching, favorites files, and applying effects,
 * transitions, compositors and generators to tracks and events. Each fact gets a new engine, a
 * Vegas object bound to it, and a wrapper Vegas around that. Find picks the single plug-in with a
 * given name and throws if none or several match. Assertions read back through the host objects to
 * show that the wrapper wrote to them.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using CalsaVel.Vegas;
using CalsaVel.Vegas.PluginManager;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Wrapper;
using Host.Engine;
using Xunit;
using WrapperVegas = CalsaVel.Vegas.PluginManager.Wrapper.Vegas;
using WrapperProject = CalsaVel.Vegas.PluginManager.Wrapper.Project;

namespace PluginManagerTests
{
    /// <summary>
    /// The plug-in manager's jobs through its wrapper layer over the host stand-in. PluginInfo,
    /// PluginTypes, DialogSettings and the views need WPF, which Mono lacks.
    /// </summary>
    [Collection("host")]
    public class PluginManagerTests
    {
        private readonly HostEngine engine;
        private readonly CalsaVel.Vegas.Vegas vegas;
        private readonly WrapperVegas wrapper;

        public PluginManagerTests()
        {
            engine = new HostEngine();
            vegas = new CalsaVel.Vegas.Vegas(engine.COM);
            engine.Vegas = vegas;
            wrapper = new WrapperVegas(vegas);
        }

        private static IPluginNode Find(System.Collections.Generic.IEnumerable<IPluginNode> nodes, string name) => nodes.Single(p => p.Name == name);

        [Fact]
        public void HostPlugInsAreListedPerTypeWithGroupsAndPresets()
        {
            // each list holds the plug-ins of its kind only (audio FX come from the plug-in root's first node)
            Assert.Contains("Reverb", wrapper.AudioFXPlugins.Select(p => p.Name));
            // Gaussian Blur is a video filter, so its absence shows that the audio list is
            // filtered by kind.
            Assert.DoesNotContain("Gaussian Blur", wrapper.AudioFXPlugins.Select(p => p.Name));
            Assert.Contains("Gaussian Blur", wrapper.VideoFXPlugins.Select(p => p.Name));
            Assert.Contains("Push", wrapper.TransitionPlugins.Select(p => p.Name));
            Assert.Contains("Solid Color", wrapper.GeneratorPlugins.Select(p => p.Name));
            Assert.Contains("Chroma Keyer", wrapper.CompositorPlugins.Select(p => p.Name));
            // Every audio FX entry reports IsAudio, and container nodes are left out of the flat
            // list.
            Assert.All(wrapper.AudioFXPlugins, p => Assert.True(p.IsAudio && !p.IsContainer));

            // OFX plug-ins keep their group; the others are uncategorized
            Assert.Equal("Blur", Find(wrapper.VideoFXPlugins, "Gaussian Blur").Group);
            // Non-OFX plug-ins report the localized Uncategorized text as their group.
            Assert.Equal(CalsaVel.Vegas.PluginManager.Localization.PluginType.Uncategorized, Find(wrapper.AudioFXPlugins, "Compressor").Group);
            // Presets come back in the order Left, Right.
            Assert.Equal(new[] { "Left", "Right" }, Find(wrapper.TransitionPlugins, "Push").Presets.Select(p => p.Name));
        }

        [Fact]
        public void FuzzySearchMeasuresTheBestPartialMatch()
        {
            var blur = new RelativeLevenshteinDistance("Gaussian Blur");
            // Case and surrounding spaces are ignored, and the text is measured against the
            // best-fitting part of the name, so blur inside Gaussian Blur costs 0.
            Assert.Equal(0, blur.Calculate("  BLUR "));
            // blurr extends the previous text, and its one extra r costs 1.
            Assert.Equal(1, blur.Calculate("blurr"));
            // a text that does not extend the last one starts over
            Assert.Equal(1, blur.Calculate("gaus sian"));
            // A fresh instance gives the same value, so starting over keeps nothing from the
            // earlier texts; CurrentDistance holds the last result.
            Assert.Equal(new RelativeLevenshteinDistance("Gaussian Blur").Calculate("gaus sian"), blur.CurrentDistance);
            // Even the best part of Reverb needs three edits to match blur.
            Assert.Equal(3, new RelativeLevenshteinDistance("Reverb").Calculate("blur"));
        }

        [Fact]
        public void FavoritesAreSavedAndReadBack()
        {
            // The folder does not exist beforehand: Load on a missing file yields empty lists, and
            // after Save the folder exists for finally to delete.
            string path = Path.Combine(Path.GetTempPath(), "034fav-" + Guid.NewGuid().ToString("N"), "PluginManager.favorites");
            try
            {
                Favorites favorites = Favorites.Load(path);
                Assert.Empty(favorites.VideoFX);
                // Entries are plug-in UniqueID strings, kept in a separate list per plug-in type.
                favorites.VideoFX.Add("host.videofilter.gaussianblur");
                favorites.Transitions.Add("host.videotransition.push");
                favorites.Save();

                Favorites read = Favorites.Load(path);
                // Each list reads back exactly what was added, and untouched lists stay empty.
                Assert.Equal(new[] { "host.videofilter.gaussianblur" }, read.VideoFX);
                Assert.Equal(new[] { "host.videotransition.push" }, read.Transitions);
                Assert.Empty(read.AudioFX);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void UnreadableFavoritesFallBackToEmptyAndAreOverwritten()
        {
            string path = Path.Combine(Path.GetTempPath(), "034fav-" + Guid.NewGuid().ToString("N") + ".favorites");
            // Invalid XML at the path: Load returns empty favorites instead of throwing, and Save
            // replaces the file with readable content.
            File.WriteAllText(path, "<not xml");
            try
            {
                Favorites favorites = Favorites.Load(path);
                Assert.Empty(favorites.VideoFX);
                favorites.AudioFX.Add("host.audioall.reverb");
                favorites.Save();
                Assert.Equal(new[] { "host.audioall.reverb" }, Favorites.Load(path).AudioFX);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PresetIsAppliedToTheSelectedVideoEventsOnly()
        {
            CalsaVel.Vegas.Project project = vegas.Project;
            VideoTrack videoTrack = project.AddVideoTrack();
            // Two events go on one video track and one on an audio track; only the first video
            // event and the audio event are selected, so the video filter below yields one target.
            VideoEvent selected = videoTrack.AddVideoEvent(Timecode.FromSeconds(0), Timecode.FromSeconds(2));
            VideoEvent other = videoTrack.AddVideoEvent(Timecode.FromSeconds(4), Timecode.FromSeconds(2));
            AudioTrack audioTrack = project.AddAudioTrack();
            AudioEvent audio = audioTrack.AddAudioEvent(Timecode.FromSeconds(0), Timecode.FromSeconds(2));
            selected.Selected = true;
            audio.Selected = true;

            IPluginNode blur = Find(wrapper.VideoFXPlugins, "Gaussian Blur");
            // Events, Selected and Video narrow in turn: every event of every track, then the
            // selected ones, then the video ones.
            var targets = new WrapperProject(project).Tracks.Events().Selected().Video().ToList();
            Assert.Single(targets);
            IEffect effect = targets[0].AddEffect(blur);
            effect.Preset = "Strong";
            // Values set on the returned IEffect write through to the host effect; the Preset
            // assertion below shows this.
            effect.ApplyBeforePanCrop = true;

            Assert.Equal("host.videofilter.gaussianblur", selected.Effects.Single().PlugIn.UniqueID);
            Assert.Equal("Strong", selected.Effects.Single().Preset);
            Assert.Empty(other.Effects);
            // a video plug-in does not go onto an audio event
            Assert.Null(new WrapperProject(project).Tracks.Events().Selected().Audio().Single().AddEffect(blur));
        }

        [Fact]
        public void TransitionAndCompositorAreSetOnEventsAndTrack()
        {
            CalsaVel.Vegas.Project project = vegas.Project;
            VideoTrack videoTrack = project.AddVideoTrack();
            videoTrack.AddVideoEvent(Timecode.FromSeconds(0), Timecode.FromSeconds(3));
            // Events at 0–3 s and 2–5 s overlap by one second, where the first one's fade-out
            // meets the second one's fade-in.
            videoTrack.AddVideoEvent(Timecode.FromSeconds(2), Timecode.FromSeconds(3));
            videoTrack.Selected = true;

            ITrack track = new WrapperProject(project).Tracks.Selected().Video().Single();
            // Ordered by start, so the first entry is the earlier event whatever order the wrapper
            // lists them in.
            var events = track.Events.OrderBy(e => e.Start).ToList();
            Assert.True(events[0].End > events[1].Start);
            IPluginNode push = Find(wrapper.TransitionPlugins, "Push");
            events[0].SetFadeOutEffect(push).Preset = "Left";
            events[1].SetFadeInEffect(push).Preset = "Right";
            // Read back through the host: each fade's transition is an Effect carrying the preset
            // set through the wrapper.
            Assert.Equal("Left", ((CalsaVel.Vegas.Effect)videoTrack.Events[0].FadeOut.Transition).Preset);
            Assert.Equal("Right", ((CalsaVel.Vegas.Effect)videoTrack.Events[1].FadeIn.Transition).Preset);

            // Multiply is set first so the assertion shows SetCompositeEffect switching the mode:
            // with a compositor effect the track ends in Add mode and holds the effect in
            // CompositeModeEffect.
            videoTrack.CompositeMode = CompositeMode.Multiply;
            track.SetCompositeEffect(Find(wrapper.CompositorPlugins, "Chroma Keyer")).Preset = "Blue Screen";
            Assert.Equal(CompositeMode.Add, videoTrack.CompositeMode);
            Assert.Equal("Blue Screen", videoTrack.CompositeModeEffect.Preset);
        }

        [Fact]
        public void GeneratorGoesOntoTheNewlyAddedVideoTrack()
        {
            CalsaVel.Vegas.Project project = vegas.Project;
            // An audio track comes first, so the new video track is not the first track, and the
            // lookup below finds the only video track.
            project.AddAudioTrack();
            var wrapped = new WrapperProject(project);

            ITrack track = wrapped.AddVideoTrack();
            Assert.Equal(MediaType.Video, track.MediaType);
            // The event starts at 1 s and lasts 10 s; it is created apart from any track and
            // placed by AddEvent.
            ITrackEvent generatorEvent = wrapped.CreateVideoEvent(wrapped.TimecodeFactory.FromSeconds(1), wrapped.TimecodeFactory.FromSeconds(10));
            track.AddEvent(generatorEvent);
            IPluginNode solid = Find(wrapper.GeneratorPlugins, "Solid Color");
            // SetMediaGenerator with the White preset gives the event generated media as its
            // active take.
            generatorEvent.SetMediaGenerator(solid, solid.Presets.Single(p => p.Name == "White"));

            CalsaVel.Vegas.TrackEvent added = project.Tracks.OfType<VideoTrack>().Single().Events.Single();
            Assert.True(added.ActiveTake.Media.IsGenerated());
            // ToMilliseconds / 1000 gives 10.0 seconds, the length passed to CreateVideoEvent, so
            // attaching the generator leaves the length unchanged.
            Assert.Equal(10.0, added.Length.ToMilliseconds() / 1000.0);
        }

        [Fact]
        public void ModuleRegistersItsCommandAndChecksItWhenThePaneIsOpen()
        {
            // loaded as the host loads it (all types of the assembly, the WPF ones failing on Mono)
            var loader = new Host.ModuleLoader(vegas);
            loader.LoadModules(typeof(PluginManagerModule).Assembly);
            CustomCommand command = loader.Find("PluginManagerCommand");
            Assert.NotNull(command);

            // RaiseMenuPopup makes the command refresh Checked: it is false with no dock view, and
            // true once a DockableControl titled with the localized plug-in manager title is
            // loaded.
            command.RaiseMenuPopup();
            Assert.False(command.Checked);
            vegas.LoadDockView(new DockableControl(CalsaVel.Vegas.PluginManager.Localization.PluginManager.Title));
            command.RaiseMenuPopup();
            Assert.True(command.Checked);
        }
    }
}

/*
 * Checks the timeline object model that the Vegas class builds over a HostEngine: tracks, events,
 * takes, media, undo blocks and timecode snapping. Each test gets a fresh engine and its project
 * through vegas.Project. It also gets a 64-byte file of zeros under a unique temp name for the
 * media pool, which Dispose deletes. The class sits in the xUnit collection named "host", whose
 * tests run one at a time; this matters because Project.ActiveProject is static.
 */
using System;
using System.IO;
using System.Linq;
using CalsaVel.Vegas;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.Tests
{
    /// <summary>The timeline object model over the host stand-in's engine.</summary>
    [Collection("host")]
    public class ObjectModelTests : IDisposable
    {
        private readonly HostEngine engine;
        private readonly Vegas vegas;
        private readonly string mediaPath;

        public ObjectModelTests()
        {
            engine = new HostEngine();
            vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            // The "N" GUID format gives 32 hex digits without dashes, so repeated or concurrent
            // runs do not collide on the file name.
            mediaPath = Path.Combine(Path.GetTempPath(), "020clip-" + Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(mediaPath, new byte[64]);
        }

        public void Dispose()
        {
            File.Delete(mediaPath);
        }

        [Fact]
        public void TracksEventsAndTakesBuildTheTimeline()
        {
            Project project = vegas.Project;
            Assert.Same(project, Project.ActiveProject);

            VideoTrack track = new VideoTrack(project, 0, "Pictures");
            project.Tracks.Add(track);
            Assert.Equal("Pictures", project.Tracks[track.Index].Name);

            // Events are added out of time order. second starts at 5 s and lasts 3 s, so its End
            // is 8 s.
            VideoEvent second = track.AddVideoEvent(Timecode.FromSeconds(5), Timecode.FromSeconds(3));
            VideoEvent first = track.AddVideoEvent(Timecode.FromSeconds(0), Timecode.FromSeconds(2));
            Assert.Equal(2, track.Events.Count);
            Assert.Equal(8.0, second.End.ToMilliseconds() / 1000.0);

            Media media = project.MediaPool.AddMedia(mediaPath);
            Assert.True(media.HasVideo() && media.HasAudio());
            Take take = second.AddTake(media.GetVideoStreamByIndex(0));
            Assert.Equal(media, second.ActiveTake.Media);
            Assert.Equal(1, second.Takes.Count);
            Assert.Equal(take, second.ActiveTake);

            // The split point is taken relative to the event's start: 5 s + 1 s puts the right
            // piece at 6 s, and the track now holds three events.
            TrackEvent right = second.Split(Timecode.FromSeconds(1));
            Assert.Equal(3, track.Events.Count);
            Assert.Equal(6.0, right.Start.ToMilliseconds() / 1000.0);
            Assert.IsType<VideoEvent>(track.Events.First(e => e.Equals(right)));

            // Removing an event invalidates it, and a second Remove of the same event returns
            // false instead of throwing.
            Assert.True(track.Events.Remove(first));
            Assert.False(first.IsValid());
            Assert.False(track.Events.Remove(first));
            Assert.Equal(2, track.Events.Count);
        }

        [Fact]
        public void UndoBlockMakesOneStepThatUndoRestores()
        {
            Project project = vegas.Project;
            int tracksBefore = project.Tracks.Count;
            using (new UndoBlock(project, "Add tracks"))
            {
                project.AddVideoTrack();
                project.Tracks.Add(new AudioTrack(project, -1, "Voice"));
            }
            Assert.Equal(tracksBefore + 2, project.Tracks.Count);

            // One Undo drops both tracks added inside the block, and one Redo brings both back.
            project.Undo();
            Assert.Equal(tracksBefore, project.Tracks.Count);
            project.Redo();
            Assert.Equal(tracksBefore + 2, project.Tracks.Count);
            Assert.Equal(1, project.Tracks.Count(t => t.IsAudio() && t.Name == "Voice"));
        }

        [Fact]
        public void CanceledUndoBlockDropsItsEdits()
        {
            Project project = vegas.Project;
            int tracksBefore = project.Tracks.Count;
            using (UndoBlock undo = new UndoBlock(project, "Discarded"))
            {
                project.AddVideoTrack();
                // Setting Cancel before the block is disposed rolls back the track added inside
                // it.
                undo.Cancel = true;
            }
            Assert.Equal(tracksBefore, project.Tracks.Count);
        }

        [Fact]
        public void AddingAnEventTwiceOrToTheWrongTrackTypeFails()
        {
            Project project = vegas.Project;
            AudioTrack audio = project.AddAudioTrack();
            VideoTrack video = project.AddVideoTrack();
            VideoEvent videoEvent = new VideoEvent(project, Timecode.FromSeconds(0), Timecode.FromSeconds(1));
            // An audio track rejects a video event. A second Add of an event already on a track
            // also throws ArgumentException.
            Assert.Throws<ArgumentException>(() => audio.Events.Add(videoEvent));
            video.Events.Add(videoEvent);
            Assert.Throws<ArgumentException>(() => video.Events.Add(videoEvent));
        }

        [Fact]
        public void SnapToFrameKeepsTheTimecodesProjectAndKind()
        {
            Project project = vegas.Project;
            Timecode position = ProjectTimecode.FromPositionNanos(project, 1000001);
            // 1000001 is one unit past the frame boundary at 1000000, so snapping lands on
            // 1000000. The string check shows that the snapped value keeps the project and the
            // position format.
            Timecode snapped = position.SnapToFrame(10.0);   // frames of 1,000,000 units
            Assert.Equal(1000000L, snapped.Nanos);
            Assert.Equal(position.ToPositionString(), snapped.ToString());
        }
    }
}

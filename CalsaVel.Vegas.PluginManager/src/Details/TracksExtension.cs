/*
 * Lazy query helpers over tracks: filters by media type, by selection, or by having a selected
 * event, plus two ways to reach events. Events flattens all tracks' events into one sequence.
 * EventsPerTrack keeps one sequence per track, which transition pairing uses to avoid pairing
 * events across tracks.
 */
using System.Collections.Generic;
using System.Linq;

using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager.Details
{
    public static class TracksExtension
    {
        public static IEnumerable<ITrack> Video(this IEnumerable<ITrack> tracks)
        {
            return tracks.Where(track => track.MediaType == MediaType.Video);
        }

        public static IEnumerable<ITrack> Audio(this IEnumerable<ITrack> tracks)
        {
            return tracks.Where(track => track.MediaType == MediaType.Audio);
        }

        public static IEnumerable<ITrack> Selected(this IEnumerable<ITrack> tracks)
        {
            return tracks.Where(track => track.IsSelected);
        }

        public static IEnumerable<ITrack> ContainsSelectedEvents(this IEnumerable<ITrack> tracks)
        {
            // True for a track with at least one selected event, whatever the track's own
            // selection.
            return tracks.Where(track => track.Events.Any(e => e.IsSelected));
        }

        public static IEnumerable<ITrackEvent> Events(this IEnumerable<ITrack> tracks)
        {
            return tracks.SelectMany(track => track.Events);
        }

        public static IEnumerable<IEnumerable<ITrackEvent>> EventsPerTrack(this IEnumerable<ITrack> tracks)
        {
            return tracks.Select(track => track.Events);
        }
    }
}

/*
 * Lazy filters over track events by media kind and selection, chained as in
 * Events().Selected().Video(). Each returns a Where query that is evaluated only when enumerated.
 */
using System.Collections.Generic;
using System.Linq;

using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager.Details
{
    public static class TrackEventsExtension
    {
        public static IEnumerable<ITrackEvent> Video(this IEnumerable<ITrackEvent> events)
        {
            return events.Where(e => e.IsVideo);
        }

        public static IEnumerable<ITrackEvent> Audio(this IEnumerable<ITrackEvent> events)
        {
            return events.Where(e => e.IsAudio);
        }
        
        public static IEnumerable<ITrackEvent> Selected(this IEnumerable<ITrackEvent> events)
        {
            return events.Where(e => e.IsSelected);
        }
    }
}

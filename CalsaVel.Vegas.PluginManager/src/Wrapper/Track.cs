/*
 * Adapts a host track to ITrack. It wraps the track's events and lets a compositor plugin be set
 * on video tracks.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class Track : ITrack
    {
        internal CalsaVel.Vegas.Track _track;

        public Track(CalsaVel.Vegas.Track track)
        {
            _track = track;
        }

        public MediaType MediaType { get => _track.MediaType; }

        public bool IsSelected { get => _track.Selected; set => _track.Selected = value; }

        public IEnumerable<ITrackEvent> Events
        {
            get
            {
                return _track.Events?.Select(trackEvent => new TrackEvent(trackEvent)) ?? Enumerable.Empty<ITrackEvent>();
            }
        }

        public IEffect SetCompositeEffect(IPluginNode plugin)
        {
            // Only video tracks accept a compositor: the plugin becomes a new effect, the
            // composite mode is set to Add, and the effect is installed. Every other track returns
            // null.
            if (_track is VideoTrack videoTrack)
            {
                var effect = new CalsaVel.Vegas.Effect((plugin as PluginNode)._pluginNode);
                videoTrack.CompositeMode = CompositeMode.Add;
                videoTrack.CompositeModeEffect = effect;
                return new Effect(effect);
            }

            return null;
        }

        public void AddEvent(ITrackEvent trackEvent)
        {
            // Expects the TrackEvent wrapper from this namespace and appends its inner host event.
            _track.Events.Add((trackEvent as TrackEvent)._trackEvent);
        }
    }
}

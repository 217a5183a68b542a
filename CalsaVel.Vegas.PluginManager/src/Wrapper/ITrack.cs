/*
 * Timeline track with its media type, selection, events, compositor effect and a way to add
 * events.
 */
using System.Collections.Generic;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface ITrack
    {
        MediaType MediaType { get; }
        bool IsSelected { get; set; }
        IEnumerable<ITrackEvent> Events { get; }
        IEffect SetCompositeEffect(IPluginNode plugin);
        void AddEvent(ITrackEvent trackEvent);
    }
}

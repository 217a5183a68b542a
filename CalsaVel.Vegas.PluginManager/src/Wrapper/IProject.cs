/*
 * Project surface used by TimelineHandler: tracks, timecodes, undo blocks ended by disposing them,
 * and creation of video tracks and events.
 */
using System;
using System.Collections.Generic;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface IProject
    {
        TimecodeFactory TimecodeFactory { get; }
        IEnumerable<ITrack> Tracks { get; }
        IDisposable CreateUndoBlock(string name);
        ITrack AddVideoTrack();
        ITrackEvent CreateVideoEvent(Timecode start, Timecode length);
    }
}

/*
 * Adapts a host project to IProject. It wraps tracks and new events, and it builds a
 * TimecodeFactory tied to the project at construction. Undo blocks are returned as IDisposable, so
 * callers can scope edits with using.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class Project : IProject
    {
        internal CalsaVel.Vegas.Project _project;

        public Project(CalsaVel.Vegas.Project project)
        {
            _project = project;
            // Built once per wrapper, so it stays bound to this project.
            TimecodeFactory = new TimecodeFactory(_project);
        }

        public TimecodeFactory TimecodeFactory { get; }

        public IEnumerable<ITrack> Tracks
        {
            get
            {
                // A null track collection yields an empty sequence instead of null.
                return _project.Tracks?.Select(track => new Track(track)) ?? Enumerable.Empty<ITrack>();
            }
        }

        public ITrack AddVideoTrack()
        {
            return new Track(_project.AddVideoTrack());
        }

        public ITrackEvent CreateVideoEvent(Timecode start, Timecode length)
        {
            return new TrackEvent(new VideoEvent(_project, start, length));
        }

        public IDisposable CreateUndoBlock(string name)
        {
            return new UndoBlock(_project, name);
        }
    }
}

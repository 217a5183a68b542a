/*
 * Gives plugin code narrow access to the host: tracks, the timecode factory, new video tracks and
 * events, the cursor position and undo blocks. Each is forwarded to the project or host object
 * held by the configuration.
 */
using System;
using System.Collections.Generic;

using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager.Details
{
    public class TimelineHandler
    {
        private PluginManagerConfig _config;
        /// <summary>
        /// Read through the config on every access, so it follows the host's current project.
        /// </summary>
        private IProject _project => _config.Vegas.Project;

        public TimelineHandler(PluginManagerConfig config)
        {
            _config = config;
        }

        public TimecodeFactory TimecodeFactory => _project.TimecodeFactory;
        public IEnumerable<ITrack> Tracks => _project.Tracks;
        public ITrack AddVideoTrack()
        {
            return _project.AddVideoTrack();
        }
        public ITrackEvent CreateVideoEvent(Timecode start, Timecode length)
        {
            return _project.CreateVideoEvent(start, length);
        }
        public Timecode CursorPosition 
        {
            get => _config.Vegas.CursorPosition;
            set => _config.Vegas.CursorPosition = value;
        }
        public IDisposable CreateUndoBlock(string title)
        {
            return _project.CreateUndoBlock(title);
        }
    }
}

using System;
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    /// <summary>
    /// Creates <see cref="Timecode" /> instances for a given project's configuration.
    /// </summary>
    public class TimecodeFactory
    {
        private readonly CalsaVel.Vegas.Project _project;

        public TimecodeFactory(CalsaVel.Vegas.Project project)
        {
            _project = project;
        }

        /// <summary>Convert from milliseconds.</summary>
        /// <param name="milliseconds">The milliseconds to convert.</param>
        public Timecode FromMilliseconds(double milliseconds)
        {
            return ProjectTimecode.FromMilliseconds(_project, milliseconds);
        }

        /// <summary>Convert from seconds.</summary>
        /// <param name="seconds">The seconds to convert.</param>
        public Timecode FromSeconds(double seconds)
        {
            return ProjectTimecode.FromSeconds(_project, seconds);
        }

        /// <summary>Convert from nanoseconds.</summary>
        /// <param name="nanos">The nanoseconds to convert.</param>
        public Timecode FromNanos(long nanos)
        {
            return ProjectTimecode.FromNanos(_project, nanos);
        }

        /// <summary>Convert from nanoseconds.</summary>
        /// <param name="nanos">The nanoseconds to convert.</param>
        public Timecode FromPositionNanos(long nanos)
        {
            return ProjectTimecode.FromPositionNanos(_project, nanos);
        }
    }
}

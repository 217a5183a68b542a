/*
 * Represents project time as a signed unit count, with 10,000 units per millisecond, tied to a
 * Project whose COM object does parsing, formatting, frame conversion and snapping.
 * ProjectTimecode holds factories that take an explicit project. Timecode's static factories
 * forward to them with Project.ActiveProject. The isPosition flag only picks the default text
 * style, because equality, hashing and ordering read only the unit count. Operators return new
 * instances, while the Nanos and FrameCount setters change an instance in place.
 */
namespace CalsaVel.Vegas
{
    public class ProjectTimecode
    {
        public static Timecode FromString(Project project, string timestamp)
        {
            return FromString(project, timestamp, RulerFormat.Unknown, false);
        }

        public static Timecode FromPositionString(Project project, string timestamp)
        {
            return FromString(project, timestamp, RulerFormat.Unknown, true);
        }

        public static Timecode FromString(Project project, string timestamp, RulerFormat format)
        {
            return FromString(project, timestamp, format, false);
        }

        public static Timecode FromPositionString(Project project, string timestamp, RulerFormat format)
        {
            return FromString(project, timestamp, format, true);
        }

        /// <summary>
        /// Every string factory ends here. The COM call fills nanos, and the result keeps the
        /// isPosition flag used for parsing.
        /// </summary>
        public static Timecode FromString(Project project, string timestamp, RulerFormat format, bool isPosition)
        {
            long nanos = 0;
            project.GetCOM().StringToNano(timestamp, format, isPosition, out nanos);
            return new Timecode(project, nanos, isPosition);
        }

        public static Timecode FromMilliseconds(Project project, double milliseconds)
        {
            // Adding 0.5 before the cast, which truncates toward zero, rounds the value. For
            // example, 1.23456 ms gives 12345.6 + 0.5 = 12346.1, stored as 12346. A negative input
            // such as -1.23456 ms gives -12345.6 + 0.5 = -12345.1, stored as -12345.
            long nanos = (long)((milliseconds * 10000.0) + 0.5);
            return new Timecode(project, nanos, false);
        }

        public static Timecode FromSeconds(Project project, double seconds)
        {
            // Seconds use the same rounding at 10,000,000 units per second, so 0.5 s becomes
            // 5,000,000.
            long nanos = (long)((seconds * 10000000.0) + 0.5);
            return new Timecode(project, nanos, false);
        }

        public static Timecode FromNanos(Project project, long nanos)
        {
            return new Timecode(project, nanos, false);
        }

        public static Timecode FromPositionNanos(Project project, long nanos)
        {
            return new Timecode(project, nanos, true);
        }

        public static Timecode FromFrames(Project project, long frames)
        {
            long nanos = 0;
            // The conversion runs in the project's COM object through FrameCountToNano, the same
            // call the FrameCount setter uses.
            project.GetCOM().FrameCountToNano(frames, out nanos);
            return new Timecode(project, nanos, false);
        }
    }

    public class Timecode : System.IComparable
    {
        private Project myProject;
        private long myNanos;
        /// <summary>
        /// The flag is carried through +, ++, -- and SnapToFrame, but it never affects comparison
        /// or hashing.
        /// </summary>
        private bool myIsPosition;

        public static Timecode FromString(string timestamp)
        {
            return ProjectTimecode.FromString(Project.ActiveProject, timestamp, RulerFormat.Unknown, false);
        }

        public static Timecode FromPositionString(string timestamp)
        {
            return ProjectTimecode.FromString(Project.ActiveProject, timestamp, RulerFormat.Unknown, true);
        }

        public static Timecode FromString(string timestamp, RulerFormat format)
        {
            return ProjectTimecode.FromString(Project.ActiveProject, timestamp, format, false);
        }

        public static Timecode FromPositionString(string timestamp, RulerFormat format)
        {
            return ProjectTimecode.FromString(Project.ActiveProject, timestamp, format, true);
        }

        public static Timecode FromString(string timestamp, RulerFormat format, bool isPosition)
        {
            return ProjectTimecode.FromString(Project.ActiveProject, timestamp, format, isPosition);
        }

        public static Timecode FromMilliseconds(double milliseconds)
        {
            return ProjectTimecode.FromMilliseconds(Project.ActiveProject, milliseconds);
        }

        public static Timecode FromSeconds(double seconds)
        {
            return ProjectTimecode.FromSeconds(Project.ActiveProject, seconds);
        }

        public static Timecode FromNanos(long nanos)
        {
            return ProjectTimecode.FromNanos(Project.ActiveProject, nanos);
        }

        public static Timecode FromFrames(long frames)
        {
            return ProjectTimecode.FromFrames(Project.ActiveProject, frames);
        }

        internal Timecode(Project project, long nanos, bool isPosition)
        {
            myProject = project;
            myNanos = nanos;
            myIsPosition = isPosition;
        }

        public Timecode() : this(Project.ActiveProject, 0, false)
        {
        }

        public Timecode(double milliseconds)
            : this(Project.ActiveProject, (long)((milliseconds * 10000.0) + 0.5), false)
        {
        }

        public Timecode(string timestamp)
        {
            myProject = Project.ActiveProject;
            myIsPosition = false;
            // The parse writes straight into the myNanos field through the out parameter and
            // always produces a non-position value.
            myProject.GetCOM().StringToNano(timestamp, RulerFormat.Unknown, myIsPosition, out myNanos);
        }

        internal Project Project
        {
            get
            {
                return myProject;
            }
        }

        /// <summary>
        /// Only the unit counts are compared. Timecodes from different projects, or with different
        /// isPosition flags, are equal when their counts match.
        /// </summary>
        protected bool MembersEqual(Timecode o)
        {
            return (myNanos == o.myNanos);
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
                return true;
            if (obj == null)
                return false;
            if (!(obj is Timecode))
                return false;
            return MembersEqual((Timecode)obj);
        }

        public static bool operator ==(Timecode a, Timecode b)
        {
            // The reference check comes first, so two nulls compare equal. The (object) casts keep
            // the null tests from calling this operator recursively.
            if (ReferenceEquals(a, b))
                return true;
            if ((object)a == null)
                return false;
            if ((object)b == null)
                return false;
            return a.MembersEqual(b);
        }

        public static bool operator !=(Timecode a, Timecode b)
        {
            if (ReferenceEquals(a, b))
                return false;
            if ((object)a == null)
                return true;
            if ((object)b == null)
                return true;
            return !a.MembersEqual(b);
        }

        public override int GetHashCode()
        {
            // This hashes the same field that MembersEqual compares, so equal timecodes hash
            // alike. Changing Nanos or FrameCount on an instance used as a dictionary key leaves
            // its stored hash stale.
            return myNanos.GetHashCode();
        }

        /// <summary>
        /// The ordering operators read both operands' fields directly, so neither operand may be
        /// null.
        /// </summary>
        public static bool operator <(Timecode a, Timecode b)
        {
            return a.myNanos < b.myNanos;
        }

        public static bool operator >(Timecode a, Timecode b)
        {
            return a.myNanos > b.myNanos;
        }

        public static bool operator <=(Timecode a, Timecode b)
        {
            return a.myNanos <= b.myNanos;
        }

        public static bool operator >=(Timecode a, Timecode b)
        {
            return a.myNanos >= b.myNanos;
        }

        public static Timecode operator +(Timecode a, Timecode b)
        {
            // The result keeps a's project and isPosition flag, so adding anything to a
            // position-flagged value stays flagged as a position.
            return new Timecode(a.myProject, a.myNanos + b.myNanos, a.myIsPosition);
        }

        public static Timecode operator -(Timecode a, Timecode b)
        {
            // A difference is always flagged non-position, whatever the operands' flags are.
            return new Timecode(a.myProject, a.myNanos - b.myNanos, false);
        }

        public static Timecode operator ++(Timecode value)
        {
            // This builds a zero timecode, lets the FrameCount setter turn one frame into units
            // through the project, then adds those units. The operand is left unchanged, and the
            // caller's variable receives the new instance.
            Timecode valuePlusOne = new Timecode(value.myProject, 0, value.myIsPosition);
            valuePlusOne.FrameCount = 1;
            valuePlusOne.myNanos = value.myNanos + valuePlusOne.myNanos;
            return valuePlusOne;
        }

        public static Timecode operator --(Timecode value)
        {
            Timecode valueMinusOne = new Timecode(value.myProject, 0, value.myIsPosition);
            valueMinusOne.FrameCount = 1;
            valueMinusOne.myNanos = value.myNanos - valueMinusOne.myNanos;
            return valueMinusOne;
        }

        public Timecode SnapToFrame(double fps)
        {
            long nanos = myNanos;
            // The snap works on a copy of myNanos passed by ref, so this instance keeps its value
            // and the snapped result comes back as a new Timecode.
            myProject.GetCOM().SnapNanosToFrame(ref nanos, fps);
            return new Timecode(myProject, nanos, myIsPosition);
        }

        public override string ToString()
        {
            return ToString(RulerFormat.Unknown, myIsPosition);
        }

        public string ToPositionString()
        {
            return ToString(RulerFormat.Unknown, true);
        }

        public string ToString(RulerFormat format)
        {
            return ToString(format, myIsPosition);
        }

        public string ToPositionString(RulerFormat format)
        {
            return ToString(format, true);
        }

        public string ToString(RulerFormat format, bool isPosition)
        {

            string timestamp = null;
            // Every ToString overload ends here. The isPosition argument, not the stored flag,
            // picks position-style text.
            myProject.GetCOM().NanoToString(myNanos, format, isPosition, out timestamp);
            return timestamp;
        }

        public int CompareTo(object other)
        {
            // The cast throws InvalidCastException for a non-Timecode value, and a null argument
            // throws NullReferenceException at the field read.
            Timecode otherTc = (Timecode)other;
            if (myNanos == otherTc.myNanos)
                return 0;
            else if (myNanos < otherTc.myNanos)
                return -1;
            else
                return 1;
        }

        public long Nanos
        {
            get
            {
                return myNanos;
            }
            set
            {
                myNanos = value;
            }
        }

        public double ToMilliseconds()
        {
            // This is the inverse of FromMilliseconds without rounding, so 12346 units give 1.2346
            // ms.
            return myNanos * 0.0001;
        }

        public long FrameCount
        {
            get
            {
                long frame = 0;
                myProject.GetCOM().NanoToFrameCount(myNanos, out frame);
                return frame;
            }
            set
            {
                // The converted count is written straight into myNanos, which changes this
                // instance.
                myProject.GetCOM().FrameCountToNano(value, out myNanos);
            }
        }

        public double FrameRate
        {
            get
            {
                // The rate is read from the project's Video on every call and is not stored in the
                // timecode.
                return myProject.Video.FrameRate;
            }
        }
    }
}

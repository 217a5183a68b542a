/*
 * Models a marker with a span. Length is read from and written to myCOM in nanoseconds for
 * myMarkerID, and End is derived as Position plus Length. Writes go through the virtual SetLength,
 * which subclasses can override to refuse changes.
 */
using System;

namespace CalsaVel.Vegas
{
	public class Region : Marker
	{
		public Region()
			: base()
		{
		}
		public Region(Timecode position, Timecode length)
			: base(position, length, null)
		{
		}
		public Region(Timecode position, Timecode length, String label)
			: base(position, length, label)
		{
		}

		internal override bool IsType(MarkerType type)
		{
			return (MarkerType.Region == type);
		}

		public override bool Equals(object obj)
		{
			if ((object)this == obj) // identical refs
			{
				return true;
			}
			if (null == obj)
			{
				return false;
			}
			if (!(obj is Region))
			{
				return false;
			}
			return MembersEqual((Region)obj);
		}

		public static bool operator ==(Region a, Region b)
		{
			if ((object)a == (object)b)
			{
				return true;
			}
			if (null == (object)a || null == (object)b)
			{
				return false;
			}
			return a.MembersEqual(b);
		}

		public static bool operator !=(Region a, Region b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		// Some subclasses, such as the MediaRegion, can't change their length
		protected virtual void SetLength(Timecode value)
		{
			Validate();
			// Negative lengths are rejected before myCOM is called, so the stored length stays
			// non-negative through this path.
			if (0 > value.Nanos)
			{
				throw new ArgumentException(Vegas.LRZ("errNegRegionLen", null));
			}
			myCOM.SetLength(myMarkerID, value.Nanos);
		}

		// Some subclasses, such as the MediaRegion, can't change their length
		public virtual Timecode Length
		{
			get
			{
				Validate();
				long length = 0;
				myCOM.GetLength(myMarkerID, out length);
				// The raw nanosecond count becomes a Timecode in the context of myProject.
				return ProjectTimecode.FromNanos(myProject, length);
			}
			set { SetLength(value);	}
		}
		public virtual Timecode End
		{
			get
			{
				return (Position + Length);
			}
			set
			{
				// Only the length changes and Position stays put. Example: with Position at 10s,
				// setting End to 4s gives a length of -6s, which SetLength rejects with
				// ArgumentException.
				Timecode position = Position;
				Timecode len = value - position;
				SetLength(len);
			}
		}
	}
}

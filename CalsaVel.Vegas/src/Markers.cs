/*
 * Wraps a project or media marker held by the host and identified by an ID. A marker built with a
 * public constructor is detached: its position, length and label live in addParams until AddSelf
 * asks the host to create it. Subclasses override IsType so that AddSelf accepts only a marker
 * collection of the matching kind.
 */
using System;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// A marker of a project (or of a media file), wrapped over the host's IMarkerCOM by its
	/// session ID.
	/// </summary>
	public class Marker
	{
		/// <summary>
		/// An ID of 0 means the marker is not attached to any host collection.
		/// </summary>
		internal const uint INVALID_MARKER_ID = 0;

		protected Project myProject;
		internal IMarkerCOM myCOM;
		protected uint myMarkerID = INVALID_MARKER_ID;
		/// <summary>
		/// Holds the position, length and label of a detached marker until AddSelf sends them to
		/// the host.
		/// </summary>
		internal MarkerAddParams addParams = new MarkerAddParams();

		public Marker()
		{
		}

		public Marker(Timecode position) : this(position, null, null)
		{
		}

		public Marker(Timecode position, String label) : this(position, null, label)
		{
		}

		protected Marker(Timecode position, Timecode length, String label)
		{
			// A null position or length is stored as 0 nanoseconds.
			addParams.position = null == position ? 0 : position.Nanos;
			addParams.length = null == length ? 0 : length.Nanos;
			addParams.label = label;
		}

		/// <summary>
		/// Attaches the wrapper; from then on IsValid is true whenever the ID is nonzero and the
		/// COM is set.
		/// </summary>
		internal void Initialize(Project project, IMarkerCOM com, uint id)
		{
			myProject = project;
			myCOM = com;
			myMarkerID = id;
		}

		internal virtual bool IsType(MarkerType type)
		{
			return MarkerType.Marker == type;
		}

		public virtual bool IsValid()
		{
			return INVALID_MARKER_ID != myMarkerID && null != myCOM;
		}

		protected void Validate()
		{
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ("errInvalidMarker"));
		}

		public int Index
		{
			get
			{
				Validate();
				int index;
				// The index is counted within the marker's type, not across all markers.
				myCOM.GetTypeIndex(myMarkerID, out index);
				return index;
			}
		}

		public Timecode Position
		{
			get
			{
				// A detached marker has no project, so its stored nanoseconds are converted using
				// the active project.
				if (!IsValid())
					return ProjectTimecode.FromPositionNanos(Project.ActiveProject, addParams.position);
				long position;
				myCOM.GetPosition(myMarkerID, out position);
				return ProjectTimecode.FromPositionNanos(myProject, position);
			}
			set { SetPosition(value); }
		}

		protected virtual void SetPosition(Timecode value)
		{
			if (null == value)
				throw new ArgumentNullException();
			if (!IsValid())
			{
				addParams.position = value.Nanos;
				return;
			}
			myCOM.SetPosition(myMarkerID, value.Nanos);
		}

		protected string GetLabel()
		{
			if (!IsValid())
				return addParams.label;
			string label;
			myCOM.GetLabel(myMarkerID, out label);
			return label;
		}

		protected virtual void SetLabel(string label)
		{
			if (!IsValid())
			{
				addParams.label = label;
				return;
			}
			myCOM.SetLabel(myMarkerID, label);
		}

		public virtual string Label
		{
			get { return GetLabel(); }
			set { SetLabel(value); }
		}

		internal virtual int AddSelf(Project project, IMarkerCOM com)
		{
			if (IsValid())
				throw new ApplicationException(Vegas.LRZ("errMarkerAdded"));
			MarkerType type;
			// The collection's type has to match the subclass, so, for example, a CDMarker cannot
			// be added to a plain marker list.
			com.GetType(out type);
			if (!IsType(type))
				throw new ArgumentException(Vegas.LRZ("errInvalidMarkerType"));
			uint id;
			int index;
			// The host receives the stored values and returns the new ID and index.
			com.Add(addParams.position, addParams.length, addParams.label, out id, out index);
			Initialize(project, com, id);
			return index;
		}

		internal virtual bool RemoveSelf()
		{
			if (!IsValid())
				return false;
			// The ID is cleared after the call, which leaves the wrapper detached; addParams keep
			// their values from before the add.
			myCOM.Remove(myMarkerID);
			myMarkerID = INVALID_MARKER_ID;
			return true;
		}

		protected bool MembersEqual(Marker o)
		{
			// Equality needs a valid marker, and compares the ID together with the same COM
			// object.
			return IsValid() && myMarkerID == o.myMarkerID && ReferenceEquals(myCOM, o.myCOM);
		}

		public override bool Equals(object obj)
		{
			if ((object)this == obj)
				return true;
			Marker other = obj as Marker;
			return null != other && MembersEqual(other);
		}

		/// <summary>
		/// Hashing by ID agrees with MembersEqual; all detached markers share hash 0.
		/// </summary>
		public override int GetHashCode() { return (int)myMarkerID; }
	}

	public class CDMarker : Marker
	{
		public CDMarker()
		{
		}

		/// <summary>
		/// A CD marker has no length of its own, so the length passed on is null, which is stored
		/// as 0.
		/// </summary>
		public CDMarker(Timecode position) : base(position, null, null)
		{
		}

		internal override bool IsType(MarkerType type) { return MarkerType.CDMarker == type; }
	}

	public class CDRegion : Region
	{
		public CDRegion()
		{
		}

		public CDRegion(Timecode position, Timecode length) : base(position, length)
		{
		}

		/// <summary>
		/// Narrows the inherited type check to CD regions only.
		/// </summary>
		internal override bool IsType(MarkerType type) { return MarkerType.CDRegion == type; }
	}
}

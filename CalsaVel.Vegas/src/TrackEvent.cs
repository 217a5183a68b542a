/*
 * Wraps the host's event interface: a TrackEvent names one event by its track ID and event ID, and
 * every host call passes both. As with tracks, an event is either bound to existing IDs or
 * pending, with start, length and name held in TrackEventAddParams. A pending event becomes bound
 * when AddSelf asks the track interface to create it on a given track. RemoveSelf and
 * RemoveWithRipple reset the event ID, so later calls fail in Validate. Takes follow the same
 * two-state pattern, holding a stream until they are bound to an event and an index, and the Takes
 * list drives adding and removing them. VideoEvent adds effect and pan/crop access, while
 * VideoMotion and VideoMotionVertex describe pan/crop data.
 */
using System;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// An event on a track, wrapped over the host's IEventCOM by track ID and event ID.
	/// </summary>
	public abstract class TrackEvent : IEnvelopeOwner
	{
		/// <summary>
		/// -1 marks an event that is unadded or removed; IsValid needs both IDs to differ from
		/// their invalid values.
		/// </summary>
		internal const long INVALID_EVENT_ID = -1;

		protected readonly Project myProject;
		protected IEventCOM myCOM;
		protected uint myTrackID = Track.INVALID_TRACK_ID;
		protected long myEventID = INVALID_EVENT_ID;
		/// <summary>
		/// Only the pending-add constructor sets this; Name uses it while the event has no IDs.
		/// </summary>
		internal TrackEventAddParams addParams;
		private Takes myTakes;
		private Envelopes myEnvelopes;
		private IEnvelopeCOM myEnvelopeCOM;

		internal TrackEvent(Project project, uint trackID, long eventID)
		{
			myProject = project;
			// Each wrapper creates its own IEventCOM; the track and event IDs select the event on
			// each call.
			project.GetCOM().CreateEventCOM(out myCOM);
			myTrackID = trackID;
			myEventID = eventID;
		}

		protected TrackEvent(Project project, Timecode start, Timecode length, string name)
		{
			if (null == project)
				throw new ArgumentNullException("project");
			myProject = project;
			project.GetCOM().CreateEventCOM(out myCOM);
			addParams = new TrackEventAddParams();
			addParams.start = start;
			addParams.length = length;
			addParams.name = name;
		}

		internal static TrackEvent CreateInstance(Project project, uint trackID, long eventID, MediaType type)
		{
			switch (type)
			{
				case MediaType.Audio:
					return new AudioEvent(project, trackID, eventID);
				case MediaType.Video:
					{
						ITrackCOM com;
						project.GetCOM().CreateTrackCOM(out com);
						bool isAdjustment;
						com.IsAdjustmentTrack(trackID, out isAdjustment);
						if (isAdjustment)
							return new VideoAdjustmentEvent(project, trackID, eventID);
						return new VideoEvent(project, trackID, eventID);
					}
				default:
					throw new ArgumentException(Vegas.LRZ("errInvalidMediaType"));
			}
		}

		public bool IsValid()
		{
			return Track.INVALID_TRACK_ID != myTrackID && INVALID_EVENT_ID != myEventID;
		}

		internal void Validate()
		{
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ("errInvalidTrackEvent"));
		}

		/// <summary>
		/// An unbound event owns no track, whatever track ID it last held.
		/// </summary>
		internal bool IsOwner(uint trackID) { return IsValid() && myTrackID == trackID; }

		protected ITrackCOM GetTrackCOM()
		{
			ITrackCOM com;
			myProject.GetCOM().CreateTrackCOM(out com);
			return com;
		}

		public Project Project { get { return myProject; } }
		public uint TrackID { get { return myTrackID; } }
		public long EventID { get { return myEventID; } }

		public abstract MediaType MediaType { get; }
		public virtual bool IsAudio() { return false; }
		public virtual bool IsVideo() { return false; }

		public Track Track
		{
			// Builds a new Track wrapper each time; it still compares equal to other wrappers of
			// the same track because Track equality uses the ID.
			get { Validate(); return Track.CreateInstance(myProject, MediaType, myTrackID); }
		}

		public int Index
		{
			get { Validate(); int index; myCOM.GetIndex(myTrackID, myEventID, out index); return index; }
		}

		public string Name
		{
			get
			{
				// While pending, the name is read from and written to addParams instead of the
				// host.
				if (!IsValid() && null != addParams)
					return addParams.name;
				Validate();
				string name;
				myCOM.GetName(myTrackID, myEventID, out name);
				return name;
			}
			set
			{
				if (!IsValid() && null != addParams)
				{
					addParams.name = value;
					return;
				}
				Validate();
				myCOM.SetName(myTrackID, myEventID, value);
			}
		}

		public Timecode Start
		{
			// Start uses FromPositionNanos, while Length below uses FromNanos.
			get { Validate(); long nanos; myCOM.GetStart(myTrackID, myEventID, out nanos); return ProjectTimecode.FromPositionNanos(myProject, nanos); }
			set
			{
				// Null is rejected before Validate, so a null argument throws
				// ArgumentNullException even on an unbound event.
				if (null == value)
					throw new ArgumentNullException();
				Validate();
				myCOM.SetStart(myTrackID, myEventID, value.Nanos);
			}
		}

		public Timecode Length
		{
			get { Validate(); long nanos; myCOM.GetLength(myTrackID, myEventID, out nanos); return ProjectTimecode.FromNanos(myProject, nanos); }
			set
			{
				if (null == value)
					throw new ArgumentNullException();
				Validate();
				myCOM.SetLength(myTrackID, myEventID, value.Nanos);
			}
		}

		public Timecode End
		{
			// Reads Start and Length separately, so each makes its own host call.
			get { return Start + Length; }
			// The new length is the new end minus the current start, so the start stays fixed:
			// with Start at 10 s, setting End to 15 s sets Length to 5 s.
			set { Length = value - Start; }
		}

		public bool Selected
		{
			get { Validate(); bool value; myCOM.GetSelected(myTrackID, myEventID, out value); return value; }
			set { Validate(); myCOM.SetSelected(myTrackID, myEventID, value); }
		}

		public bool Mute
		{
			get { Validate(); bool value; myCOM.GetMute(myTrackID, myEventID, out value); return value; }
			set { Validate(); myCOM.SetMute(myTrackID, myEventID, value); }
		}

		public Takes Takes
		{
			get
			{
				Validate();
				if (null == myTakes)
					myTakes = new Takes(this);
				return myTakes;
			}
		}

		public Take ActiveTake
		{
			get
			{
				Validate();
				int index;
				myCOM.GetActiveTake(myTrackID, myEventID, out index);
				// A negative index from the host means no active take and gives null.
				return 0 > index ? null : new Take(this, index);
			}
			set
			{
				Validate();
				if (null == value)
					throw new ArgumentNullException();
				// A take not yet added is first placed on this event through Takes.Add, which
				// binds it and gives it an index.
				if (!value.IsValid())
					Takes.Add(value);
				// A bound take from another event is rejected, since its index would select a
				// different take here.
				if (!Equals(value.Event))
					throw new ArgumentException(Vegas.LRZ("errTakeNotInEvent"));
				myCOM.SetActiveTake(myTrackID, myEventID, value.Index);
			}
		}

		internal IEventCOM GetEventCOM() { return myCOM; }

		public Fade FadeIn
		{
			get { Validate(); return new Fade(myProject, myTrackID, myEventID, OwnerType.EventFadeIn, IsVideo()); }
		}

		public Fade FadeOut
		{
			get { Validate(); return new Fade(myProject, myTrackID, myEventID, OwnerType.EventFadeOut, IsVideo()); }
		}

		public CustomDataContainer CustomData
		{
			get
			{
				Validate();
				// The IDs and interface are copied into locals so the delegates keep the values
				// current at this call, even if this event is later removed and its fields are
				// reset.
				uint trackID = myTrackID;
				long eventID = myEventID;
				IEventCOM com = myCOM;
				return new CustomDataContainer(
					(dataID, stream) => com.GetGenericMetadata(trackID, eventID, dataID, stream),
					(dataID, cbData, stream) => com.SetGenericMetadata(trackID, eventID, dataID, cbData, stream));
			}
		}

		public bool IsGrouped
		{
			// INVALID_GROUP_ID from the host means the event is in no group.
			get { Validate(); uint groupID; myCOM.GetGroupID(myTrackID, myEventID, out groupID); return TrackEventGroup.INVALID_GROUP_ID != groupID; }
		}

		/// <summary>The group this event belongs to, null when it is in none.</summary>
		public TrackEventGroup Group
		{
			get
			{
				Validate();
				uint groupID;
				myCOM.GetGroupID(myTrackID, myEventID, out groupID);
				return TrackEventGroup.INVALID_GROUP_ID == groupID ? null : new TrackEventGroup(myProject, groupID);
			}
		}

		/// <summary>Splits the event at offset (from its start); returns the right part.</summary>
		public TrackEvent Split(Timecode offset)
		{
			if (null == offset)
				throw new ArgumentNullException();
			Validate();
			long newEventID;
			int hr = myCOM.Split(myTrackID, myEventID, offset.Nanos, out newEventID);
			// A failed split, as judged by MS.Failed, throws ApplicationException, and no new
			// wrapper is made.
			if (MS.Failed(hr))
				throw new ApplicationException(Vegas.LRZ("errSplitEvent"));
			// The new event is on the same track, so it is built with this track ID and media
			// type; on an adjustment track CreateInstance again yields a VideoAdjustmentEvent.
			return CreateInstance(myProject, myTrackID, newEventID, MediaType);
		}

		public void RemoveWithRipple()
		{
			Validate();
			myCOM.RemoveWithRipple(myTrackID, myEventID);
			// Only the event ID is reset; the track ID stays, but IsValid is false from here on.
			myEventID = INVALID_EVENT_ID;
		}

		public void OpenVideoEffectUI() { Validate(); myCOM.OpenEffectUI(myTrackID, myEventID, 0); }
		public void OpenAudioEffectUI() { Validate(); myCOM.OpenEffectUI(myTrackID, myEventID, 1); }
		public void OpenMediaGeneratorUI() { Validate(); myCOM.OpenEffectUI(myTrackID, myEventID, 2); }

		public IEnvelopeCOM EnvelopeCOM
		{
			get
			{
				if (null == myEnvelopeCOM)
				{
					Validate();
					// Cached after the first fetch; RemoveSelf clears it.
					myCOM.GetEnvelopeCOM(myTrackID, myEventID, out myEnvelopeCOM);
				}
				return myEnvelopeCOM;
			}
		}

		public Envelopes Envelopes
		{
			get
			{
				Validate();
				if (null == myEnvelopes)
					myEnvelopes = new Envelopes(this);
				return myEnvelopes;
			}
		}

		public virtual bool CanAddEnvelope(EnvelopeType type) { return false; }

		public virtual bool IsImmutableEnvelope(EnvelopeType type) { return false; }

		internal virtual int AddSelf(uint trackID, MediaType trackType)
		{
			// An event that already has IDs cannot be added again, and its media type must match
			// the target track's.
			if (IsValid())
				throw new ArgumentException(Vegas.LRZ(@"errTrackEventAdded", null));
			if (trackType != MediaType)
				throw new ArgumentException(Vegas.LRZ(@"errInvalidMediaType", null));
			// A missing start adds the event at 0; a missing length passes -1 to the host.
			long startnanos = (null == addParams.start ? 0 : addParams.start.Nanos);
			long lengthnanos = (null == addParams.length ? -1 : addParams.length.Nanos);
			long eventID;
			int index;
			GetTrackCOM().AddEvent(trackID, startnanos, lengthnanos, out eventID, out index);
			myTrackID = trackID;
			myEventID = eventID;
			// Name is set only after both IDs are stored, so the setter now goes to the host
			// instead of back into addParams.
			if (null != addParams.name)
				Name = addParams.name;
			// The index returned is the one the host reports for the new event.
			return index;
		}

		internal virtual bool RemoveSelf()
		{
			if (!IsValid())
				return false;
			GetTrackCOM().RemoveEvent(myTrackID, myEventID);
			// The track ID is kept; resetting the event ID alone makes IsValid false, and the
			// cached takes and envelopes are dropped with it.
			myEventID = INVALID_EVENT_ID;
			myTakes = null;
			myEnvelopes = null;
			myEnvelopeCOM = null;
			return true;
		}

		protected bool MembersEqual(TrackEvent o)
		{
			// Bound events are equal when the track ID, event ID and project all match; an unbound
			// event equals only itself, through the reference check in Equals.
			return IsValid() && myTrackID == o.myTrackID && myEventID == o.myEventID && myProject.Equals(o.myProject);
		}

		public override bool Equals(object obj)
		{
			if ((object)this == obj)
				return true;
			TrackEvent other = obj as TrackEvent;
			return null != other && MembersEqual(other);
		}

		/// <summary>
		/// Combines both IDs; equal events share both, so the hash agrees with Equals.
		/// </summary>
		public override int GetHashCode() { return myEventID.GetHashCode() ^ (int)myTrackID; }

		public static bool operator ==(TrackEvent a, TrackEvent b)
		{
			if ((object)a == (object)b)
				return true;
			// The casts to object avoid recursing into this operator.
			if (null == (object)a || null == (object)b)
				return false;
			return a.MembersEqual(b);
		}

		public static bool operator !=(TrackEvent a, TrackEvent b) { return !(a == b); }
	}

	/// <summary>An event on a video track.</summary>
	public class VideoEvent : TrackEvent, IEffectOwner
	{
		private Effects myEffects;
		private IEffectCOM myEffectCOM;

		internal VideoEvent(Project project, uint trackID, long eventID) : base(project, trackID, eventID)
		{
		}

		public VideoEvent(Project project, Timecode start, Timecode length, string name) : base(project, start, length, name)
		{
		}

		public VideoEvent(Project project, Timecode start, Timecode length) : base(project, start, length, null)
		{
		}

		/// <summary>
		/// This constructor and the one below use the project active at construction time.
		/// </summary>
		public VideoEvent(Timecode start, Timecode length) : base(Project.ActiveProject, start, length, null)
		{
		}

		public VideoEvent() : base(Project.ActiveProject, null, null, null)
		{
		}

		public override MediaType MediaType { get { return MediaType.Video; } }
		public override bool IsAudio() { return false; }
		public override bool IsVideo() { return true; }

		public virtual bool IsAdjustmentEvent { get { return false; } }

		public Effects Effects
		{
			get
			{
				Validate();
				if (null == myEffects)
					myEffects = new Effects(this);
				return myEffects;
			}
		}

		public IEffectCOM EffectCOM
		{
			get
			{
				if (null == myEffectCOM)
					myCOM.GetVideoEffectCOM(myTrackID, myEventID, out myEffectCOM);
				return myEffectCOM;
			}
		}

		public bool ReduceInterlace
		{
			get { Validate(); bool value; myCOM.GetReduceInterlace(myTrackID, myEventID, out value); return value; }
			set { Validate(); myCOM.SetReduceInterlace(myTrackID, myEventID, value); }
		}

		public VideoMotion VideoMotion
		{
			get { Validate(); return new VideoMotion(myProject, myTrackID, myEventID); }
		}

		/// <summary>Adds a take of the stream and makes it active.</summary>
		public Take AddTake(MediaStream stream)
		{
			// The second argument makes the new take active once it is added.
			Take take = new Take(stream, true);
			Takes.Add(take);
			return take;
		}

		public override bool CanAddEnvelope(EnvelopeType type)
		{
			return EnvelopeType.Composite == type;
		}

		internal override bool RemoveSelf()
		{
			// The video-only caches are cleared before the base class clears the shared ones and
			// removes the event.
			myEffects = null;
			myEffectCOM = null;
			return base.RemoveSelf();
		}
	}

	/// <summary>One take (media stream and offset) of an event.</summary>
	public class Take
	{
		/// <summary>
		/// Null, with an index of -1, while the take is pending; AddSelf sets both together and
		/// RemoveSelf clears both together.
		/// </summary>
		private TrackEvent myEvent;
		private int myIndex = -1;
		/// <summary>
		/// Pending-add values: the stream to add, whether it becomes active, and an optional name.
		/// </summary>
		private readonly MediaStream addStream;
		private readonly bool addActive;
		private string addName;

		public Take(MediaStream stream) : this(stream, true)
		{
		}

		public Take(MediaStream stream, bool becomeActive) : this(stream, becomeActive, null)
		{
		}

		public Take(MediaStream stream, bool becomeActive, string name)
		{
			// A stream is required because AddSelf takes both its media and its stream index from
			// it.
			if (null == stream)
				throw new ArgumentNullException("stream");
			addStream = stream;
			addActive = becomeActive;
			addName = name;
		}

		internal Take(TrackEvent trackEvent, int index)
		{
			myEvent = trackEvent;
			myIndex = index;
		}

		public bool IsValid() { return null != myEvent && 0 <= myIndex; }

		private void Validate()
		{
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ("errInvalidTake"));
		}

		public TrackEvent Event { get { return myEvent; } }
		public int Index { get { return myIndex; } }

		private void GetInfo(out uint mediaID, out int streamIndex, out string name, out long offset)
		{
			Validate();
			// One host call returns media ID, stream index, name and offset; Validate runs first,
			// so an unbound take throws here.
			myEvent.GetEventCOM().GetTake(myEvent.TrackID, myEvent.EventID, myIndex, out mediaID, out streamIndex, out name, out offset);
		}

		public Media Media
		{
			get
			{
				// A pending take answers from its stream, so Media and MediaStream work before the
				// take is added.
				if (!IsValid())
					return addStream.Parent;
				uint mediaID; int streamIndex; string name; long offset;
				GetInfo(out mediaID, out streamIndex, out name, out offset);
				return Media.CreateInstance(myEvent.Project, mediaID);
			}
		}

		public MediaStream MediaStream
		{
			get
			{
				if (!IsValid())
					return addStream;
				uint mediaID; int streamIndex; string name; long offset;
				GetInfo(out mediaID, out streamIndex, out name, out offset);
				// The stream is found by building a Media wrapper from the ID and indexing its
				// Streams by the reported stream index.
				return Media.CreateInstance(myEvent.Project, mediaID).Streams[streamIndex];
			}
		}

		public string Name
		{
			get
			{
				if (!IsValid())
					return addName;
				uint mediaID; int streamIndex; string name; long offset;
				GetInfo(out mediaID, out streamIndex, out name, out offset);
				return name;
			}
			set
			{
				if (!IsValid())
				{
					addName = value;
					return;
				}
				myEvent.GetEventCOM().SetTakeName(myEvent.TrackID, myEvent.EventID, myIndex, value);
			}
		}

		public Timecode Offset
		{
			get
			{
				// Offset has no pending value; GetInfo validates, so reading it on an unadded take
				// throws.
				uint mediaID; int streamIndex; string name; long offset;
				GetInfo(out mediaID, out streamIndex, out name, out offset);
				return ProjectTimecode.FromNanos(myEvent.Project, offset);
			}
			set
			{
				if (null == value)
					throw new ArgumentNullException();
				Validate();
				myEvent.GetEventCOM().SetTakeOffset(myEvent.TrackID, myEvent.EventID, myIndex, value.Nanos);
			}
		}

		/// <summary>Length of the take's media.</summary>
		public Timecode Length { get { return Media.Length; } }

		public bool IsActive
		{
			get
			{
				Validate();
				int active;
				myEvent.GetEventCOM().GetActiveTake(myEvent.TrackID, myEvent.EventID, out active);
				return active == myIndex;
			}
			set
			{
				Validate();
				// Setting false is ignored; only true sends a request to the host.
				if (value)
					myEvent.GetEventCOM().SetActiveTake(myEvent.TrackID, myEvent.EventID, myIndex);
			}
		}

		internal int AddSelf(TrackEvent trackEvent)
		{
			if (IsValid())
				throw new ArgumentException(Vegas.LRZ("errTakeAdded"));
			// The event must already be bound, and the stream's media type must match the event's.
			trackEvent.Validate();
			if (addStream.MediaType != trackEvent.MediaType)
				throw new ArgumentException(Vegas.LRZ("errInvalidMediaType"));
			int index;
			// addActive decides whether the host makes the new take active; the index the host
			// assigns is stored and returned.
			trackEvent.GetEventCOM().AddTake(trackEvent.TrackID, trackEvent.EventID, addStream.Parent.MediaID, addStream.Index, addActive, out index);
			myEvent = trackEvent;
			myIndex = index;
			if (null != addName)
				Name = addName;
			return index;
		}

		internal bool RemoveSelf()
		{
			if (!IsValid())
				return false;
			myEvent.GetEventCOM().RemoveTake(myEvent.TrackID, myEvent.EventID, myIndex);
			myEvent = null;
			// Returns the take to the unbound state, so IsValid is false afterwards.
			myIndex = -1;
			return true;
		}

		public override bool Equals(object obj)
		{
			Take other = obj as Take;
			if (null == other)
				return false;
			// The null and reference checks come first, so an unbound take equals only itself.
			if ((object)this == other)
				return true;
			return IsValid() && myIndex == other.myIndex && myEvent.Equals(other.myEvent);
		}

		public override int GetHashCode() { return myIndex; }
	}

	/// <summary>The takes of an event.</summary>
	public class Takes : BaseList<Take>
	{
		private readonly TrackEvent myEvent;

		internal Takes(TrackEvent trackEvent) { myEvent = trackEvent; }

		protected override int GetCount()
		{
			int count;
			// The count comes from the host on each call, not from a cached list.
			myEvent.GetEventCOM().GetTakeCount(myEvent.TrackID, myEvent.EventID, out count);
			return count;
		}

		/// <summary>
		/// Wraps the index directly; a new Take object is built on each read.
		/// </summary>
		protected override Take GetItem(int index) { return new Take(myEvent, index); }

		protected override int BaseIndex(Take item)
		{
			// A take that is unbound or belongs to another event has no index in this list, giving
			// -1.
			return item.IsValid() && myEvent.Equals(item.Event) ? item.Index : -1;
		}

		protected override int BaseAdd(Take item) { return item.AddSelf(myEvent); }

		protected override bool BaseRemove(Take item)
		{
			// Removal is refused for a take of another event, returning false without calling the
			// host.
			if (!myEvent.Equals(item.Event))
				return false;
			return item.RemoveSelf();
		}
	}

	/// <summary>Pan/crop of a video event.</summary>
	public class VideoMotion
	{
		private readonly Project myProject;
		private readonly uint myTrackID;
		private readonly long myEventID;

		internal VideoMotion(Project project, uint trackID, long eventID)
		{
			myProject = project;
			myTrackID = trackID;
			myEventID = eventID;
		}

		public VideoMotionKeyframes Keyframes
		{
			// A new keyframe collection of the Position kind is built on each read.
			get { return new VideoMotionKeyframes(myProject, myTrackID, myEventID, VMKeyframeType.Position); }
		}
	}

	/// <summary>A point of a pan/crop frame.</summary>
	public class VideoMotionVertex
	{
		internal float myX;
		internal float myY;

		public VideoMotionVertex(float x, float y)
		{
			myX = x;
			myY = y;
		}

		public float X { get { return myX; } set { myX = value; } }
		public float Y { get { return myY; } set { myY = value; } }

		public override bool Equals(object obj)
		{
			VideoMotionVertex other = obj as VideoMotionVertex;
			// Equality is an exact float comparison of both coordinates.
			return null != other && other.myX == myX && other.myY == myY;
		}

		/// <summary>
		/// XOR of the two coordinate hashes; equal vertices give equal hashes.
		/// </summary>
		public override int GetHashCode() { return myX.GetHashCode() ^ myY.GetHashCode(); }
	}
}

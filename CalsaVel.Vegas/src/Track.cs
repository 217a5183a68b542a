/*
 * Wraps the host's track interface for one track, identified by a numeric track ID where 0 means
 * no track. A Track is either bound, built from an existing ID, or pending, built with an index
 * and name kept in TrackAddParams. A pending track becomes bound when AddSelf asks the project to
 * create it and stores the returned ID; RemoveSelf deletes the track and returns the object to the
 * unbound state. Most members call Validate first, so they throw on an unbound track. Child
 * wrappers for events, effects and envelopes are cached per bound track and dropped on removal.
 * VideoTrack adds video-only features, TrackGroup reads group membership, and VideoColor converts
 * colour channels between bytes and floats.
 */
using System;
using System.Drawing;

namespace CalsaVel.Vegas
{
	/// <summary>Values held for adding a track.</summary>
	internal class TrackAddParams
	{
		/// <summary>
		/// -1 is the default handed to the host's AddTrack when no position was given.
		/// </summary>
		internal int index = -1;
		internal string name;
	}

	/// <summary>
	/// A timeline track, wrapped over the host's ITrackCOM by its track ID.
	/// </summary>
	public abstract class Track : IEffectOwner, IEnvelopeOwner
	{
		/// <summary>
		/// Marks a Track as not, or no longer, in the project; IsValid compares against it.
		/// </summary>
		internal const uint INVALID_TRACK_ID = 0;

		protected readonly Project myProject;
		protected ITrackCOM myCOM;
		protected uint myTrackID = INVALID_TRACK_ID;
		/// <summary>
		/// Set only by the pending-add constructor; Name reads and writes it while the track has no
		/// ID.
		/// </summary>
		internal TrackAddParams addParams;
		private TrackEvents myEvents;
		private Effects myEffects;
		private Envelopes myEnvelopes;
		private IEffectCOM myEffectCOM;
		private IEnvelopeCOM myEnvelopeCOM;

		internal Track(Project project, uint trackID)
		{
			myProject = project;
			// Each wrapper gets its own ITrackCOM from the project; the ID is what selects the
			// track on each call.
			project.GetCOM().CreateTrackCOM(out myCOM);
			myTrackID = trackID;
		}

		protected Track(Project project, int index, string name)
		{
			if (null == project)
				throw new ArgumentNullException("project");
			myProject = project;
			project.GetCOM().CreateTrackCOM(out myCOM);
			addParams = new TrackAddParams();
			addParams.index = index;
			addParams.name = name;
		}

		/// <summary>
		/// Picks the subclass from the media type; any type other than audio or video throws
		/// ArgumentException.
		/// </summary>
		internal static Track CreateInstance(Project project, MediaType type, uint trackID)
		{
			switch (type)
			{
				case MediaType.Audio:
					return new AudioTrack(project, trackID);
				case MediaType.Video:
					return new VideoTrack(project, trackID);
				default:
					throw new ArgumentException(Vegas.LRZ("errInvalidMediaType"));
			}
		}

		public bool IsValid() { return INVALID_TRACK_ID != myTrackID; }

		protected void Validate()
		{
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ("errInvalidTrack"));
		}

		public Project Project { get { return myProject; } }

		public uint TrackID { get { return myTrackID; } }

		public ITrackCOM GetCOM() { return myCOM; }

		public abstract MediaType MediaType { get; }

		public virtual bool IsAudio() { return false; }

		public virtual bool IsVideo() { return false; }

		public int Index
		{
			get
			{
				Validate();
				int index;
				myCOM.GetIndex(myTrackID, out index);
				return index;
			}
		}

		public int DisplayIndex
		{
			get
			{
				Validate();
				int index;
				myCOM.GetDisplayIndex(myTrackID, out index);
				return index;
			}
		}

		public string Name
		{
			get
			{
				// Before the track is added, the name lives in addParams, so it can be set and
				// read ahead of AddSelf.
				if (!IsValid() && null != addParams)
					return addParams.name;
				Validate();
				string name;
				myCOM.GetName(myTrackID, out name);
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
				myCOM.SetName(myTrackID, value);
			}
		}

		public bool Selected
		{
			get { Validate(); bool value; myCOM.GetSelected(myTrackID, out value); return value; }
			set { Validate(); myCOM.SetSelected(myTrackID, value); }
		}

		public bool Mute
		{
			get { Validate(); bool value; myCOM.GetMute(myTrackID, out value); return value; }
			set { Validate(); myCOM.SetMute(myTrackID, value); }
		}

		public bool Solo
		{
			get { Validate(); bool value; myCOM.GetSolo(myTrackID, out value); return value; }
			set { Validate(); myCOM.SetSolo(myTrackID, value); }
		}

		public Timecode Length
		{
			get { Validate(); long nanos; myCOM.GetLength(myTrackID, out nanos); return ProjectTimecode.FromNanos(myProject, nanos); }
		}

		public TrackEvents Events
		{
			get
			{
				Validate();
				if (null == myEvents)
					myEvents = new TrackEvents(myProject, myTrackID, MediaType);
				return myEvents;
			}
		}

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
				{
					Validate();
					// Fetched once and cached; RemoveSelf clears it so a removed track keeps no
					// old interface.
					myCOM.GetEffectCOM(myTrackID, out myEffectCOM);
				}
				return myEffectCOM;
			}
		}

		public IEnvelopeCOM EnvelopeCOM
		{
			get
			{
				if (null == myEnvelopeCOM)
				{
					Validate();
					myCOM.GetEnvelopeCOM(myTrackID, out myEnvelopeCOM);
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

		public virtual bool CanAddEnvelope(EnvelopeType type)
		{
			return EnvelopeType.Mute == type;
		}

		public virtual bool IsImmutableEnvelope(EnvelopeType type)
		{
			return false;
		}

		public virtual BusTrack BusTrack
		{
			// Subclasses that support a bus override this; on the base class both directions
			// throw.
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		internal virtual int AddSelf()
		{
			// Adding twice is refused: a track that already has an ID throws ApplicationException.
			if (IsValid())
				throw new ApplicationException(Vegas.LRZ("errTrackAdded"));
			uint trackID;
			int index;
			// The host returns both the new ID and the index it used, and that index is what this
			// method returns. The pending name is applied only after the ID exists because SetName
			// needs it.
			myProject.GetCOM().AddTrack(MediaType, addParams.index, out trackID, out index);
			myTrackID = trackID;
			if (null != addParams.name)
				myCOM.SetName(myTrackID, addParams.name);
			return index;
		}

		internal virtual bool RemoveSelf()
		{
			if (!IsValid())
				return false;
			myProject.GetCOM().RemoveTrack(myTrackID);
			// Resetting the ID makes IsValid false, and clearing the caches ensures no child
			// wrapper outlives the removed track.
			myTrackID = INVALID_TRACK_ID;
			myEvents = null;
			myEffects = null;
			myEnvelopes = null;
			myEffectCOM = null;
			myEnvelopeCOM = null;
			return true;
		}

		protected bool MembersEqual(Track o)
		{
			// Only a bound track can equal another: both must share the track ID and belong to
			// equal projects.
			return IsValid() && myTrackID == o.myTrackID && myProject.Equals(o.myProject);
		}

		public override bool Equals(object obj)
		{
			// The reference check comes first, so an unbound track still equals itself.
			if ((object)this == obj)
				return true;
			Track other = obj as Track;
			return null != other && MembersEqual(other);
		}

		/// <summary>
		/// Equal tracks share an ID, so hashing the ID keeps Equals and GetHashCode consistent.
		/// </summary>
		public override int GetHashCode() { return (int)myTrackID; }

		public static bool operator ==(Track a, Track b)
		{
			// The object casts keep these checks from calling this operator again.
			if ((object)a == (object)b)
				return true;
			if (null == (object)a || null == (object)b)
				return false;
			return a.MembersEqual(b);
		}

		public static bool operator !=(Track a, Track b) { return !(a == b); }
	}

	/// <summary>A video track: events, compositing and track motion.</summary>
	public class VideoTrack : Track
	{
		internal VideoTrack(Project project, uint trackID) : base(project, trackID)
		{
		}

		public VideoTrack(Project project, int index, string name) : base(project, index, name)
		{
		}

		/// <summary>
		/// This constructor and the one below target whatever project is active at construction
		/// time.
		/// </summary>
		public VideoTrack(int index, string name) : base(Project.ActiveProject, index, name)
		{
		}

		public VideoTrack() : base(Project.ActiveProject, -1, null)
		{
		}

		public override MediaType MediaType { get { return MediaType.Video; } }

		public override bool IsVideo() { return true; }

		public bool IsAdjustmentTrack
		{
			get { Validate(); bool value; myCOM.IsAdjustmentTrack(myTrackID, out value); return value; }
		}

		public VideoEvent AddVideoEvent()
		{
			VideoEvent videoEvent = new VideoEvent(myProject, null, null, null);
			Events.Add(videoEvent);
			return videoEvent;
		}

		public VideoEvent AddVideoEvent(Timecode start, Timecode length)
		{
			VideoEvent videoEvent = new VideoEvent(myProject, start, length, null);
			Events.Add(videoEvent);
			return videoEvent;
		}

		public VideoColor TrackColor
		{
			get
			{
				Validate();
				SFDIBPIXEL pixel;
				myCOM.GetTrackColor(myTrackID, out pixel);
				return new VideoColor(pixel);
			}
		}

		public CompositeMode CompositeMode
		{
			get { Validate(); CompositeMode mode; myCOM.GetCompositeMode(myTrackID, false, out mode); return mode; }
			set
			{
				Validate();
				// A failed HRESULT, as judged by MS.Failed, is rethrown as the matching .NET
				// exception by Marshal.ThrowExceptionForHR.
				int hr = myCOM.SetCompositeMode(myTrackID, value, false, false);
				if (MS.Failed(hr))
					System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
			}
		}

		/// <summary>The compositor plug-in of this track; setting a plug-in node or effect replaces it.</summary>
		public Effect CompositeModeEffect
		{
			get
			{
				Validate();
				IEffectCOM com;
				myCOM.GetCompositeModeEffectCOM(myTrackID, out com);
				uint sessionID = 0;
				int count = 0;
				// A missing interface and an empty chain both read as no compositor, giving null.
				if (null != com)
					com.GetCount(out count);
				if (0 == count)
					return null;
				// Only the first effect in the chain is wrapped.
				com.GetSessionID(0, out sessionID);
				return new Effect(myProject, com, sessionID);
			}
			set
			{
				Validate();
				IEffectCOM com;
				myCOM.GetCompositeModeEffectCOM(myTrackID, out com);
				int count;
				com.GetCount(out count);
				// Removing from the last index down keeps the indices of the remaining entries
				// unchanged while the loop reads each session ID.
				for (int i = count - 1; i >= 0; --i)
				{
					uint id;
					com.GetSessionID(i, out id);
					com.Remove(id);
				}
				if (null != value)
					value.AddSelf(myProject, com, -1);
			}
		}

		private TrackMotion myTrackMotion;

		public TrackMotion TrackMotion
		{
			get
			{
				Validate();
				if (null == myTrackMotion)
					myTrackMotion = new TrackMotion(this, false);
				return myTrackMotion;
			}
		}

		public override bool CanAddEnvelope(EnvelopeType type)
		{
			return EnvelopeType.Composite == type || base.CanAddEnvelope(type);
		}
	}

	/// <summary>A group of tracks.</summary>
	public class TrackGroup
	{
		private readonly Project myProject;
		private readonly uint myGroupID;

		internal TrackGroup(Project project, uint groupID)
		{
			myProject = project;
			myGroupID = groupID;
		}

		private ITrackCOM COM
		{
			// A fresh ITrackCOM is created on every access; the group calls take the group ID, not
			// a track ID.
			get { ITrackCOM com; myProject.GetCOM().CreateTrackCOM(out com); return com; }
		}

		public string Name
		{
			get { string name; COM.GetTrackGroupName(myGroupID, out name); return name; }
			set { COM.SetTrackGroupName(myGroupID, value); }
		}

		public int Count
		{
			get { int count; COM.GetTrackGroupCount(myGroupID, out count); return count; }
		}

		public Track this[int index]
		{
			get
			{
				uint trackID;
				int mediaType;
				COM.GetTrackGroupItem(myGroupID, index, out trackID, out mediaType);
				// The host reports the media type as an int; CreateInstance throws for values
				// other than audio or video.
				return Track.CreateInstance(myProject, (MediaType)mediaType, trackID);
			}
		}

		public override bool Equals(object obj)
		{
			TrackGroup other = obj as TrackGroup;
			// Groups are equal when they share the group ID and belong to equal projects.
			return null != other && other.myGroupID == myGroupID && other.myProject.Equals(myProject);
		}

		public override int GetHashCode() { return (int)myGroupID; }
	}

	/// <summary>A colour in the host's floating-point pixel format.</summary>
	public class VideoColor
	{
		internal SFDIBPIXEL pxl;

		internal VideoColor(SFDIBPIXEL pixel) { pxl = pixel; }

		public VideoColor(byte r, byte g, byte b, byte a)
		{
			// Each byte is scaled to the range 0..1; for example, 51 becomes 0.2.
			pxl.Red = r / 255f;
			pxl.Green = g / 255f;
			pxl.Blue = b / 255f;
			pxl.Alpha = a / 255f;
		}

		public byte R { get { return (byte)ToByte(pxl.Red); } }
		public byte G { get { return (byte)ToByte(pxl.Green); } }
		public byte B { get { return (byte)ToByte(pxl.Blue); } }
		public byte A { get { return (byte)ToByte(pxl.Alpha); } }

		private static int ToByte(float value)
		{
			// Scales back, rounds and clamps to 0..255. For example, 0.2 gives 51; 1.5 gives 382,
			// clamped to 255; and -0.1 gives -26, clamped to 0.
			return Math.Max(0, Math.Min(255, (int)Math.Round(value * 255)));
		}
	}
}

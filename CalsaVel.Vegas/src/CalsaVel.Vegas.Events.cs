using System;
using CalsaVel.RaldaVo;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// An AudioEvent exposes functionality that is specific to events containing audio
	/// data.
	/// </summary>
	public class AudioEvent : TrackEvent, IEffectOwner
	{
		/// <summary>Where this event's audio effect collection is stored.</summary>
		protected Effects myEffects = null;
		/// <summary>
		/// This is filled lazily by EffectCOM and then reused.
		/// </summary>
		protected IEffectCOM myEffectCOM = null;

		/// <summary>
		/// This constructor wraps an event that already exists, identified by its track and event
		/// IDs; the public constructors pass parameters that are used later to add a new event.
		/// </summary>
		internal AudioEvent(Project project, uint trackID, long eventID)
			: base(project, trackID, eventID)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AudioEvent"/> class.
		/// </summary>
		/// <param name="project">The Project instance to put this event in.</param>
		/// <param name="start">The Timecode instance representing where to position this event.</param>
		/// <param name="length">The Timecode instance repesenting the length of this event.</param>
		/// <param name="name">The name of the event to add.</param>
		public AudioEvent(Project project, Timecode start, Timecode length, string name)
			: base(project, start, length, name)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioEvent"/> class
		/// within the active Project.
		/// </summary>
		/// <param name="start">The Timecode instance representing where to position this event.</param>
		/// <param name="length">The Timecode instance repesenting the length of this event.</param>
		/// <param name="name">The name of the event.</param>
		public AudioEvent(Timecode start, Timecode length, string name)
			: base(Project.ActiveProject, start, length, name)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioEvent"/> class
		/// within the active Project.
		/// </summary>
		/// <param name="start">The Timecode instance representing where to position this event.</param>
		/// <param name="length">The Timecode instance repesenting the length of this event.</param>
		public AudioEvent(Timecode start, Timecode length)
			: base(Project.ActiveProject, start, length, null)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioEvent"/> class
		/// within the active Project.
		/// </summary>
		/// <param name="start">The Timecode instance representing where to position this event.</param>
		public AudioEvent(Timecode start)
			: base(Project.ActiveProject, start, null, null)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioEvent"/> class
		/// within the active Project.
		/// </summary>
		public AudioEvent()
			: base(Project.ActiveProject, null, null, null)
		{
		}

		/// <summary>
		/// Determines whether two <see cref="AudioEvent"/> are equal.
		/// </summary>
		/// <param name="a">The first <see cref="AudioEvent"/> instance.</param>
		/// <param name="b">The second <see cref="AudioEvent"/> instance.</param>
		/// <returns>A value indicating whether the two events are equal.</returns>
		public static bool operator ==(AudioEvent a, AudioEvent b)
		{
			// The casts make this call the TrackEvent operator; without them the operator would
			// call itself and recurse until the stack overflows.
			return (TrackEvent)a == (TrackEvent)b;
		}
		/// <summary>
		/// Determines whether two <see cref="AudioEvent"/> are not equal.
		/// </summary>
		/// <param name="a">The first <see cref="AudioEvent"/> instance.</param>
		/// <param name="b">The second <see cref="AudioEvent"/> instance.</param>
		/// <returns>A value indicating whether the two events are not equal.</returns>
		public static bool operator !=(AudioEvent a, AudioEvent b)
		{
			// The casts select the TrackEvent operator, for the same reason as in the equality
			// operator above.
			return (TrackEvent)a != (TrackEvent)b;
		}
		/// <summary>
		/// Determines whether the specified object is equal to the current <see cref="AudioEvent"/>.
		/// </summary>
		/// <param name="obj">The object to compare with the current <see cref="AudioEvent"/>.</param>
		/// <returns>A Boolean value indicating whether the specified object is equal to the current <see cref="AudioEvent"/>. </returns>
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="GetHashCode"/> is suitable for 
		/// use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>A hash code for the current <see cref="AudioEvent"/>.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Gets the event's media type.
		/// </summary>
		/// <returns>Always returns <see cref="MediaType.Audio"/>.</returns>
		public override MediaType MediaType
		{
			get { return MediaType.Audio; }
		}

		/// <summary>
		/// Determines whether this event contains audio data.
		/// </summary>
		/// <returns><see langword="true"/> always.</returns>
		public override bool IsAudio() { return true; }
		/// <summary>
		/// Determines whether this event contains video data.
		/// </summary>
		/// <returns><see langword="false"/> always.</returns>
		public override bool IsVideo() { return false; }

		/// <summary>
		/// Gets the audio effect collection.
		/// </summary>
		public Effects Effects
		{
			get
			{
				Validate();
				if (myEffects == null) {
					// The collection is created on first access and reused afterwards. Validate
					// runs first, so an invalid event throws before any collection is created.
					myEffects = new Effects(this);
				}
				return myEffects;
			}
		}

		/// <summary>
		/// Gets the COM interface of this event's audio effects.
		/// </summary>
		public IEffectCOM EffectCOM
		{
			get
			{
				if (myEffectCOM == null) {
					// The COM interface is fetched on the first read and the same reference is
					// returned on every later read.
					myCOM.GetAudioEffectCOM(myTrackID, myEventID, out myEffectCOM);
				}
				return myEffectCOM;
			}
		}

		/// <summary>
		/// Gets or sets whether the event has had normalization applied. If normalization
		/// has been applied then changes to the event will not apply a new normalization.
		/// Also, setting this property will cause new normalization to be calcualted using
		/// the current gain setting. See <see cref="RecalculateNorm"/>.
		/// </summary>
		public bool Normalize
		{
			get
			{
				Validate();
				bool norm;

				myCOM.GetNormalize(myTrackID, myEventID, out norm);

				return norm;
			}
			set
			{
				Validate();

				// Only the bool is significant so the 1.0 gain gets ignored
				myCOM.SetNormalize(myTrackID, myEventID, NormalizeFlags.Norm, value, 1.0);
			}
		}
		/// <summary>
		/// Gets or sets the normalize gain. Setting this property will enable
		/// <see cref="Normalize"/> mode.
		/// </summary>
		public double NormalizeGain
		{
			get
			{
				Validate();
				double gain;

				myCOM.GetNormalizeGain(myTrackID, myEventID, out gain);

				return gain;
			}
			set
			{
				Validate();
				// Both flags are set and normalize is forced to true, so assigning a gain also
				// turns normalization on.
				myCOM.SetNormalize(myTrackID, myEventID,
					NormalizeFlags.Norm | NormalizeFlags.Gain,
					true, // normalize
					value);
			}
		}
		/// <summary>
		/// Controls whether the event has had normalization applied.
		/// </summary>
		/// <param name="normalize">Whether normalization is on.</param>
		/// <param name="gain">The linear gain to use if <paramref name="normalize"/> is
		/// <see langword="true"/>.</param>
		public void SetNormalize(bool normalize, double gain)
		{
			Validate();
			myCOM.SetNormalize(myTrackID, myEventID,
				NormalizeFlags.Norm | NormalizeFlags.Gain,
				normalize,
				gain);
		}
		/// <summary>
		/// Recalculates normalization.
		/// </summary>
		/// <returns>Returns the new normalization gain.</returns>
		public double RecalculateNorm()
		{
			Validate();
			// The Normalize setter treats only the flagged values as significant. With
			// NormalizeFlags.None, neither the false nor the 1.0 is significant here.
			myCOM.SetNormalize(myTrackID, myEventID, NormalizeFlags.None, false, 1.0);
			// The new gain is read back through NormalizeGain, which validates again and makes a
			// second native call.
			return NormalizeGain;
		}

		/// <summary>
		/// Gets or sets whether the audio data's phase is inverted.
		/// </summary>
		public bool InvertPhase
		{
			get
			{
				Validate();
				bool invert;

				myCOM.GetInvertPhase(myTrackID, myEventID, out invert);

				return invert;
			}
			set
			{
				Validate();

				myCOM.SetInvertPhase(myTrackID, myEventID, value);
			}
		}

		/// <summary>
		/// Gets or sets the channel remapping mode.
		/// </summary>
		public ChannelRemapping Channels
		{
			get
			{
				Validate();
				ChannelRemapping mapping = ChannelRemapping.None;
				myCOM.GetChannelRemapping(myTrackID, myEventID, out mapping);
				return mapping;
			}
			set
			{
				Validate();
				myCOM.SetChannelRemapping(myTrackID, myEventID, value);
			}
		}

        /// <summary>
        /// Gets or sets the Pitch &amp; Time method.
        /// </summary>
        public TimeStretchPitchShift Method
        {
            get
            {
                Validate();
                TimeStretchPitchShift flags = TimeStretchPitchShift.None;
                myCOM.GetTimeStretchPitchShift(myTrackID, myEventID, out flags);
                return flags;
            }
			set
			{
				Validate();
                myCOM.SetTimeStretchPitchShift(myTrackID, myEventID, value);
			}
		}
		
		/// <summary>
		/// Gets or sets the Pitch &amp; Time lock.
		/// 
		///		If true, stretching time also shifts pitch.
		/// </summary>
		public bool PitchLock
		{
			get
			{
				Validate();
				bool flags = false;
				myCOM.GetPitchLock(myTrackID, myEventID, out flags);
				return flags;
			}
			set
			{
				Validate();
				myCOM.SetPitchLock(myTrackID, myEventID, value);
			}
		}

        /// <summary>
        /// Gets or sets the Pitch semitones.
        /// 
        ///		Sets the amount to shift pitch, in semitones.
        /// </summary>
        public double PitchSemis
        {
            get
            {
                Validate();
                double flags = 0;
                myCOM.GetPitchSemis(myTrackID, myEventID, out flags);
                return flags;
            }
            set
            {
                Validate();
                myCOM.SetPitchSemis(myTrackID, myEventID, value);
            }
        }

        /// <summary>
        /// Gets or sets the classic attribute.
        /// 
        ///		Sets the stretching behavior attribute when Time and Pitch Lock is enabled.
        /// </summary>
        public ClassicStretchAttributes ClassicAttribute
        {
            get
            {
                Validate();
                // The out argument overwrites this initial value.
                ClassicStretchAttributes flags = ClassicStretchAttributes.A03;
                myCOM.GetClassicStretchAttribute(myTrackID, myEventID, out flags);
                return flags;
            }
            set
            {
                Validate();
                myCOM.SetClassicStretchAttribute(myTrackID, myEventID, value);
            }
        }

        /// <summary>
        /// Gets or sets the Elastique attribute.
        /// 
        ///		Sets the stretching behavior attribute when Time and Pitch Lock is enabled.
        /// </summary>
        public ElastiqueStretchAttributes ElastiqueAttribute
        {
            get
            {
                Validate();
                ElastiqueStretchAttributes flags = ElastiqueStretchAttributes.Efficient;
                myCOM.GetElastiqueStretchAttribute(myTrackID, myEventID, out flags);
                return flags;
            }
            set
            {
                Validate();
                myCOM.SetElastiqueStretchAttribute(myTrackID, myEventID, value);
            }
        }

        /// <summary>
        /// Gets or sets the Formant lock.
        /// 
        ///		If true, the vocal characteristics are preserved.
		///		Applicable when using Sound Forge Elastique Efficient/Pro or iZotope Radius.
        /// </summary>
        public bool FormantLock
        {
            get
            {
                Validate();
                bool flags = false;
                myCOM.GetFormantLock(myTrackID, myEventID, out flags);
                return flags;
            }
            set
            {
                Validate();
                myCOM.SetFormantLock(myTrackID, myEventID, value);
            }
		}

		/// <summary>
		/// Gets or sets the Formant shift.
		/// 
		///		Sets the formant shift amount, in semitones.
		///		Applicable when using Sound Forge Elastique Efficient/Pro or iZotope Radius.
		/// </summary>
		public double FormantShift
		{
			get
			{
				Validate();
				double flags = 0;
				myCOM.GetFormantShift(myTrackID, myEventID, out flags);
				return flags;
			}
			set
			{
				Validate();
				myCOM.SetFormantShift(myTrackID, myEventID, value);
			}
		}
	} // end AudioEvent

	/// <summary>
	/// A VideoAdjustmentEvent represents an adjustment track event positioned on a
	/// video track that provides the ability to apply video processing that affects the
	/// composite frame created by tracks lower in the project's track hierarchy. The
	/// adjustment event is always the same size as the project resolution.
	/// </summary>
	public class VideoAdjustmentEvent : VideoEvent, IEffectOwner, IEnvelopeOwner
	{
		/// <summary>
		/// This constructor wraps an existing adjustment event by its track and event IDs.
		/// </summary>
		internal VideoAdjustmentEvent(Project project, uint trackID, long eventID)
			: base(project, trackID, eventID)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VideoAdjustmentEvent"/> class.
		/// </summary>
		/// <param name="project">The Project instance to put this event in.</param>
		/// <param name="start">The Timecode instance representing where to position
		/// this event.</param>
		/// <param name="length">The Timecode instance repesenting the length of this
		/// event.</param>
		/// <param name="name">The name of the event.</param>
		public VideoAdjustmentEvent(Project project, Timecode start, Timecode length, string name)
			: base(project, start, length, name)
		{
		}

		/// <summary>
		/// Gets a value indicating whether the VideoEvent instance is an adjustment track event.
		/// </summary>
		public override bool IsAdjustmentEvent { get { return true; } }

		/// <summary>
		/// Gets or sets a value that instructs the adjustment track event to calculate
		/// effects differently than the alternate method.
		/// </summary>
		public bool UseAlternateAdjustmentEventBehavior
		{
			get
			{
				Validate();

				// The out argument overwrites this initial true value.
				bool useAlternate = true;
				myCOM.GetUseAlternateAdjEventBehavior(myTrackID, myEventID, out useAlternate);

				return useAlternate;
			}
			set
			{
				Validate();

				myCOM.SetUseAlternateAdjEventBehavior(myTrackID, myEventID, value);
			}
		}

		/// <summary>
		/// Gets or sets the PixelAspectRatio of the adjustment track event.
		/// </summary>
		public double PixelAspectRatio
		{
			get
			{
				Validate();

				// The out call fills all three values, but this getter returns only the aspect.
				double aspect = 0.0;
				int width = 0;
				int height = 0;
				myCOM.GetAdjEventDimensions(myTrackID, myEventID, out width, out height, out aspect);

				return aspect;
			}
			set
			{
				Validate();

				double aspect = 0.0;
				int width = 0;
				int height = 0;

				// The native call sets all three values at once, so the current size is read first
				// and written back unchanged while only the aspect is replaced.
				myCOM.GetAdjEventDimensions(myTrackID, myEventID, out width,
					out height, out aspect);

				aspect = value;

				myCOM.SetAdjEventDimensions(myTrackID, myEventID, width,
						height, aspect);
			}
		}

		/// <summary>
		/// Gets or sets the FrameWidth of the adjustment track event.
		/// </summary>
		public int FrameWidth
		{
			get
			{
				Validate();

				double aspect = 0.0;
				int width = 0;
				int height = 0;
				myCOM.GetAdjEventDimensions(myTrackID, myEventID, out width, out height, out aspect);

				return width;
			}
			set
			{
				Validate();

				double aspect = 0.0;
				int width = 0;
				int height = 0;

				// This is a read-modify-write: height and aspect are read and written back with
				// the new width, which costs two native calls.
				myCOM.GetAdjEventDimensions(myTrackID, myEventID, out width, out height, out aspect);

				width = value;

				myCOM.SetAdjEventDimensions(myTrackID, myEventID, width,
						height, aspect);
			}
		}

		/// <summary>
		/// Gets or sets the FrameHeight of the adjustment track event.
		/// </summary>
		public int FrameHeight
		{
			get
			{
				Validate();

				double aspect = 0.0;
				int width = 0;
				int height = 0;
				myCOM.GetAdjEventDimensions(myTrackID, myEventID, out width, out height, out aspect);

				return height;
			}
			set
			{
				Validate();

				double aspect = 0.0;
				int width = 0;
				int height = 0;

				// Width and aspect are read and written back with the new height, as in the other
				// dimension setters.
				myCOM.GetAdjEventDimensions(myTrackID, myEventID, out width, out height, out aspect);

				height = value;

				myCOM.SetAdjEventDimensions(myTrackID, myEventID, width,
						height, aspect);
			}
		}

		/// <summary>
		/// Updates the adjustment event's size and pixel aspect simultaneously.
		/// </summary>
		/// <param name="width">The new width.</param>
		/// <param name="height">The new height.</param>
		/// <param name="pixelAspect">The new pixel aspect.</param>
		public void UpdateDimensions(int width, int height, double pixelAspect)
		{
			Validate();

			// This sets all three values in one call with no read first. Changing two values
			// through the properties would cost four native calls instead of one.
			myCOM.SetAdjEventDimensions(myTrackID, myEventID, width,
					height, pixelAspect);
		}

		internal override int AddSelf(uint trackID, MediaType trackType)
		{
			// An event that already has valid IDs has been added, so adding it again throws. The
			// track's media type must also match this event's.
			if (IsValid())
				throw new ArgumentException(Vegas.LRZ(@"errTrackEventAdded", null));
			if (trackType != MediaType)
				throw new ArgumentException(Vegas.LRZ(@"errInvalidMediaType", null));

			// A null start is sent as 0 nanoseconds and a null length as -1.
			long startnanos = (null == addParams.start ? 0 : addParams.start.Nanos);
			long lengthnanos = (null == addParams.length ? -1 : addParams.length.Nanos);
			long eventID = -1;
			int index = -1;

			GetTrackCOM().AddAdjustmentEvent(
				trackID,
				startnanos,
				lengthnanos,
				out eventID,
				out index);

			// setup our init states and handle name being set
			myTrackID = trackID;
			// The IDs must be stored before Name is assigned; until then this object does not
			// refer to the newly added event.
			myEventID = eventID;
			// A null name leaves the event's name unchanged.
			if (null != addParams.name)
				Name = addParams.name;

			return index;
		}
	}

	/// <summary>
	/// Group of events that can be handled as a single object. If you are not
	/// very familiar with this type, it is recommended that you use the
	/// higher-level abstractions (such as the <see cref="CutAndSlideCommand"/>
	/// class). In addition, care should be taken to maintain references to
	/// all <see cref="TrackEventGroup"/> instances created/needed. If a
	/// <see cref="TrackEventGroup"/> is released but the underlying group is
	/// still in use/needed you can get rather confusing side-effects (generally
	/// where VEGAS removes the explicit grouping). You can be immune to this,
	/// however, by always using Project.TrackEventGroups to work with
	/// any explicit groups you wish to keep (iterate through it and pull out
	/// those you wish to work with). This guarantees that you are working
	/// with VEGAS' copy of any explicit groups (not a managed wrapper) hence it
	/// will be around for the life of the Project.
	/// </summary>
	public class TrackEventGroup
		: BaseList<TrackEvent>
	{
		/// <summary>
		/// The ID 0 marks a group that is not in a project. IsValid, equality and hashing all
		/// depend on this value.
		/// </summary>
		internal const UInt32 INVALID_GROUP_ID = 0;

		protected readonly Project myProject;
		protected IGroupCOM myCOM;
		internal UInt32 myGroupID;

		internal TrackEventGroup(Project project, UInt32 groupID)
		{
			myProject = project;
			// Each wrapper creates its own group COM object, even when it wraps a group ID that
			// already exists.
			project.GetCOM().CreateGroupCOM(out myCOM);
			myGroupID = groupID;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="TrackEventGroup"/> class.
		/// </summary>
		/// <param name="project">The project the group belongs to.</param>
		public TrackEventGroup(Project project)
		{
			myProject = project;
			project.GetCOM().CreateGroupCOM(out myCOM);
			// A new group has no ID until AddSelf assigns one, so it is invalid until then.
			myGroupID = INVALID_GROUP_ID;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="TrackEventGroup"/> class.
		/// </summary>
		public TrackEventGroup()
			: this(Project.ActiveProject)
		{
		}

		/// <summary>
		/// Determines whether this instance of <see cref="TrackEventGroup"/> is equal
		/// to the specified object.
		/// </summary>
		/// <param name="o">The object to compare with the instance of <see cref="TrackEventGroup"/>.</param>
		/// <returns><see langword="true"/> if this object is equal to the specified object; otherwise <see langword="false"/>.</returns>
		protected bool MembersEqual(TrackEventGroup o)
		{
			// A group that has not been added, or has been removed, never equals another group by
			// ID. The same instance still compares equal through the reference checks in the
			// operators and in Equals.
			if (myGroupID == INVALID_GROUP_ID)
				return false;
			if (o.myGroupID == INVALID_GROUP_ID)
				return false;
			return (myGroupID == o.myGroupID);
		}

		/// <summary>
		/// Determines whether two <see cref="TrackEventGroup"/> are equal.
		/// </summary>
		/// <param name="a">The first <see cref="TrackEventGroup"/> instance.</param>
		/// <param name="b">The second <see cref="TrackEventGroup"/> instance.</param>
		/// <returns>A value indicating whether the two track event groups are equal.</returns>
		public static bool operator == (TrackEventGroup a, TrackEventGroup b) {
			// Casting to object forces a reference comparison; comparing as TrackEventGroup would
			// re-enter this operator and never return.
			if ((object)a == (object)b)
				return true;
			if ((object)a == null)
				return false;
			if ((object)b == null)
				return false;
			return a.MembersEqual(b);
		}
		/// <summary>
		/// Determines whether two <see cref="TrackEventGroup"/> are not equal.
		/// </summary>
		/// <param name="a">The first <see cref="TrackEventGroup"/> instance.</param>
		/// <param name="b">The second <see cref="TrackEventGroup"/> instance.</param>
		/// <returns>A value indicating whether the two track event groups are not equal.</returns>
		public static bool operator != (TrackEventGroup a, TrackEventGroup b) {
			if ((object)a == (object)b)
				return false;
			if ((object)a == null)
				return true;
			if ((object)b == null)
				return true;
			return !a.MembersEqual(b);
		}
		/// <summary>
		/// Determines whether the specified object is equal to the current <see cref="TrackEventGroup"/>.
		/// </summary>
		/// <param name="obj">The object to compare with the current <see cref="TrackEventGroup"/>.</param>
		/// <returns>A Boolean value indicating whether the specified object is equal to the current <see cref="TrackEventGroup"/>. </returns>
		public override bool Equals(object obj) {
			// Both operands are typed object here, so this is a reference comparison and cannot
			// re-enter the overloaded operator.
			if (obj == this)
				return true;
			if (obj == null)
				return false;
			if (!(obj is TrackEventGroup))
				return false;
			return MembersEqual((TrackEventGroup)obj);
		}
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="GetHashCode"/> is
		/// suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>A hash code for the current <see cref="TrackEventGroup"/>.</returns>
		public override int GetHashCode() {
			// The hash is the group ID, so every group without an ID hashes to 0. AddSelf and
			// RemoveSelf change the ID, so a group's hash changes with them; do not keep a group
			// in a hashed collection across those calls.
			return (int)myGroupID;
		}
		/// <summary>
		/// Determines whether this <see cref="TrackEventGroup"/> instance is valid. A
		/// <see cref="TrackEventGroup"/> is valid if it represents a group residing
		/// in a particular project.
		/// </summary>
		/// <returns><see langword="true"/> if valid; otherwise <see langword="false"/>.</returns>
		public bool IsValid()
		{
			return (myGroupID != INVALID_GROUP_ID);
		}
		/// <summary>
		/// Throw an exception if this instance is not valid.
		/// </summary>
		protected void Validate() {
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ(@"errInvalidTrackEventGroup", null));
		}

		/// <summary>
		/// Adds this <see cref="TrackEventGroup"/> instance to the project.
		/// </summary>
		/// <returns>The index (pinned/posistioned order in the Project)
		/// of this new group.</returns>
		internal int AddSelf()
		{
			// Adding a group that already has an ID throws. After RemoveSelf the ID is cleared, so
			// the same instance can be added again.
			if (IsValid())
				throw new ApplicationException(Vegas.LRZ("errTrackEventGroupAdded", null));
			int index = -1;
			// The native call writes the new ID straight into myGroupID, which makes the group
			// valid.
			myCOM.Add(out myGroupID, out index);
			return index;
		}
		/// <summary>
		/// Removes this <see cref="TrackEventGroup"/> instance from the project.
		/// </summary>
		internal bool RemoveSelf()
		{
			// Removing a group that has no ID does nothing and returns false, with no native call.
			if (!IsValid())
				return false;
			myCOM.Remove(myGroupID);
			// The ID is cleared so that this wrapper no longer compares equal to, or acts on, the
			// removed group.
			myGroupID = INVALID_GROUP_ID;
			return true;
		}

		protected override int GetCount() {
			int count = 0;
			myCOM.GetEventCount(myGroupID, out count);
			return count;
		}
		protected override TrackEvent GetItem(int index) {
			UInt32 trackID;
			Int64 eventID;
			int mediaType;
			myCOM.GetEventID(myGroupID, index, out trackID, out eventID, out mediaType);
			// A new wrapper is built on every call from the IDs the group reports. The int media
			// type is cast back to MediaType so that CreateInstance can choose the event class.
			return TrackEvent.CreateInstance(myProject, trackID, eventID, (MediaType)mediaType);
		}
		protected override int BaseAdd(TrackEvent item) {
			// An item that is not valid throws here, before the native call.
			item.Validate();
			int index = -1;
			myCOM.AddTrackEvent(myGroupID, item.TrackID, item.EventID, out index);
			return index;
		}
		protected override bool BaseRemove(TrackEvent item) {
			// An invalid item is reported as not removed, and no native call is made.
			if (!item.IsValid())
				return false;
			myCOM.RemoveTrackEvent(myGroupID, item.TrackID, item.EventID);
			return true;
		}
	}
}

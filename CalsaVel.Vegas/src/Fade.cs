using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// A fade is the internal object used for five types of interface: Event fades,
	/// Event intensity adjustments, Video transitions, Video event intensity adjustments,
	/// and audio crossfades.
	/// </summary>
	/// <seealso cref="CalsaVel.Vegas.VideoEvent.FadeIn">VideoEvent.FadeIn</seealso>
	/// <seealso cref="CalsaVel.Vegas.VideoEvent.FadeOut">VideoEvent.FadeOut</seealso>
	/// <seealso cref="CalsaVel.Vegas.VideoEvent.Intensity">VideoEvent.Intensity</seealso>
	/// <seealso cref="CalsaVel.Vegas.VideoEvent.Transition">VideoEvent.Transition</seealso>
	/// <seealso cref="CalsaVel.Vegas.AudioEvent.FadeIn">AudioEvent.FadeIn</seealso>
	/// <seealso cref="CalsaVel.Vegas.AudioEvent.FadeOut">AudioEvent.FadeOut</seealso>
	public class Fade : IEffectOwner, IEnvelopeOwner {

		// Project that owns this fade.
		private readonly Project myProject;

		// Event that is associated with this fade.
		private readonly IEventCOM myEventCOM;

		// The ID of the track that owns this fade's event.
		private readonly uint myTrackID;

		// The ID of the event that owns this fade's event.
		private readonly long myEventID;

		// The type of the fade to determine which direction/use the fade will be.
		private readonly OwnerType myOwnerType;

		// Is the media video? Determines the fade offered either the video
		// transition or audio (trapezoid) crossfade.
		private readonly bool myIsVideo;

		/// <summary>
		/// <p>The internal constructor for a fade.  Internal constructor
		/// because the fade acts as an overload for various other objects,
		/// including Event, AudioEvent, VideoEvent, and AudioCrossfade objects.</p>
		/// </summary>
		/// <param name='project'>
		/// <see cref="CalsaVel.Vegas.Project"/> in which this fade exists.
		/// </param>
		/// <param name='trackID'>
		/// Track which contains the event of which this fade will be a part.
		/// </param>
		/// <param name='eventID'>
		/// Event which contains this fade.
		/// </param>
		/// <param name='ownerType'>
		/// Enumerated type (which can be cast into an integer) used to indicate
		/// the direction and usage of the fade.
		/// </param>
		/// <param name='isVideo'>
		/// Boolean value for whether the media (and therefore the event) is a media
		/// file containing video.  This determines whether the fade uses an audio
		/// (trapezoid) or video (transition) crossfade.
		/// </param>
		internal Fade(Project project
				, uint trackID
				, long eventID
				, OwnerType ownerType
				, bool isVideo) {
			// Each fade creates its own event COM object when constructed; the effect and envelope
			// interfaces are fetched lazily on first use.
			myProject = project;
			project.GetCOM().CreateEventCOM(out myEventCOM);
			myTrackID = trackID;
			myEventID = eventID;
			myOwnerType = ownerType;
			myIsVideo = isVideo;
		}

		// Internal function which will use the member variables to set
		// up and return the proper collection object.
		private Effects GetFadesCollection() {
			// Only video fades get a fades collection; for audio it stays null, which Transition
			// and RemoveTransition treat as having no transition.
			if (myIsVideo && (null == myFades))
				myFades = new Effects(this);
			return myFades;
		}
		
		// Lazy initializer for myEffectCOM interface held by this class.
		private IEffectCOM myEffectCOM = null;
		
		/// <returns>
		/// The A/V Engine COM interface for working with Effect objects, such
		/// as: PlugIn, Track, Event, or Fade.
		/// This is the interface necessary to obtain COM-wise Envelope interfaces
		/// and general Effect information.
		/// </returns>
		public IEffectCOM EffectCOM {
			get {
				if (null == myEffectCOM)
					myEventCOM.GetFadeEffectCOM(
						myTrackID, myEventID, myOwnerType, out myEffectCOM);
				return myEffectCOM;
			}
		}
		
		protected bool MembersEqual(Fade that) {
			// Equality uses the track, event and owner type; the project and the video flag do not
			// take part.
			return that.myEventID == myEventID
				&& that.myTrackID == myTrackID
				&& that.myOwnerType == myOwnerType;
		}
		
		public override bool Equals(Object that) {
			if (!(that is Fade))
				return false;
				
			if ((object)this == that)
				return true;
			
			return MembersEqual((Fade)that);
		}
		
		public override int GetHashCode()  {
			// Only the low 8 bits of each ID are mixed in, so different fades can share a hash;
			// equality is still decided by MembersEqual. Example: track 0x101, event 2, owner type
			// 3 gives 0x010203.
			return (int)(
					  ((myTrackID & 0x00ff) << 16)
					| ((myEventID & 0x00ff) << 8)
					| (((int)myOwnerType) & 0x00ff)
				);
		}

		public static bool operator ==(Fade a, Fade b) {
			if ((object)a == (object)b)
				return true;
			if (null == (object)a || null == (object)b)
				return false;
			return a.MembersEqual(b);
		}
		
		public static bool operator !=(Fade a, Fade b) {
			if ((object)a == (object)b)
				return false;
			if (null == (object)a || null == (object)b)
				return true;
			return !(a.MembersEqual(b));
		}
		
		
		/// <returns>
		/// A timecode value representing the duration of the fade.
		/// </returns>
		/// <value>
		/// A timecode value representing the duration of the fade.
		/// </value>
		/// <exception cref='System.ArgumentNullException'>
		/// Is thrown when attempting to set a <c>null</c> fade length.
		/// </exception>
		/// <remarks>
		/// In general, this will be the length of the fade, and not the absolute full time of the
		/// fade contribution from 0 to 1 unless the fade is set to curve type none.
		/// </remarks>
		public Timecode Length {
			get {
				long fadeLength = 0;
				myEventCOM.GetFadeLength(myTrackID, myEventID, myOwnerType, out fadeLength);
				return ProjectTimecode.FromNanos(myProject, fadeLength);
			}
			set {
				if (null == value)
					throw new ArgumentNullException();
				myEventCOM.SetFadeLength(myTrackID, myEventID, myOwnerType, value.Nanos);
			}
		}

		/// <returns>
		/// A value from CurveType enumerator representing the fade's curve (secondary).
		/// </returns>
		/// <value>
		/// A value from CurveType enumerator representing the fade's curve (secondary).
		/// </value>
		/// <remarks>
		/// <p>For example, a simple fade-out will use the Curve value to determine its
		/// shape.  Crossfades use both Curve and ReciprocalCurve to determine the shape
		/// of the incoming and outgoing fades.  Transitions ignore this value.</p>
		/// </remarks>
		/// <seealso cref="ReciprocalCurve">ReciprocalCurve</seealso>
		public CurveType Curve {
			// Index 0 selects the curve and index 1 the reciprocal curve in the engine's fade
			// curve call.
			get { return GetCurve(0); }
			set { SetCurve(value, 0); }
		}

		/// <returns>
		/// A value from CurveType enumerator representing the fade's reciprocal
		/// curve (primary).
		/// </returns>
		/// <value>
		/// A value from CurveType enumerator representing the fade's reciprocal
		/// curve (primary).
		/// </value>
		/// <remarks>
		/// <p>Simple fades and transitions do not use this value.  Crossfades use
		/// this to indicate the curve type on the outgoing section of the
		/// crossfade envelope.</p>
		/// </remarks>
		/// <seealso cref="Curve">Curve</seealso>
		public CurveType ReciprocalCurve {
			get { return GetCurve(1); }
			set { SetCurve(value, 1); }
		}
		
		// Internal utility function for Curve and ReciprocalCurve: implements
		// the common portions of the property getters.
		private CurveType GetCurve(int reciprocal) {
			// The result starts at -10 so that a value the engine never writes shows up as an
			// out-of-range CurveType.
			int vegasResult = -10;
			myEventCOM.GetFadeCurve(myTrackID, myEventID, myOwnerType, reciprocal, out vegasResult);
			return (CurveType)vegasResult;
		}
		
		// Internal utility function for Curve and ReciprocalCurve: implements
		// the common portions of the property setters.
		private void SetCurve(CurveType value, int reciprocal) {
			// Only these five shapes are accepted; any other value, Invalid included, throws
			// before the engine is called.
			switch (value) {
				case CurveType.Sharp:
				case CurveType.Slow:
				case CurveType.Linear:
				case CurveType.Fast:
				case CurveType.Smooth:
					break;
				default:
					throw new ArgumentException(Vegas.LRZ("errInvalidCurveType"));
			}
			myEventCOM.SetFadeCurve(myTrackID, myEventID, myOwnerType, reciprocal, (int)value);
		}		
		
		/// <returns>
		/// A value from 0.0 to 1.0 indicating the gain value to apply to the audio in an AudioEvent.
		/// </returns>
		/// <value>
		///	 A value from 0.0 to 1.0 indicating the gain value to apply to the audio in an AudioEvent.
		/// </value>
		/// <exception cref='System.ArgumentOutOfRangeException'>
		/// Is thrown when the fade gain is set to a value less than 0.0 or greater than 1.0.
		/// </exception>
		/// <remarks>
		/// This property is used only on the audio crossfades (<see cref="CalsaVel.Vegas.AudioEvent"/>), 
		/// and does not bear any meaning in use with any other class.
		/// </remarks>
		public float Gain {
			get {
				float gain = 0;
				myEventCOM.GetFadeGain(myTrackID, myEventID, myOwnerType, out gain);
				return gain;
			}
			set {
				// The range is inclusive, so 0.0 and 1.0 are both allowed.
				if (0.0 > value || 1.0 < value)
					throw new System.ArgumentOutOfRangeException();
				myEventCOM.SetFadeGain(myTrackID, myEventID, myOwnerType, value);
			}
		}

		/// <returns>
		/// A plugin object that represents the Transition object applied to
		/// this event's transition-in region, or null if no transition exists.
		/// </returns>
		/// <value>
		/// A plugin object that represents the Transition object applied to
		/// this event's transition-in region.  Or a Plugin that represents a
		/// Transition to be applied to this event's transition-in region.
		/// Setting the Transition to null is a shortcut for removing it from this
		/// event.
		/// </value>
		/// <exception cref='System.ArgumentException'>
		/// <p>Is thrown when attempting to set a Transition to an event that
		/// this property is not defined on.  Applicable events are VideoEvents.</p>
		/// </exception>
		/// <remarks>
		/// The use of getting, setting and deleting this property mirrors that of Vegas
		/// fades (or, the colloquial meaning of cross dissolves) in the UI.
		/// </remarks>
		public object Transition {
			get {
				GetFadesCollection();
				if (null == myFades)
					return null;
				// A fade holds at most one transition, at index 0.
				if (0x0 == myFades.Count)
					return null;
				return myFades[0];
			}
			set {
				GetFadesCollection();
				if (null == myFades)
					throw new ArgumentException(Vegas.LRZ("errSetEventTx"));
				// The old transition is removed before the new one is added, so setting null only
				// removes it.
				if (0 != myFades.Count)
					myFades.RemoveAt(0);
				if (null != value)
					myFades.Add(value);
			}
		}

		/// <summary>
		/// Removes the video transition from the event.
		/// </summary>
		/// <remarks>
		/// The use of getting, setting and deleting this property mirrors that of Vegas
		/// fades (or, the colloquial meaning of cross dissolves) in the UI.
		/// </remarks>
		public bool RemoveTransition() {
			GetFadesCollection();
			if (null == myFades || 0 == myFades.Count)
				return false;
			// Returns false when there is no collection or it is empty, so this method never
			// throws for audio fades.
			return myFades.Remove(myFades[0]);
		}

		// IEnvelopeOwner implementation.

		private IEnvelopeCOM myEnvelopeCOM;

		/// <returns>
		/// An Envelope COM interface used to manipulate transition progress envelopes.
		/// </returns>
		public IEnvelopeCOM EnvelopeCOM {
			get {
				if (null == myEnvelopeCOM)
					myEventCOM.GetTransitionEnvelopeCOM(
						myTrackID, myEventID, myOwnerType, out myEnvelopeCOM);
				return myEnvelopeCOM;
			}
		}

		/// <summary>
		/// Determines if a given type of timning envelope can be added to this fade.
		/// </summary>
		/// <returns>
		/// Returns true if the envelope can be added, returns false otherwise.
		/// </returns>
		/// <param name='type'>
		/// An Envelope Type to inquire about.
		/// </param>
		public bool CanAddEnvelope(EnvelopeType type) {
			// Only transition progress envelopes can be added to a fade.
			return EnvelopeType.TransitionProgress == type;
		}

		/// <summary>
		/// Determines if a given envelope is immutable in this tack.
		/// </summary>
		/// <returns>
		/// Returns true if the envelope exists as a core envelope for this track,
		/// but alteration is disallowed.
		/// </returns>
		/// <param name='type'>
		/// An Envelope Type to inquire about.
		/// </param>
		public virtual bool IsImmutableEnvelope(EnvelopeType type) {
			return false;
		}
	
		// Project IEffectOwner Implementation.
		
		/// <summary>
		/// Gets the project in which this object exists.
		/// </summary>
		/// <value>
		/// The project.
		/// </value>
		/// <remarks>
		/// Commonly used by collection objects which need a Project object from
		/// which to set up collections.  For example, a plugin list would use this
		/// property to get a Project object when determining what formats are
		/// valid for Add() to the Plugin-List.
		/// </remarks>
		public Project Project { get { return myProject; } }
		
		// Envelope property collection object.
		private Envelopes myEnvelopes;
		
		/// <returns>
		/// Envelopes collection object of this fade.
		/// </returns>
		/// <value>
		/// Envelopes collection object of this fade.
		/// </value>
		public Envelopes Envelopes {
			get {
				if (null == myEnvelopes)
					myEnvelopes = new Envelopes(this);
				return myEnvelopes;
			}
		}
		
		// Plug-in property collections object.
		private Effects myFades;
	}
}

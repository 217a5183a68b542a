using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// An individual keyframe instance representing a parameter which is dynamically
	/// adjusted over time.
	/// </summary>
	/// <remarks>
	/// <p>Individual Keyframes are contained within the Effect class for collection-style
	/// access and modification.</p>
	/// </remarks>
	/// <seealso cref="CalsaVel.Vegas.Effect.Keyframes">Effect.Keyframes</seealso>
	public class Keyframe {
		/// <summary>
		/// Gets the effect this keyframe belongs to.
		/// </summary>
		/// <value>
		/// The effect containing this keyframe.  Can be null if the keyframe has not been added
		/// to a keyframe collection.
		/// </value>
		public Effect Effect { get { return myOwner; } }
		
		/// <summary>
		/// Gets the index to be passed to the Effect.Keyframes[] property.
		/// </summary>
		/// <value>
		/// Index to be passed to the Effect.Keyframes[] property.  Will be -1 if this Keyframe
		/// is not yet located within a Keyframes collection.
		/// </value>
		public int Index {
			get {
				int retVal = -1;
				// The engine looks the index up by position on every read, so a keyframe moved
				// elsewhere reports its new index; -1 means it has not been added.
				if (IsValid()) myCOM.GetKeyframeIndex(myEffectID, myPosition, out retVal);
				return retVal;
			}
		}
		
		/// <summary>
		/// Gets or sets the position of the keyframe as a timecode value.
		/// </summary>
		/// <value>
		/// Gets or sets the position of the keyframe as a timecode value.
		/// </value>
		/// <exception cref='System.ArgumentNullException'>
		/// Is thrown when attempting to set a <c>null</c> X value.
		/// </exception>
		/// <exception cref='System.ApplicationException'>
		/// Is thrown when an application exception occurs, such as:
		/// <list>
		/// <item><description>Attempt to access attributes of an invalid point.</description></item>
		/// <item><description>Moving the keyframe to a position where another keyframe exists.</description></item>
		/// </list>
		/// </exception>
		public Timecode Position {
			get {
				Validate();
				return ProjectTimecode.FromNanos(myOwner.Project, myPosition);
			}
			set {
				Validate();
				if (null == value) throw new ArgumentNullException();
				int outIndex = -1;
				// The engine finds the keyframe by its old position; a negative index means the
				// move was refused, usually because another keyframe is at the target.
				myCOM.SetKeyframePosition(myEffectID, myPosition, value.Nanos, out outIndex);
				if (0 > outIndex)
					throw new System.ApplicationException(Vegas.LRZ("errSetKeyframeX"));
				// The cached position is updated only after the engine succeeds, because every
				// later call uses it as the key.
				myPosition = value.Nanos;
			}
		}

		/// <summary>
		/// Gets or sets the type of the keyframe.
		/// </summary>
		/// <value>
		/// Gets or sets the type of the keyframe.
		/// </value>
		/// <exception cref='System.ApplicationException'>
		/// Is thrown when an application exception occurs, such as:
		/// <list>
		/// <item><description>Attempt to access attributes of an invalid point.</description></item>
		/// </list>
		/// </exception>
		public VideoKeyframeType Type {
			get {
				Validate();
				VideoKeyframeType type;
				myCOM.GetKeyframeType(myEffectID, myPosition, out type);
				return type;
			}
			set {
				Validate();
				myCOM.SetKeyframeType(myEffectID, myPosition, value);
			}
		}

		/// <summary>
		/// Sets the preset name of this keyframe.
		/// </summary>
		/// <value>
		/// The preset name.
		/// </value>
		public string Preset {
			set {
				Validate();
				myCOM.SetPreset(myEffectID, myPosition, value);
			}
		}


		// OBJECT-MODEL INTERNAL SUPPORT MEMBERS.


		// The effect containing this keyframe, if this object is constructed
		// by collection or native calls.
		protected Effect myOwner;

		// Native effect interface COM object.
		protected IEffectCOM myCOM;

		// native Effect ID.
		protected uint myEffectID;

		// Set the private owner and internals to reflect a native property set.
		protected void SetOwner(Effect owner) {
			myOwner = owner;
			// Clearing the owner also clears the COM interface and effect ID, so no removed
			// keyframe keeps a reference to an engine object.
			if ((Effect)null == owner) {
				myCOM = null;
				myEffectID = 0;
			} else {
				myCOM = owner.COM;
				myEffectID = owner.SessionID;
			}
		}

		// the position of this keyframe, if constructed from native collection
		// calls.  Value is INVALID_KEYFRAME_POSITION otherwise.
		protected long myPosition = INVALID_KEYFRAME_POSITION;

		// Constructor.  Internal access because this object is organic to its
		// host Effect object, the owner.
		internal Keyframe(Effect owner, long position) {
			SetOwner(owner);
			myPosition = position;
		}

		/// <summary>
		/// Constructor for callers to have Collection based objects overloading to.
		/// </summary>
		/// <param name='position'>
		/// Initial position for the keyframe.  Required for AddSelf Collection calls.
		/// </param>
		public Keyframe(Timecode position) {
			addPosition = position;
		}

		// for validity testing
		public bool IsValid() {
			return INVALID_KEYFRAME_POSITION != myPosition;
		}

		// for internal use: throws an exception if this
		// point is currently invalid.
		internal void Validate() {
			if (IsValid()) return;
			throw new System.Exception(Vegas.LRZ("errInvalidKeyframe"));
		}

		// parameter passed to the constructor for use in an AddSelf() call.
		// AddSelf() is called indirectly by the collection objects'
		// Add(newKeyframe) calls.
		internal Timecode addPosition;

		/// <summary>
		/// long.MinValue marks a position that can never be real, so IsValid can tell added
		/// keyframes from unadded ones.
		/// </summary>
		internal static long INVALID_KEYFRAME_POSITION = long.MinValue;

		// An internal message to have this keyframe add itself to another
		// Effect object's Keyframe collection.  Throws an exception if no
		// add position was given.
		internal int AddSelf(Effect effect) {
			if (null == addPosition)
				throw new ArgumentException(Vegas.LRZ("errKeyframeXNotSpec"));
			// The target effect is validated before the engine is asked to add the keyframe.
			effect.Validate();
			int outIndex = -1;
			effect.COM.AddKeyframe(effect.SessionID, addPosition.Nanos, out outIndex);
			if (0 > outIndex)
				throw new System.ApplicationException(Vegas.LRZ("errAddKeyframe"));
			SetOwner(effect);
			myPosition = addPosition.Nanos;
			// Clearing addPosition makes a second AddSelf throw ArgumentException; the keyframe
			// then lives in the engine at myPosition.
			addPosition = null;
			return outIndex;
		}

		// An internal message to tell the engine to remove this keyframe.
		internal bool RemoveSelf() {
			if (!IsValid()) return false;
			int retVal = myCOM.RemoveKeyframe(myEffectID, myPosition);
			// A nonzero engine result means the removal failed, and the keyframe keeps its owner
			// and position.
			if (0 != retVal) return false;
			SetOwner(null);
			myPosition = INVALID_KEYFRAME_POSITION;
			return true;
		}
	}
}

using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// A collection of Keyframe objects for use with Effect.
	/// </summary>
	/// <remarks>
	/// <p>For use with Effect as a property: this collection allows quick and easy
	/// access to Keyframe objects.</p>
	/// </remarks>
	/// <seealso cref="Keyframe">Keyframe</seealso>
	/// <seealso cref="Effect">Effect</seealso>
	public class Keyframes : BaseList<Keyframe> {
		// Effect object that owns this collection.
		private readonly Effect myOwner;

		// Effect COM interface. Locked with the owner, because
		// effects are the support container object for keyframes.
		protected readonly IEffectCOM myCOM;

		// Effect ID. It is unlikely that the effect will change
		// session ID's within a single instance.
		protected readonly uint myEffectID;
		
		/// <summary>
		/// Constructor.  Internal access because collection objects are organic
		/// to their container objects: Effect.
		/// </summary>
		/// <param name='owner'>
		/// The <see cref="CalsaVel.Vegas.Effect"/> which will host this collection.
		/// </param>
		internal Keyframes(Effect owner) {
			myOwner = owner;
			// The COM interface and session ID are captured once here; the collection assumes the
			// owner keeps the same session ID for its lifetime.
			myCOM = owner.COM;
			myEffectID = owner.SessionID;
		}

		// Return the number of keyframes contained within the Effect object.
		// This value is obtained from the A/V engine.
		protected override int GetCount() {
			int count = 0;
			myCOM.GetKeyframeCount(myEffectID, out count);
			return count;
		}

		// Returns a new Keyframe object with the position of the keyframe at index
		// within the <see cref="Keyframes">Keyframes</see> object.
		protected override Keyframe GetItem(int index) {
			long position = Keyframe.INVALID_KEYFRAME_POSITION;
			myCOM.GetKeyframePosition(myEffectID, index, out position);
			// Each access returns a new Keyframe keyed by position, not by index.
			return new Keyframe(myOwner, position);
		}
		
		// Returns an index of a Keyframe object, or -1 if it belongs to
		// another effect.
		protected override int BaseIndex(Keyframe item) {
			// Keyframes that are unadded or owned by another effect report -1.
			if (!myOwner.Equals(item.Effect))
				return -1;
			return (item.Index);
		}

		// Add another keyframe to this effect.
		protected override int BaseAdd(Keyframe item) {
			return item.AddSelf(myOwner);
		}

		// Remove a keyframe from this effect.
		protected override bool BaseRemove(Keyframe item) {
			if (!myOwner.Equals(item.Effect))
				return false;
			return item.RemoveSelf();
		}
	}
}

using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// A collection of envelopes for <see cref="CalsaVel.Vegas.VideoTrack"/>
	/// and <see cref="CalsaVel.Vegas.AudioTrack"/>.
	/// </summary>
	/// <remarks>
	/// <p>For use with Track to allow quick and easy access to information
	/// such as:</p>
	/// <list>
	/// <item>Finding an envelope of a particular <see cref="CalsaVel.Vegas.EnvelopeType"/>.</item>
	/// <item>Finding the number of envelopes attached to a track.</item>
	/// </list>
	/// </remarks>
	/// <seealso cref="CalsaVel.Vegas.Envelope">Envelope</seealso>
	public class Envelopes : BaseList<Envelope> {
		// Envelope object that owns this collection.
		IEnvelopeOwner myOwner;

		// Constructor.  Internal access because collection objects are organic
		// to their container objects, namely the Track classes.
		internal Envelopes(IEnvelopeOwner owner) {
			myOwner = owner;
		}

		// Return the number envelopes contained within the Track object.
		// This value is obtained from the A/V engine.
		protected override int GetCount() {
			int iCount;
			myOwner.EnvelopeCOM.GetCount(out iCount);
			return iCount;
		}

		// Returns a new Envelope object with index index within the Track object.
		protected override Envelope GetItem(int index) {
			int envType;
			// The engine maps a position to the envelope type, and the Envelope is built from that
			// type.
			myOwner.EnvelopeCOM.GetEnvelopeID(index, out envType);
			return new Envelope(myOwner, (EnvelopeType)envType);
		}

		// Add another Envelope to this track.
		protected override int BaseAdd(Envelope item) {
			// Each envelope type may appear only once on an owner; a duplicate throws before the
			// engine is called.
			if (HasEnvelope(item.Type))
				throw new System.ApplicationException(Vegas.LRZ("errEnvExists"));
			return item.AddSelf(myOwner);
		}

		// Remove Envelope from this track.
		protected override bool BaseRemove(Envelope item) {
			if (!myOwner.Equals(item.Owner))
				return false;
			return item.RemoveSelf();
		}

		/// <summary>
		/// Determines whether this track has an envelope of a given type.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the envelope is present, <c>false</c> if not present.
		/// </returns>
		/// <param name='type'>
		/// An <see cref="EnvelopeType"/> to search for.
		/// </param>
		public bool HasEnvelope(EnvelopeType type) {
			int index = -1;
			myOwner.EnvelopeCOM.GetIndex((int)type, out index);
			// A negative index from the engine means the type is not present.
			return (index >= 0);
		}

		/// <summary>
		/// Finds an envelope of the given <see cref="EnvelopeType"/>.
		/// </summary>
		/// <returns>
		/// <see cref="CalsaVel.Vegas.Envelope"/> object if found.  Null if
		/// the envelope was not found.
		/// </returns>
		/// <param name='type'>
		/// An <see cref="EnvelopeType"/> to search for.
		/// </param>
		public Envelope FindByType(EnvelopeType type) {
			int index = -1;
			myOwner.EnvelopeCOM.GetIndex((int)type, out index);
			if (index >= 0)
				return new Envelope(myOwner, type);
			return null;
		}
	}
}

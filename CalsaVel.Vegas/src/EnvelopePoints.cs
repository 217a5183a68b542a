using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// A collection of envelope points for <see cref="CalsaVel.Vegas.Envelope"/>.
	/// </summary>
	/// <remarks>
	/// A point collection provides an interface to query information about
	/// envelope points, as well as to insert and remove them.
	/// </remarks>
	/// <seealso cref="CalsaVel.Vegas.EnvelopePoint">EnvelopePoint</seealso>
	/// <seealso cref="CalsaVel.Vegas.Envelope">Envelope</seealso>
	public class EnvelopePoints : BaseList<EnvelopePoint>  {
		// The Envelope object where insert/removal will occur.
		IEnvelopeOwner myOwner;

		// The Envelope type where insert/removal will occur.
		EnvelopeType myEnvelopeType;

		// Internal Constructor.
		internal EnvelopePoints(IEnvelopeOwner owner, EnvelopeType type) {
			myOwner = owner;
			myEnvelopeType = type;
		}

		// Gets the number of elements in BaseList<EnvelopePoint>.
		// obtains from A/V engine
		protected override int GetCount() {
			int returnCount = 0;
			// The count always comes from the engine, so every query reflects the envelope's
			// current state.
			myOwner.EnvelopeCOM.GetPointCount((int)myEnvelopeType, out returnCount);

			return returnCount;
		}

		// Returns a new EnvelopePoint object with index index within the BaseList<EnvelopePoint>.
		protected override EnvelopePoint GetItem(int index) {
			// Items are made from the index, which serves as the point ID, so each access returns
			// a new wrapper that compares equal by ID.
			return new EnvelopePoint(myOwner, myEnvelopeType, index);
		}

		// Gets index from straight BaseIndex(item).
		protected override int BaseIndex(EnvelopePoint item) {
			// Points from another owner, and unadded points with a null owner, are reported as
			// absent with -1.
			if (!myOwner.Equals(item.Owner))
				return (-1);
			return item.Index;
		}

		// Gets index from straight BaseAdd(item).
		protected override int BaseAdd(EnvelopePoint item) {
			return item.AddSelf(myOwner, myEnvelopeType);
		}

		// Removes the point; returns whether it was removed.
		protected override bool BaseRemove(EnvelopePoint item) {
			if (!myOwner.Equals(item.Owner))
				return false;
			return item.RemoveSelf();
		}

		/// <summary>
		/// Removes all elements from the <see cref="CalsaVel.Vegas.EnvelopePoints"/>, except for 1.
		/// </summary>
		/// <remarks>
		/// Removes all elements from the <see cref="CalsaVel.Vegas.EnvelopePoints"/> except for Point 0.
		/// Point 0 always exists in an envelope.
		/// </remarks>
		/// <seealso cref="CalsaVel.Vegas.EnvelopePoint">EnvelopePoint</seealso>
		/// <seealso cref="CalsaVel.Vegas.EnvelopePoints">EnvelopePoints</seealso>
		public override void Clear() {
			int initialCount = this.Count;
			// Goes from the last index down to 1 so that removing a point does not shift the
			// indices still to be visited; index 0 is kept.
			for (int i = initialCount-1; i >= 1; --i)
				Remove(GetItem(i));
		}

		/// <summary>
		/// Searches for an <see cref="EnvelopePoint"/> at the x position provided, and returns it.
		/// </summary>
		/// <param name='x'>
		/// The x position to perform the search at.
		/// </param>
		/// <remarks>
		/// <p>
		/// This function is useful for finding existing points in an envelope at
		/// known positions.</p>
		/// </remarks>
		/// <returns>
		/// The <see cref="EnvelopePoint"/> at the given location, or null if the
		/// point was not found.
		/// </returns>
		public EnvelopePoint GetPointAtX(Timecode x) {
			if (null == x)
				return null;
			int id = EnvelopePoint.INVALID_POINT_ID;
			// The engine leaves id at INVALID_POINT_ID when no point sits exactly at x.
			myOwner.EnvelopeCOM.ContainsPoint((int)myEnvelopeType, x.Nanos, out id);
			if (id == EnvelopePoint.INVALID_POINT_ID)
				return null;
			return new EnvelopePoint(myOwner, myEnvelopeType, id);
		}
	}
}

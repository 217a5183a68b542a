using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// Represents an exception in which a required file supplied to File.Setup()
	/// was found to not be a video or audio media file.
	/// </summary>
	public class IneligableMediaException : ArgumentException {
		/// <summary>
		/// Common constructor for an IneligableMediaException.
		/// </summary>
		public IneligableMediaException() {
		}
	}
}

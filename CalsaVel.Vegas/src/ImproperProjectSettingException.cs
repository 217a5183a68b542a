using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// Represents an exception where a project setting is Improper or undefined.
	/// </summary>
	/// <remarks>
	/// <p>Thrown from methods where a property's setting is an error.</p>
	/// </remarks>
	public class ImproperProjectSettingException : ArgumentException {
		/// <summary>
		/// Common constructor for an ImproperProjectSettingException.
		/// </summary>
		public ImproperProjectSettingException() {
		}
	}
}

using System;

namespace CalsaVel.Vegas {
	// CAUTION: do not create members of complex object type!
	//			this object is passed by value across runtime
	//			DLL boundary.

	/// <summary>
	/// Represents the host application's license parameters.
	/// </summary>
	/// <remarks>
	/// Used when the host application exchanges information with <line code/>Vegas.License.
	/// </remarks>
	/// <seealso cref="CalsaVel.Vegas.Vegas.License">Vegas.License</seealso>
	[Serializable()]
	public class LicenseInfo {
		/// <summary>
		/// Host application's serial number
		/// </summary>
		/// <remarks>
		/// Such as: ABC.123-456789.012345
		/// </remarks>
		public string Serial = string.Empty;
		
		/// <summary>
		/// The number of hosts per serial.
		/// </summary>
		public uint MaxHostsPerSerial = 3;
		
		/// <summary>
		/// The number of unrestricted renderers per serial.
		/// </summary>
		public uint MaxUnrestrictedRenderers = 1;
	}
}

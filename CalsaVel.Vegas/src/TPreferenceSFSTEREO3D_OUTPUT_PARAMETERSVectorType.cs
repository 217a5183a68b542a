namespace CalsaVel.Vegas {
	/// <remarks>
	/// Refer to <a href="PreferencesSFStereo3DOutputParametersVectorType.mdsn">PreferencesSFStereo3DOutputParametersVectorType Enumeration</a> documentations for meaning of the constants.
	/// </remarks>
	public enum TPreferenceSFSTEREO3D_OUTPUT_PARAMETERSVectorType {
		/// <summary>
		/// Members carry explicit values 0 to 2 so that stored numbers still map to the same
		/// preference slot if the members are rearranged.
		/// </summary>
		TPT_asopStereo3DParameters_ExternalMonitor = 0,
		TPT_asopStereo3DParameters_ProjectDefault = 1,

		/// <summary>
		/// Settings for the Video Preview window.
		/// </summary>
		TPT_asopStereo3DParameters_VideoPreview = 2
	}
}

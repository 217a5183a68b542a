namespace CalsaVel.Vegas {
	/// <remarks>
	/// Refer to <a href="SFStereo3DOutputParameters.mdsn">SFStereo3DOutputParameters Interface</a> documentations for meaning of the constants.
	/// </remarks>
	public enum Stereo3DOutputMode {
		/// <summary>
		/// The explicit values fix each mode's number, so reordering or inserting members keeps
		/// existing values; new modes should take 15 or higher.
		/// </summary>
		Off = 0,
		SideBySideHalf = 1,
		SideBySideFull = 2,
		TopBottomHalf = 3,
		TopBottomFull = 4,
		AnaglyphicRedCyan = 5,
		AnaglyphicAmberBlue = 6,
		AnaglyphicGreenMagenta = 7,
		LineAlternate = 8,
		Checkerboard = 9,
		LeftOnly = 10,
		RightOnly = 11,
		Blend = 12,
		Difference = 13,
		LeftAndRight = 14,
		Anaglyph = AnaglyphicRedCyan,
		TopAndBottomHalf = TopBottomHalf,
		Render3D = 15
	}
}

namespace CalsaVel.Vegas {
	// Parameters held for adding a marker.
	internal class MarkerAddParams {
		/// <summary>
		/// Position and length both default to 0; the label and marker strings stay null unless
		/// they are set.
		/// </summary>
		internal long position = 0;
		internal long length = 0;
		internal string label;

		internal MarkerCommandType cmd;
		internal string param;
		internal string comment;
	}
}

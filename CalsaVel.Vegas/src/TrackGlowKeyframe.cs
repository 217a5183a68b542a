namespace CalsaVel.Vegas
{
	/// <summary>A keyframe of a glow.</summary>
  /// <remarks>Refer to memberlist BaseTrackMotionKeyframe for members derived from this class.</remarks>
	public class TrackGlowKeyframe : BaseTrackMotionKeyframe
	{
    /// <summary>
    /// Gets or Sets the blueriness of this glow keyframe.
    /// </summary>
    public double Blur
    {
      // These members repeat the shadow keyframe ones, so a change to one class should be made in
      // both.
      get { return GetBlur(); }
      set { SetBlur(value); }
    }

		/// <summary>
		/// Gets or sets the intensity of this glow keyframe.
		/// </summary>
    public double Intensity
		{
      get { return GetIntensity(); }
      set { SetIntensity(value); }
    }

		/// <summary>
		/// Gets or sets the color of this glow keyframe.
		/// </summary>
    public VideoColor Color
    {
      get { return GetColor(); }
      set { SetColor(value); }
    }

	}
}

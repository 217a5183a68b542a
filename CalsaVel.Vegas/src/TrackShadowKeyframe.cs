namespace CalsaVel.Vegas
{
	/// <summary>A keyframe of a shadow.</summary>
  /// <remarks>Refer to memberlist BaseTrackMotionKeyframe for members derived from this class.</remarks>
	public class TrackShadowKeyframe : BaseTrackMotionKeyframe
	{
    /// <summary>
    /// Gets or Sets the blueriness of this shadow keyframe.
    /// </summary>
    public double Blur
    {
      // Blur, intensity and color come from the shared base class, so shadow and glow keyframes
      // behave alike.
      get { return GetBlur(); }
      set { SetBlur(value); }
    }

		/// <summary>
		/// Gets or sets the intensity of this shadow keyframe.
		/// </summary>
    public double Intensity
		{
      get { return GetIntensity(); }
      set { SetIntensity(value); }
    }

		/// <summary>
		/// Gets or sets the color of this shadow keyframe.
		/// </summary>
    public VideoColor Color
    {
      get { return GetColor(); }
      set { SetColor(value); }
    }

	}
}

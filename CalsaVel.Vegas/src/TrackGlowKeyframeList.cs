namespace CalsaVel.Vegas
{
  /// <summary>A list of the keyframes of a glow of a %VideoTrack.</summary>
  /// <remarks>Refer to memberlist BaseTrackMotionKeyframeList for members derived from this class.</remarks>
	public class TrackGlowKeyframeList : BaseTrackMotionKeyframeList<TrackGlowKeyframe>
	{
	}
}

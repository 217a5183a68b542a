namespace CalsaVel.Vegas
{
	/// <summary>A list of the keyframes of a position and transformation of a %VideoTrack.</summary>
  /// <remarks>Refer to memberlist BaseTrackMotionKeyframeList for members derived from this class.</remarks>
	public class TrackMotionKeyframeList : BaseTrackMotionKeyframeList<TrackMotionKeyframe>
	{
	}
}

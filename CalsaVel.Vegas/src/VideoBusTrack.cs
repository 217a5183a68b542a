using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Media;

namespace CalsaVel.Vegas
{
  /// <summary>
  /// A video bus track in a project.
  /// </summary>
  public class VideoBusTrack : BusTrack
  {
    /// <summary>
    /// Constructs a new VideoBusTrack.
    /// </summary>
    internal VideoBusTrack(Project project) : base(project, VIDEO_BUS_TRACK_ID)
    {
    }

    // Equality
    /// <summary>
    /// Determines whether this video bus track corresponds to the same underlying object
    /// as the specified video bus track.
    /// </summary>
    public override bool Equals(Object obj)
    {
      // Equals and GetHashCode defer to BusTrack and sit alongside the typed operators.
      return base.Equals(obj);
    }

    /// <summary>
    /// Determines whether the the first specified video bus track corresponds to the same underlying object
    /// as the second specified video bus track.
    /// </summary>
    public static bool operator ==(VideoBusTrack a, VideoBusTrack b)
    {
      // The same null and identity rules as the BusTrack operators apply, typed to VideoBusTrack.
      if (((Object) a) == ((Object) b))
        return true;
      if (((Object) a) == null)
        return false;
      if (((Object) b) == null)
        return false;
      return a.MembersEqual(b);
    }

    /// <summary>
    /// Determines whether the the first specified video bus track corresponds to a different underlying object
    /// than the second specified video bus track.
    /// </summary>
    public static bool operator !=(VideoBusTrack a, VideoBusTrack b)
    {
      if (((Object) a) == ((Object) b))
        return false;
      if (((Object) a) == null)
        return true;
      if (((Object) b) == null)
        return true;
      return !a.MembersEqual(b);
    }

    /// <summary>
    /// Gets a hash code for this video bus track.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Gets the media type of this bus track.
    /// </summary>
    public override MediaType MediaType
    {
      get
      {
        return CalsaVel.Vegas.MediaType.Video;
      }
    }

    /// <summary>
    /// Determines whether this is an audio bus track.
    /// </summary>
    /// <returns></returns>
    public override bool IsAudio()
    {
      return false;
    }

    /// <summary>
    /// Determines whether this is a video bus track.
    /// </summary>
    /// <returns></returns>
    public override bool IsVideo()
    {
      return true;
    }

    /// <summary>
    /// Determines whether this is the master bus track.
    /// </summary>
    /// <returns></returns>
    public override bool IsMaster()
    {
      // The video bus reports itself as both video and master.
      return true;
    }

    /// <summary>
    /// Gets the unique index of this video bus track in its parent project.
    /// </summary>
    public override int Index
    {
      get
      {
        // Index is fixed at 0 whatever position the track holds in BusTracks.
        return 0;
      }
    }

    /// <summary>
    /// Gets the name of this bus track.
    /// </summary>
    public override string Name
    {
      get
      {
        // Name and Description are constant, and Description cannot be set.
        return "Video";
      }
    }

    /// <summary>
    /// Gets or sets the description of this video bus track.
    /// </summary>
    public override string Description
    {
      get
      {
        return "Video";
      }
      set
      {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// Passing the COM accessor as a delegate lets one getter and setter pair serve both fade
    /// colors, each addressed by myBusID.
    /// </summary>
    protected delegate void VideoColorGetter(int busID, out SFDIBPIXEL value);
    protected delegate void VideoColorSetter(int busID, SFDIBPIXEL value);
    protected VideoColor GetColor(VideoColorGetter getter)
    {
      SFDIBPIXEL value;
      getter(myBusID, out value);
      return new VideoColor(value);
    }
    protected void SetColor(VideoColorSetter setter, VideoColor value)
    {
      // A null color is rejected before anything is sent to COM.
      if (null == value)
        throw new ArgumentNullException();
      setter(myBusID, value.pxl);
    }

    /// <summary>
    /// Gets or sets the fade top color of this video track.
    /// </summary>
    public VideoColor TopFadeColor
    {
      // Each read builds a new VideoColor from the value COM currently holds.
      get { return GetColor(new VideoColorGetter(myCOM.GetBusTrackFadeTopColor)); }
      set { SetColor(new VideoColorSetter(myCOM.SetBusTrackFadeTopColor), value); }
    }

    /// <summary>
    /// Gets or sets the fade bottom color of this video track.
    /// </summary>
    public VideoColor BottomFadeColor
    {
      get { return GetColor(new VideoColorGetter(myCOM.GetBusTrackFadeBottomColor)); }
      set { SetColor(new VideoColorSetter(myCOM.SetBusTrackFadeBottomColor), value); }
    }

    public bool Bypass
    {
      get
      {
        bool res = false;
        // Bypass is not cached; every get and set goes to COM with the video bus ID.
        myCOM.GetBypass(myBusID, out res);
        return res;
      }
      set
      {
        myCOM.SetBypass(myBusID, value);
      }
    }

    internal override int AddSelf()
    {
      // A video bus can never be added, so adding through BusTracks throws.
      throw new System.NotSupportedException(Vegas.LRZ("errAddVideoBusTrack", null));
    }

    internal override bool RemoveSelf()
    {
      // Removal returns false rather than throwing, so BusTracks.Remove reports failure for the
      // video bus.
      return false;
    }

    /// <summary>
    /// Gets whether an envelope of the specified type may be added to this object.
    /// </summary>
    /// <remarks>
    /// A video bus track may have a FadeToColor, MotionBlurLength, VideoSuperSampling or Mute envelope.
    /// </remarks>
    public override bool CanAddEnvelope(EnvelopeType type)
    {
      // FadeToColor, MotionBlurLength and VideoSupersampling are allowed in addition to the base
      // Mute.
      return EnvelopeType.FadeToColor == type ||
        EnvelopeType.MotionBlurLength == type ||
        EnvelopeType.VideoSupersampling == type ||
        base.CanAddEnvelope(type);
    }
  }
}

namespace CalsaVel.Vegas
{
  /// <summary>
  /// Audio properties for an audio output stream.
  /// </summary>
  public class AudioProperties
  {
    /// <summary>
    /// Project to which these properties apply
    /// </summary>
    protected readonly Project myProject;
    internal AudioProperties(Project project)
    {
       myProject = project;
    }

    /// <summary>
    /// The project sample rate in Hz.
    /// For AudioStream, refers to the sample rate for this stream only; samples at other sample rates will be resampled to this rate.
    /// </summary>
    public virtual uint SampleRate
    {
      get
      {
        // The base type supports neither accessor. Only overrides such as the one in
        // ProjectAudioProperties can read or write the rate.
        throw new System.NotSupportedException();
      }
      set
      {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// The project bit depth.
    /// For AudioStream, refers to the bit depth for this stream only; samples at other bit depth will be resampled to this depth.
    /// </summary>
    public virtual uint BitDepth
    {
      get
      {
        // Like SampleRate, any use on the base type throws unless a subclass overrides it.
        throw new System.NotSupportedException();
      }
      set
      {
        throw new System.NotSupportedException();
      }
    }
  }
}

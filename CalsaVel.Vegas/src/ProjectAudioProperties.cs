namespace CalsaVel.Vegas
{
  /// <summary>
  /// Audio properties for a project.
  /// </summary>
  public class ProjectAudioProperties : AudioProperties
  {
    /// <summary>
    /// These are inclusive bounds for the cutoff setter: 20 and 240 are accepted, while 19 and 241
    /// throw.
    /// </summary>
    internal const uint LFELOWPASS_MIN_FREQ = 20;
    internal const uint LFELOWPASS_MAX_FREQ = 240;

    internal ProjectAudioProperties(Project project) : base(project)
    {
    }

    /// <summary>
    /// The project sample rate in Hz.
    /// </summary>
    public override uint SampleRate
    {
      get
      {
        uint sampleRate = 0, bitDepth = 0;
        myProject.GetCOM().GetMixerInfo(out sampleRate, out bitDepth);
        return sampleRate;
      }
      set
      {
         uint sampleRate = 0, bitDepth = 0;
         // SetMixerInfo writes rate and depth together. The current depth is read first and sent
         // back unchanged; without the read, the placeholder zero would replace it.
         myProject.GetCOM().GetMixerInfo(out sampleRate, out bitDepth);
         myProject.GetCOM().SetMixerInfo(value, bitDepth);
      }
    }

    /// <summary>
    /// The project bit depth.
    /// </summary>
    public override uint BitDepth
    {
       get
       {
          uint sampleRate = 0, bitDepth = 0;
          myProject.GetCOM().GetMixerInfo(out sampleRate, out bitDepth);
          return bitDepth;
       }
       set
       {
          uint sampleRate = 0, bitDepth = 0;
          // This mirrors SampleRate: the stored rate is read first so that only the depth changes.
          myProject.GetCOM().GetMixerInfo(out sampleRate, out bitDepth);
          myProject.GetCOM().SetMixerInfo(sampleRate, value);
       }
    }

    /// <summary>
    /// The project master bus audio channel mode.
    /// </summary>
    public AudioBusMode MasterBusMode
    {
      get
      {
        int mode = 0;
        myProject.GetCOM().GetMasterBusMode(out mode);
        // The cast is unchecked, so an int with no matching AudioBusMode member passes through as
        // an unnamed value.
        return (AudioBusMode)mode;
      }
      set
      {
        myProject.GetCOM().SetMasterBusMode((int) value);
      }
    }

    /// <summary>
    /// The audio resample mode settings for resampling audio that is added to the project.
    /// </summary>
    public AudioResampleQuality ResampleQuality
    {
      get
      {
        uint res;
        myProject.GetCOM().GetAudioResampleQuality(out res);
        return (AudioResampleQuality) res;
      }
      set
      {
        myProject.GetCOM().SetAudioResampleQuality((uint) value);
      }
    }

    /// <summary>
    /// Enables or disables the low-frequency lowpass filter for the project mixer as a whole.
    /// </summary>
    public bool LFELowpassFilterEnabled
    {
      get
      {
        bool enabled = false;
        myProject.GetCOM().GetLFELowpassEnable(out enabled);
        return enabled;
      }
      set
      {
        myProject.GetCOM().SetLFELowpassEnable(value);
      }
    }

    /// <summary>
    /// Sets the cutoff frequency of the low-frequency lowpass filter for the project mixer as a whole.
    /// </summary>
    public uint LFELowpassFilterCutoffFrequency
    {
      get
      {
        uint cutoff = 0;
        myProject.GetCOM().GetLFELowpassCutoff(out cutoff);
        return cutoff;
      }
      set
      {
        // Out-of-range values throw before anything reaches the project, leaving the stored cutoff
        // untouched.
        if((LFELOWPASS_MIN_FREQ > value) || (LFELOWPASS_MAX_FREQ < value))
        {
          throw new System.ArgumentOutOfRangeException();
        }
        else
        {
          myProject.GetCOM().SetLFELowpassCutoff(value);
        }
      }
    }

    /// <summary>
    /// Sets the filter quality of the low-frequency lowpass filter for the project mixer as a whole.
    /// </summary>
    public LowPassFilterQuality LFELowpassFilterQuality
    {
      get
      {
        uint quality = 0;
        myProject.GetCOM().GetLFELowpassQuality(out quality);
        return (LowPassFilterQuality) quality;
      }
      set
      {
        myProject.GetCOM().SetLFELowpassQuality((uint) value);
      }
    }

    /// <summary>
    /// The File folder where audio files recorded to tracks, other media 
    /// generated within this project (e.g. robotic narration), 
    /// or files saved from the render settings are stored
    /// </summary>
    public string RecordedFilesFolder
    {
      get
      {
        string path;
        myProject.GetCOM().GetRecordedFilesFolder(out path);
        return path;
      }
      set
      {
         Vegas.ValidateDirectoryString(value);
         myProject.GetCOM().SetRecordedFilesFolder(value);
      }
    }

    /// <summary>
    /// Sets the project audio properties to match the audio stream settings in the provided media file.
    /// </summary>
    /// <remarks>
    /// Assumes that all audio streams in the media have the same settings.
    /// </remarks>
    /// <returns>Whether project settings were changed.</returns>
    public bool MatchProjectSettingsWithMedia(Media media)
    {
      // The first audio stream becomes the reference that the others must match. If a later stream
      // differs, the exception comes after the earlier streams' settings were already applied, and
      // those changes stay.
      bool setProps = false;
      if (media.HasAudio())
      {
        AudioStream audio = null;
        foreach (MediaStream stream in media.Streams)
        {
          if (stream.MediaType == MediaType.Audio)
          {
            AudioStream current = stream as AudioStream;
            if (audio == null) audio = current;
            // On the first stream, audio and current are the same object, so this check and the
            // sample-rate one cannot throw.
            if (current.BitDepth != audio.BitDepth) throw new System.ApplicationException("media has audio streams with differing bit depth");
            if (current.BitDepth != this.BitDepth)
            {
              this.BitDepth = current.BitDepth;
              setProps = true;
            }
            if (current.SampleRate != audio.SampleRate) throw new System.ApplicationException("media has audio streams with differing sample rate");
            if (current.SampleRate != this.SampleRate)
            {
              this.SampleRate = current.SampleRate;
              setProps = true;
            }
            // Only exactly 6 channels forces Surround. Any other count keeps the current mode, so
            // a stereo file never switches a surround project back.
            AudioBusMode busmode = (current.Channels == 6)
                                 ? AudioBusMode.Surround
                                 : this.MasterBusMode;
            if (busmode != this.MasterBusMode)
            {
              this.MasterBusMode = busmode;
              setProps = true;
            }
          }
        }
      }
      // This is false when the media has no audio or the project already matched every stream.
      return setProps;
    }
  }
}

/*
 * Wraps an audio FX bus, either an existing one by bus ID or a new one built around an audio
 * plug-in whose class ID is exposed through AddFXClassID. Per-mix render enable and render order
 * are not supported and throw, and the effect list is created lazily with the FxBus effects type
 * once the track is valid.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Media;

namespace CalsaVel.Vegas
{
  /// <summary>
  /// A busTrack capable of having an effect plugged in
  /// </summary>
  public class AudioFXBusTrack : AudioBusTrack
  {
    protected PlugInNode addPlugInNode;
    internal AudioFXBusTrack(Project project, int id) : base(project, id)
    {
    }

    public AudioFXBusTrack(Project project, PlugInNode plugin) : base(project)
    {
      // A plug-in that is not audio is rejected before it is stored.
      if (! plugin.IsAudio)
        throw new System.ArgumentException();
      addPlugInNode = plugin;
    }

    public AudioFXBusTrack(PlugInNode plugin) : this(Project.ActiveProject, plugin)
    {
    }
    
    protected override BusType BusType
    {
      get
      {
        return CalsaVel.Vegas.BusType.FXBus;
      }
    }

    protected override Guid AddFXClassID
    {
      get
      {
        return addPlugInNode.ClassID;
      }
    }

    /// <summary>
    /// Per-mix render settings are not available on an FX bus, so the getter and the setter both
    /// throw.
    /// </summary>
    protected override bool GetRenderEnabled(int mix)
    {
      throw new System.NotSupportedException();
    }

    protected override void SetRenderEnabled(int mix, bool value)
    {
      throw new System.NotSupportedException();
    }

    protected override int GetRenderOrder(int mix)
    {
      throw new System.NotSupportedException();
    }

    protected virtual void SetRenderOrder(int mix, bool value)
    {
      throw new System.NotSupportedException();
    }

    /// <summary>
    /// Gets the list of effects on this bus track.
    /// </summary>
    public override Effects Effects
    {
      get
      {
        // Validate runs before the cache check, so an invalid track throws on every access, even
        // after the list has been created.
        Validate();
        if (myEffects == null)
        {
          myEffects = new Effects(this, BusTrackEffectsType.FxBus);
        }
        return myEffects;
      }
    }
  }
}

using System;
using System.Collections.Generic;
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
  /// A bus track in an audio or video project.
  /// </summary>
  public abstract class BusTrack : IEffectOwner, IEnvelopeOwner
  {
    /// <summary>
    /// The type of the object returned by implementations of
    /// <see cref="Project.CreateFullBusTrackProxy"/> and 
    /// <see cref="Project.CreateShallowBusTrackProxy"/>.
    /// </summary>
    protected static IBusTrackCOM TheBusTrackCOM = null;
    /// <summary>
    /// These are sentinel IDs: -1 means the track is not yet bound to a bus, 0 is the master audio
    /// bus and -2 is the video bus.
    /// </summary>
    internal const int INVALID_BUS_TRACK_ID = -1;
    internal const int MASTER_AUDIO_BUS_TRACK_ID = 0;
    internal const int VIDEO_BUS_TRACK_ID = -2;

    /// <summary>
    /// Project to which this busTrack belongs.
    /// </summary>
    protected Project myProject;
    /// <summary>
    /// Corresponding COM object.
    /// </summary>
    protected IBusTrackCOM myCOM;
    /// <summary>
    /// Corresponding envelope COM object.
    /// </summary>
    protected IEnvelopeCOM myEnvelopeCOM;
    /// <summary>
    /// List of envelopes in this busTrack.
    /// </summary>
    protected Envelopes myEnvelopes;
    /// <summary>
    /// List of effects on this busTrack.
    /// </summary>
    protected Effects myEffects;
    /// <summary>
    /// Corresponding effects COM object.
    /// </summary>
    protected IEffectCOM myEffectCOM;

    /// <summary>
    /// Determines whether this is an audio bus track.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsAudio();
    /// <summary>
    /// Determines whether this is a video bus track.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsVideo();
    /// <summary>
    /// Determines whether this is the master bus track.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsMaster();
    /// <summary>
    /// The index of this bus track in its project.
    /// </summary>
    public abstract int Index { get; }
    
    /// <summary>
    /// BusTracks routes its add and remove calls through these, so each subclass decides whether it
    /// can be added or removed.
    /// </summary>
    internal abstract int AddSelf();
    internal abstract bool RemoveSelf();

    /// <summary>
    /// ID of this busTrack, invalid by default.
    /// </summary>
    protected int myBusID = INVALID_BUS_TRACK_ID;

    /// <summary>
    /// Constructs a new bus track in the specified project.
    /// </summary>
    protected BusTrack(Project project)
    {
      myProject = project;
      // The COM object is created here for every track. On this path myBusID stays at -1, so the
      // track fails Validate and compares equal to no other track.
      project.GetCOM().CreateBusTrackCOM(out myCOM);
    }

    /// <summary>
    /// Constructs a new bus track with the specified bus ID.
    /// </summary>
    /// <param name="project"></param>
    /// <param name="busID"></param>
    protected BusTrack(Project project, int busID) : this(project)
    {
      // The chained constructor runs first, so the COM object exists before the ID is assigned.
      myBusID = busID;
    }

    // Equality
    /// <summary>
    /// Determines whether members of this bus track equal those of the specified bus track.
    /// </summary>
    protected bool MembersEqual(BusTrack that)
    {
      // Two invalid tracks are never equal even though both hold -1. Only reference identity can
      // make an invalid track equal.
      return
        that.myBusID == myBusID &&
        INVALID_BUS_TRACK_ID != myBusID;
    }

    /// <summary>
    /// Determines whether this bus track corresponds to the same underlying object
    /// as the specified bus track.
    /// </summary>
    public override bool Equals(object that)
    {
      if (that is BusTrack)
      {
        // The reference check comes first, so an invalid track still equals itself.
        if ((object) this == that)
          return true;

        return MembersEqual((BusTrack) that);
      }
      return false;
    }

    /// <summary>
    /// Determines whether the the first specified bus track corresponds to the same underlying object
    /// as the second specified bus track.
    /// </summary>
    public static bool operator==(BusTrack a, BusTrack b)
    {
      // The object casts keep these comparisons from recursing into this operator.
      if ((object) a == (object) b) return true;
      if ((object) a == null || (object) b == null)
        return false;
      return a.MembersEqual(b);
    }

    /// <summary>
    /// Determines whether the the first specified bus track corresponds to a different underlying object
    /// than the second specified bus track.
    /// </summary>
    public static bool operator!=(BusTrack a, BusTrack b)
    {
      if ((object) a == (object) b) return false;
      if ((object) a == null || (object) b == null)
        return true;
      return ! a.MembersEqual(b);
    }

    /// <summary>
    /// Gets a hash code for this bus track.
    /// </summary>
    public override int GetHashCode()
    {
      // The hash uses the ID alone, matching MembersEqual: wrappers of one bus hash alike, and all
      // invalid tracks share one hash.
      return myBusID.GetHashCode();
    }

    // Validity
    /// <summary>
    /// Gets whether this is a valid bus track.
    /// </summary>
    /// <remarks>
    /// Some operations are invalid for a bus track that is not valid.
    /// For example, operations that require information about the underlying 
    /// object cannot be performed on a track that is not valid.
    /// </remarks>
    public bool IsValid()
    {
      return INVALID_BUS_TRACK_ID != myBusID;
    }

    /// <summary>
    /// Verifies that this bustrack is valid. 
    /// If it is not a valid bustrack, an exception is raised.
    /// </summary>
    protected void Validate()
    {
      if (false == IsValid())
      {
        throw new System.ApplicationException(Vegas.LRZ("errInvalidBusTrack", null));
      }
    }

    /// <summary>
    /// Gets the media type of this bus track.
    /// </summary>
    public virtual MediaType MediaType 
    { 
      get
      {
        return CalsaVel.Vegas.MediaType.Unknown;
      }
    }

    // Properties
    /// <summary>
    /// Gets the ID of this bus track.
    /// </summary>
    internal int ID
    {
      get { return myBusID; }
    }

    /// <summary>
    /// The name of this bus track.
    /// </summary>
    public virtual string Name
    {
      get
      {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// The description of this bus track.
    /// </summary>
    public virtual string Description
    {
      get
      {
        throw new System.NotSupportedException();
      }
      set
      {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// Gets the COM object for this bus track's envelopes.
    /// </summary>
    public IEnvelopeCOM EnvelopeCOM
    {
      get
      {
        // The envelope COM is fetched once and cached. Validate runs only on that first fetch.
        if (null == myEnvelopeCOM)
        {
          Validate();
          myCOM.GetEnvelopeCOM(myBusID, out myEnvelopeCOM);
        }
        return myEnvelopeCOM;
      }
    }

    /// <summary>
    /// Gets whether an envelope of the specified type may be added to this object.
    /// </summary>
    public virtual bool CanAddEnvelope(EnvelopeType type)
    {
      // On the base type, Mute is the only envelope that may be added. Subclasses widen this list.
      return EnvelopeType.Mute == type;
    }

    /// <summary>
    /// Determines whether an envelope of the specified type is immutable.
    /// </summary>
    public virtual bool IsImmutableEnvelope(EnvelopeType type)
    {
      return false;
    }

    /// <summary>
    /// Gets the project to which this object belongs.
    /// </summary>
    public Project Project
    {
      get { return myProject; }
    }

    /// <summary>
    /// Gets the list of envelopes on this object.
    /// </summary>
    public Envelopes Envelopes
    {
      get
      {
        // The Envelopes list is built lazily, and validity is checked only when it is first built.
        if (null == myEnvelopes)
        {
          Validate();
          myEnvelopes = new Envelopes(this);
        }

        return myEnvelopes;
      }
    }

    /// <summary>
    /// Gets the list of effects on this object.
    /// </summary>
    public virtual Effects Effects
    {
      get
      {
        // Unlike Envelopes, this validates on every access, even when the list is already cached.
        Validate();
        if (myEffects == null)
        {
          myEffects = new Effects(this);
        }
        return myEffects;
      }
    }

    /// <summary>
    /// Gets the COM object for this effect object.
    /// </summary>
    public IEffectCOM EffectCOM
    {
      get
      {
        // This is fetched lazily with the current ID. Unlike EnvelopeCOM, no Validate call
        // precedes it.
        if (null == myEffectCOM)
        {
          myCOM.GetEffectCOM(myBusID, out myEffectCOM);
        }
        return myEffectCOM;
      }
    }
  }
}

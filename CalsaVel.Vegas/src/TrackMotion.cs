using System;

namespace CalsaVel.Vegas
{
	/// <summary>A motion of a %VideoTrack.</summary>
	public class TrackMotion
	{
		#region Private members

		protected readonly VideoTrack myOwner;
		protected readonly UInt32 myTrackID;
		protected readonly bool myIsParentMode;

		protected readonly TrackMotionScaleFactors myFactors;

		protected TrackMotionKeyframeList myMotionKeyframes;
		protected TrackShadowKeyframeList myShadowKeyframes;
		protected TrackGlowKeyframeList myGlowKeyframes;

		#endregion


		#region Private ctor

		/// <summary>
		/// Parent mode switches every motion, shadow and glow call to the parent variants of the
		/// motion type.
		/// </summary>
		internal TrackMotion(VideoTrack owner, bool isParentMode)
		{
			myOwner = owner;
			myTrackID = owner.TrackID;
			myIsParentMode = isParentMode;
			// The track motion is initialized before the scale factors are built, so it exists
			// before any keyframe call.
			myOwner.GetCOM().TrackMotionInitialize(myTrackID, MotionType);
			myFactors = new TrackMotionScaleFactors(myOwner.Project);
			// Reset replaces the identity factors with project-based ones, so values read here are
			// in pixels and degrees.
			myFactors.Reset();
		}

		#endregion

		internal bool IsValid()
		{
			return myOwner.IsValid();
		}

		/// <summary>
		/// Gets the scale factors.
		/// </summary>
		public TrackMotionScaleFactors ScaleFactors
		{
			get {return myFactors;}
		}

		/// <summary>
		/// Every COM call in this class goes through MotionType, ShadowType or GlowType, so the
		/// parent flag reaches all of them.
		/// </summary>
		protected TrackMotionType MotionType
		{
			get
			{					
				if (myIsParentMode)
					return TrackMotionType.ParentMotion;
				else
					return TrackMotionType.Motion;
			}
		}

		protected TrackMotionType ShadowType
		{
			get
			{					
				if (myIsParentMode)
					return TrackMotionType.ParentShadow;
				else
					return TrackMotionType.Shadow;
			}
		}

		protected TrackMotionType GlowType
		{
			get
			{					
				if (myIsParentMode)
					return TrackMotionType.ParentGlow;
				else
					return TrackMotionType.Glow;
			}
		}

		protected bool HasDataBase(TrackMotionType type)
		{
			bool retVal;
			myOwner.GetCOM().TrackMotionHasData(myTrackID, type, out retVal);
			return retVal;
		}

		/// <summary>
		/// Gets whether motion data exists.
		/// </summary>
		public bool HasMotionData
		{
			get {return HasDataBase(MotionType);}
		}

		/// <summary>
		/// Gets the position and transformation keyframes.
		/// </summary>
		public TrackMotionKeyframeList MotionKeyframes
		{
		  get
		  {
		    // The list is built on first read and reused after, so all reads share the same
		    // factors object.
		    if (myMotionKeyframes == null)
		    {
		      myMotionKeyframes = new TrackMotionKeyframeList();
		      myMotionKeyframes.Initialize(myOwner, MotionType, myFactors);
		    }
		    return myMotionKeyframes;
		  }
		}


		/// <summary>
		/// Inserts a motion keyframe.
		/// </summary>
		/// <param name="position">The position of the keyframe od the media stream in time coordinates.</param>
		/// <returns>The created keyframe.</returns>
		public TrackMotionKeyframe InsertMotionKeyframe(Timecode position)
		{
      // Negative times are rejected before the COM call, so no keyframe is ever added before the
      // media start.
      if (position.Nanos < 0)
        throw new System.ArgumentOutOfRangeException();

      UInt32 id = 0;
      myOwner.GetCOM().AddTrackMotionKeyframe(myTrackID, MotionType, position.Nanos, out id);
      TrackMotionKeyframe k = new TrackMotionKeyframe();
      // The keyframe shares this motion's factors, so later changes to ScaleFactors affect its
      // values too.
      k.Initialize(myOwner, MotionType, id, myFactors);
		  return k;
		}

		/// <summary>
		/// Sets the Enabled value of a motion data object.
		/// </summary>
		/// <param name="type">Which object is affected.</param>
		/// <param name="value">The new value.</param>
		protected void SetTrackMotionEnabled(TrackMotionType type, bool value)
		{
			int result = myOwner.GetCOM().SetTrackMotionEnabled(myTrackID, type, value);
			// These two HRESULTs are mapped to localized messages, while any other failure becomes
			// the standard exception for its code.
			if (unchecked((int)0x80070005) == result)
        		throw new System.ApplicationException(Vegas.LRZ("errTrackMotionIn3DMode", null));
			else if (unchecked((int)0x80070057) == result)
                throw new System.ApplicationException(Vegas.LRZ("errNotCompositeParent", null));
			else if(MS.Failed(result))
				System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(result);	    
		}

		/// <summary>
		/// Gets whether shadow data exists.
		/// </summary>
		public bool HasShadowData
		{
			get {return HasDataBase(ShadowType);}
		}


		/// <summary>
		/// Sets or retrieves whether shadows are enabled.
		/// </summary>
		public bool ShadowEnabled
		{
		  get
		  {
        		bool retVal;
        		myOwner.GetCOM().GetTrackMotionEnabled(myTrackID, ShadowType, out retVal);
		    return retVal;
		  }
		  // Enabling can fail in 3D mode or on a track that is not a composite parent;
		  // SetTrackMotionEnabled throws then.
		  set { SetTrackMotionEnabled(ShadowType, value);}
		}

		/// <summary>
		/// Gets the shadow keyframes.
		/// </summary>
		public TrackShadowKeyframeList ShadowKeyframes
		{
		  get
		  {
		    if (myShadowKeyframes == null)
		    {
		      myShadowKeyframes = new TrackShadowKeyframeList();
		      myShadowKeyframes.Initialize(myOwner, ShadowType, myFactors);
		    }
		    return myShadowKeyframes;
		  }
		}


		/// <summary>
		/// Inserts a shadow keyframe.
		/// </summary>
		/// <param name="position">The position of the keyframe od the media stream in time coordinates.</param>
		/// <returns>The created keyframe.</returns>
		public TrackShadowKeyframe InsertShadowKeyframe(Timecode position)
		{
      if (position.Nanos < 0)
        throw new System.ArgumentOutOfRangeException();

      UInt32 id = 0;
      myOwner.GetCOM().AddTrackMotionKeyframe(myTrackID, ShadowType, position.Nanos, out id);
      TrackShadowKeyframe k = new TrackShadowKeyframe();
      k.Initialize(myOwner, ShadowType, id, myFactors);
      return k;
		}


		/// <summary>
		/// Gets whether glow data exists.
		/// </summary>
		public bool HasGlowData
		{
			get {return HasDataBase(GlowType);}
		}

		/// <summary>
		/// Sets or retrieves whether glow is enabled.
		/// </summary>
		public bool GlowEnabled
		{
		  get
		  {
        		bool retVal;
        		myOwner.GetCOM().GetTrackMotionEnabled(myTrackID, GlowType, out retVal);
        		return retVal;
		  }
		  set { SetTrackMotionEnabled(GlowType, value);}
		}


		/// <summary>
		/// Gets the glow keyframes.
		/// </summary>
		public TrackGlowKeyframeList GlowKeyframes
		{
		  get
		  {
		    if (myGlowKeyframes == null)
		    {
		      myGlowKeyframes = new TrackGlowKeyframeList();
		      myGlowKeyframes.Initialize(myOwner, GlowType, myFactors);
		    }
		    return myGlowKeyframes;
		  }
		}

		/// <summary>
		/// Inserts a glow keyframe.
		/// </summary>
		/// <param name="position">The position of the keyframe od the media stream in time coordinates.</param>
		/// <returns>The created keyframe.</returns>
		public TrackGlowKeyframe InsertGlowKeyframe(Timecode position)
		{
	    if (position.Nanos < 0)
	        throw new System.ArgumentOutOfRangeException();

	    UInt32 id = 0;
	    myOwner.GetCOM().AddTrackMotionKeyframe(myTrackID, GlowType, position.Nanos, out id);
	    TrackGlowKeyframe k = new TrackGlowKeyframe();
	    k.Initialize(myOwner, GlowType, id, myFactors);
        return k;
		}


        /// <summary>
        /// Gets or sets the camera lens separation.
        /// </summary>
         public double LensSeparation
        {
            get {
                double retVal;
                // The 3D camera settings always use MotionType, never the shadow or glow type.
                myOwner.GetCOM().GetTrackMotion3DCameraLensSeparation(myTrackID, MotionType, out retVal);
                return retVal;
            }
            set	{
                    myOwner.GetCOM().SetTrackMotion3DCameraLensSeparation(myTrackID, MotionType, value);
            }
        }


        /// <summary>
        /// Gets or sets the camera depth adjust.
        /// </summary>
        public double DepthAdjust
        {
            get
            {
                double retVal;
                myOwner.GetCOM().GetTrackMotion3DCameraDepthAdjust(myTrackID, MotionType, out retVal);
                return retVal;
            }
            set {
                myOwner.GetCOM().SetTrackMotion3DCameraDepthAdjust(myTrackID, MotionType, value);
            }
        }
        
	}
}

namespace CalsaVel.Vegas
{
	/// <summary>A keyframe of a motion.</summary>
  /// <remarks>
  /// Refer to memberlist BaseTrackMotionKeyframe for members derived from this class.
  /// </remarks>
	public class TrackMotionKeyframe : BaseTrackMotionKeyframe
	{
		/// <summary>
		/// Gets the Z-position of this keyframe.
		/// </summary>
		public double PositionZ
		{
		  // Z position and Z rotation offset share factor Z, half the project height after Reset.
		  get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionPosZ, myFactors.Z); }
		  set { SetBoxValue(myOwner.GetCOM().SetTrackMotionPosZ, myFactors.Z, value); }

		}


		/// <summary>
		/// Gets the depth scaling factor of this keyframe.
		/// </summary>
		public double Depth
		{
		  // Depth uses factor D, the full project height after Reset, so 1080 lines gives a factor
		  // of 1080.
		  get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionSclZ, myFactors.D); }
		  set { SetBoxValue(myOwner.GetCOM().SetTrackMotionSclZ, myFactors.D, value); }
		}
		

		/// <summary>
		/// Gets the X-rotation of this keyframe.
		/// </summary>
		public double RotationX
		{
		  // All rotation and orientation angles use factor A, which Reset sets to 180/π to give
		  // degrees.
		  get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionRotX, myFactors.A); }
		  set { SetBoxValue(myOwner.GetCOM().SetTrackMotionRotX, myFactors.A, value); }
		}



		/// <summary>
		/// Gets the Y-rotation of this keyframe.
		/// </summary>
		public double RotationY
		{
		  get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionRotY, myFactors.A); }
		  set { SetBoxValue(myOwner.GetCOM().SetTrackMotionRotY, myFactors.A, value); }
		}


		/// <summary>
		/// Gets the Z-offset of the rotation center of this keyframe.
		/// </summary>
		public double RotationOffsetZ
		{
		  get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionOrgZ, myFactors.Z); }
		  set { SetBoxValue(myOwner.GetCOM().SetTrackMotionOrgZ, myFactors.Z, value); }
		}

		/// <summary>
		/// Gets the X-orientation of this keyframe.
		/// </summary>
		public double OrientationX
		{
			get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionOriX, myFactors.A); }
			set { SetBoxValue(myOwner.GetCOM().SetTrackMotionOriX, myFactors.A, value); }
		}

		/// <summary>
		/// Gets the Y-orientation of this keyframe.
		/// </summary>
		public double OrientationY
		{
			get { return GetBoxValue(myOwner.GetCOM().GetTrackMotionOriY, myFactors.A); }
			set { SetBoxValue(myOwner.GetCOM().SetTrackMotionOriY, myFactors.A, value); }
		}

	}
}

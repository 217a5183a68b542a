using System;

namespace CalsaVel.Vegas
{
	/// <summary>A list of scale factors.</summary>
	public class TrackMotionScaleFactors
	{
		private readonly Project myProject;

		///<summary>The default horizontal pan scale factor.</summary>
		public double X = 1;
		///<summary>The default vertical pan scale factor.</summary>
		public double Y = 1;

        ///<summary>The default z pan scale factor.</summary>
		public double Z = 1;

		///<summary>The default horizontal scale scale factor.</summary>
		public double W = 1;
		///<summary>The default vertical scale scale factor.</summary>
		public double H = 1;

        ///<summary>The default depth scale scale factor.</summary>
		public double D = 1;

		///<summary>The default rotation scale factor.</summary>
		public double A = 1;

		///<summary>The default blur scale factor.</summary>
		public double P = 1;

		/// <summary>
		/// Constructor used to initialize the scale factors for a project.
		/// </summary>
		public TrackMotionScaleFactors(Project project)
		{
			myProject = project;
		}

		/// <summary>
		/// Constructor used to initialize project variables.
		/// </summary>
		public TrackMotionScaleFactors() : this(Project.ActiveProject)
		{
		}

		/// <summary>
		/// Resets the scale factors to 'zoom out all the way' settings.
		/// </summary>
		public void Reset()
		{
			int height = myProject.GetCOM().ProjectVideoHeight;
			double pixelAspect = myProject.GetCOM().ProjectVideoPixelAspect;

			// Horizontal factors divide by the pixel aspect; for height 480 and aspect 0.9, X is
			// 266.7 and W is 533.3.
			X = height / pixelAspect / 2; 
			// Pan factors are half the extent, so 1080 lines gives Y and Z of 540, and H and D of
			// 1080.
			Y = height / 2.0;
			Z = height / 2.0;

			W = height / pixelAspect; 
			H = height;
			D = height;

			A = 180 / Math.PI;
			// Blur factor 100 turns a fraction into a percentage.
			P = 100;
		}

		/// <summary>
		/// Clears the scale factors to an identity value of 1.
		/// </summary>
		public void Clear()
		{
			// Clear sets every factor to 1, so keyframe values pass through in the raw units of
			// the COM calls.
			X = 1;
			Y = 1;
			Z = 1;

			W = 1;
			H = 1;
			D = 1;

			A = 1;
			P = 1;
		}

	}
}

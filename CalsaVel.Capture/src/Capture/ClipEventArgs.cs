/*
 * Carries a single Clip as the payload of a clip-related event.
 */
using System;

namespace CalsaVel.Capture
{
	public class ClipEventArgs : EventArgs
	{
		public Clip Clip;
		
		public ClipEventArgs(Clip clip)
		{
			Clip = clip;
		}
	}
}

/*
 * Presents the events of one track as a list, reading the count and event ids through a track COM
 * object that the project creates afresh on each call. Index lookups and removals first check that
 * the event belongs to this track, and additions pass on the track id and media type this list was
 * built with.
 */
using System;

namespace CalsaVel.Vegas
{
	/// <summary>A list of events in a track.</summary>
	public class TrackEvents : BaseList<TrackEvent>
	{
		private readonly Project myProject;
		private readonly UInt32 myTrackID;
		private readonly MediaType myMediaType;

		internal TrackEvents(Project project, UInt32 trackID, MediaType mediaType)
		{
			myProject = project;
			myTrackID = trackID;
			myMediaType = mediaType;
		}


		/// @inheritdoc
		protected override int GetCount()
		{
			int count = 0;
			ITrackCOM trackCom = null;
			myProject.GetCOM().CreateTrackCOM( out trackCom );
			trackCom.GetEventCount(myTrackID, out count);
			return count;
		}

		/// @inheritdoc
		protected override TrackEvent GetItem(int index)
		{
			Int64 id = 0;
			ITrackCOM trackCom = null;
			myProject.GetCOM().CreateTrackCOM( out trackCom );
			trackCom.GetEventID(myTrackID, index, out id);
			return TrackEvent.CreateInstance(myProject, myTrackID, id, myMediaType);
		}

		/// @inheritdoc
		protected override int BaseIndex(TrackEvent item)
		{
			// An event owned by another track reports -1 here, since its own Index would point
			// into that other track's list.
			if(!item.IsOwner(myTrackID))
				return -1;
			else
				return item.Index;
		}

		/// @inheritdoc
		protected override int BaseAdd(TrackEvent item)
		{
			return item.AddSelf(myTrackID, myMediaType);
		}

		/// @inheritdoc
		protected override bool BaseRemove(TrackEvent item)
		{
			if (!item.IsOwner(myTrackID))
				return false;
			else
				return item.RemoveSelf();
		}

	}
}

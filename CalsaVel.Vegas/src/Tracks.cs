/*
 * Presents a project's tracks as a list read through the project's COM object. The COM object
 * returns each track's id together with its integer media type, so Track.CreateInstance can build
 * the matching wrapper, and Duplicate does the same for a copied track.
 */
using System;

namespace CalsaVel.Vegas
{
	/// <summary>A list of tracks.</summary>
	public class Tracks : BaseList<Track>
	{
		private readonly Project myProject;

		internal Tracks(Project project)
		{
			myProject = project;
		}

		/// @inheritdoc
		protected override int GetCount()
		{
			int result = 0;
			myProject.GetCOM().GetTrackCount(out result);
			return result;
		}

		/// @inheritdoc
		protected override Track GetItem(int index)
		{
		  UInt32 id;
		  int mediaType;
			myProject.GetCOM().GetTrackID(index, out id, out mediaType);
      return Track.CreateInstance(myProject, (MediaType) mediaType, id);
		}

		/// @inheritdoc
		protected override int BaseIndex(Track item)
		{
			return item.Index;
		}

		/// @inheritdoc
		protected override int BaseAdd(Track item)
		{
			return item.AddSelf();
		}

		/// @inheritdoc
		protected override bool BaseRemove(Track item)
		{
			return item.RemoveSelf();
		}

		internal Track Duplicate(Track item, int index)
		{
			uint trackID = 0;
			int mediaType = 0;

			// The source track is passed to the COM call only by its TrackID. The copy's new id
			// and media type come back from that call and are used to build its wrapper.
			myProject.GetCOM().DuplicateTrack(item.TrackID, index, out trackID, out mediaType);
			return CalsaVel.Vegas.Track.CreateInstance(myProject, (MediaType)mediaType, trackID);
		}
	}
}

/*
 * Lists a project's track groups, asking the project's COM object for the count and each group's
 * id on every access.
 */
using System;

namespace CalsaVel.Vegas
{
	/// <summary>A list of track groups.</summary>
	public class TrackGroups : BaseList<TrackGroup>
	{
		private readonly Project myProject;

		internal TrackGroups(Project project)
		{
			myProject = project;
		}

		/// @inheritdoc
		protected override int GetCount()
		{
			int result = 0;
			myProject.GetCOM().GetTrackGroupsCount(out result);
			return result;
		}

		/// @inheritdoc
		protected override void CheckItemRange(int index)
		{
			// Only negative indexes are rejected here, and the upper bound is not checked against
			// the count. GetItem throws instead when the lookup yields id 0.
			if (0 > index)
			{
				throw new System.ArgumentOutOfRangeException();
			}
		}

		/// @inheritdoc
		protected override TrackGroup GetItem(int index)
		{
			uint id = 0;
			myProject.GetCOM().GetTrackGroupID(index, out id);
			if (id == 0)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			return new TrackGroup(myProject, id);
		}
	}
}

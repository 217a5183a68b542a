/*
 * Presents a project's event groups as a list backed by the project's COM object, which is asked
 * for the count and each group's id on every access; adding and removing are handed to the group
 * itself.
 */
namespace CalsaVel.Vegas
{
	/// <summary>A list of event groups.</summary>
	public class TrackEventGroups : BaseList<TrackEventGroup>
	{
		private readonly Project myProject;

		internal TrackEventGroups(Project project)
		{
			myProject = project;
		}

		/// @inheritdoc
		protected override int GetCount()
		{
			int result = 0;
			myProject.GetCOM().GetEventGroupCount(out result);
			return result;
		}

		/// @inheritdoc
		protected override TrackEventGroup GetItem(int index)
		{
			uint id = 0;
			myProject.GetCOM().GetEventGroupID(index, out id);
			// Each read builds a new wrapper from the id, so reading one index twice gives two
			// distinct objects.
			return new TrackEventGroup(myProject, id);
		}

		/// @inheritdoc
		protected override int BaseAdd(TrackEventGroup item)
		{
			return item.AddSelf();
		}

		/// @inheritdoc
		protected override bool BaseRemove(TrackEventGroup item)
		{
			return item.RemoveSelf();
		}

	}
}

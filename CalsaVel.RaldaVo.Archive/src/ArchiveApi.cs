/*
 * Declares what an archive kind provides: two methods taking ArchiveChoices, inclusion flags, a
 * project file extension and title, and Invoke, which runs with a logger and a progress display.
 */
using CalsaVel.Vegas;
using System.Windows;


namespace CalsaVel.RaldaVo.Archive
{
	public interface IArchiveType
	{
		void InitialConform(ArchiveChoices choices);
		void Conform(ArchiveChoices choices);
		bool CanIncludeMedia { get; }
		bool CanIncludeProxy { get; }
		bool CanIncludeNested { get; }
		string ProjectFileExtension { get; }
		string LocalizedTitle { get; }
		void Invoke(ArchiveChoices choices, ArchiveLogger logger, IProgressDisplay progressDisplay);
	}

	public interface IArchiveTypeHelpProvider
	{
		uint HelpID { get; }
	}

}

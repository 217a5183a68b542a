/*
 * Archive type that accepts media, proxies and nested projects, forces the project file extension
 * to .veg, and runs the archive as six stages in a fixed order.
 */
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	class VegasArchiveType : IArchiveType, IArchiveTypeHelpProvider
	{
		const uint IDH_IDD_EXPORT_VEGASARCHIVE = 0x15FE1;
		private readonly Vegas.Vegas myVegas;

		internal VegasArchiveType(Vegas.Vegas vegas)
		{
			myVegas = vegas;
		}

		public uint HelpID
		{
			get { return IDH_IDD_EXPORT_VEGASARCHIVE; }
		}

		public void InitialConform(ArchiveChoices choices)
		{
			Conform(choices);
		}

		/// <summary>
		/// ChangeExtension replaces any extension or appends one, so "show.zip" becomes "show.veg";
		/// a null project file is left alone.
		/// </summary>
		public void Conform(ArchiveChoices choices)
		{
			if (choices.ProjectFile != null)
			{
				choices.ProjectFile = Path.ChangeExtension(choices.ProjectFile, ProjectFileExtension);
			}
		}

		public bool CanIncludeMedia
		{
			get { return true; }
		}

		public bool CanIncludeProxy
		{
			get { return true; }
		}

		public bool CanIncludeNested
		{
			get { return true; }
		}

		public string ProjectFileExtension
		{
			get 
			{
				return ".veg";
			}
		}

		public string LocalizedTitle
		{
			get { return LocalizedStrings.Label_VegasArchiveType; }
		}

		public override string ToString()
		{
			return LocalizedTitle;
		}

		/// <summary>
		/// Lets the type be used wherever a string is expected, yielding its localized title.
		/// </summary>
		public static implicit operator string(VegasArchiveType t)
		{
			return t.LocalizedTitle;
		}

		/// <summary>
		/// Stages run analyze, validate names, copy, fix metadata, save and log. Weights sum to 100
		/// either way: with media 8+1+75+5+10+1, without 72+1+5+1+20+1.
		/// </summary>
		public void Invoke(ArchiveChoices choices, ArchiveLogger logger, IProgressDisplay progressDisplay)
		{
			var steps = new Steps(myVegas, progressDisplay, choices, logger);
			steps.AddStage(new Stage 
				{ Title="Analyze projects", 
				  Step=new AnalyzeProject(choices.Project, choices.ProjectFile), 
				  ApproximatePercent=choices.IncludeMedia ? 8 : 72} );
			steps.AddStage(new Stage 
				{ Title="Validate file names", 
				  Step=new ValidateNames(choices), 
				  ApproximatePercent=1} );
			steps.AddStage(new Stage 
				{ Title="Copy media", 
				  Step=new CopyAllMedia(), 
				  ApproximatePercent=choices.IncludeMedia ? 75 : 5} );
			steps.AddStage(new Stage 
				{ Title="Fix metadata", 
				  Step=new FixMetadataFiles(), 
				  ApproximatePercent=choices.IncludeMedia ? 5 : 1} );
			steps.AddStage(new Stage 
				{ Title="Save projects", 
				  Step=new SaveAllProjects(choices), 
				  ApproximatePercent=choices.IncludeMedia ? 10 : 20} );
			steps.AddStage(new Stage 
				{ Title="Log results", 
				  Step=new LogResults(choices), 
				  ApproximatePercent=1} );
			steps.Begin();
		}

	}
}

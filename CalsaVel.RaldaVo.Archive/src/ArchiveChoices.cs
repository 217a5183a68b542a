/*
 * Holds the user's archive settings as a bindable model. Each setter stores its value and raises
 * PropertyChanged for itself and for any derived property that depends on it, such as Summary or
 * the media sub-options. The constructor picks the first registered archive type and a project
 * file path in the last-used, documents or current folder, and sets the media and FCPXML defaults.
 * The media sub-options are gated on IncludeMedia at read time, while their stored values survive.
 * The FCPXML workflow and version only count when the project file has an FCPXML extension.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class ArchiveChoices : INotifyPropertyChanged
	{
		/// <summary>
		/// These constants are both display text and switch labels in FcpXmlWorkflowDescription, so
		/// renaming one changes both what is shown and which description matches.
		/// </summary>
		public const string FcpXmlWorkflowResolveFinalCut = "Resolve / Final Cut handoff";
		public const string FcpXmlWorkflowVegasRoundtrip = "VEGAS roundtrip";
		public const string FcpXmlWorkflowBalanced = "Balanced interchange";
		public const string FcpXmlWorkflowLegacy = "Legacy compatibility";
		public const string FcpXmlWorkflowMaximumDetail = "Maximum detail";
		public const string FcpXmlWorkflowStrict = "Strict FCPXML spec";


		/// <summary>
		/// This order is the order the choices list offers, and the constructor default is not the
		/// first entry.
		/// </summary>
		private static readonly string[] FcpXmlWorkflowChoiceValues = new string[]
		{
			FcpXmlWorkflowResolveFinalCut,
			FcpXmlWorkflowVegasRoundtrip,
			FcpXmlWorkflowBalanced,
			FcpXmlWorkflowLegacy,
			FcpXmlWorkflowMaximumDetail,
			FcpXmlWorkflowStrict
		};

		/// <summary>
		/// Listed newest first; the constructor default is "1.10".
		/// </summary>
		private static readonly string[] FcpXmlVersionChoiceValues = new string[]
		{
			"1.10",
			"1.9",
			"1.8",
			"1.6"
		};
		#region Data and Accessors

		Project _project;
		public Project Project
		{
			get
			{
				return this._project;
			}
			set
			{
				this._project = value;
				// Raised on every assignment, even when the value is unchanged, as in every setter
				// of this class.
				OnPropertyChanged("Project");
			}
		}

		// archive type choice
		IArchiveType _ArchiveType;
		public IArchiveType ArchiveType
		{
			get
			{
				return this._ArchiveType;
			}
			set
			{
				this._ArchiveType = value;
				// ArchiveTypeName is derived from the type, so its binding is refreshed along with
				// it.
				OnPropertyChanged("ArchiveType", "ArchiveTypeName");
			}
		}

		string _ProjectFile;
		public string ProjectFile
		{
			get
			{
				return this._ProjectFile;
			}
			set
			{
				this._ProjectFile = value;
				// A new path can switch the FCPXML options on or off and changes the summary text,
				// so both are refreshed.
				OnPropertyChanged("ProjectFile", "ShowFcpXmlOptions", "Summary");
			}
		}

		bool _IncludeNested;
		public bool IncludeNested
		{
			get
			{
				return _IncludeNested;
			}
			set
			{
				_IncludeNested = value;
				OnPropertyChanged("IncludeNested");
			}
		}

		// media choices
		bool _IncludeMedia;
		public bool IncludeMedia
		{
			get
			{
				return this._IncludeMedia;
			}
			set
			{
				this._IncludeMedia = value;
				// The media sub-options read as false while media is off, so their bindings
				// must re-read when this flips.
				OnPropertyChanged("IncludeMedia", "ExcludeUnusedMedia", "TrimMedia", "IncludeProxy", "IncludeRAWCompanions");
			}
		}

		bool _ExcludeUnusedMedia;
		public bool ExcludeUnusedMedia
		{
			get
			{
				// Reads false while media is off, but the stored choice is kept, so turning media
				// back on restores it.
				return this._IncludeMedia && this._ExcludeUnusedMedia;
			}
			set
			{
				this._ExcludeUnusedMedia = value;
				OnPropertyChanged("ExcludeUnusedMedia");
			}
		}

		bool _TrimMedia;
		public bool TrimMedia
		{
			get
			{
				return this._IncludeMedia && this._TrimMedia;
			}
			set
			{
				this._TrimMedia = value;
				OnPropertyChanged("TrimMedia");
			}
		}

		/// <summary>
		/// In seconds and not gated on IncludeMedia; the constructor sets 2.
		/// </summary>
		float _TrimHeadroomSeconds;
		public float TrimHeadroomSeconds
		{
			get
			{
				return this._TrimHeadroomSeconds;
			}
			set
			{
				this._TrimHeadroomSeconds = value;
				OnPropertyChanged("TrimHeadroomSeconds");
			}
		}

		bool _IncludeProxy;
		public bool IncludeProxy
		{
			get
			{
				return this._IncludeMedia && this._IncludeProxy;
			}
			set
			{
				this._IncludeProxy = value;
				OnPropertyChanged("IncludeProxy");
			}
		}

		bool _IncludeRAWCompanions;
		public bool IncludeRAWCompanions
		{
			get
			{
				return this._IncludeMedia && this._IncludeRAWCompanions;
			}
			set
			{
				this._IncludeRAWCompanions = value;
				OnPropertyChanged("IncludeRAWCompanions");
			}
		}

		// archive settings
		XmlSettings _Settings;
		public XmlSettings Settings
		{
			get
			{
				return _Settings;
			}
			set
			{
				this._Settings = value;
				OnPropertyChanged("Settings");
			}
		}

		public string Summary
		{
			get
			{
				// Same text as ToString, exposed as a property so it can be bound.
				return this.ToString();
			}
		}

		public string ArchiveTypeName
		{
			get
			{
				if (_ArchiveType != null)
				{
					return _ArchiveType.ToString();
				}
				else
				{
					return null;
				}
			}
		}

		public bool ShowFcpXmlOptions
		{
			get
			{
				// Derived only from the extension, e.g. "Edit.FCPXML " is trimmed to "Edit.FCPXML"
				// and matches case-insensitively.
				return IsFcpXmlProjectFile(_ProjectFile);
			}
		}

		public string[] FcpXmlWorkflowChoices
		{
			get
			{
				return FcpXmlWorkflowChoiceValues;
			}
		}

		public string[] FcpXmlVersionChoices
		{
			get
			{
				return FcpXmlVersionChoiceValues;
			}
		}

		string _FcpXmlWorkflow;
		public string FcpXmlWorkflow
		{
			get
			{
				return this._FcpXmlWorkflow;
			}
			set
			{
				this._FcpXmlWorkflow = value;
				OnPropertyChanged("FcpXmlWorkflow", "FcpXmlWorkflowDescription", "Summary");
			}
		}

		string _FcpXmlVersion;
		public string FcpXmlVersion
		{
			get
			{
				return this._FcpXmlVersion;
			}
			set
			{
				this._FcpXmlVersion = value;
				OnPropertyChanged("FcpXmlVersion", "Summary");
			}
		}

		public string FcpXmlWorkflowDescription
		{
			get
			{
				// Balanced interchange, null and any unknown text all fall through to the default
				// description.
				switch (_FcpXmlWorkflow)
				{
					case FcpXmlWorkflowVegasRoundtrip:
						return "Preserves VEGAS-specific metadata for importing this file back into VEGAS. Resolve and Final Cut can open the FCPXML, but will ignore private VEGAS data.";

					case FcpXmlWorkflowResolveFinalCut:
						return "Recommended for handoff to DaVinci Resolve or Final Cut Pro. Uses conservative FCPXML and avoids relying on VEGAS-only metadata.";

					case FcpXmlWorkflowLegacy:
						return "Targets older FCPXML readers and defaults to legacy-compatible structure. Some newer timeline detail may be simplified.";

					case FcpXmlWorkflowMaximumDetail:
						return "Exports more timeline detail for hosts that understand it. External applications may ignore or simplify unsupported features.";

					case FcpXmlWorkflowStrict:
						return "Uses strict FCPXML output for standards checking. Projects with non-standard VEGAS-only constructs may be blocked by preflight.";

					default:
						return "General interchange for simple timelines. For reliable VEGAS roundtrip, choose VEGAS roundtrip; for Resolve or Final Cut handoff, choose Resolve / Final Cut handoff.";
				}
			}
		}

		#endregion Data and Accessors

		public ArchiveChoices() : this(null)
		{
		}

		/// <summary>
		/// settings may be null, in which case the LastFolder lookup is skipped.
		/// </summary>
		public ArchiveChoices(XmlSettings settings)
		{
			// setup settings
			_Settings = settings;

			// setup archive type;
			IList<IArchiveType> archiveTypes = ArchiveTypeRegistry.Instance.Values;
			// With an empty registry the archive type stays null; ToString and the command's null
			// check both allow for that.
			if (archiveTypes.Count > 0)
			{
				_ArchiveType = archiveTypes[0];
			}

			// set up project file
			string dir = System.IO.Path.GetFullPath(".");

			// Folder precedence, weakest first: the current directory, then the documents folder
			// if it exists, then a stored LastFolder that names an existing folder. A failing
			// documents lookup just leaves the current directory in place.
			try
			{
				// use the documents folder if it is valid, otherwise default to the current directory
				string myDocumentsDir = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				if ((!"".Equals(myDocumentsDir)) && Directory.Exists(myDocumentsDir))
				{
					dir = myDocumentsDir;
				}
			}
			catch
			{
				// ignore exceptions.
			}

			if (_Settings != null)
			{
				string lastFolder = "";
				// Only a found, non-empty value that names an existing folder replaces dir.
				if (_Settings.GetString("LastFolder", ref lastFolder))
				{
					if ((lastFolder != "") && Directory.Exists(lastFolder))
					{
						dir = lastFolder;
					}
				}
			}

			_ProjectFile = System.IO.Path.Combine(dir, LocalizedStrings.DefaultProjectName);

			// Defaults are written to the fields directly, so no change events fire during
			// construction.
			_IncludeNested = true;
			_IncludeMedia = true;
			_ExcludeUnusedMedia = true;
			_TrimMedia = true;
			_TrimHeadroomSeconds = 2f;
			_IncludeProxy = false;
			_IncludeRAWCompanions = true;
			_FcpXmlWorkflow = FcpXmlWorkflowVegasRoundtrip;
			_FcpXmlVersion = "1.10";
		}

		public override string ToString()
		{
			// The ?. keeps a null archive type from throwing, and concatenation treats the null as
			// empty text.
			string str = "Archive Summary:" +
						  "\nType: " + this.ArchiveType?.ToString() +
						  "\nName: " + this.ProjectFile;

			// The FCPXML lines appear only for FCPXML targets, e.g. a ".fxml" path adds the
			// workflow and version lines.
			if (ShowFcpXmlOptions)
			{
				str = str + "\nFCPXML Workflow: " + this.FcpXmlWorkflow +
						  "\nFCPXML Version: " + this.FcpXmlVersion;
			}

			return str;
		}

		private static bool IsFcpXmlProjectFile(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}

			// Trimming first keeps trailing spaces in the typed path from hiding the extension.
			string ext = System.IO.Path.GetExtension(path.Trim());
			return string.Equals(ext, ".fcpxml", StringComparison.OrdinalIgnoreCase) ||
				   string.Equals(ext, ".fxml", StringComparison.OrdinalIgnoreCase);
		}

		#region PropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Takes several names so one setter can refresh all dependent bindings. Copying the
		/// handler to a local means a subscriber removed between the check and the call cannot
		/// leave a null delegate.
		/// </summary>
		protected void OnPropertyChanged(params string[] propertyNames)
		{
			PropertyChangedEventHandler e = PropertyChanged;
			if (e != null)
			{
				foreach (string propertyName in propertyNames)
				{
					e(this, new PropertyChangedEventArgs(propertyName));
				}
			}
		}

		#endregion PropertyChanged
	}
}

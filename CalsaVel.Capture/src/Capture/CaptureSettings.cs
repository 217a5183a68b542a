/*
 * Holds the capture module's preferences and its per-project capture state on top of the inherited
 * Settings store. The constructor registers each preference with a key, a mode flag and a default.
 * Each typed property then reads or writes that key through GetPref and SetPref, so the key string
 * and data type must match between the Init call and the property. Load and Save move the
 * preferences to and from the file named by SettingsFile. Project state, meaning the current clip
 * and the clip list, travels separately through LoadProjectSettings and SaveProjectSettings, which
 * wrap it in a fresh Settings instance whose entries use the clip serializers built in the
 * constructor.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CalsaVel.RaldaVo;

namespace CalsaVel.Capture
{
	public class CaptureSettings : Settings
	{
		// public ctors

		public CaptureSettings(string settingsFile, Capture app)
		{
			SettingsFile = settingsFile;
			// myApp must be assigned before the LRZ lookups below, which read it.
			myApp = app;
			RootName = "Settings";						// override from inherited Settings class
			// The default file and tape names are looked up once, at construction, and kept in
			// fields that DefaultCaptureClip uses.
			DefaultCaptureFileName = myApp.LRZ("DefaultCaptureFile");
			DefaultTapeName = myApp.LRZ("DefaultTapeName");

			// user settable properties

			myClipSerializer = new XmlClipSerializer(myApp.Controller);
			// The clip and clip-list serializers are kept for MakeProjectSettings, which attaches
			// them to the project entries.
			myClipListSerializer = new XmlClipListSerializer(myApp.Controller);
			myCaptureDirSerializer = new XmlCaptureDirSerializer(myApp);
			
			// basic pref properties

			InitGuid	("VideoInputDevice",			(uint) ModeFlags.Device,	FindAvailableDeviceID);
			// Each getter casts the object returned by GetPref straight to its type, so a key's
			// Init call and its property must agree on the data type.
			InitUInt64	("PreferredSubDeviceID",		(uint) ModeFlags.Device,	DefaultSubDeviceID);
			InitString	("LastClipLogFile",				(uint) ModeFlags.Internal,	String.Empty);
			InitString	("LastClipLogFileType",			(uint) ModeFlags.Internal,	".xml");
			InitInt32	("ClipPanelWidth",				(uint) ModeFlags.Internal,	DefaultClipPanelWidth);
			InitInt32	("SelectedClipPanelTabIndex",	(uint) ModeFlags.Internal,	0);
			// The ImportClipMax accessors replace a non-positive value with this same default.
			InitInt32	("ImportClipMax",				(uint) ModeFlags.Internal,	DefaultImportClipMax);
			InitInt32	("LastSelectedTimecodeIndex",	(uint) ModeFlags.Internal,	0);
			InitBool	("UnloadDeviceOnDeactivate",	(uint) ModeFlags.General,	true);
			InitBool	("StopDeviceOnDeactivate",		(uint) ModeFlags.General,	true);
			InitBool	("ShowVideoOnStop",				(uint) ModeFlags.General,	false);
			InitBool	("ShowVideoOnFastMotion",		(uint) ModeFlags.General,	true);
			InitBool	("AddClipsToProjectMedia",		(uint) ModeFlags.General,	true);
			InitBool	("SimulateDeviceAspectRatio",	(uint) ModeFlags.General,	true);
			InitBool	("FailCaptureOnDroppedFrames",	(uint) ModeFlags.General,	true);
			InitBool	("AbortBatchOnFailure",			(uint) ModeFlags.General,	false);
			InitBool	("EnableSceneDetection", 		(uint) ModeFlags.General,	true);
			InitDouble	("MaxBufferQueueMemoryLoad",	(uint) ModeFlags.General,	DefaultMaxBufferQueueMemoryLoad);
			// The default of 20 lies inside the 0 to 31 bounds that the setter passes to
			// Constrain.
			InitInt32	("MPEGEncodingLevel",			(uint) ModeFlags.General, 	DefaultMPEGEncodingLevel);
			InitBool	("FailCaptureOnInaccurateFrames", (uint) ModeFlags.Internal,	true);
			InitInt32	("FailedCaptureAttempts",		(uint) ModeFlags.Internal,	3);
			InitUInt32	("PrerollSeconds",				(uint) ModeFlags.Internal,	5);
			InitString	("ClipEncodingID",				(uint) ModeFlags.Internal,	String.Empty);
			InitInt32	("ClipEditLock",				(uint) ModeFlags.Internal,	0);
		}

		// public properties

		public string SettingsFile;

		/// <summary>
		/// Default value for the VideoInputDevice preference registered in the constructor.
		/// </summary>
		public readonly Guid FindAvailableDeviceID = new Guid("F78FA0C8-429E-4a9e-BDD9-00CD05EFB23C");
		
		public long PrerollNanosFudge = 2500000;
		public string DefaultCaptureFileName = String.Empty;
		public string DefaultTapeName = String.Empty;
		
		/// <summary>
		/// Backed by the VideoInputDevice key, not by a key of its own name.
		/// </summary>
		public Guid SelectedDeviceID
		{
			get { return (Guid) GetPref("VideoInputDevice", MessageDataType.GuidData, (uint) ModeFlags.All); }
			set { SetPref("VideoInputDevice", MessageDataType.GuidData, (uint) ModeFlags.All, value); }
		}

		public UInt64 PreferredSubDeviceID
		{
			get { return (UInt64) GetPref("PreferredSubDeviceID", MessageDataType.UInt64Data, (uint) ModeFlags.All); }
			set { SetPref("PreferredSubDeviceID", MessageDataType.UInt64Data, (uint) ModeFlags.All, value); }
		}

		public string LastClipLogFile
		{
			get
			{
				string path = (string) GetPref("LastClipLogFile", MessageDataType.StringData, (uint) ModeFlags.All);
				// An empty stored path falls back to DefaultClipLogFileName in the user's Personal
				// folder. The fallback is only returned, not written back, so the stored value
				// stays empty.
				if (String.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DefaultClipLogFileName);
				}
				return path;
			}
				
			set { SetPref("LastClipLogFile", MessageDataType.StringData, (uint) ModeFlags.All, value); }
		}

		/// <summary>
		/// Reads the raw stored LastClipLogFile value rather than the property, so an empty
		/// preference goes straight to the Personal-folder fallback. The result always ends in a
		/// directory separator; for example, a stored C:\Logs\clips.xml gives C:\Logs\.
		/// </summary>
		public string LastClipLogDir
		{
			get
			{
				string path = (string) GetPref("LastClipLogFile", MessageDataType.StringData, (uint) ModeFlags.All);
				// GetDirectoryName can throw on a malformed path, and any such exception is
				// treated like a missing directory.
				try
				{
					path = Path.GetDirectoryName(path);
				}
				catch
				{
					path = null;
				}
				
				// GetDirectoryName also returns null for a root path or null input, which lands
				// here as well.
				if (String.IsNullOrEmpty(path))
				{
					path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
				if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					path += Path.DirectorySeparatorChar;
				}
				return path;
			}
		}

		/// <summary>
		/// Looked up through LRZ on every read, unlike DefaultCaptureFileName, which is read once
		/// in the constructor.
		/// </summary>
		public string DefaultClipLogFileName
		{
			get { return myApp.LRZ("DefaultClipLogFileName"); }
		}

		public string LastClipLogFileType
		{
			get { return (string) GetPref("LastClipLogFileType", MessageDataType.StringData, (uint) ModeFlags.All); }
			set { SetPref("LastClipLogFileType", MessageDataType.StringData, (uint) ModeFlags.All, value); }
		}

		public int ClipPanelWidth
		{
			get { return (int) GetPref("ClipPanelWidth", MessageDataType.Int32Data, (uint) ModeFlags.All); }
			set { SetPref("ClipPanelWidth", MessageDataType.Int32Data, (uint) ModeFlags.All, value); }
		}

		public int SelectedClipPanelTabIndex
		{
			get { return (int) GetPref("SelectedClipPanelTabIndex", MessageDataType.Int32Data, (uint) ModeFlags.All); }
			set { SetPref("SelectedClipPanelTabIndex", MessageDataType.Int32Data, (uint) ModeFlags.All, value); }
		}

		public int ImportClipMax
		{
			get
			{
				int importClipMax = (int) GetPref("ImportClipMax", MessageDataType.Int32Data, (uint) ModeFlags.All);
				// A stored value of zero or less is replaced by DefaultImportClipMax and written
				// back, so a stored -5 reads as 1000 and stays 1000.
				if (0 >= importClipMax)
				{
					importClipMax = DefaultImportClipMax;
					SetPref("ImportClipMax", MessageDataType.Int32Data, (uint) ModeFlags.All, importClipMax);
				}
				return importClipMax;
			}
			set
			{
				// The setter applies the same rule, so assigning 0 stores 1000.
				if (0 >= value)
				{
					value = DefaultImportClipMax;
				}
				SetPref("ImportClipMax", MessageDataType.Int32Data, (uint) ModeFlags.All, value);
			}
		}

		public int LastSelectedTimecodeIndex
		{
			get { return (int) GetPref("LastSelectedTimecodeIndex", MessageDataType.Int32Data, (uint) ModeFlags.All); }
			set { SetPref("LastSelectedTimecodeIndex", MessageDataType.Int32Data, (uint) ModeFlags.All, value); }
		}

		public bool UnloadDeviceOnDeactivate
		{
			get { return (bool) GetPref("UnloadDeviceOnDeactivate", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("UnloadDeviceOnDeactivate", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool StopDeviceOnDeactivate
		{
			get { return (bool) GetPref("StopDeviceOnDeactivate", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("StopDeviceOnDeactivate", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool ShowVideoOnStop
		{
			get { return (bool) GetPref("ShowVideoOnStop", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("ShowVideoOnStop", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool ShowVideoOnFastMotion
		{
			get { return (bool) GetPref("ShowVideoOnFastMotion", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("ShowVideoOnFastMotion", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool AddClipsToProjectMedia
		{
			get { return (bool) GetPref("AddClipsToProjectMedia", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("AddClipsToProjectMedia", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool SimulateDeviceAspectRatio
		{
			get { return (bool) GetPref("SimulateDeviceAspectRatio", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("SimulateDeviceAspectRatio", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool FailCaptureOnDroppedFrames
		{
			get { return (bool) GetPref("FailCaptureOnDroppedFrames", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("FailCaptureOnDroppedFrames", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool FailCaptureOnInaccurateFrames
		{
			get { return (bool) GetPref("FailCaptureOnInaccurateFrames", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("FailCaptureOnInaccurateFrames", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public bool AbortBatchOnFailure
		{
			get { return (bool) GetPref("AbortBatchOnFailure", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("AbortBatchOnFailure", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public string ClipEncodingID
		{
			get { return (string) GetPref("ClipEncodingID", MessageDataType.StringData, (uint) ModeFlags.All); }
			set { SetPref("ClipEncodingID", MessageDataType.StringData, (uint) ModeFlags.All, value); }
		}

		public int FailedCaptureAttempts
		{
			get { return (int) GetPref("FailedCaptureAttempts", MessageDataType.Int32Data, (uint) ModeFlags.All); }
			set { SetPref("FailedCaptureAttempts", MessageDataType.Int32Data, (uint) ModeFlags.All, value); }
		}

		public double MaxBufferQueueMemoryLoad
		{
			get { return (double) GetPref("MaxBufferQueueMemoryLoad", MessageDataType.DoubleData, (uint) ModeFlags.All); }
			set { SetPref("MaxBufferQueueMemoryLoad", MessageDataType.DoubleData, (uint) ModeFlags.All, value); }
		}

		public int MPEGEncodingLevel
		{
			get { return (int) GetPref("MPEGEncodingLevel", MessageDataType.Int32Data, (uint) ModeFlags.All); }
			// The value passes through Constrain with MinMPEGEncodingLevel and
			// MaxMPEGEncodingLevel (0 and 31) before it is stored; the getter does no such check.
			set { SetPref("MPEGEncodingLevel", MessageDataType.Int32Data, (uint) ModeFlags.All, Constrain(value, MinMPEGEncodingLevel, MaxMPEGEncodingLevel)); }
		}

		public bool EnableSceneDetection
		{
			get { return (bool) GetPref("EnableSceneDetection", MessageDataType.BoolData, (uint) ModeFlags.All); }
			set { SetPref("EnableSceneDetection", MessageDataType.BoolData, (uint) ModeFlags.All, value); }
		}

		public UInt32 PrerollSeconds
		{
			get { return (UInt32) GetPref("PrerollSeconds", MessageDataType.UInt32Data, (uint) ModeFlags.All); }
			set { SetPref("PrerollSeconds", MessageDataType.UInt32Data, (uint) ModeFlags.All, value); }
		}

		public ClipEditLockID ClipEditLock
		{
			// Stored as an Int32, and the cast back to ClipEditLockID does not check that the
			// number is a defined member.
			get { return (ClipEditLockID) ((Int32)GetPref("ClipEditLock", MessageDataType.Int32Data, (uint) ModeFlags.All)); }
			set { SetPref("ClipEditLock", MessageDataType.Int32Data, (uint) ModeFlags.All, (Int32)value); }
		}
		
		// project properties
		
		Clip myCurrentClip;
		
		/// <summary>
		/// Project state, not a preference: it is held in a plain field and persisted only through
		/// SaveProjectSettings.
		/// </summary>
		public Clip CaptureClip
		{
			get { return myCurrentClip; }
			set { myCurrentClip = value; }
		}		

		ArrayList myCaptureClips = new ArrayList();

		/// <summary>
		/// LoadProjectSettings replaces this list object, so a reference taken before a project
		/// load no longer reflects the list afterwards.
		/// </summary>
		public ArrayList Clips
		{
			get { return myCaptureClips; }
			set { myCaptureClips = value; }
		}		

		public Hashtable CaptureDirs
		{
			get { return new Hashtable(); }	// CaptureDirs are not tracked here.
			set {}							// CaptureDirs are not tracked here.
		}
		
		/// <summary>
		/// Each entry maps a CaptureDir to itself. Adding an equal directory again replaces the
		/// entry instead of throwing, and the string overloads find entries only through
		/// CaptureDir's own equality and hashing.
		/// </summary>
		public CaptureDir AddCaptureDir(Hashtable table, CaptureDir capDir)
		{
			table[capDir] = capDir;
			return capDir;
		}
		
		public CaptureDir AddCaptureDir(Hashtable table, string dir)
		{
			return AddCaptureDir(table, new CaptureDir(myApp, dir));
		}
		
		public CaptureDir AddCaptureDir(CaptureDir capDir)
		{
			return AddCaptureDir(CaptureDirs, capDir);
		}
		
		public CaptureDir AddCaptureDir(string dir)
		{
			return AddCaptureDir(CaptureDirs, dir);
		}
		
		protected void SeedCaptureDirs(Hashtable table)
		{
			AddCaptureDir(table, CaptureClip.Dir);
		}
		
		public CaptureDir GetCaptureDir(Hashtable table, CaptureDir capDir)
		{
			return (CaptureDir) table[capDir];
		}
		
		/// <summary>
		/// Builds a CaptureDir from the string only to use as a lookup key, and returns null when
		/// no equal entry exists.
		/// </summary>
		public CaptureDir GetCaptureDir(Hashtable table, string dir)
		{
			return GetCaptureDir(table, new CaptureDir(myApp, dir));
		}
		
		public CaptureDir GetCaptureDir(string dir)
		{
			return GetCaptureDir(CaptureDirs, dir);
		}
		
		/// <summary>
		/// Changes only the current clip's Dir, so CaptureClip must be non-null;
		/// LoadProjectSettings ensures that once it has run.
		/// </summary>
		public void SetSelectedCaptureDir(string dir)
		{
			CaptureClip.Dir = dir;
		}
		
		public void SetSelectedCaptureDir(CaptureDir capDir)
		{
			// Goes through the string form, so the stored Dir is whatever CaptureDir.ToString
			// returns.
			SetSelectedCaptureDir(capDir.ToString());
		}
		
		/// <summary>
		/// Hashtable.Remove does nothing when the key is absent.
		/// </summary>
		public void DeleteCaptureDir(Hashtable table, CaptureDir capDir)
		{
			table.Remove(capDir);
		}
		
		public void DeleteCaptureDir(Hashtable table, string dir)
		{
			DeleteCaptureDir(table, new CaptureDir(myApp, dir));
		}
		
		public void DeleteCaptureDir(CaptureDir capDir)
		{
			DeleteCaptureDir(CaptureDirs, capDir);
		}
		
		public void DeleteCaptureDir(string dir)
		{
			DeleteCaptureDir(CaptureDirs, new CaptureDir(myApp, dir));
		}

		/// <summary>
		/// Builds a new Clip on every read. It joins DefaultCaptureFileName to the project capture
		/// directory from GetProjectCaptureDir(false), or to the Personal folder when that
		/// directory is empty.
		/// </summary>
		public Clip DefaultCaptureClip
		{
			get
			{
				Clip clip = new Clip(myApp.Controller);
				string dir = myApp.GetProjectCaptureDir(false);
				
				if (String.IsNullOrEmpty(dir))
				{
					dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
				clip.FilePath = Path.Combine(dir, DefaultCaptureFileName);
				clip.TapeName = DefaultTapeName;
				return clip;
			}
		}
		
		// public methods

		public void Load()
		{
			// Any exception from LoadFromXmlFile is discarded, so Load returns normally even when
			// the file cannot be read.
			try
			{
				LoadFromXmlFile(SettingsFile);
			}
			catch (Exception)
			{}
		}

		public void Save()
		{
			// Unlike Load, Save lets exceptions from SaveToXmlFile reach the caller.
			SaveToXmlFile(SettingsFile);
		}
		
		public void LoadProjectSettings(XmlDocument doc)
		{
			// Both fields are cleared first so that a failed load cannot leave the previous
			// project's clips in place; the finally block refills any field still null.
			myCurrentClip = null;
			myCaptureClips = null;
			
			try
			{
				if (null != doc)
				{
					Settings projectSettings = MakeProjectSettings();
					
					projectSettings.LoadFromXmlDocument(doc);
				
					Object obj;
					projectSettings.GetObject("CurrentClip", (uint) ModeFlags.All, out obj);
					// A stored object of another type becomes null through as, and the finally
					// block then replaces it.
					myCurrentClip = obj as Clip;

					projectSettings.GetObject("CaptureClips", (uint) ModeFlags.All, out obj);
					myCaptureClips = obj as ArrayList;
				}
			}
			catch (Exception)
			{}
			finally
			{
				// After this block, CaptureClip and Clips are never null, even when doc is null or
				// parsing threw.
				if (null == myCaptureClips)
				{
					myCaptureClips = new ArrayList();
				}

				if (null == myCurrentClip)
				{
					myCurrentClip = DefaultCaptureClip;
				}
			}
		}
		
		/// <summary>
		/// Writes the same two keys that LoadProjectSettings reads, so the resulting XML
		/// round-trips through it.
		/// </summary>
		public XmlDocument SaveProjectSettings()
		{
			Settings projectSettings = MakeProjectSettings();
			
			projectSettings.SetObject("CurrentClip", (uint) ModeFlags.All, myCurrentClip);
			projectSettings.SetObject("CaptureClips", (uint) ModeFlags.All, myCaptureClips);
			
			return projectSettings.SaveAsXmlDocument();
		}

		// private methods

		private Settings MakeProjectSettings()
		{
			// A separate Settings object, so project data stays out of the preference file.
			// Project load and save both build it here, so their keys and serializers always
			// match.
			Settings projectSettings = new Settings();

			projectSettings.InitObject("CurrentClip", (uint) ModeFlags.Internal, null, myClipSerializer);
			projectSettings.InitObject("CaptureClips", (uint) ModeFlags.Internal, null, myClipListSerializer);

			return projectSettings;
		}

		// nested types
		
		public class XmlCaptureDirSerializer : IObjectSerializer
		{
			protected Capture myApp;
			
			public XmlCaptureDirSerializer(Capture app)
			{
				myApp = app;
			}
			
			/// <summary>
			/// Keeps a child's dir attribute only when it is non-empty, not already present and
			/// Exists reports true, so directories that vanished since saving are dropped. The
			/// table maps each CaptureDir to itself.
			/// </summary>
			public Object FromXml(XmlElement elt)
			{
				Hashtable table = new Hashtable();

				foreach (XmlElement itemElt in elt.ChildNodes)
				{
					string dir = itemElt.GetAttribute("dir");
					
					if (!String.IsNullOrEmpty(dir))
					{
						CaptureDir capDir = new CaptureDir(myApp, dir);
						
						if (!table.Contains(capDir) && capDir.Exists)
						{
							table[capDir] = capDir;
						}	
					}
				}
				
				return table;
			}

			public void ToXml(XmlDocument doc, XmlElement elt, Object value)
			{
				Hashtable table = (Hashtable) value;
				// only save up to N items
				int saveCountdown = 0;
				
				// Hashtable enumeration order is unspecified, so when there are more than
				// MaxSavedCaptureDirs directories, which ones get written is not fixed.
				foreach (CaptureDir capDir in table.Values)
				{	
					XmlElement itemElt = doc.CreateElement("Item");
					itemElt.SetAttribute("dir", capDir.ToString());
					elt.AppendChild(itemElt);
					// The counter rises after each append, so the loop stops right after the
					// eighth item; an empty table writes no children.
					if (((++saveCountdown)) >= MaxSavedCaptureDirs)
						{ break; }
				}
			}
		}

		/// <summary>
		/// Flags enum in which All sets all 32 bits and so includes every other member.
		/// </summary>
		[Flags]
		protected enum ModeFlags : uint
		{
			General =	1,
			Disk =		2,
			Device =	4,
			Internal =	8,
			All =		0xFFFFFFFF
		}
		
		// instance data

		protected Capture myApp;

		protected XmlClipSerializer myClipSerializer;
		
		protected XmlClipListSerializer myClipListSerializer;
		
		protected XmlCaptureDirSerializer myCaptureDirSerializer;

		// constants

		public const UInt64 DefaultSubDeviceID = 0;
		public const int DefaultClipPanelWidth = 272;
		/// <summary>
		/// Upper bound on the number of directories written by XmlCaptureDirSerializer.ToXml.
		/// </summary>
		public const int MaxSavedCaptureDirs = 8;
		public const int DefaultTimecodeControlWidth = 92;
		public const double DefaultMaxBufferQueueMemoryLoad = 0.25;
		
		public const int DefaultMPEGEncodingLevel = 20;
		public const int MinMPEGEncodingLevel = 0;
		public const int MaxMPEGEncodingLevel = 31;
		
		public const int DefaultImportClipMax = 1000;
		
		public const double MaxMillisecondsToWaitAfterClipKilled = 3000;
	}
}

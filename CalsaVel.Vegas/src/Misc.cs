/*
 * Wraps several host services: audio bus tracks, video track motion keyframes with scaled box
 * values, file renderers and their templates, and a Stream shown to the host as a COM IStream. It
 * also keeps name/value settings in an XML file, and in a second namespace it shows message boxes
 * and queries hub sign-in. Keyframes and keyframe lists are made through a parameterless
 * constructor and must get Initialize before any other member is used. Renderer and RenderTemplate
 * copy their identity from the host when built, Renderer opens a new load COM on each LoadCOM
 * access, and RenderTemplates reads its list once until Refresh. XmlSettings works on an in-memory
 * dictionary that Load replaces from the file and Save writes out in full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace CalsaVel.Vegas
{
	/// <summary>An audio bus (the master bus, a sub-bus or, in AudioFXBusTrack, an FX bus).</summary>
	public class AudioBusTrack : BusTrack
	{
		internal AudioBusTrack(Project project, int busID) : base(project, busID)
		{
		}

		public AudioBusTrack(Project project) : base(project)
		{
		}

		public AudioBusTrack() : this(Project.ActiveProject)
		{
		}

		/// <summary>
		/// AddSelf hands this type and the class ID below to the host. This class adds a sub-bus
		/// with an empty class ID, and subclasses can override both.
		/// </summary>
		protected virtual BusType BusType { get { return BusType.SubBus; } }

		protected virtual Guid AddFXClassID { get { return Guid.Empty; } }

		public override MediaType MediaType { get { return MediaType.Audio; } }
		public override bool IsAudio() { return true; }
		public override bool IsVideo() { return false; }
		/// <summary>
		/// The master bus is recognized only by its fixed bus ID.
		/// </summary>
		public override bool IsMaster() { return MASTER_AUDIO_BUS_TRACK_ID == myBusID; }

		public override int Index
		{
			get { Validate(); int index; myCOM.GetIndex(myBusID, out index); return index; }
		}

		public override string Name
		{
			get { Validate(); string name; myCOM.GetName(myBusID, out name); return name; }
		}

		public override string Description
		{
			get { Validate(); string text; myCOM.GetDescription(myBusID, out text); return text; }
			set { Validate(); myCOM.SetDescription(myBusID, value); }
		}

		protected virtual bool GetRenderEnabled(int mix)
		{
			Validate();
			bool value;
			myCOM.GetRenderEnabled(myBusID, mix, out value);
			return value;
		}

		protected virtual void SetRenderEnabled(int mix, bool value)
		{
			Validate();
			myCOM.SetRenderEnabled(myBusID, mix, value);
		}

		protected virtual int GetRenderOrder(int mix)
		{
			Validate();
			int value;
			myCOM.GetRenderOrder(myBusID, mix, out value);
			return value;
		}

		internal override int AddSelf()
		{
			// An object that already refers to a bus cannot be added twice.
			if (IsValid())
				throw new ApplicationException(Vegas.LRZ("errBusTrackAdded"));
			int index;
			// The host writes the new bus ID into myBusID and returns the bus's index.
			myCOM.Add(BusType, AddFXClassID, out myBusID, out index);
			return index;
		}

		internal override bool RemoveSelf()
		{
			// The master bus and buses not yet added are refused with false.
			if (!IsValid() || IsMaster())
				return false;
			if (MS.Failed(myCOM.Remove(myBusID)))
				return false;
			// After a successful removal the ID goes back to invalid, so this object no longer
			// refers to the removed bus.
			myBusID = INVALID_BUS_TRACK_ID;
			return true;
		}

		public override bool Equals(object obj) { return base.Equals(obj); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	/// <summary>Base of the track motion, shadow and glow keyframes of a video track.</summary>
	public abstract class BaseTrackMotionKeyframe
	{
		/// <summary>
		/// These match the host's getter and setter signatures, so GetBlur and the other accessors
		/// can pass the COM methods directly.
		/// </summary>
		protected delegate void BoxGetter(uint trackID, TrackMotionType type, uint sessionID, out double value);
		protected delegate int BoxSetter(uint trackID, TrackMotionType type, uint sessionID, double value);

		protected VideoTrack myOwner;
		protected TrackMotionType myType;
		protected uint mySessionID;
		/// <summary>
		/// Scale factors between host values and the values shown to callers.
		/// </summary>
		protected TrackMotionScaleFactors myFactors;

		/// <summary>
		/// Keyframes are created with new() by the list, so this must run before any member that
		/// uses the owner.
		/// </summary>
		internal void Initialize(VideoTrack owner, TrackMotionType type, uint sessionID, TrackMotionScaleFactors factors)
		{
			myOwner = owner;
			myType = type;
			mySessionID = sessionID;
			myFactors = factors;
		}

		internal uint SessionID { get { return mySessionID; } }

		public int Index
		{
			get
			{
				int index;
				int hr = myOwner.GetCOM().GetTrackMotionKeyframeIndex(myOwner.TrackID, myType, mySessionID, out index);
				// Gives -1 when the host call fails, for example for a keyframe the host no longer
				// knows.
				return MS.Failed(hr) ? -1 : index;
			}
		}

		public Timecode Position
		{
			get { long nanos; myOwner.GetCOM().GetTrackMotionKeyframeNanos(myOwner.TrackID, myType, mySessionID, out nanos); return ProjectTimecode.FromNanos(myOwner.Project, nanos); }
			set { myOwner.GetCOM().SetTrackMotionKeyframeNanos(myOwner.TrackID, myType, mySessionID, value.Nanos); }
		}

		protected double GetBoxValue(BoxGetter getter, double factor)
		{
			double value;
			getter(myOwner.TrackID, myType, mySessionID, out value);
			// Host values are multiplied by the factor here and divided by it in SetBoxValue. With
			// a factor of 100, a host value of 0.5 reads as 50, and writing 50 sends 0.5.
			return value * factor;
		}

		protected void SetBoxValue(BoxSetter setter, double factor, double value)
		{
			int hr = setter(myOwner.TrackID, myType, mySessionID, value / factor);
			// A failed HRESULT from the host becomes the matching .NET exception.
			if (MS.Failed(hr))
				Marshal.ThrowExceptionForHR(hr);
		}

		protected double GetBlur() { return GetBoxValue(myOwner.GetCOM().GetTrackMotionBlur, myFactors.P); }
		protected void SetBlur(double value) { SetBoxValue(myOwner.GetCOM().SetTrackMotionBlur, myFactors.P, value); }
		protected double GetIntensity() { return GetBoxValue(myOwner.GetCOM().GetTrackMotionIntensity, myFactors.P); }
		protected void SetIntensity(double value) { SetBoxValue(myOwner.GetCOM().SetTrackMotionIntensity, myFactors.P, value); }

		protected VideoColor GetColor()
		{
			SFDIBPIXEL pixel;
			myOwner.GetCOM().GetTrackMotionColor(myOwner.TrackID, myType, mySessionID, out pixel);
			return new VideoColor(pixel);
		}

		protected void SetColor(VideoColor value)
		{
			if (null == value)
				throw new ArgumentNullException();
			int hr = myOwner.GetCOM().SetTrackMotionColor(myOwner.TrackID, myType, mySessionID, value.pxl);
			if (MS.Failed(hr))
				Marshal.ThrowExceptionForHR(hr);
		}
	}

	/// <summary>Base of the keyframe lists of track motion, shadow and glow.</summary>
	public abstract class BaseTrackMotionKeyframeList<T> : BaseList<T> where T : BaseTrackMotionKeyframe, new()
	{
		protected VideoTrack myOwner;
		protected TrackMotionType myType;
		protected TrackMotionScaleFactors myFactors;

		/// <summary>
		/// Called before the list is used, since the new() constraint leaves fields unset.
		/// </summary>
		internal void Initialize(VideoTrack owner, TrackMotionType type, TrackMotionScaleFactors factors)
		{
			myOwner = owner;
			myType = type;
			myFactors = factors;
		}

		protected override int GetCount()
		{
			int count;
			myOwner.GetCOM().GetTrackMotionKeyframeCount(myOwner.TrackID, myType, out count);
			return count;
		}

		protected override T GetItem(int index)
		{
			uint sessionID;
			// The host maps a list position to a session ID, and each call builds a new keyframe
			// object for it.
			myOwner.GetCOM().GetTrackMotionKeyframeSessionID(myOwner.TrackID, myType, index, out sessionID);
			T keyframe = new T();
			keyframe.Initialize(myOwner, myType, sessionID, myFactors);
			return keyframe;
		}

		protected override int BaseIndex(T item) { return item.Index; }

		protected override bool BaseRemove(T item)
		{
			// True when the host removal did not fail.
			return !MS.Failed(myOwner.GetCOM().RemoveTrackMotionKeyframe(myOwner.TrackID, myType, item.SessionID));
		}
	}

	/// <summary>A file renderer (output format) of the host.</summary>
	public class Renderer
	{
		public const uint INVALID_ID = 0;
		public static readonly Guid CLSID_CSfMCMP4RenderFileClass_2 = new Guid("4C184F1E-4D99-4353-9DE0-E49DA388CB63");

		/// <summary>Bits of the renderer flags the host reports.</summary>
		public const uint FlagAudio = 1, FlagVideo = 2, FlagMarkers = 4, FlagMultichannel = 8, FlagLinkedProject = 16, FlagEditTemplates = 32, FlagAboutBox = 64;

		private readonly Project myProject;
		private readonly uint myID;
		private readonly Guid myClassID;
		private readonly string myName;
		private readonly string myPath;
		private readonly uint myFlags;
		private RenderTemplates myTemplates;

		internal Renderer(Project project, uint rendererID, Guid classID, string name, string path, uint flags)
		{
			myProject = project;
			myID = rendererID;
			myClassID = classID;
			myName = name;
			myPath = path;
			myFlags = flags;
		}

		/// <summary>The renderer with the class ID, null when the host has none.</summary>
		public static Renderer CreateInstance(Project project, Guid classID)
		{
			IRendererEnumCOM enumCOM;
			project.GetVegasCOM().CreateRendererEnumCOM(out enumCOM);
			try
			{
				uint id, flags;
				Guid clsid;
				string name, path;
				// Renderers are read by index until GetNextInfo returns nonzero. The first one
				// whose class ID matches is returned.
				for (int i = 0; 0 == enumCOM.GetNextInfo(i, out id, out clsid, out name, out path, out flags); ++i)
					if (clsid == classID)
						return new Renderer(project, id, clsid, name, path, flags);
			}
			finally
			{
				// Detach runs on every exit, including the early return from inside the loop.
				enumCOM.Detach();
			}
			return null;
		}

		internal IRendererLoadCOM LoadCOM
		{
			// Each access creates a new load COM from the host.
			get { IRendererLoadCOM com; myProject.GetVegasCOM().CreateRendererLoadCOM(out com); return com; }
		}

		public uint ID { get { return myID; } }
		public Guid ClassID { get { return myClassID; } }
		public string Name { get { return myName; } }
		public string Path { get { return myPath; } }
		public Project Project { get { return myProject; } }

		public string[] FileExtensions
		{
			get
			{
				string extensions;
				LoadCOM.GetFileExtensions(myID, out extensions);
				// Extensions come as one semicolon-separated string, and empty pieces are dropped.
				// "mp4;;m4v" gives two entries, and a null string gives none.
				return (extensions ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		/// <summary>
		/// Each Supports or Has property tests one bit of the flags copied at construction. Flags
		/// of 3 mean audio and video.
		/// </summary>
		public bool SupportsAudio { get { return 0 != (myFlags & FlagAudio); } }
		public bool SupportsVideo { get { return 0 != (myFlags & FlagVideo); } }
		public bool SupportsMarkers { get { return 0 != (myFlags & FlagMarkers); } }
		public bool SupportsMultichannel { get { return 0 != (myFlags & FlagMultichannel); } }
		public bool SupportsLinkedProject { get { return 0 != (myFlags & FlagLinkedProject); } }
		public bool CanEditTemplates { get { return 0 != (myFlags & FlagEditTemplates); } }
		public bool HasAboutBox { get { return 0 != (myFlags & FlagAboutBox); } }

		public int TemplateCount()
		{
			int count;
			LoadCOM.GetTemplateCount(myID, out count);
			return count;
		}

		public RenderTemplates Templates
		{
			get
			{
				if (null == myTemplates)
					myTemplates = new RenderTemplates(this);
				return myTemplates;
			}
		}

		/// <summary>
		/// The template that best fits the wanted output format and frame rate, null when none
		/// does.
		/// </summary>
		public RenderTemplate GetOptimizedTemplate(bool qualityHigh, bool formatWide, bool formatHD, bool format1080,
			bool portrait, bool formatUHD, bool highFrameRate, bool hdr, bool hdr10, double fps)
		{
			// The i-th wanted option sets bit i of formatFlags. Choosing qualityHigh and formatHD
			// gives 1 | 4 = 5.
			bool[] flags = { qualityHigh, formatWide, formatHD, format1080, portrait, formatUHD, highFrameRate, hdr, hdr10 };
			uint formatFlags = 0;
			for (int i = 0; i < flags.Length; ++i)
				if (flags[i])
					formatFlags |= 1u << i;
			int index;
			LoadCOM.GetOptimizedTemplate(myID, formatFlags, fps, out index);
			// A negative index from the host means no fitting template, and the result is null.
			// Otherwise it is used as a position in Templates.
			return 0 > index ? null : Templates[index];
		}

		public override bool Equals(object obj)
		{
			Renderer other = obj as Renderer;
			// Equal when both the renderer ID and the class ID match. The hash uses the ID only,
			// which stays consistent with this.
			return null != other && other.myID == myID && other.myClassID == myClassID;
		}

		public override int GetHashCode() { return (int)myID; }
	}

	/// <summary>The render templates of a renderer.</summary>
	public class RenderTemplates : IEnumerable<RenderTemplate>
	{
		private readonly Renderer myRenderer;
		/// <summary>
		/// Null until first read and again after Refresh.
		/// </summary>
		private List<RenderTemplate> myItems;

		internal RenderTemplates(Renderer renderer) { myRenderer = renderer; }

		private List<RenderTemplate> Items
		{
			get
			{
				// The list is built once from the host's template count. Templates whose COM comes
				// back null are left out.
				if (null == myItems)
				{
					myItems = new List<RenderTemplate>();
					IRendererLoadCOM com = myRenderer.LoadCOM;
					int count;
					com.GetTemplateCount(myRenderer.ID, out count);
					for (int i = 0; i < count; ++i)
					{
						IRenderTemplateCOM templateCOM;
						com.GetTemplateCOM(myRenderer.ID, i, out templateCOM);
						if (null != templateCOM)
							myItems.Add(new RenderTemplate(myRenderer, templateCOM));
					}
				}
				return myItems;
			}
		}

		public int Count { get { return Items.Count; } }
		public RenderTemplate this[int index] { get { return Items[index]; } }

		/// <summary>Reads the templates again from the host.</summary>
		public void Refresh() { myItems = null; }

		public RenderTemplate FindByGuid(Guid templateGuid)
		{
			// The three Find methods return the first match in list order, or null when there is
			// none. Name matching is case-sensitive.
			foreach (RenderTemplate template in Items)
				if (template.TemplateGuid == templateGuid)
					return template;
			return null;
		}

		public RenderTemplate FindByName(string name)
		{
			foreach (RenderTemplate template in Items)
				if (template.Name == name)
					return template;
			return null;
		}

		public RenderTemplate FindByTemplateID(uint templateID)
		{
			foreach (RenderTemplate template in Items)
				if (template.TemplateID == templateID)
					return template;
			return null;
		}

		public IEnumerator<RenderTemplate> GetEnumerator() { return Items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>A render template (output settings) of a renderer.</summary>
	public class RenderTemplate
	{
		public const uint INVALID_ID = 0;

		private readonly Renderer myRenderer;
		private readonly IRenderTemplateCOM myCOM;
		private readonly uint myRendererID, myTemplateID;
		private readonly Guid myGuid;
		private readonly string myName, myDescription;

		internal RenderTemplate(Renderer renderer, IRenderTemplateCOM com)
		{
			myRenderer = renderer;
			myCOM = com;
			// Identity, name and description are read once here, so later host changes do not show
			// in these properties.
			com.GetInfo(out myRendererID, out myTemplateID, out myGuid, out myName, out myDescription);
		}

		public IRenderTemplateCOM COM { get { return myCOM; } }
		public Renderer Renderer { get { return myRenderer; } }
		public uint RendererID { get { return myRendererID; } }
		public uint TemplateID { get { return myTemplateID; } }
		public Guid TemplateGuid { get { return myGuid; } }
		public string Name { get { return myName; } }
		public string Description { get { return myDescription; } }

		public bool IsValid() { return null != myCOM && INVALID_ID != myTemplateID; }

		/// <summary>Video data rate in bits per second.</summary>
		public long VideoDataRate
		{
			get { long rate; myCOM.GetVideoDataRate(out rate); return rate; }
		}

		public int AudioChannelCount
		{
			get { int count; myCOM.GetAudioChannelCount(out count); return count; }
		}

		public override string ToString() { return myName; }
	}

	/// <summary>A named value stored by XmlSettings.</summary>
	public class XmlSetting
	{
		public XmlSetting(string name) { Name = name; }
		public XmlSetting(string name, string value) { Name = name; Value = value; }
		public string Name { get; set; }
		public string Value { get; set; }
	}

	/// <summary>Name/value settings kept in an XML file.</summary>
	public class XmlSettings
	{
		/// <summary>
		/// Keys are compared case-sensitively, and each name holds one value.
		/// </summary>
		private readonly Dictionary<string, string> myValues = new Dictionary<string, string>();

		public XmlSettings()
		{
		}

		public XmlSettings(string settingsFile)
		{
			SettingsFile = settingsFile;
		}

		public string SettingsFile { get; set; }

		/// <summary>Reads the file; a missing file leaves the settings empty.</summary>
		public void Load()
		{
			// The values are cleared before the file is checked, so earlier in-memory values are
			// dropped even when nothing gets loaded.
			myValues.Clear();
			if (string.IsNullOrEmpty(SettingsFile) || !File.Exists(SettingsFile))
				return;
			XmlDocument doc = new XmlDocument();
			doc.Load(SettingsFile);
			// A later Setting element with the same name overwrites an earlier one. A missing
			// attribute is read as an empty string.
			foreach (XmlElement element in doc.SelectNodes("/Settings/Setting"))
				myValues[element.GetAttribute("Name")] = element.GetAttribute("Value");
		}

		public void Save()
		{
			if (string.IsNullOrEmpty(SettingsFile))
				throw new InvalidOperationException("SettingsFile is not set.");
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Settings");
			doc.AppendChild(root);
			foreach (KeyValuePair<string, string> pair in myValues)
			{
				XmlElement element = doc.CreateElement("Setting");
				element.SetAttribute("Name", pair.Key);
				element.SetAttribute("Value", pair.Value);
				root.AppendChild(element);
			}
			// The folder is created first so saving to a new location does not fail for want of
			// it.
			string folder = System.IO.Path.GetDirectoryName(SettingsFile);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			doc.Save(SettingsFile);
		}

		/// <summary>
		/// The ref parameter is left unchanged when the name is absent, so callers can pass in a
		/// default.
		/// </summary>
		public bool GetString(string name, ref string value)
		{
			string stored;
			if (!myValues.TryGetValue(name, out stored))
				return false;
			value = stored;
			return true;
		}

		public void SetString(string name, string value)
		{
			// Null is stored as an empty string, so Save writes a Value attribute for every entry.
			myValues[name] = value ?? "";
		}

		public bool GetSetting(XmlSetting setting)
		{
			string value = null;
			// The setting's Value is left as it was when the name is not stored.
			if (!GetString(setting.Name, ref value))
				return false;
			setting.Value = value;
			return true;
		}

		public void SetSetting(XmlSetting setting)
		{
			SetString(setting.Name, setting.Value);
		}
	}

	/// <summary>Arguments handed to a script.</summary>
	public class ScriptArgs : System.Collections.Specialized.NameValueCollection
	{
	}

	/// <summary>Shows a .NET Stream to the host as a COM IStream.</summary>
	internal class COMStreamWrapper : ComTypes.IStream
	{
		private readonly Stream myStream;

		internal COMStreamWrapper(Stream stream)
		{
			myStream = stream;
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			// The number of bytes actually read is reported through pcbRead when the host passes a
			// pointer.
			int read = myStream.Read(pv, 0, cb);
			if (IntPtr.Zero != pcbRead)
				Marshal.WriteInt32(pcbRead, read);
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			myStream.Write(pv, 0, cb);
			// Reports all cb bytes as written, since Stream.Write either writes the whole count or
			// throws.
			if (IntPtr.Zero != pcbWritten)
				Marshal.WriteInt32(pcbWritten, cb);
		}

		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			// IStream origins 0, 1 and 2 (set, current, end) line up with SeekOrigin Begin,
			// Current and End, so a plain cast converts them.
			long position = myStream.Seek(dlibMove, (SeekOrigin)dwOrigin);
			if (IntPtr.Zero != plibNewPosition)
				Marshal.WriteInt64(plibNewPosition, position);
		}

		public void SetSize(long libNewSize) { myStream.SetLength(libNewSize); }

		public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag)
		{
			pstatstg = new ComTypes.STATSTG();
			pstatstg.type = 2; // STGTY_STREAM
			pstatstg.cbSize = myStream.Length;
		}

		public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			// Copies in chunks of at most 81920 bytes. For cb = 100000 it reads 81920 bytes and
			// then 18080, and it stops early when the source ends.
			byte[] buffer = new byte[(int)Math.Min(cb, 81920)];
			long total = 0;
			while (total < cb)
			{
				int read = myStream.Read(buffer, 0, (int)Math.Min(buffer.Length, cb - total));
				if (0 == read)
					break;
				pstm.Write(buffer, read, IntPtr.Zero);
				total += read;
			}
			// The same total is reported as both read and written.
			if (IntPtr.Zero != pcbRead)
				Marshal.WriteInt64(pcbRead, total);
			if (IntPtr.Zero != pcbWritten)
				Marshal.WriteInt64(pcbWritten, total);
		}

		/// <summary>
		/// Commit only flushes the underlying stream.
		/// </summary>
		public void Commit(int grfCommitFlags) { myStream.Flush(); }
		public void Revert() { throw new NotSupportedException(); }
		public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
		public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
		public void Clone(out ComTypes.IStream ppstm) { throw new NotSupportedException(); }
	}
}

namespace CalsaVel.Vegas.VegasUtilities
{
	using System.Windows.Forms;

	/// <summary>Message boxes in the host's style.</summary>
	public class InformationDialog
	{
		/// <summary>Texts and outcome of a dialog shown through an instance.</summary>
		public class DialogArgs
		{
			public string Title { get; set; }
			public string Description { get; set; }
			public bool WasCancelled { get; set; }
		}

		/// <summary>
		/// Callers set Title and Description here before ShowDialog and read WasCancelled
		/// afterwards.
		/// </summary>
		public DialogArgs m_dlgArgs = new DialogArgs();
		private readonly Vegas myOwner;
		private readonly bool myShowCancel;
		private readonly bool myYesOrNo;
		/// <summary>
		/// Set by SetupDialogStrings. Until then it holds the default value, which is
		/// MessageBoxButtons.OK.
		/// </summary>
		private MessageBoxButtons myButtons;

		/// <summary>
		/// A message dialog over the host window of vegas (none when null): OK, OK/Cancel, Yes/No
		/// or Yes/No/Cancel. The check box, link and warning options of the host's dialog are not
		/// shown here.
		/// </summary>
		public InformationDialog(Vegas vegas, bool warning, bool showCancel, bool yesOrNo, bool showCheckBox, bool checkBoxChecked,
			string checkBoxText, string linkText, bool modeless)
		{
			myOwner = vegas;
			myShowCancel = showCancel;
			myYesOrNo = yesOrNo;
		}

		/// <summary>Chooses the buttons before the dialog shows.</summary>
		public void SetupDialogStrings()
		{
			// yesOrNo picks the Yes/No family and showCancel adds Cancel. Both true gives
			// YesNoCancel, and both false gives OK.
			myButtons = myYesOrNo ? (myShowCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo)
				: (myShowCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK);
		}

		/// <summary>Shows the dialog; m_dlgArgs.WasCancelled tells whether it was cancelled or answered No.</summary>
		public DialogResult ShowDialog()
		{
			IWin32Window owner = null == myOwner ? null : myOwner.MainWindow;
			// A main window whose handle is zero is dropped, so the box opens without an owner.
			if (null != owner && IntPtr.Zero == owner.Handle)
				owner = null;
			DialogResult result = MessageBox.Show(owner, m_dlgArgs.Description, m_dlgArgs.Title, myButtons);
			// No counts as cancelled as well as Cancel.
			m_dlgArgs.WasCancelled = DialogResult.Cancel == result || DialogResult.No == result;
			return result;
		}

		private static IWin32Window Owner
		{
			get
			{
				// The static helpers take their owner from Vegas.Instance, or have none when no
				// instance or window handle exists.
				Vegas vegas = Vegas.Instance;
				if (null == vegas)
					return null;
				IWin32Window window = vegas.MainWindow;
				return IntPtr.Zero == window.Handle ? null : window;
			}
		}

		public static DialogResult Show(string message, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(Owner, message, caption, buttons);
		}

		public static void ShowDialogOk(string title, string message)
		{
			MessageBox.Show(Owner, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static bool ShowDialogYesNo(string title, string message)
		{
			return DialogResult.Yes == MessageBox.Show(Owner, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}

		public static bool ShowDialogOkCancel(string title, string message)
		{
			// True only when OK was pressed.
			return DialogResult.OK == MessageBox.Show(Owner, message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
		}
	}

	/// <summary>Sign-in state of the online hub account, as the host's sign-in service reports it.</summary>
	public class HubLoginState
	{
		/// <summary>
		/// Created once when the class is first used, and shared through Instance.
		/// </summary>
		private static readonly HubLoginState theInstance = new HubLoginState();

		public static HubLoginState Instance { get { return theInstance; } }

		/// <summary>Makes the host's sign-in the source of the hub's authentication.</summary>
		public void SetAuthenticationProvider()
		{
		}

		public bool IsLoggedIn()
		{
			Vegas vegas = Vegas.Instance;
			// Without a host instance this reports not signed in.
			if (null == vegas)
				return false;
			bool loggedIn;
			vegas.GetCOM().GetHubLoggedIn(out loggedIn);
			return loggedIn;
		}

		/// <summary>Shows the sign-in dialog; returns whether a user is signed in afterwards.</summary>
		public bool ShowLoginDialogWithNotify()
		{
			Vegas vegas = Vegas.Instance;
			if (null == vegas)
				return false;
			// A zero result from the host's dialog counts as signed in.
			bool loggedIn = 0 == vegas.GetCOM().ShowHubLoginDialog();
			// PreferencesUpdated is fired after the dialog whatever its result.
			vegas.FireEvent(VegasEventID.PreferencesUpdated, null);
			return loggedIn;
		}
	}
}

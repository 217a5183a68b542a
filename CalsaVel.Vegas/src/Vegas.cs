/*
 * Wraps the host engine's IVegasCOM interface in the object model that scripts and modules use.
 * Constructing Vegas records it as the static instance that the COM helpers, LRZ, DomainManager
 * and DockableControl reach. Many members forward one engine call and convert its out values or
 * result codes. The Project and Renderers wrappers are cached lazily, and ProjectChanged drops
 * them whenever a project is opened, created or closed, so the next access fetches fresh ones.
 * Host events arrive through FireEvent and are passed on as .NET events, while dock views and
 * worker threads are kept in lists so they can be found, closed or joined later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// The application object handed to scripts and modules. The host builds one over its
	/// IVegasCOM engine; it is then the process-wide instance behind Vegas.COM, DomainManager and
	/// Project.ActiveProject.
	/// </summary>
	public class Vegas
	{
		/// <summary>
		/// Set by the most recent constructor call, so a second Vegas replaces the first for every
		/// static path.
		/// </summary>
		private static Vegas theVegas;
		private readonly IVegasCOM myCOM;
		private Project myProject;
		private Transport myTransport;
		private FileUtilities myFileUtilities;
		private Renderers myRenderers;
		/// <summary>
		/// Controls loaded through LoadDockView. An entry is removed when the control raises Closed
		/// or is closed through CloseDockView.
		/// </summary>
		private readonly List<DockableControl> myDockViews = new List<DockableControl>();

		public Vegas(IVegasCOM com)
		{
			if (null == com)
				throw new ArgumentNullException("com");
			myCOM = com;
			// theVegas is assigned before Script.Host runs, so code reached from that call already
			// sees this instance through Instance and the static helpers.
			theVegas = this;
			Script.Host(this);
		}

		/// <summary>
		/// Null until the first Vegas is constructed, and callers such as DomainManager.GetVegas
		/// pass that null on.
		/// </summary>
		internal static Vegas Instance { get { return theVegas; } }

		internal IVegasCOM GetCOM() { return myCOM; }

		#region static helpers

		/// <summary>Localized string for key, from the host's string table.</summary>
		public static string LRZ(string key, CultureInfo culture = null)
		{
			// Without an instance there is no string table, so the key is returned unchanged. A
			// null culture sends LCID 0 to the engine.
			if (null == theVegas || null == key)
				return key;
			string value;
			theVegas.myCOM.LRZ(key, null == culture ? 0 : culture.LCID, out value);
			// If the engine returns a null value, the key is returned instead.
			return value ?? key;
		}

		/// <summary>
		/// Both checks throw ArgumentException with localized text. Example: "C:\out\movie.mp4"
		/// passes. "C:\out\" has an empty file name, and "movie.mp4" has an empty directory part,
		/// so both of those throw.
		/// </summary>
		public static void ValidateOutputFile(string path)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentException(LRZ("errInvalidOutputFile"));
			ValidateDirectoryString(System.IO.Path.GetDirectoryName(path));
			if (string.IsNullOrEmpty(System.IO.Path.GetFileName(path)))
				throw new ArgumentException(LRZ("errInvalidOutputFile"));
		}

		public static void ValidateDirectoryString(string path)
		{
			// Only checks for invalid path characters; it does not check whether the directory
			// exists.
			if (string.IsNullOrEmpty(path) || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
				throw new ArgumentException(LRZ("errInvalidDirectory"));
		}

		/// <summary>
		/// Each access returns the same shared object.
		/// </summary>
		public static TutorIDs TutorIDs { get { return TutorIDs.Instance; } }

		/// <summary>
		/// Calls into the host engine that need no Vegas instance; also the GUIDs of the COM
		/// classes the host creates from module assemblies.
		/// </summary>
		public static class COM
		{
			public const string ListOfSyncFiles = "5B1A6C2E-7D3F-4E8A-9B0C-1D2E3F4A5B6C";
			public const string GetListOfFiles = "6C2B7D3F-8E4A-4F9B-8C1D-2E3F4A5B6C7D";

			/// <summary>
			/// Every forwarder below goes through this getter, so each one throws
			/// InvalidOperationException when no Vegas has been constructed.
			/// </summary>
			private static IVegasCOM Engine
			{
				get
				{
					if (null == theVegas)
						throw new InvalidOperationException("No Vegas instance.");
					return theVegas.myCOM;
				}
			}

			public static void PostFrameCommand(uint commandID) { Engine.PostFrameCommand(commandID); }
			public static int ShowHelp(IntPtr hwnd, uint helpID) { return Engine.ShowHelp(hwnd, helpID); }
			public static void SuppressUndoBlockCheck(bool suppress) { Engine.SuppressUndoBlockCheck(suppress); }
			public static void GetScaleFactor(out double scale) { Engine.GetScaleFactor(out scale); }
			public static void GetInterfaceType(out InterfaceType type) { Engine.GetInterfaceType(out type); }
			public static void GetMainToolBarHIL(out IntPtr standard, out IntPtr hot, out IntPtr disabled) { Engine.GetMainToolBarHIL(out standard, out hot, out disabled); }
			public static void GetSlideshowToolBarHIL(out IntPtr standard, out IntPtr hot, out IntPtr disabled, out IntPtr imageX, out IntPtr imageY) { Engine.GetSlideshowToolBarHIL(out standard, out hot, out disabled, out imageX, out imageY); }
			public static int GetLanguageID() { return Engine.GetLanguageID(); }
			public static void GetLastAddPicturesDirectory(out string path) { Engine.GetLastAddPicturesDirectory(out path); }
			public static void SetLastAddPicturesDirectory(string path) { Engine.SetLastAddPicturesDirectory(path); }
			public static void GetReduceInterlaceSlideshowEvents(out bool value) { Engine.GetReduceInterlaceSlideshowEvents(out value); }
			public static void GetSpecialPrefsPath(SpecialPrefsPathID id, out string path) { Engine.GetSpecialPrefsPath(id, out path); }
			public static void SetSpecialPrefsPath(SpecialPrefsPathID id, string path) { Engine.SetSpecialPrefsPath(id, path); }
			public static void SetSelectedEventFxId(int effectIndex) { Engine.SetSelectedEventFxId(effectIndex); }
			public static void TutorNotify(uint tutorID) { Engine.TutorNotify(tutorID); }
			public static void VATrack(string category, string action, string label, string value) { Engine.VATrack(category, action, label, value); }
			public static void CancelProgMan() { Engine.CancelProgMan(); }
		}

		#endregion

		#region application

		public Project Project
		{
			get
			{
				// One wrapper for the open project; the project events and the open/new calls drop it.
				if (null == myProject)
				{
					IProjectCOM com;
					myCOM.GetProjectCOM(out com);
					// When the engine has no project, the property returns null and asks again on
					// the next access.
					if (null != com)
						myProject = new Project(myCOM, com);
				}
				return myProject;
			}
		}

		public CultureInfo AppCultureInfo
		{
			get
			{
				string name;
				myCOM.GetAppCultureName(out name);
				// A null or empty culture name from the engine falls back to the thread's current
				// UI culture. A name .NET does not know makes the CultureInfo constructor throw.
				return string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : new CultureInfo(name);
			}
		}

		public string GetApplicationDataPath(Environment.SpecialFolder folder)
		{
			string path;
			// The enum value is passed to the engine as its integer.
			myCOM.GetApplicationDataPath((int)folder, out path);
			return path;
		}

		public string InstallationDirectory
		{
			get { string path; myCOM.GetInstallationDirectory(out path); return path; }
		}

		/// <summary>
		/// Both names come from one engine call; this property and LongAppName each keep one and
		/// discard the other.
		/// </summary>
		public string ShortAppName
		{
			get { string shortName, longName; myCOM.GetAppNames(out shortName, out longName); return shortName; }
		}

		public string LongAppName
		{
			get { string shortName, longName; myCOM.GetAppNames(out shortName, out longName); return longName; }
		}

		public void GetVersionInfo(out uint major, out uint minor, out uint patch)
		{
			int comMajor, comMinor, comPatch;
			myCOM.GetVersionInfo(out comMajor, out comMinor, out comPatch);
			// The engine reports signed ints and the casts reinterpret them, so a negative value
			// becomes a large uint (for example, -1 becomes 4294967295).
			major = (uint)comMajor;
			minor = (uint)comMinor;
			patch = (uint)comPatch;
		}

		/// <summary>
		/// All three license flags come from one engine call, and each of the three properties
		/// keeps only one of them.
		/// </summary>
		public bool IsTrialMode
		{
			get { bool trial, demo, subscription; myCOM.GetLicenseState(out trial, out demo, out subscription); return trial; }
		}

		public bool IsDemoMode
		{
			get { bool trial, demo, subscription; myCOM.GetLicenseState(out trial, out demo, out subscription); return demo; }
		}

		public bool IsSubscriptionLicense
		{
			get { bool trial, demo, subscription; myCOM.GetLicenseState(out trial, out demo, out subscription); return subscription; }
		}

		public bool IsResetPrefs
		{
			get { bool value; myCOM.GetIsResetPrefs(out value); return value; }
			set { myCOM.SetIsResetPrefs(value); }
		}

		/// <summary>
		/// The overload is chosen by the enum type of id, and each one goes to the matching typed
		/// engine getter or setter.
		/// </summary>
		public bool GetPreference(TPreferenceBOOLType id) { bool value; myCOM.GetPreferenceBool(id, out value); return value; }
		public int GetPreference(TPreferenceIntType id) { int value; myCOM.GetPreferenceInt(id, out value); return value; }
		public uint GetPreference(TPreferenceUnsignedIntType id) { uint value; myCOM.GetPreferenceUInt(id, out value); return value; }
		public string GetPreference(TPreferenceStringType id) { string value; myCOM.GetPreferenceString(id, out value); return value; }
		public void SetPreference(TPreferenceBOOLType id, bool value) { myCOM.SetPreferenceBool(id, value); }
		public void SetPreference(TPreferenceIntType id, int value) { myCOM.SetPreferenceInt(id, value); }
		public void SetPreference(TPreferenceUnsignedIntType id, uint value) { myCOM.SetPreferenceUInt(id, value); }
		public void SetPreference(TPreferenceStringType id, string value) { myCOM.SetPreferenceString(id, value); }

		public string GetRecentProjectPath(int index)
		{
			string path;
			myCOM.GetRecentProjectPath(index, out path);
			return path;
		}

		public uint GetTrackColor(int colorID)
		{
			uint argb;
			myCOM.GetTrackColor(colorID, out argb);
			return argb;
		}

		public void LogEvent(string message) { myCOM.LogEvent(message); }

		/// <summary>Starts a new project; false when the host made none.</summary>
		public bool NewProject()
		{
			IProjectCOM com;
			myCOM.NewProject(out com);
			// ProjectChanged runs whatever the outcome, so the cached Project and Renderers are
			// dropped even when the host made no project.
			ProjectChanged();
			return null != com;
		}

		public bool OpenProject(string path)
		{
			// Only a zero result code counts as success; any other code, including a positive one,
			// returns false.
			bool ok = 0 == myCOM.OpenProject(path);
			ProjectChanged();
			return ok;
		}

		public bool OpenFile(string path)
		{
			bool ok = 0 == myCOM.OpenFile(path);
			ProjectChanged();
			return ok;
		}

		public DialogResult OpenFileDialog()
		{
			// The engine's integer result is cast directly to DialogResult, so it has to use the
			// same numeric values as that enum.
			return (DialogResult)myCOM.ShowOpenFileDialog();
		}

		/// <summary>Reads a project file without opening it in the host.</summary>
		public Project ReadProject(string path)
		{
			// The read goes through the active project's COM object, so it fails with
			// errCreateProj when no project is open.
			Project active = Project;
			if (null == active)
				throw new ApplicationException(LRZ("errCreateProj"));
			IProjectCOM com;
			active.GetCOM().ReadProject(path, null, out com);
			if (null == com)
				throw new ApplicationException(LRZ("errCreateProj"));
			// The returned Project is a separate wrapper; it is not cached and does not become the
			// active project.
			return new Project(myCOM, com);
		}

		/// <summary>
		/// Defaults to neither adding the file to the timeline nor importing it as a take.
		/// </summary>
		public bool ImportFile(string path) { return ImportFile(path, false, false); }

		public bool ImportFile(string path, bool addToTimeline, bool asTake)
		{
			return 0 == myCOM.ImportFile(path, addToTimeline, asTake);
		}

		public void UpdateUI() { myCOM.UpdateUI(); }
		public void UpdateUI_Ex() { myCOM.UpdateUI(); }
		/// <summary>Waits until the queued progress workers have ended, then lets the host go idle.</summary>
		public void WaitForIdle()
		{
			System.Threading.Thread[] workers;
			// The list is copied and cleared under the lock, so the joins happen outside the lock.
			// Workers queued while this method waits are not joined by this call.
			lock (myWorkers) { workers = myWorkers.ToArray(); myWorkers.Clear(); }
			foreach (System.Threading.Thread worker in workers)
				if (worker != System.Threading.Thread.CurrentThread)
					worker.Join();
			// The engine is asked to go idle only after every copied worker has ended.
			myCOM.WaitForIdle();
		}

		public void SignalNewListOfSyncFiles() { myCOM.SignalNewListOfSyncFiles(); }

		public void SetScopeThresholds(bool active, double minThreshold, double maxThreshold)
		{
			myCOM.SetScopeThresholds(active, minThreshold, maxThreshold);
		}

		public FileUtilities FileUtilities
		{
			get
			{
				if (null == myFileUtilities)
					myFileUtilities = new FileUtilities(myCOM);
				return myFileUtilities;
			}
		}

		/// <summary>Draws the best thumbnail of the file into bits; frameNanos is the time of the frame used.</summary>
		public void GetBestThumbForFile(string path, IntPtr bits, int width, int height, out long frameNanos)
		{
			// A negative HRESULT is turned into the matching .NET exception. Success codes,
			// including positive ones, return normally.
			int hr = myCOM.GetBestThumbForFile(path, bits, width, height, out frameNanos);
			if (MS.Failed(hr))
				Marshal.ThrowExceptionForHR(hr);
		}

		/// <summary>Draws the best thumbnail of the file into bits; hr is the host's result code.</summary>
		public void GetBestThumbForFile(string path, IntPtr bits, int width, int height, out int hr)
		{
			long frameNanos;
			// No result code is turned into an exception here; the caller checks hr instead.
			hr = myCOM.GetBestThumbForFile(path, bits, width, height, out frameNanos);
		}

		public bool GetVideoResolution(string path, ref uint width, ref uint height)
		{
			int w, h;
			// On a nonzero code, width and height keep the values the caller passed in.
			if (0 != myCOM.GetVideoResolution(path, out w, out h))
				return false;
			width = (uint)w;
			height = (uint)h;
			return true;
		}

		public void PreviewStart(string path) { myCOM.PreviewStart(path); }
		public void PreviewStop() { myCOM.PreviewStop(); }

		#endregion

		#region window and UI

		public IWin32Window MainWindow
		{
			get
			{
				IntPtr hwnd;
				myCOM.GetMainWindowHandle(out hwnd);
				// Each access builds a new wrapper around the handle the engine reports. The
				// wrapper only stores the handle.
				return new NativeWindowHandle(hwnd);
			}
		}

		private class NativeWindowHandle : IWin32Window
		{
			private readonly IntPtr myHandle;
			internal NativeWindowHandle(IntPtr handle) { myHandle = handle; }
			public IntPtr Handle { get { return myHandle; } }
		}

		public double UIScaleFactor()
		{
			double scale;
			myCOM.GetScaleFactor(out scale);
			return scale;
		}

		/// <summary>
		/// Example: size 16 at scale 1.5 gives 24. Math.Round rounds midpoints to even, so 17 gives
		/// 25.5 and rounds to 26, while 15 gives 22.5 and rounds to 22. Each call queries the
		/// engine for the scale.
		/// </summary>
		public int UIScale(int size) { return (int)Math.Round(size * UIScaleFactor()); }

		public int UIGetSplitterWidth()
		{
			int width;
			myCOM.GetSplitterWidth(out width);
			return width;
		}

		public bool UIIsLiteInterface()
		{
			InterfaceType type;
			myCOM.GetInterfaceType(out type);
			// Every interface type other than Dark counts as lite.
			return InterfaceType.Dark != type;
		}

		public void ShowError(string message) { myCOM.ShowError(message, null); }
		public void ShowError(string message, string details) { myCOM.ShowError(message, details); }
		/// <summary>
		/// The exception's full ToString, which includes the stack trace, is sent as the details.
		/// </summary>
		public void ShowError(Exception e) { myCOM.ShowError(e.Message, e.ToString()); }

		public void ShowContextHelp(int helpID) { myCOM.ShowContextHelp(helpID); }

		public void CreatePlexiglass(bool showProgress) { myCOM.CreatePlexiglass(showProgress); }
		public void DestroyPlexiglass() { myCOM.DestroyPlexiglass(); }

		/// <summary>
		/// A control already in the list is not added again and gets no second Closed handler. It
		/// is still shown, and its loaded notification is raised again. Every path that does not
		/// throw returns true.
		/// </summary>
		public bool LoadDockView(DockableControl control)
		{
			if (null == control)
				throw new ArgumentNullException("control");
			if (!myDockViews.Contains(control))
			{
				myDockViews.Add(control);
				// The anonymous handler takes the control out of the list when it raises Closed.
				control.Closed += delegate (object sender, EventArgs args) { myDockViews.Remove(control); };
			}
			myCOM.ShowDockView(control, true);
			control.RaiseLoaded();
			return true;
		}

		public bool ActivateDockView(string instanceName)
		{
			IDockView view;
			if (!FindDockView(instanceName, out view))
				return false;
			// Only views loaded through LoadDockView can be found and activated here.
			myCOM.ShowDockView(view.DockWindow, true);
			return true;
		}

		/// <summary>Whether a dock view of the instance name is loaded.</summary>
		public bool FindDockView(string instanceName)
		{
			IDockView view;
			return FindDockView(instanceName, out view);
		}

		public bool FindDockView(string instanceName, out IDockView dockView)
		{
			dockView = null;
			// The loop does not stop at the first match, so when several controls share an
			// instance name, the one loaded last is returned. The comparison is the ordinal,
			// case-sensitive string equality.
			foreach (DockableControl control in myDockViews)
				if (control.InstanceName == instanceName)
					dockView = control;
			return null != dockView;
		}

		/// <summary>
		/// Called from DockableControl.Close after its closing check. Close then raises Closed, and
		/// the handler added in LoadDockView calls Remove again, which returns false without
		/// effect.
		/// </summary>
		internal void CloseDockView(DockableControl control)
		{
			myCOM.CloseDockView(control);
			myDockViews.Remove(control);
		}

		/// <summary>Lets the user edit a template in the host's dialog; newTemplate is the saved one.</summary>
		public DialogResult ShowRenderTemplateEditDialog(IWin32Window owner, Renderer renderer, RenderTemplate template, out RenderTemplate newTemplate)
		{
			newTemplate = null;
			uint newID;
			// A null owner sends a zero window handle, and a null template sends
			// RenderTemplate.INVALID_ID. The renderer's ID is read, so renderer has to be
			// non-null.
			int hr = myCOM.ShowRenderTemplateEditDialog(null == owner ? IntPtr.Zero : owner.Handle, renderer.ID, null == template ? RenderTemplate.INVALID_ID : template.TemplateID, out newID);
			if (MS.Failed(hr))
				Marshal.ThrowExceptionForHR(hr);
			// A success code other than zero, such as S_FALSE, is treated as a cancel, and
			// newTemplate stays null.
			if (0 != hr)
				return DialogResult.Cancel;
			// The renderer's templates are refreshed before the lookup, so a template just saved
			// by the dialog can be found by newID.
			renderer.Templates.Refresh();
			newTemplate = renderer.Templates.FindByTemplateID(newID);
			return DialogResult.OK;
		}

		#endregion

		#region plug-ins

		public PlugInNode PlugIns { get { return GetPlugInRoot(PlugInType.Root); } }
		public PlugInNode VideoFX { get { return GetPlugInRoot(PlugInType.VideoFilter); } }
		public PlugInNode Transitions { get { return GetPlugInRoot(PlugInType.VideoTransition); } }
		public PlugInNode Generators { get { return GetPlugInRoot(PlugInType.VideoGenerator); } }
		public PlugInNode VideoCompositeFX { get { return GetPlugInRoot(PlugInType.Video2to1); } }
		public PlugInNode AudioFX { get { return GetPlugInRoot(PlugInType.AudioAll); } }

		private PlugInNode GetPlugInRoot(PlugInType type)
		{
			uint nodeID;
			myCOM.GetPlugInRoot(type, out nodeID);
			// Each property access asks the engine for the root ID and builds a new PlugInNode;
			// nothing is cached.
			return new PlugInNode(myCOM, nodeID);
		}

		#endregion

		#region transport and selection

		public Transport Transport
		{
			get
			{
				// Created once and kept across project changes; Transport reads the current
				// Project on each call.
				if (null == myTransport)
					myTransport = new Transport(this);
				return myTransport;
			}
		}

		/// <summary>The edit cursor position.</summary>
		public Timecode Cursor
		{
			get { return Transport.CursorPosition; }
			set { Transport.CursorPosition = value; }
		}

		public Timecode SelectionStart
		{
			// Start and length come from one engine call. SelectionStart and SelectionLength each
			// convert one of them against the current Project.
			get { long start, length; myCOM.GetSelection(out start, out length); return ProjectTimecode.FromNanos(Project, start); }
		}

		public Timecode SelectionLength
		{
			get { long start, length; myCOM.GetSelection(out start, out length); return ProjectTimecode.FromNanos(Project, length); }
		}

		#endregion

		#region rendering and upload

		public Renderers Renderers
		{
			get
			{
				// Built against the Project current at first access. ProjectChanged clears it so
				// the next access wraps the new project.
				if (null == myRenderers)
					myRenderers = new Renderers(Project);
				return myRenderers;
			}
		}

		public RenderStatus Render(RenderArgs args)
		{
			if (null == args)
				throw new ArgumentNullException("args");
			RenderStatus status;
			int hr = myCOM.Render(args, out status);
			// Only a negative HRESULT throws; otherwise the status the engine filled in is
			// returned.
			if (hr < 0)
				Marshal.ThrowExceptionForHR(hr);
			return status;
		}

		/// <summary>
		/// Starts a render in the background (RenderFinished tells its end): Rendering when the host
		/// started it, Waiting when it queued it (S_FALSE), Failed when it refused it.
		/// </summary>
		public RenderStatus BeginRender(RenderArgs args)
		{
			if (null == args)
				throw new ArgumentNullException("args");
			int hr = myCOM.BeginRender(args);
			if (MS.Failed(hr))
				return RenderStatus.Failed;
			// Example: hr 0 gives Rendering, hr 1 gives Waiting, and any negative hr gives Failed
			// without an exception.
			return 0 == hr ? RenderStatus.Rendering : RenderStatus.Waiting;
		}

		public void UploadToOFACommunity(uint communityID, string file, string title, string description, string tags, bool isPrivate)
		{
			myCOM.UploadToOFACommunity(communityID, file, title, description, tags, isPrivate);
		}

		public void CancelUpload() { myCOM.CancelUpload(); }

		#endregion

		#region commands and workers

		/// <summary>Runs the command again through its Invoked path.</summary>
		public void InvokeCommand(CustomCommand command)
		{
			if (null == command)
				throw new ArgumentNullException("command");
			// The call is synchronous, and Invoked handlers run on the caller's thread with
			// EventArgs.Empty.
			command.Invoke();
		}

		public void QueueProgressWorker(ProgressWorker worker)
		{
			if (null == worker)
				throw new ArgumentNullException("worker");
			// Workers run in the background, one thread each, as queued.
			System.Threading.Thread thread = new System.Threading.Thread(worker.Run);
			// A background thread does not keep the process running once the foreground threads
			// have ended.
			thread.IsBackground = true;
			// The thread is listed before it starts, so WaitForIdle can join even a worker that
			// ends right away; Join on a finished thread returns at once.
			lock (myWorkers) myWorkers.Add(thread);
			thread.Start();
		}

		/// <summary>
		/// Shared by QueueProgressWorker and WaitForIdle, which both access it only inside lock on
		/// the list itself.
		/// </summary>
		private readonly List<System.Threading.Thread> myWorkers = new List<System.Threading.Thread>();

		#endregion

		#region events

		public event EventHandler AppInitialized;
		public event EventHandler ProjectClosed;
		public event ProjectOpeningEventHandler ProjectOpening;
		public event EventHandler ProjectOpened;
		public event MissingMediaEventHandler MissingMedia;
		public event SaveProjectHubCollectionEventHandler ProjectSavedHubCollection;
		public event RenderStatusEventHandler RenderStarted;
		public event RenderStatusEventHandler RenderProgress;
		public event RenderStatusEventHandler RenderFinished;
		public event EventHandler TrackCountChanged;
		public event EventHandler TrackStateChanged;
		public event EventHandler TrackEventCountChanged;
		public event EventHandler TrackEventStateChanged;
		public event EventHandler TrackEventTimeChanged;
		public event EventHandler TrackEventDataChanged;
		public event EventHandler TrackSelectionChanged;
		public event EventHandler MediaSelectionChanged;
		public event EventHandler BinInformationChanged;
		public event EventHandler RulerFormatChanged;
		public event EventHandler TimeCursorPositionChanged;
		public event EventHandler ToolbarChanged;
		public event EventHandler UploadStarted;
		public event RenderStatusEventHandler UploadProgress;
		public event StatusLogEventHandler UploadStatus;
		public event RenderStatusEventHandler UploadFinished;
		public event EventHandler VegasHubStatusChanged;

		/// <summary>
		/// Called by the host to raise an application event; comArgs is the event's COM argument
		/// object or null.
		/// </summary>
		public void FireEvent(VegasEventID id, object comArgs)
		{
			// IDs not handled in the switch are ignored. For ProjectOpening, ProjectOpened and
			// ProjectClosed, the cached Project and Renderers are dropped before handlers run, so
			// a handler that reads Project gets a fresh wrapper.
			switch (id)
			{
				case VegasEventID.AppInitialized: Raise(AppInitialized); break;
				case VegasEventID.ProjectOpening:
					ProjectChanged();
					// The argument wrapper is built only when a handler is attached.
					if (null != ProjectOpening) ProjectOpening(this, new ProjectOpeningEventArgs(comArgs));
					break;
				case VegasEventID.ProjectOpened: ProjectChanged(); Raise(ProjectOpened); break;
				case VegasEventID.ProjectClosed: ProjectChanged(); Raise(ProjectClosed); break;
				case VegasEventID.ProjectSaved:
					// ProjectSaved is raised as ProjectSavedHubCollection, and only when comArgs
					// is not null.
					if (null != ProjectSavedHubCollection && null != comArgs) ProjectSavedHubCollection(this, new SaveProjectEventArgs(comArgs));
					break;
				case VegasEventID.MissingMedia:
					if (null != MissingMedia) MissingMedia(this, new MissingMediaEventArgs(comArgs));
					break;
				case VegasEventID.RenderStarted: RaiseStatus(RenderStarted, comArgs); break;
				case VegasEventID.RenderProgress: RaiseStatus(RenderProgress, comArgs); break;
				case VegasEventID.RenderFinished: RaiseStatus(RenderFinished, comArgs); break;
				case VegasEventID.TrackCountChanged: Raise(TrackCountChanged); break;
				case VegasEventID.TrackStateChanged: Raise(TrackStateChanged); break;
				case VegasEventID.TrackEventCountChanged: Raise(TrackEventCountChanged); break;
				case VegasEventID.TrackEventStateChanged: Raise(TrackEventStateChanged); break;
				case VegasEventID.TrackEventTimeChanged: Raise(TrackEventTimeChanged); break;
				case VegasEventID.TrackEventDataChanged: Raise(TrackEventDataChanged); break;
				case VegasEventID.TrackSelectionChanged: Raise(TrackSelectionChanged); break;
				case VegasEventID.MediaSelectionChanged: Raise(MediaSelectionChanged); break;
				case VegasEventID.BinInformationChanged: Raise(BinInformationChanged); break;
				case VegasEventID.RulerFormatChanged: Raise(RulerFormatChanged); break;
				case VegasEventID.TimeCursorPositionChanged: Raise(TimeCursorPositionChanged); break;
				case VegasEventID.ToolbarChanged: Raise(ToolbarChanged); break;
				case VegasEventID.UploadStarted: Raise(UploadStarted); break;
				case VegasEventID.UploadProgress: RaiseStatus(UploadProgress, comArgs); break;
				case VegasEventID.UploadFinished: RaiseStatus(UploadFinished, comArgs); break;
				case VegasEventID.UploadStatus:
					if (null != UploadStatus) UploadStatus(this, new StatusLogEventArgs(comArgs));
					break;
				// The host's PreferencesUpdated event is raised as VegasHubStatusChanged.
				case VegasEventID.PreferencesUpdated: Raise(VegasHubStatusChanged); break;
			}
		}

		private void Raise(EventHandler handler)
		{
			// Handlers run synchronously on the thread that called FireEvent.
			if (null != handler)
				handler(this, EventArgs.Empty);
		}

		private void RaiseStatus(RenderStatusEventHandler handler, object comArgs)
		{
			// Builds new arguments for each event. comArgs that is not an IRenderStatusEventArgs
			// leaves them at their defaults.
			if (null != handler)
				handler(this, new RenderStatusEventArgs(comArgs));
		}

		private void ProjectChanged()
		{
			// Only the project-bound caches are cleared. Transport and FileUtilities are kept.
			myProject = null;
			myRenderers = null;
		}

		#endregion
	}

	/// <summary>Playback and cursor state of the host.</summary>
	public class Transport
	{
		/// <summary>
		/// Holds the Vegas rather than the engine, so each call reaches the engine and the current
		/// Project through it.
		/// </summary>
		private readonly Vegas myVegas;

		internal Transport(Vegas vegas) { myVegas = vegas; }

		private IVegasCOM COM { get { return myVegas.GetCOM(); } }

		public Timecode CursorPosition
		{
			// Positions are converted with FromPositionNanos against the Project read at call
			// time.
			get { long nanos; COM.GetCursorPosition(out nanos); return ProjectTimecode.FromPositionNanos(myVegas.Project, nanos); }
			set
			{
				// A null value throws before the engine is called. Otherwise the Timecode's raw
				// nanoseconds are sent.
				if (null == value)
					throw new ArgumentNullException();
				COM.SetCursorPosition(value.Nanos);
			}
		}

		public Timecode PlayCursorPosition
		{
			get { long nanos; COM.GetPlayCursorPosition(out nanos); return ProjectTimecode.FromPositionNanos(myVegas.Project, nanos); }
		}

		public bool IsPlaying
		{
			get { bool playing; COM.GetIsPlaying(out playing); return playing; }
		}

		public bool LoopMode
		{
			// LoopMode, LoopRegionStart and LoopRegionLength each make their own engine call. If
			// the loop region changes between reads, the three values can come from different
			// states.
			get { long start, length; bool loop; COM.GetLoopRegion(out start, out length, out loop); return loop; }
		}

		public Timecode LoopRegionStart
		{
			get { long start, length; bool loop; COM.GetLoopRegion(out start, out length, out loop); return ProjectTimecode.FromPositionNanos(myVegas.Project, start); }
		}

		public Timecode LoopRegionLength
		{
			get { long start, length; bool loop; COM.GetLoopRegion(out start, out length, out loop); return ProjectTimecode.FromNanos(myVegas.Project, length); }
		}

		public void Play() { COM.Play(); }
		public void Pause() { COM.Pause(); }
		public void Stop() { COM.Stop(); }
		public void ViewCursor(bool center) { COM.ViewCursor(center); }
	}

	/// <summary>File actions the host performs on paths.</summary>
	public class FileUtilities
	{
		private readonly IVegasCOM myCOM;

		internal FileUtilities(IVegasCOM com) { myCOM = com; }

		/// <summary>
		/// Each action is sent to the engine by name as a string, together with one path.
		/// </summary>
		public void EditInVegas(string path) { myCOM.FileAction("EditInVegas", path); }
		public void OpenInAudioEditor(string path) { myCOM.FileAction("OpenInAudioEditor", path); }
		public void OpenInTrimmer(string path) { myCOM.FileAction("OpenInTrimmer", path); }

		public void OpenProperties(string[] paths)
		{
			// Makes one engine call per path, in array order; an empty array does nothing.
			foreach (string path in paths)
				myCOM.FileAction("OpenProperties", path);
		}

		public void GetImageExtensions(out string extensions) { myCOM.GetImageExtensions(out extensions); }
		public void GetFileExtensions(out string extensions) { myCOM.GetFileExtensions(out extensions); }

		/// <summary>
		/// Lets the user pick a folder; selectedDir stays null when the dialog is cancelled.
		/// </summary>
		public void SelectDirectoryDlg(IntPtr hwndOwner, string title, string defaultDir, bool useNet, out string selectedDir)
		{
			// Set before the dialog opens, so a cancel leaves it null.
			selectedDir = null;
			using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
			{
				dlg.Description = title;
				if (!String.IsNullOrEmpty(defaultDir))
					dlg.SelectedPath = defaultDir;
				// A zero handle shows the dialog without an explicit owner. Otherwise the raw
				// handle is wrapped so WinForms can use it as the owner.
				System.Windows.Forms.IWin32Window owner = (hwndOwner != IntPtr.Zero) ? new CalsaVel.RaldaVo.Tools.Win32WindowWrapper(hwndOwner) : null;
				if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog(owner))
					selectedDir = dlg.SelectedPath;
			}
		}
	}

	/// <summary>IDs of the host's tutorials.</summary>
	public class TutorIDs
	{
		internal static readonly TutorIDs Instance = new TutorIDs();
		public uint TUTOR_ID_SLIDESHOW { get { return 1; } }
	}

	/// <summary>
	/// Gives code in any part the process-wide Vegas instance, and keeps the tutorial callbacks
	/// the host asks for by key.
	/// </summary>
	public class DomainManager
	{
		public delegate Rectangle TutorRectHandler();
		public delegate bool TutorProceedHandler();

		/// <summary>
		/// Created once when the type is initialized; VegasDomainManager hands out only this
		/// object.
		/// </summary>
		private static readonly DomainManager theManager = new DomainManager();
		/// <summary>
		/// Maps each key to its callbacks in registration order. Adding the same delegate twice
		/// keeps both entries.
		/// </summary>
		private readonly Dictionary<string, List<Delegate>> myTutorCallbacks = new Dictionary<string, List<Delegate>>();

		public static DomainManager VegasDomainManager { get { return theManager; } }

		/// <summary>
		/// Returns null until a Vegas has been constructed.
		/// </summary>
		public Vegas GetVegas() { return Vegas.Instance; }

		public void SetTutorCallback(string key, Delegate callback)
		{
			List<Delegate> list;
			// A new key first gets an empty list, so later registrations under it append to that
			// list.
			if (!myTutorCallbacks.TryGetValue(key, out list))
				myTutorCallbacks[key] = list = new List<Delegate>();
			list.Add(callback);
		}

		public void RemoveTutorCallback(string key)
		{
			// Drops all callbacks under the key at once; an unknown key is ignored.
			myTutorCallbacks.Remove(key);
		}

		/// <summary>The callbacks registered under key (for the host's tutorial).</summary>
		public Delegate[] GetTutorCallbacks(string key)
		{
			List<Delegate> list;
			// Returns a copy, so later registrations do not change arrays already handed out. An
			// unknown key gives an empty array.
			return myTutorCallbacks.TryGetValue(key, out list) ? list.ToArray() : new Delegate[0];
		}
	}

	/// <summary>A module the host loads: it hands out its commands.</summary>
	public interface ICustomCommandModule
	{
		void InitializeModule(Vegas vegas);
		ICollection GetCustomCommands();
	}

	/// <summary>A command a module adds to the host's menus, toolbars and key bindings.</summary>
	public class CustomCommand
	{
		private readonly CommandCategory myCategory;
		private readonly string myName;
		private string myDisplayName;

		/// <summary>Arguments the host passes with an invocation (e.g. a COM object).</summary>
		public class CustomScriptArgs : EventArgs
		{
			public CustomScriptArgs(object argsObj) { ArgsObj = argsObj; }
			public object ArgsObj { get; private set; }
		}

		public CustomCommand(CommandCategory category, string name)
		{
			myCategory = category;
			myName = name;
			// All three placement flags start out true.
			CanAddToMenu = true;
			CanAddToToolbar = true;
			CanAddToKeybindings = true;
		}

		public CommandCategory Category { get { return myCategory; } }
		public string Name { get { return myName; } }

		public string DisplayName
		{
			// Until DisplayName is set it reads as Name, and setting it to null restores that.
			get { return myDisplayName ?? myName; }
			set { myDisplayName = value; }
		}

		public bool CanAddToMenu { get; set; }
		public bool CanAddToToolbar { get; set; }
		public bool CanAddToKeybindings { get; set; }
		public bool Checked { get; set; }

		public event EventHandler Invoked;
		public event EventHandler MenuPopup;

		/// <summary>Called by the host when the user picks the command.</summary>
		public void Invoke() { OnInvoked(EventArgs.Empty); }

		/// <summary>
		/// Null args are replaced with EventArgs.Empty, so Invoked handlers get no null from either
		/// Invoke overload.
		/// </summary>
		public void Invoke(EventArgs args) { OnInvoked(args ?? EventArgs.Empty); }

		/// <summary>Called by the host before it shows the command in a menu.</summary>
		public void RaiseMenuPopup()
		{
			if (null != MenuPopup)
				MenuPopup(this, EventArgs.Empty);
		}

		/// <summary>
		/// A subclass can override this to act before, or instead of, raising Invoked.
		/// </summary>
		protected virtual void OnInvoked(EventArgs args)
		{
			if (null != Invoked)
				Invoked(this, args);
		}
	}

	/// <summary>
	/// A WinForms control the host shows in a dockable window. The host calls OnAppWindowClosing
	/// when the application closes.
	/// </summary>
	/// <summary>A dock view the host shows; DockWindow is its control.</summary>
	public interface IDockView
	{
		DockableControl DockWindow { get; }
	}

	/// <summary>
	/// Marks the class as code-only, so Visual Studio opens it in the code editor instead of the
	/// visual designer.
	/// </summary>
	[DesignerCategory("Code")]
	public class DockableControl : UserControl, IDockView
	{
		protected Vegas myVegas;
		/// <summary>
		/// 400 by 300, used both as the WinForms DefaultSize and as the initial
		/// DefaultFloatingSize.
		/// </summary>
		protected Size myDefaultSize = new Size(400, 300);
		private readonly string myInstanceName;

		public DockableControl(string instanceName)
		{
			myInstanceName = instanceName;
			// The Vegas instance is looked up during construction. A control built before any
			// Vegas exists keeps a null myVegas, and Close then skips the host call.
			myVegas = DomainManager.VegasDomainManager.GetVegas();
			DefaultFloatingSize = myDefaultSize;
		}

		public string InstanceName { get { return myInstanceName; } }

		public DockableControl DockWindow { get { return this; } }

		public virtual string DisplayName { get { return myInstanceName; } }
		public virtual uint DockWindowID { get; set; }
		public virtual bool PersistDockWindowState { get { return true; } }
		public virtual Point DefaultFloatingLocation { get { return Point.Empty; } }
		public Size DefaultFloatingSize { get; set; }
		public CustomCommand AutoLoadCommand { get; set; }

		protected override Size DefaultSize { get { return myDefaultSize; } }

		public event EventHandler Closed;
		public event EventHandler ParentWindowChanged;

		internal void RaiseLoaded() { OnLoaded(EventArgs.Empty); }

		protected virtual void OnLoaded(EventArgs args) { }

		/// <summary>The host calls this when the application window is about to close.</summary>
		public void AppWindowClosing(CancelEventArgs args) { OnAppWindowClosing(args); }

		/// <summary>
		/// By default the application-close path runs the same OnClosing hook as Close, so one
		/// override handles both.
		/// </summary>
		protected virtual void OnAppWindowClosing(CancelEventArgs args) { OnClosing(args); }

		protected virtual void OnClosing(CancelEventArgs args) { }

		/// <summary>The host calls this on a double click on the window caption.</summary>
		public void CaptionDoubleClick(CaptionDoubleClickEventArgs args) { OnCaptionDoubleClick(args); }

		protected virtual void OnCaptionDoubleClick(CaptionDoubleClickEventArgs args) { }

		protected void ResumeCloseAppWindow(CancelEventArgs args)
		{
			// Closes the Form that contains the control; nothing happens when the control is not
			// on a form.
			Form form = FindForm();
			if (null != form)
				form.Close();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// ParentWindowChanged is raised after the base handling, so handlers see the new
			// Parent.
			if (null != ParentWindowChanged)
				ParentWindowChanged(this, EventArgs.Empty);
		}

		public void BringToTop()
		{
			Form form = FindForm();
			if (null != form)
				form.BringToFront();
		}

		public void SetFocusToMainTrackView()
		{
			// MainWindow asks the engine for a new wrapper on each access, so the condition and
			// the lookup below make three engine calls.
			if (null != myVegas && null != myVegas.MainWindow && IntPtr.Zero != myVegas.MainWindow.Handle)
			{
				// Control.FromHandle returns null for a window that is not a WinForms control in
				// this process, and then nothing gets focus.
				Control main = Control.FromHandle(myVegas.MainWindow.Handle);
				if (null != main)
					main.Focus();
			}
		}

		/// <summary>Closes the dock window and raises Closed.</summary>
		public void Close()
		{
			CancelEventArgs args = new CancelEventArgs();
			// A subclass can set Cancel in OnClosing to keep the window open. Then neither the
			// host nor the Closed handlers are told anything.
			OnClosing(args);
			if (args.Cancel)
				return;
			// The host closes the window and the list entry is removed before the Closed handlers
			// run.
			if (null != myVegas)
				myVegas.CloseDockView(this);
			if (null != Closed)
				Closed(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Groups the edits made while it is alive into one undo step of the project (UndoBlockEx's
	/// behaviour, under the name scripts use).
	/// </summary>
	public class UndoBlock : UndoBlockEx
	{
		public UndoBlock(Project project, string label) : base(project, label)
		{
		}

		/// <summary>
		/// Passes whatever Project.ActiveProject returns to the base constructor.
		/// </summary>
		public UndoBlock(string label) : this(Project.ActiveProject, label)
		{
		}
	}

	/// <summary>Arguments of a ProgressWorker's DoWork handler.</summary>
	public class ProgressEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Runs DoWork handlers and reports their progress through the status events.
	/// </summary>
	public class ProgressWorker
	{
		private long myProgress;
		private string myProgressText;

		public event ProgressEventHandler DoWork;
		public event EventHandler StatusBegin;
		public event EventHandler StatusUpdate;
		public event EventHandler StatusEnd;

		public ProgressWorker()
		{
			// ProgressMax starts at 100, so until it is changed, Progress reads directly as a
			// percentage.
			ProgressMax = 100;
		}

		public bool Canceled { get; private set; }

		/// <summary>
		/// Only sets a flag; DoWork handlers have to check Canceled themselves to stop early.
		/// </summary>
		public void Cancel() { Canceled = true; }

		public long ProgressMax { get; set; }

		public long Progress
		{
			get { return myProgress; }
			// Every assignment raises StatusUpdate, even when the value is unchanged. When set
			// from DoWork, the handlers run on the worker thread.
			set { myProgress = value; RaiseEvent(StatusUpdate); }
		}

		public string ProgressText
		{
			get { return myProgressText; }
			set { myProgressText = value; RaiseEvent(StatusUpdate); }
		}

		public int PercentComplete
		{
			// Example: Progress 250 with ProgressMax 1000 gives 100 * 250 / 1000 = 25. The
			// multiplication in long comes first, so small ratios are not cut to 0 before scaling.
			// A ProgressMax of 0 or less gives 0 instead of dividing by zero.
			get { return ProgressMax <= 0 ? 0 : (int)(100L * myProgress / ProgressMax); }
		}

		internal void Run()
		{
			// Runs on the thread made by QueueProgressWorker. StatusEnd is raised in finally, so
			// it follows StatusBegin even when a DoWork handler throws, and that exception then
			// continues up the worker thread.
			RaiseEvent(StatusBegin);
			try
			{
				if (null != DoWork)
					DoWork(this, new ProgressEventArgs());
			}
			finally
			{
				RaiseEvent(StatusEnd);
			}
		}

		private void RaiseEvent(EventHandler handler)
		{
			if (null != handler)
				handler(this, EventArgs.Empty);
		}
	}

	/// <summary>State of a render or upload reported by the host.</summary>
	public class RenderStatusEventArgs : EventArgs
	{
		public readonly RenderStatus Status;
		public readonly int PercentComplete;
		public readonly string ErrorMessage;

		public RenderStatusEventArgs(RenderStatus status)
		{
			// PercentComplete stays 0 and ErrorMessage stays null with this constructor.
			Status = status;
		}

		internal RenderStatusEventArgs(object comArgs)
		{
			// A comArgs that is null or not an IRenderStatusEventArgs leaves every field at its
			// default.
			IRenderStatusEventArgs args = comArgs as IRenderStatusEventArgs;
			if (null == args)
				return;
			Status = args.Status;
			PercentComplete = args.PercentComplete;
			ErrorMessage = args.ErrorMessage;
		}
	}

	/// <summary>Helpers for HRESULT values.</summary>
	internal static class MS
	{
		/// <summary>
		/// Follows the HRESULT sign rule: negative codes are failures, while zero and positive
		/// codes such as S_FALSE count as success.
		/// </summary>
		internal static bool Failed(int hr) { return hr < 0; }
		internal static bool Succeeded(int hr) { return hr >= 0; }
	}
}

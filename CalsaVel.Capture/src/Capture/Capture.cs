/*
 * Hosts the video capture user interface as an abstract skinned panel, and leaves dialogs, disk
 * queries, undo blocks, clip pooling and capture folders to subclasses. InitCaptureController
 * wraps the given device controller, subscribes to all of its device, format, capture and timecode
 * events, then gets host services and UI fonts from the controller's callback. InitSettings must
 * run before InitDeviceInfo, GetProjectSettings or InitialLoad, since they use CapSet without a
 * null check. Device changes go through DeviceStateChanger workers, which call
 * OnDeviceStateChanging and OnDeviceStateChanged to record the state and refresh the controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using ContextMenu = CalsaVel.RaldaVo.Skins.ContextMenu;
using CustomColorTabControl = CalsaVel.RaldaVo.Skins.TabControl;

using CalsaVel.Capture;
using CalsaVel.Capture.Controls;

namespace CalsaVel.Capture
{
	public abstract partial class Capture : CalsaVel.RaldaVo.Skins.Panel
	{
		#region Interface methods needed for specialization.
		/// <summary>
		/// Each subclass supplies these host-specific operations, and the shared capture logic
		/// calls them without knowing the host.
		/// </summary>
		protected abstract void CloseMediaFile(string path);
		protected abstract void BringMediaOnline();

		public abstract int ImageIndexForIconID(IconID id);
		/// <summary>
		/// filterIndex is passed by ref so the dialog can both preselect a filter and report back
		/// the one the user chose.
		/// </summary>
		protected abstract string ShowSelectFileDlg(string title, string filter, string defaultFile, ref int filterIndex);
		protected abstract string ShowCreateFileDlg(string title, string filter, string defaultFile, ref int filterIndex);
		protected abstract string ShowSelectDirectoryDlg(IntPtr hwndOwner, string title, string defaultDir, bool useNet);
		public abstract IWin32Window GetOwnerWindow();
		public abstract IWin32Window GetParentWindow();
		public abstract void SaveFocus();
		public abstract uint GetDiskTotalSpace(string path, uint divisor);
		public abstract uint GetDiskFreeSpace(string path, uint divisor);
		/// <summary>
		/// The result is an IDisposable, so callers can scope the undo block with a using statement
		/// and end it on dispose.
		/// </summary>
		protected abstract IDisposable StartUndoBlock(string label);
		protected abstract void AddClipToPool(Clip clip);
        protected abstract void ChangeAttachedMetaFilename(string metadataFilename, string mediaFilename);

		/// <summary>
		/// createIfNeeded lets a caller ask for the folder path without creating it on disk.
		/// </summary>
		public abstract string GetProjectCaptureDir(bool createIfNeeded);
		public abstract string GetDefaultProjectCaptureDir(bool createIfNeeded);
		public abstract void SetProjectCaptureDir(string dir);
		#endregion

		#region Constants.
		protected const int MinimumClipEditPaneWidth = 378;
		protected const int TimeToRefreshInterval = 250;
		/// <summary>
		/// These give the native preview size until a real format is known, since
		/// myNativeVideoWidth and myNativeVideoHeight start from them.
		/// </summary>
		const int DefaultVideoWidth = 720;
		const int DefaultVideoHeight = 480;
		/// <summary>
		/// VideoPreviewScaleFactor is meant to stay between these bounds (1 to 8) and starts at the
		/// default of 2.
		/// </summary>
		const int MinVideoPreviewScaleFactor = 1;
		const int MaxVideoPreviewScaleFactor = 8;
		const int DefaultVideoPreviewScaleFactor = 2;
		protected const int JogMouseMoveSensitivity = 4;
		protected const int FirstClipEditTabIndex = 1000;
		#endregion

		#region References to shared controller variables.
		/// <summary>
		/// Stays null until InitCaptureController runs, which is why IsLoaded and
		/// IsControllerCapturing test it for null.
		/// </summary>
		protected CaptureController myController = null;
		protected IHostApplication myHostApp = null;
		protected ICreateSMPTETimecode myCreateTimecode = null;
		/// <summary>
		/// Null when the host gives no object or one that is not IVidCapFeedback, and the Media*
		/// notifier methods then do nothing.
		/// </summary>
		protected IVidCapFeedback myVidCapFeedback = null;

		/// <summary>
		/// Null until InitSettings creates it.
		/// </summary>
		protected CaptureSettings CapSet = null;

		/// <summary>
		/// Null means no device is selected, and IsDeviceSelected tests exactly that.
		/// </summary>
		protected DeviceInfo mySelectedDevice = null;
		protected bool myVideoPreviewUnavailable = false;
		protected SubDeviceInfo mySelectedSubDevice = null;

		/// <summary>
		/// Set to Changing by OnDeviceStateChanging and to the target state by
		/// OnDeviceStateChanged, and read by IsLoading, IsLoaded and LocalIsLoaded.
		/// </summary>
		protected DeviceState myCurrentDeviceState;

		IDeckControl myDeckControl = null;
		IAVCDeckControl myAVCDeckControl = null;
		/// <summary>
		/// A flag set whose lowest bit gates all other capabilities, see IsDeckControlEnabled.
		/// </summary>
		protected DeckCapabilities DeckCaps = DeckCapabilities.None;
		protected AVCPlayCaps AVCPlayCapsFwd;
		protected AVCPlayCaps AVCPlayCapsRev;
		#endregion

		#region Data models and fonts.
		public Font LabelFont = Control.DefaultFont;
		public Font TimecodeDisplayFont = Control.DefaultFont;
		/// <summary>
		/// Written into CapSet.Clips by GetProjectSettings and replaced from it by
		/// SetProjectSettings.
		/// </summary>
		protected ArrayList myClips = new ArrayList();
		protected bool IsInitialLoad = true;
		#endregion

		#region Window activation member variables.
		protected bool IsActive = false;
		protected bool IsActivating = false;
		protected bool IsDeactivating = false;
		VideoDeviceCategory.ModLocker myDeactivationModLocker = null;
		#endregion

		#region Imagelist and submenu handles.
		protected ToolBarImageList myToolBarImageList = new ToolBarImageList();
		protected MenuItem myDeviceMenu = null;
		protected MenuItem myTransportMenu = null;
		protected MenuItem myCaptureStartMenuItem = null;
		protected MenuItem myCaptureStopMenuItem = null;
		protected MenuItem myShowShuttleMenuItem = null;
		protected MenuItem myShowJogMenuItem = null;
		protected Bitmap myShuttleThumbImage = null;
		protected Bitmap myShuttleBackImage = null;
		protected Image[] myJogImages = null;
		#endregion

		#region Controls internal to Capture control.
		ToolTip myToolTip;

		protected CalsaVel.RaldaVo.Skins.ToolBar myMainToolBar = new CalsaVel.RaldaVo.Skins.ToolBar();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myPrefsToolBarButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myDiskManagementToolBarButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton mySeekTimecodeToolBarButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myReconnectToCurrentDeviceToolBarButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected ContextMenu myPrefsToolBarButtonMenu = new ContextMenu();

		protected ProgressManager myProgMan = null;

		protected HandlerLock myIgnoreTransportChanges = new HandlerLock();
		protected System.Windows.Forms.Panel myStatusBar;
		protected CalsaVel.RaldaVo.Skins.Label myCaptureStatDisplay = new CalsaVel.RaldaVo.Skins.Label();
		protected CalsaVel.RaldaVo.Skins.Label myLocationDisplay = new CalsaVel.RaldaVo.Skins.Label();
		protected CalsaVel.RaldaVo.Skins.Label myDurationDisplay = new CalsaVel.RaldaVo.Skins.Label();

		protected CalsaVel.RaldaVo.Skins.ToolBar myTransportToolBar;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myPlayButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myPauseButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myStopButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myFRevButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myFFwdButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myStepRevButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myStepFwdButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myRecordButton;
		protected ShuttleControl myShuttleControl;
		protected SlickButton myJogControl;
		protected int myCurrentJogControlImageNdex = 0;

		protected bool myShowClipPanel = true;
		protected System.Windows.Forms.Panel myContentPanel = new CustomColorPanel(Color.FromArgb(35, 35, 35), CalsaVel.RaldaVo.Skins.Skins.Colors.WindowText);
		protected SpVideoPanel myVideoPanel;
		protected bool AutoScalePreview = true;
		protected int myNativeVideoWidth = DefaultVideoWidth;
		protected int myNativeVideoHeight = DefaultVideoHeight;
		/// <summary>
		/// Starts at 1.0 as a neutral aspect until a real format sets it.
		/// </summary>
		protected double myNativeVideoAspect = 1.0;
		protected int VideoPreviewScaleFactor = DefaultVideoPreviewScaleFactor;

		public CustomColorPanel LeftPanel = new CustomColorPanel(CalsaVel.RaldaVo.Skins.Skins.Colors.ControlDark, CalsaVel.RaldaVo.Skins.Skins.Colors.WindowText);
		public System.Windows.Forms.Panel RightPanel = new LightPanel();
		protected Splitter mySplitter = new Splitter();

		protected int myClipInfoLabelWidth = 158;
		protected int myClipEditInputWidth = 92;

		protected Size myClipEditToolbarSize = new Size(72, 22);
		protected Padding DefaultClipEditControlMargin = new Padding(2, 1, 2, 1);

		protected TimecodeControl myTimecodeInBox;
		protected TimecodeControl myTimecodeOutBox;
		protected TimecodeControl myClipLengthBox;

		protected System.Windows.Forms.ComboBox myClipEncodingBox = new CalsaVel.RaldaVo.Skins.ComboBox();

		protected System.Windows.Forms.ComboBox myCaptureDirCombo = new CalsaVel.RaldaVo.Skins.ComboBox();
		protected System.Windows.Forms.Button myBrowseCaptureDirButton = new CalsaVel.RaldaVo.Skins.Button();
		protected System.Windows.Forms.TextBox myClipNameBox = new CalsaVel.RaldaVo.Skins.TextBox();
		protected System.Windows.Forms.TextBox myTapeNameBox = new CalsaVel.RaldaVo.Skins.TextBox();
		protected System.Windows.Forms.TextBox myCommentBox = new CalsaVel.RaldaVo.Skins.TextBox();
		protected System.Windows.Forms.TextBox myRatingBox = new CalsaVel.RaldaVo.Skins.TextBox();

		protected CalsaVel.RaldaVo.Skins.ToolBar myTimecodeInToolBar = new CalsaVel.RaldaVo.Skins.ToolBar();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myLockClipInButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBar myTimecodeOutToolBar = new CalsaVel.RaldaVo.Skins.ToolBar();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myLockClipOutButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBar myClipLogToolBar;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myOpenClipLogButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton mySaveClipLogButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myCaptureClipButton;
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myRemoveClipButton;
		protected CalsaVel.RaldaVo.Skins.ToolBar myClipEditToolBar = new CalsaVel.RaldaVo.Skins.ToolBar();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myLockClipLengthButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myMarkTimecodeInButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myMarkTimecodeOutButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myAddEditClipToLogButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
		protected CalsaVel.RaldaVo.Skins.ToolBarButton myCaptureEditClipButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();

		protected System.Windows.Forms.ListView myClipListView = new CalsaVel.RaldaVo.Skins.ListView();
		protected ContextMenu myClipListViewContextMenu = new ContextMenu();

		protected ClipListViewItemComparer myClipListViewItemComparer = new ClipListViewItemComparer();
		protected HandlerLock myIgnoreClipEditChanges = new HandlerLock();

		protected System.Windows.Forms.TabControl myTabControl = new CustomColorTabControl();
		protected TabPage myClipEditPage = new TabPage();
		protected TabPage myClipLogPage = new TabPage();
		#endregion

		#region Application-managed data.
		protected ArrayList myCaptureClipList = new ArrayList();
		protected DeckMode myCurrentDeckMode = DeckMode.Unknown;
		protected IEditSMPTETimecode myCurrentTimecode = null;
		/// <summary>
		/// Cleared on every completed device state change, so a timecode message has to arrive
		/// again for the newly loaded device.
		/// </summary>
		bool myReceivedTimecodeChangedMessage = false;
		ISMPTETimecode myCaptureStartTime = null;
		IEditSMPTETimecode myDurationTimecode = null;
		bool myCaptureStartTimeNeeded = false;

		protected CaptureStreamFormatInfo myVideoCaptureFormat = null;
		protected SMPTEType mySMPTETypeGuess;
		protected ClipEncoding[] myClipEncodings = null;
		protected ClipEncoding myCurrentClipEncoding = null;
		public string CurrentTapeName;

		protected Clip myCurrentCaptureClip = null;

		protected BatchCaptureWorker myCurrentBatchCaptureWorker = null;
		protected long myCaptureDataRate = 0;
		#endregion

		#region Member variables tag-synchronized after construction.
		protected string myVideoPanelMsgID = null;
		protected System.Windows.Forms.Label myPreviewMsgLabel = null;
		#endregion

		#region Miscellaneous member variables.
		protected List<Control> myTabKeyControls = new List<Control>();
		protected Timer myRefreshTimer = new Timer();
		bool myPauseOnCaptureStop = false;
		protected bool myIsTrackingJog = false;
		protected int myJogTrackStartX = 0;
		protected int myCurrentJogDelta = 0;
		protected bool myPrefsDialogIsShowing = false;
		protected CaptureMediaInfo[] myBatchCaptureMediaList = null;
		protected bool myPromptedForUnselectedDevice = false;
		protected EventHandler myReadyToCloseHandler = null;
		protected bool myDisposed = false;

		protected IntPtr myHILStd = IntPtr.Zero;
		protected IntPtr myHILHot = IntPtr.Zero;
		protected IntPtr myHILDis = IntPtr.Zero;
		#endregion

		#region Capture construction and initialization.
		/// <summary>
		/// Only names and sizes the panel, so the controller, settings and fonts still need
		/// InitCaptureController and InitSettings afterwards.
		/// </summary>
		public Capture()
		{
			InitResources();
			this.Name = LRZ("Capture");
			this.ClientSize = new Size(800, 450);
		}

		/// <summary>
		/// Order matters: InitHostApp must run before InitFonts, which reads fonts through
		/// myHostApp. The controller's callback must implement IHostApplication, because
		/// InitHostApp calls it without a null check. myCreateTimecode is null when the callback
		/// does not also implement ICreateSMPTETimecode.
		/// </summary>
		public void InitCaptureController(IVideoDeviceController controller)
		{
			myController = new CaptureController(controller);
			AddControllerEventHandlers();

			InitHostApp();
			InitFonts();

			myCreateTimecode = myController.Callback as ICreateSMPTETimecode;
		}

		public CaptureController Controller
		{
			get
			{
				return myController;
			}
		}

		/// <summary>
		/// Each subscription here has a matching removal in RemoveControllerEventHandlers. Calling
		/// this twice without removing first would deliver every event to its handler twice.
		/// </summary>
		protected void AddControllerEventHandlers()
		{
			myController.DeviceAvailableEvent += new DeviceInfoEventHandler(HandleDeviceAvailable);
			myController.DeviceUnavailableEvent += new DeviceInfoEventHandler(HandleDeviceUnavailable);
			myController.SubDeviceListChangedEvent += new DeviceInfoEventHandler(HandleSubDeviceListChanged);

			myController.DeckModeChangedEvent += new DeckModeEventHandler(HandleDeckModeChanged);

			myController.CaptureFormatChangedEvent += new CaptureFormatChangedEventHandler(HandleCaptureFormatChanged);
			myController.PreviewFormatChangedEvent += new VideoInfoEventHandler(HandlePreviewFormatChanged);

			myController.CaptureFileBeginningEvent += new CaptureFileEventHandler(HandleCaptureFileBeginning);
			myController.CaptureFileEndedEvent += new CaptureFileEventHandler(HandleCaptureFileEnded);

			myController.CaptureClipBeginningEvent += new CaptureClipEventHandler(HandleCaptureClipBeginning);
			myController.CaptureClipEndedEvent += new CaptureClipEventHandler(HandleCaptureClipEnded);

			myController.CaptureFrameDropped += new FrameCountEventHandler(HandleCaptureFrameDropped);
			myController.CaptureFailed += new CaptureErrorEventHandler(HandleCaptureFailed);

			myController.TimecodeChanged += new TimecodeChangedEventHandler(HandleTimecodeChanged);
		}

		/// <summary>
		/// Unsubscribing with new delegate instances works because C# delegates compare equal when
		/// they have the same target and method.
		/// </summary>
		protected void RemoveControllerEventHandlers()
		{
			myController.DeviceAvailableEvent -= new DeviceInfoEventHandler(HandleDeviceAvailable);
			myController.DeviceUnavailableEvent -= new DeviceInfoEventHandler(HandleDeviceUnavailable);
			myController.SubDeviceListChangedEvent -= new DeviceInfoEventHandler(HandleSubDeviceListChanged);

			myController.DeckModeChangedEvent -= new DeckModeEventHandler(HandleDeckModeChanged);

			myController.CaptureFormatChangedEvent -= new CaptureFormatChangedEventHandler(HandleCaptureFormatChanged);
			myController.PreviewFormatChangedEvent -= new VideoInfoEventHandler(HandlePreviewFormatChanged);

			myController.CaptureFileBeginningEvent -= new CaptureFileEventHandler(HandleCaptureFileBeginning);
			myController.CaptureFileEndedEvent -= new CaptureFileEventHandler(HandleCaptureFileEnded);

			myController.CaptureClipBeginningEvent -= new CaptureClipEventHandler(HandleCaptureClipBeginning);
			myController.CaptureClipEndedEvent -= new CaptureClipEventHandler(HandleCaptureClipEnded);

			myController.CaptureFrameDropped -= new FrameCountEventHandler(HandleCaptureFrameDropped);
			myController.CaptureFailed -= new CaptureErrorEventHandler(HandleCaptureFailed);

			myController.TimecodeChanged -= new TimecodeChangedEventHandler(HandleTimecodeChanged);
		}

		/// <summary>
		/// The feedback object comes back as an untyped out parameter, and the as-cast leaves
		/// myVidCapFeedback null if it does not implement IVidCapFeedback.
		/// </summary>
		protected void InitHostApp()
		{
			myHostApp = myController.Callback as IHostApplication;
			Object theVidCapFeedback = null;
			myHostApp.GetVidCapFeedback(out theVidCapFeedback);
			myVidCapFeedback = theVidCapFeedback as IVidCapFeedback;
		}

		/// <summary>
		/// Any exception from the host's feedback object is caught and discarded, so the capture
		/// code that calls this carries on.
		/// </summary>
		protected void MediaCaptureBeginning()
		{
			if (myVidCapFeedback == null)
				return;

			try
			{
				myVidCapFeedback.MediaCaptureBeginning();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// clip is dereferenced inside the try, so a null clip raises an exception that is caught,
		/// and the notification is skipped.
		/// </summary>
		protected void MediaCaptured(Clip clip)
		{
			if (myVidCapFeedback == null)
				return;

			try
			{
				myVidCapFeedback.MediaCaptured(clip.MediaIdentity, clip.FilePath);
			}
			catch (Exception)
			{
			}
		}

		protected void MediaCaptureEnded()
		{
			if (myVidCapFeedback == null)
				return;

			try
			{
				myVidCapFeedback.MediaCaptureEnded();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Failures keep the Control.DefaultFont values set at construction. If the label font
		/// loads and the timecode font throws, only LabelFont changes.
		/// </summary>
		protected void InitFonts()
		{
			try
			{
				LabelFont = Font.FromHfont(myHostApp.GetUIFont(FontID.UIFont));
				TimecodeDisplayFont = Font.FromHfont(myHostApp.GetUIFont(FontID.TimecodeFont));
			}
			catch
			{
			}
		}

		public CaptureSettings CapSettings
		{
			get
			{
				return CapSet;
			}
		}

		/// <summary>
		/// With resetPrefs true, Load is skipped, so the new settings object keeps whatever
		/// defaults its constructor gives.
		/// </summary>
		public void InitSettings(string settingsFile, bool resetPrefs)
		{
			CapSet = new CaptureSettings(settingsFile, this);
			if (!resetPrefs)
				CapSet.Load();
		}

		/// <summary>
		/// Does nothing before InitSettings has created CapSet, and subclasses can override it to
		/// save more.
		/// </summary>
		public virtual void SaveSettings()
		{
			if (CapSet != null)
				CapSet.Save();
		}

		/// <summary>
		/// Takes the current edit fields as the pending capture clip. If building it throws, the
		/// error is swallowed and CapSet.CaptureClip keeps its previous value. A null myClips
		/// leaves CapSet.Clips unchanged before the XML is produced.
		/// </summary>
		public System.Xml.XmlDocument GetProjectSettings()
		{
			try
			{
				CapSet.CaptureClip = CreateClipFromEditFields();
			}
			catch
			{
			}
			if (myClips != null)
				CapSet.Clips = myClips;
			return CapSet.SaveProjectSettings();
		}

		/// <summary>
		/// After loading, myClips is taken from CapSet.Clips, so the panel's clip list follows the
		/// loaded project.
		/// </summary>
		public void SetProjectSettings(System.Xml.XmlDocument projectSettings)
		{
			CapSet.LoadProjectSettings(projectSettings);
			myClips = CapSet.Clips;
		}

		#endregion

		#region Capture resource utilities

		protected void InitResources()
		{
		}

		/// <summary>
		/// Looks up a localized string through RC.LRZ by resource name.
		/// </summary>
		public string LRZ(string rezName)
		{
			return RC.LRZ(rezName);
		}

		/// <summary>
		/// The enum member's name is the resource key, so each CaptureStatus value needs a resource
		/// entry with that name.
		/// </summary>
		protected static string CaptureStatusToString(CaptureStatus status)
		{
			return RC.LRZ(status.ToString());
		}

		protected static string FileStatusToString(FileStatus status)
		{
			return RC.LRZ(status.ToString());
		}

		/// <summary>
		/// Null gives an empty string. A clip being captured reports its capture status, and any
		/// other clip reports its file status.
		/// </summary>
		protected static string ClipStatusToString(Clip clip)
		{
			if (clip == null)
				return String.Empty;
			if (clip.IsCapturing)
				return CaptureStatusToString(clip.CaptureStatus);
			return FileStatusToString(clip.FileStatus);
		}
		#endregion

		#region Console window device loading.

		public DeviceInfo SelectedDevice
		{
			get
			{
				return mySelectedDevice;
			}
		}

		public SubDeviceInfo SelectedSubDevice
		{
			get
			{
				return mySelectedSubDevice;
			}
		}

		/// <summary>
		/// The passed pair becomes the selection first. If the chosen subdevice belongs to the
		/// device, it becomes the device's active subdevice. Otherwise the selection falls back to
		/// the device's current subdevice. The device is passed to the controller even when it is
		/// null.
		/// </summary>
		public void SelectDevice(DeviceInfo device, SubDeviceInfo subdevice)
		{
			mySelectedDevice = device;
			mySelectedSubDevice = subdevice;
			myVideoPreviewUnavailable = false;

			if (mySelectedDevice != null && mySelectedSubDevice != null)
			{
				if (mySelectedDevice.FindSubDevice(mySelectedSubDevice.SubDeviceID) != null)
				{
					mySelectedDevice.SubDevice = mySelectedSubDevice;
				}
				else
				{
					mySelectedSubDevice = mySelectedDevice.SubDevice;
				}
			}

			myController.SelectDevice(mySelectedDevice);
		}

		/// <summary>
		/// Resolves the saved device choice. An empty saved ID leaves device null, so nothing is
		/// selected. A saved ID equal to CapSet.FindAvailableDeviceID, or one the controller no
		/// longer knows, takes the first available device. A known super device gets its preferred
		/// subdevice, or its current one when the preferred one is gone. A known device is selected
		/// even if it is not available now.
		/// </summary>
		protected void InitDeviceInfo()
		{
			DeviceInfo device = null;
			SubDeviceInfo subdevice = null;
			bool foundAvailableDevice = false;

			if (CapSet.SelectedDeviceID != Guid.Empty)
			{
				if (CapSet.FindAvailableDeviceID == CapSet.SelectedDeviceID)
				{
					foundAvailableDevice = true;
				}
				else
				{
					device = myController.FindDeviceByID(CapSet.SelectedDeviceID);
					if (device == null)
					{
						foundAvailableDevice = true;
					}
					else if (device.IsSuperDevice)
					{
						subdevice = device.FindSubDevice(CapSet.PreferredSubDeviceID);
						if (subdevice == null)
							subdevice = device.SubDevice;
					}
				}
			}

			if (foundAvailableDevice)
			{
				FindAvailableDevice(out device, out subdevice);
			}

			SelectDevice(device, subdevice);
		}

		/// <summary>
		/// Picks the first available device in the controller's list order, plus its current
		/// subdevice only for a super device. Both outputs stay null when none is available.
		/// </summary>
		protected void FindAvailableDevice(out DeviceInfo device, out SubDeviceInfo subdevice)
		{
			device = null;
			subdevice = null;
			foreach (DeviceInfo d in myController.Devices)
			{
				if (d.IsAvailable)
				{
					device = d;
					if (d.IsSuperDevice)
						subdevice = device.SubDevice;
					break;
				}
			}
		}

		protected bool IsDeviceSelected
		{
			get
			{
				return (null != mySelectedDevice);
			}
		}

		/// <summary>
		/// False both when nothing is selected and when the selected device reports it is not
		/// available.
		/// </summary>
		protected bool IsDeviceAvailable
		{
			get
			{
				if (!IsDeviceSelected)
					return false;
				return mySelectedDevice.IsAvailable;
			}
		}

		protected bool IsLoading
		{
			get
			{
				return DeviceState.Changing == myCurrentDeviceState;
			}
		}

		/// <summary>
		/// Needs both the local state to be Loaded and the controller to report loaded.
		/// LocalIsLoaded below checks only the local state.
		/// </summary>
		protected bool IsLoaded
		{
			get
			{
				if (DeviceState.Loaded != myCurrentDeviceState)
					return false;
				if (myController == null)
					return false;
				return myController.IsLoaded;
			}
		}

		protected bool LocalIsLoaded
		{
			get
			{
				return (DeviceState.Loaded == myCurrentDeviceState);
			}
		}

		protected bool IsControllerCapturing
		{
			get
			{
				if (myController == null)
					return false;
				return myController.IsCapturing;
			}
		}

		/// <summary>
		/// Runs the state change on the calling thread through DeviceStateChanger.SyncChangeState.
		/// </summary>
		public void EnterDeviceState(DeviceState state)
		{
			DeviceStateChanger dsc = new DeviceStateChanger(this, state);
			dsc.SyncChangeState();
		}

		/// <summary>
		/// Queues the change on the progress manager, and silently does nothing if myProgMan is
		/// null.
		/// </summary>
		public void EnterDeviceStateAsync(DeviceState state)
		{
			if (myProgMan != null)
			{
				myProgMan.QueueWorker(new DeviceStateChanger(this, state));
			}
		}

		/// <summary>
		/// The reloader gets the controller settings from CapSet before it is queued, so CapSet
		/// must already exist. Without a progress manager, no load happens.
		/// </summary>
		protected void InitialLoad()
		{
			if (myProgMan != null)
			{
				DeviceReloader dr = new DeviceReloader(this);
				dr.LoadControllerSettings(CapSet);
				myProgMan.QueueWorker(dr);
			}
		}

		/// <summary>
		/// Ignored once disposed. The state becomes Changing before the refreshes, so they see
		/// IsLoading as true. Deck control is then turned off and the transport, menu, reconnect
		/// and clip controls are refreshed with enabling turned off.
		/// </summary>
		public void OnDeviceStateChanging(DeviceState targetState)
		{
			if (myDisposed)
				return;

			myCurrentDeviceState = DeviceState.Changing;

			RefreshCurrentEncoding();
			DisableDeckControl();
			RefreshDeckMode();
			UpdateTimecodeDisplay();
			RefreshTransportControlsEnabled(false, false);
			RefreshMenuEnabled(false, false);
			RefreshReconnectControls(false);
			RefreshClipEncodingBox();
			RefreshClipEditControls();
			RefreshClipLogButtons(null, null);
		}

		/// <summary>
		/// Records the target state before refreshing, so the enable checks reflect the new state.
		/// It also re-enables deck control and the controls. ReadyToBatchCapture runs last, after
		/// every display and the capture file extension have been updated.
		/// </summary>
		public void OnDeviceStateChanged(DeviceState targetState)
		{
			if (myDisposed)
				return;

			myCurrentDeviceState = targetState;
			myReceivedTimecodeChangedMessage = false;

			RefreshCurrentEncoding();
			RefreshPreviewDisplaySize();
			EnableDeckControl();
			RefreshDeckMode();
			UpdateTimecodeDisplay();
			RefreshTransportControlsEnabled(true, false);
			RefreshMenuEnabled(true, false);
			RefreshReconnectControls(true);
			RefreshClipEncodingBox();
			RefreshClipEditControls();
			RefreshClipLogButtons(null, null);
			UpdateCaptureFileExtension();
			ReadyToBatchCapture();
		}

		/// <summary>
		/// Reacts only when the event names the selected device, then loads it asynchronously.
		/// </summary>
		protected void HandleDeviceAvailable(object sender, DeviceInfoEventArgs args)
		{
			if (!IsDeviceSelected)
				return;
			if (args.DeviceID != mySelectedDevice.DeviceID)
				return;
			EnterDeviceStateAsync(DeviceState.Loaded);
		}

		/// <summary>
		/// For a super device the subdevice selection is dropped before the asynchronous unload.
		/// </summary>
		protected void HandleDeviceUnavailable(object sender, DeviceInfoEventArgs args)
		{
			if (!IsDeviceSelected)
				return;
			if (args.DeviceID != mySelectedDevice.DeviceID)
				return;
			if (mySelectedDevice.IsSuperDevice)
				mySelectedSubDevice = null;
			EnterDeviceStateAsync(DeviceState.Unloaded);
		}

		protected void HandleSubDeviceListChanged(object sender, DeviceInfoEventArgs args)
		{
		}

		#endregion

		#region Capture window displays and edit fields.

		/// <summary>
		/// Tests bit 0 of DeckCaps. For example, 0x5 gives 0x5 &amp; 1 = 1, so deck control is on.
		/// 0x4 gives 0, so it is off.
		/// </summary>
		protected bool IsDeckControlEnabled
		{
			get
			{
				return (1 == ((int)DeckCaps & 0x00000001));
			}
		}

		/// <summary>
		/// Every bit in caps must be set, and deck control must be enabled. For example, asking for
		/// two flags when DeckCaps has only one of them gives false. Asking for
		/// DeckCapabilities.None gives true whenever deck control is enabled.
		/// </summary>
		public bool IsDeckCapable(DeckCapabilities caps)
		{
			return IsDeckControlEnabled && caps == (DeckCaps & caps);
		}

		/// <summary>
		/// True only when deck control is enabled and the deck reports a timecode reader.
		/// </summary>
		protected bool IsTimecodeAvailable
		{
			get
			{
				return IsDeckCapable(DeckCapabilities.HasTimecodeReader);
			}
		}

		/// <summary>
		/// True only when deck control is enabled and the deck reports it can seek.
		/// </summary>
		protected bool CanSeek
		{
			get
			{
				return IsDeckCapable(DeckCapabilities.CanSeek);
			}
		}

		#endregion
	}
}

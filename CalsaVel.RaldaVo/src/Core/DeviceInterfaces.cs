/*
 * Declares the managed half of the host's video device contracts. It holds enums and flag sets for
 * timecode types, deck transport, device, print and preview modes, plus sequential structs that
 * match the Win32 and COM layouts. The interfaces are grouped by role: messages and settings,
 * timecode, formats and buffers, host services, host-side devices and categories, module-side
 * devices, and property pages. RECT's Rectangle conversion, SIZE's constructor and PROPPAGEINFO's
 * cb initialiser are the only members with code; everything else is a contract. Several enums give
 * one value more than one name, so switches and ToString see only the value.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

// The host's video device COM contracts, as the managed parts (capture, print to tape, external
// video device, 3D monitor, device explorer) call them. The host implements them; the managed
// parts implement the device and notification sides.
namespace CalsaVel.RaldaVo
{
	#region Enums

	/// <summary>
	/// Invalid, Unknown, Undefined and None all equal 0, and SMPTE30Drop has three more names. A
	/// switch can list only one name from each group. Enum.ToString on an aliased value may return
	/// any name in its group.
	/// </summary>
	public enum SMPTEType
	{
		Invalid = 0,
		Unknown = Invalid,
		Undefined = Invalid,
		None = Invalid,
		SMPTE30Drop = 1,
		DROP = SMPTE30Drop,
		DF = SMPTE30Drop,
		NTSC = SMPTE30Drop,
		SMPTE30NonDrop = 2,
		SMPTE30 = 3,
		SMPTE25 = 4,
		PAL = SMPTE25,
		SMPTE24 = 5,
		SMPTEFilm = 6,
	}

	/// <summary>
	/// Transport state of a deck; values arrive from the device as Int32. Both spellings the
	/// callers use name the same values.
	/// </summary>
	public enum DeckMode
	{
		Unknown = 0,
		Undefined = Unknown,
		Stop = 1,
		Play = 2,
		Pause = 3,
		FFwd = 4,
		FastForwardWind = FFwd,
		FRev = 5,
		RewindWind = FRev,
		FwdStep = 6,
		StepForward = FwdStep,
		RevStep = 7,
		StepReverse = RevStep,
		Cue = 8,
		Review = 9,
		Jog = 10,
		Var = 11,
		/// <summary>
		/// Record is the highest named value. A raw Int32 from the device casts to DeckMode without
		/// error even outside 0..12, so a switch over it still needs a default branch.
		/// </summary>
		Record = 12,
	}

	/// <summary>
	/// Bit 0 (Play) tells that deck control is enabled at all.
	/// </summary>
	[Flags]
	public enum DeckCapabilities
	{
		None = 0,
		Play = 0x01,
		StepForward = 0x02,
		StepReverse = 0x04,
		Jog = 0x08,
		Shuttle = 0x10,
		CanSeek = 0x20,
		HasTimecodeReader = 0x40,
		Timecode = HasTimecodeReader,
		/// <summary>
		/// All is the OR of the seven bits 0x01 through 0x40 (1+2+4+8+16+32+64 = 127). Timecode
		/// adds no bit of its own, since it aliases HasTimecodeReader.
		/// </summary>
		All = 0x7F,
	}

	/// <summary>
	/// Shuttle speeds -5..5; Step (0) stands still, Play is normal speed.
	/// </summary>
	public enum ShuttleRate
	{
		/// <summary>
		/// Speeds between the named values have no names and are passed as casts, such as
		/// (ShuttleRate)3 or (ShuttleRate)-2.
		/// </summary>
		Min = -5,
		Step = 0,
		Play = 1,
		Max = 5,
	}

	/// <summary>
	/// The values are powers of two, so several can be combined (Slow | Normal = 3). The missing
	/// [Flags] only changes ToString, which prints 3 instead of names.
	/// </summary>
	public enum AVCPlayCaps
	{
		None = 0,
		Slow = 1,
		Normal = 2,
		Fast = 4,
	}

	/// <summary>
	/// These values double as bit positions in DeviceModeFlags, so each must stay unique and small
	/// enough to shift.
	/// </summary>
	public enum DeviceMode
	{
		Unloaded = 0,
		Source = 1,
		Preview = 2,
		Print = 3,
	}

	/// <summary>
	/// One bit per DeviceMode: 1 &lt;&lt; mode.
	/// </summary>
	[Flags]
	public enum DeviceModeFlags
	{
		None = 0,
		/// <summary>
		/// Each member shifts 1 by a DeviceMode value, giving Unloaded 1, Source 2, Preview 4 and
		/// Print 8, so All is 15.
		/// </summary>
		Unloaded = 1 << DeviceMode.Unloaded,
		Source = 1 << DeviceMode.Source,
		Preview = 1 << DeviceMode.Preview,
		Print = 1 << DeviceMode.Print,
		All = Unloaded | Source | Preview | Print,
	}

	/// <summary>
	/// Names one mode at a time, as IPrintUI.PrintModeToUse returns it. PrintModeFlags below is the
	/// bit set that IPrintController.GetPrintCapabilities uses.
	/// </summary>
	public enum PrintMode
	{
		Endless = 0,
		CrashRecord = 1,
		AutoPlay = 2,
		AutoPreview = 3,
	}

	[Flags]
	public enum PrintModeFlags
	{
		None = 0,
		ManualRecord = 0x01,
		CrashRecord = 0x02,
		AutoEdit = 0x04,
		Preview = 0x08,
		/// <summary>
		/// All is the four bits 1, 2, 4 and 8 together.
		/// </summary>
		All = 0x0F,
	}

	[Flags]
	public enum AutoEditPresetFlags
	{
		/// <summary>
		/// The low bits are Video and two channel-scope choices. Bits 8 to 19 give one bit per
		/// channel, so channel n is 1 &lt;&lt; (n + 7): DA1 is 0x100 and DA12 is 0x80000.
		/// </summary>
		Video = 0x01,
		AllChannels = 0x02,
		SomeChannels = 0x04,
		DA1 = 1 << 8, DA2 = 1 << 9, DA3 = 1 << 10, DA4 = 1 << 11, DA5 = 1 << 12, DA6 = 1 << 13,
		DA7 = 1 << 14, DA8 = 1 << 15, DA9 = 1 << 16, DA10 = 1 << 17, DA11 = 1 << 18, DA12 = 1 << 19,
	}

	[Flags]
	public enum StopCaptureFlags
	{
		None = 0,
		Error = 1,
	}

	[Flags]
	public enum ProgmanWorkerFlags
	{
		None = 0,
		UntimedWork = 1,
		RunOnCaptureThread = 2,
	}

	/// <summary>
	/// IDSTANDARD is another name for UIFont (0). IHostApplication.GetUIFont takes this value and
	/// returns a handle as an IntPtr.
	/// </summary>
	public enum FontID
	{
		UIFont = 0,
		IDSTANDARD = UIFont,
		TimecodeFont = 1,
	}

	/// <summary>
	/// The values match the COM PROPPAGESTATUS bits and are passed to
	/// IPropertyPageSite.OnStatusChange. They may be ORed, for example DIRTY | VALIDATE = 3.
	/// </summary>
	public enum PROPPAGESTATUS
	{
		DIRTY = 0x01,
		VALIDATE = 0x02,
		CLEAN = 0x04,
	}

	/// <summary>
	/// IVideoSubDevice.GetDefaultSignalType returns this. Unknown is 0, so a zeroed value reads as
	/// Unknown.
	/// </summary>
	public enum SignalType
	{
		Unknown = 0,
		Composite = 1,
		SVideo = 2,
		Component = 3,
		SDI = 4,
		HDMI = 5,
		DV = 6,
	}

	/// <summary>
	/// Message codes a category sends to its IVideoDeviceNotify. The capture codes reach only a
	/// capture controller.
	/// </summary>
	public enum DeviceMessageType : uint
	{
		/// <summary>
		/// The underlying type is uint, the same type IMessage.What returns, so a message code
		/// casts straight to DeviceMessageType with no sign change.
		/// </summary>
		DeviceAvailable = 0x44415641,		// 'DAVA'
		DeviceUnavailable = 0x44554E41,		// 'DUNA'
		SubDeviceListChanged = 0x4453444C,	// 'DSDL'
		DeckModeChanged = 0x44444D43,		// 'DDMC'
		CaptureFormatChanged = 0x4343464D,	// 'CCFM'
		PreviewFormatChanged = 0x4350464D,	// 'CPFM'
		CaptureFileBeginning = 0x43464942,	// 'CFIB'
		CaptureFileEnded = 0x43464945,		// 'CFIE'
		CaptureClipBeginning = 0x43434C42,	// 'CCLB'
		CaptureClipEnded = 0x43434C45,		// 'CCLE'
		CaptureFrameDropped = 0x43465244,	// 'CFRD'
		CaptureFailed = 0x43464149,			// 'CFAI'
		TimecodeChanged = 0x4354434D,		// 'CTCM'
	}

	[Flags]
	public enum MultiviewModes
	{
		/// <summary>
		/// Normal is 0, so HasFlag(Normal) is true for every value. Test for Normal with equality
		/// instead.
		/// </summary>
		Normal = 0,
		Even = 0x01,
		Checkerboard = 0x02,
	}

	[Flags]
	public enum DeviceCapabilities
	{
		None = 0,
		/// <summary>
		/// IVideoDevice.GetCapabilities reports these bits.
		/// </summary>
		LoadAtRealtimePriority = 0x01,
		ExclusiveMode = 0x02,
	}

	[Flags]
	public enum PreviewCapabilities
	{
		None = 0,
		/// <summary>
		/// IVideoPreviewDevice.GetPreviewCapabilities reports these bits.
		/// </summary>
		Playback = 0x01,
		PreviewFrame = 0x02,
	}

	[Flags]
	public enum OutputFrameFlags
	{
		/// <summary>
		/// Goes with each IVideoPreviewDevice.PreviewFrame call; the bits combine, so Discontinuity
		/// | Still = 3.
		/// </summary>
		None = 0,
		Discontinuity = 0x01,
		Still = 0x02,
	}

	public enum InterlaceType
	{
		/// <summary>
		/// IVideoInfo.Interlace returns this, and ICreateVideoInfo.CreateReadOnlyFromSettings takes
		/// it as an argument.
		/// </summary>
		Progressive = 0,
		UpperFieldFirst = 1,
		LowerFieldFirst = 2,
	}

	public enum FourCC : uint
	{
		/// <summary>
		/// Here the first character sits in the low byte, the reverse of the packing in
		/// DeviceMessageType. A uint built this way fits the fourcc argument of
		/// ICreateVideoInfo.CreateReadOnlyFromSettings.
		/// </summary>
		ARGB = 0x42475241,	// 'ARGB'
	}

	#endregion

	#region Structures

	/// <summary>
	/// Four sequential ints, the same layout as Win32 RECT, which IPropertyPage.Activate and Move
	/// take by ref.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public Rectangle Rectangle
		{
			// Right and bottom are exclusive edges, so FromLTRB(10, 20, 110, 70) gives Width 100
			// and Height 50.
			get { return Rectangle.FromLTRB(left, top, right, bottom); }
			// Rectangle.Right and Bottom are X + Width and Y + Height, so setting and then reading
			// this property returns the same rectangle.
			set { left = value.Left; top = value.Top; right = value.Right; bottom = value.Bottom; }
		}
	}

	/// <summary>
	/// Two sequential ints, the same layout as Win32 SIZE, embedded inline in PROPPAGEINFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SIZE
	{
		public int cx;
		public int cy;

		public SIZE(Size size)
		{
			cx = size.Width;
			cy = size.Height;
		}
	}

	/// <summary>
	/// This is a class, so it marshals by reference, and its field order follows COM PROPPAGEINFO.
	/// With CharSet.Unicode, each string field marshals as a pointer to a wide string.
	/// IPropertyPage.GetPageInfo takes a raw IntPtr, so an instance is written there with
	/// Marshal.StructureToPtr.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class PROPPAGEINFO
	{
		/// <summary>
		/// Marshal.SizeOf measures the unmanaged layout, including the inline SIZE and the string
		/// pointers. It is filled on construction, so callers need not set cb.
		/// </summary>
		public uint cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
		public string pszTitle;
		public SIZE size;
		public string pszDocString;
		public string pszHelpFile;
		public uint dwHelpContext;
	}

	/// <summary>
	/// Information for the camera file corresponding to media being captured.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct CaptureMediaInfo
	{
		/// <summary>
		/// fileName and tapeName are inline arrays of 260 UTF-16 units each, and umid is an inline
		/// array of 64 bytes. Each array must be allocated at its SizeConst length before the
		/// struct is marshalled. mediaIdentity is a Guid, the same type
		/// IVidCapFeedback.MediaCaptured takes.
		/// </summary>
		public const int MAX_PATH = 260;
		public const int MAX_TAPENAME = 260;
		public const int MAX_UMID = 64;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PATH)]
		public char[] fileName;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_TAPENAME)]
		public char[] tapeName;
		public long ntStart;
		public long ntLength;
		public Guid mediaIdentity;
		public int captureMethod;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_UMID)]
		public byte[] umid;
	}

	#endregion

	#region Messages, lists and settings

	/// <summary>
	/// With InterfaceIsIUnknown, declaration order is the vtable order, so methods here must not be
	/// reordered and new ones must go at the end. This holds for every interface in this file that
	/// carries these attributes. Values are added and found by name. Each Add method has a Find
	/// method of the same type that returns the value through an out parameter.
	/// </summary>
	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D001"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMessage
	{
		/// <summary>
		/// When a message reaches IVideoDeviceNotify.DeviceMessage, this code is read as a
		/// DeviceMessageType.
		/// </summary>
		uint What();
		void AddInt32(string name, int value);
		void AddUInt32(string name, uint value);
		void AddInt64(string name, long value);
		void AddUInt64(string name, ulong value);
		void AddBool(string name, bool value);
		void AddFloat(string name, float value);
		void AddDouble(string name, double value);
		void AddString(string name, string value);
		void AddGuid(string name, Guid value);
		void AddObject(string name, object value);
		int FindInt32(string name, int index, out int value);
		int FindUInt32(string name, int index, out uint value);
		int FindInt64(string name, int index, out long value);
		int FindUInt64(string name, int index, out ulong value);
		int FindBool(string name, int index, out bool value);
		int FindFloat(string name, int index, out float value);
		int FindDouble(string name, int index, out double value);
		int FindString(string name, int index, out string value);
		int FindGuid(string name, int index, out Guid value);
		int FindObject(string name, int index, out object value);
	}

	/// <summary>
	/// A message is made with CreateMessage, filled through IMessage's Add methods and then given
	/// to PostMessage. IDeckControl.SeekToTimecode takes an IMessenger as its doneEvent.
	/// </summary>
	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D003"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMessenger
	{
		void CreateMessage(uint what, out IMessage msg);
		void PostMessage(IMessage msg);
	}

	/// <summary>
	/// ISettingsEx.BeginNotifications registers a recipient and EndNotifications removes it; the
	/// two calls pair up for the same recipient.
	/// </summary>
	public interface IMessageRecipient
	{
		void ReceiveMessage(IMessage msg);
	}

	public interface IObjectList
	{
		void AddObject(object obj);
	}

	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D002"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISettings
	{
		void SetDefaults(uint modeMask);
	}

	/// <summary>
	/// Each getter and setter is keyed by name and a flags word. The getters return through out
	/// parameters, and the types cover strings, bools and uints.
	/// </summary>
	public interface ISettingsEx : ISettings
	{
		void GetString(string name, uint flags, out string value);
		void GetBool(string name, uint flags, out bool value);
		void GetUInt32(string name, uint flags, out uint value);
		void SetString(string name, uint flags, string value);
		void SetBool(string name, uint flags, bool value);
		void SetUInt32(string name, uint flags, uint value);
		void BeginNotifications(IMessageRecipient recipient);
		void EndNotifications(IMessageRecipient recipient);
	}

	#endregion

	#region Timecode

	/// <summary>
	/// The read-only form of a timecode. IEditSMPTETimecode is the editable form; it copies from
	/// this one with InitFromTimecode, and ICreateSMPTETimecode.CreateReadOnlyFromTimecode goes the
	/// other way.
	/// </summary>
	public interface ISMPTETimecode
	{
		SMPTEType Type();
		uint ConvertToBCD();
		long ConvertToTime();
		/// <summary>
		/// The result here is a long, but IEditSMPTETimecode's frame count is a uint. A count above
		/// uint.MaxValue therefore cannot go back through UpdateWithFrameCount.
		/// </summary>
		long ConvertToFrameCount();
		/// <summary>
		/// The text is passed by ref here but by out on IEditSMPTETimecode. The caller's string
		/// must be assigned before this call, for example to String.Empty.
		/// </summary>
		void CreateTimecodeString(ref string text);
		int Compare(ISMPTETimecode other);
	}

	public interface IEditSMPTETimecode
	{
		SMPTEType Type();
		void SetType(SMPTEType type);
		void InitFromTimecode(ISMPTETimecode tc);
		void InitFromBCD(SMPTEType type, uint bcd);
		void InitFromSettings(SMPTEType type, uint hours, uint minutes, uint seconds, uint frames);
		void CreateTimecodeString(out string text);
		uint ConvertToBCD();
		long ConvertToTime();
		uint ConvertToFrameCount();
		void UpdateWithFrameCount(uint frameCount);
		uint Frames();
		uint Seconds();
		uint Minutes();
		uint Hours();
		void AddHours(int n);
		void AddMinutes(int n);
		void AddSeconds(int n);
		void AddFrames(int n);
		void SubtractHours(int n);
		void SubtractMinutes(int n);
		void SubtractSeconds(int n);
		void SubtractFrames(int n);
		/// <summary>
		/// Takes a long time value, the same type ConvertToTime returns, so a time read from one
		/// timecode can be added to another.
		/// </summary>
		void AddTime(long nanos);
		void AddTimecode(ISMPTETimecode tc);
		void SubtractTimecode(ISMPTETimecode tc);
		int Compare(ISMPTETimecode other);
	}

	/// <summary>
	/// CreateEdit methods return an IEditSMPTETimecode and CreateReadOnly methods an
	/// ISMPTETimecode. The settings overload takes int fields here, while
	/// IEditSMPTETimecode.InitFromSettings takes uint.
	/// </summary>
	public interface ICreateSMPTETimecode
	{
		SMPTEType ConvertFrameRateToSMPTEType(double frameRate);
		void CreateEdit(out IEditSMPTETimecode tc);
		void CreateEditFromTimecode(ISMPTETimecode source, out IEditSMPTETimecode tc);
		void CreateEditFromTimecodeString(SMPTEType type, string text, out IEditSMPTETimecode tc);
		void CreateReadOnlyFromBCD(SMPTEType type, uint bcd, out ISMPTETimecode tc);
		void CreateReadOnlyFromSettings(SMPTEType type, int hours, int minutes, int seconds, int frames, out ISMPTETimecode tc);
		void CreateReadOnlyFromTimecode(ISMPTETimecode source, out ISMPTETimecode tc);
		void CreateReadOnlyFromTimecodeString(SMPTEType type, string text, out ISMPTETimecode tc);
		void CreateReadOnlyFromTime(SMPTEType type, long nanos, out ISMPTETimecode tc);
	}

	#endregion

	#region Formats and buffers

	public interface IFormatInfo
	{
		void GetFormatType(out Guid formatType);
		uint FormatCode();
	}

	/// <summary>
	/// A read-only format. IVideoPreviewDevice.LoadPreview receives one of these together with an
	/// IEditVideoInfo, which can copy another description through InitFromVideoInfo.
	/// </summary>
	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D010"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVideoInfo : IFormatInfo
	{
		int Width();
		int Height();
		double FrameRate();
		double PixelAspectRatio();
		InterlaceType Interlace();
	}

	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D011"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioInfo : IFormatInfo
	{
		int NumChannels();
	}

	public interface IEditVideoInfo : IVideoInfo
	{
		void InitFromVideoInfo(IVideoInfo source);
	}

	public interface ICreateVideoInfo
	{
		void CreateReadOnlyFromSettings(uint fourcc, int width, int height, double frameRate, double pixelAspectRatio, InterlaceType interlace, out IVideoInfo info);
	}

	/// <summary>
	/// SetDataSize takes a UIntPtr, so the size follows the process's pointer width.
	/// </summary>
	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D012"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMediaBuffer
	{
		void SetDataSize(UIntPtr size);
		void SetSampleCount(int count);
	}

	/// <summary>
	/// Buffers come from ICreateVideoBuffer.CreateFromVideoInfo, so their shape follows an
	/// IVideoInfo. Their pixels are unmanaged memory reached through the IntPtr accessors, and
	/// RowBytes is pointer-sized too.
	/// </summary>
	[Guid("8A0F2B51-6C3E-4D7A-9B12-3E54C8A1D013"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVideoBuffer : IMediaBuffer
	{
		IntPtr WritableImageBits();
		IntPtr WritePointer();
		IntPtr RowBytes();
		int RowCount();
	}

	public interface ICreateVideoBuffer
	{
		void CreateFromVideoInfo(IVideoInfo info, out IVideoBuffer buffer);
	}

	#endregion

	#region Host

	/// <summary>
	/// The host application, reached by casting the device callback.
	/// </summary>
	public interface IHostApplication
	{
		int GetLanguageID();
		void GetAppWindow(out IntPtr hwnd, out IntPtr hwndOwner);
		IntPtr GetUIFont(FontID id);
		void GetVidCapFeedback(out object feedback);
		void AddErrorDetailsString(int hr, string details);
		int ShowErrMsgBox(IntPtr hwndOwner, int style, string message, bool isWarning);
		void QueueProgmanEvent(object worker);
	}

	/// <summary>
	/// Comes as an object from IHostApplication.GetVidCapFeedback and is cast to this interface.
	/// MediaCaptured takes a Guid identity and LeagcyMediaCaptured a uint one, so the call made
	/// depends on the identity type the caller holds.
	/// </summary>
	public interface IVidCapFeedback
	{
		void MediaCaptureBeginning();
		void MediaCaptureEnded();
		void MediaCaptured(Guid mediaIdentity, string fileName);
		void LeagcyMediaCaptured(uint mediaIdentity, string fileName);
		void MediaRenamedByCaptureApp(Guid mediaIdentity, string oldFileName, string newFileName);
	}

	/// <summary>
	/// Marker for the host's callback object handed to devices and controllers; the same object
	/// also implements the host's factories (timecode, video info, buffers) and IHostApplication.
	/// </summary>
	public interface IVideoDeviceCallback
	{
	}

	public interface IProgressManagerCallback
	{
	}

	/// <summary>
	/// GetProgmanWorkerFlags reports ProgmanWorkerFlags bits. DoWork, DoGuiCompletion and
	/// ShouldKillStatusDlog return ints. DoGuiCompletion and StatusEnd both receive wasCanceled.
	/// </summary>
	public interface IProgressManagerWorker
	{
		void GetProgmanWorkerFlags(out ProgmanWorkerFlags flags);
		void SetCallback(IProgressManagerCallback callback);
		void GetProgressText(out string text);
		int GetStatusDlog(IntPtr hwndOwner, out IntPtr hwndStatusDlog);
		void StatusBegin();
		int DoWork();
		int DoGuiCompletion(bool wasCanceled);
		void StatusUpdate();
		void StatusEnd(bool wasCanceled);
		int ShouldKillStatusDlog();
	}

	/// <summary>
	/// The managed print-to-tape wizard as the host drives it: DoDialog shows it over the device
	/// controller, then the host reads the chosen options.
	/// </summary>
	public interface IPrintUI
	{
		/// <summary>
		/// The remaining properties are read after this call returns; Cancelled tells whether the
		/// other choices apply.
		/// </summary>
		void DoDialog(IVideoDeviceController controller);
		bool Cancelled { get; }
		Guid SelectedDeviceID { get; }
		PrintMode PrintModeToUse { get; }
		AutoEditPresetFlags AutoEditPresets { get; }
		bool UseSelection { get; }
		uint BCDSeekTime { get; }
		SMPTEType SmpteType { get; }
		string PrerenderedFilesFolder { get; }
	}

	public interface IHostedModule
	{
		void SetCallback(IVideoDeviceCallback callback);
		void GetClassID(out Guid classID);
	}

	#endregion

	#region Devices (host side)

	public interface IDeckControl
	{
		/// <summary>
		/// GetDeckCapabilities, GetMode and GetRate take ref, so the caller's value must be
		/// assigned first, for example to DeckCapabilities.None. requested names the bits asked
		/// about, such as Play | CanSeek = 0x21.
		/// </summary>
		void GetDeckCapabilities(DeckCapabilities requested, ref DeckCapabilities caps);
		void GetMode(ref DeckMode mode);
		void GetRate(ref ShuttleRate rate);
		void Play();
		void Pause();
		void Stop();
		void FastForward();
		void Rewind();
		void StepForward();
		void StepReverse();
		void Jog(int frames);
		void Shuttle(ShuttleRate rate);
		int SeekToTimecode(ISMPTETimecode tc, IMessenger doneEvent);
		/// <summary>
		/// Writes into an IEditSMPTETimecode the caller supplies, so the caller creates one first,
		/// for example with ICreateSMPTETimecode.CreateEdit.
		/// </summary>
		int GetTimecode(IEditSMPTETimecode tc);
	}

	public interface IAVCDeckControl
	{
		AVCPlayCaps ForwardPlayCaps();
		AVCPlayCaps ReversePlayCaps();
	}

	public interface IVideoSubDevice
	{
		ulong GetID();
		SignalType GetDefaultSignalType();
		void GetDescription(out string description);
	}

	/// <summary>
	/// RuntimeID gives the uint that IVideoDeviceCategory.FindDeviceByRuntimeID takes.
	/// GetSubDevices and GetPropPages fill an IObjectList the caller passes in. GetProps and
	/// SetProps take a DeviceModeFlags mask, so one call can cover several modes, for example
	/// Source | Preview = 6.
	/// </summary>
	public interface IVideoDeviceInfo
	{
		uint RuntimeID();
		void GetDeviceDescription(out string description);
		void GetModuleClassID(out Guid classID);
		void GetDeviceClassID(out Guid classID);
		bool IsHotSwappable();
		bool SupportsCapture();
		bool SupportsPreview();
		bool SupportsPrint();
		bool IsAvailable();
		bool IsBroken();
		void GetDeckControl(out IDeckControl deckControl);
		bool IsSuperDevice();
		ulong SubDeviceID();
		void GetSubDevices(IObjectList list);
		void GetSubDevice(out IVideoSubDevice subDevice);
		void SetSubDevice(IVideoSubDevice subDevice);
		void GetPropPages(DeviceMode mode, IObjectList pages);
		void GetProps(DeviceModeFlags modeMask, out ISettings settings);
		void SetProps(DeviceModeFlags modeMask, ISettings settings);
	}

	/// <summary>
	/// The host's device enumeration; implements IEnumerable of IVideoDeviceInfo.
	/// </summary>
	public interface IEnumVideoDeviceInfo
	{
	}

	public interface IVideoDeviceNotify
	{
		void DeviceMessage(IMessage msg);
	}

	/// <summary>
	/// BeginNotifications and EndNotifications pair up for the same IVideoDeviceNotify. Lock with
	/// Unlock and LockModify with UnlockModify are two separate pairs.
	/// </summary>
	public interface IVideoDeviceCategory
	{
		void BeginNotifications(IVideoDeviceNotify notify);
		void EndNotifications(IVideoDeviceNotify notify);
		void EnumDevices(out IEnumVideoDeviceInfo devices);
		void FindDeviceByRuntimeID(uint runtimeID, out IVideoDeviceInfo info);
		void FindDeviceByClassID(ref Guid classID, out IVideoDeviceInfo info);
		bool HasSelectedDevice();
		void GetSelectedDevice(out IVideoDeviceInfo info);
		void SelectDevice(IVideoDeviceInfo info);
		bool IsLoaded();
		void Unload();
		void Lock();
		void Unlock();
		void LockModify();
		void UnlockModify();
		bool CanModify();
		void Disable();
		void Enable();
		bool IsDisabled();
	}

	/// <summary>
	/// The print category of the device controller; the same object is its IVideoDeviceCategory.
	/// </summary>
	public interface IPrintController
	{
		void Load(out IVideoInfo videoFormat, out IAudioInfo audioFormat);
		/// <summary>
		/// requested is a PrintModeFlags mask, for example ManualRecord | AutoEdit = 0x05, and caps
		/// comes back as another mask of the same type.
		/// </summary>
		void GetPrintCapabilities(PrintModeFlags requested, out PrintModeFlags caps);
	}

	/// <summary>
	/// The capture category of the device controller; the same object is its IVideoDeviceCategory.
	/// Capture progress comes back as DeviceMessageType messages.
	/// </summary>
	public interface ICaptureController
	{
		void Load();
		bool IsCapturing();
		void GetCaptureFileExtension(out string extension);
		void SetCaptureHandlerPrefs(IMessage prefs);
		void SetSimulateDeviceAspectRatio(bool simulate);
		bool GetSimulateDeviceAspectRatio();
		void StartCapture(string dir, string tempName, string tapeName, string note, string rating, ISMPTETimecode tcIn, ISMPTETimecode tcOut);
		void StopCapture(StopCaptureFlags flags);
		void CompactBufferPools();
	}

	/// <summary>
	/// The print and capture controllers both come from this one object, through out parameters.
	/// </summary>
	public interface IVideoDeviceController
	{
		void GetCallback(out IVideoDeviceCallback callback);
		void GetPrintController(out IPrintController controller);
		void GetCaptureController(out ICaptureController controller);
	}

	#endregion

	#region Devices (module side)

	/// <summary>
	/// IsAvailable returns an int here, while IVideoDeviceInfo.IsAvailable returns a bool. IsLoaded
	/// reports which DeviceMode is loaded through an out parameter.
	/// </summary>
	public interface IVideoDevice
	{
		void GetClassID(out Guid classID);
		void GetCapabilities(out DeviceCapabilities caps);
		void GetDescription(out string description);
		int IsAvailable();
		void IsLoaded(out DeviceMode mode);
		void Unload();
		void GetDeckControl(out IDeckControl deckControl);
	}

	/// <summary>
	/// GetLatencyStats returns a signed bias and an unsigned preroll. PreviewFrame takes the base
	/// IMediaBuffer together with OutputFrameFlags, such as Discontinuity | Still = 3.
	/// </summary>
	public interface IVideoPreviewDevice
	{
		void LoadPreview(IVideoInfo videoInfo, IEditVideoInfo deviceVideoInfo);
		void GetPreviewCapabilities(out PreviewCapabilities caps);
		void GetLatencyStats(out long bias, out uint safePreroll);
		void PreviewFrame(IMediaBuffer buffer, OutputFrameFlags flags);
		void SetDiscontinuity();
	}

	public interface IMultiviewDevice
	{
		void GetMultiviewCapabilities(DeviceMode mode, out MultiviewModes modes);
		void GetMultiviewMode(DeviceMode mode, out MultiviewModes mvMode);
		void SetMultiviewMode(DeviceMode mode, MultiviewModes mvMode);
	}

	/// <summary>
	/// Uses the same argument types as IVideoDeviceInfo's GetProps, SetProps and GetPropPages.
	/// GetPropertyPages returns an int where the host-side method returns void.
	/// </summary>
	public interface IVideoDeviceProperties
	{
		void GetProperties(DeviceModeFlags modeMask, out ISettings settings);
		void SetProperties(DeviceModeFlags modeMask, ISettings settings);
		int GetPropertyPages(DeviceMode mode, IObjectList pages);
	}

	public interface IVideoDeviceModule
	{
		void GetDevices(IObjectList devices);
	}

	/// <summary>
	/// Each mode is added with its own index, and FindBestFit returns an index of that kind for the
	/// requested width, height and refresh.
	/// </summary>
	public interface ISortedDisplayModeList
	{
		void AddDisplayMode(uint width, uint height, uint refresh, uint modeIndex);
		void FindBestFit(uint width, uint height, uint refresh, out uint modeIndex);
	}

	public interface IDisplayIdentifier
	{
		void SetAdapterInfo(string displayName, uint displayID, bool supported);
		void ShowDisplayIDWindows(IntPtr hwndParent);
		void HideDisplayIDWindows();
	}

	#endregion

	#region Property pages

	/// <summary>
	/// The methods follow COM IPropertyPageSite in the same order. OnStatusChange takes
	/// PROPPAGESTATUS bits.
	/// </summary>
	public interface IPropertyPageSite
	{
		int OnStatusChange(PROPPAGESTATUS status);
		int GetLocaleID(out IntPtr lcid);
		int GetPageContainer(out object unknown);
		int TranslateAccelerator(IntPtr msg);
	}

	/// <summary>
	/// The methods follow COM IPropertyPage in the same order. Activate creates the page inside
	/// hwndParent at rect, and GetPageInfo writes a PROPPAGEINFO to the pageInfo pointer.
	/// SetObjects passes count raw interface pointers.
	/// </summary>
	public interface IPropertyPage
	{
		void SetPageSite(IPropertyPageSite site);
		void Activate(IntPtr hwndParent, ref RECT rect, bool modal);
		void Deactivate();
		void GetPageInfo(IntPtr pageInfo);
		void SetObjects(uint count, IntPtr[] objects);
		void Show(uint cmdShow);
		void Move(ref RECT rect);
		int IsPageDirty();
		void Apply();
		void Help(string helpDir);
		void TranslateAccelerator(IntPtr msg);
	}

	#endregion
}

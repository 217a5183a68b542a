/*
 * Declares the value types and integer-backed enums that name options and states shared across the
 * program, such as blur shapes, OFX parameter and keyframe kinds, pan modes, pixel formats,
 * plug-in categories, render and template status, ruler formats and script engines. None of them
 * holds methods or shared state. What matters is each member's explicit number, because these
 * values are stored, compared and exchanged as plain integers. Several enums add alias members
 * that reuse an existing value.
 */
namespace CalsaVel.Vegas {
public enum MotionBlurType : int {
	/// <summary>
	/// Unknown is -1, so default(MotionBlurType), which is 0, reads as Gaussian and not Unknown; an
	/// unset field therefore looks like a real choice.
	/// </summary>
	Unknown = -1,
	Gaussian = 0,
	Pyramid = 1,
	Box = 2,
	AsymmetricGaussian = 3,
	AsymmetricPyramid = 4,
	AsymmetricBox = 5,
}
public enum OFXControlPointType : int {
	Unknown = 0,
	Prev = 1,
	Next = 2,
}
/// <summary>
/// This is a mutable struct with public fields, so assignment copies both coordinates and a default
/// instance is (0, 0).
/// </summary>
public struct OFXDouble2D {
	public double X;
	public double Y;

}
public struct OFXDouble3D {
	public double X;
	public double Y;
	public double Z;
}
public enum OFXEffectType : int {
	Unknown = 0,
	Compositor = 1,
	General = 2,
	Filter = 3,
	Generator = 4,
	Transition = 5,
	Retimer = 6,
	Paint = 7,
}
public struct OFXInteger2D {
	public int X;
	public int Y;
}
public struct OFXInteger3D {
	public int X;
	public int Y;
	public int Z;
}
public enum OFXInterpolationType : int {
	/// <summary>
	/// BackToDefault sits below Unknown at -1, while the zero default of this enum is Unknown.
	/// </summary>
	BackToDefault = -1,
	Unknown = 0,
	Linear = 1,
	Fast = 2,
	Slow = 3,
	Smooth = 4,
	Sharp = 5,
	Hold = 6,
	Manual = 7,
	Split = 8,
	BezierLocked = 9,
	BezierSplit = 10,
}
public enum OFXParameterType : int {
	Unknown = 0,
	Page = 1,
	Group = 2,
	PushButton = 3,
	Boolean = 4,
	Choice = 5,
	RGB = 6,
	RGBA = 7,
	Integer = 8,
	Integer2D = 9,
	Integer3D = 10,
	Double = 11,
	Double2D = 12,
	Double3D = 13,
	String = 14,
	Custom = 15,
}
public enum OwnerType : int {
	None = 0,
	Event = 1,
	Track = 2,
	TrackMask = 3,
	Project = 4,
	Surface = 5,
	Media = 6,
	EventFadeIn = 7,
	EventFadeOut = 8,
	Track2To1 = 9,
	ParentTrack = 10,
	ParentTrack2To1 = 11,
}
public enum PanType : int {
	Add = 0,
	ConstantPower = 1,
	Balance = 2,
	Notch3Db = 3,
	Notch6Db = 4,
	Film = 5,
	/// <summary>
	/// Unknown is 666 rather than the next number in sequence, so a range check over 0 to 5 leaves
	/// it out.
	/// </summary>
	Unknown = 666,
}
public enum PastePrefs : int {
	PP_PASTE_ALL_FX_AND_KEYFRAMES = 0,
	PP_DELETE_EXISTING_FX_ON_TARGET = 1,
	/// <summary>
	/// PP_MAX equals the number of members before it, so the values from 0 up to, but not
	/// including, PP_MAX cover both of them.
	/// </summary>
	PP_MAX = 2,
}
public enum PixelFormat : int {
	Int8Bit = 0,
	Int8BitFullRange = 1,
	Float32Bit = 2,
	Float32BitFullRange = 3,
	Rgb48PlanarLinearLightHdr = 4,
	/// <summary>
	/// Int8 shares value 0 with Int8Bit, so ToString on that value may return either name.
	/// </summary>
	Int8 = Int8Bit,
}
public enum PlugInType : int {
	None = 0,
	Root = 1,
	AudioAll = 2,
	AudioSf = 3,
	Audio3rdParty = 4,
	AudioAutomatable = 5,
	AudioTrackOptimized = 6,
	AudioPackage = 7,
	VideoRoot = 8,
	VideoFilter = 9,
	VideoFilterPackage = 10,
	VideoTransition = 11,
	VideoTransitionPackage = 12,
	VideoGenerator = 13,
	VideoGeneratorPackage = 14,
	Video2to1 = 15,
}
public enum ProjectPathID : int {
	Capture = 0,
	Render = 1,
}
public enum ProjectSaveType : int {
	Unknown = -1,
	Project_Default = 0,
	Project_Reference = 1,
	Project_AAF = 2,
	Project_AvidAAF = 3,
	Project_Archive = 4,
	Render_Wave = 5,
	Render_Vfw = 6,
}
public enum RenderStatus : int {
	Unknown = -1,
	Queued = 0,
	NothingToDo = 1,
	Rendering = 2,
	Stitching = 3,
	Complete = 4,
	Canceled = 5,
	Failed = 6,
	Quit = 7,
	/// <summary>
	/// Waiting aliases Queued at 0, which makes default(RenderStatus) Queued and not Unknown.
	/// </summary>
	Waiting = Queued,
}
public enum RenderTemplateStatus : int {
	OK = 0,
	INVALID_24P = 1,
	INVALID_SURROUND = 2,
	INVALID_FRAME_SIZE = 3,
	INVALID_AUDIO_RATE = 4,
	INVALID_MULTISTREAM_TAKE = 5,
	INVALID_MULTISTREAM_MONO = 6,
	INVALID_NO_VIDEO = 7,
	INVALID_NON_STEREO_IN_STEREO_MODE = 8,
	INVALID_MULTICHANNEL = 9,
	INVALID_IN_SURROUND_MODE = 10,
	INVALID_VERSION = 11,
	INVALID_S3D = 12,
	/// <summary>
	/// INVALID is int.MaxValue, the largest value an int-backed enum can hold.
	/// </summary>
	INVALID = 2147483647,
}
public enum RenderTemplateType : int {
	UNKNOWN = 0,
	AUDIO_ONLY = 1,
	VIDEO_AUDIO = 2,
	STILL_IMAGE = 3,
}
public enum RulerFormat : int {
	Unknown = 0,
	Samples = 1,
	Time = 2,
	Seconds = 3,
	TimeAndFrames = 4,
	AbsoluteFrames = 5,
	MeasuresAndBeats = 6,
	FeetAndFrames16mm = 7,
	FeetAndFrames35mm = 8,
	SmpteFilmSyncIVTC = 9,
	SmpteFilmSync = 10,
	SmpteEBU = 11,
	SmpteNonDrop = 12,
	SmpteDrop = 13,
	Smpte30 = 14,
	AudioCDTime = 15,
	Nanoseconds = 16,
	Microseconds = 17,
	/// <summary>
	/// None aliases Unknown at 0, and both Timecode and Time30 alias SmpteNonDrop, so three names
	/// map to 12 and parsing any of them yields the same value.
	/// </summary>
	None = Unknown,
	Timecode = SmpteNonDrop,
	Time24 = SmpteFilmSync,
	Time25 = SmpteEBU,
	Time30 = SmpteNonDrop,
	Time30Drop = SmpteDrop,
}
/// <summary>
/// Fields are declared Blue, Green, Red, Alpha, four floats laid out in that order with the default
/// sequential struct layout.
/// </summary>
public struct SFDIBPIXEL {
	public float Blue;
	public float Green;
	public float Red;
	public float Alpha;
}
public enum ScriptEngineType : int {
	Unknown = 0,
	CSharp = 1,
	JScript = 2,
	VBScript = 3,
	Precompiled = 4,
	JScript_VSA = 5,
	VBScript_VSA = 6,
}
public enum SettingsPathID : int {
	Unknown = 0,
	Capture = 1,
	RenderAs = 2,
	ProxySwap = 3,
}
public enum ShowDialogOption : int {
	Default = 0,
	Always = 1,
	Never = 2,
}
public enum SpecialPrefsPathID : int {
	SlideshowCreatorPrefsPath = 0,
	SPECIAL_USER_PREFS__SLIDESHOW = SlideshowCreatorPrefsPath,
}
public enum Stereo3DInputMode : int {
	Off = 0,
	/// <summary>
	/// Off is 0, so an unset mode means no stereo input handling.
	/// </summary>
	PairWithNextStream = 1,
	SideBySideHalf = 2,
	SideBySideFull = 3,
	TopBottomHalf = 4,
	TopBottomFull = 5,
	LineAlternate = 6,
}
public enum T360Output : int {
	/// <summary>
	/// On is 0 and Off is 1, so default(T360Output) is On.
	/// </summary>
	On = 0,
	Off = 1,
}
}

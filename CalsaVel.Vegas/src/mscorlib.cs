/*
 * Declares event handler delegate signatures and [Flags] enums whose members are combined with
 * bitwise OR and tested by masking.
 */
using System;

namespace CalsaVel.Vegas {
public delegate void MissingMediaEventHandler(object sender, MissingMediaEventArgs args);
[Flags()]
public enum NormalizeFlags : int {
	Norm = 1,
	Gain = 2,
	/// <summary>
	/// None is 0, so HasFlag(None) is true for every value.
	/// </summary>
	None = 0,
}
/// <summary>
/// The first parameter is typed as ProgressWorker rather than object, unlike the other handlers
/// here.
/// </summary>
public delegate void ProgressEventHandler(ProgressWorker worker, ProgressEventArgs args);
[Flags()]
public enum ProjectChangeFlag : uint {
	None = 0,
	Bin = 1,
	EndEventDrag = 2,
	EventCount = 4,
	EventData = 8,
	EventGroup = 16,
	EventOrder = 32,
	EventState = 64,
	EventTime = 128,
	Markers = 256,
	MediaReplaced = 512,
	MediaReOpen = 1024,
	MixerFx = 2048,
	MixerGraph = 4096,
	MixerProps = 8192,
	MuteSolo = 16384,
	PendingDelete = 32768,
	PlaylistDirty = 65536,
	PreviewsDirty = 131072,
	ProjectProps = 262144,
	RulerEvent = 524288,
	SurroundPan = 1048576,
	TimeRange = 2097152,
	TrackCount = 4194304,
	TrackState = 8388608,
	TrackHeight = 16777216,
	VideoQuality = 33554432,
	FxAutomation = 67108864,
	MediaFx = 134217728,
}
public delegate void ProjectOpeningEventHandler(object sender, ProjectOpeningEventArgs args);
public delegate void RenderModeEventHandler(object sender, RenderModeEventArgs args);
public delegate void RenderStatusEventHandler(object sender, RenderStatusEventArgs args);
[Flags()]
public enum ScriptExitFlags : int {
	UnloadScriptDomain = 1,
	ResumePlayback = 2,
	ExitApplication = 4,
	/// <summary>
	/// All is 7, which is 1 | 2 | 4, the three flags above it combined.
	/// </summary>
	All = 7,
	None = 0,
}
public delegate void StatusLogEventHandler(object sender, StatusLogEventArgs args);
[Flags()]
public enum StreamType : int {
	Unknown = 0,
	Audio = 1,
	Video = 2,
	Midi = 4,
	Text = 8,
	VegPrj = 16,
	VegEDL = 32,
	/// <summary>
	/// DV has the same bit, 8, as Text, so a mask test for DV also matches Text.
	/// </summary>
	DV = 8,
}
}

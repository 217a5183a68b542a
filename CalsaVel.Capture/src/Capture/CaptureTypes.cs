using System;

namespace CalsaVel.Capture
{
	/// <summary>
	/// Load state of the capture device as the panel tracks it.
	/// </summary>
	public enum DeviceState
	{
		Unloaded,
		Loaded,
		Changing,
	}

	/// <summary>
	/// Progress of a clip's capture; the member names are also the resource keys of the status text.
	/// </summary>
	public enum CaptureStatus
	{
		Pending,
		Capturing,
		Finishing,
		Complete,
		Canceled,
		Failed,
	}

	/// <summary>
	/// Whether a clip's file is on disk; the member names are also the resource keys of the status text.
	/// </summary>
	public enum FileStatus
	{
		Online,
		Offline,
	}

	/// <summary>
	/// The clip edit field computed from the other two.
	/// </summary>
	public enum ClipEditLockID
	{
		Length = 0,
		In = 1,
		Out = 2,
	}

	/// <summary>
	/// Columns of the clip log list, in the order the list view items hold them.
	/// </summary>
	public enum ClipListColIndex
	{
		Name,
		Status,
		Tape,
		In,
		Out,
		Length,
		Rating,
		Comment,
		Path,
	}

	public enum PrefPanel
	{
		General,
		Device,
	}

	/// <summary>
	/// Toolbar glyphs; the host maps each to an index in its image lists.
	/// </summary>
	public enum IconID
	{
		FastRev,
		Play,
		FastFwd,
		Pause,
		Stop,
		StepRev,
		StepFwd,
		Record,
		Props,
		SeekTimecode,
		Reconnect,
		Calc,
		MarkIn,
		CueIn,
		MarkOut,
		CueOut,
		AddToLog,
		CaptureClip,
		Open,
		Save,
		DeleteItem,
	}

	public delegate void ClipEventHandler(object sender, ClipEventArgs args);
}

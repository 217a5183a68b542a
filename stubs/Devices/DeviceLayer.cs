// Stand-in for the host's native video device layer: the callback object (timecode, video info
// and buffer factories, host application services), the device controller with its capture and
// print categories, a tape deck device whose transport and timecode move with a clock, and the
// loading of device modules (such as the 3D monitor) whose preview output receives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CalsaVel.RaldaVo;

namespace Devices
{
	/// <summary>
	/// The host's callback object handed to controllers and device modules.
	/// </summary>
	public class DeviceHost : IVideoDeviceCallback, IHostApplication, ICreateSMPTETimecode, ICreateVideoInfo, ICreateVideoBuffer, IVidCapFeedback
	{
		private ProgressManager myProgressManager;

		/// <summary>The application window (owner of dialogs, target of GUI-thread calls).</summary>
		public Control AppWindow;
		/// <summary>When set, error boxes are recorded instead of shown.</summary>
		public bool Quiet;
		public readonly List<string> Messages = new List<string>();
		public readonly List<string> CapturedFiles = new List<string>();

		// IHostApplication
		public int GetLanguageID()
		{
			int lcid = CultureInfo.CurrentUICulture.LCID;
			return lcid == CultureInfo.InvariantCulture.LCID ? 1033 : lcid;
		}

		public void GetAppWindow(out IntPtr hwnd, out IntPtr hwndOwner)
		{
			hwnd = (AppWindow != null) ? AppWindow.Handle : IntPtr.Zero;
			hwndOwner = hwnd;
		}

		// The default UI font: the managed side falls back to its own font for a zero handle.
		public IntPtr GetUIFont(FontID id) { return IntPtr.Zero; }
		public void GetVidCapFeedback(out object feedback) { feedback = this; }
		public void AddErrorDetailsString(int hr, string details) { Messages.Add(String.Format("0x{0:X8}: {1}", hr, details)); }

		public int ShowErrMsgBox(IntPtr hwndOwner, int style, string message, bool isWarning)
		{
			Messages.Add(message);
			if (!Quiet)
				MessageBox.Show(message, isWarning ? "Warning" : "Error", MessageBoxButtons.OK, isWarning ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
			return 0;
		}

		public void QueueProgmanEvent(object worker)
		{
			if (myProgressManager == null)
				myProgressManager = new ProgressManager(AppWindow);
			myProgressManager.QueueWorker((IProgressManagerWorker)worker);
		}

		// IVidCapFeedback
		public void MediaCaptureBeginning() { }
		public void MediaCaptureEnded() { }
		public void MediaCaptured(Guid mediaIdentity, string fileName) { CapturedFiles.Add(fileName); }
		public void LeagcyMediaCaptured(uint mediaIdentity, string fileName) { CapturedFiles.Add(fileName); }
		public void MediaRenamedByCaptureApp(Guid mediaIdentity, string oldFileName, string newFileName)
		{
			int i = CapturedFiles.IndexOf(oldFileName);
			if (i >= 0) CapturedFiles[i] = newFileName;
		}

		// ICreateSMPTETimecode
		public SMPTEType ConvertFrameRateToSMPTEType(double frameRate)
		{
			if (Math.Abs(frameRate - 30000.0 / 1001.0) < 0.01) return SMPTEType.NTSC;
			if (Math.Abs(frameRate - 25) < 0.01) return SMPTEType.PAL;
			if (Math.Abs(frameRate - 30) < 0.01) return SMPTEType.SMPTE30;
			if (Math.Abs(frameRate - 24) < 0.05) return SMPTEType.SMPTE24;
			return SMPTEType.Unknown;
		}
		public void CreateEdit(out IEditSMPTETimecode tc) { tc = new SmpteTimecode(SMPTEType.Invalid, 0); }
		public void CreateEditFromTimecode(ISMPTETimecode source, out IEditSMPTETimecode tc) { tc = new SmpteTimecode(source.Type(), source.ConvertToFrameCount()); }
		public void CreateEditFromTimecodeString(SMPTEType type, string text, out IEditSMPTETimecode tc) { tc = SmpteTimecode.Parse(type, text ?? String.Empty); }
		public void CreateReadOnlyFromBCD(SMPTEType type, uint bcd, out ISMPTETimecode tc) { tc = new SmpteTimecode(type, SmpteTimecode.FramesFromBCD(type, bcd)); }
		public void CreateReadOnlyFromSettings(SMPTEType type, int h, int m, int s, int f, out ISMPTETimecode tc) { tc = new SmpteTimecode(type, SmpteTimecode.FramesFromFields(type, h, m, s, f)); }
		public void CreateReadOnlyFromTimecode(ISMPTETimecode source, out ISMPTETimecode tc) { tc = new SmpteTimecode(source.Type(), source.ConvertToFrameCount()); }
		public void CreateReadOnlyFromTimecodeString(SMPTEType type, string text, out ISMPTETimecode tc) { tc = SmpteTimecode.Parse(type, text); }
		public void CreateReadOnlyFromTime(SMPTEType type, long time, out ISMPTETimecode tc) { tc = new SmpteTimecode(type, (long)Math.Round(time * SmpteTimecode.Rate(type) / 1e7)); }

		// ICreateVideoInfo / ICreateVideoBuffer
		public void CreateReadOnlyFromSettings(uint fourcc, int width, int height, double frameRate, double par, InterlaceType interlace, out IVideoInfo info)
		{
			info = new VideoInfo(fourcc, width, height, frameRate, par, interlace);
		}

		public void CreateFromVideoInfo(IVideoInfo info, out IVideoBuffer buffer)
		{
			buffer = new VideoBuffer(info);
		}
	}

	public class VideoInfo : IEditVideoInfo
	{
		private uint myFourCC; private int myWidth, myHeight; private double myRate, myPAR; private InterlaceType myInterlace;

		public VideoInfo(uint fourcc, int width, int height, double frameRate, double par, InterlaceType interlace)
		{
			myFourCC = fourcc; myWidth = width; myHeight = height; myRate = frameRate; myPAR = par; myInterlace = interlace;
		}

		public void GetFormatType(out Guid formatType) { formatType = typeof(IVideoInfo).GUID; }
		public uint FormatCode() { return myFourCC; }
		public int Width() { return myWidth; }
		public int Height() { return myHeight; }
		public double FrameRate() { return myRate; }
		public double PixelAspectRatio() { return myPAR; }
		public InterlaceType Interlace() { return myInterlace; }
		public void InitFromVideoInfo(IVideoInfo s) { myFourCC = s.FormatCode(); myWidth = s.Width(); myHeight = s.Height(); myRate = s.FrameRate(); myPAR = s.PixelAspectRatio(); myInterlace = s.Interlace(); }
	}

	public class AudioInfo : IAudioInfo
	{
		public void GetFormatType(out Guid formatType) { formatType = typeof(IAudioInfo).GUID; }
		public uint FormatCode() { return 1; }	// PCM
		public int NumChannels() { return 2; }
	}

	/// <summary>
	/// A frame in unmanaged memory, 4 bytes a pixel.
	/// </summary>
	public class VideoBuffer : IVideoBuffer, IDisposable
	{
		private IntPtr myBits;
		public readonly IVideoInfo Info;
		public UIntPtr DataSize;
		public int SampleCount;

		public VideoBuffer(IVideoInfo info)
		{
			Info = info;
			myBits = Marshal.AllocHGlobal(Math.Max(1, info.Width() * 4 * info.Height()));
		}

		public IntPtr WritableImageBits() { return myBits; }
		public IntPtr WritePointer() { return myBits; }
		public IntPtr RowBytes() { return new IntPtr(Info.Width() * 4); }
		public int RowCount() { return Info.Height(); }
		public void SetDataSize(UIntPtr size) { DataSize = size; }
		public void SetSampleCount(int count) { SampleCount = count; }

		public byte[] ToArray()
		{
			byte[] data = new byte[(int)DataSize.ToUInt32()];
			Marshal.Copy(myBits, data, 0, data.Length);
			return data;
		}

		public void Dispose()
		{
			if (myBits != IntPtr.Zero) { Marshal.FreeHGlobal(myBits); myBits = IntPtr.Zero; }
		}
	}

	public class DeviceList : List<IVideoDeviceInfo>, IEnumVideoDeviceInfo
	{
	}
}

// Stand-in for the host's tape deck device and the device controller with its capture and print
// categories. The deck's transport moves its SMPTE position with a frame clock; frames made at
// each position go to a capture file and to a loaded preview output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CalsaVel.RaldaVo;

namespace Devices
{
	public class DeckDevice : IVideoDeviceInfo, IDeckControl, IAVCDeckControl
	{
		public static readonly Guid DeckClassID = new Guid("4f3c2a10-7b5e-4c1d-9a8e-2d6b1f0e3c55");
		public const int FrameWidth = 32, FrameHeight = 24;

		private readonly VideoDeviceLayer myLayer;
		private readonly Timer myClock;
		private DeckMode myMode = DeckMode.Stop;
		private ShuttleRate myRate = ShuttleRate.Step;
		private long myPosition;
		public readonly SMPTEType TimecodeType = SMPTEType.NTSC;
		public readonly IVideoInfo Format = new VideoInfo(0x64737664, FrameWidth, FrameHeight, 30000.0 / 1001.0, 1.0, InterlaceType.LowerFieldFirst);	// 'dvsd'

		public DeckDevice(VideoDeviceLayer layer)
		{
			myLayer = layer;
			myClock = new Timer(delegate { Tick(); }, null, 33, 33);
		}

		public long Position { get { lock (this) return myPosition; } }
		public DeckMode Mode { get { lock (this) return myMode; } }

		/// <summary>Frames the transport moves per clock tick in the current mode.</summary>
		private int Speed
		{
			get
			{
				switch (myMode)
				{
					case DeckMode.Play:
					case DeckMode.Record: return 1;
					case DeckMode.FFwd: return 10;
					case DeckMode.FRev: return -10;
					case DeckMode.Var:
					case DeckMode.Cue:
					case DeckMode.Review: return (int)myRate * 2;
					default: return 0;
				}
			}
		}

		/// <summary>One clock step: moves the tape and hands out the frame at the new position.</summary>
		public void Tick()
		{
			long position;
			bool moved, playing;
			lock (this)
			{
				int speed = Speed;
				long next = Math.Max(0, myPosition + speed);
				moved = next != myPosition;
				if (!moved && speed < 0)
					myMode = DeckMode.Stop;
				myPosition = next;
				position = next;
				playing = speed == 1;
			}
			if (moved)
			{
				myLayer.Broadcast(TimecodeMessage(position));
				myLayer.OnFrame(this, position, playing);
			}
		}

		public SmpteTimecode Timecode(long frames) { return new SmpteTimecode(TimecodeType, frames); }

		private IMessage TimecodeMessage(long position)
		{
			Message msg = new Message((uint)DeviceMessageType.TimecodeChanged);
			msg.AddObject("tc", Timecode(position));
			return msg;
		}

		/// <summary>A frame at the position: its bytes are the frame number, so captured files can be checked.</summary>
		public VideoBuffer MakeFrame(long position)
		{
			VideoBuffer buffer = new VideoBuffer(Format);
			int size = FrameWidth * FrameHeight * 4;
			byte[] pixels = new byte[size];
			for (int i = 0; i < size; i += 8)
				BitConverter.GetBytes(position).CopyTo(pixels, i);
			Marshal.Copy(pixels, 0, buffer.WritableImageBits(), size);
			buffer.SetDataSize(new UIntPtr((uint)size));
			buffer.SetSampleCount(1);
			return buffer;
		}

		private void SetMode(DeckMode mode)
		{
			lock (this) { myMode = mode; }
			Message msg = new Message((uint)DeviceMessageType.DeckModeChanged);
			msg.AddGuid("ID", DeckClassID);
			msg.AddInt32("Mode", (int)mode);
			myLayer.Broadcast(msg);
		}

		// IDeckControl
		public void GetDeckCapabilities(DeckCapabilities requested, ref DeckCapabilities caps) { caps = requested & DeckCapabilities.All; }
		public void GetMode(ref DeckMode mode) { mode = Mode; }
		public void GetRate(ref ShuttleRate rate) { lock (this) rate = myRate; }
		public void Play() { SetMode(DeckMode.Play); }
		public void Pause() { SetMode(DeckMode.Pause); }
		public void Stop() { SetMode(DeckMode.Stop); }
		public void FastForward() { SetMode(DeckMode.FFwd); }
		public void Rewind() { SetMode(DeckMode.FRev); }
		public void StepForward() { SetMode(DeckMode.Pause); Jog(1); }
		public void StepReverse() { SetMode(DeckMode.Pause); Jog(-1); }

		public void Jog(int frames)
		{
			long position;
			lock (this) { myPosition = Math.Max(0, myPosition + frames); position = myPosition; }
			myLayer.Broadcast(TimecodeMessage(position));
			myLayer.OnFrame(this, position, false);
		}

		public void Shuttle(ShuttleRate rate)
		{
			lock (this) { myRate = rate; }
			SetMode(rate == ShuttleRate.Step ? DeckMode.Pause : (rate == ShuttleRate.Play ? DeckMode.Play : DeckMode.Var));
		}

		public int SeekToTimecode(ISMPTETimecode tc, IMessenger doneEvent)
		{
			SetMode(DeckMode.Pause);
			lock (this) { myPosition = new SmpteTimecode(tc.Type(), tc.ConvertToFrameCount()).FrameCount; }
			myLayer.Broadcast(TimecodeMessage(Position));
			if (doneEvent != null)
				doneEvent.PostMessage(null);
			return WinError.S_OK;
		}

		public int GetTimecode(IEditSMPTETimecode tc)
		{
			tc.SetType(TimecodeType);
			tc.UpdateWithFrameCount((uint)Position);
			return WinError.S_OK;
		}

		public AVCPlayCaps ForwardPlayCaps() { return AVCPlayCaps.Slow | AVCPlayCaps.Normal | AVCPlayCaps.Fast; }
		public AVCPlayCaps ReversePlayCaps() { return AVCPlayCaps.Fast; }

		// IVideoDeviceInfo
		public uint RuntimeID() { return 1; }
		public void GetDeviceDescription(out string description) { description = "Stand-in DV deck"; }
		public void GetModuleClassID(out Guid classID) { classID = VideoDeviceLayer.ModuleClassID; }
		public void GetDeviceClassID(out Guid classID) { classID = DeckClassID; }
		public bool IsHotSwappable() { return true; }
		public bool SupportsCapture() { return true; }
		public bool SupportsPreview() { return false; }
		public bool SupportsPrint() { return true; }
		public bool IsAvailable() { return true; }
		public bool IsBroken() { return false; }
		public void GetDeckControl(out IDeckControl deckControl) { deckControl = this; }
		public bool IsSuperDevice() { return false; }
		public ulong SubDeviceID() { return 0; }
		public void GetSubDevices(IObjectList list) { }
		public void GetSubDevice(out IVideoSubDevice subDevice) { subDevice = null; }
		public void SetSubDevice(IVideoSubDevice subDevice) { }
		public void GetPropPages(DeviceMode mode, IObjectList pages) { }
		public void GetProps(DeviceModeFlags modeMask, out ISettings settings) { settings = new Settings(); }
		public void SetProps(DeviceModeFlags modeMask, ISettings settings) { }

		public void Dispose() { myClock.Dispose(); }
	}

	/// <summary>
	/// A device published by a loaded device module (e.g. the 3D monitor), seen by the host as a
	/// preview output.
	/// </summary>
	public class ModuleDeviceInfo : IVideoDeviceInfo
	{
		public readonly IVideoDevice Device;
		private readonly uint myRuntimeID;
		private readonly Guid myModuleID;

		public ModuleDeviceInfo(IVideoDevice device, uint runtimeID, Guid moduleID)
		{
			Device = device; myRuntimeID = runtimeID; myModuleID = moduleID;
		}

		public uint RuntimeID() { return myRuntimeID; }
		public void GetDeviceDescription(out string description) { Device.GetDescription(out description); }
		public void GetModuleClassID(out Guid classID) { classID = myModuleID; }
		public void GetDeviceClassID(out Guid classID) { Device.GetClassID(out classID); }
		public bool IsHotSwappable() { return false; }
		public bool SupportsCapture() { return false; }
		public bool SupportsPreview() { return Device is IVideoPreviewDevice; }
		public bool SupportsPrint() { return false; }
		public bool IsAvailable() { return Device.IsAvailable() == 0; }
		public bool IsBroken() { return false; }
		public void GetDeckControl(out IDeckControl deckControl) { Device.GetDeckControl(out deckControl); }
		public bool IsSuperDevice() { return false; }
		public ulong SubDeviceID() { return 0; }
		public void GetSubDevices(IObjectList list) { }
		public void GetSubDevice(out IVideoSubDevice subDevice) { subDevice = null; }
		public void SetSubDevice(IVideoSubDevice subDevice) { }
		public void GetPropPages(DeviceMode mode, IObjectList pages) { IVideoDeviceProperties p = Device as IVideoDeviceProperties; if (p != null) p.GetPropertyPages(mode, pages); }
		public void GetProps(DeviceModeFlags modeMask, out ISettings settings) { settings = null; IVideoDeviceProperties p = Device as IVideoDeviceProperties; if (p != null) p.GetProperties(modeMask, out settings); }
		public void SetProps(DeviceModeFlags modeMask, ISettings settings) { IVideoDeviceProperties p = Device as IVideoDeviceProperties; if (p != null) p.SetProperties(modeMask, settings); }
	}
}

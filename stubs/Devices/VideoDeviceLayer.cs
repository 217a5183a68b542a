// Stand-in for the host's video device controller (IVideoDeviceController): the device list, the
// capture, print and preview categories with their selection, locks and notifications, capture to files,
// and the preview output that receives the deck's frames.
using System;
using System.Collections.Generic;
using System.IO;
using CalsaVel.RaldaVo;

namespace Devices
{
	public class VideoDeviceLayer : IVideoDeviceController, IDisposable
	{
		public static readonly Guid ModuleClassID = new Guid("0b7d5e21-93a4-4f6c-8e1b-5c2a7d9f4e10");

		public readonly DeviceHost Host;
		public readonly DeckDevice Deck;
		public readonly DeviceList Devices = new DeviceList();
		public readonly CaptureCategory Capture;
		public readonly PrintCategory Print;
		public readonly PreviewCategory Preview;
		private IVideoPreviewDevice myPreview;

		/// <summary>The host creates one layer with its callback object and hands it to the capture panel and print wizard.</summary>
		public VideoDeviceLayer(DeviceHost host)
		{
			Host = host;
			Deck = new DeckDevice(this);
			Devices.Add(Deck);
			Capture = new CaptureCategory(this);
			Print = new PrintCategory(this);
			Preview = new PreviewCategory(this);
		}

		public void GetCallback(out IVideoDeviceCallback callback) { callback = Host; }
		public void GetPrintController(out IPrintController controller) { controller = Print; }
		public void GetCaptureController(out ICaptureController controller) { controller = Capture; }

		/// <summary>
		/// Loads a device module (IHostedModule + IVideoDeviceModule) and lists its devices.
		/// </summary>
		public List<IVideoDevice> LoadModule(object module)
		{
			((IHostedModule)module).SetCallback(Host);
			Guid moduleID;
			((IHostedModule)module).GetClassID(out moduleID);
			ObjectList list = new ObjectList();
			((IVideoDeviceModule)module).GetDevices(list);
			List<IVideoDevice> devices = new List<IVideoDevice>();
			foreach (IVideoDevice device in list)
			{
				devices.Add(device);
				Devices.Add(new ModuleDeviceInfo(device, (uint)Devices.Count + 1, moduleID));
			}
			return devices;
		}

		/// <summary>
		/// Opens a preview output for the deck's format and shows the current frame; the deck's frames then go to it.
		/// </summary>
		public void StartPreview(IVideoPreviewDevice device)
		{
			VideoInfo deviceInfo = new VideoInfo(0, 0, 0, 0, 0, InterlaceType.Progressive);
			device.LoadPreview(Deck.Format, deviceInfo);
			myPreview = device;
			device.PreviewFrame(Deck.MakeFrame(Deck.Position), OutputFrameFlags.None);
		}

		public void StopPreview()
		{
			IVideoPreviewDevice preview = myPreview;
			myPreview = null;
			if (preview is IVideoDevice)
				((IVideoDevice)preview).Unload();
		}

		public void Broadcast(IMessage msg)
		{
			Capture.Notify(msg);
			Print.Notify(msg);
		}

		public void OnFrame(DeckDevice deck, long position, bool playing)
		{
			IVideoPreviewDevice preview = myPreview;
			if (preview != null)
				preview.PreviewFrame(deck.MakeFrame(position), OutputFrameFlags.None);
			if (playing)
				Capture.OnFrame(deck, position);
		}

		public void Dispose()
		{
			Deck.Dispose();
		}
	}

	public class Category : IVideoDeviceCategory
	{
		protected readonly VideoDeviceLayer myLayer;
		private readonly Predicate<IVideoDeviceInfo> myLists;
		private readonly List<IVideoDeviceNotify> myNotifies = new List<IVideoDeviceNotify>();
		private IVideoDeviceInfo mySelected;
		protected bool myLoaded, myDisabled;
		private int myLocks, myModifyLocks;

		/// <param name="lists">Which of the layer's devices the category lists (those that print, preview or capture).</param>
		public Category(VideoDeviceLayer layer, Predicate<IVideoDeviceInfo> lists)
		{
			myLayer = layer;
			myLists = lists;
		}

		public void Notify(IMessage msg)
		{
			IVideoDeviceNotify[] notifies;
			lock (myNotifies) notifies = myNotifies.ToArray();
			foreach (IVideoDeviceNotify notify in notifies)
				notify.DeviceMessage(msg);
		}

		public void BeginNotifications(IVideoDeviceNotify notify) { lock (myNotifies) myNotifies.Add(notify); }
		public void EndNotifications(IVideoDeviceNotify notify) { lock (myNotifies) myNotifies.Remove(notify); }
		public void EnumDevices(out IEnumVideoDeviceInfo devices) { DeviceList list = new DeviceList(); list.AddRange(myLayer.Devices.FindAll(myLists)); devices = list; }

		public void FindDeviceByRuntimeID(uint runtimeID, out IVideoDeviceInfo info)
		{
			info = myLayer.Devices.Find(d => d.RuntimeID() == runtimeID);
		}

		public void FindDeviceByClassID(ref Guid classID, out IVideoDeviceInfo info)
		{
			Guid id = classID;
			info = myLayer.Devices.Find(d => { Guid g; d.GetDeviceClassID(out g); return g == id; });
		}

		public bool HasSelectedDevice() { return mySelected != null; }
		public void GetSelectedDevice(out IVideoDeviceInfo info) { info = mySelected; }

		public void SelectDevice(IVideoDeviceInfo info)
		{
			if (myModifyLocks > 0 && info != mySelected)
				throw new InvalidOperationException("The device cannot change while it is locked for modification.");
			if (info != mySelected)
				Unload();
			mySelected = info;
		}

		public bool IsLoaded() { return myLoaded; }
		public virtual void Unload() { myLoaded = false; }
		public void Lock() { ++myLocks; }
		public void Unlock() { if (myLocks > 0) --myLocks; }
		public void LockModify() { ++myModifyLocks; }
		public void UnlockModify() { if (myModifyLocks > 0) --myModifyLocks; }
		public bool CanModify() { return myModifyLocks == 0; }
		public void Disable() { myDisabled = true; Unload(); }
		public void Enable() { myDisabled = false; }
		public bool IsDisabled() { return myDisabled; }

		protected void LoadSelected()
		{
			if (mySelected == null)
				throw new InvalidOperationException("No device is selected.");
			if (myDisabled)
				throw new InvalidOperationException("The device category is disabled.");
			myLoaded = true;
		}
	}

	public class PrintCategory : Category, IPrintController
	{
		public PrintCategory(VideoDeviceLayer layer) : base(layer, d => d.SupportsPrint()) { }

		public void Load(out IVideoInfo videoFormat, out IAudioInfo audioFormat)
		{
			LoadSelected();
			videoFormat = myLayer.Deck.Format;
			audioFormat = new AudioInfo();
		}

		public void GetPrintCapabilities(PrintModeFlags requested, out PrintModeFlags caps)
		{
			IVideoDeviceInfo selected;
			GetSelectedDevice(out selected);
			if (selected == null)
				throw new InvalidOperationException("No device is selected.");
			caps = selected.SupportsPrint() ? requested & PrintModeFlags.All : PrintModeFlags.None;
		}
	}

	/// <summary>
	/// The preview outputs (devices of loaded modules that preview): loading previews on the selected one.
	/// </summary>
	public class PreviewCategory : Category
	{
		public PreviewCategory(VideoDeviceLayer layer) : base(layer, d => d.SupportsPreview()) { }

		public void Load()
		{
			IVideoDeviceInfo selected;
			GetSelectedDevice(out selected);
			if (selected == null)
				throw new InvalidOperationException("No device is selected.");
			myLayer.StartPreview((IVideoPreviewDevice)((ModuleDeviceInfo)selected).Device);
			LoadSelected();
		}

		public override void Unload()
		{
			myLayer.StopPreview();
			base.Unload();
		}
	}

	/// <summary>
	/// Captures the frames the deck plays into a file: each frame's bytes in turn.
	/// </summary>
	public class CaptureCategory : Category, ICaptureController
	{
		private readonly Message myPrefs = new Message(0);
		private bool mySimulateAspect = true;
		private FileStream myFile;
		private string myFileName;
		private long myIn, myOut = -1, myLast;

		public CaptureCategory(VideoDeviceLayer layer) : base(layer, d => d.SupportsCapture()) { }

		/// <summary>The capture handler preferences as merged so far.</summary>
		public Message Prefs { get { return myPrefs; } }

		public void Load()
		{
			LoadSelected();
			Message msg = new Message((uint)DeviceMessageType.CaptureFormatChanged);
			msg.AddObject("FormatInfo", myLayer.Deck.Format);
			msg.AddObject("FormatInfo", new AudioInfo());
			Notify(msg);
		}

		public override void Unload()
		{
			if (IsCapturing())
				StopCapture(StopCaptureFlags.None);
			base.Unload();
		}

		public bool IsCapturing() { lock (this) return myFile != null; }

		public void GetCaptureFileExtension(out string extension)
		{
			uint code;
			extension = (myPrefs.FindUInt32("format-code", 0, out code) == WinError.S_OK && code == 0x5354324D) ? ".m2t" : ".avi";
		}

		public void SetCaptureHandlerPrefs(IMessage prefs)
		{
			((Message)prefs).CopyTo(myPrefs);
		}

		public void SetSimulateDeviceAspectRatio(bool simulate) { mySimulateAspect = simulate; }
		public bool GetSimulateDeviceAspectRatio() { return mySimulateAspect; }

		public void StartCapture(string dir, string tempName, string tapeName, string note, string rating, ISMPTETimecode tcIn, ISMPTETimecode tcOut)
		{
			if (!IsLoaded())
				throw new InvalidOperationException("The capture device is not loaded.");
			string ext;
			GetCaptureFileExtension(out ext);
			lock (this)
			{
				if (myFile != null)
					throw new InvalidOperationException("A capture is already running.");
				// A temp name still in use by an earlier clip of the session gets a number.
				myFileName = Path.Combine(dir, tempName + ext);
				for (int n = 2; File.Exists(myFileName); ++n)
					myFileName = Path.Combine(dir, tempName + " " + n + ext);
				myFile = new FileStream(myFileName, FileMode.Create, FileAccess.Write);
				// The file starts with the deck's next frame, or with the In frame when the deck plays up
				// to it from the preroll.
				long next = myLayer.Deck.Position + 1;
				myIn = (tcIn != null) ? Math.Max(next, tcIn.ConvertToFrameCount()) : next;
				myLast = myIn - 1;
				myOut = (tcOut != null) ? tcOut.ConvertToFrameCount() : -1;
			}
			Notify(FileMessage(DeviceMessageType.CaptureFileBeginning, false));
			Notify(FileMessage(DeviceMessageType.CaptureClipBeginning, false));
		}

		public void OnFrame(DeckDevice deck, long position)
		{
			bool done;
			lock (this)
			{
				if (myFile == null || position < myIn)
					return;
				if (myLast >= 0 && position > myLast + 1)
				{
					Message dropped = new Message((uint)DeviceMessageType.CaptureFrameDropped);
					dropped.AddInt64("FrameCount", position - myLast - 1);
					Notify(dropped);
				}
				using (VideoBuffer frame = deck.MakeFrame(position))
				{
					byte[] data = frame.ToArray();
					myFile.Write(data, 0, data.Length);
				}
				myLast = position;
				done = myOut >= 0 && position >= myOut;
			}
			if (done)
				StopCapture(StopCaptureFlags.None);
		}

		public void StopCapture(StopCaptureFlags flags)
		{
			lock (this)
			{
				if (myFile == null)
					return;
				myFile.Close();
				myFile = null;
			}
			Notify(FileMessage(DeviceMessageType.CaptureClipEnded, true));
			Notify(FileMessage(DeviceMessageType.CaptureFileEnded, true));
		}

		public void CompactBufferPools() { }

		private IMessage FileMessage(DeviceMessageType what, bool ended)
		{
			Message msg = new Message((uint)what);
			msg.AddString("FileName", myFileName);
			msg.AddObject("In", myLayer.Deck.Timecode(myIn));
			if (ended)
				msg.AddObject("Out", myLayer.Deck.Timecode(Math.Max(myIn, myLast)));
			return msg;
		}
	}
}

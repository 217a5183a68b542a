using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.ExternalVideoDevice
{
	/// <summary>
	/// Encapsulates IVideoSubDevice.
	/// </summary>
	public class SubDeviceInfo
	{
		public readonly Guid DeviceID;
		public readonly UInt64 SubDeviceID;
		public readonly String Description;
		public readonly SignalType DefaultSignalType;

		public SubDeviceInfo(Guid deviceID, IVideoSubDevice subDevice)
		{
			DeviceID = deviceID;
			SubDeviceID = subDevice.GetID();
			DefaultSignalType = subDevice.GetDefaultSignalType();
			subDevice.GetDescription(out Description);
		}

		public override bool Equals(Object obj)
		{
			SubDeviceInfo info = obj as SubDeviceInfo;
			if (info == null)
				return false;
			// Equality uses the device and sub-device IDs only. Description and signal type are
			// ignored.
			return (info.DeviceID == DeviceID) && (info.SubDeviceID == SubDeviceID);
		}

		public override int GetHashCode()
		{
			// The hash is built from the same two fields as Equals, for example "{guid}.5", and
			// computed once on first use.
			if (myHashString == null) {
				myHashString = String.Format("{0}.{1}", DeviceID, SubDeviceID);
				myHashCode = myHashString.GetHashCode();
			}

			return myHashCode;
		}

		public override String ToString()
		{
			return Description;
		}

		protected String myHashString = null;
		protected Int32 myHashCode = 0;
	}

	/// <summary>
	/// Encapsulates IVideoDeviceInfo.
	/// </summary>
	public class DeviceInfo
	{
		public IVideoDeviceInfo device;
		public readonly String Description;
		public readonly uint RuntimeID;
		public readonly Guid ModuleID;
		public readonly Guid DeviceID;

		public DeviceInfo(IVideoDeviceInfo device)
		{
			this.device = device;
			RuntimeID = this.device.RuntimeID();
			this.device.GetDeviceDescription(out Description);
			this.device.GetModuleClassID(out ModuleID);
			this.device.GetDeviceClassID(out DeviceID);
		}

		public override bool Equals(Object obj)
		{
			DeviceInfo info = obj as DeviceInfo;
			if (info == null)
				return false;
			// Two wrappers are equal when their DeviceID matches, whatever their RuntimeID or
			// selected sub-device. This lets fresh wrappers from the Find methods match entries in
			// Devices.
			return info.DeviceID == DeviceID;
		}

		public override int GetHashCode()
		{
			return DeviceID.GetHashCode();
		}

		public bool IsHotSwappable
		{
			get { return device.IsHotSwappable(); }
		}

		public bool SupportsCapture
		{
			get { return device.SupportsCapture(); }
		}

		public bool SupportsPreview
		{
			get { return device.SupportsPreview(); }
		}

		public bool SupportsPrint
		{
			get { return device.SupportsPrint(); }
		}

		public bool IsAvailable
		{
			get { return device.IsAvailable(); }
		}

		public bool IsBroken
		{
			get { return device.IsBroken(); }
		}

		public IDeckControl DeckControl
		{
			get
			{
				IDeckControl iface = null;
				// Fetches a new interface from the device on each get.
				device.GetDeckControl(out iface);
				return iface;
			}
		}

		public bool IsSuperDevice
		{
			get { return device.IsSuperDevice(); }
		}

		public UInt64 SubDeviceID
		{
			get
			{
				// A device that is not a super device reports 0 without asking the device.
				if (!device.IsSuperDevice())
					return 0;
				return device.SubDeviceID();
			}
		}

		protected ObjectList GetIVideoSubDevices()
		{
			ObjectList subdevices = null;
			// Returns null for a device that is not a super device. Callers treat that as "no
			// list" rather than an empty one.
			if (device.IsSuperDevice())
			{
				subdevices = new ObjectList();
				device.GetSubDevices(subdevices);
			}

			return subdevices;
		}

		/// <summary>
		/// Every element is released, including the one passed to SetSubDevice or copied into a
		/// SubDeviceInfo. SubDeviceInfo keeps only copied values.
		/// </summary>
		protected void ReleaseIVideoSubDevices(ObjectList subdevices)
		{
			foreach (object subdevice in subdevices)
				System.Runtime.InteropServices.Marshal.ReleaseComObject(subdevice);
		}

		public SubDeviceInfo SubDevice
		{
			get
			{
				SubDeviceInfo info = null;

				if (device.IsSuperDevice())
				{
					IVideoSubDevice subdevice;
					device.GetSubDevice(out subdevice);
					if (subdevice != null)
					{
						info = new SubDeviceInfo(DeviceID, subdevice);
						// The SubDeviceInfo holds copied values only, so the COM object can be
						// released right away.
						System.Runtime.InteropServices.Marshal.ReleaseComObject(subdevice);
					}
				}

				return info;
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException();

				ObjectList subdevices = GetIVideoSubDevices();
				if (subdevices == null)
					throw new ApplicationException("Failed to get list of sub-devices.");

				bool found = false;
				foreach (IVideoSubDevice subdevice in subdevices)
				{
					// Only SubDeviceID is matched; value.DeviceID is not compared with this
					// device.
					if (subdevice.GetID() == value.SubDeviceID)
					{
						device.SetSubDevice(subdevice);
						found = true;
						break;
					}
				}

				ReleaseIVideoSubDevices(subdevices);

				// Thrown after the list has been released.
				if (!found)
					throw new ApplicationException("Sub-device not found.");
			}
		}

		public ArrayList SubDevices
		{
			get
			{
				ObjectList subdevices = GetIVideoSubDevices();
				if (subdevices == null)
					return null;

				ArrayList infos = new ArrayList();
				foreach (IVideoSubDevice subdevice in subdevices)
					infos.Add(new SubDeviceInfo(DeviceID, subdevice));

				ReleaseIVideoSubDevices(subdevices);

				return infos;
			}
		}

		/// <summary>
		/// Returns null both for a device that is not a super device and when no sub-device has
		/// that ID.
		/// </summary>
		public SubDeviceInfo FindSubDevice(UInt64 subDeviceID)
		{
			ObjectList subdevices = GetIVideoSubDevices();
			if (subdevices == null)
				return null;

			SubDeviceInfo found = null;
			foreach (IVideoSubDevice subdevice in subdevices)
			{
				if (subdevice.GetID() == subDeviceID)
				{
					found = new SubDeviceInfo(DeviceID, subdevice);
					break;
				}
			}

			ReleaseIVideoSubDevices(subdevices);

			return found;
		}

		public override String ToString()
		{
			return Description;
		}
	}

	/// <summary>
	/// Encapsulates IFormatInfo.
	/// </summary>
	public class CaptureStreamFormatInfo
	{
		private static readonly Guid IID_IDVInfo = new Guid(0x22168D51, 0x0E39, 0x4850, 0xBF, 0x10, 0xCD, 0xA1, 0x9A, 0xD5, 0x3E, 0xC4);
		private static readonly Guid IID_IDVAudioInfo = new Guid(0xD5455FAF, 0xDA37, 0x434e, 0x80, 0xB3, 0xFF, 0xBA, 0xFD, 0x7D, 0xA3, 0x1C);
		private static readonly Guid IID_IMPEG2TransportStreamInfo = new Guid(0xD9DC58E6, 0x9D2A, 0x4d27, 0x87, 0x80, 0x82, 0xEE, 0x48, 0x20, 0x2C, 0x64);

		public readonly Guid FormatType;	// Not recommended for use (use the Is... properties below)
		public readonly uint FormatCode;
		public readonly Int32 VideoWidth;	// Only applies if IsVideo == true
		public readonly Int32 VideoHeight;	// Only applies if IsVideo == true

		public CaptureStreamFormatInfo(IFormatInfo formatInfo)
		{
			formatInfo.GetFormatType(out FormatType);

			FormatCode = formatInfo.FormatCode();

			IVideoInfo videoInfo = formatInfo as IVideoInfo;
			if (videoInfo != null)
			{
				// Width and height stay 0 for formats that do not expose IVideoInfo.
				VideoWidth = videoInfo.Width();
				VideoHeight = videoInfo.Height();
			}
			else
			{
				VideoWidth = 0;
				VideoHeight = 0;
			}
		}

		public bool IsVideo
		{
			// Compared against the interface GUID, so the format type has to be exactly
			// IVideoInfo's. The same holds for IsAudio.
			get { return FormatType == typeof(IVideoInfo).GUID; }
		}

		public bool IsAudio
		{
			get { return FormatType == typeof(IAudioInfo).GUID; }
		}

		public bool IsDV
		{
			get { return FormatType == IID_IDVInfo; }
		}

		public bool IsDVAudio
		{
			get { return FormatType == IID_IDVAudioInfo; }
		}

		public bool IsHDV
		{
			get { return FormatType == IID_IMPEG2TransportStreamInfo; }
		}

	}

	/// <summary>
	/// Argument for the DeviceController.CaptureFormatChangedEvent.
	/// </summary>
	public class CaptureFormatChangedEventArgs : EventArgs
	{
		public readonly System.Collections.Generic.List<CaptureStreamFormatInfo> StreamFormats;

		public CaptureFormatChangedEventArgs(IMessage msg)
		{
			StreamFormats = new System.Collections.Generic.List<CaptureStreamFormatInfo>();
			Object obj = null;
			// Reads "FormatInfo" entries at index 0, 1, 2… until a lookup returns anything other
			// than S_OK. A message with none gives an empty list.
			for (int i = 0; msg.FindObject("FormatInfo", i, out obj) == WinError.S_OK; ++i)
			{
				StreamFormats.Add(new CaptureStreamFormatInfo((IFormatInfo)obj));
			}
		}
	} // class CaptureFormatChangedEventArgs

	/// <summary>
	/// Argument for DeviceController.VideoInfoEvent
	/// </summary>
	public class VideoInfoEventArgs : EventArgs
	{
		public readonly UInt32 FormatCode;
		public readonly Int32 Width, Height;
		public readonly double FrameRate;
		public readonly double PixelAspectRatio;

		public VideoInfoEventArgs(IMessage msg)
		{
			Object obj = null;
			if (WinError.S_OK != msg.FindObject("VideoInfo", 0, out obj))
				throw new ArgumentException();

			IVideoInfo vInfo = (IVideoInfo)obj;
			FormatCode = vInfo.FormatCode();
			Width = vInfo.Width();
			Height = vInfo.Height();
			FrameRate = vInfo.FrameRate();
			PixelAspectRatio = vInfo.PixelAspectRatio();
		}

		public VideoInfoEventArgs( IVideoInfo videoInfo )
		{
			FormatCode = videoInfo.FormatCode();
			Width = videoInfo.Width();
			Height = videoInfo.Height();
			FrameRate = videoInfo.FrameRate ( );
			PixelAspectRatio = videoInfo.PixelAspectRatio();
		}
	}

	/// <summary>
	/// Argument for device information events.
	/// </summary>
	public class DeviceInfoEventArgs : EventArgs
	{
		/// <summary>
		/// The device ID of the device.
		/// </summary>
		public readonly Guid DeviceID;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="msg">The video device event message.</param>
		public DeviceInfoEventArgs(IMessage msg)
		{
			// A message without an "ID" entry throws ArgumentException. The message is kept so
			// derived classes can read more fields.
			if (WinError.S_OK != msg.FindGuid("ID", 0, out DeviceID))
				throw new ArgumentException();
			myMsg = msg;
		}
		protected IMessage myMsg;
	}
	/// <summary>
	///  Argument for device deck mode change event.
	/// </summary>
	public class DeckModeEventArgs : DeviceInfoEventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">The video device message.</param>
		public DeckModeEventArgs(IMessage msg)
			: base(msg)
		{
			Int32 mode;
			if (WinError.S_OK != msg.FindInt32("Mode", 0, out mode))
				throw new ArgumentException();
			// Any Int32 is accepted and cast unchecked to DeckMode.
			myDeckMode = (DeckMode)mode;
		}
		/// <summary>
		/// Accessor for the deck mode.
		/// </summary>
		public DeckMode DeckMode
		{
			get { return myDeckMode; }
		}
		protected DeckMode myDeckMode;
	}
	/// <summary>
	/// Argument for device capture file events.
	/// </summary>
	public class CaptureFileEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">The video device event message.</param>
		public CaptureFileEventArgs(IMessage msg)
		{
			myMsg = msg;
		}
		/// <summary>
		/// Accessor for the file name.
		/// </summary>
		public String FileName
		{
			get
			{
				// Read from the message lazily on first get. Setting null makes the next get read
				// the message again.
				if (myFileName == null && myMsg != null)
					myMsg.FindString("FileName", 0, out myFileName);
				return myFileName;
			}
			set
			{
				myFileName = value;
			}
		}
		protected IMessage myMsg;
		protected String myFileName;
	}
	/// <summary>
	/// Argument for device capture clip events.
	/// </summary>
	public class CaptureClipEventArgs : CaptureFileEventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">The video device event message.</param>
		public CaptureClipEventArgs(IMessage msg)
			: base(msg)
		{
		}
		/// <summary>
		/// Accessor for the In timecode.
		/// </summary>
		public ISMPTETimecode TCIn
		{
			get
			{
				// Cached once found. While the entry is missing, or is not an ISMPTETimecode, each
				// get looks it up again and returns null.
				if (myTCIn == null && myMsg != null)
				{
					Object theObj = null;
					if (WinError.S_OK == myMsg.FindObject("In", 0, out theObj))
						myTCIn = theObj as ISMPTETimecode;
				}
				return myTCIn;
			}
		}
		/// <summary>
		/// Accessor for the Out timecode.
		/// </summary>
		public ISMPTETimecode TCOut
		{
			get
			{
				if (myTCOut == null && myMsg != null)
				{
					Object theObj = null;
					if (WinError.S_OK == myMsg.FindObject("Out", 0, out theObj))
						myTCOut = theObj as ISMPTETimecode;
				}
				return myTCOut;
			}
		}
		private ISMPTETimecode myTCIn;
		private ISMPTETimecode myTCOut;
	}
	/// <summary>
	/// Argument for device frame count events.
	/// </summary>
	public class FrameCountEventArgs : EventArgs
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <remarks>
		/// Allocate this object this way in order to use it with the generated async invocations
		/// code. This technique is only used when the system is in an error condition, so
		/// object creation should not be an issue
		/// </remarks>
		public FrameCountEventArgs()
		{
		}
		
		/// <summary>
		/// FrameCount stays 0 when the parameterless constructor is used.
		/// </summary>
		public FrameCountEventArgs(IMessage msg)
		{
			if (WinError.S_OK != msg.FindInt64("FrameCount", 0, out FrameCount))
				throw new ArgumentException();
		}

		public long FrameCount;
	}
	/// <summary>
	/// Argument to capture exception events.
	/// </summary>
	public class CaptureErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="msg">The video device event message.</param>
		public CaptureErrorEventArgs(IMessage msg)
		{
			Message = msg;
		}
		public readonly IMessage Message;
	}
	/// <summary>
	/// Argument to timecode change event.
	/// </summary>
	public class TimecodeChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="msg">The video device event message.</param>
		public TimecodeChangedEventArgs(IMessage msg)
		{
			Object theObj = null;
			if (WinError.S_OK != msg.FindObject("tc", 0, out theObj))
				throw new ArgumentException();
			ISMPTETimecode theSMPTETimecode = (ISMPTETimecode)theObj;
			// Only the type and BCD value are kept, so the message's timecode object is not held.
			// GetTimecode rebuilds the value into the caller's object.
			mySmpteType = theSMPTETimecode.Type();
			myBCD = theSMPTETimecode.ConvertToBCD();
		}
		/// <summary>
		/// Accessor for the new timecode.
		/// </summary>
		/// <param name="smpte">A valid IEditSMPTETimecode pointer.</param>
		public void GetTimecode(IEditSMPTETimecode smpte)
		{
			if (smpte == null)
				throw new ArgumentException();
			smpte.InitFromBCD(mySmpteType, myBCD);
		}
		private SMPTEType mySmpteType;
		private UInt32 myBCD;
	}
	/// <summary>
	/// Utility class for asynchronous invocation of method delegates.
	/// </summary>
	public class AsyncInvocation
	{
		/// <summary>
		/// Class to hold information for an async invocation request passed to
		/// the BeginInvoke method.
		/// </summary>
		protected class _AsyncInvokeInfo
		{
			public IAsyncResult Result;
			public Delegate Method;
			public Control Control;
			public Object[] Args;
			public _AsyncInvokeInfo(Delegate method, Object[] args)
			{
				Method = method;
				// Null when the delegate's target is not a Control.
				Control = Method.Target as Control;
				Args = args;
			}
		}
		protected delegate void _AsyncInvokeDelegate(_AsyncInvokeInfo async);
		private Queue queue;
        
		/// <summary>
		/// Constructor.
		/// </summary>
		public AsyncInvocation()
		{
			queue = new Queue();
		}
		/// <summary>
		/// Helper method to dispatch once the windows thread pool is ready.
		///</summary>
		protected void _AsyncInvoke(_AsyncInvokeInfo async)
		{
			lock (queue)
			{
				//	Remove the queue item before calling the window function.
				_AsyncInvokeInfo found = queue.Dequeue() as _AsyncInvokeInfo;
				if (async.Control.Created)
				{
					async.Method.DynamicInvoke(async.Args);
					// Off Windows EndInvoke waits for this very invocation to finish, so it is left out.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
						async.Control.EndInvoke(async.Result);
				}
			}
		}
		/// <summary>
		/// Cancels any pending invocations to the control window.
		/// </summary>
		/// <param name="control">The control to cancel invocations for.</param>
		public void CancelInvocations(Control control)
		{
			lock (queue)
			{
				// Iterates a copy of the queue.
				ArrayList views = new ArrayList(queue);
				foreach (_AsyncInvokeInfo async in views)
				{
					if (async.Control == control)
					{
						// Off Windows EndInvoke on the control's thread waits for the pending call it
						// would run, so it is left out.
						if (Environment.OSVersion.Platform == PlatformID.Win32NT)
							async.Control.EndInvoke(async.Result);
						async.Result = null;
					}
				}
			}
		}
		/// <summary>
		/// Invoke a delegate asynchronously.
		/// </summary>
		/// <param name="method">The delegate to invoke</param>
		public void Invoke(Delegate method)
		{
			Invoke(method, null);
		}
		/// <summary>
		/// Invoke a delegate asynchronously.
		/// </summary>
		/// <param name="method">The delegate to invoke</param>
		/// <param name="args">Parameters for the delegate</param>
		public void Invoke(Delegate method, Object[] args)
		{
			// The delegate's Target must be a Control: a static method or a non-control target
			// throws here. On the control's own thread the call runs synchronously.
			if ((method.Target as Control).InvokeRequired)
			{
				_AsyncInvokeInfo async = new _AsyncInvokeInfo(method, args);
				// The lock spans both BeginInvoke and Enqueue. _AsyncInvoke takes the same lock,
				// so it cannot dequeue before this entry is queued.
				lock (queue)
				{
					async.Result = async.Control.BeginInvoke(new _AsyncInvokeDelegate(_AsyncInvoke), new Object[] { async });
					queue.Enqueue(async);
				}
			}
			else
			{
				method.DynamicInvoke(args);
			}
		}
		/// <summary>
		/// Invoke an EventHandler asynchronously
		/// </summary>
		/// <param name="evnt">The event delegate.</param>
		/// <param name="sender">A reference to the event sender</param>
		/// <param name="args">A reference to the event argument object</param>
		public void InvokeEvent(Delegate evnt, Object sender, Object args)
		{
			if (evnt != null)
			{
				// Each handler is dispatched on its own, so every subscriber is invoked through
				// its own control. A null event does nothing.
				foreach (Delegate del in evnt.GetInvocationList())
				{
					Invoke(del, new[] { sender, args });
				}
			}
		}
	}
	public class VideoDeviceCategory : IDisposable, IVideoDeviceNotify
	{
		protected IVideoDeviceController myDeviceController;
		protected IVideoDeviceCategory myDeviceCategory;
		protected IVideoDeviceCallback myCallback;
		protected ICreateSMPTETimecode myCreateSMPTETimecode;

		protected ArrayList deviceList;

		public VideoDeviceCategory(IVideoDeviceController controller)
		{
			myDeviceController = controller;
			controller.GetCallback(out myCallback);
			// Throws InvalidCastException if the callback does not also implement
			// ICreateSMPTETimecode.
			myCreateSMPTETimecode = (ICreateSMPTETimecode)myCallback;
		}

		/// <summary>
		/// Derived constructors must call this. Until they do, myDeviceCategory is null and most
		/// members throw.
		/// </summary>
		protected void InitDeviceCategory(IVideoDeviceCategory categoryController)
		{
			myDeviceCategory = categoryController;
			myDeviceCategory.BeginNotifications(this);
			LoadDeviceList();
		}

		#region IDisposable Members

		protected bool disposed = false;

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// cleanup managed resources
					if (myDeviceCategory != null)
					{
						// Unload and EndNotifications are tried separately so that a failure in
						// Unload still ends notifications.
						try
						{
							myDeviceCategory.Unload();
						}
						catch (Exception e)
						{
						}

						try
						{
							myDeviceCategory.EndNotifications(this);
						}
						catch (Exception e)
						{
						}

						myDeviceCategory = null;
					}

					if (myCallback != null)
					{
						myCallback = null;
					}
					if (myDeviceController != null)
					{
						myDeviceController = null;
					}
				}
			}
			disposed = true;
		}
		~VideoDeviceCategory()
		{
			// The finalizer path leaves the COM objects untouched; they are released only when
			// disposing is true.
			Dispose(false);
		}
		#endregion

		public IVideoDeviceCallback Callback
		{
			get { return myCallback; }
		}

		protected void LoadDeviceList()
		{
			// The list is loaded once and kept. Later availability changes are not reflected here.
			if (deviceList == null)
			{
				deviceList = new ArrayList();
				try
				{
					IEnumVideoDeviceInfo enumInfo = null;
					myDeviceCategory.EnumDevices(out enumInfo);
					if (enumInfo != null)
					{
						if (enumInfo is System.Collections.IEnumerable)
						{
							foreach (IVideoDeviceInfo info in (enumInfo as System.Collections.IEnumerable))
							{
								deviceList.Add(new DeviceInfo(info));
							}
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		public ArrayList Devices
		{
			get
			{
				if (deviceList == null)
					LoadDeviceList();
				return deviceList;
			}
		}

		/// <summary>
		/// Returns a new wrapper rather than the entry from Devices. Equals on DeviceID still
		/// matches the two.
		/// </summary>
		public DeviceInfo FindDeviceByRuntimeID(uint runtimeID)
		{
			IVideoDeviceInfo info = null;
			myDeviceCategory.FindDeviceByRuntimeID(runtimeID, out info);
			if (info != null)
				return new DeviceInfo(info);
			return null;
		}

		public DeviceInfo FindDeviceByID(Guid deviceID)
		{
			IVideoDeviceInfo info = null;
			myDeviceCategory.FindDeviceByClassID(ref deviceID, out info);
			if (info != null)
				return new DeviceInfo(info);
			return null;
		}

		public bool HasSelectedDevice
		{
			get { return myDeviceCategory.HasSelectedDevice(); }
		}

		public DeviceInfo SelectedDevice
		{
			get
			{
				IVideoDeviceInfo info = null;
				myDeviceCategory.GetSelectedDevice(out info);
				if (info != null)
					return new DeviceInfo(info);
				return null;
			}
		}

		public void SelectDevice(DeviceInfo device)
		{
			IVideoDeviceInfo info = null;
			// A null device passes null through to the category.
			if (device != null)
				info = device.device;
			myDeviceCategory.SelectDevice(info);
		}

		public bool IsLoaded
		{
			get { return myDeviceCategory.IsLoaded(); }
		}
		public void Unload()
		{
			myDeviceCategory.Unload();
		}

		public void Lock()
		{
			myDeviceCategory.Lock();
		}

		public void Unlock()
		{
			myDeviceCategory.Unlock();
		}

		public bool HoldingModifyLock
		{
			get { return 0 < myModifyLockCount; }
		}

		public void LockModify()
		{
			// Counted: only the first LockModify takes the underlying lock and only the matching
			// last UnlockModify releases it. After Lock, Lock, Unlock the lock is still held.
			// Extra unlocks at zero are ignored.
			if (myModifyLockCount == 0)
				myDeviceCategory.LockModify();
			++myModifyLockCount;
		}

		public void UnlockModify()
		{
			if (myModifyLockCount == 0)
				return;
			--myModifyLockCount;
			if (myModifyLockCount == 0)
				myDeviceCategory.UnlockModify();
		}

		public bool CanModify
		{
			get
			{
				return myDeviceCategory.CanModify();
			}
		}

		/// <summary>
		/// Convenience class for using "using" to wrap Lock/Unlock pairs.
		/// </summary>
		public class ModLocker : IDisposable
		{
			private VideoDeviceCategory myTarget;

			public ModLocker(VideoDeviceCategory c)
			{
				myTarget = c;
				if (myTarget != null)
					myTarget.LockModify();
			}

			// Implement IDisposable.
			public void Dispose()
			{
				if (myTarget != null)
				{
					myTarget.UnlockModify();
					// Clearing the target makes a second Dispose do nothing.
					myTarget = null;
				}
			}
		}
		/// <summary>
		/// Accessor for the ModLocker class
		/// </summary>
		public ModLocker ModifyLocker
		{
			// Each get takes a modify lock, so the result must be disposed, for example with
			// "using".
			get { return new ModLocker(this); }
		}

		public void Disable()
		{
			myDeviceCategory.Disable();
		}

		public void Enable()
		{
			myDeviceCategory.Enable();
		}

		public bool IsDisabled
		{
			get { return myDeviceCategory.IsDisabled(); }
		}

		public void CancelNotifications(Control control)
		{
			eventInvoker.CancelInvocations(control);
		}

		#region IVideoDeviceNotify Members

		public delegate void DeviceUpdateDelegate(DeviceInfoEventArgs args);
		protected uint myModifyLockCount = 0;
		protected AsyncInvocation eventInvoker = new AsyncInvocation();

		public virtual void DeviceMessage(IMessage msg)
		{
			try
			{
				// Event arguments are built on the notifying thread; handlers run through
				// eventInvoker. Unknown message types are ignored.
				switch ((DeviceMessageType)(msg.What()))
				{
				case DeviceMessageType.DeviceAvailable:
					eventInvoker.InvokeEvent(DeviceAvailableEvent, this, new DeviceInfoEventArgs(msg));
					break;
				case DeviceMessageType.DeviceUnavailable:
					eventInvoker.InvokeEvent(DeviceUnavailableEvent, this, new DeviceInfoEventArgs(msg));
					break;
				case DeviceMessageType.SubDeviceListChanged:
					eventInvoker.InvokeEvent(SubDeviceListChangedEvent, this, new DeviceInfoEventArgs(msg));
					break;
				case DeviceMessageType.DeckModeChanged:
					eventInvoker.InvokeEvent(DeckModeChangedEvent, this, new DeckModeEventArgs(msg));
					break;
				default:
					break;
				}
			}
			catch (Exception e)
			{
			}
		}

		public event DeviceInfoEventHandler DeviceAvailableEvent;

		public event DeviceInfoEventHandler DeviceUnavailableEvent;

		public event DeckModeEventHandler DeckModeChangedEvent;

		public event DeviceInfoEventHandler SubDeviceListChangedEvent;
		#endregion

		public ISMPTETimecode CreateTimecode(ISMPTETimecode tc)
		{
			ISMPTETimecode theTC = null;
			// A null timecode, or a null or empty string in the next overload, returns null
			// without calling the factory.
			if (tc != null)
				myCreateSMPTETimecode.CreateReadOnlyFromTimecode(tc, out theTC);
			return theTC;
		}

		public ISMPTETimecode CreateTimecode(SMPTEType type, String szTC)
		{
			ISMPTETimecode theTC = null;
			if (szTC != null && szTC.Length > 0)
				myCreateSMPTETimecode.CreateReadOnlyFromTimecodeString(type, szTC, out theTC);
			return theTC;
		}

		public ISMPTETimecode CreateTimecode(SMPTEType type, Int64 time)
		{
			ISMPTETimecode tc = null;
			myCreateSMPTETimecode.CreateReadOnlyFromTime(type, time, out tc);
			return tc;
		}

		public IEditSMPTETimecode CreateEditTimecode()
		{
			IEditSMPTETimecode tc = null;
			myCreateSMPTETimecode.CreateEdit(out tc);
			return tc;
		}

		public IEditSMPTETimecode CreateEditTimecode(ISMPTETimecode tc)
		{
			IEditSMPTETimecode theTC = null;
			if (tc != null)
				myCreateSMPTETimecode.CreateEditFromTimecode(tc, out theTC);
			return theTC;
		}

		public IEditSMPTETimecode CreateEditTimecode(SMPTEType type, String szTC)
		{
			IEditSMPTETimecode theTC = null;
			// Unlike the read-only overload, a null or empty string is passed straight to the
			// factory.
			myCreateSMPTETimecode.CreateEditFromTimecodeString(type, szTC, out theTC);
			return theTC;
		}

		public int GetCurrentTimecode(IDeckControl deckControl, IEditSMPTETimecode tc)
		{
			// Returns -1 for a null deck or timecode, otherwise whatever the deck returns.
			if (deckControl == null)
				return -1;

			if (tc == null)
				return -1;

			return deckControl.GetTimecode(tc);
		}
	}

	/// <summary>
	/// Class to control a video device's print service.
	/// </summary>
	public class PrintController : VideoDeviceCategory
	{
		public PrintController(IVideoDeviceController controller)
			: base(controller)
		{
			// The base constructor has already fetched the callback. The print controller must be
			// obtained before it is registered as the category.
			controller.GetPrintController(out myPrintController);
			InitDeviceCategory((IVideoDeviceCategory)myPrintController);
		}

		/// <summary>
		/// Prepare the device for printing with the current print mode.
		/// </summary>
		/// <param name="videoFormat">Specify video format (or null).</param>
		/// <param name="audioFormat">Specify audio format (or null).</param>
		public void Load(out IVideoInfo videoFormat, out IAudioInfo audioFormat)
		{
			myPrintController.Load(out videoFormat, out audioFormat);
		}

		/// <summary>
		/// Prepare the device for printing with the current print mode.
		/// </summary>
		public void Load()
		{
			IVideoInfo videoFormat;
			IAudioInfo audioFormat;
			// The formats reported by the device are discarded.
			Load(out videoFormat, out audioFormat);
		}

		/// <summary>
		/// Get the print capabilities of the device.
		/// </summary>
		/// <remarks>
		/// This method (like the others in this class) requires that
		/// you call IVideoDeviceController::SelectDevice(...) before
		/// you call this method to specify which device you want to print
		/// with, otherwise you will receive an application exception.
		/// </remarks>
		public PrintModeFlags PrintCapabilities
		{
			get
			{
				PrintModeFlags caps = PrintModeFlags.None;
				myPrintController.GetPrintCapabilities(PrintModeFlags.All, out caps);
				return caps;
			}
		}

		protected IPrintController myPrintController;
	}

	/// <summary>
	/// This sorted list of display modes is used by the .NET based video window for showing output video.
	/// </summary>
	public class SortedDisplayModeList : ISortedDisplayModeList
	{
		protected class DisplayModeInfo : IComparable<DisplayModeInfo>
		{
			// Public properties
			public readonly UInt32 Width;
			public readonly UInt32 Height;
			public readonly UInt32 RefreshRate;
			public readonly UInt32 ModeIndex;

			// Constructor
			public DisplayModeInfo(UInt32 w, UInt32 h, UInt32 r, UInt32 i)
			{
				Width = w;
				Height = h;
				RefreshRate = r;
				ModeIndex = i;
			}

			public Int32 CompareTo(DisplayModeInfo other)
			{
				// Orders by pixel area, then refresh rate; the shape is ignored. 1280x720 (921600)
				// sorts before 1024x1024 (1048576).
				UInt32 areaA = Width * Height;
				UInt32 areaB = other.Width * other.Height;
				if (areaA < areaB)
					return -1;
				else if (areaA > areaB)
					return 1;

				if (RefreshRate < other.RefreshRate)
					return -1;
				else if (RefreshRate > other.RefreshRate)
					return 1;

				return 0;
			}
		}

		/// <summary>
		/// Add display modes here. Can be called any number of times prior to QueryInterface.
		/// </summary>
		/// <param name="width">Horizontal resolution.</param>
		/// <param name="height">Vertical resolution.</param>
		/// <param name="refresh">Refresh rate.</param>
		/// <param name="modeIndex">Index of the mode in the IDirect3D9::GetModeInfo API.</param>
		public void AddDisplayMode(UInt32 width, UInt32 height, UInt32 refresh, UInt32 modeIndex)
		{
			DisplayModeInfo mode = new DisplayModeInfo(width, height, refresh, modeIndex);
			// SortedList.Add throws ArgumentException for a key that compares equal, so two modes
			// with the same area and refresh rate cannot both be added.
			InnerList.Add(mode, mode);
		}

		/// <summary>
		/// Find the best fit display mode.
		/// </summary>
		/// <param name="width">Horizontal resolution.</param>
		/// <param name="height">Horizontal resolution.</param>
		/// <param name="refresh">Refresh rate.</param>
		/// <param name="modeIndex">Index of the mode in the IDirect3D9::GetModeInfo API.</param>
		public void FindBestFit(UInt32 width, UInt32 height, UInt32 refresh, out UInt32 modeIndex)
		{
			if (InnerList.Count == 0)
			{
				// An empty list throws ApplicationException.
				throw new ApplicationException();
			}

			DisplayModeInfo search = new DisplayModeInfo(width, height, refresh, 0);
			// Takes the first mode, in ascending order, that meets every requested value. For a
			// request of 1280x720@60 with 1024x768@60, 1280x720@50, 1280x720@60 and 1920x1080@60,
			// the first fails on width and the second on refresh, so 1280x720@60 is chosen.
			foreach (DisplayModeInfo mode in InnerList.Values)
			{
				if (search.Width <= mode.Width && search.Height <= mode.Height && search.RefreshRate <= mode.RefreshRate)
				{
					modeIndex = mode.ModeIndex;
					return;
				}
			}
			// When nothing fits, the mode with the largest area and highest refresh is used.
			modeIndex = InnerList.Values[InnerList.Count - 1].ModeIndex;
		}

		protected SortedList<DisplayModeInfo, DisplayModeInfo> InnerList = new SortedList<DisplayModeInfo, DisplayModeInfo>();
	}

	/// <summary>
	/// The managed proxy for a Property Page object.
	/// </summary>
	public class ManagedPropertyPage : UserControl, IPropertyPage
	{
		protected IPropertyPageSite PageSite = null;
		protected bool IsDirty = false;
		private IntPtr myParentHwnd = IntPtr.Zero;
		public ManagedPropertyPage()
		{
			this.Size = DefaultPageSize;
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// The handle is created as a child of the site's window. Activate stores it before
				// CreateControl because CreateParams is read during handle creation.
				if (IntPtr.Zero != myParentHwnd)
					cp.Parent = myParentHwnd;
				return cp;
			}
		}

		public virtual void SetPageSite(IPropertyPageSite pSite)
		{
			// The old site is released only when it is cleared with null; a managed site (such as
			// the device selector) is no COM object and has nothing to release.
			if (PageSite != null && pSite == null && Marshal.IsComObject(PageSite))
				Marshal.ReleaseComObject(PageSite);
			PageSite = pSite;
		}
		public virtual void Activate(IntPtr hwndParent, ref RECT rect, Boolean modal)
		{
			myParentHwnd = hwndParent;
			Move(ref rect);
			CreateControl();
			Show();
		}
		public virtual void Deactivate()
		{
			if (IsHandleCreated)
			{
				try
				{
					DestroyHandle();
				}
				catch (Exception e)
				{
				}
				// Cleared so that the next Activate creates the handle under the parent it is
				// given.
				myParentHwnd = IntPtr.Zero;
			}
		}
		public virtual void GetPageInfo(IntPtr pPageInfo)
		{
			PROPPAGEINFO pinfo = new PROPPAGEINFO();
			// The existing structure is read first so that fields not set below keep their values.
			Marshal.PtrToStructure(pPageInfo, pinfo);
			pinfo.pszTitle = PageTitle;
			pinfo.size = PageSize;
			pinfo.pszDocString = DocString;
			pinfo.pszHelpFile = HelpFile;
			pinfo.dwHelpContext = HelpContext;
			Marshal.StructureToPtr(pinfo, pPageInfo, false);
		}
		public virtual void SetObjects(UInt32 cObjects, IntPtr[] objects)
		{
			if (0 == cObjects)
			{
				SetObject(null);
				return;
			}
			// More than one object is ignored.
			if (1 == cObjects)
			{
				object obj = Marshal.GetObjectForIUnknown(objects[0]);
				SetObject(obj);
			}
		}
		public virtual void Show(UInt32 nCmdShow)
		{
		}
		public virtual void Move(ref RECT rect)
		{
			Bounds = rect.Rectangle;
		}
		public virtual Int32 IsPageDirty()
		{
			// S_OK means dirty and S_FALSE means clean.
			if (IsDirty)
				return WinError.S_OK;
			return WinError.S_FALSE;
		}
		public virtual void Apply()
		{
			// Overrides should call this to clear the dirty flag.
			IsDirty = false;
		}
		public virtual void Help(String helpDir)
		{
		}
		public virtual void TranslateAccelerator(IntPtr msg)
		{
		}
		public virtual void SetObject(Object obj)
		{
		}

		#region Protected Methods
		protected virtual string PageTitle
		{
			get { return "Managed Property Page"; }
		}
		protected virtual SIZE PageSize
		{
			get { return new SIZE(Size); }
		}
		protected virtual string DocString
		{
			get { return null; }
		}
		protected virtual string HelpFile
		{
			get { return null; }
		}
		protected virtual uint HelpContext
		{
			get { return 0; }
		}
		protected virtual void OnPageDirty()
		{
			// The site is told only on the change from clean to dirty, and not at all while
			// myIgnorePageDirty reports Locked.
			if (myIgnorePageDirty.Locked)
				return;
			if (IsDirty)
				return;
			IsDirty = true;
			if (PageSite != null)
				PageSite.OnStatusChange(PROPPAGESTATUS.DIRTY);
		}

		protected static System.Drawing.Size DefaultPageSize = new System.Drawing.Size(380, 180);
		protected HandlerLock myIgnorePageDirty = new HandlerLock();
		#endregion
	}
}

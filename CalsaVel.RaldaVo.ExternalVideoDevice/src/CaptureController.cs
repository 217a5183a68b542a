/*
 * Wraps a device's capture interface: the constructor fetches it from the device controller and
 * registers it as this category, and the other members pass calls straight through. DeviceMessage
 * turns each capture notification into the matching typed event through eventInvoker, building the
 * event arguments from the message itself. It hands any other message type to the base category.
 */
using System;

namespace CalsaVel.RaldaVo.ExternalVideoDevice
{
	/// <summary>
	/// Each handler receives arguments that DeviceMessage builds from the raw device message.
	/// </summary>
	public delegate void DeviceInfoEventHandler(object sender, DeviceInfoEventArgs args);
	public delegate void DeckModeEventHandler(object sender, DeckModeEventArgs args);
	public delegate void CaptureFormatChangedEventHandler(object sender, CaptureFormatChangedEventArgs args);
	public delegate void VideoInfoEventHandler(object sender, VideoInfoEventArgs args);
	public delegate void CaptureFileEventHandler(object sender, CaptureFileEventArgs args);
	public delegate void CaptureClipEventHandler(object sender, CaptureClipEventArgs args);
	public delegate void FrameCountEventHandler(object sender, FrameCountEventArgs args);
	public delegate void CaptureErrorEventHandler(object sender, CaptureErrorEventArgs args);
	public delegate void TimecodeChangedEventHandler(object sender, TimecodeChangedEventArgs args);

	/// <summary>
	/// Class to control a video device's capture service, beside PrintController. Capture
	/// progress arrives from the device as notification messages and is raised as events
	/// through the same invoker as the device events.
	/// </summary>
	public class CaptureController : VideoDeviceCategory
	{
		public CaptureController(IVideoDeviceController controller)
			: base(controller)
		{
			// The capture interface is obtained before InitDeviceCategory, which receives the same
			// object cast to its category interface.
			controller.GetCaptureController(out myCaptureController);
			InitDeviceCategory((IVideoDeviceCategory)myCaptureController);
		}

		/// <summary>
		/// Prepare the selected device for capture.
		/// </summary>
		public void Load()
		{
			myCaptureController.Load();
		}

		public bool IsCapturing
		{
			get { return myCaptureController.IsCapturing(); }
		}

		/// <summary>
		/// The extension (with the dot) of the files the current capture settings write.
		/// </summary>
		public string CaptureFileExtension
		{
			get
			{
				string ext = null;
				// The extension comes back through an out parameter and is returned as the
				// interface left it.
				myCaptureController.GetCaptureFileExtension(out ext);
				return ext;
			}
		}

		/// <summary>
		/// Each message set is applied on top of the earlier ones.
		/// </summary>
		public IMessage CaptureHandlerPrefs
		{
			// Write-only: this class offers no way to read the combined preferences back.
			set { myCaptureController.SetCaptureHandlerPrefs(value); }
		}

		public bool SimulateDeviceAspectRatio
		{
			get { return myCaptureController.GetSimulateDeviceAspectRatio(); }
			set { myCaptureController.SetSimulateDeviceAspectRatio(value); }
		}

		/// <summary>
		/// tcIn and tcOut are passed on unchanged, along with the naming, note and rating strings;
		/// this wrapper checks nothing itself.
		/// </summary>
		public void StartCapture(string dir, string tempName, string tapeName, string note, string rating, ISMPTETimecode tcIn, ISMPTETimecode tcOut)
		{
			myCaptureController.StartCapture(dir, tempName, tapeName, note, rating, tcIn, tcOut);
		}

		public void StopCapture(StopCaptureFlags flags)
		{
			myCaptureController.StopCapture(flags);
		}

		public void CompactBufferPools()
		{
			myCaptureController.CompactBufferPools();
		}

		public override void DeviceMessage(IMessage msg)
		{
			try
			{
				// The code from What() is cast to DeviceMessageType to pick the event. For
				// example, a CaptureFileEnded code raises CaptureFileEndedEvent with
				// CaptureFileEventArgs.
				switch ((DeviceMessageType)(msg.What()))
				{
				case DeviceMessageType.CaptureFormatChanged:
					eventInvoker.InvokeEvent(CaptureFormatChangedEvent, this, new CaptureFormatChangedEventArgs(msg));
					break;
				case DeviceMessageType.PreviewFormatChanged:
					eventInvoker.InvokeEvent(PreviewFormatChangedEvent, this, new VideoInfoEventArgs(msg));
					break;
				case DeviceMessageType.CaptureFileBeginning:
					eventInvoker.InvokeEvent(CaptureFileBeginningEvent, this, new CaptureFileEventArgs(msg));
					break;
				case DeviceMessageType.CaptureFileEnded:
					eventInvoker.InvokeEvent(CaptureFileEndedEvent, this, new CaptureFileEventArgs(msg));
					break;
				case DeviceMessageType.CaptureClipBeginning:
					eventInvoker.InvokeEvent(CaptureClipBeginningEvent, this, new CaptureClipEventArgs(msg));
					break;
				case DeviceMessageType.CaptureClipEnded:
					eventInvoker.InvokeEvent(CaptureClipEndedEvent, this, new CaptureClipEventArgs(msg));
					break;
				case DeviceMessageType.CaptureFrameDropped:
					eventInvoker.InvokeEvent(CaptureFrameDropped, this, new FrameCountEventArgs(msg));
					break;
				case DeviceMessageType.CaptureFailed:
					eventInvoker.InvokeEvent(CaptureFailed, this, new CaptureErrorEventArgs(msg));
					break;
				case DeviceMessageType.TimecodeChanged:
					eventInvoker.InvokeEvent(TimecodeChanged, this, new TimecodeChangedEventArgs(msg));
					break;
				default:
					// Codes not listed above go to VideoDeviceCategory's own handling.
					base.DeviceMessage(msg);
					break;
				}
			}
			catch (Exception)
			{
			}
		}

		public event CaptureFormatChangedEventHandler CaptureFormatChangedEvent;
		public event VideoInfoEventHandler PreviewFormatChangedEvent;
		public event CaptureFileEventHandler CaptureFileBeginningEvent;
		public event CaptureFileEventHandler CaptureFileEndedEvent;
		public event CaptureClipEventHandler CaptureClipBeginningEvent;
		public event CaptureClipEventHandler CaptureClipEndedEvent;
		public event FrameCountEventHandler CaptureFrameDropped;
		public event CaptureErrorEventHandler CaptureFailed;
		public event TimecodeChangedEventHandler TimecodeChanged;

		/// <summary>
		/// Set once in the constructor and used by every pass-through member.
		/// </summary>
		protected ICaptureController myCaptureController;
	}
}

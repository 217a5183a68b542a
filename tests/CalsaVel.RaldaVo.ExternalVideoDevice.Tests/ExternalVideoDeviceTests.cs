/*
 * Tests the capture and print controllers against the deck the test host provides: listing and
 * selecting devices, a full capture of a playing tape with its event order, timecode event
 * arguments, modify-lock counting, display mode fitting and display identification windows. The
 * capture test listens through Recipient, a control that logs each controller event by name and
 * keeps the clip's in and out points and the file name; the test pumps the message loop with
 * PumpUntil until the awaited event arrives or ten seconds pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using Devices;
using Xunit;
using Message = CalsaVel.RaldaVo.Message;

namespace ExternalVideoDevice.Tests
{
	/// <summary>
	/// Receives the controller's events the way the capture panel does: as a control.
	/// </summary>
	class Recipient : Control
	{
		public readonly List<string> Events = new List<string>();
		public ISMPTETimecode ClipIn, ClipOut;
		public string FileName;
		public DeckMode LastMode = DeckMode.Unknown;

		/// <summary>
		/// A control needs a window handle before calls can be marshalled to it with Invoke or
		/// BeginInvoke, so one is made at construction.
		/// </summary>
		public Recipient() { CreateHandle(); }

		public void Attach(CaptureController c)
		{
			c.DeckModeChangedEvent += (s, a) => { LastMode = a.DeckMode; Events.Add("mode"); };
			c.CaptureFormatChangedEvent += OnFormat;
			c.CaptureFileBeginningEvent += (s, a) => Events.Add("file-begin");
			c.CaptureClipBeginningEvent += (s, a) => Events.Add("clip-begin");
			c.CaptureClipEndedEvent += OnClipEnded;
			c.CaptureFileEndedEvent += (s, a) => { FileName = a.FileName; Events.Add("file-end"); };
			c.TimecodeChanged += (s, a) => Events.Add("tc");
			c.CaptureFrameDropped += (s, a) => Events.Add("dropped");
		}

		public List<CaptureStreamFormatInfo> Formats;
		void OnFormat(object sender, CaptureFormatChangedEventArgs args) { Formats = args.StreamFormats; }
		void OnClipEnded(object sender, CaptureClipEventArgs args) { ClipIn = args.TCIn; ClipOut = args.TCOut; Events.Add("clip-end"); }

		public void PumpUntil(Func<bool> done)
		{
			Stopwatch sw = Stopwatch.StartNew();
			// A timeout ends the wait silently; the assertions that follow then fail instead.
			while (!done() && sw.ElapsedMilliseconds < 10000)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
		}
	}

	public class ExternalVideoDeviceTests
	{
		[Fact]
		public void ListsAndSelectsTheHostsDevices()
		{
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			using (CaptureController controller = new CaptureController(layer))
			{
				DeviceInfo deck = (DeviceInfo)Assert.Single(controller.Devices);
				Assert.Equal("Stand-in DV deck", deck.ToString());
				Assert.True(deck.SupportsCapture);
				Assert.False(controller.HasSelectedDevice);

				// Selects through FindDeviceByID to check that the lookup returns the listed
				// device; an unknown GUID gives null.
				controller.SelectDevice(controller.FindDeviceByID(deck.DeviceID));
				Assert.Equal(deck, controller.SelectedDevice);
				Assert.Null(controller.FindDeviceByID(Guid.NewGuid()));
				Assert.Equal(0UL, deck.SubDeviceID);
			}
		}

		[Fact]
		public void CapturesThePlayingTapeAndRaisesTheCaptureEvents()
		{
			string dir = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			DeviceHost host = new DeviceHost();
			using (VideoDeviceLayer layer = new VideoDeviceLayer(host))
			using (CaptureController controller = new CaptureController(layer))
			using (Recipient recipient = new Recipient())
			{
				recipient.Attach(controller);
				controller.SelectDevice((DeviceInfo)controller.Devices[0]);
				controller.Load();
				// The capture format arrives through an event after Load, so the loop waits for
				// it; entry 0 is video and entry 1 audio.
				recipient.PumpUntil(() => recipient.Formats != null);
				Assert.True(recipient.Formats[0].IsVideo);
				Assert.True(recipient.Formats[1].IsAudio);

				Message encoding = new Message(0x4650485F);
				encoding.AddUInt32("format-code", 0x5354324D);
				controller.CaptureHandlerPrefs = encoding;
				Message buffers = new Message(0x4650485F);
				buffers.AddBool("EnableSceneDetection", false);
				controller.CaptureHandlerPrefs = buffers;
				// The extension is read after a second message that carries no format code, so
				// .m2t shows that the first message's format code still holds.
				Assert.Equal(".m2t", controller.CaptureFileExtension);

				IDeckControl deck = ((DeviceInfo)controller.Devices[0]).DeckControl;
				deck.Play();
				recipient.PumpUntil(() => recipient.LastMode == DeckMode.Play);
				IEditSMPTETimecode now = controller.CreateEditTimecode();
				// A result of 0 means success, and now then holds the deck's current position.
				Assert.Equal(0, controller.GetCurrentTimecode(deck, now));
				now.AddFrames(10);
				// The out point is 10 frames after the current position, so the capture stops by
				// itself there.
				controller.StartCapture(dir, "Capture", "Tape 1", "", "", null, controller.CreateTimecode((ISMPTETimecode)now));
				Assert.True(controller.IsCapturing);

				recipient.PumpUntil(() => recipient.Events.Contains("file-end"));
				Assert.False(controller.IsCapturing);
				Assert.Equal(Path.Combine(dir, "Capture.m2t"), recipient.FileName);
				// In and out are both counted: in 100 and out 110 would be 11 frames.
				long frames = recipient.ClipOut.ConvertToFrameCount() - recipient.ClipIn.ConvertToFrameCount() + 1;
				Assert.True(frames > 1);
				Assert.DoesNotContain("dropped", recipient.Events);
				Assert.Equal(now.ConvertToFrameCount(), recipient.ClipOut.ConvertToFrameCount());
				// The file holds 4 bytes per pixel for every captured frame, so its size is frames
				// times width times height times 4.
				Assert.Equal(frames * DeckDevice.FrameWidth * DeckDevice.FrameHeight * 4, new FileInfo(recipient.FileName).Length);
				// The file begins before the clip ends.
				Assert.True(recipient.Events.IndexOf("file-begin") < recipient.Events.IndexOf("clip-end"));
				Assert.Contains("tc", recipient.Events);
			}
			Directory.Delete(dir, true);
		}

		[Fact]
		public void TimecodeEventRebuildsTheDecksTimecode()
		{
			DeviceHost host = new DeviceHost();
			ISMPTETimecode tc;
			host.CreateReadOnlyFromTimecodeString(SMPTEType.DROP, "01:02:03;04", out tc);
			Message msg = new Message((uint)DeviceMessageType.TimecodeChanged);
			msg.AddObject("tc", tc);
			IEditSMPTETimecode edit;
			host.CreateEdit(out edit);
			// GetTimecode copies the message's tc object into the editable timecode, keeping its
			// drop-frame form.
			new TimecodeChangedEventArgs(msg).GetTimecode(edit);
			string text;
			edit.CreateTimecodeString(out text);
			Assert.Equal("01:02:03;04", text);
			// A message without a tc entry is rejected when the arguments are built.
			Assert.Throws<ArgumentException>(() => new TimecodeChangedEventArgs(new Message(0)));
		}

		[Fact]
		public void PrintControllerLoadsTheSelectedDevice()
		{
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			using (PrintController print = new PrintController(layer))
			{
				// Capabilities can't be read until a device is selected.
				Assert.Throws<InvalidOperationException>(() => print.PrintCapabilities);
				print.SelectDevice((DeviceInfo)print.Devices[0]);
				Assert.Equal(PrintModeFlags.All, print.PrintCapabilities);
				print.Load();
				Assert.True(print.IsLoaded);
			}
		}

		[Fact]
		public void ModifyLocksAreCounted()
		{
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			using (PrintController print = new PrintController(layer))
			{
				VideoDeviceCategory.ModLocker outer = print.ModifyLocker;
				print.LockModify();
				print.UnlockModify();
				// The locker taken from ModifyLocker still holds after a matched lock and unlock,
				// so the category stays locked.
				Assert.True(print.HoldingModifyLock);
				Assert.False(print.CanModify);
				outer.Dispose();
				// A second Dispose of the same locker doesn't throw.
				outer.Dispose();
				print.UnlockModify();
				// After the locker is released and one more unlock is made, nothing holds the lock
				// and modifying is allowed again.
				Assert.False(print.HoldingModifyLock);
				Assert.True(print.CanModify);
			}
		}

		[Fact]
		public void BestFitDisplayModeIsTheSmallestThatFits()
		{
			SortedDisplayModeList modes = new SortedDisplayModeList();
			// A lookup in an empty list throws.
			Assert.Throws<ApplicationException>(() => { uint i; modes.FindBestFit(1, 1, 1, out i); });
			modes.AddDisplayMode(1920, 1080, 60, 4);
			modes.AddDisplayMode(1280, 720, 60, 3);
			modes.AddDisplayMode(1024, 768, 60, 1);
			// Each mode carries the index that FindBestFit reports back.
			modes.AddDisplayMode(1280, 720, 50, 2);
			// A mode taller than it is wide is refused.
			Assert.Throws<ArgumentException>(() => modes.AddDisplayMode(720, 1280, 60, 5));
			uint index;
			modes.FindBestFit(1280, 720, 60, out index);
			// 1280 x 720 at 60 matches index 3 exactly, ahead of the larger 1080 mode and the 50
			// Hz 720 mode; 1024 x 768 is too narrow.
			Assert.Equal(3u, index);
			modes.FindBestFit(4096, 2160, 60, out index);
			// No mode reaches 4096 x 2160, so the largest, 1920 x 1080 at index 4, is returned.
			Assert.Equal(4u, index);
		}

		[Fact]
		public void IdentifiesEachListedScreen()
		{
			DisplayIdentifier identifier = new DisplayIdentifier();
			// Splitting at NUL keeps only the part of the device name before the first NUL
			// character.
			identifier.SetAdapterInfo(Screen.PrimaryScreen.DeviceName.Split('\0')[0], 1, true);
			Form app = new Form();
			app.Show();
			int before = Application.OpenForms.Count;
			identifier.ShowDisplayIDWindows(app.Handle);
			// One window opens for the one adapter given, titled with its number and covering that
			// screen's bounds.
			Assert.Equal(before + 1, Application.OpenForms.Count);
			Form window = Application.OpenForms[Application.OpenForms.Count - 1];
			Assert.Equal("1", window.Text);
			Assert.Equal(Screen.PrimaryScreen.Bounds, window.Bounds);
			identifier.HideDisplayIDWindows();
			// Hiding closes the window again.
			Assert.Equal(before, Application.OpenForms.Count);
			app.Close();
		}
	}
}

/*
 * Loads the stereoscopic monitor module into a device layer and checks how the host sees it: as a
 * preview-only device with embedded shaders, with a COM property page that edits its settings, and
 * as a preview output that writes each frame it shows to a PPM picture in the temp folder.
 * LoadMonitor is the common entry and expects the module to yield exactly one device. The picture
 * checks depend on the deck's frame size and contents, reading the file back after a frame is
 * jogged or pushed. The last test goes through the capture host's preferences dialog, driving it
 * from a timer because the dialog blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CalsaVel.Monitor3D;
using CalsaVel.RaldaVo;
using Devices;
using Xunit;

namespace Monitor3D.Tests
{
	/// <summary>
	/// Minimal property page site: counts DIRTY notifications so a test can tell how often the page
	/// reported a change, and answers the other calls with fixed results.
	/// </summary>
	class PageSite : IPropertyPageSite
	{
		public int DirtyCount;
		public int OnStatusChange(PROPPAGESTATUS status) { if (status == PROPPAGESTATUS.DIRTY) ++DirtyCount; return 0; }
		public int GetLocaleID(out IntPtr lcid) { lcid = new IntPtr(1033); return 0; }
		/// <summary>
		/// Reports that there is no page container.
		/// </summary>
		public int GetPageContainer(out object unknown) { unknown = null; return -1; }
		public int TranslateAccelerator(IntPtr msg) { return 0; }
	}

	public class Monitor3DTests
	{
		private static CalsaVel.Monitor3D.Monitor3D LoadMonitor(VideoDeviceLayer layer)
		{
			List<IVideoDevice> devices = layer.LoadModule(new DeviceModule());
			// Assert.Single fails the test unless the module produced exactly one device.
			return (CalsaVel.Monitor3D.Monitor3D)Assert.Single(devices);
		}

		[Fact]
		public void ModulePublishesTheMonitorToTheHost()
		{
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			{
				LoadMonitor(layer);
				IVideoDeviceInfo info = layer.Devices.Last();
				string description;
				info.GetDeviceDescription(out description);
				Assert.Equal("Stereoscopic 3D Monitor", description);
				Assert.True(info.SupportsPreview());
				// a preview output only: the host's print and capture lists leave it out
				IEnumVideoDeviceInfo print, capture;
				layer.Print.EnumDevices(out print);
				layer.Capture.EnumDevices(out capture);
				Assert.DoesNotContain(info, (DeviceList)print);
				Assert.DoesNotContain(info, (DeviceList)capture);
				// LRZ falls back to the key itself when no string resource has that name.
				Assert.Equal("NoSuchKey", DeviceModule.LRZ("NoSuchKey"));
				// Each stereo layout needs its vertex and fragment shader embedded, named by the
				// module namespace, the shader name and the stage.
				string[] names = typeof(DeviceModule).Assembly.GetManifestResourceNames();
				foreach (string shader in new[] { "LineAlternate", "Checkerboard", "Deinterlace", "AdjustLevels" })
				{
					Assert.Contains("CalsaVel.Monitor3D." + shader + "VertexShader.glsl", names);
					Assert.Contains("CalsaVel.Monitor3D." + shader + "FragmentShader.glsl", names);
				}
			}
		}

		[Fact]
		public void SettingsPageShowsTheDisplaysAndAppliesItsChanges()
		{
			DeviceHost host = new DeviceHost();
			using (VideoDeviceLayer layer = new VideoDeviceLayer(host))
			using (Form app = new Form())
			{
				// The page is activated inside app's window handle below, so the form is set as
				// the host window and shown first.
				host.AppWindow = app;
				app.Show();
				LoadMonitor(layer);
				IVideoDeviceInfo info = layer.Devices.Last();
				ObjectList pages = new ObjectList();
				info.GetPropPages(DeviceMode.Preview, pages);
				IPropertyPage page = (IPropertyPage)Assert.Single(pages);
				ISettings settings;
				info.GetProps(DeviceModeFlags.Preview, out settings);
				((Monitor3DSettings)settings).LatencyBias = 3;

				// The bias was set to 3 before the page is given the settings, so the spinner
				// showing 3 proves the page reads its values from the object passed to SetObjects.
				PageSite site = new PageSite();
				page.SetPageSite(site);
				// SetObjects takes raw COM pointers, so the settings object is passed as an
				// ISettings interface pointer.
				IntPtr unknown = Marshal.GetComInterfaceForObject(settings, typeof(ISettings));
				page.SetObjects(1, new[] { unknown });
				RECT rect = new RECT();
				rect.Rectangle = app.ClientRectangle;
				page.Activate(app.Handle, ref rect, false);
				// Lets the activated page finish creating its controls before they are searched.
				Application.DoEvents();

				Control control = (Control)page;
				ComboBox displays = Find<ComboBox>(control).Single();
				Assert.True(Screen.AllScreens.Length == displays.Items.Count, "display items " + displays.Items.Count);
				Rectangle bounds = Screen.AllScreens[0].Bounds;
				// The first item is built from the first screen's bounds, so a 1920 x 1080 screen
				// gives 1. 1920 x 1080 (0).
				Assert.Equal(String.Format("1. {0} x {1} (0)", bounds.Width, bounds.Height), displays.Items[0].ToString());
				Assert.NotNull(displays.SelectedItem);
				NumericUpDown bias = Find<NumericUpDown>(control).Single();
				Assert.Equal(3m, bias.Value);
				// S_FALSE means not dirty: loading the values into the controls doesn't count as a
				// change.
				Assert.Equal(WinError.S_FALSE, page.IsPageDirty());

				CheckBox scaleToFit = Find<CheckBox>(control).First();
				Assert.True(scaleToFit.Checked);
				scaleToFit.Checked = false;
				bias.Value = 5;
				bias.Value = 6;
				// Three edits produce one DIRTY notice: the site hears of the page going dirty
				// once, not once per edit.
				Assert.Equal(1, site.DirtyCount);
				Assert.Equal(WinError.S_OK, page.IsPageDirty());

				// Apply copies the controls into the settings object and clears the dirty state;
				// the display is saved by its device name, here the first screen's.
				page.Apply();
				Assert.Equal(WinError.S_FALSE, page.IsPageDirty());
				Assert.False(((Monitor3DSettings)settings).ScaleToFit);
				Assert.Equal(6u, ((Monitor3DSettings)settings).LatencyBias);
				Assert.Equal(Screen.AllScreens[0].DeviceName, ((Monitor3DSettings)settings).DisplayID);
				// Storing through the device info and reading back shows the device keeps the
				// applied values.
				info.SetProps(DeviceModeFlags.Preview, settings);
				ISettings stored;
				info.GetProps(DeviceModeFlags.Preview, out stored);
				Assert.False(((Monitor3DSettings)stored).ScaleToFit);

				// Tear-down releases the page's window, its settings pointer and its site, in that
				// order.
				page.Deactivate();
				page.SetObjects(0, null);
				page.SetPageSite(null);
			}
		}

		/// <summary>
		/// Depth-first search of a control tree: each child is yielded before its own descendants,
		/// and the parent itself is never yielded.
		/// </summary>
		private static IEnumerable<T> Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					yield return (T)c;
				foreach (T t in Find<T>(c))
					yield return t;
			}
		}

		[Fact]
		public void PreviewShowsTheDecksFramesOnTheDisplayInTheChosenStereoLayout()
		{
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			{
				CalsaVel.Monitor3D.Monitor3D monitor = LoadMonitor(layer);
				long bias; uint preroll;
				monitor.GetLatencyStats(out bias, out preroll);
				// A freshly loaded monitor starts with no latency bias.
				Assert.Equal(0L, bias);
				// A stereo layout is taken only once the display's capabilities are known.
				Assert.Throws<ApplicationException>(() => monitor.SetMultiviewMode(DeviceMode.Preview, MultiviewModes.Even));
				MultiviewModes modes;
				monitor.GetMultiviewCapabilities(DeviceMode.Preview, out modes);
				Assert.Equal(MultiviewModes.Even | MultiviewModes.Checkerboard, modes);
				monitor.SetMultiviewMode(DeviceMode.Preview, MultiviewModes.Even);
				ISettings settings;
				monitor.GetProperties(DeviceModeFlags.Preview, out settings);
				string picture = Path.Combine(Path.GetTempPath(), "Monitor3D " + ((Monitor3DSettings)settings).DisplayID + ".ppm");
				// The picture is deleted first so that the read after the jog can only see a frame
				// written by this preview.
				File.Delete(picture);

				// The host previews on the device chosen as its preview output.
				layer.Preview.SelectDevice(layer.Devices.Last());
				// Loading the host's preview category loads the selected monitor in preview mode,
				// as IsLoaded then reports.
				layer.Preview.Load();
				DeviceMode mode;
				monitor.IsLoaded(out mode);
				Assert.Equal(DeviceMode.Preview, mode);

				// Frame 5 has the frame number in its even pixels (blue byte): even rows show the left half and odd
				// rows the right half, each pixel widened to two.
				layer.Deck.Jog(5);
				byte[] ppm = File.ReadAllBytes(picture);
				// A binary PPM: a P6 header with the deck frame's size and 255 as the maximum
				// sample, then three bytes per pixel.
				string header = String.Format("P6\n{0} {1}\n255\n", DeckDevice.FrameWidth, DeckDevice.FrameHeight);
				Assert.Equal(header, Encoding.ASCII.GetString(ppm, 0, header.Length));
				// Skipping the header and one row of FrameWidth * 3 bytes lands on row 1, an odd
				// row; its first 12 bytes are four RGB pixels, the right half's first two source
				// pixels each shown twice, blue 5, 5, then 0, 0.
				byte[] row = ppm.Skip(header.Length + DeckDevice.FrameWidth * 3).Take(12).ToArray();
				Assert.Equal(new byte[] { 0, 0, 5, 0, 0, 5, 0, 0, 0, 0, 0, 0 }, row);

				layer.Preview.Unload();
				monitor.IsLoaded(out mode);
				Assert.Equal(DeviceMode.Unloaded, mode);
				// A frame pushed after unloading has no display to go to; the test requires only
				// that the call returns without throwing.
				monitor.PreviewFrame(layer.Deck.MakeFrame(0), OutputFrameFlags.None);
			}
		}

		[Fact]
		public void HostPreviewDevicePreferencePreviewsInTheStereoModeChosenThere()
		{
			CaptureHost.CaptureHostModule host = new CaptureHost.CaptureHostModule();
			host.InitializeModule(new CalsaVel.Vegas.Vegas(new Host.Engine.HostEngine().COM));
			object[] offered = null;
			// ShowPreviewDevicePrefs blocks in a modal dialog, so a timer ticking inside its
			// message loop polls every 50 ms for the dialog and then acts as the user.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Preview Device");
				if (dialog == null)
					return;
				// Stopped before acting so that later ticks don't act on the dialog a second time.
				timer.Stop();
				// the user picks the monitor, then line alternate in the list its choice shows
				Control selector = dialog.Controls[0];
				((ComboBox)selector.GetType().GetField("myDeviceComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(selector)).SelectedIndex = 1;
				foreach (ComboBox modes in dialog.Controls.OfType<ComboBox>())
				{
					offered = modes.Items.Cast<object>().ToArray();
					// Every combo box placed directly on the dialog is treated as the stereo mode
					// list: its items are recorded and Even is chosen.
					modes.SelectedItem = MultiviewModes.Even;
				}
				((Button)dialog.AcceptButton).PerformClick();
			};
			timer.Start();
			host.ShowPreviewDevicePrefs();

			byte[] ppm;
			// The layer the host module built is read from its private myDevices field, so the
			// test uses the device the dialog configured.
			using (VideoDeviceLayer layer = (VideoDeviceLayer)typeof(CaptureHost.CaptureHostModule).GetField("myDevices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host))
			using (VideoBuffer frame = new VideoBuffer(layer.Deck.Format))
			{
				CalsaVel.Monitor3D.Monitor3D monitor = (CalsaVel.Monitor3D.Monitor3D)((ModuleDeviceInfo)layer.Devices.Last()).Device;
				ISettings settings;
				monitor.GetProperties(DeviceModeFlags.Preview, out settings);
				// a stereo frame: blue 10 in its left half, 20 in its right half
				byte[] pixels = new byte[DeckDevice.FrameWidth * DeckDevice.FrameHeight * 4];
				for (int i = 0; i < pixels.Length; i += 4)
					pixels[i] = (byte)(i / 4 % DeckDevice.FrameWidth < DeckDevice.FrameWidth / 2 ? 10 : 20);
				Marshal.Copy(pixels, 0, frame.WritableImageBits(), pixels.Length);
				monitor.PreviewFrame(frame, OutputFrameFlags.None);
				ppm = File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "Monitor3D " + ((Monitor3DSettings)settings).DisplayID + ".ppm"));
				layer.Preview.Unload();
			}

			// The mode list offers Normal ahead of the monitor's two stereo layouts.
			Assert.Equal(new object[] { MultiviewModes.Normal, MultiviewModes.Even, MultiviewModes.Checkerboard }, offered);
			// even rows show the left half, odd rows the right: the first and last pixel of rows 0 and 1
			int start = ppm.Length - DeckDevice.FrameWidth * DeckDevice.FrameHeight * 3, row = 3 * DeckDevice.FrameWidth;
			// Offset + 2 is a pixel's blue byte and row - 1 is the blue byte of the last pixel in
			// row 0: both read 10 from the left half, while row 1 reads 20 at both ends from the
			// right half.
			Assert.Equal(new byte[] { 10, 10, 20, 20 }, new[] { ppm[start + 2], ppm[start + row - 1], ppm[start + row + 2], ppm[start + 2 * row - 1] });
		}
	}
}

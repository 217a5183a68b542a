/*
 * Drives the print-to-tape wizard the way a user would. ClickThrough starts a WinForms timer that,
 * while a wizard dialog is open, records the active page, lets the test set controls on it and
 * presses Next until the form closes. Each test first builds the host engine and the Vegas object,
 * then either opens the wizard with DoDialog against a device layer or lets the capture host
 * module open it. Private wizard state is read by reflection through Field. The assertions check
 * the choices reported through IPrintUI, what the device was asked for, or what the host recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using Devices;
using Host.Engine;
using Xunit;

namespace Capture001.Tests
{
	public class PrintWizardTests
	{
		/// <summary>
		/// Reads a non-public instance field declared on type. Private fields of a base class are
		/// not found through the derived type, so callers pass the declaring type, such as Wizard,
		/// rather than the object's own type.
		/// </summary>
		static object Field(object o, Type type, string name)
		{
			return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>
		/// The user steps through the pages of the wizard on screen with Next, up to Finish; onPage runs on each page
		/// first. Returns the indexes of the pages shown.
		/// </summary>
		static List<int> ClickThrough(Action<CalsaVel.Capture.PrintWizard, int> onPage)
		{
			// This list fills while the dialog runs, so callers read it only after DoDialog or the
			// host call returns.
			List<int> pages = new List<int>();
			// A WinForms timer ticks on the UI thread's message loop, so it fires while the modal
			// wizard pumps messages, and its handler can touch the wizard's controls directly.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				CalsaVel.Capture.PrintWizard wizard = Application.OpenForms.OfType<CalsaVel.Capture.PrintWizard>().FirstOrDefault(w => w.Visible);
				// Ticks that come before the wizard appears, or after it closes, do nothing.
				if (wizard == null)
					return;
				// On the first page seen, the timer is tied to the wizard's closing, so it stops
				// once Finish closes the form.
				if (pages.Count == 0)
					wizard.FormClosed += delegate { timer.Stop(); };
				// The page number is the position of the active page in the wizard's page list, so
				// a skipped page shows up as a shorter result list.
				int page = ((ArrayList)Field(wizard, typeof(CalsaVel.Capture.Wizard), "Pages")).IndexOf(Field(wizard, typeof(CalsaVel.Capture.Wizard), "ActivePage"));
				pages.Add(page);
				onPage(wizard, page);
				Button next = (Button)Field(wizard, typeof(CalsaVel.Capture.Wizard), "myNextButton");
				// PerformClick on a disabled button does nothing, so without this check the timer
				// would keep ticking on the same page; failing here names that page instead.
				Assert.True(next.Enabled, "Next is disabled on page " + page);
				next.PerformClick();
			};
			timer.Start();
			return pages;
		}

		/// <summary>
		/// Makes two runs against one layer: the first chooses auto edit with a start timecode, and
		/// the second accepts the defaults and must see that start again.
		/// </summary>
		[Fact]
		public void PrintToTapeWizardRunsToFinishAndRemembersTheStart()
		{
			HostEngine engine = new HostEngine();
			new CalsaVel.Vegas.Vegas(engine.COM);
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			{
				// auto edit from 00:00:30;00, on a deck standing at 00:00:00;00
				CalsaVel.Vegas.PrintWizard wizard = new CalsaVel.Vegas.PrintWizard();
				// The deck is preselected by its class ID, and the same ID has to come back
				// through SelectedDeviceID.
				wizard.SelectedDeviceID = DeckDevice.DeckClassID;
				List<int> pages = ClickThrough(delegate(CalsaVel.Capture.PrintWizard shown, int page)
				{
					// The mode and start time are set when page index 3 is shown; every other page
					// is passed with its defaults.
					if (page != 3)
						return;
					((RadioButton)Field(wizard, typeof(CalsaVel.Capture.PrintWizard), "myAutoButton")).PerformClick();
					CalsaVel.Capture.Controls.TimecodeControl start = (CalsaVel.Capture.Controls.TimecodeControl)Field(wizard, typeof(CalsaVel.Capture.PrintWizard), "myStartTimeBox");
					ISMPTETimecode tc;
					((ICreateSMPTETimecode)layer.Host).CreateReadOnlyFromTimecodeString(SMPTEType.NTSC, "00:00:30;00", out tc);
					start.Value = tc;
				});
				IPrintUI ui = wizard;
				ui.DoDialog(layer);

				Assert.False(ui.Cancelled);
				// With auto edit chosen, all five pages from 0 to 4 are shown.
				Assert.Equal(new int[] { 0, 1, 2, 3, 4 }, pages.ToArray());
				Assert.Equal(DeckDevice.DeckClassID, ui.SelectedDeviceID);
				Assert.Equal(PrintMode.AutoPlay, ui.PrintModeToUse);
				// The start 00:00:30;00, packed as BCD digits hh mm ss ff, gives 00 00 30 00,
				// which is 0x00003000.
				Assert.Equal(0x00003000u, ui.BCDSeekTime);
				Assert.Equal(SMPTEType.NTSC, ui.SmpteType);
				// Only the AllChannels and Video bits are compared; any other preset flag may be
				// set either way.
				Assert.Equal(AutoEditPresetFlags.AllChannels | AutoEditPresetFlags.Video, ui.AutoEditPresets & (AutoEditPresetFlags.AllChannels | AutoEditPresetFlags.Video));
				wizard.Dispose();

				// the next wizard offers that start again; manual record skips the channel page
				wizard = new CalsaVel.Vegas.PrintWizard();
				wizard.SelectedDeviceID = DeckDevice.DeckClassID;
				// This run has no page handler, so every page keeps what the wizard offers, which
				// includes the start remembered from the first run.
				pages = ClickThrough(delegate(CalsaVel.Capture.PrintWizard shown, int page) { });
				ui = wizard;
				ui.DoDialog(layer);
				Assert.Equal(new int[] { 0, 1, 2, 3 }, pages.ToArray());
				Assert.Equal(PrintMode.Endless, ui.PrintModeToUse);
				Assert.Equal(0x00003000u, ui.BCDSeekTime);
				wizard.Dispose();
			}
		}

		/// <summary>The layer's deck under another ID, noting the mode its property pages are asked for.</summary>
		class PagedDeck : IVideoDeviceInfo
		{
			/// <summary>
			/// This is the class ID the wizard is told to select; it differs from DeckClassID, so
			/// only this wrapper answers for it.
			/// </summary>
			public static readonly Guid ID = new Guid("6a1e0c52-3f7d-4b9a-8c21-5e4d7b0f9a13");
			readonly DeckDevice myDeck;
			/// <summary>
			/// The value stays Unloaded until the wizard asks for property pages.
			/// </summary>
			public DeviceMode PagesMode = DeviceMode.Unloaded;
			public PagedDeck(DeckDevice deck) { myDeck = deck; }
			public uint RuntimeID() { return 2; }
			public void GetDeviceDescription(out string description) { description = "Paged deck"; }
			/// <summary>
			/// The module class and the deck control come from the layer's real deck, so printing
			/// still goes through that deck.
			/// </summary>
			public void GetModuleClassID(out Guid classID) { myDeck.GetModuleClassID(out classID); }
			public void GetDeviceClassID(out Guid classID) { classID = ID; }
			public bool IsHotSwappable() { return true; }
			public bool SupportsCapture() { return true; }
			public bool SupportsPreview() { return false; }
			public bool SupportsPrint() { return true; }
			public bool IsAvailable() { return true; }
			public bool IsBroken() { return false; }
			public void GetDeckControl(out IDeckControl deckControl) { deckControl = myDeck; }
			public bool IsSuperDevice() { return false; }
			public ulong SubDeviceID() { return 0; }
			public void GetSubDevices(IObjectList list) { }
			public void GetSubDevice(out IVideoSubDevice subDevice) { subDevice = null; }
			public void SetSubDevice(IVideoSubDevice subDevice) { }
			/// <summary>
			/// Only records the mode; no pages are added to the list.
			/// </summary>
			public void GetPropPages(DeviceMode mode, IObjectList pages) { PagesMode = mode; }
			public void GetProps(DeviceModeFlags modeMask, out ISettings settings) { settings = null; }
			public void SetProps(DeviceModeFlags modeMask, ISettings settings) { }
		}

		/// <summary>
		/// The wrapper is added to the layer's device list so the wizard can find it by ID, and
		/// after the click-through its pages must have been requested in Print mode.
		/// </summary>
		[Fact]
		public void DevicePageShowsThePrintSettingsOfTheDevice()
		{
			HostEngine engine = new HostEngine();
			new CalsaVel.Vegas.Vegas(engine.COM);
			using (VideoDeviceLayer layer = new VideoDeviceLayer(new DeviceHost()))
			{
				PagedDeck deck = new PagedDeck(layer.Deck);
				layer.Devices.Add(deck);
				CalsaVel.Vegas.PrintWizard wizard = new CalsaVel.Vegas.PrintWizard();
				wizard.SelectedDeviceID = PagedDeck.ID;
				ClickThrough(delegate(CalsaVel.Capture.PrintWizard shown, int page) { });
				((IPrintUI)wizard).DoDialog(layer);
				Assert.Equal(DeviceMode.Print, deck.PagesMode);
				wizard.Dispose();
			}
		}

		/// <summary>
		/// Here the capture host module opens the wizard itself from PrintVideoToTape, so no device
		/// is preselected, and page 0 picks the deck in the selector's combo box.
		/// </summary>
		[Fact]
		public void HostHandsTheWizardItsTestPatternGeneratorAndRecordsTheChosenPreset()
		{
			HostEngine engine = new HostEngine();
			CaptureHost.CaptureHostModule host = new CaptureHost.CaptureHostModule();
			host.InitializeModule(new CalsaVel.Vegas.Vegas(engine.COM));
			string[] offered = null;
			ClickThrough(delegate(CalsaVel.Capture.PrintWizard wizard, int page)
			{
				if (page == 0)
				{
					// the user picks the deck
					object selector = Field(wizard, typeof(CalsaVel.Capture.PrintWizard), "myDeviceSelector");
					ComboBox devices = (ComboBox)Field(selector, selector.GetType(), "myDeviceComboBox");
					// Single also fails the test if the deck is missing from the list or listed
					// twice.
					devices.SelectedItem = devices.Items.OfType<DeviceInfo>().Single(d => d.DeviceID == DeckDevice.DeckClassID);
				}
				if (page != 2)
					return;
				// the leader page offers the generator's presets; the user adds the second as test pattern
				CheckBox pattern = (CheckBox)Field(wizard, typeof(CalsaVel.Capture.PrintWizard), "myPatternCheckBox");
				ComboBox presets = (ComboBox)Field(wizard, typeof(CalsaVel.Capture.PrintWizard), "myTestPatternCombo");
				Assert.True(pattern.Enabled);
				// The offered list is captured here for the assertion made after the dialog
				// closes.
				offered = presets.Items.Cast<string>().ToArray();
				pattern.Checked = true;
				// Index 1 of the offered list is EBU Color Bars, which is the name the host's
				// recorded print must end with.
				presets.SelectedIndex = 1;
			});

			host.PrintVideoToTape();

			Assert.Equal(new[] { "SMPTE Color Bars", "EBU Color Bars", "Grayscale Ramp", "Black" }, offered);
			Assert.EndsWith(", test pattern EBU Color Bars", (string)Assert.Single(host.Prints));
		}
	}
}

/*
 * Edits the capture settings' switches and picks the capture device in a modal dialog. The caller
 * sets CapSet, CaptureController, SelectedDevice, SelectedSubDevice and ActivePanel before showing
 * it, since OnLoad reads them to build the pages. Each switch name maps by reflection to a
 * CaptureSettings property, read when the dialog loads and written back only when it closes with
 * OK. Cancel leaves CapSet and the selected device unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using CalsaVel.Capture.Controls;

namespace CalsaVel.Capture
{
	/// <summary>
	/// The capture preferences: a General page with the capture settings' switches and a Device
	/// page choosing the capture device. OK writes the switches back and applies the device's
	/// properties; the panel then selects SelectedDevice.
	/// </summary>
	public class CapturePrefs : Form
	{
		public Capture App;
		public CaptureSettings CapSet;
		public CaptureController CaptureController;
		public long CaptureDataRate;
		public DeviceInfo SelectedDevice;
		public SubDeviceInfo SelectedSubDevice;
		public PrefPanel ActivePanel = PrefPanel.General;

		private readonly System.Windows.Forms.TabControl myTabs = new System.Windows.Forms.TabControl();
		private readonly TabPage myGeneralPage = new TabPage();
		private readonly TabPage myDevicePage = new TabPage();
		/// <summary>
		/// Each name must be a bool property of CaptureSettings, or OnLoad and OnFormClosing fail
		/// on it. The box label is the resource "pref" plus the name, for example
		/// "prefShowVideoOnStop".
		/// </summary>
		private readonly string[] mySwitches = {
			"AddClipsToProjectMedia", "FailCaptureOnDroppedFrames", "AbortBatchOnFailure", "UnloadDeviceOnDeactivate",
			"StopDeviceOnDeactivate", "ShowVideoOnStop", "ShowVideoOnFastMotion", "SimulateDeviceAspectRatio", "EnableSceneDetection" };
		private CheckBox[] myBoxes;
		private VideoDeviceSelector mySelector;

		public CapturePrefs()
		{
			Text = RC.LRZ("Capture Preferences...");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 360);
			myTabs.SetBounds(8, 8, 424, 308);
			myGeneralPage.Text = RC.LRZ("General");
			myDevicePage.Text = RC.LRZ("Device");
			myTabs.TabPages.Add(myGeneralPage);
			myTabs.TabPages.Add(myDevicePage);
			Controls.Add(myTabs);
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
			ok.Text = RC.LRZ("OK");
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(276, 326, 75, 24);
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
			cancel.Text = RC.LRZ("Cancel");
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(357, 326, 75, 24);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The boxes are built here rather than in the constructor because they read CapSet,
			// which is assigned only after construction.
			myBoxes = new CheckBox[mySwitches.Length];
			for (int i = 0; i < mySwitches.Length; ++i)
			{
				myBoxes[i] = new CheckBox();
				myBoxes[i].Text = RC.LRZ("pref" + mySwitches[i]);
				// Rows are 28 pixels apart, so the ninth box (i = 8) sits at y = 236 and fits
				// inside the 308-pixel-high tab control.
				myBoxes[i].SetBounds(12, 12 + i * 28, 390, 24);
				myBoxes[i].Checked = (bool)typeof(CaptureSettings).GetProperty(mySwitches[i]).GetValue(CapSet, null);
				myGeneralPage.Controls.Add(myBoxes[i]);
			}
			// Without a controller the Device page stays empty, and closing leaves the selected
			// device as it was.
			if (CaptureController != null)
			{
				mySelector = new VideoDeviceSelector(DeviceMode.Source, CaptureController);
				mySelector.SelectedDevice = SelectedDevice;
				mySelector.SelectedSubDevice = SelectedSubDevice;
				mySelector.Dock = DockStyle.Fill;
				myDevicePage.Controls.Add(mySelector);
			}
			myTabs.SelectedTab = (PrefPanel.Device == ActivePanel) ? myDevicePage : myGeneralPage;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The null check covers a dialog closed before OnLoad ran, which leaves no boxes to
			// copy back.
			if (DialogResult.OK == DialogResult && myBoxes != null)
			{
				for (int i = 0; i < mySwitches.Length; ++i)
					typeof(CaptureSettings).GetProperty(mySwitches[i]).SetValue(CapSet, myBoxes[i].Checked, null);
				if (mySelector != null)
				{
					// The selector applies its properties before the chosen device and sub-device
					// are copied out.
					mySelector.ApplyProperties();
					SelectedDevice = mySelector.SelectedDevice;
					SelectedSubDevice = mySelector.SelectedSubDevice;
				}
			}
			base.OnFormClosing(e);
		}
	}
}

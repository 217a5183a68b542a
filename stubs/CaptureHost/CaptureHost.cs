// Stands in for: the host application's "Capture Video" window and its "Print Video to Tape" menu item. The window
// creates the program's capture panel (020 CalsaVel.Vegas.Capture over part 001) on the host's video device layer
// (stubs/Devices), loads its settings and the project's clip log, and drives it from the window's events; the menu
// item shows the print-to-tape wizard through IPrintUI and records the print the host would then run.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CalsaVel.RaldaVo;
using CalsaVel.Vegas;
using Devices;

namespace CaptureHost
{
    public class CaptureHostModule : ICustomCommandModule
    {
        private Vegas myVegas;
        private DeviceHost myDeviceHost;
        private VideoDeviceLayer myDevices;
        private Form myCaptureWindow;
        private XmlDocument myProjectCaptureSettings;
        private Guid myPrintDeviceID = Guid.Empty;
        /// <summary>The host's test-pattern generator in its plug-in catalogue (stubs/Host PlugInCatalog).</summary>
        private static readonly Guid TestPatternGeneratorID = new Guid("c83cc3f4-59b2-4017-aa63-d9f4c572c22e");

        /// <summary>The prints the host was asked for: mode, device, start timecode (BCD), test pattern.</summary>
        public readonly ArrayList Prints = new ArrayList();

        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
        }

        public ICollection GetCustomCommands()
        {
            CustomCommand capture = new CustomCommand(CommandCategory.File, "CaptureVideo") { DisplayName = "Capture Video..." };
            capture.Invoked += delegate { ShowCaptureWindow(); };
            CustomCommand print = new CustomCommand(CommandCategory.Tools, "PrintVideoToTape") { DisplayName = "Print Video to Tape..." };
            print.Invoked += delegate { PrintVideoToTape(); };
            return new[] { capture, print };
        }

        private VideoDeviceLayer Devices
        {
            get
            {
                if (myDevices == null)
                {
                    myDeviceHost = new DeviceHost();
                    myDeviceHost.AppWindow = Control.FromHandle(myVegas.MainWindow.Handle) ?? myCaptureWindow;
                    myDevices = new VideoDeviceLayer(myDeviceHost);
                }
                return myDevices;
            }
        }

        public Form CaptureWindow
        {
            get { return myCaptureWindow; }
        }

        public void ShowCaptureWindow()
        {
            if (myCaptureWindow != null)
            {
                myCaptureWindow.Activate();
                return;
            }
            CalsaVel.Vegas.Capture panel = new CalsaVel.Vegas.Capture();
            myCaptureWindow = new Form { Text = panel.Name, ClientSize = new Size(900, 500) };
            VideoDeviceLayer devices = Devices;
            if (myDeviceHost.AppWindow == null)
                myDeviceHost.AppWindow = myCaptureWindow;
            panel.InitCaptureController(devices);
            string settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Host");
            Directory.CreateDirectory(settingsDir);
            panel.InitSettings(Path.Combine(settingsDir, "CaptureSettings.xml"), false);
            panel.SetProjectSettings(myProjectCaptureSettings);
            panel.Dock = DockStyle.Fill;
            myCaptureWindow.Controls.Add(panel);
            myCaptureWindow.Load += delegate(object s, EventArgs e) { panel.OnLoad(e); panel.Activate(); };
            myCaptureWindow.Activated += delegate { panel.Activate(); };
            myCaptureWindow.Deactivate += delegate { panel.Deactivate(); };
            myCaptureWindow.FormClosing += delegate(object s, FormClosingEventArgs e) { panel.OnClosing(e); };
            myCaptureWindow.FormClosed += delegate(object s, FormClosedEventArgs e)
            {
                myProjectCaptureSettings = panel.GetProjectSettings();
                panel.OnClosed(e);
                myCaptureWindow = null;
            };
            myCaptureWindow.Show(myVegas.MainWindow);
        }

        public void PrintVideoToTape()
        {
            // The wizard opens on the device the last print used.
            CalsaVel.Vegas.PrintWizard printWizard = new CalsaVel.Vegas.PrintWizard();
            printWizard.SelectedDeviceID = myPrintDeviceID;
            printWizard.PatternGeneratorID = TestPatternGeneratorID;
            IPrintUI wizard = printWizard;
            try
            {
                wizard.DoDialog(Devices);
                if (wizard.Cancelled)
                    return;
                myPrintDeviceID = wizard.SelectedDeviceID;
                string print = String.Format("{0} on {1} from {2:X8}{3}{4}", wizard.PrintModeToUse, wizard.SelectedDeviceID, wizard.BCDSeekTime,
                    wizard.UseSelection ? " (loop region)" : String.Empty,
                    printWizard.AddTestPattern ? ", test pattern " + myVegas.Generators.GetChildByClassID(TestPatternGeneratorID).Presets[printWizard.PatternPresetID].Name : String.Empty);
                Prints.Add(print);
                Console.Error.WriteLine("Print to tape: " + print);
            }
            finally
            {
                printWizard.Dispose();
            }
        }
    }
}

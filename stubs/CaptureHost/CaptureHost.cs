// Stands in for: the host application's "Capture Video" window and its "Print Video to Tape" menu item. The window
// creates the program's capture panel (020 CalsaVel.Vegas.Capture over part 001) on the host's video device layer
// (stubs/Devices), loads its settings and the project's clip log, and drives it from the window's events; the menu
// item shows the print-to-tape wizard through IPrintUI and records the print the host would then run. The device
// layer gets the device modules of the module folder (such as the 3D monitor); the host's "Preview Device" preference
// lists the devices that preview with the chosen one's settings page (and its stereoscopic 3D modes, for a device that
// shows stereo), and OK previews on it.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using CalsaVel.Capture.Controls;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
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
        private PreviewDevices myPreviewDevices;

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
            CustomCommand preview = new CustomCommand(CommandCategory.Options, "PreviewDevice") { DisplayName = "Preferences: Preview Device..." };
            preview.Invoked += delegate { ShowPreviewDevicePrefs(); };
            return new[] { capture, print, preview };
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
                    LoadDeviceModules();
                }
                return myDevices;
            }
        }

        /// <summary>The host loads the device modules (IVideoDeviceModule) of its module folder into the layer.</summary>
        private void LoadDeviceModules()
        {
            string core = typeof(IVideoDeviceModule).Assembly.GetName().Name;
            foreach (string path in Directory.GetFiles(Path.GetDirectoryName(typeof(CaptureHostModule).Assembly.Location), "*.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(path);
                    if (!assembly.GetReferencedAssemblies().Any(a => a.Name == core))
                        continue;
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // types that need assemblies this runtime lacks (WPF on Mono) are no device modules here
                        types = ex.Types;
                    }
                    foreach (Type type in types)
                        if (type != null && type.IsClass && !type.IsAbstract && typeof(IVideoDeviceModule).IsAssignableFrom(type))
                            myDevices.LoadModule(Activator.CreateInstance(type));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Device module " + path + ": " + ex.Message);
                }
            }
        }

        /// <summary>The preview outputs of the layer as the device selector shows them.</summary>
        private class PreviewDevices : VideoDeviceCategory
        {
            public PreviewDevices(VideoDeviceLayer layer) : base(layer)
            {
                InitDeviceCategory(layer.Preview);
            }
        }

        /// <summary>
        /// The host's "Preview Device" preference: OK applies the chosen device's settings and stereo mode and previews on it.
        /// </summary>
        public void ShowPreviewDevicePrefs()
        {
            VideoDeviceLayer devices = Devices;
            if (myPreviewDevices == null)
                myPreviewDevices = new PreviewDevices(devices);
            using (Form dialog = new Form { Text = "Preview Device", ClientSize = new Size(440, 420), FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                VideoDeviceSelector selector = new VideoDeviceSelector(DeviceMode.Preview, myPreviewDevices);
                selector.SelectedDevice = myPreviewDevices.SelectedDevice;
                selector.SetBounds(8, 8, 424, 336);
                // A device that shows stereo (IMultiviewDevice) previews in the layout chosen here.
                Label modeLabel = new Label { Text = "Stereoscopic 3D mode:", TextAlign = ContentAlignment.MiddleLeft };
                modeLabel.SetBounds(14, 354, 136, 21);
                ComboBox modes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                modes.SetBounds(150, 354, 276, 21);
                EventHandler showModes = delegate
                {
                    IMultiviewDevice multiview = MultiviewDevice(selector.SelectedDevice);
                    modes.Items.Clear();
                    modeLabel.Visible = modes.Visible = multiview != null;
                    if (multiview == null)
                        return;
                    MultiviewModes caps, current;
                    multiview.GetMultiviewCapabilities(DeviceMode.Preview, out caps);
                    multiview.GetMultiviewMode(DeviceMode.Preview, out current);
                    foreach (MultiviewModes mode in Enum.GetValues(typeof(MultiviewModes)))
                        if ((caps & mode) == mode)
                            modes.Items.Add(mode);
                    modes.SelectedItem = current;
                };
                selector.SelectedDeviceChanged += showModes;
                showModes(selector, EventArgs.Empty);
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                ok.SetBounds(276, 386, 75, 24);
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                cancel.SetBounds(357, 386, 75, 24);
                dialog.Controls.AddRange(new Control[] { selector, modeLabel, modes, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(myVegas.MainWindow) != DialogResult.OK)
                    return;
                selector.ApplyProperties();
                devices.Preview.Unload();
                myPreviewDevices.SelectDevice(selector.SelectedDevice);
                if (modes.SelectedItem != null)
                    MultiviewDevice(selector.SelectedDevice).SetMultiviewMode(DeviceMode.Preview, (MultiviewModes)modes.SelectedItem);
                if (selector.SelectedDevice != null)
                    devices.Preview.Load();
            }
        }

        /// <summary>The device behind a listed preview output when it shows stereo, else null.</summary>
        private static IMultiviewDevice MultiviewDevice(DeviceInfo device)
        {
            ModuleDeviceInfo info = (device != null) ? device.device as ModuleDeviceInfo : null;
            return (info != null) ? info.Device as IMultiviewDevice : null;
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

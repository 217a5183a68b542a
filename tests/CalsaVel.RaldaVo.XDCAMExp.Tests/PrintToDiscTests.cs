/*
 * Integration tests for print-to-disc export. The constructor creates a temporary disc folder
 * holding one clip, initializes the Controller with a ProgMan that starts each worker directly,
 * shows a frame, and starts a 50 ms timer that hands the topmost visible dialog to the first
 * queued step. A step returns false to wait or true to be dequeued; an exception is saved in
 * myFailure, the queue is cleared and every open dialog is cancelled so ExportToDevice can return.
 * Each test enqueues steps, calls ExportToDevice while the timer answers its dialogs, then checks
 * messages, files and UIState; Dispose stops the timer, terminates the controller and deletes the
 * temporary tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CalsaVel.RaldaVo.DeviceExp;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;
using CalsaVel.RaldaVo.XDCAMExp;
using CalsaVel.Vegas;
using Host.Engine;
using Xunit;
using XDCAMFtpServer;
using Controller = CalsaVel.RaldaVo.XDCAMExp.Controller;

namespace XDCAMExpTests
{
    /// <summary>The host's progress manager: runs the worker it is handed.</summary>
    public class ProgMan : IProgManHost, IProgManHostStatus
    {
        /// <summary>
        /// Each worker is started at once, with no queue; progress reports are ignored.
        /// </summary>
        public void StartWorker(ProgManWorkerBase worker) { worker.Start(); }
        public void ShowProgress(string description, int percentageDone) { }
    }

    /// <summary>
    /// The host asks the XDCAM module to export; the print-to-disc dialog fills from the project
    /// and the saved settings, and OK queries the (stand-in) device, then the module writes the clip.
    /// </summary>
    public class PrintToDiscTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own root folder.
        /// </summary>
        private readonly string myRoot = Path.Combine(Path.GetTempPath(), "xdcam-" + Guid.NewGuid().ToString("N"));
        private readonly HostEngine myEngine = new HostEngine();
        private readonly Vegas myVegas;
        private readonly Controller myController = new Controller();
        private readonly string myDisc;
        private readonly Form myFrame = new Form();
        private readonly Timer myTimer = new Timer { Interval = 50 };
        /// <summary>
        /// Only the head step is tried on each tick, so steps run strictly in order.
        /// </summary>
        private readonly Queue<Func<Form, bool>> mySteps = new Queue<Func<Form, bool>>();
        private readonly List<string> myMessages = new List<string>();
        private Exception myFailure;

        public PrintToDiscTests()
        {
            myVegas = new Vegas(myEngine.COM);

            myDisc = Path.Combine(myRoot, "disc");
            Directory.CreateDirectory(Path.Combine(myDisc, "Clip"));
            // An existing C0001.MXF makes the next clip written to this disc C0002.
            File.WriteAllText(Path.Combine(myDisc, "Clip", "C0001.MXF"), "first clip");

            IPreviewAdapter adapter;
            myController.Initialize(Path.Combine(myRoot, "local"), Path.Combine(myRoot, "common"), false, 1033,
                DomainManager.VegasDomainManager, null, null, new ProgMan(), null, out adapter);
            myFrame.Show();
            // The frame is never taken as the top dialog, so steps see only forms opened over it.
            myController.SetAppFrame(myFrame.Handle);
            // File access to the disc folder; the FTP tests replace these settings.
            myController.UIState.DeviceSettings = new DeviceSettings { Mode = XDCAMDevice.AccessMode.FileAccessMode, Path = myDisc };

            myTimer.Tick += delegate
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != myFrame);
                try
                {
                    // A step that waits for a particular dialog returns false and is tried again
                    // on the next tick.
                    if (top != null && mySteps.Count > 0 && mySteps.Peek()(top))
                        mySteps.Dequeue();
                }
                catch (Exception e)
                {
                    // a failed check ends the run: the dialogs close and the test reports it
                    myFailure = e;
                    mySteps.Clear();
                    // ToList copies the open forms first, since setting DialogResult closes a
                    // modal form and changes Application.OpenForms.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != myFrame).ToList())
                        form.DialogResult = DialogResult.Cancel;
                }
            };
            myTimer.Start();
        }

        public void Dispose()
        {
            myTimer.Dispose();
            myController.Terminate();
            myFrame.Dispose();
            try
            {
                // The read-only flag set by one test is cleared so the recursive delete can go
                // through; an IOException during cleanup is ignored.
                File.SetAttributes(Path.Combine(myDisc, "Clip"), FileAttributes.Normal);
                Directory.Delete(myRoot, true);
            }
            catch (IOException) { }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Single throws when the name is missing or repeated; inside a step that becomes
            // myFailure.
            return All(form).OfType<T>().Single(c => c.Name == name);
        }

        /// <summary>Clicks once the timer's turn is over, so a dialog the click opens gets the timer too.</summary>
        private static void Click(Form form, string button)
        {
            Button b = Find<Button>(form, button);
            form.BeginInvoke(new Action(b.PerformClick));
        }

        /// <summary>Closes the message box on top, noting its text.</summary>
        private Func<Form, bool> AnswerMessage()
        {
            return form =>
            {
                // Mono draws the message box as a form of its own that keeps the text here
                System.Reflection.FieldInfo text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // A top form without this field is not a message box, so the step waits.
                if (text == null)
                    return false;
                myMessages.Add((string)text.GetValue(form));
                // Setting DialogResult closes the message box and lets the dialog behind it
                // continue.
                form.DialogResult = DialogResult.OK;
                return true;
            };
        }

        /// <summary>A port on this machine that nothing listens on.</summary>
        private static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped so nothing
            // answers on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void DialogFillsFromProjectAndSettingsAndExportsTheRenderToTheDevice()
        {
            // A video track and an imported file let the dialog offer rendering; 0 is the expected
            // result of the import.
            myVegas.Project.AddVideoTrack();
            string media = Path.Combine(myRoot, "shot.mp4");
            File.WriteAllText(media, "media");
            Assert.Equal(0, myEngine.ImportFile(media, true, false));
            myController.UIState.RenderTemplateName = "HD422 2";
            string output = Path.Combine(myRoot, "render.mxf");

            List<string> listed = null;
            mySteps.Enqueue(form =>
            {
                UIPrintToDisc dialog = form as UIPrintToDisc;
                if (dialog == null)
                    return false;
                ComboBox templates = Find<ComboBox>(dialog, "comboBoxTemplate");
                listed = templates.Items.Cast<string>().ToList();
                Assert.Equal("HD422 2", templates.SelectedItem);
                Assert.Equal(myDisc, Find<Label>(dialog, "labelDevice").Text);
                Assert.True(Find<RadioButton>(dialog, "rbRenderFile").Checked);
                Find<TextBox>(dialog, "textBoxRenderFile").Text = output;
                // Click is deferred, so this step returns and is dequeued before OK runs.
                Click(dialog, "btnOK");
                return true;
            });

            myController.ExportToDevice();

            Assert.Null(myFailure);
            Assert.Empty(mySteps);
            Assert.Equal(new[] { "HD422 1", "HD422 2" }, listed);
            // The disc already holds C0001, so the render becomes C0002, and its content names the
            // template used.
            string clip = Path.Combine(myDisc, "Clip", "C0002.MXF");
            Assert.True(File.Exists(clip));
            Assert.Contains("Template: HD422 2", File.ReadAllText(clip));
            Assert.False(myController.UIState.UseAnExistingFile);
            Assert.Equal("HD422 2", myController.UIState.RenderTemplateName);
        }

        [Fact]
        public void DeviceThatCannotTakeTheClipKeepsTheDialogOpenWithItsReason()
        {
            string existing = Path.Combine(myRoot, "ready.mxf");
            File.WriteAllText(existing, "ready");
            // A read-only clip folder makes the first OK fail with the read-only message.
            File.SetAttributes(Path.Combine(myDisc, "Clip"), FileAttributes.ReadOnly);
            string address = "127.0.0.1:" + FreePort();
            Func<Form, bool> pressOK = form =>
            {
                UIPrintToDisc dialog = form as UIPrintToDisc;
                if (dialog == null)
                    return false;
                // no video track: only an existing file can be put on the disc
                Assert.True(Find<RadioButton>(dialog, "rbExistingFile").Checked);
                Assert.False(Find<RadioButton>(dialog, "rbRenderFile").Enabled);
                Find<TextBox>(dialog, "textBoxExistingFile").Text = existing;
                Click(dialog, "btnOK");
                return true;
            };
            // The run is OK, read-only message, switch to an unreachable FTP address and OK,
            // connection message, then Cancel; after each error the same dialog comes back on top.
            mySteps.Enqueue(pressOK);
            mySteps.Enqueue(AnswerMessage());
            mySteps.Enqueue(form =>
            {
                if (!(form is UIPrintToDisc))
                    return false;
                // now a device that does not answer
                myController.UIState.DeviceSettings = new DeviceSettings { Mode = XDCAMDevice.AccessMode.FtpAccessMode, IpAddress = address };
                Click(form, "btnOK");
                return true;
            });
            mySteps.Enqueue(AnswerMessage());
            mySteps.Enqueue(form =>
            {
                if (!(form is UIPrintToDisc))
                    return false;
                Click(form, "btnCancel");
                return true;
            });

            myController.ExportToDevice();

            Assert.Null(myFailure);
            Assert.Empty(mySteps);
            ResourceFactory rf = ResourceFactory.GetInstance();
            // The two messages must match the resource strings, the second formatted with the
            // address.
            Assert.Equal(new[] { rf.GetString("readOnlyDisc"), rf.GetString("ftpNoConnectWithAddressArg", address) }, myMessages);
            // Nothing was written, so only the original C0001 remains.
            Assert.Single(Directory.GetFiles(Path.Combine(myDisc, "Clip")));
        }
    
        [Fact]
        public void TwoExportsOverFtpPutTheClipsOnTheServedDisc()
        {
            string served = Path.Combine(myRoot, "served");
            int port = FreePort();
            string existing = Path.Combine(myRoot, "ready.mxf");
            File.WriteAllText(existing, "ready");
            myController.UIState.DeviceSettings = new DeviceSettings { Mode = XDCAMDevice.AccessMode.FtpAccessMode, IpAddress = "127.0.0.1:" + port };
            Func<Form, bool> pressOK = form =>
            {
                UIPrintToDisc dialog = form as UIPrintToDisc;
                if (dialog == null)
                    return false;
                // In FTP mode the device label shows "FTP " followed by the address.
                Assert.Equal("FTP 127.0.0.1:" + port, Find<Label>(dialog, "labelDevice").Text);
                Find<TextBox>(dialog, "textBoxExistingFile").Text = existing;
                Click(dialog, "btnOK");
                return true;
            };

            // Both exports run while the server serves the served folder; each needs its own copy
            // of pressOK because a step is dequeued once it succeeds.
            using (DiscFtpServer server = new DiscFtpServer(port, served))
            {
                server.Start();
                mySteps.Enqueue(pressOK);
                myController.ExportToDevice();
                mySteps.Enqueue(pressOK);
                myController.ExportToDevice();
            }

            Assert.Null(myFailure);
            Assert.Empty(myMessages);
            // Numbering on the served disc starts at C0001 and rises with each export; the second
            // clip holds the content of the existing file.
            Assert.Equal(new[] { "C0001.MXF", "C0002.MXF" }, Directory.GetFiles(Path.Combine(served, "Clip")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("ready", File.ReadAllText(Path.Combine(served, "Clip", "C0002.MXF")));
        }
    }
}

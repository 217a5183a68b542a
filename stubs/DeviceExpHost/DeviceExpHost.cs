// Stands in for: the host application's side of its device modules (IDeviceExp, loaded through COM in the real
// host): its "Device Explorer" window, which creates the device explorer (010), puts its view in a dock window and
// ends it when the window closes, and its "Print to XDCAM Disc" menu item, which asks the XDCAM module (041) to export.
// It serves the modules what the host offers them: the project's media pool (IGeneralHost), file reading and joining
// of transport-stream / AVI parts (IFileIOHost), the preview (IPreviewHost) and the progress manager (IProgManHost).
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CalsaVel.RaldaVo.DeviceExp;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;
using CalsaVel.Vegas;

namespace DeviceExpHost
{
    public class DeviceExpHostModule : ICustomCommandModule, IGeneralHost, IFileIOHost, IPreviewHost, IProgManHost, IProgManHostStatus
    {
        private Vegas myVegas;
        private Controller myExplorer;
        private DockableControl myExplorerView;
        private CalsaVel.RaldaVo.XDCAMExp.Controller myXdcam;
        private bool myPreviewing;

        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
        }

        public ICollection GetCustomCommands()
        {
            CustomCommand explorer = new CustomCommand(CommandCategory.View, "DeviceExplorer") { DisplayName = "Device Explorer" };
            explorer.Invoked += delegate { ShowDeviceExplorer(); };
            CustomCommand print = new CustomCommand(CommandCategory.Tools, "PrintToXDCAMDisc") { DisplayName = "Print to XDCAM Disc..." };
            print.Invoked += delegate { PrintToXDCAMDisc(); };
            return new[] { explorer, print };
        }

        private string DataPath(Environment.SpecialFolder folder)
        {
            return Path.Combine(myVegas.GetApplicationDataPath(folder), "Host");
        }

        private void Start(IDeviceExp module)
        {
            IPreviewAdapter adapter;
            module.Initialize(DataPath(Environment.SpecialFolder.LocalApplicationData), DataPath(Environment.SpecialFolder.CommonApplicationData),
                false, System.Globalization.CultureInfo.CurrentUICulture.LCID, DomainManager.VegasDomainManager, this, this, this, this, out adapter);
            module.SetAppFrame(myVegas.MainWindow.Handle);
        }

        public void ShowDeviceExplorer()
        {
            if (myExplorerView != null)
            {
                myVegas.ActivateDockView(myExplorerView.InstanceName);
                return;
            }
            myExplorer = new Controller();
            Start(myExplorer);
            IntPtr hwnd;
            myExplorer.CreateUI(out hwnd);
            Control ui = Control.FromHandle(hwnd);
            ui.Dock = DockStyle.Fill;
            myExplorerView = new DockableControl("Device Explorer");
            myExplorerView.Controls.Add(ui);
            myExplorerView.ParentWindowChanged += delegate
            {
                if (myExplorerView == null || myExplorerView.Parent != null)
                    return;
                // the window closed: the module's view goes, then the module
                myExplorer.QueryDestroyUI();
                ui.Dispose();
                myExplorer.Terminate();
                myExplorer = null;
                myExplorerView = null;
            };
            myVegas.LoadDockView(myExplorerView);
        }

        private void PrintToXDCAMDisc()
        {
            if (myXdcam == null)
            {
                myXdcam = new CalsaVel.RaldaVo.XDCAMExp.Controller();
                Start(myXdcam);
            }
            myXdcam.ExportToDevice();
        }

        private static string Name(char[] chars)
        {
            int end = Array.IndexOf(chars, '\0');
            return new string(chars, 0, end < 0 ? chars.Length : end);
        }

        // ---- IGeneralHost

        public void AddMedia(string fileName) { myVegas.Project.MediaPool.AddMedia(fileName); }
        public void AddMediaToProjectMedia(string fileName) { myVegas.Project.MediaPool.AddMedia(fileName); }
        public void FormatNanosAsPosition(long nanos, StringBuilder formattedNanos, int cch) { formattedNanos.Append(Timecode.FromNanos(nanos).ToString()); }
        public void FormatNanosAsLength(long nanos, StringBuilder formattedNanos, int cch) { formattedNanos.Append(Timecode.FromNanos(nanos).ToString()); }
        public void OpenMediaInTrimmer(int count, CalsaVel.RaldaVo.DeviceExp.ClipInfo[] mediaClips)
        {
            for (int i = 0; i < count; i++)
                myVegas.OpenFile(Name(mediaClips[i].fileName));
        }
        public void GetMediaInfo(string fileName, StringBuilder info, int cch)
        {
            FileInfo file = new FileInfo(fileName);
            info.Append(file.Name + "  " + (file.Exists ? file.Length + " bytes, " + file.LastWriteTime : "offline"));
        }
        public void OpenMediaByHostAppPreference(int count, CalsaVel.RaldaVo.DeviceExp.ClipInfo[] mediaClips) { OpenMediaInTrimmer(count, mediaClips); }
        public void GetUsingCustomAppColors(out uint val) { val = 0; }
        public void GetCustomAppColor(uint syscolor, out uint argb) { argb = 0; }

        // ---- IFileIOHost: this host decodes no video, so there are no thumbnails and no lengths.

        public void GetIVideoReader(string fileName, out IVideoReader reader, out int realHR) { reader = null; realHR = unchecked((int)0x80004001); }
        public bool GetUMID(string fileName, out RawUmid umid) { umid = new RawUmid(); return false; }
        public void GetMediaInfoDetails(string fileName, ref ImportMediaDetails details)
        {
            details.ntLength = 0;
            details.iAudioStreams = 1;
            details.iVideoStreams = 1;
        }
        public void ImportM2TFiles(int count, ImportFileInfo[] mediaClips, string destFileName, IImportStatus statusCallback)
        {
            using (FileStream output = File.Create(destFileName))
            {
                for (int i = 0; i < count; i++)
                {
                    int canceled;
                    statusCallback.GetCancel(out canceled);
                    if (canceled != 0)
                        break;
                    using (FileStream input = File.OpenRead(Name(mediaClips[i].fileName)))
                        input.CopyTo(output);
                    statusCallback.SetProgress(i + 1, count);
                }
            }
        }
        public void ImportMergeAVIFiles(int count, ImportFileInfo[] mediaClips, string destFileName, IImportStatus statusCallback)
        {
            ImportM2TFiles(count, mediaClips, destFileName, statusCallback);
        }

        // ---- IPreviewHost

        public bool Start(string fileName, bool listMode) { myVegas.PreviewStart(fileName); myPreviewing = true; return true; }
        public bool Start(string fileName, bool listMode, long ntStart, long ntLength) { return Start(fileName, listMode); }
        public bool Stop() { myVegas.PreviewStop(); myPreviewing = false; return true; }
        public bool IsPreviewing() { return myPreviewing; }

        // ---- IProgManHost

        public void StartWorker(ProgManWorkerBase worker) { worker.Start(); }
        public void ShowProgress(string description, int percentageDone) { }
    }
}

// Stands in for: the host application's native engine behind IVegasCOM: the open project, the string table
// behind LRZ, preferences, license state, transport, render and upload services, and its window services
// (errors, help, plexiglass, dock views).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class HostEngine : EngineObject
    {
        public const string AppName = "Host";

        /// <summary>The API object over this engine; events go to it.</summary>
        public Vegas Vegas;
        /// <summary>The window that shows dock views, errors and dialogs; null when running without one.</summary>
        public IHostWindow Window;

        public ProjectEngine Project;
        public readonly RenderEngine Renderers;
        public readonly UploadService Upload;
        public readonly PlugInCatalog PlugIns = new PlugInCatalog();
        public readonly List<string> Log = new List<string>();
        public readonly List<string> RecentProjects = new List<string>();
        private readonly Dictionary<string, string> myStrings = new Dictionary<string, string>();

        public long CursorPosition, LoopStart, LoopLength, SelectionStart, SelectionLength;
        public bool LoopMode, IsPlaying;

        public HostEngine()
        {
            Project = new ProjectEngine(this);
            Renderers = new RenderEngine(this);
            Upload = new UploadService(this);
            LoadStrings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings.txt"));
            // the host's default length of its recent-files list
            COM.SetPreferenceUInt(TPreferenceUnsignedIntType.QuickfileMaxFiles, 4);
        }

        /// <summary>The IVegasCOM object to hand to the Vegas constructor.</summary>
        public IVegasCOM COM
        {
            get { return ComDispatch.Create<IVegasCOM>(this); }
        }

        public void Fire(VegasEventID id, object comArgs)
        {
            Vegas?.FireEvent(id, comArgs);
        }

        public void ProjectChanged()
        {
            Window?.ProjectChanged();
        }

        // ---- string table behind LRZ: "key=value" lines, "\n" for line breaks

        public void LoadStrings(string path)
        {
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("#"))
                    continue;
                myStrings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
        }

        public void LRZ(string key, int lcid, out string value)
        {
            if (!myStrings.TryGetValue(key, out value))
                value = key;
        }

        public void LogEvent(string message)
        {
            lock (Log)
                Log.Add(message);
            Console.Error.WriteLine(message);
        }

        // ---- projects

        public void GetProjectCOM(out IProjectCOM projectCOM)
        {
            projectCOM = Project == null ? null : ComDispatch.Create<IProjectCOM>(Project);
        }

        public void NewProject(out IProjectCOM projectCOM)
        {
            if (Project != null)
                CloseProject(Project);
            Project = new ProjectEngine(this);
            GetProjectCOM(out projectCOM);
            Fire(VegasEventID.ProjectOpened, null);
        }

        public int OpenProject(string path)
        {
            ProjectData data;
            try
            {
                data = ProjectEngine.Load(path);
            }
            catch (Exception ex)
            {
                LogEvent("OpenProject " + path + ": " + ex.Message);
                return unchecked((int)0x80004005);
            }
            if (Project != null)
                CloseProject(Project);
            Project = new ProjectEngine(this) { Data = data };
            Project.SetNextID(Project.MaxID() + 1);
            RecentProjects.Remove(path);
            RecentProjects.Insert(0, path);
            Fire(VegasEventID.ProjectOpened, null);
            return 0;
        }

        /// <summary>Opens a project file, or puts a media file into the project (media pool and timeline).</summary>
        public int OpenFile(string path)
        {
            try
            {
                ProjectEngine.Load(path);
            }
            catch (Exception)
            {
                return ImportFile(path, true, false);
            }
            return OpenProject(path);
        }

        public int ImportFile(string path, bool addToTimeline, bool asTake)
        {
            if (!File.Exists(path))
                return unchecked((int)0x80070002);
            uint mediaID;
            MetaPathType metaType;
            Project.Media.AddToPool(path, true, out mediaID, out metaType);
            if (addToTimeline)
                Project.Tracks.AddMediaEvent(mediaID, CursorPosition);
            return 0;
        }

        public void CloseProject(ProjectEngine project)
        {
            if (project != Project)
                return;
            Project = null;
            Fire(VegasEventID.ProjectClosed, null);
        }

        public void GetRecentProjectPath(int index, out string path)
        {
            path = index < RecentProjects.Count ? RecentProjects[index] : "";
        }

        // ---- application

        public void GetAppCultureName(out string cultureName) { cultureName = CultureInfo.CurrentUICulture.Name; }
        public int GetLanguageID() { return CultureInfo.CurrentUICulture.LCID; }

        public void GetApplicationDataPath(int specialFolder, out string path)
        {
            path = Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)specialFolder), AppName);
            Directory.CreateDirectory(path);
        }

        public void GetInstallationDirectory(out string path) { path = AppDomain.CurrentDomain.BaseDirectory; }

        public void GetAppNames(out string shortName, out string longName)
        {
            shortName = AppName;
            longName = "Host application stand-in";
        }

        public void GetVersionInfo(out int major, out int minor, out int patch)
        {
            Version v = typeof(HostEngine).Assembly.GetName().Version;
            major = v.Major;
            minor = v.Minor;
            patch = v.Build;
        }

        /// <summary>No licence is sold here: the stand-in reports an unpaid (trial) installation.</summary>
        public void GetLicenseState(out bool isTrial, out bool isDemo, out bool isSubscription)
        {
            isTrial = true;
            isDemo = false;
            isSubscription = false;
        }

        public void GetTrackColor(int colorID, out uint argb)
        {
            uint[] palette = { 0xFF3C6E9F, 0xFF9F3C3C, 0xFF3C9F5A, 0xFF9F8A3C, 0xFF7A3C9F, 0xFF3C9F9A, 0xFF9F5F3C, 0xFF6E6E6E };
            argb = palette[Math.Abs(colorID) % palette.Length];
        }

        // ---- window services

        public void GetMainWindowHandle(out IntPtr hwnd) { hwnd = Window == null ? IntPtr.Zero : Window.Handle; }
        public void GetScaleFactor(out double scale) { scale = 1.0; }
        public void GetSplitterWidth(out int width) { width = 4; }

        public void ShowError(string message, string details)
        {
            LogEvent("Error: " + message + (string.IsNullOrEmpty(details) ? "" : " - " + details));
            if (Window != null)
                Window.ShowError(message, details);
        }

        /// <summary>The stand-in has no help files: the topic is logged and reported as not shown.</summary>
        public int ShowHelp(IntPtr hwnd, uint helpID)
        {
            LogEvent("Help topic " + helpID + " requested");
            return 1;
        }

        public void ShowContextHelp(int helpID) { ShowHelp(IntPtr.Zero, (uint)helpID); }

        public void CreatePlexiglass(bool showProgress) { Window?.SetBlocked(true); }
        public void DestroyPlexiglass() { Window?.SetBlocked(false); }

        public void ShowDockView(object dockView, bool activate) { Window?.ShowDockView((Control)dockView, activate); }
        public void CloseDockView(object dockView) { Window?.CloseDockView((Control)dockView); }

        public void UpdateUI() { ProjectChanged(); }
        public void WaitForIdle() { Application.DoEvents(); }
        public void PostFrameCommand(uint commandID) { LogEvent("Frame command " + commandID); }
        public void SuppressUndoBlockCheck(bool suppress) { Values["SuppressUndoBlockCheck"] = suppress; }
        /// <summary>The progress manager's cancel: stops the running render.</summary>
        public void CancelProgMan() { LogEvent("Progress canceled"); Renderers.Cancel(); }
        public void SignalNewListOfSyncFiles() { LogEvent("New list of sync files"); }
        public void VATrack(string category, string action, string label, string value) { LogEvent("Track: " + category + "/" + action + "/" + label + "/" + value); }
        public void TutorNotify(uint tutorID) { LogEvent("Tutor " + tutorID); }
        public void PreviewStart(string path) { LogEvent("Preview " + path); }
        public void PreviewStop() { LogEvent("Preview stopped"); }
        public void FileAction(string action, string path) { LogEvent(action + " " + path); }
        /// <summary>The picture types the host imports, comma-separated with dots.</summary>
        public void GetImageExtensions(out string extensions) { extensions = ".bmp,.gif,.jpg,.jpeg,.png,.tif,.tiff"; }
        /// <summary>Every media type the host imports (pictures, video, audio), comma-separated with dots.</summary>
        public void GetFileExtensions(out string extensions)
        {
            GetImageExtensions(out extensions);
            extensions += ",.avi,.mov,.mp4,.m4v,.mxf,.mts,.m2ts,.wmv,.mpg,.mpeg,.wav,.mp3,.aac,.m4a,.flac,.ogg,.wma,.aif,.aiff";
        }

        /// <summary>Asks for a file and opens it (a project, or media into the pool).</summary>
        public int ShowOpenFileDialog()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                DialogResult result = dlg.ShowDialog(Window as IWin32Window);
                if (result == DialogResult.OK)
                    OpenFile(dlg.FileName);
                return (int)result;
            }
        }

        // ---- transport and selection

        public void GetCursorPosition(out long nanos) { nanos = CursorPosition; }
        public void SetCursorPosition(long nanos) { CursorPosition = Math.Max(0, nanos); Fire(VegasEventID.TimeCursorPositionChanged, null); }
        /// <summary>
        /// GetPlayCursorPosition reports CursorPosition, the same value GetCursorPosition gives,
        /// even while IsPlaying is set. The host it imitates reports a separate playback position
        /// that moves while the project plays.
        /// </summary>
        public void GetPlayCursorPosition(out long nanos) { nanos = CursorPosition; }
        public void GetIsPlaying(out bool playing) { playing = IsPlaying; }
        public void Play() { IsPlaying = true; Fire(VegasEventID.PlaybackStarted, null); }
        public void Pause() { IsPlaying = false; }
        public void Stop() { IsPlaying = false; Fire(VegasEventID.PlaybackStopped, null); }
        public void ViewCursor(bool center) { ProjectChanged(); }

        public void GetLoopRegion(out long start, out long length, out bool loopMode)
        {
            start = LoopStart;
            length = LoopLength;
            loopMode = LoopMode;
        }

        public void GetSelection(out long start, out long length)
        {
            start = SelectionStart;
            length = SelectionLength;
        }

        // ---- plug-ins

        public void GetPlugInRoot(PlugInType type, out uint nodeID) { nodeID = PlugIns.Root(type); }
        public void GetPlugInChildCount(uint nodeID, out int count) { count = PlugIns.Get(nodeID).Children.Count; }
        public void GetPlugInChild(uint nodeID, int index, out uint childID) { childID = PlugIns.Get(nodeID).Children[index]; }
        public void GetPlugInPresetCount(uint nodeID, out int count) { count = PlugIns.Get(nodeID).Presets.Count; }
        public void GetPlugInPresetName(uint nodeID, int index, out string name) { name = PlugIns.Get(nodeID).Presets[index]; }

        public void GetPlugInInfo(uint nodeID, out string name, out string uniqueID, out Guid classID, out string group, out PlugInType type, out uint flags)
        {
            PlugInCatalog.Node node = PlugIns.Get(nodeID);
            name = node.Name;
            uniqueID = node.UniqueID;
            classID = node.ClassID;
            group = node.Group;
            type = node.Type;
            flags = node.Flags;
        }

        // ---- rendering and upload

        public void CreateRendererEnumCOM(out IRendererEnumCOM enumCOM) { enumCOM = ComDispatch.Create<IRendererEnumCOM>(Renderers); }
        public void CreateRendererLoadCOM(out IRendererLoadCOM loadCOM) { loadCOM = ComDispatch.Create<IRendererLoadCOM>(Renderers); }
        public int Render(IRenderArgs args, out RenderStatus status) { return Renderers.Render(args, out status); }
        public int BeginRender(IRenderArgs args) { return Renderers.BeginRender(args); }

        public void UploadToOFACommunity(uint communityID, string file, string title, string description, string tags, bool isPrivate)
        {
            Upload.Start(communityID, file, title, description, tags, isPrivate);
        }

        public void CancelUpload() { Upload.Cancel(); }
    }

    /// <summary>What the engine needs of the host's main window.</summary>
    public interface IHostWindow
    {
        IntPtr Handle { get; }
        void ProjectChanged();
        void ShowError(string message, string details);
        void SetBlocked(bool blocked);
        void ShowDockView(Control dockView, bool activate);
        void CloseDockView(Control dockView);
    }
}

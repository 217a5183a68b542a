// Stands in for: the host application's project engine behind IProjectCOM: the open project's tracks, bus
// tracks, groups, undo history, time conversions, video settings and file state, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class ProjectEngine : EngineObject
    {
        public const long UnitsPerSecond = 10000000;

        public readonly HostEngine Host;
        public ProjectData Data = new ProjectData();
        public bool IsModified;

        private uint myNextID = 1;
        private int myUndoDepth;
        private ProjectData myUndoSnapshot;
        private string myUndoLabel;
        private readonly Stack<KeyValuePair<string, ProjectData>> myUndo = new Stack<KeyValuePair<string, ProjectData>>();
        private readonly Stack<KeyValuePair<string, ProjectData>> myRedo = new Stack<KeyValuePair<string, ProjectData>>();

        public readonly TrackEngine Tracks;
        public readonly EventEngine Events;
        public readonly MediaEngine Media;

        public ProjectEngine(HostEngine host)
        {
            Host = host;
            Tracks = new TrackEngine(this);
            Events = new EventEngine(this);
            Media = new MediaEngine(this);
        }

        public uint NextID()
        {
            return myNextID++;
        }

        /// <summary>Marks a change of the project; the host redraws its views.</summary>
        public void Changed()
        {
            IsModified = true;
            Host.ProjectChanged();
        }

        // ---- COM objects of the project

        public void CreateTrackCOM(out ITrackCOM trackCOM) { trackCOM = ComDispatch.Create<ITrackCOM>(Tracks); }
        public void CreateEventCOM(out IEventCOM eventCOM) { eventCOM = ComDispatch.Create<IEventCOM>(Events); }
        public void CreateMediaCOM(out IMediaCOM mediaCOM) { mediaCOM = ComDispatch.Create<IMediaCOM>(Media); }
        public void CreateGroupCOM(out IGroupCOM groupCOM) { groupCOM = ComDispatch.Create<IGroupCOM>(new GroupEngine(this)); }
        public void CreateMediaBinCOM(out IMediaBinCOM mediaBinCOM) { mediaBinCOM = ComDispatch.Create<IMediaBinCOM>(new MediaBinEngine(this)); }
        public void CreateBusTrackCOM(out IBusTrackCOM busTrackCOM) { busTrackCOM = ComDispatch.Create<IBusTrackCOM>(new EngineObject(Values)); }
        public void CreateVideoMotionCOM(out IVideoMotionCOM videoMotionCOM) { videoMotionCOM = ComDispatch.Create<IVideoMotionCOM>(new VideoMotionEngine(this)); }
        public void GetMarkerCOM(MarkerType type, out IMarkerCOM markerCOM) { markerCOM = ComDispatch.Create<IMarkerCOM>(new MarkerEngine(this, type, 0)); }
        public void CreateGeneratedMedia(string plugInUniqueID, string preset, out uint mediaID) { Media.CreateGenerated(plugInUniqueID, preset, out mediaID); }

        // ---- tracks

        public void GetTrackCount(out int count) { count = Data.Tracks.Count; }

        public void GetTrackID(int index, out uint trackID, out int mediaType)
        {
            TrackData t = Data.Tracks[index];
            trackID = t.ID;
            mediaType = (int)t.Type;
        }

        public void AddTrack(MediaType type, int index, out uint trackID, out int newIndex)
        {
            TrackData t = new TrackData { ID = NextID(), Type = type };
            newIndex = (index < 0 || index > Data.Tracks.Count) ? Data.Tracks.Count : index;
            Data.Tracks.Insert(newIndex, t);
            trackID = t.ID;
            Changed();
        }

        public void AddAdjustmentTrack(ref int index, out uint trackID)
        {
            int newIndex;
            AddTrack(MediaType.Video, index, out trackID, out newIndex);
            Data.Track(trackID).IsAdjustment = true;
            index = newIndex;
        }

        public void RemoveTrack(uint trackID)
        {
            Data.Tracks.Remove(Data.Track(trackID));
            Changed();
        }

        public void DuplicateTrack(uint trackID, int index, out uint newTrackID, out int mediaType)
        {
            ProjectData copy = Data.Copy();
            TrackData t = copy.Track(trackID);
            t.ID = NextID();
            foreach (EventData e in t.Events)
                e.ID = NextID();
            Data.Tracks.Insert(Math.Max(0, Math.Min(index, Data.Tracks.Count)), t);
            newTrackID = t.ID;
            mediaType = (int)t.Type;
            Changed();
        }

        public void GetBusTrackCount(BusType type, out int count) { count = 0; }
        public void GetTrackGroupsCount(out int count) { count = 0; }

        public void GetEventGroupCount(out int count) { count = Data.Groups.Count; }
        public void GetEventGroupID(int index, out uint groupID) { groupID = Data.Groups[index].ID; }

        // ---- undo: a block keeps a copy of the project taken at its start

        public int IsInUndoBlock() { return myUndoDepth > 0 ? 0 : 1; }

        public int StartUndoBlock(string label)
        {
            if (myUndoDepth++ == 0)
            {
                myUndoSnapshot = Data.Copy();
                myUndoLabel = label;
            }
            return 0;
        }

        public void FinishUndoBlock(bool cancel, bool keep)
        {
            if (myUndoDepth == 0 || --myUndoDepth > 0)
                return;
            if (cancel)
            {
                Data = myUndoSnapshot;
            }
            else
            {
                myUndo.Push(new KeyValuePair<string, ProjectData>(myUndoLabel, myUndoSnapshot));
                myRedo.Clear();
            }
            myUndoSnapshot = null;
            Changed();
        }

        public void Undo()
        {
            if (myUndo.Count == 0)
                return;
            KeyValuePair<string, ProjectData> step = myUndo.Pop();
            myRedo.Push(new KeyValuePair<string, ProjectData>(step.Key, Data));
            Data = step.Value;
            Changed();
        }

        public void Redo()
        {
            if (myRedo.Count == 0)
                return;
            KeyValuePair<string, ProjectData> step = myRedo.Pop();
            myUndo.Push(new KeyValuePair<string, ProjectData>(step.Key, Data));
            Data = step.Value;
            Changed();
        }

        // ---- time (units of 100 ns)

        public void FrameCountToNano(long frames, out long nanos)
        {
            nanos = (long)Math.Round(frames * UnitsPerSecond / Data.FrameRate);
        }

        public void NanoToFrameCount(long nanos, out long frames)
        {
            frames = (long)Math.Floor(nanos * Data.FrameRate / UnitsPerSecond + 1e-6);
        }

        public void SnapNanosToFrame(ref long nanos, double fps)
        {
            if (fps <= 0)
                fps = Data.FrameRate;
            long frames = (long)Math.Round(nanos * fps / UnitsPerSecond);
            nanos = (long)Math.Round(frames * UnitsPerSecond / fps);
        }

        public void NanoToString(long nanos, RulerFormat format, bool isPosition, out string timestamp)
        {
            if (format == RulerFormat.Unknown)
                format = Data.RulerFormat;
            bool negative = nanos < 0;
            long abs = Math.Abs(nanos);
            long frames;
            switch (format)
            {
                case RulerFormat.Seconds:
                    timestamp = (nanos / (double)UnitsPerSecond).ToString("0.000", CultureInfo.InvariantCulture);
                    return;
                case RulerFormat.AbsoluteFrames:
                    NanoToFrameCount(nanos, out frames);
                    timestamp = frames.ToString(CultureInfo.InvariantCulture);
                    return;
                case RulerFormat.Time:
                    TimeSpan ts = TimeSpan.FromTicks(abs);
                    timestamp = (negative ? "-" : "") + string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:000}",
                        (int)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    return;
                default:
                    NanoToFrameCount(abs, out frames);
                    int fps = (int)Math.Round(Data.FrameRate);
                    long secs = frames / fps;
                    timestamp = (negative ? "-" : "") + string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}",
                        secs / 3600, (secs / 60) % 60, secs % 60, frames % fps);
                    return;
            }
        }

        public void StringToNano(string timestamp, RulerFormat format, bool isPosition, out long nanos)
        {
            if (format == RulerFormat.Unknown)
                format = Data.RulerFormat;
            string s = timestamp.Trim();
            bool negative = s.StartsWith("-");
            s = s.TrimStart('-');
            string[] parts = s.Split(':');
            if (format == RulerFormat.AbsoluteFrames)
            {
                FrameCountToNano(long.Parse(s, CultureInfo.InvariantCulture), out nanos);
            }
            else if (parts.Length == 4)
            {
                // hh:mm:ss:ff
                int fps = (int)Math.Round(Data.FrameRate);
                long secs = long.Parse(parts[0]) * 3600 + long.Parse(parts[1]) * 60 + long.Parse(parts[2]);
                FrameCountToNano(secs * fps + long.Parse(parts[3]), out nanos);
            }
            else
            {
                double seconds = 0;
                foreach (string p in parts)
                    seconds = seconds * 60 + double.Parse(p, CultureInfo.InvariantCulture);
                nanos = (long)Math.Round(seconds * UnitsPerSecond);
            }
            if (negative)
                nanos = -nanos;
        }

        public void GetLength(out long nanos) { nanos = Data.Length; }

        public void InsertTime(long start, long length)
        {
            foreach (TrackData t in Data.Tracks)
                foreach (EventData e in t.Events)
                    if (e.Start >= start)
                        e.Start += length;
            foreach (MarkerData m in Data.Markers)
                if (m.MediaID == 0 && m.Position >= start)
                    m.Position += length;
            Changed();
        }

        public void GetRulerFormat(out RulerFormat format) { format = Data.RulerFormat; }

        // ---- file

        public void GetFilePath(out string path) { path = Data.FilePath; }
        public void GetIsModified(out bool modified) { modified = IsModified; }
        public void GetIsUntitled(out bool untitled) { untitled = string.IsNullOrEmpty(Data.FilePath); }

        public int SaveProject(string path)
        {
            try
            {
                using (FileStream fs = File.Create(path))
                    new BinaryFormatter().Serialize(fs, Data);
                Data.FilePath = path;
                IsModified = false;
                return 0;
            }
            catch (Exception ex)
            {
                Host.LogEvent("SaveProject: " + ex.Message);
                return unchecked((int)0x80004005);
            }
        }

        /// <summary>Reads a project file written by SaveProject.</summary>
        public static ProjectData Load(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                ProjectData data = (ProjectData)new BinaryFormatter().Deserialize(fs);
                data.FilePath = path;
                return data;
            }
        }

        public void GetDefaultRenderPath(out string path)
        {
            path = string.IsNullOrEmpty(Data.FilePath) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                                       : Path.GetDirectoryName(Path.GetFullPath(Data.FilePath));
        }

        public void GetSummary(out string title, out string artist, out string comments)
        {
            title = Data.Title;
            artist = Data.Artist;
            comments = Data.Comments;
        }

        public void ReadProject(string path, IProjectProgressUpdateCOM progress, out IProjectCOM projectCOM)
        {
            ProjectEngine other = new ProjectEngine(Host);
            try
            {
                other.Data = Load(path);
                other.myNextID = other.MaxID() + 1;
                progress?.UpdatePercentComplete(100);
                projectCOM = ComDispatch.Create<IProjectCOM>(other);
            }
            catch (Exception)
            {
                projectCOM = null;
            }
        }

        public void CloneProject(IProjectProgressUpdateCOM progress, out IProjectCOM projectCOM)
        {
            ProjectEngine other = new ProjectEngine(Host) { Data = Data.Copy(), myNextID = myNextID };
            progress?.UpdatePercentComplete(100);
            projectCOM = ComDispatch.Create<IProjectCOM>(other);
        }

        public uint MaxID()
        {
            long max = 0;
            foreach (TrackData t in Data.Tracks)
            {
                max = Math.Max(max, t.ID);
                foreach (EventData e in t.Events)
                    max = Math.Max(max, e.ID);
            }
            foreach (MediaData m in Data.Media)
            {
                max = Math.Max(max, m.ID);
                foreach (StreamData s in m.Streams)
                    max = Math.Max(max, s.ID);
            }
            foreach (MarkerData m in Data.Markers)
                max = Math.Max(max, m.ID);
            foreach (GroupData g in Data.Groups)
                max = Math.Max(max, g.ID);
            return (uint)max;
        }

        public void SetNextID(uint next) { myNextID = next; }

        public void Close() { Host.CloseProject(this); }

        // ---- video

        public int ProjectVideoWidth { get { return Data.Width; } }
        public int ProjectVideoHeight { get { return Data.Height; } }
        public double ProjectVideoPixelAspect { get { return Data.PixelAspect; } }

        public void GetVideoProperties(out int width, out int height, out double fps, out VideoFieldOrder fieldOrder, out double pixelAspect)
        {
            width = Data.Width;
            height = Data.Height;
            fps = Data.FrameRate;
            fieldOrder = Data.FieldOrder;
            pixelAspect = Data.PixelAspect;
        }

        public void SetVideoProperties(int width, int height, double fps, VideoFieldOrder fieldOrder, double pixelAspect)
        {
            if (width <= 0 || height <= 0 || fps <= 0 || pixelAspect <= 0)
                throw new ArgumentOutOfRangeException();
            Data.Width = width;
            Data.Height = height;
            Data.FrameRate = fps;
            Data.FieldOrder = fieldOrder;
            Data.PixelAspect = pixelAspect;
            Changed();
        }

        public void GetVideoFormat(out PixelFormat pixelFormat, out Stereo3DOutputMode stereo3DMode, out bool stereo3DSwap, out VideoOutputRotation rotation)
        {
            pixelFormat = Data.PixelFormat;
            stereo3DMode = Data.Stereo3DMode;
            stereo3DSwap = Data.Stereo3DSwap;
            rotation = Data.Rotation;
        }

        /// <summary>The stand-in has no channel mapping dialog.</summary>
        public int ShowMultichannelMappingDialog(IntPtr owner) { return 1; }
    }
}

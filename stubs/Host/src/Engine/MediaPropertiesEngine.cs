// Stands in for: the host application's media properties provider (IMediaProperties) that it hands to the
// "MediaProperties" command: the files of the open project's media pool, their streams' properties read
// from the engine's media data, and the edits applied back to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CalsaVel.Vegas;

namespace Host.Engine
{
    /// <summary>
    /// Serves the project's media pool files, leaving out subclips, to a caller that first picks a
    /// file and stream with PrepareAudio, PrepareVideo, PrepareTimecode or PrepareStreamApply,
    /// after which the parameterless getters read that shared selection. Most setters throw unless
    /// called between PrepareStreamApply and FinishStreamApply, and record values per stream ID.
    /// Getters return a recorded value or a fixed default, and many lists, formats and depths here
    /// are fixed values rather than read from the file. FinishStreamApply copies only frame rate,
    /// pixel aspect, width and height into the stream, first keeping the stream's earlier frame
    /// rate and pixel aspect as the original values. FinishApply marks the project changed and
    /// raises a media pool changed event. SaveProfile appends a line to a profiles file.
    /// </summary>
    public class MediaPropertiesEngine : IMediaProperties
    {
        private static readonly double[] FrameRates = { 12, 12.5, 15000.0 / 1001, 15, 24000.0 / 1001, 24, 25, 30000.0 / 1001, 50, 60000.0 / 1001 };
        private static readonly double[] PixelAspectRatios = { 1.0, 1.3333, 0.9091, 1.2121, 1.0926, 1.4568 };

        private readonly ProjectEngine myProject;
        private readonly List<MediaData> myMedia;
        // per stream: the values set by an apply, and the file's own values
        private readonly Dictionary<uint, Dictionary<string, object>> mySettings = new Dictionary<uint, Dictionary<string, object>>();
        private MediaData myMediaData;
        private StreamData myStream;
        private bool myApplying;

        public MediaPropertiesEngine(ProjectEngine project)
        {
            myProject = project;
            myMedia = project == null ? new List<MediaData>() : project.Data.Media.Where(m => m.MetaType != MetaPathType.Subclip).ToList();
        }

        private MediaData Media(string fileName)
        {
            MediaData m = myMedia.Find(x => x.Path == fileName);
            if (m == null)
                throw new ArgumentException("no media " + fileName);
            return m;
        }

        private void Select(string fileName, uint rawIndex)
        {
            myMediaData = Media(fileName);
            if (rawIndex >= myMediaData.Streams.Count)
                throw new ArgumentOutOfRangeException("rawIndex");
            myStream = myMediaData.Streams[(int)rawIndex];
        }

        private T Value<T>(string name, T fileValue)
        {
            Dictionary<string, object> settings;
            object value;
            return mySettings.TryGetValue(myStream.ID, out settings) && settings.TryGetValue(name, out value) ? (T)value : fileValue;
        }

        private void Set(string name, object value)
        {
            if (!myApplying)
                throw new InvalidOperationException("IMediaProperties: Set" + name + " outside PrepareStreamApply/FinishStreamApply");
            Dictionary<string, object> settings;
            if (!mySettings.TryGetValue(myStream.ID, out settings))
                mySettings[myStream.ID] = settings = new Dictionary<string, object>();
            settings[name] = value;
        }

        private static string Duration(long units) { return TimeSpan.FromTicks(units).ToString(@"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture); }

        // ---- files and streams

        public void GetMediaFiles(out string[] mediaFiles) { mediaFiles = myMedia.Select(m => m.Path).ToArray(); }

        public void GetMediaInfo(string fileName, out string mediaInfo, bool showDebugInfo)
        {
            MediaData m = Media(fileName);
            mediaInfo = "General" + Environment.NewLine + "  File: " + m.Path + Environment.NewLine + "  Duration: " + Duration(m.Length);
            foreach (StreamData s in m.Streams)
                mediaInfo += Environment.NewLine + s.Type + Environment.NewLine + (s.Type == MediaType.Video
                    ? string.Format(CultureInfo.InvariantCulture, "  {0}x{1}, {2:F3} fps", s.Width, s.Height, s.FrameRate)
                    : string.Format(CultureInfo.InvariantCulture, "  {0} Hz, {1} channels", s.SampleRate, s.Channels));
            if (showDebugInfo)
                mediaInfo += Environment.NewLine + "Debug" + Environment.NewLine + "  Media ID: " + m.ID;
        }

        public void ShowMetaData(string fileName, out bool showMetaData) { showMetaData = Media(fileName).Metadata.Count > 0; }
        public void GetMetaData(string fileName, out string metaData) { metaData = string.Join(Environment.NewLine, Media(fileName).Metadata.Select(kv => kv.Key + ":" + Environment.NewLine + "  " + kv.Value.Length + " bytes")); }
        public void ShowDebugInfo(out bool showDebugInfo) { showDebugInfo = false; }
        public void ShowStreamInfo(string fileName, out bool showStreamInfo) { showStreamInfo = Media(fileName).Streams.Count > 0; }
        public void ShowMediaInfo(string fileName, out bool showMediaInfo) { showMediaInfo = Media(fileName).MetaType != MetaPathType.Generator; }
        public void GetStreamCount(string fileName, out uint streams) { streams = (uint)Media(fileName).Streams.Count; }
        public void GetFileDescription(string fileName, out string fileTitle) { fileTitle = Path.GetFileName(fileName); }

        public void GetStreamDescription(string fileName, uint rawIndex, out string streamTitle, out MediaStreamType streamType)
        {
            Select(fileName, rawIndex);
            if (myStream.Type == MediaType.Audio)
                streamType = MediaStreamType.Audio;
            else if (myMediaData.MetaType == MetaPathType.Generator)
                streamType = MediaStreamType.Generator;
            else
                streamType = myStream.FrameRate == 0 ? MediaStreamType.Image : MediaStreamType.Video;
            streamTitle = Path.GetFileName(fileName) + " #" + (rawIndex + 1);
        }

        // ---- audio

        public void PrepareAudio(string fileName, uint rawIndex) { Select(fileName, rawIndex); }
        public void GetAudioFormat(out string format) { format = Path.GetExtension(myMediaData.Path).TrimStart('.').ToUpperInvariant() + " audio"; }
        public void GetAudioSamplingRate(out uint samplingRate) { samplingRate = myStream.SampleRate; }
        public void GetAudioBitRate(out uint bitRate) { bitRate = myStream.SampleRate * (uint)myStream.Channels * 16; }
        public void GetAudioChannels(out string channels) { channels = myStream.Channels == 2 ? "Stereo" : myStream.Channels + " channels"; }
        public void GetAudioBitDepth(out uint bitDepth) { bitDepth = 16; }
        public void GetAudioDuration(out string duration) { duration = Duration(myStream.Length); }

        // ---- video

        public void PrepareVideo(string fileName, uint rawIndex) { Select(fileName, rawIndex); }
        public void GetVideoFormat(out string format) { format = Path.GetExtension(myMediaData.Path).TrimStart('.').ToUpperInvariant() + " video"; }
        public void GetVideoResolution(out uint x, out uint y) { x = (uint)myStream.Width; y = (uint)myStream.Height; }

        public void SetVideoResolution(uint x, uint y, double pixelAspectRatio)
        {
            Set("Width", (int)x);
            Set("Height", (int)y);
            Set("PixelAspect", pixelAspectRatio);
        }

        public void GetVideoBitDepth(out string bitDepth) { bitDepth = "8 bit"; }
        public void GetVideoPixelFormat(out string pixelFormat) { pixelFormat = "4:2:0"; }
        public void GetVideoDuration(out string duration) { duration = Duration(myStream.Length); }
        public void GetVideoFrameRates(out double[] frameRates) { frameRates = (double[])FrameRates.Clone(); }
        public void GetVideoFrameRate(out double frameRate, out double originalFrameRate) { frameRate = myStream.FrameRate; originalFrameRate = Value("OriginalFrameRate", myStream.FrameRate); }
        public void SetVideoFrameRate(double frameRate) { Set("FrameRate", frameRate); }
        public void GetVideoScanTypes(out int[] scanTypes) { scanTypes = new[] { -1, 0, 1, 2 }; }
        public void GetVideoScanType(out int scanType, out int originalScanType) { scanType = Value("ScanType", 0); originalScanType = 0; }
        public void SetVideoScanType(int scanType) { Set("ScanType", scanType); }
        public void GetVideoPixelAspectRatios(out double[] pixelAspectRatios) { pixelAspectRatios = (double[])PixelAspectRatios.Clone(); }
        public void GetVideoPixelAspectRatio(out double par, out double originalPar) { par = myStream.PixelAspect; originalPar = Value("OriginalPixelAspect", myStream.PixelAspect); }
        public void SetVideoPixelAspectRatio(double par) { Set("PixelAspect", par); }
        public void GetVideoAlphaTypes(out int[] alphaTypes) { alphaTypes = new[] { -1, 0, 1, 2 }; }
        public void GetVideoAlphaType(out int alphaType, out int originalAlphaType) { alphaType = Value("AlphaType", 0); originalAlphaType = 0; }
        public void SetVideoAlphaType(int alphaChannel) { Set("AlphaType", alphaChannel); }
        public void GetVideoBackgroundColor(out uint backgroundColor) { backgroundColor = Value("BackgroundColor", 0xFF000000u); }
        public void SetVideoBackgroundColor(uint backgroundColor) { Set("BackgroundColor", backgroundColor); }
        public void GetVideoOcioColorSpaces(out string[] ocioColorSpaces, out int[] ocioColorSpacesIdx) { ocioColorSpaces = new[] { "sRGB", "Rec.709" }; ocioColorSpacesIdx = new[] { 0, 1 }; }
        public void GetVideoOcioColorSpace(out int ocioColorSpaceIdx, out int originalOcioColorSpaceIdx) { ocioColorSpaceIdx = Value("OcioColorSpace", 0); originalOcioColorSpaceIdx = 0; }
        public void SetVideoOcioColorSpace(int ocioColorSpaceIdx, int ocioTransfer) { Set("OcioColorSpace", ocioColorSpaceIdx); Set("OcioTransfer", ocioTransfer); }
        public void GetVideoOcioTransfers(out string[] ocioTransfers, out int[] ocioTransfersIdx) { ocioTransfers = new[] { "Default" }; ocioTransfersIdx = new[] { 0 }; }
        public void GetVideoOcioTransfer(out int ocioTransfer, out int originalOcioTransfer) { ocioTransfer = Value("OcioTransfer", 0); originalOcioTransfer = 0; }
        public void IsVideoOcioEnabled(out bool isOcioEnabled) { isOcioEnabled = false; }
        public void IsVideoAces13(out bool isAces13) { isAces13 = false; }
        public void GetVideoColorPrimariesList(out string[] colorPrimariesLabels, out uint[] colorPrimariesList) { colorPrimariesLabels = new[] { "BT.709", "BT.2020" }; colorPrimariesList = new uint[] { 1, 9 }; }
        public void GetVideoColorPrimaries(out uint colorPrimaries, out uint originalColorPrimaries) { colorPrimaries = Value("ColorPrimaries", 1u); originalColorPrimaries = 1; }
        public void SetVideoColorPrimaries(uint colorPrimaries) { Set("ColorPrimaries", colorPrimaries); }
        public void GetVideoTransferCharacteristicsList(out string[] transferCharacteristicsLabels, out uint[] transferCharacteristicsList) { transferCharacteristicsLabels = new[] { "BT.709", "PQ" }; transferCharacteristicsList = new uint[] { 1, 16 }; }
        public void GetVideoTransferCharacteristics(out uint transferCharacteristics, out uint originalTransferCharacteristics) { transferCharacteristics = Value("TransferCharacteristics", 1u); originalTransferCharacteristics = 1; }
        public void SetVideoTransferCharacteristics(uint transferCharacteristics) { Set("TransferCharacteristics", transferCharacteristics); }
        public void GetVideoMatrixCoefficientsList(out string[] matrixCoefficientsLabels, out uint[] matrixCoefficientsList) { matrixCoefficientsLabels = new[] { "BT.709", "BT.2020 NCL" }; matrixCoefficientsList = new uint[] { 1, 9 }; }
        public void GetVideoMatrixCoefficients(out uint matrixCoefficients, out uint originalMatrixCoefficients) { matrixCoefficients = Value("MatrixCoefficients", 1u); originalMatrixCoefficients = 1; }
        public void SetVideoMatrixCoefficients(uint matrixCoefficients) { Set("MatrixCoefficients", matrixCoefficients); }
        public void GetVideoColorRanges(out uint[] colorRanges) { colorRanges = new uint[] { 0, 1, 2 }; }
        public void GetVideoColorRange(out uint colorRange, out uint originalColorRange) { colorRange = Value("ColorRange", 1u); originalColorRange = 1; }
        public void SetVideoColorRange(uint colorRange) { Set("ColorRange", colorRange); }
        public void GetVideoRotations(out uint[] rotations) { rotations = new uint[] { 0, 1, 2, 3 }; }
        public void GetVideoRotation(out uint rotation, out uint originalRotation) { rotation = Value("Rotation", 0u); originalRotation = 0; }
        public void SetVideoRotation(uint rotation) { Set("Rotation", rotation); }

        // ---- timecode (per file: its first stream holds the settings)

        public void PrepareTimecode(string fileName) { Select(fileName, 0); }
        public void GetTapeName(out string tapeName) { tapeName = myMediaData.TapeName; }
        public void SetTapeName(string tapeName) { myMediaData.TapeName = tapeName ?? ""; }
        public void GetTimecodeMode(out bool timecodeMode) { timecodeMode = Value("TimecodeMode", false); }
        public void SetTimecode(bool timecodeMode, int timecodeFormat, long timecodeOffset) { Set("TimecodeMode", timecodeMode); Set("TimecodeFormat", timecodeFormat); Set("TimecodeOffset", timecodeOffset); }
        public void GetTimecodeFormat(out int timecodeFormat) { timecodeFormat = Value("TimecodeFormat", 0); }
        public void GetTimecodeOffset(out long timecodeOffset) { timecodeOffset = Value("TimecodeOffset", 0L); }
        public void GetTimecodeFormats(out string[] timecodeFormats, out int[] timecodeFormatsIdx) { timecodeFormats = new[] { "Time", "SMPTE 25" }; timecodeFormatsIdx = new[] { 0, 1 }; }

        /// <summary>Format 0: h:mm:ss.fff; format 1: hh:mm:ss:ff at 25 frames a second. Units are 100 ns.</summary>
        public void TimecodeToString(long timecode, int timecodeFormat, out string timecodeString)
        {
            TimeSpan t = TimeSpan.FromTicks(timecode);
            timecodeString = timecodeFormat == 1
                ? string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}", (int)t.TotalHours, t.Minutes, t.Seconds, t.Milliseconds / 40)
                : t.ToString(@"h\:mm\:ss\.fff", CultureInfo.InvariantCulture);
        }

        public void StringToTimecode(string timecodeString, int timecodeFormat, out long timecode)
        {
            string[] parts = (timecodeString ?? "").Split(':', ';', ',');
            double seconds = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                double v;
                double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v);
                seconds = (timecodeFormat == 1 && i == parts.Length - 1 && parts.Length == 4) ? seconds + v / 25 : seconds * (i == 0 ? 1 : 60) + v;
            }
            timecode = (long)Math.Round(seconds * TimeSpan.TicksPerSecond);
        }

        // ---- apply: the set values go into the media's stream at FinishStreamApply

        public void PrepareApply() { }

        public void PrepareStreamApply(string fileName, uint rawIndex)
        {
            Select(fileName, rawIndex);
            myApplying = true;
        }

        public void FinishStreamApply()
        {
            myApplying = false;
            Dictionary<string, object> settings;
            if (!mySettings.TryGetValue(myStream.ID, out settings))
                return;
            object value;
            if (settings.TryGetValue("FrameRate", out value) && !settings.ContainsKey("OriginalFrameRate"))
                settings["OriginalFrameRate"] = myStream.FrameRate;
            if (settings.TryGetValue("PixelAspect", out value) && !settings.ContainsKey("OriginalPixelAspect"))
                settings["OriginalPixelAspect"] = myStream.PixelAspect;
            if (settings.TryGetValue("FrameRate", out value)) myStream.FrameRate = (double)value;
            if (settings.TryGetValue("PixelAspect", out value)) myStream.PixelAspect = (double)value;
            if (settings.TryGetValue("Width", out value)) myStream.Width = (int)value;
            if (settings.TryGetValue("Height", out value)) myStream.Height = (int)value;
        }

        public void FinishApply()
        {
            myProject?.Changed();
            myProject?.Host.Fire(VegasEventID.MediaPoolChanged, null);
        }

        /// <summary>A profile of the file's format: a line in MediaProfiles.txt of the application data folder.</summary>
        public void SaveProfile(string fileName, uint rawIndex, double pixelaspectratio, int scanType, int alphaType)
        {
            Select(fileName, rawIndex);
            string path;
            myProject.Host.GetApplicationDataPath((int)Environment.SpecialFolder.LocalApplicationData, out path);
            Directory.CreateDirectory(path);
            File.AppendAllText(Path.Combine(path, "MediaProfiles.txt"), string.Format(CultureInfo.InvariantCulture, "{0}x{1} {2:F3} fps, PAR {3}, scan {4}, alpha {5}{6}",
                myStream.Width, myStream.Height, myStream.FrameRate, pixelaspectratio, scanType, alphaType, Environment.NewLine));
        }
    }
}

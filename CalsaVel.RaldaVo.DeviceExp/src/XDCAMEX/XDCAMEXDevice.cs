/*
 * Reads the clip list of an XDCAM EX volume into a DeviceStorage. CanHandleMedia accepts a root
 * path only if it has a "bpav" folder. GetMediaInformation names the storage, gives it an ID and
 * calls LoadMediaProFile. That method streams the mediapro.xml index, and each Material element of
 * type PD-EDL goes to ReadMediaProMaterialElement. There, each mp4 Component becomes a clip via
 * AddDeviceClipInfo, and each xml RelevantInfo is attached to the clip made just before it.
 * GetMediaInformation_old does not use the index: it scans clpr for mp4 files directly.
 */
using System;
using System.Text;
using System.IO;
using CalsaVel.RaldaVo.Kernel;
using System.Xml;
namespace CalsaVel.RaldaVo.DeviceExp.XDCAMEX
{
    class XDCAMEXDevice : IDevice
    {
        /// <summary>
        /// Candidate folder names under the root, tried in order; the first one that exists is the
        /// base directory.
        /// </summary>
        private string[] BasePaths = new string[] { "bpav" };
        private const string IndexFileName = "mediapro.xml";
        private const string StreamDirectory = "clpr";
        private const string StreamPattern = "*.mp4";
        private const string StreamExtension = ".mp4";

        /// <summary>
        /// Returns null when no candidate exists, and CanHandleMedia relies on that null to reject
        /// the path.
        /// </summary>
        private string GetBaseDirectory(string rootPath) {
            string ret = null;
            string candidate;
            foreach (string test in BasePaths) {
                candidate = Path.Combine(rootPath, test);
                if (Directory.Exists(candidate)) {
                    ret = candidate;
                    break;
                }
            }
            return ret;
        }

        public bool CanHandleMedia(string rootPath) {
            string basePath = GetBaseDirectory(rootPath);
            return basePath != null;
        }

        public enum FrameType {Interlaced, Progressive};

        /// <summary>
        /// The ID has the form storage ID, then the file's base name, then the last write time as
        /// yyyyMMdd_HHmmss, joined with underscores. LocalFileName uses the same pattern without
        /// the storage ID and keeps the original extension, so clips with the same name but
        /// different write times get different local names. The 16:9 aspect ratio is only a
        /// default; the index parser may overwrite it.
        /// </summary>
        private DeviceClip AddDeviceClipInfo(DeviceStorage storage, string file) {
            FileInfo fileInfo = new FileInfo(file);
            DeviceClip deviceClip =
                new DeviceClip {
                    FilePath = file,
                    VideoFilesOnDevice = { file },
                    RecordTime = fileInfo.LastWriteTime,
                    ID = String.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                        storage.ID, Path.GetFileNameWithoutExtension(file),
                        fileInfo.LastWriteTime.Year,
                        fileInfo.LastWriteTime.Month,
                        fileInfo.LastWriteTime.Day,
                        fileInfo.LastWriteTime.Hour,
                        fileInfo.LastWriteTime.Minute,
                        fileInfo.LastWriteTime.Second
                        ),
                    Name = Path.GetFileNameWithoutExtension(file),
                    FileSize = fileInfo.Length,
                    LocalFileName = String.Format("{0}_{1:D4}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}{7}",
                        Path.GetFileNameWithoutExtension(file),
                        fileInfo.LastWriteTime.Year,
                        fileInfo.LastWriteTime.Month,
                        fileInfo.LastWriteTime.Day,
                        fileInfo.LastWriteTime.Hour,
                        fileInfo.LastWriteTime.Minute,
                        fileInfo.LastWriteTime.Second,
                        Path.GetExtension(file)),
                    Status = DeviceClip.StatusFlags.OnDevice,
                    AspectRatio = DeviceClip.AspectRatioEnum.AR16x9
                };
            deviceClip.LocalFilePath = Path.Combine(storage.CapturePath, deviceClip.LocalFileName);
            // A clip counts as imported when a file with its derived local name is already in the
            // capture folder; the flag is OR-ed in, so OnDevice stays set.
            if (File.Exists(deviceClip.LocalFilePath)) {
                deviceClip.Status |= DeviceClip.StatusFlags.Imported;
            }
            // The clip is added to the storage before it is returned, so later changes by the
            // caller show up on the stored clip.
            storage.Add(deviceClip);
            return deviceClip;
        }

        public DeviceStorage GetMediaInformation_old(DeviceStorage storage) {
            storage.Name = string.Format("XDCAM EX Device ({0})", storage.RootPath);
            // The ID is the root path's string hash as eight upper-case hex digits, so the same
            // path string gives the same ID.
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");
            string basedir = GetBaseDirectory(storage.RootPath);
            // The search also goes into subfolders of clpr.
            string[] mpgFiles =
                Directory.GetFiles(Path.Combine(basedir, StreamDirectory), StreamPattern, SearchOption.AllDirectories);
            foreach (string file in mpgFiles) {
                DeviceClip info = AddDeviceClipInfo(storage, file);
                info.InfoLine1 = info.InfoLine2;
            }
            return storage;
        }

        public DeviceStorage GetMediaInformation(DeviceStorage storage) {
            ResourceFactory resFac = ResourceFactory.GetInstance();
            // device, that information is currently fetched from
            storage.Name = String.Format(resFac.GetString("deviceNameXDCAMEX"), storage.RootPath);
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");
            LoadMediaProFile(storage);
            return storage;
        }

        /// <summary>
        /// An IOException while opening or reading the index is swallowed, so the storage keeps
        /// whatever clips were added before the failure. An IOException inside one Material is
        /// caught separately, so parsing goes on with the next Material.
        /// </summary>
        private void LoadMediaProFile(DeviceStorage storage) {
            string baseDirectory = GetBaseDirectory(storage.RootPath);
            string indexFilePath = Path.Combine(baseDirectory, IndexFileName);
            try {
                using (FileStream stream = new FileStream(indexFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    // With a null resolver, external DTDs and entities are not fetched.
                    XmlReader reader = new XmlTextReader(stream) { XmlResolver = null };
                    reader.Read();
                    while (!reader.EOF) {
                        bool readItem = true;
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Material") {
                            try {
                                ReadMediaProMaterialElement(reader, storage, baseDirectory);
                            } catch (IOException) {
                            }
                            // ReadMediaProMaterialElement has already moved the reader past the
                            // element's start, either with Skip or by reading to its end. One more
                            // Read here could step over a sibling Material that directly follows.
                            readItem = false;
                        }
                        if (readItem) {
                            reader.Read();
                        }
                    }
                    reader.Close();
                }
            } catch (IOException) {
            }
        }

        /// <summary>
        /// The dur, fps, aspectRatio and ch attributes belong to the Material, so every mp4
        /// Component inside it shares them. The loop keeps reading while nodes are deeper than the
        /// Material element, and stops when it reaches the Material's end tag.
        /// </summary>
        private void ReadMediaProMaterialElement(XmlReader reader, DeviceStorage storage, string baseDirectory) {
            string attType = reader.GetAttribute("type");
            if (attType == "PD-EDL") {
                string attDur = reader.GetAttribute("dur");
                string attFps = reader.GetAttribute("fps");
                string attAspectRatio = reader.GetAttribute("aspectRatio");
                string attChannels = reader.GetAttribute("ch");
                DeviceClip currentClip = null;
                for (int depth = reader.Depth; reader.Read() && reader.Depth > depth; ) {
                    if (reader.NodeType == XmlNodeType.Element) {
                        if (reader.Name == "Component") {
                            // Cleared at each Component, so a RelevantInfo that follows a non-mp4
                            // Component is not attached to an earlier clip.
                            currentClip = null;
                            string uri = reader.GetAttribute("uri");
                            string type = reader.GetAttribute("type");
                            if (type.ToLower() == "mp4") {
                                string localFile = Path.Combine(baseDirectory, uri);
                                DeviceClip clip = AddDeviceClipInfo(storage, localFile);
                                currentClip = clip;
                                // This must run before the next line, which reads the FrameRate it
                                // stores. An unknown fps token throws ApplicationException, which
                                // the IOException handlers do not catch.
                                ParseFrameRateAndFrameType(clip, attFps);
                                double fps = (double) clip.ExtraInfo["FrameRate"];
                                try {
                                    // dur is a frame count, so duration in ms is frames × 1000 /
                                    // fps. For example, 1500 frames at "50i" (25 fps) gives 60000
                                    // ms, and any fractional part is truncated by the cast.
                                    clip.Duration = (uint) ((long.Parse(attDur) * 1000) / fps);
                                } catch (FormatException) { }
                                switch (attAspectRatio) {
                                    case "16:9":
                                        clip.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;
                                        break;
                                    case "4:3":
                                        clip.AspectRatio = DeviceClip.AspectRatioEnum.AR4x3;
                                        break;
                                    default:
                                        clip.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;
                                        break;
                                }
                                try {
                                    int channels = int.Parse(attChannels);
                                    // AudioStreams is set only for more than two channels; for two
                                    // or fewer, it keeps whatever DeviceClip already holds.
                                    if (channels > 2) {
                                        clip.AudioStreams = (uint)channels;
                                    }
                                } catch (FormatException) { }
                            }
                        } else if (reader.Name == "RelevantInfo") {
                            string uri = reader.GetAttribute("uri");
                            string type = reader.GetAttribute("type");
                            if (type.ToLower() == "xml") {
                                string localFile = Path.Combine(baseDirectory, uri);
                                if (currentClip != null) {
                                    // The aux file's local name is the clip's local base name plus
                                    // the last three characters of the aux base name plus the aux
                                    // extension. For example, local base "C0001_A" and aux
                                    // "C0001M01.XML" give "C0001_AM01.XML".
                                    string principalFilePostFix = Path.GetFileNameWithoutExtension(currentClip.LocalFileName);
                                    string auxFileName = Path.GetFileNameWithoutExtension(localFile);
                                    // This assumes the aux base name has at least three
                                    // characters.
                                    string auxFilePostFix = auxFileName.Substring(auxFileName.Length - 3);
                                    currentClip.AddAuxFile(localFile, principalFilePostFix + auxFilePostFix + Path.GetExtension(localFile));
                                }
                            }
                        } else {
                            reader.Skip();
                        }
                    }
                }
            } else {
                reader.Skip();
            }
        }

        /// <summary>
        /// The token's rate is stored in frames per second, so interlaced field rates are halved:
        /// 50i gives 25 and 59.94i gives 30000/1001. 23.98p and 59.94p are stored as 24000/1001 and
        /// 60000/1001.
        /// </summary>
        private void ParseFrameRateAndFrameType(DeviceClip currentClip, string fpsType) {
            double frameRate;
            switch (fpsType) {
                case "50p":
                    frameRate = 50;
                    break;
                case "50i":
                    frameRate = 25;
                    break;
                case "59.94i":
                    frameRate = 29.97002997002997;
                    break;
                case "23.98p":
                    frameRate = 23.976023976023978;
                    break;
                case "59.94p":
                    frameRate = 59.94005994005994;
                    break;
                case "25p":
                    frameRate = 25;
                    break;
                case "29.97p":
                    frameRate = 29.97002997002997;
                    break;
                default:
                    throw new ApplicationException("Unexpected fps " + fpsType + " for clip " + currentClip.Name);
            }
            // Every token the switch accepts ends in "i" or "p", so the else branch is reached
            // only if a new case is added with another suffix.
            string frameType = fpsType.Substring(fpsType.Length - 1);
            FrameType type;
            if (frameType == "i") {
                type = FrameType.Interlaced;
            } else if (frameType == "p") {
                type = FrameType.Progressive;
            } else {
                throw new ApplicationException("Unexpected frame type indicator " + frameType + " for clip " + currentClip.Name);
            }
            // The value is stored as a boxed double, and ReadMediaProMaterialElement unboxes it as
            // double, so the type here must stay double.
            currentClip.ExtraInfo["FrameRate"] = frameRate;
            currentClip.ExtraInfo["FrameType"] = type;
        }
    }
}

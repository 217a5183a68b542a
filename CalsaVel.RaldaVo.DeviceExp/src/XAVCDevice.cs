/*
 * Recognizes XAVC (XDROOT) and XAVC S (M4ROOT) card layouts and builds DeviceClip entries from the
 * card's mediapro.xml index. GetMediaInformation names the storage by which base folder was found,
 * then LoadMediaProFile walks the XML and hands each Material element to
 * ReadMediaProMaterialElement. That method creates the clip through AddDeviceClipInfo, sets frame
 * rate and type via ParseFrameRateAndFrameType, derives duration, aspect ratio and audio streams,
 * and attaches related XML or BIM files. The constructor flag decides which base folders are
 * searched, and the folder found decides whether mxf or mp4 materials are accepted.
 */
namespace CalsaVel.RaldaVo.DeviceExp
{
    using System;
    using System.IO;
    using System.Xml;
    using CalsaVel.Vegas;

    public class XAVCDevice : IDevice
    {
        public enum FrameType
        {
            Interlaced,
            Progressive
        }

        private const string IndexFileName = "mediapro.xml";
        private const string StreamDirectory = "CLIP";
        private const string StreamPattern = "*.mxf";
        private const string StreamExtension = ".mxf";
        private const string XAVC_BasePath = "XDROOT";
        private const string XAVC_S_BasePath = "M4ROOT";
        /// <summary>
        /// Searched in order by GetBaseDirectory, and the first existing folder wins, so a root
        /// holding both XDROOT and M4ROOT is treated as XAVC unless only XAVC S is allowed.
        /// </summary>
        private string[] BasePaths;

        public XAVCDevice()
        {
            Init(false);
        }

        public XAVCDevice(bool fAllowOnly_XAVC_S)
        {
            Init(fAllowOnly_XAVC_S);
        }

        private void Init(bool fLimitTo_XAVC_S)
        {
            if (fLimitTo_XAVC_S)
            {
                BasePaths = new string[] { XAVC_S_BasePath };
            }
            else
            {
                BasePaths = new string[] { XAVC_BasePath, XAVC_S_BasePath };
            }
        }

        /// <summary>
        /// Returns rootPath joined with the first entry of BasePaths that exists as a directory, or
        /// null when none does.
        /// </summary>
        private string GetBaseDirectory(string rootPath)
        {
            string baseDirectory = null;

            foreach (string basePath in this.BasePaths)
            {
                string candidatePath = Path.Combine(rootPath, basePath);
                if (Directory.Exists(candidatePath))
                {
                    baseDirectory = candidatePath;
                    break;
                }
            }

            return baseDirectory;
        }

        /// <summary>
        /// Only the folder's presence is checked; no clip or index file has to exist.
        /// </summary>
        public bool CanHandleMedia(string rootPath)
        {
            string baseDirectory = GetBaseDirectory(rootPath);

            return baseDirectory != null;
        }

        /// <summary>
        /// Builds a clip from a file on the card, adds it to storage and returns it so the caller
        /// can fill in details. Example: C0001.MP4 last written at yyyyMMdd HHmmss gets the local
        /// name C0001_yyyyMMdd_HHmmss.MP4 in CapturePath. Status gains Imported only when that
        /// exact path already exists.
        /// </summary>
        private DeviceClip AddDeviceClipInfo(DeviceStorage storage, string file)
        {
            FileInfo info = new FileInfo(file);

            DeviceClip videoFile = new DeviceClip();

            videoFile.FilePath = file;
            videoFile.VideoFilesOnDevice.Add(file);
            videoFile.RecordTime = info.LastWriteTime;
            videoFile.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                storage.ID,
                Path.GetFileNameWithoutExtension(file),
                videoFile.RecordTime.Year,
                videoFile.RecordTime.Month,
                videoFile.RecordTime.Day,
                videoFile.RecordTime.Hour,
                videoFile.RecordTime.Minute,
                videoFile.RecordTime.Second);

            videoFile.Name = Path.GetFileNameWithoutExtension(file);
            try
            {
                // FileInfo.Length throws an IOException subtype when the file is missing, as when
                // the index lists a clip that is not on the card; the size then falls back to 0.
                videoFile.FileSize = info.Length;
            }
            catch (IOException)
            {
                videoFile.FileSize = 0;
            }
            videoFile.LocalFileName = string.Format("{0}_{1:D4}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}{7}",
                Path.GetFileNameWithoutExtension(file),
                videoFile.RecordTime.Year,
                videoFile.RecordTime.Month,
                videoFile.RecordTime.Day,
                videoFile.RecordTime.Hour,
                videoFile.RecordTime.Minute,
                videoFile.RecordTime.Second,
                Path.GetExtension(file));

            videoFile.LocalFilePath = Path.Combine(storage.CapturePath, videoFile.LocalFileName);
            videoFile.Status = DeviceClip.StatusFlags.OnDevice;

            // Unless changed by parsing the XML file, videoFile.AspectRatio = 16:9.
            videoFile.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;

            if (File.Exists(videoFile.LocalFilePath))
            {
                videoFile.Status |= DeviceClip.StatusFlags.Imported;
            }

            storage.Add(videoFile);
            return videoFile;
        }

        /// <summary>
        /// Lists every .mxf below CLIP recursively instead of reading the index, names the storage
        /// with a fixed string and copies InfoLine2 into InfoLine1 for each clip.
        /// </summary>
        public DeviceStorage GetMediaInformation_old(DeviceStorage storage)
        {
            storage.Name = string.Format("XAVC Device ({0})", storage.RootPath);
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");

            string baseDirectory = GetBaseDirectory(storage.RootPath);
            string[] files = Directory.GetFiles(Path.Combine(baseDirectory, StreamDirectory), StreamPattern, SearchOption.AllDirectories);

            foreach (string file in files)
            {
                DeviceClip currentClip = AddDeviceClipInfo(storage, file);
                currentClip.InfoLine1 = currentClip.InfoLine2;
            }

            return storage;
        }

        /// <summary>
        /// The name resource is chosen by whether the found base folder path contains M4ROOT, and
        /// the ID is the root path's hash in eight hex digits.
        /// </summary>
        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            CalsaVel.RaldaVo.Kernel.ResourceFactory resources = RaldaVo.Kernel.ResourceFactory.GetInstance();

            string baseDirectory = GetBaseDirectory(storage.RootPath);
            if (baseDirectory.Contains(XAVC_S_BasePath))
            {
                storage.Name = string.Format(resources.GetString("deviceNameXAVC_S"), storage.RootPath);
            }
            else
            {
                storage.Name = string.Format(resources.GetString("deviceNameXAVC"), storage.RootPath);
            }
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");

            LoadMediaProFile(storage);

            return storage;
        }

        /// <summary>
        /// Clips come only from mediapro.xml; when it cannot be opened, the IOException is absorbed
        /// and no clips are added.
        /// </summary>
        private void LoadMediaProFile(DeviceStorage storage)
        {
            string baseDirectory = GetBaseDirectory(storage.RootPath);
            string indexFilePath = Path.Combine(baseDirectory, IndexFileName);

            // Only IOException is handled here. An XmlException, or the ApplicationException
            // raised for an unknown fps, propagates to the caller, and clips created so far stay
            // in storage.
            try
            {
                using (FileStream stream = new FileStream(indexFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlTextReader reader = new XmlTextReader(stream);
                    // With no resolver, external DTDs or entities referenced by the index are not
                    // fetched.
                    reader.XmlResolver = null;
                    reader.Read();
                    while (!reader.EOF)
                    {
                        bool shouldRead = true;

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Material")
                        {
                            // ReadMediaProMaterialElement normally leaves the reader past the
                            // Material start tag, possibly on a sibling Material when the element
                            // is empty, so shouldRead is cleared and that node is examined instead
                            // of being read over. If an IOException leaves the reader on the same
                            // start tag, Skip moves past it so the loop cannot spin on one
                            // element.
                            int materialLine = reader.LineNumber;
                            int materialPosition = reader.LinePosition;
                            try
                            {
                                ReadMediaProMaterialElement(reader, storage, baseDirectory);
                            }
                            catch (System.IO.IOException)
                            {
                                // Continue with the next clip.
                                if (reader.LineNumber == materialLine && reader.LinePosition == materialPosition)
                                {
                                    reader.Skip();
                                }
                            }

                            shouldRead = false;
                        }

                        if (shouldRead)
                        {
                            reader.Read();
                        }
                    }

                    reader.Close();
                }
            }
            catch (System.IO.IOException)
            {
                // Ignored. This is OK and can happen if the file does not exist.
            }
        }

        /// <summary>
        /// Entered with the reader on a Material start tag, it consumes that element. An M4ROOT
        /// base accepts only type mp4 and any other base only type mxf, compared
        /// case-insensitively; any other material is skipped whole.
        /// </summary>
        private void ReadMediaProMaterialElement(XmlReader reader, DeviceStorage storage, string baseDirectory)
        {
            bool fAllowOnly_XAVC_S = false;
            if (baseDirectory.Contains(XAVC_S_BasePath))
            {
                fAllowOnly_XAVC_S = true;
            }

            if (reader.GetAttribute("type").ToLower() == "mxf" && fAllowOnly_XAVC_S == false ||
                reader.GetAttribute("type").ToLower() == "mp4" && fAllowOnly_XAVC_S != false)
            {
                string duration = reader.GetAttribute("dur");
                string fps = reader.GetAttribute("fps");
                string aspect = reader.GetAttribute("aspectRatio");
                string channelCount = reader.GetAttribute("ch");
                DeviceClip currentClip = null;

                string uri = reader.GetAttribute("uri");
                string materialType = reader.GetAttribute("type");
                if ((materialType.ToLower() == "mxf" && fAllowOnly_XAVC_S == false) ||
                    (materialType.ToLower() == "mp4" && fAllowOnly_XAVC_S != false))
                {
                    string filepath = Path.Combine(baseDirectory, uri);
                    // The uri attribute is resolved against the base folder, and the clip is added
                    // to storage before any other attribute is parsed.
                    currentClip = this.AddDeviceClipInfo(storage, filepath);

                    // Parse the fps value
                    ParseFrameRateAndFrameType(currentClip, fps);

                    // ParseFrameRateAndFrameType has just stored this value; an unknown fps throws
                    // before this line is reached.
                    double actualFps = (double)currentClip.ExtraInfo["FrameRate"];

                    try
                    {
                        // dur is divided by the frame rate and scaled by 1000, giving milliseconds
                        // when dur counts frames. Example: dur 1798 at 59.94i uses 29.97003 fps,
                        // so 1798000 / 29.97003 = 59993.27, which the uint cast truncates to
                        // 59993. A non-numeric dur leaves Duration unset.
                        currentClip.Duration = (uint)((long.Parse(duration) * 1000) / actualFps);
                    }
                    catch (FormatException)
                    {
                        // Ignore
                    }

                    // Any ratio other than 16:9 or 4:3, including a missing attribute, replaces
                    // AddDeviceClipInfo's 16:9 default with Unknown.
                    switch (aspect)
                    {
                        case "16:9":
                            currentClip.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;
                            break;

                        case "4:3":
                            currentClip.AspectRatio = DeviceClip.AspectRatioEnum.AR4x3;
                            break;

                        default:
                            currentClip.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;
                            break;
                    }

                    try
                    {
                        int channels = int.Parse(channelCount);
                        // actually, 1-2 = audio stream 1, 3-4 = audio stream 2, etc...
                        // as a result, if channelCount > 2, then it is the number of audio streams
                        if (channels > 2)
                        {
                            // A value of 2 or less, or a non-numeric one, leaves AudioStreams as
                            // it was.
                            currentClip.AudioStreams = (uint)channels;
                        }
                    }
                    catch (FormatException)
                    {
                        // Ignore this exception
                    }
                }

                // Reads through descendants until the depth returns to the Material level, so the
                // reader ends on the Material end tag or, for an empty element, on the node that
                // follows it.
                int parentDepth = reader.Depth;
                while (reader.Read())
                {
                    if (reader.Depth <= parentDepth)
                    {
                        break;
                    }

                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    if (reader.Name == "RelevantInfo")
                    {
                        string auxUri = reader.GetAttribute("uri");
                        string auxType = reader.GetAttribute("type");

                        // Only xml and bim RelevantInfo entries become aux files, and only when a
                        // clip was created.
                        if (auxType.ToLower() == "xml" || auxType.ToLower() == "bim")
                        {
                            // XDCAM Professional Disc indexing
                            if (auxUri.StartsWith("/M4ROOT"))
                            {
                                // A uri such as /M4ROOT/CLIP/C0001M01.XML becomes
                                // ./CLIP/C0001M01.XML, so it joins under the base folder found on
                                // this root.
                                auxUri = auxUri.Replace("/M4ROOT", ".");
                            }
                            else if (auxUri.StartsWith("/XDROOT"))
                            {
                                auxUri = auxUri.Replace("/XDROOT", ".");
                            }

                            string auxPath = Path.Combine(baseDirectory, auxUri);

                            if (currentClip != null)
                            {
                                string cleanName = Path.GetFileNameWithoutExtension(currentClip.LocalFileName);
                                string fullName = Path.GetFileNameWithoutExtension(auxPath);

                                // Seen some weird naming conentions on certain drives:
                                //	MEDIA\0004_vrd01001.xml becomes (e.g.) audioonly_vrd01001.xml
                                string numberExtension = fullName.Substring(fullName.Length - 3);

                                // The aux file is named after the clip's local name plus the last
                                // three characters of its own name; e.g. C0001M01.XML for clip
                                // C0001_yyyyMMdd_HHmmss.MP4 becomes C0001_yyyyMMdd_HHmmssM01.XML.
                                currentClip.AddAuxFile(auxPath, cleanName + numberExtension + Path.GetExtension(auxPath));
                            }
                        }
                    }
                    else
                    {
                        // Other child elements are passed over together with their whole subtree.
                        reader.Skip();
                    }
                }
            }
            else
            {
                reader.Skip();
            }
        }

        /// <summary>
        /// Converts the index fps code to frames per second and a frame type, stored in ExtraInfo
        /// under FrameRate (a double) and FrameType. Interlaced codes give half the field count:
        /// 50i gives 25, and 59.94i gives 30000/1001, about 29.97. The codes 60i, 24p, 60p and 30p
        /// get the same 1000/1001 rates as their 59.94i, 23.98p, 59.94p and 29.97p forms. Any other
        /// code throws ApplicationException.
        /// </summary>
        private void ParseFrameRateAndFrameType(DeviceClip currentClip, string fpsType)
        {
            double actualFps = 0;

            /*
                It is implicitly assumed that XDCAM supports the following list of fps
                *   720p50
                *   1080i50
                *   59.94i
                *   23.98p
                *   59.94p
                *   25p
                *   29.97p
            */

            switch (fpsType)
            {
                case "50p":
                    actualFps = 50.0;
                    break;

                case "50i":
                    actualFps = 50.0 * 0.5;
                    break;

                case "60i":
                case "59.94i":
                    actualFps = 60.0 * 0.5 * (1000.0 / 1001.0);
                    break;

                case "24p":
                case "23.98p":
                    actualFps = 24.0 * (1000.0 / 1001.0);
                    break;

                case "60p":
                case "59.94p":
                    actualFps = 60.0 * (1000.0 / 1001.0);
                    break;

                case "25p":
                    actualFps = 25.0;
                    break;

                case "30p":
                case "29.97p":
                    actualFps = 30.0 * (1000.0 / 1001.0);
                    break;

                default:
                    throw new ApplicationException("Unexpected fps " + fpsType + " for clip " + currentClip.Name);
            }

            // Unnecessary for now as we get frame type from stream or from XML but not both
            string fpsSuffix = fpsType.Substring(fpsType.Length - 1);

            // The last character of the code decides the frame type: i is interlaced and p is
            // progressive.
            FrameType actualFrameType;
            if (fpsSuffix == "i")
            {
                actualFrameType = FrameType.Interlaced;
            }
            else if (fpsSuffix == "p")
            {
                actualFrameType = FrameType.Progressive;
            }
            else
            {
                throw new ApplicationException("Unexpected frame type indicator " + fpsSuffix + " for clip " + currentClip.Name);
            }

            // Both values are written only after both parses succeed, so a code that throws leaves
            // ExtraInfo untouched.
            currentClip.ExtraInfo["FrameRate"] = actualFps;
            currentClip.ExtraInfo["FrameType"] = actualFrameType;
        }
    }
}

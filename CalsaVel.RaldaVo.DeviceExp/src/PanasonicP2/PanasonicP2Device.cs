/*
 * Recognises a Panasonic P2 card layout by its CONTENTS folder and turns each clip found there
 * into a DeviceClip on the given storage. GetMediaInformation names and identifies the storage,
 * then passes each XML file under CONTENTS/CLIP to AddDeviceClipInfo. AddDeviceClipInfo pairs that
 * XML file with the MXF video that has the same base name and with the numbered MXF audio files.
 * It adds the clip to the storage. Every clip's local copy is placed under a folder named from the
 * video file's last write time.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp.PanasonicP2
{
    public class PanasonicP2Device : IDevice
    {
        private const string VideoDirectory = "VIDEO";
        private const string MetaDataDirectory = "CLIP";
        private const string AudioDirectory = "AUDIO";

        private const string VideoPattern = "*.MXF";
        private const string MetaDataPattern = "*.XML";
        private const string AudioPattern = "*.MXF";

        private const string VideoExtension = ".MXF";
        private const string MetaDataExtension = ".XML";
        private const string AudioExtension = ".MXF";

        private const string BasePath = "CONTENTS";

        /// <summary>
        /// Returns true only when VIDEO, CLIP and AUDIO all exist under rootPath/CONTENTS; a card
        /// that is missing any one of them is not claimed.
        /// </summary>
        public bool CanHandleMedia(string rootPath)
        {
            string contentPath = Path.Combine(rootPath, BasePath);

            string videoPath = Path.Combine(contentPath, VideoDirectory);
            string metaDataPath = Path.Combine(contentPath, MetaDataDirectory);
            string audioPath = Path.Combine(contentPath, AudioDirectory);

            return Directory.Exists(videoPath) && Directory.Exists(metaDataPath) && Directory.Exists(audioPath);
        }

        private DeviceClip AddDeviceClipInfo(DeviceStorage storage,
            string metadatafilename)
        {
            string contentPath = Path.Combine(storage.RootPath, BasePath);

            string videoPath = Path.Combine(contentPath, VideoDirectory);
            string metaDataPath = Path.Combine(contentPath, MetaDataDirectory);
            string audioPath = Path.Combine(contentPath, AudioDirectory);

            // The metadata file's base name is the key that ties together the video, audio and
            // clip identity.
            string basename = Path.GetFileNameWithoutExtension(metadatafilename);

            string filename = Path.Combine(videoPath, basename + VideoExtension);
            // fi.Length below throws if no video file with this base name exists.
            FileInfo fi = new FileInfo(filename);

            // Formats the write time as yyyyMMdd_HHmmss with zero padding. It becomes the top
            // folder of every local path for this clip, so the card's CONTENTS layout is rebuilt
            // beneath it.
            string uniqueVideoFileName = String.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}", fi.LastWriteTime.Year, fi.LastWriteTime.Month, fi.LastWriteTime.Day,
                    fi.LastWriteTime.Hour, fi.LastWriteTime.Minute, fi.LastWriteTime.Second);

            DeviceClip clip = new DeviceClip();
            clip.Storage = storage;
            clip.FilePath = filename;

            // Add metadata
            clip.AddAuxFile(metadatafilename,
                    Path.Combine(
                    uniqueVideoFileName, BasePath, MetaDataDirectory, Path.GetFileName(metadatafilename)));

            // Add associated audio clips
            int i = 0;

            // Audio files are tried as base name plus a two-digit index from 00 upward, for
            // example 00.MXF, then 01.MXF. The first missing index ends the search, so files after
            // a gap are not attached.
            string audiofilename = Path.Combine(audioPath, basename + String.Format("{0:00}{1}", i, AudioExtension));
            while (File.Exists(audiofilename))
            {
                clip.AddAuxFile(audiofilename,
                        Path.Combine(
                        uniqueVideoFileName, BasePath, AudioDirectory, Path.GetFileName(audiofilename)));
                ++i;
                audiofilename = Path.Combine(audioPath, basename + String.Format("{0:00}{1}", i, AudioExtension));
            }

            clip.RecordTime = fi.LastWriteTime;
            // The ID joins the storage ID, the base name and the same timestamp, so it changes
            // when the video file's write time changes.
            clip.ID = String.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}", storage.ID, basename,
                    clip.RecordTime.Year, clip.RecordTime.Month, clip.RecordTime.Day,
                    clip.RecordTime.Hour, clip.RecordTime.Minute, clip.RecordTime.Second);

            clip.Name = basename;
            clip.FileSize = fi.Length;
            clip.LocalFileName = Path.Combine(uniqueVideoFileName, BasePath, VideoDirectory, Path.GetFileName(filename));
            clip.LocalFilePath = Path.Combine(storage.CapturePath, clip.LocalFileName);
            clip.Status = DeviceClip.StatusFlags.OnDevice;
            clip.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;
            // If the video already exists at the local destination, the clip is also marked
            // Imported; OnDevice stays set.
            if (File.Exists(clip.LocalFilePath))
            {
                clip.Status |= DeviceClip.StatusFlags.Imported;
            }
            storage.Add(clip);

            return clip;
        }

        /// <summary>
        /// Loads the clip XML and looks up duration, clip name, frame rate and aspect ratio nodes;
        /// absent nodes are skipped and an IOException during loading is caught.
        /// </summary>
        private void ReadP2MetaDataFile(DeviceStorage storage, string metadatafile)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(metadatafile);

                XmlNode node = doc.SelectSingleNode("P2Main/ClipContent/Duration");
                if (node != null)
                {
                    string duration = node.InnerText;
                }

                node = doc.SelectSingleNode("P2Main/ClipContent/ClipName");
                if (node != null)
                {
                    string filename = node.InnerText;
                }

                node = doc.SelectSingleNode("P2Main/ClipContent/EssenceList/Video/FrameRate");
                if (node != null)
                {
                    string frameRate = node.InnerText;
                }

                node = doc.SelectSingleNode("P2Main/ClipContent/EssenceList/Video/AspectRatio");
                if (node != null)
                {
                    string aspectRatio = node.InnerText;
                }
            }
            catch (IOException)
            {
            }
        }

        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            ResourceFactory rm = ResourceFactory.GetInstance();
            // The resource string is a format pattern that receives the root path as its only
            // argument.
            storage.Name = String.Format(rm.GetString("deviceNamePanasonicP2"), storage.RootPath);
            // The storage ID is the root path's hash code written as eight hexadecimal digits.
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");

            string contentPath = Path.Combine(storage.RootPath, BasePath);

            string videoPath = Path.Combine(contentPath, VideoDirectory);
            string metaDataPath = Path.Combine(contentPath, MetaDataDirectory);
            string audioPath = Path.Combine(contentPath, AudioDirectory);

            // Get list of metadata files
            string[] metadataFiles = Directory.GetFiles(metaDataPath,
                MetaDataPattern, SearchOption.AllDirectories);


            foreach (string metadatafile in metadataFiles)
            {
                AddDeviceClipInfo(storage, metadatafile);
            }

            return storage;
        }
    }
}

/*
 * Detects AVCHD folder layouts under a media root and builds a DeviceStorage that lists its video
 * clips. GetBaseDirectory picks the first candidate folder that exists. CanHandleMedia accepts the
 * root if that folder's playlist subfolder holds any .mpl file. GetMediaInformation names the
 * storage and then walks every play item in every playlist, creating a DeviceClip for each stream
 * file it finds and filling it from the matching .cpi clip file. Items with connection condition 6
 * are folded into the clip built just before them, through the shared m_prevClip field.
 * GetMediaInformation_old instead lists the stream files directly and adds playlist timing in a
 * second pass.
 */
#region using directives
using System;
using System.Text;
using System.IO;

using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.DeviceExp.AVCHD;

#endregion using directives

namespace CalsaVel.RaldaVo.DeviceExp
{
    internal class AVCHDDevice : IDevice
    {
        /// <summary>
        /// Candidate folders relative to the root, tried in this order; the first that exists wins,
        /// so a root holding both private/avchd/bdmv and bdmv uses the former.
        /// </summary>
        private string[] BasePaths =
        {
            Path.Combine("private", "avchd", "bdmv"),
            Path.Combine("avchd", "bdmv"),
            "bdmv"
        };

        private const string IndexFileName = "index.bdm";
        private const string StreamDirectory = "stream";
        private const string ClipInfoDirectory = "clipinf";
        private const string StreamPattern = "*.mts";
        private const string StreamExtension = ".mts";
        private const string ClipInfoExtension = ".cpi";
        private const string PlaylistDirectory = "playlist";
        private const string PlaylistPattern = "*.mpl";

	    /// <summary>
	    /// Last clip created by the playlist walk; a following play item with connection condition
	    /// 6 extends it instead of making a new clip. It is reset to null at the start of each
	    /// walk.
	    /// </summary>
	    private DeviceClip m_prevClip;
	
		/// <summary>
		/// Returns the first BasePaths entry that exists under rootPath, or null when none does;
		/// the other callers pass the result straight into Path.Combine, so they need a root that
		/// CanHandleMedia has accepted.
		/// </summary>
		private string GetBaseDirectory(string rootPath)
		{
			string retPath = null;
			foreach(string basePath in BasePaths)
			{
				string fullPath = Path.Combine(rootPath, basePath);
				if( Directory.Exists(fullPath) )
				{
					retPath = fullPath;
					break;
				}
			}
			return retPath;
		}
		
        public bool CanHandleMedia(string rootPath)
        {
			string baseDirectory = GetBaseDirectory(rootPath);
			if( baseDirectory == null )
			{
				return false;
			}
			// Any failure listing the playlist folder, such as the folder not existing, counts as
			// not handled and is not propagated.
			try
			{
                string[] playlistFiles = Directory.GetFiles(Path.Combine(baseDirectory, PlaylistDirectory), PlaylistPattern);
                if (playlistFiles.Length > 0)
                {
                    return true;
                }
			}
			catch
			{
			}
            return false;
        }

        /// <summary>
        /// For each play item, finds the clip whose Name equals the item's clip file name and
        /// writes the connection condition and the item's length into InfoLine1. Clips that no item
        /// names keep their existing InfoLine1.
        /// </summary>
        private void GetInfoFromPlaylistFiles(DeviceStorage storage)
        {
            string baseDirectory = GetBaseDirectory(storage.RootPath);
			string playlistDirectory = Path.Combine(baseDirectory, PlaylistDirectory);
            string[] playlistFiles = Directory.GetFiles(playlistDirectory, PlaylistPattern);
            foreach(string playlistFile in playlistFiles)
            {
                PlaylistFile playlist = new PlaylistFile(playlistFile);
                for(int i=0; i<playlist.blkPlayList.NumberOfPlayItems; i++)
                {
                    PlayItem playItem = playlist.blkPlayList.blkPlayItems[i];
                    foreach(DeviceClip clip in storage.ClipList)
                    {
                        if( clip.Name == playItem.ClipInformationFileName )
                        {
                            // IN and OUT times count 45000 per second here, so a difference of
                            // 4050000 gives 90 seconds, shown as 00:01:30.
                            UInt32 totalSeconds = (playItem.OUTTime - playItem.INTime)/45000;

                            clip.InfoLine1 = string.Format("{0} {1:d02}:{2:d02}:{3:d02}", playItem.ConnectionCondition,
                                                                                        totalSeconds/3600, totalSeconds/60%60, totalSeconds%60);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the clip list from every .mts file in the stream folder instead of from
        /// playlists, so each stream file becomes its own clip and connected items are not joined.
        /// </summary>
        public DeviceStorage GetMediaInformation_old(DeviceStorage storage)
        {
            storage.Name = string.Format("AVCHD Device ({0})", storage.RootPath);
			storage.ID = storage.RootPath.GetHashCode().ToString("X8");
			string baseDirectory = GetBaseDirectory(storage.RootPath);
			string streamDirectory = Path.Combine(baseDirectory, StreamDirectory);

            string[] streamFiles = Directory.GetFiles(streamDirectory, StreamPattern);

            foreach(string streamFile in streamFiles)
            {
                DeviceClip clip = AddDeviceClipInfo( storage, streamFile);

                try
                {
                    // The clip file shares the stream file's stem, so 00001.mts pairs with
                    // 00001.cpi in clipinf; any failure reading it leaves a fixed message in
                    // InfoLine2.
                    string clipDirectory = Path.Combine(baseDirectory, ClipInfoDirectory); // to avoid huge lines
                    string clipFile = clipDirectory + "\\" +
                                     Path.GetFileNameWithoutExtension(streamFile) + ClipInfoExtension;
                    SetInfoFromClipFile(storage, clip, clipFile);
                }
                catch(Exception)
                {
                    clip.InfoLine2 = "Invalid Clip information file";
                }

                // InfoLine1 starts as a copy of InfoLine2, and the playlist pass below replaces it
                // only for clips that a play item names.
                clip.InfoLine1 = clip.InfoLine2;
            }

            // Playlist problems are ignored, which leaves the clips as they were listed from the
            // stream folder.
            try
            {
                GetInfoFromPlaylistFiles(storage);
            }
            catch(Exception)
            {
            }

            return storage;
        }

        /// <summary>
        /// Creates a clip for one stream file, stamps its identifiers from the file's last write
        /// time and adds it to storage. The ID joins the storage ID, the stem and yyyyMMdd_HHmmss
        /// with underscores. The local name is stem_yyyyMMdd_HHmmss plus the original extension,
        /// placed under CapturePath.
        /// </summary>
        private DeviceClip AddDeviceClipInfo( DeviceStorage storage, string file )
        {
            FileInfo fi = new FileInfo(file);

            DeviceClip clip = new DeviceClip();
            
            clip.FilePath = file;
            clip.RecordTime = fi.LastWriteTime;
            clip.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}", storage.ID, Path.GetFileNameWithoutExtension(file),
                                          clip.RecordTime.Year, clip.RecordTime.Month, clip.RecordTime.Day,
                                          clip.RecordTime.Hour, clip.RecordTime.Minute, clip.RecordTime.Second);
            clip.Name = Path.GetFileNameWithoutExtension(file);
            clip.FileSize = fi.Length;

            clip.LocalFileName = string.Format("{0}_{1:D4}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}{7}",
                                          Path.GetFileNameWithoutExtension(file),
                                          clip.RecordTime.Year, clip.RecordTime.Month, clip.RecordTime.Day,
                                          clip.RecordTime.Hour, clip.RecordTime.Minute, clip.RecordTime.Second,
                                          Path.GetExtension(file));
            clip.LocalFilePath = Path.Combine(storage.CapturePath, clip.LocalFileName);
            // Every clip starts as on the device with 16x9 assumed. Imported is added when a file
            // with the computed local name already sits in the capture folder, and
            // SetInfoFromClipFile may change the aspect ratio.
            clip.Status = DeviceClip.StatusFlags.OnDevice;
            clip.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;
            if (File.Exists(clip.LocalFilePath))
                clip.Status |= DeviceClip.StatusFlags.Imported;
            storage.Add(clip);
            return clip;
        }

        /// <summary>
        /// Parses the .cpi file and builds InfoLine2 from the recording rate and per-stream
        /// details, also setting AspectRatio and AudioStreams. The file name goes into ExtraInfo
        /// before parsing, so if the parse fails the name is still recorded, but ClipFileData is
        /// not.
        /// </summary>
        private void SetInfoFromClipFile(DeviceStorage storage, DeviceClip clip, string clipfilename)
        {
            clip.ExtraInfo["ClipFileName"] = clipfilename;

            ClipFile cfile = new ClipFile(clipfilename);
            clip.ExtraInfo["ClipFileData"] = cfile;

            clip.InfoLine2 = string.Empty;
            // The rate is shown in millions, so 17000000 becomes 17mbps.
            clip.InfoLine2 = clip.InfoLine2 + cfile.blkClipInfo.TSRecordingRate/1000000.0 + "mbps ";

            for (int i = 0; i < cfile.blkProgramInfo.NumberOfStreamsInPS; i++)
            {
                StreamCodingInfo info = cfile.blkProgramInfo.blkStreamCodingInfos[i];
                switch (info.Type)
                {
                    case StreamCodingType.MPEG4_AVC_VideoStream:
                        clip.InfoLine2 += "Video: ";
                        // Aspect ratios other than these two change neither the text nor the
                        // clip's current AspectRatio.
                        switch (info.AspectRatio)
                        {
                            case AspectRatio.AR_16_9:
                                clip.InfoLine2 += "16x9 ";
                                clip.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;
                                break;
                            case AspectRatio.AR_4_3:
                                clip.InfoLine2 += "4x3 ";
                                clip.AspectRatio = DeviceClip.AspectRatioEnum.AR4x3;
                                break;
                        }
                        break;

                    case StreamCodingType.AVCHD_LPCM_AudioStream:
                    case StreamCodingType.DolbyDigital_AC3_AudioStream:
                        clip.InfoLine2 += string.Format("Audio: {0}", cfile.blkProgramInfo.blkStreamCodingInfos[i].SamplingFrequency);
                        // Only multichannel audio changes the count, setting it to 6; other audio
                        // keeps the constructor default of 1.
                        if (info.AudioPresentationType == AudioPresentationType.MultiChannel)
                            clip.AudioStreams = 6;

                        break;
                }
            }
        }

        /// <summary>
        /// Handles one play item in the playlist walk. Duration is in milliseconds:
        /// 45000-per-second ticks divided by 45, so 4050000 ticks gives 90000. Items whose stream
        /// file is missing are skipped and leave m_prevClip unchanged.
        /// </summary>
        private void AddDeviceClipInfo(DeviceStorage storage, string baseDirectory, PlayItem playItem)
        {
            UInt32 duration = (playItem.OUTTime - playItem.INTime)/45;

            string videoFile = Path.Combine(Path.Combine(baseDirectory, StreamDirectory), playItem.ClipInformationFileName + StreamExtension);
            string clipFile = Path.Combine(Path.Combine(baseDirectory, ClipInfoDirectory), playItem.ClipInformationFileName + ClipInfoExtension);

            if (File.Exists(videoFile))
            {
                // Condition 6 appends this stream file to the previous clip and adds its size and
                // duration, whose setters refresh the display strings. A condition-6 item with no
                // previous clip starts a new clip.
                if (playItem.ConnectionCondition == 6 && m_prevClip != null) // connects the previous clip
                {
                    m_prevClip.VideoFilesOnDevice.Add(videoFile);
                    FileInfo fi = new FileInfo(videoFile);
                    m_prevClip.FileSize += fi.Length;
                    m_prevClip.Duration += duration;
                }
                else
                {
                    DeviceClip clip = AddDeviceClipInfo(storage, videoFile);
                    // Nothing here catches a failure reading the clip file, so it propagates out
                    // of GetMediaInformation.
                    SetInfoFromClipFile(storage, clip, clipFile);

                    clip.VideoFilesOnDevice.Add(videoFile);
                    clip.Duration = duration;
                    m_prevClip = clip;
                }
            }
        }

        /// <summary>
        /// m_prevClip persists across playlist files within one call, so a condition-6 item at the
        /// start of a later file joins the last clip of the earlier one.
        /// </summary>
        private void GetClipListFromPlaylistFiles(DeviceStorage storage)
        {
            m_prevClip = null;

            string baseDirectory = GetBaseDirectory(storage.RootPath);

            string[] playlistFiles = Directory.GetFiles(Path.Combine(baseDirectory, PlaylistDirectory), PlaylistPattern);

            foreach (string playlistFile in playlistFiles)
            {
                PlaylistFile playlist = new PlaylistFile(playlistFile);
                for (int i = 0; i < playlist.blkPlayList.NumberOfPlayItems; i++)
                {
                    PlayItem playItem = playlist.blkPlayList.blkPlayItems[i];
                    AddDeviceClipInfo(storage, baseDirectory, playItem);
                }
            }
        }

        /// <summary>
        /// The display name comes from the deviceNameAVCHD resource with the root path as its
        /// argument, and the ID is the root path's hash as eight hex digits. CapturePath must
        /// already be set, since each new clip's local path is built from it.
        /// </summary>
        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            ResourceFactory rfactory = ResourceFactory.GetInstance();
            storage.Name = string.Format(rfactory.GetString("deviceNameAVCHD"), storage.RootPath);
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");
            
            GetClipListFromPlaylistFiles(storage);

            return storage;
        }
    }
}

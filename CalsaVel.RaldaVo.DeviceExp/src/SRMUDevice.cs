/*
 * Recognizes a storage root whose VIDEO\HVR folder holds non-empty .M2T, .AVI or .DV files, and
 * turns the dated .M2T and .AVI recordings there into DeviceClip entries on a DeviceStorage.
 * CanHandleMedia is the quick probe. GetMediaInformation names and identifies the storage, sorts
 * the files so each recording is followed by its continuation parts, folds those parts into one
 * clip, marks clips already in the capture folder as imported and attaches matching .IDX files.
 * Both methods catch every exception, so an unreadable card reads as no media or as a partial clip
 * list.
 */
namespace CalsaVel.RaldaVo.DeviceExp
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal class SRMUDevice : IDevice
    {
        /// <summary>
        /// Returns true as soon as one file matching any pattern in fileIdentifiers has a non-zero
        /// length. Empty files alone, a missing folder or any exception while probing all give
        /// false.
        /// </summary>
        public bool CanHandleMedia(string rootPath)
        {
            bool hasMedia = false;

            try
            {
                string fileDirectory = Path.Combine(rootPath, rootDirectory);

                if (Directory.Exists(fileDirectory))
                {
                    for (int i = 0; i < this.fileIdentifiers.Length; i++)
                    {
                        string[] files = Directory.GetFiles(fileDirectory, fileIdentifiers[i]);

                        foreach (string filePath in files)
                        {
                            FileInfo info = new FileInfo(filePath);

                            if (info.Length > 0)
                            {
                                hasMedia = true;
                                return hasMedia;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return hasMedia;
        }

        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            CalsaVel.RaldaVo.Kernel.ResourceFactory resources = RaldaVo.Kernel.ResourceFactory.GetInstance();

            storage.Name = string.Format(resources.GetString("deviceNameSRMU"), storage.RootPath);
            // The ID is the root path's string hash as eight uppercase hex digits, and it prefixes
            // every clip ID built below, so clips from the same root path share it.
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");

            try
            {
                string fileDirectory = Path.Combine(storage.RootPath, rootDirectory);

                if (Directory.Exists(fileDirectory))
                {
                    // Only names that fit the dated patterns become clips, and unlike
                    // CanHandleMedia, .DV files are not listed here.
                    string[] m2tFiles = Directory.GetFiles(fileDirectory, M2TNamePattern);
                    string[] aviFiles = Directory.GetFiles(fileDirectory, AVINamePattern);
                    string[] allFiles = new string[m2tFiles.Length + aviFiles.Length];

                    m2tFiles.CopyTo(allFiles, 0);
                    aviFiles.CopyTo(allFiles, m2tFiles.Length);

                    // Sort the file list so that partial files (_DISC_xxx.M2T) come directly after
                    // the complete file in the list.
                    Array.Sort(allFiles);

                    // The index is advanced inside the body, not in the header, because one pass
                    // can consume a complete file plus any number of continuation parts.
                    for (int i = 0; i < allFiles.Length; )
                    {
                        FileInfo info = new FileInfo(allFiles[i]);

                        // check if size is zero --> broken clip
                        if (info.Length <= 0)
                        {
                            i++;
                            continue;
                        }

                        string recordDt = null;

                        DeviceClip videoFile = new DeviceClip();

                        videoFile.FilePath = allFiles[i];
                        videoFile.RecordTime = info.LastWriteTime;
                        // The clip ID is storage ID, file name and last-write time, e.g.
                        // 1A2B3C4D_<name>_yyyyMMdd_HHmmss, so the same file written again at
                        // another time gets a new ID.
                        videoFile.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                            storage.ID,
                            Path.GetFileNameWithoutExtension(allFiles[i]),
                            videoFile.RecordTime.Year,
                            videoFile.RecordTime.Month,
                            videoFile.RecordTime.Day,
                            videoFile.RecordTime.Hour,
                            videoFile.RecordTime.Minute,
                            videoFile.RecordTime.Second);

                        videoFile.Name = Path.GetFileNameWithoutExtension(allFiles[i]);
                        videoFile.FileSize = info.Length;

                        recordDt = string.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}",
                            videoFile.RecordTime.Year,
                            videoFile.RecordTime.Month,
                            videoFile.RecordTime.Day,
                            videoFile.RecordTime.Hour,
                            videoFile.RecordTime.Minute,
                            videoFile.RecordTime.Second);

                        // The record time as yyyyMMdd_HHmmss, then the first 7 name characters,
                        // then the extension, e.g. yyyyMMdd_HHmmss + 10_0916 + .M2T. Names
                        // matching the patterns are at least 25 characters long, so Substring(0, 7)
                        // stays in range.
                        videoFile.LocalFileName = recordDt + videoFile.Name.Substring(0, 7) + Path.GetExtension(allFiles[i]);

                        videoFile.LocalFilePath = Path.Combine(storage.CapturePath, videoFile.LocalFileName);
                        videoFile.Status = DeviceClip.StatusFlags.OnDevice;
                        videoFile.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;
                        videoFile.Status &= ~DeviceClip.StatusFlags.AspectRatioVerified;

                        // For .M2T clips, any file in the capture folder whose name is the local
                        // base name with any suffix before the extension marks the clip imported.
                        // Other clips need the exact local path to exist.
                        if (Path.GetExtension(videoFile.LocalFileName).ToLower() == ".m2t" && Directory.Exists(storage.CapturePath))
                        {
                            string capturedFilePattern = Path.GetFileNameWithoutExtension(videoFile.LocalFileName) + '*' + Path.GetExtension(videoFile.LocalFileName);
                            string[] captureFileList = Directory.GetFiles(storage.CapturePath, capturedFilePattern);
                            if (captureFileList.Length > 0)
                            {
                                videoFile.Status |= DeviceClip.StatusFlags.Imported;
                            }
                        }
                        else if (File.Exists(videoFile.LocalFilePath))
                        {
                            videoFile.Status |= DeviceClip.StatusFlags.Imported;
                        }

                        storage.Add(videoFile);
                        i++;		// Move past the current clip.

                        // videoList starts with the clip's own file, read back through i - 1
                        // because i has already moved past it.
                        List<string> videoList = new List<string>();
                        videoList.Add(allFiles[i - 1]);

                        // Check if the next video is a continuation of the same video, i.e. Video 10 was larger than 2 GB and the second part 
                        // will be stored in a file with a _DISC_x_ extension. The "same video" check is done by looking for the identifying
                        // part of the file name, the first 7 characters. It will be like 10_0916. 
                        if (Path.GetExtension(allFiles[i - 1]).Contains(".M2T") || Path.GetExtension(allFiles[i - 1]).Contains(".AVI"))
                        {
                            string nameToFind = videoFile.Name.Substring(0, 7);
                            // Scans forward from the next sorted entry while the first seven name
                            // characters match, e.g. 10_0916. Each match advances i so the part is
                            // not listed as its own clip, but only non-empty parts add their
                            // length to FileSize and their path to videoList. The first mismatch
                            // ends the run.
                            for (int j = i; j < allFiles.Length; j++)
                            {
                                string currentName = Path.GetFileNameWithoutExtension(allFiles[j]).Substring(0, 7);
                                if (currentName != nameToFind)
                                {
                                    break;
                                }
                                else
                                {
                                    i++;		// Skip the partial video.
                                    FileInfo partialVideoInfo = new FileInfo(allFiles[j]);
                                    if (0 < partialVideoInfo.Length)
                                    {
                                        videoFile.FileSize += partialVideoInfo.Length;
                                        videoList.Add(allFiles[j]);
                                    }
                                }
                            }
                        }

                        // The list holds the main file first, then its non-empty parts in sorted
                        // order.
                        videoFile.VideoFilesOnDevice = videoList;

                        // Next, import the .IDX files
                        string[] indxFiles = Directory.GetFiles(fileDirectory, videoFile.Name + ".IDX");
                        Array.Sort(indxFiles);

                        // Each non-empty .IDX whose name equals the clip name is attached as an
                        // aux file, with the same record-time and seven-character prefix as the
                        // video's local name, so the two local names differ only in extension.
                        foreach (var item in indxFiles)
                        {
                            var idxInfo = new FileInfo(item);

                            if (0 < idxInfo.Length)
                            {
                                videoFile.AddAuxFile(item, recordDt + videoFile.Name.Substring(0, 7) + Path.GetExtension(item));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Also reached after any exception; clips added before the failure stay in storage.
            return storage;
        }

        private const string M2TNamePattern = "??_????_????-??-??_??????*.M2T";
        private const string AVINamePattern = "??_????_????-??-??_??????*.AVI";

        /// <summary>
        /// Folder relative to the storage root that both methods search.
        /// </summary>
        private string rootDirectory = Path.Combine("VIDEO", "HVR");
        private string[] fileIdentifiers = new string[] { "*.M2T", "*.AVI", "*.DV" };
    }
}

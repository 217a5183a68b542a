using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Handles VIDEO_TS\ title sets and DVD_RTAV\ recorder discs. Unlike HDDDevice, it looks for
	/// files directly in these folders, not in subfolders.
	/// </summary>
	class DVDDevice : IDevice
	{
        // directoy, in which media data may reside
        private string[] rootDirectories = { @"VIDEO_TS\", @"DVD_RTAV\" };
        // media file identifiers
        private string[] fileIdentifiers = { "*.VOB", "*.VRO", "*.MPG" };

        // known media types are MPEG-2 streams containing Video, Audio
        // (and maybe some other modified data like subtitles)
        // the files are binarywise interleaved sections of this stream
        // it can be imported into a regular timeline without a need
        // of extracting raw data files

        public bool CanHandleMedia(string rootPath)
        {
            // Returns true on the first non-empty .VOB, .VRO or .MPG directly inside VIDEO_TS\ or
            // DVD_RTAV\. Any IO exception gives false.
            try
            {
                // Verify the existence of directories, which could contain clip information
                for (int i = 0; i < rootDirectories.Length; i++)
                {
                    string path = Path.Combine(rootPath, rootDirectories[i]);
                    if (Directory.Exists(path))
                    {
                        // FILE: *.VOB & *.VRO & *.MPG
                        for (int j = 0; j < fileIdentifiers.Length; j++)
                        {
                            string[] files = Directory.GetFiles(path, fileIdentifiers[j]);
                            foreach (string file in files)
                            {
                                FileInfo fileInfo = new FileInfo(file);
                                // check, if it's a video file
                                if (0 >= fileInfo.Length)
                                    continue;

                                // found a DVD video or media file data
                                // DVD video file: VIDEO_TS\VTS_xx_x.VOB
                                // other media file: DVD_RTAV\VR_MOVIE.VRO, DVD_RTAV\xxxxxMNV.MPG
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // getting exceptions is normal
                // e.g. at scanning a CD/DVD or an unavailable network path
            }
            // return false, if no known video file could be found
            return false;
        }

        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            ResourceFactory resFac = ResourceFactory.GetInstance();
            storage.Name = string.Format(resFac.GetString("deviceNameDVD"), storage.RootPath);
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");
            try
            {
                // Find the clips; clips could be in different directories
                // e.g. VIDEO_TS\ or DVD_RTAV\
                string firstPath = Path.Combine(storage.RootPath, @"VIDEO_TS\");
                string sTime = null;
                if (Directory.Exists(firstPath))
                {
                    // DVD video files have to be in this format
                    string[] listOfFiles = Directory.GetFiles(firstPath, @"VTS_??_?.VOB");
                    // Sorting puts the parts of one title set next to each other in order, such as
                    // VTS_01_0 then VTS_01_1. The grouping loop below depends on this.
                    Array.Sort<string>(listOfFiles);
                    // The index advances only inside the body, once for the file that starts a
                    // clip and once for each part joined to it, so no file is visited twice.
                    for (int i = 0; i < listOfFiles.Length; )
                    {
                        FileInfo fileInfo = new FileInfo(listOfFiles[i]);
                        if (0 >= fileInfo.Length)
                        {
                            ++i;
                            continue;
                        }

                        // The first six characters, such as "VTS_01" from "VTS_01_1", name the
                        // clip and serve as the grouping key. The file pattern guarantees there
                        // are at least eight characters.
                        string tmpSinfo = Path.GetFileNameWithoutExtension(listOfFiles[i]).Substring(0, 6);
                        // BuildClip fills sTime, and the index-file names below reuse it.
                        DeviceClip devClp = BuildClip(fileInfo, tmpSinfo, ref sTime, storage);

                        ++i; // skip to the next for iteration, because this file is 
                             // write into the actual media object

                        //DO NOT SORT, files are alphabetically ordered through the code above!
                        List<string> songFiles = new List<string>();
                        // i has already been advanced, so i - 1 is the file the clip was built
                        // from.
                        songFiles.Add(listOfFiles[i - 1]);

                        // Also allow multipart files
                        for (int j = i; j < listOfFiles.Length; ++j)
                        {
                            if (!listOfFiles[j].Contains(tmpSinfo))
                                break;

                            ++i;
                            FileInfo info = new FileInfo(listOfFiles[j]);

                            // ignor empty files
                            if (0 < info.Length)
                            {
                                devClp.FileSize += info.Length;
                                songFiles.Add(listOfFiles[j]);
                            }
                        }

                        devClp.VideoFilesOnDevice = songFiles;

                        // build a list of all available auxiliary files for the media object
                        string fileFilter = string.Format(@"{0}*.IFO", tmpSinfo);
                        string[] listOfAux = Directory.GetFiles(firstPath, fileFilter);
                        Array.Sort<string>(listOfAux);
                        foreach (string auxFile in listOfAux)
                        {
                            FileInfo info = new FileInfo(auxFile);

                            // ignor empty files
                            if (0 < info.Length)
                                devClp.AddAuxFile(auxFile, sTime + devClp.Name + Path.GetExtension(auxFile));
                        }
                    }
                    // check for special MPEG files just copied into DVD folder
                    string[] possClpFiles = Directory.GetFiles(firstPath, "*.MPG");
                    foreach (string file in possClpFiles)
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        if (0 >= fileInfo.Length)
                            continue;

                        BuildClip(fileInfo, Path.GetFileNameWithoutExtension(file), ref sTime, storage);
                    }
                }

                // Both folders are always scanned, so a disc holding VIDEO_TS\ and DVD_RTAV\
                // contributes clips from each.
                firstPath = Path.Combine(storage.RootPath, @"DVD_RTAV\");
                if (Directory.Exists(firstPath))
                {
                    // check folder for special VR_MOVIE.VRO file 
                    // if this DVD is a  multi session DVD this file is not avaible
                    string filepath = firstPath + "VR_MOVIE.VRO";
                    if(File.Exists(filepath))
                    {
                        FileInfo fileInfo = new FileInfo(filepath);
                        if(0 < fileInfo.Length)
                        {
                            // The whole VR_MOVIE.VRO file becomes one clip, named "VR_MOVIE".
                            DeviceClip devClp = BuildClip(fileInfo, Path.GetFileNameWithoutExtension(filepath), ref sTime, storage);

                            // build a list of all available auxiliary files for the media object
                            filepath = firstPath + "VR_MANGR.IFO";
                            if(File.Exists(filepath))
                            {
                                fileInfo = new FileInfo(filepath);

                                // ignore empty files
                                if (0 < fileInfo.Length)
                                    devClp.AddAuxFile(filepath, sTime + devClp.Name + Path.GetExtension(filepath));
                            }
                        }
                    }
                    // Each .MPG file in DVD_RTAV\ becomes a separate clip named after its own
                    // file.
                    string[] possClpFiles = Directory.GetFiles(firstPath, "*.MPG");
                    foreach (string file in possClpFiles)
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        if (0 >= fileInfo.Length)
                            continue;

                        BuildClip(fileInfo, Path.GetFileNameWithoutExtension(file), ref sTime, storage);
                    }
                }
            }
            catch (Exception)
            {
                // getting exceptions is normal
                // e.g. at scanning a CD/DVD or an unavailable network path
            }
            return storage;
        }

        /// <summary>
        /// Creates, registers and returns a clip for one file. sTime receives the yyyyMMdd_HHmmss
        /// stamp of the last write time so that callers can give side files the same name.
        /// </summary>
        private DeviceClip BuildClip(FileInfo info, string name, ref string sTime, DeviceStorage storage)
        {
            DeviceClip devClp = new DeviceClip();
            devClp.FilePath = info.FullName;
            devClp.RecordTime = info.LastWriteTime;
            devClp.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                                    storage.ID,
                                    Path.GetFileNameWithoutExtension(info.FullName),
                                    devClp.RecordTime.Year,
                                    devClp.RecordTime.Month,
                                    devClp.RecordTime.Day,
                                    devClp.RecordTime.Hour,
                                    devClp.RecordTime.Minute,
                                    devClp.RecordTime.Second);
            devClp.Name = name;
            devClp.FileSize = info.Length;
            sTime = string.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}",
                                                            devClp.RecordTime.Year,
                                                            devClp.RecordTime.Month,
                                                            devClp.RecordTime.Day,
                                                            devClp.RecordTime.Hour,
                                                            devClp.RecordTime.Minute,
                                                            devClp.RecordTime.Second);
            // For example, the name "VTS_01" for a .VOB file gives the stamp followed by
            // "VTS_01.VOB".
            devClp.LocalFileName = sTime + name + Path.GetExtension(info.FullName);
            devClp.LocalFilePath = Path.Combine(
                                        storage.CapturePath,
                                        devClp.LocalFileName
                                        );
            // preset with "OnDevice"
            devClp.Status = DeviceClip.StatusFlags.OnDevice;
            devClp.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;
            // if file was previously imported
            if (File.Exists(devClp.LocalFilePath))
            {
                devClp.Status |= DeviceClip.StatusFlags.Imported;
            }
            storage.Add(devClp);

            return devClp;
        }
    }
}

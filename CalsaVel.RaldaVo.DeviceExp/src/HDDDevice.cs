/*
 * Recognises a device whose clips lie in numbered subfolders of HDVF (M2T files) or DVF (AVI
 * files), and turns each such subfolder into at most one clip in the given DeviceStorage.
 * CanHandleMedia answers true at the first non-empty .M2T or .AVI file in any subfolder of either
 * root. GetMediaInformation walks the same folders and takes the first three characters of each
 * subfolder name as a folder number. It builds a clip from the first non-empty matching video
 * file, then attaches every non-empty matching video file and every non-empty .IDX file starting
 * with that number. Any exception ends the scan, keeping the clips already added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp
{
    class HDDDevice : IDevice
    {
        // directories, in which media data may reside
        private string[] rootDirectories = { @"HDVF\", @"DVF\" };
        // media file identifiers
        private string[] fileIdentifiers = { "*.M2T", "*.AVI" };

        public bool CanHandleMedia(string rootPath)
        {
            try
            {
                // Verify the existence of directories, which could contain clip information
                for (int i = 0; i < rootDirectories.Length; i++)
                {
                    // Backslashes in the table become the platform separator, so the combined path
                    // keeps a trailing separator; GetMediaInformation relies on this when it cuts
                    // the folder number out of each subfolder path.
                    string path = Path.Combine(rootPath, rootDirectories[i].Replace('\\', Path.DirectorySeparatorChar));
                    if (Directory.Exists(path))
                    {
                        // SUB-FOLDER: ???Mxx??
                        string[] subDirs = Directory.GetDirectories(path);

                        foreach (string subDir in subDirs)
                        {
                            // FILE: ???xxxxx.M2T & ???xxxxx.AVI
                            for (int j = 0; j < fileIdentifiers.Length; j++)
                            {
                                // Unlike GetMediaInformation, any .M2T or .AVI file in any
                                // subfolder counts here, whichever root it sits under and whatever
                                // its name.
                                string[] foundFiles = Directory.GetFiles(subDir, fileIdentifiers[j]);
                                foreach (string file in foundFiles)
                                {
                                    FileInfo fileInfo = new FileInfo(file);
                                    if (0 < fileInfo.Length)
                                    {
                                        // video file found -> supported media type
                                        return true;
                                    }
                                }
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
            storage.Name = string.Format(resFac.GetString("deviceNameHDD"), storage.RootPath);
            // The storage ID is the root path's hash as eight hex digits and prefixes every clip
            // ID built below.
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");
            try
            {
                // Find the clips on the HDD; clips could be in different root directories
                // e.g. HDVF\ or DVF\
                for (int r = 0; r < rootDirectories.Length; r++)
                {
                    string path = Path.Combine(storage.RootPath, rootDirectories[r].Replace('\\', Path.DirectorySeparatorChar));
                    if (Directory.Exists(path))
                    {
                        // SUB-FOLDER: ???Mxx??
                        string[] subDirs = Directory.GetDirectories(path);

                        // Because path ends in a separator, each subfolder path starts with path,
                        // and Substring(path.Length, 3) gives the first three characters of the
                        // folder name, e.g. folder 105MNV01 gives 105; a folder name shorter than
                        // three characters makes Substring throw, and the outer catch then ends
                        // the whole scan.
                        foreach (string subDir in subDirs)
                        {
                            // FILE: ???xxxxx.M2T
                            string folderNumber = subDir.Substring(path.Length, 3);
                            string fileFilter = null;
                            string auxFileFilter = null;
                            // HDVF must be tested first: "HDVF\" also contains "DVF\", so swapping
                            // the branches would send HDVF folders to the AVI filter.
                            if (rootDirectories[r].Contains(@"HDVF\"))
                            {
                                // For folder number 105 this matches eight-character names such as
                                // ABC10502.M2T: any three characters, the folder number, then any
                                // two.
                                fileFilter = string.Format(@"???{0}??.M2T", folderNumber);
                            }
                            else if (rootDirectories[r].Contains(@"DVF\"))
                            {
                                fileFilter = string.Format(@"???{0}??.AVI", folderNumber);
                            }
                            else
                            {
                                // A root entry matching neither name leaves the subfolder loop, so
                                // no further subfolders of that root are scanned.
                                break;
                            }
                            // Auxiliary files are .IDX files whose names start with the folder
                            // number, e.g. 105*.IDX.
                            auxFileFilter = string.Format(@"{0}*.IDX", folderNumber);
                            string[] listOfFiles = Directory.GetFiles(subDir, fileFilter);
                            string[] listOfAuxFiles = Directory.GetFiles(subDir, auxFileFilter);
                            // Both lists are sorted, so the clip is built from the alphabetically
                            // first non-empty video file and the attached lists keep name order.
                            Array.Sort<string>(listOfAuxFiles);
                            Array.Sort<string>(listOfFiles);
                            // These three are reset for each subfolder and carry the first clip's
                            // data to the attach steps below.
                            string sTime = null;
                            DeviceClip devClp = null;
                            string filename = null;
                            // Runs only until the first non-empty file: that file becomes the
                            // clip, and the break at the end leaves the loop.
                            for(int i=0; i<listOfFiles.Length; ++i)
                            {
                                FileInfo fileInfo = new FileInfo(listOfFiles[i]);
                                // check, if it's a video file
                                if (0 >= fileInfo.Length)
                                    continue;

                                devClp = new DeviceClip();
                                devClp.FilePath = listOfFiles[i];
                                devClp.RecordTime = fileInfo.LastWriteTime;
                                // ID is storage ID, file name and write time, e.g.
                                // 1A2B3C4D_ABC10502_yyyyMMdd_HHmmss.
                                devClp.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                                    new object[] { storage.ID,
                                    Path.GetFileNameWithoutExtension(listOfFiles[i]),
                                    devClp.RecordTime.Year,
                                    devClp.RecordTime.Month,
                                    devClp.RecordTime.Day,
                                    devClp.RecordTime.Hour,
                                    devClp.RecordTime.Minute,
                                    devClp.RecordTime.Second }
                                    );
                                string tmpSinfo = Path.GetFileNameWithoutExtension(listOfFiles[i]);
                                // Name is the first six characters, e.g. ABC10502 gives ABC105;
                                // the filter only yields eight-character names, so this cannot run
                                // past the end, and all parts of one subfolder share the name.
                                devClp.Name = tmpSinfo.Substring(0, 6);
                                devClp.FileSize = fileInfo.Length;
                                sTime = string.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}",
                                                                                devClp.RecordTime.Year,
                                                                                devClp.RecordTime.Month,
                                                                                devClp.RecordTime.Day,
                                                                                devClp.RecordTime.Hour,
                                                                                devClp.RecordTime.Minute,
                                                                                devClp.RecordTime.Second);
                                // Local name is timestamp, name and extension with no separator,
                                // e.g. yyyyMMdd_HHmmssABC105.M2T; the same prefix names the
                                // auxiliary copies.
                                devClp.LocalFileName = sTime + devClp.Name + Path.GetExtension(listOfFiles[i]);
                                devClp.LocalFilePath = Path.Combine(
                                                            storage.CapturePath,
                                                            devClp.LocalFileName
                                                            );
                                // preset with "OnDevice"
                                devClp.Status = DeviceClip.StatusFlags.OnDevice;
                                devClp.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;

                                // filter status of certain proxy clips
                                devClp.Status &= ~DeviceClip.StatusFlags.HasMultipleVideoFiles;

                                // if file was previously imported
                                if( Path.GetExtension(devClp.LocalFileName).ToLower() == ".m2t" &&
                                    Directory.Exists(storage.CapturePath) )
                                {
                                    // if file was previously imported
                                    string patternSearch = Path.GetFileNameWithoutExtension(devClp.LocalFileName) + '*' + Path.GetExtension(devClp.LocalFileName);
                                    // count all left and right files for imported CamcorderHD clips
                                    string[] filesFound = Directory.GetFiles(storage.CapturePath, patternSearch);
                                    // For M2T clips the wildcard between base name and extension
                                    // counts any capture-folder file that extends the local base
                                    // name as an earlier import, not only an exact match; the
                                    // capture folder is checked first because Directory.GetFiles
                                    // throws on a missing folder.
                                    if (0 < filesFound.Length)
                                    {
                                        devClp.Status |= DeviceClip.StatusFlags.Imported;
                                    }
                                }
                                else
                                {
                                    // if file was previously imported
                                    if (File.Exists(devClp.LocalFilePath))
                                    {
                                        // AVI clips, and M2T clips when the capture folder is
                                        // missing, count as imported only when the exact local
                                        // file exists.
                                        devClp.Status |= DeviceClip.StatusFlags.Imported;
                                    }
                                }

                                storage.Add(devClp);
                                // filename marks that a clip was built; it stays null when every
                                // matching file is empty.
                                filename = listOfFiles[i];
                                break; // main "for" loop
                            }
                            // if there is a new media object
                            if (null != filename && null!=devClp)
                            {
                                // FileSize is reset because the loop below sums every non-empty
                                // part again, including the first one already counted.
                                devClp.FileSize = 0;
                                //DO NOT SORT, files are alphabetically ordered through the code above!
                                List<string> songFiles = new List<string>();

                                // listOfFiles is already sorted, so parts are recorded in name
                                // order; empty files are skipped here as in the loop above.
                                foreach (string songname in listOfFiles)
                                {
                                    FileInfo info = new FileInfo(songname);

                                    // ignor empty files
                                    if (0 < info.Length)
                                    {
                                        devClp.FileSize += info.Length;
                                        songFiles.Add(songname);
                                    }
                                }
                                devClp.VideoFilesOnDevice = songFiles;
                            }

                            // build a list of all available auxiliary files for the media object
                            if (null != devClp)
                            {
                                // devClp is non-null only when a clip was built, so .IDX files in
                                // a subfolder without usable video are ignored; each copy is named
                                // from the clip's timestamp and name plus .IDX.
                                foreach (string auxFile in listOfAuxFiles)
                                {
                                    FileInfo info = new FileInfo(auxFile);

                                    // ignor empty files
                                    if (0 < info.Length)
                                        devClp.AddAuxFile(auxFile, sTime + devClp.Name + Path.GetExtension(auxFile));
                                }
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
            // Returns the storage object it was given, now holding the added clips; scan errors
            // are swallowed, so a partial list can come back.
            return storage;
        }
    }
}

/*
 * Recognises RED camera media laid out as .RDM folders directly under the root, each holding .RDC
 * folders with .R3D files, and lists one clip per .RDC folder in the given DeviceStorage.
 * CanHandleMedia walks the same three levels and stops at the first non-empty .R3D file.
 * GetMediaInformation sorts each folder's .R3D files, builds the clip from the first and attaches
 * the rest plus every .SfDecProp file in that folder as auxiliary files. All local copies are
 * named with the first file's timestamp. Any exception ends the scan, keeping the clips already
 * added.
 */
using System;
using System.Text;
using System.IO;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp
{
    class REDDevice : IDevice
    {
        // file filter to see, if a devide contains red clips
        private string[] redpatterns = { "*.RDM", "*.RDC", "*.R3D", "*.mov", "*.SfDecProp" };

        public bool CanHandleMedia(string rootPath)
        {
            try
            {
                // Check the existence of certain files and folders
                string[] redDirs = Directory.GetDirectories(rootPath, redpatterns[0]);
                // redpatterns is read by index: [0] and [1] are folder patterns for the two folder
                // levels, [2] is the clip file pattern.
                foreach (string dir in redDirs)
                {
                    string[] subs = Directory.GetDirectories(dir, redpatterns[1]);
                    foreach (string sub in subs)
                    {
                        string[] redItems = Directory.GetFiles(sub, redpatterns[2]);
                        foreach (string item in redItems)
                        {
                            FileInfo info = new FileInfo(item);

                            // ignor empty files
                            if (info.Length > 0)
                            {
                                // assuming media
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
            return false;
        }

        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            ResourceFactory resFac = ResourceFactory.GetInstance();
            storage.Name = string.Format(resFac.GetString("deviceNameRED"), storage.RootPath);
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");
            try
            {
                // Check the existence of certain files and folders
                string[] redDirs = Directory.GetDirectories(storage.RootPath, redpatterns[0]);
                foreach (string dir in redDirs)
                {
                    string[] subs = Directory.GetDirectories(dir, redpatterns[1]);
                    foreach (string sub in subs)
                    {
                        string[] redItems = Directory.GetFiles(sub, redpatterns[2]);
                        // Unlike CanHandleMedia, file length is not checked here: an empty first
                        // .R3D still becomes the clip, and an .RDC folder without .R3D files gives
                        // no clip.
                        if (redItems.Length > 0)
                        {
                            // Sorting makes the alphabetically first file the clip and keeps the
                            // remaining parts in name order.
                            Array.Sort<string>(redItems);
                            // Assume new media object found
                            DeviceClip newObject = new DeviceClip();

                            // first file -> R3D clip
                            FileInfo info = new FileInfo(redItems[0]);
                            newObject.FilePath = redItems[0];
                            newObject.RecordTime = info.LastWriteTime;
                            newObject.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                                                        storage.ID,
                                                        Path.GetFileNameWithoutExtension(redItems[0]),
                                                        newObject.RecordTime.Year,
                                                        newObject.RecordTime.Month,
                                                        newObject.RecordTime.Day,
                                                        newObject.RecordTime.Hour,
                                                        newObject.RecordTime.Minute,
                                                        newObject.RecordTime.Second);
                            newObject.Name = Path.GetFileNameWithoutExtension(redItems[0]);
                            newObject.FileSize = info.Length;
                            // secondInfo is the first file's write time as yyyyMMdd_HHmmss and
                            // prefixes the local name of every file attached to this clip.
                            string secondInfo = string.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}",
                                                        newObject.RecordTime.Year,
                                                        newObject.RecordTime.Month,
                                                        newObject.RecordTime.Day,
                                                        newObject.RecordTime.Hour,
                                                        newObject.RecordTime.Minute,
                                                        newObject.RecordTime.Second);
                            // The local name keeps everything from the last underscore of the full
                            // path, e.g. a file ending in _001.R3D becomes
                            // yyyyMMdd_HHmmss_001.R3D; with no underscore anywhere in the path
                            // LastIndexOf returns -1, Substring throws and the catch ends the
                            // scan.
                            int index = redItems[0].LastIndexOf('_');
                            newObject.LocalFileName = secondInfo + redItems[0].Substring(index);
                            newObject.LocalFilePath = Path.Combine(
                                                        storage.CapturePath,
                                                        newObject.LocalFileName
                                                        );
                            // preset with "OnDevice"
                            newObject.Status = DeviceClip.StatusFlags.OnDevice;
                            newObject.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;
                            // if file was previously imported
                            if (File.Exists(newObject.LocalFilePath))
                            {
                                // Imported is judged only on the first file's local copy, not on
                                // the attached parts.
                                newObject.Status |= DeviceClip.StatusFlags.Imported;
                            }
                            storage.Add(newObject);

                            // second to N file -> ???xxxxx_NNN.R3D
                            for (int i = 1; i < redItems.Length; i++)
                            {
                                index = redItems[i].LastIndexOf('_');
                                // Each further part is attached under its own underscore suffix
                                // and its size is added, so FileSize covers all .R3D parts of the
                                // folder.
                                newObject.AddAuxFile(redItems[i], secondInfo + redItems[i].Substring(index));
                                FileInfo auxInfo = new FileInfo(redItems[i]);
                                newObject.FileSize += auxInfo.Length;
                            }
                            // .SfDecProp files
                            string[] redAuxItems = Directory.GetFiles(sub, redpatterns[4]);
                            // .SfDecProp files (pattern [4]) get local names the same way, but
                            // their sizes are not added to FileSize.
                            foreach (string item in redAuxItems)
                            {
                                index = item.LastIndexOf('_');
                                newObject.AddAuxFile(item, secondInfo + item.Substring(index));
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
            // Returns the given storage object; errors are swallowed, so it may hold only some of
            // the clips.
            return storage;
        }
    }
}

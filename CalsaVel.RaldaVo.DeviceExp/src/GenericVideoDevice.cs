/*
 * Recognises a device whose media sits under an mp_root folder and lists each M2U?????.MPG file
 * found anywhere beneath it as a clip in the given DeviceStorage. GetBaseDirectory picks the base
 * folder, and CanHandleMedia uses it to decide whether the device applies. GetMediaInformation
 * names the storage and hands each found file to AddDeviceClipInfo. AddDeviceClipInfo builds the
 * clip, marks it imported when its local copy already exists and adds it to the storage.
 * GetMediaInformation expects a base folder to exist, so CanHandleMedia should answer true before
 * it is called.
 */
using System.Text;
using System.IO;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp
{
    class GenericVideoDevice : IDevice
    {
        // Directory, where base path structure, is located.

        // e.g. "mp_root"
        private string[] BasePaths = new string[] { @"mp_root" };

        // Video filename pattern
        // e.g. "M2U00000.MPG", etc.
        private const string VideoPattern = @"M2U?????.MPG";

        // Video folder pattern
        // e.g. "122PNV01", etc.
        private const string VideoFolderPattern = "???PNV??";

        /// <summary>
        /// Returns the first BasePaths entry that exists as a folder under rootPath, or null when
        /// none does; a null result makes CanHandleMedia answer false.
        /// </summary>
        private string GetBaseDirectory(string rootPath)
        {
            string retPath = null;

            // Find the clips on device.
            foreach (string basePath in BasePaths)
            {
                string path = Path.Combine(rootPath, basePath);
                if (Directory.Exists(path))
                {
                    retPath = path;
                    break;
                }
            }
            return retPath;
        }

        public bool CanHandleMedia(string rootPath)
        {
            string basePath = GetBaseDirectory(rootPath);
            if(null == basePath)
                return false;

            try
            {
                // Verify the existence of files, which could contain clip information
                string[] foldersFound = Directory.GetDirectories(basePath, VideoFolderPattern, SearchOption.TopDirectoryOnly);
                string[] filesFound = Directory.GetFiles(basePath, VideoPattern, SearchOption.AllDirectories);
                // Both tests must pass: at least one ???PNV?? folder directly in the base folder
                // and at least one M2U?????.MPG file at any depth below it; the file need not lie
                // inside such a folder.
                if( 0 < foldersFound.Length && 0 < filesFound.Length )
                {
                    return true;
                }
            }
            catch
            {
                // getting exceptions is normal
                // e.g. at scanning a CD/DVD or an unavailable network path
            }
            // return false, if no known video file could be found
            return false;
        }

        /// <summary>
        /// Builds one clip from a video file and adds it to storage. The ID, the local file name
        /// and the import check all derive from the file's last write time, so a file whose
        /// timestamp changes gets a new ID and no longer matches an earlier import.
        /// </summary>
        private DeviceClip AddDeviceClipInfo(DeviceStorage storage, string file)
        {
            FileInfo info = new FileInfo(file);
            DeviceClip devClp = new DeviceClip();
            devClp.FilePath = file;
            devClp.RecordTime = info.LastWriteTime;
            devClp.ID = string.Format("{0}_{1}_{2:D4}{3:D2}{4:D2}_{5:D2}{6:D2}{7:D2}",
                new object[] { storage.ID,
                                    Path.GetFileNameWithoutExtension(file),
                                    devClp.RecordTime.Year,
                                    devClp.RecordTime.Month,
                                    devClp.RecordTime.Day,
                                    devClp.RecordTime.Hour,
                                    devClp.RecordTime.Minute,
                                    devClp.RecordTime.Second }
            );
            devClp.Name = Path.GetFileNameWithoutExtension(file);
            devClp.FileSize = info.Length;
            // Local name is the file name, an underscore, the timestamp as yyyyMMdd_HHmmss and the
            // original extension, e.g. M2U00001.MPG becomes M2U00001_yyyyMMdd_HHmmss.MPG; here the
            // timestamp follows the name, while the ID puts storage.ID and the name before it.
            devClp.LocalFileName = string.Format("{0}_{1:D4}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}{7}",
                                    Path.GetFileNameWithoutExtension(file), 
                                    devClp.RecordTime.Year,
                                    devClp.RecordTime.Month,
                                    devClp.RecordTime.Day,
                                    devClp.RecordTime.Hour,
                                    devClp.RecordTime.Minute,
                                    devClp.RecordTime.Second,
                                    Path.GetExtension(file));
            devClp.LocalFilePath = Path.Combine(
                                        storage.CapturePath,
                                        devClp.LocalFileName
                                        );
            // Preset with "OnDevice"
            devClp.Status = DeviceClip.StatusFlags.OnDevice;
            // Every clip of this device gets a fixed 4:3 aspect ratio; nothing is read from the
            // file.
            devClp.AspectRatio = DeviceClip.AspectRatioEnum.AR4x3;
            
            // if file was previously imported
            if (File.Exists(devClp.LocalFilePath))
            {
                // Imported is added to OnDevice only when a file with exactly this local name
                // already exists in the capture folder.
                devClp.Status |= DeviceClip.StatusFlags.Imported;
            }
            
            storage.Add(devClp);
        
            return devClp;
        }

        public DeviceStorage GetMediaInformation(DeviceStorage storage)
        {
            ResourceFactory resFac = ResourceFactory.GetInstance();
            storage.Name = string.Format(resFac.GetString("deviceNameSonyVideo"), storage.RootPath);
            storage.ID = storage.RootPath.GetHashCode().ToString("X8");

            string basePath = GetBaseDirectory(storage.RootPath);
            
            // basePath must be non-null here, since Directory.GetFiles throws on a null path, and
            // with no try block any I/O error from the recursive search reaches the caller.
            string[] filesFound = Directory.GetFiles(basePath, VideoPattern, SearchOption.AllDirectories);   
            foreach(string file in filesFound)
            {
                AddDeviceClipInfo(storage, file);
            }
            return storage;
        }
    }
}

/*
 * Holds what is known about one recorded clip: where its files sit on the device, where it lands
 * once imported, its display strings and its status flags. Setting Duration or FileSize recomputes
 * the matching display string, and AddAuxFile derives import paths from the owning storage's
 * capture folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CalsaVel.RaldaVo.DeviceExp
{
    public class AuxFileAssociation
    {
        public string FilePathOnDevice;
        public string ImportedFileName;
        public string ImportedFilePath;
    }

    public class DeviceClip
    {
        /// <summary>
        /// Bit flags combined with |; All sets every bit and None sets none, for use as filters in
        /// DeviceStorage.GetClipList.
        /// </summary>
        [Flags]
        public enum StatusFlags : ulong
        {
            OnDevice = 1,
            Imported = 2,
            HasMultipleVideoFiles = 4,
            AspectRatioVerified = 8,
            All = 0xFFFFFFFFFFFFFFFF,
            None = 0
        };
        public enum AspectRatioEnum
        {
            Unknown,
            AR16x9,
            AR4x3
        };

        private uint m_Duration;
        private long m_FileSize;

        // Info only valid while clip is in the device

        public List<string> VideoFilesOnDevice = new List<string>();
        public string FilePath;
        public List<AuxFileAssociation> AuxFiles = new List<AuxFileAssociation>();

        // Info still valid when clip is imported

        public string LocalFilePath;
        public string LocalFileName;

        // Info always valid

        public string Name;
        public string ID;
        public string InfoLine1;
        public string InfoLine2;
        public string InfoLine3;
        /// <summary>
        /// Milliseconds as set by the AVCHD reader; the setter keeps DurationString in step.
        /// </summary>
        public uint Duration
        {
            get { return m_Duration; }
            set
            {
                m_Duration = value;
                FormatDurationString();
            }
        }
        public long FileSize
        {
            get { return m_FileSize; }
            set
            {
                m_FileSize = value;
                FormatFileSizeString();
            }
        }
        public DateTime RecordTime;
        public string DurationString;
        public string FileSizeString;

        public DeviceStorage Storage; // storage the clip is in

        public bool ClipAlreadyImported; // clip was already in import folder when listed
        public StatusFlags Status;

        public AspectRatioEnum AspectRatio;

        public Dictionary<string, object> ExtraInfo;
        public uint AudioStreams;
        public uint VideoStreams;

        public DeviceClip()
        {
            ExtraInfo = new Dictionary<string, object>();
            AudioStreams = 1;
            VideoStreams = 1;
        }

        /// <summary>
        /// Drops the milliseconds and formats hh:mm:ss, so 5025000 gives 01:23:45; hours do not
        /// wrap.
        /// </summary>
        public void FormatDurationString()
        {
            uint t = Duration / 1000;

            uint s = t % 60;
            uint m = t / 60;
            uint h = m / 60;

            DurationString = string.Format("{0:d02}:{1:d02}:{2:d02}", h, m % 60, s);
        }

        /// <summary>
        /// Uses 1024 bytes per KB but 1000 KB per MB and 1000 MB per GB. Above 2000 MB it shows GB
        /// with up to three decimals, so 3145728000 bytes gives 3.072GB. Otherwise it shows the
        /// unrounded MB value, so 1048576 bytes gives 1.024MB.
        /// </summary>
        public void FormatFileSizeString()
        {
            long fileSizeKB = m_FileSize / 1024;
            double fileSizeMB = fileSizeKB / 1000.0;
            if (fileSizeMB > 2000.0)
                FileSizeString = string.Format("{0:#.###}GB", fileSizeMB / 1000.0);
            else
                FileSizeString = string.Format("{0}MB", fileSizeMB);
        }

        /// <summary>
        /// A null ImportedFileName keeps the device file name. Storage must be set, which
        /// DeviceStorage.Add does, because the import path is built from its CapturePath.
        /// </summary>
        public void AddAuxFile(string FilePathOnDevice, string ImportedFileName)
        {
            AuxFileAssociation assoc = new AuxFileAssociation();
            assoc.FilePathOnDevice = FilePathOnDevice;

            if (ImportedFileName == null)
                assoc.ImportedFileName = Path.GetFileName(FilePathOnDevice);
            else
                assoc.ImportedFileName = ImportedFileName;

            assoc.ImportedFilePath = Path.Combine(Storage.CapturePath, assoc.ImportedFileName);

            AuxFiles.Add(assoc);
        }
    }
}

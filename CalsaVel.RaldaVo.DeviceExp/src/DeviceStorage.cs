/*
 * Represents one scanned medium and owns its clip list. Add links each clip back to the storage.
 * Setting CapturePath re-points the import path of every clip and auxiliary file, and GetClipList
 * filters clips by status bits.
 */
using System.Collections.Generic;
using System.IO;

namespace CalsaVel.RaldaVo.DeviceExp
{
    public class DeviceStorage
    {
        private List<DeviceClip> clipList;

        public string RootPath;
        private string m_capturePath;

        public string Name;
        public string ID;
        public string Label;

        public IDevice Device;

        public Dictionary<string, object> ExtraInfo;

        public List<DeviceClip> ClipList
        {
            get { return clipList; }
            set { clipList = value; }
        }
        /// <summary>
        /// Setting this rebuilds LocalFilePath and every ImportedFilePath from the stored file
        /// names, so clips already added stay consistent. Clips added later build their paths from
        /// the value current when they are created.
        /// </summary>
        public string CapturePath
        {
            get { return m_capturePath; }
            set
            {
                m_capturePath = value;
                foreach (DeviceClip clip in clipList)
                {
                    clip.LocalFilePath = Path.Combine(m_capturePath, clip.LocalFileName);
                    foreach (AuxFileAssociation assoc in clip.AuxFiles)
                    {
                        assoc.ImportedFilePath = Path.Combine(m_capturePath, assoc.ImportedFileName);
                    }
                }
            }
        }

        public DeviceStorage()
        {
            clipList = new List<DeviceClip>();
            ExtraInfo = new Dictionary<string, object>();
        }

        /// <summary>
        /// Setting clip.Storage here is what lets DeviceClip.AddAuxFile find the capture folder.
        /// </summary>
        public void Add(DeviceClip clip)
        {
            clip.Storage = this;
            clipList.Add(clip);
        }

        /// <summary>
        /// Return clips matching criteria
        /// </summary>
        /// <param name="filterpos">return clip only if (Status & filterpos) != 0</param>
        /// <param name="filterneg">return clip only if (Status & filterneg) == 0</param>
        public List<DeviceClip> GetClipList(DeviceClip.StatusFlags filterpos, DeviceClip.StatusFlags filterneg)
        {
            List<DeviceClip> list = new List<DeviceClip>();

            foreach (var clip in clipList)
            {
                if ((filterpos & clip.Status) != 0 && (filterneg & clip.Status) == 0)
                    list.Add(clip);
            }

            return list;
        }
    }
}

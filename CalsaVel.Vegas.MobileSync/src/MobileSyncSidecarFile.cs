/*
 * Holds one clip's sidecar data in memory and moves it between the project, the XML file on disk
 * and an XML string. A new clip is filled by initFromVegasInstance; its file names and markers can
 * be set through the properties; WriteSidecarFile, called after rendering, captures the video's
 * write time. A clip found on disk is read back with initFromExistingXmlDocument. Both directions
 * use the element names from MobileSyncSidecarFileKeys, write numbers in invariant culture, and
 * store dates as UTC milliseconds since 1970.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// The XML sidecar written beside a prepared clip (same base name, .xml): which project and which
    /// part of it the clip holds, its video and thumbnail files, the times to tell whether it is
    /// stale, and the project markers.
    /// </summary>
    public class MobileSyncSidecarFile : IDisposable
    {
        /// <summary>
        /// Fixed at construction; every read and write of the sidecar uses this path.
        /// </summary>
        private readonly String m_xmlPath;
        /// <summary>
        /// Exposed live through Markers. Reading a sidecar clears the list before filling it.
        /// </summary>
        private readonly List<Marker> m_markers = new List<Marker>();

        public String FileUniqueId { get; set; }
        public String ParentProjectPath { get; set; }
        public Boolean EntireProject { get; set; }
        public Int64 StartFrame { get; set; }
        public Int64 EndFrame { get; set; }
        public Int64 StartNanos { get; set; }
        public Int64 EndNanos { get; set; }
        public String StartTimecodeString { get; set; }
        public String EndTimecodeString { get; set; }
        public String ThumbnailFilename { get; set; }
        public String VideoFilename { get; set; }
        /// <summary>
        /// Starts as the .mp4 beside the constructor's path. Reading a sidecar replaces it with the
        /// sidecar's folder plus the stored video file name.
        /// </summary>
        public String VideoFileFullPath { get; set; }

        /// <summary>
        /// Last write time of the project file when the clip was prepared.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// The video file's last write time in UTC, refreshed by WriteSidecarFile whenever the
        /// video exists.
        /// </summary>
        public DateTime VideoFileLastModifiedDate { get; set; }

        public List<Marker> Markers { get { return m_markers; } }

        /// <param name="path">The clip (.mp4) or its sidecar (.xml)</param>
        public MobileSyncSidecarFile(String path)
        {
            // Either extension gives both paths. For "D:\sync\clip.mp4" the sidecar is
            // "D:\sync\clip.xml"; for "D:\sync\clip.xml" the video is "D:\sync\clip.mp4".
            m_xmlPath = Path.ChangeExtension(path, ".xml");
            VideoFileFullPath = Path.ChangeExtension(path, ".mp4");
        }

        public String SidecarPath { get { return m_xmlPath; } }

        public static Int64 ToEpochTimeInMilliseconds(DateTime utc)
        {
            // Gives whole milliseconds since 1970-01-01 UTC, with the fraction truncated toward
            // zero: 00:00:01.0009 UTC gives 1000. The subtraction ignores DateTimeKind, so the
            // argument is taken as UTC.
            return (Int64)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static DateTime FromEpochTimeInMilliseconds(Int64 ms)
        {
            // Inverse of ToEpochTimeInMilliseconds, returning Kind Utc: 1000 gives 1970-01-01
            // 00:00:01 UTC.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms);
        }

        /// <summary>
        /// Reads the sidecar; throws when the file is no mobile sync sidecar.
        /// </summary>
        public void initFromExistingXmlDocument()
        {
            var doc = new XmlDocument();
            doc.Load(m_xmlPath);
            XmlElement root = doc.DocumentElement;
            // A file whose root element is not the clip element is rejected before any property is
            // changed.
            if (root == null || root.Name != MobileSyncSidecarFileKeys.MobileSyncClip)
                throw new FormatException("Not a mobile sync sidecar: " + m_xmlPath);

            // A missing element reads as empty text. For the numeric and boolean keys, empty text
            // makes the parse throw FormatException, which can happen after earlier properties
            // have already been set.
            Func<String, String> text = key => root[key]?.InnerText ?? "";
            Func<String, Int64> number = key => Int64.Parse(text(key), CultureInfo.InvariantCulture);
            FileUniqueId = text(MobileSyncSidecarFileKeys.FileUniqueId);
            ParentProjectPath = text(MobileSyncSidecarFileKeys.ParentProjectPath);
            // Boolean.Parse accepts the "True"/"False" text that ToXmlDocument writes from
            // EntireProject, in any letter case.
            EntireProject = Boolean.Parse(text(MobileSyncSidecarFileKeys.EntireProject));
            StartFrame = number(MobileSyncSidecarFileKeys.StartFrame);
            EndFrame = number(MobileSyncSidecarFileKeys.EndFrame);
            StartNanos = number(MobileSyncSidecarFileKeys.StartNanos);
            EndNanos = number(MobileSyncSidecarFileKeys.EndNanos);
            StartTimecodeString = text(MobileSyncSidecarFileKeys.StartTimecodeString);
            EndTimecodeString = text(MobileSyncSidecarFileKeys.EndTimecodeString);
            ThumbnailFilename = text(MobileSyncSidecarFileKeys.ThumbnailFilename);
            VideoFilename = text(MobileSyncSidecarFileKeys.VideoFilename);
            // The video path is rebuilt from the sidecar's own folder, not from any stored full
            // path, so the two files are found together wherever the folder now lies.
            VideoFileFullPath = Path.Combine(Path.GetDirectoryName(m_xmlPath), VideoFilename);
            // Both stored dates are UTC milliseconds and come back with Kind Utc.
            LastModifiedDate = FromEpochTimeInMilliseconds(number(MobileSyncSidecarFileKeys.ProjectLastModifiedDateTime));
            VideoFileLastModifiedDate = FromEpochTimeInMilliseconds(number(MobileSyncSidecarFileKeys.VideoFileLastModifiedDateTime));

            m_markers.Clear();
            XmlElement list = root[MobileSyncSidecarFileKeys.MarkerList];
            // A sidecar without a marker list loads with no markers. Each marker's offset
            // attribute must parse as an integer, or loading throws.
            if (list != null)
            {
                foreach (XmlElement m in list.GetElementsByTagName(MobileSyncSidecarFileKeys.Marker))
                    m_markers.Add(new Marker(Int64.Parse(m.GetAttribute(MobileSyncSidecarFileKeys.OffsetAttribute), CultureInfo.InvariantCulture), m.GetAttribute(MobileSyncSidecarFileKeys.TextAttribute)));
            }
        }

        /// <summary>
        /// Takes the project and the rendered range: the loop region, a previously prepared region
        /// (start, end), or else the entire project.
        /// </summary>
        public void initFromVegasInstance(Vegas vegas, Boolean loopRegionOnly, Boolean previousRegion, Timecode start, Timecode end)
        {
            Project project = vegas.Project;
            FileUniqueId = Guid.NewGuid().ToString();
            ParentProjectPath = project.FilePath;
            // loopRegionOnly wins over previousRegion. The clip counts as the entire project only
            // when neither flag is set.
            EntireProject = !loopRegionOnly && !previousRegion;

            if (loopRegionOnly)
            {
                // The start and end arguments are used only for a previous region. Here they are
                // replaced by the transport's loop region, with end = start + length.
                start = vegas.Transport.LoopRegionStart;
                end = start + vegas.Transport.LoopRegionLength;
            }
            else if (!previousRegion)
            {
                // For the entire project the range runs from a default Timecode to the project
                // length.
                start = new Timecode();
                end = project.Length;
            }
            StartFrame = start.FrameCount;
            EndFrame = end.FrameCount;
            StartNanos = start.Nanos;
            EndNanos = end.Nanos;
            StartTimecodeString = start.ToString();
            EndTimecodeString = end.ToString();

            // When no file exists at the project path, LastModifiedDate keeps whatever value it
            // already had.
            if (File.Exists(project.FilePath))
                LastModifiedDate = new FileInfo(project.FilePath).LastWriteTime.ToUniversalTime();
        }

        private XmlDocument ToXmlDocument()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement(MobileSyncSidecarFileKeys.MobileSyncClip);
            doc.AppendChild(root);
            // Null values are written as empty elements, which read back as empty strings.
            Action<String, String> add = (key, value) => root.AppendChild(doc.CreateElement(key)).InnerText = value ?? "";
            add(MobileSyncSidecarFileKeys.FileUniqueId, FileUniqueId);
            add(MobileSyncSidecarFileKeys.ParentProjectPath, ParentProjectPath);
            add(MobileSyncSidecarFileKeys.EntireProject, EntireProject.ToString());
            add(MobileSyncSidecarFileKeys.StartFrame, StartFrame.ToString(CultureInfo.InvariantCulture));
            add(MobileSyncSidecarFileKeys.EndFrame, EndFrame.ToString(CultureInfo.InvariantCulture));
            add(MobileSyncSidecarFileKeys.StartNanos, StartNanos.ToString(CultureInfo.InvariantCulture));
            add(MobileSyncSidecarFileKeys.EndNanos, EndNanos.ToString(CultureInfo.InvariantCulture));
            add(MobileSyncSidecarFileKeys.StartTimecodeString, StartTimecodeString);
            add(MobileSyncSidecarFileKeys.EndTimecodeString, EndTimecodeString);
            add(MobileSyncSidecarFileKeys.ThumbnailFilename, ThumbnailFilename);
            add(MobileSyncSidecarFileKeys.VideoFilename, VideoFilename);
            // Both dates are converted to UTC before the epoch conversion: a Kind Utc value passes
            // unchanged, while a local or unspecified value is shifted by the machine's offset.
            add(MobileSyncSidecarFileKeys.ProjectLastModifiedDateTime, ToEpochTimeInMilliseconds(LastModifiedDate.ToUniversalTime()).ToString(CultureInfo.InvariantCulture));
            add(MobileSyncSidecarFileKeys.VideoFileLastModifiedDateTime, ToEpochTimeInMilliseconds(VideoFileLastModifiedDate.ToUniversalTime()).ToString(CultureInfo.InvariantCulture));

            XmlElement list = doc.CreateElement(MobileSyncSidecarFileKeys.MarkerList);
            root.AppendChild(list);
            // Each marker becomes one element carrying offset and text attributes, written in list
            // order, which is the order they are read back.
            foreach (Marker m in m_markers)
            {
                XmlElement e = doc.CreateElement(MobileSyncSidecarFileKeys.Marker);
                e.SetAttribute(MobileSyncSidecarFileKeys.OffsetAttribute, m.offset.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute(MobileSyncSidecarFileKeys.TextAttribute, m.text);
                list.AppendChild(e);
            }
            return doc;
        }

        /// <summary>
        /// Writes the sidecar; the video file's time is taken now, after rendering.
        /// </summary>
        public void WriteSidecarFile()
        {
            // Taking the video's write time here, after rendering, makes the stored time describe
            // the finished file. If the video is missing, the previous value is kept.
            if (File.Exists(VideoFileFullPath))
                VideoFileLastModifiedDate = new FileInfo(VideoFileFullPath).LastWriteTime.ToUniversalTime();
            ToXmlDocument().Save(m_xmlPath);
        }

        /// <summary>
        /// The sidecar as an XML fragment (no declaration), as the host's list concatenates them.
        /// </summary>
        public String GetAsXMLString()
        {
            return ToXmlDocument().DocumentElement.OuterXml;
        }

        public void Dispose()
        {
        }
    }
}

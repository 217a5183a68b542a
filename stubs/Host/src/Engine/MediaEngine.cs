// Stands in for: the host application's media pool behind IMediaCOM / IMediaPoolIterator: media files with
// their streams, UMIDs (read from the file's header), custom metadata, subclips and replacement (relink).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class MediaEngine : EngineObject
    {
        private const int S_OK = 0, S_FALSE = 1;
        private readonly ProjectEngine myProject;
        private readonly Dictionary<uint, IntPtr> myUmidCopies = new Dictionary<uint, IntPtr>();

        public MediaEngine(ProjectEngine project)
        {
            myProject = project;
        }

        private ProjectData Data { get { return myProject.Data; } }

        private void PoolChanged()
        {
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.MediaPoolChanged, null);
        }

        private MediaData Find(string path)
        {
            string full = Path.GetFullPath(path);
            return Data.Media.Find(m => m.MetaType != MetaPathType.Subclip && string.Equals(Path.GetFullPath(m.Path), full, StringComparison.Ordinal));
        }

        public void GetCount(out int count) { count = Data.Media.Count; }

        public void GetMediaID(string path, out uint mediaID, out MetaPathType metaType)
        {
            MediaData m = Find(path);
            mediaID = m == null ? 0 : m.ID;
            metaType = m == null ? MetaPathType.Unknown : m.MetaType;
        }

        public void CreateIterator(out IMediaPoolIterator iterator, out int currentState)
        {
            iterator = ComDispatch.Create<IMediaPoolIterator>(new MediaPoolIterator(myProject));
            currentState = Data.Media.Count == 0 ? 1 : 0;
        }

        public void GetMetaPathType(uint mediaID, out MetaPathType metaType) { metaType = Data.MediaByID(mediaID).MetaType; }
        public void GetFilePath(uint mediaID, out string path) { path = Data.MediaByID(mediaID).Path; }
        public void GetKeyString(uint mediaID, out string path) { path = Data.MediaByID(mediaID).Path; }
        public void GetLength(uint mediaID, out long length) { length = Data.MediaByID(mediaID).Length; }
        public void GetComment(uint mediaID, out string comment) { comment = Data.MediaByID(mediaID).Comment; }
        public void SetComment(uint mediaID, string comment) { Data.MediaByID(mediaID).Comment = comment ?? ""; myProject.Changed(); }
        public void GetTapeName(uint mediaID, out string name) { name = Data.MediaByID(mediaID).TapeName; }
        public void SetTapeName(uint mediaID, string name) { Data.MediaByID(mediaID).TapeName = name ?? ""; myProject.Changed(); }
        public void IsOffline(uint mediaID, out bool isOffline) { MediaData m = Data.MediaByID(mediaID); isOffline = m.MetaType != MetaPathType.Generator && !File.Exists(m.Path); }
        public void GetStreamIsOffline(uint mediaID, uint streamID, out bool isOffline) { IsOffline(mediaID, out isOffline); }

        public void GetUseCount(uint mediaID, out int useCount)
        {
            useCount = 0;
            foreach (TrackData t in Data.Tracks)
                foreach (EventData e in t.Events)
                    foreach (TakeData take in e.Takes)
                        if (take.MediaID == mediaID)
                            useCount++;
        }

        /// <summary>Adds a file to the pool (or finds it there); its streams come from the file's kind.</summary>
        public void AddToPool(string path, bool addToProperBin, out uint mediaID, out MetaPathType metaPathType)
        {
            MediaData m = Find(path);
            if (m == null)
            {
                if (!File.Exists(path))
                    throw new FileNotFoundException("media file not found", path);
                m = new MediaData { ID = myProject.NextID(), Path = Path.GetFullPath(path) };
                ProbeFile(m);
                Data.Media.Add(m);
                Data.Bins[0].Media.Add(m.ID);
                PoolChanged();
            }
            mediaID = m.ID;
            metaPathType = m.MetaType;
        }

        public void AddSubClip(string path, long start, long length, bool reverse, string displayName, out uint mediaID)
        {
            uint parentID;
            MetaPathType metaType;
            AddToPool(path, true, out parentID, out metaType);
            MediaData parent = Data.MediaByID(parentID);
            MediaData sub = new MediaData { ID = myProject.NextID(), Path = parent.Path, MetaType = MetaPathType.Subclip,
                                            Length = length, SubclipParent = parentID, SubclipStart = start,
                                            SubclipReversed = reverse, Comment = displayName ?? "" };
            foreach (StreamData s in parent.Streams)
                sub.Streams.Add(new StreamData { ID = myProject.NextID(), Type = s.Type, Length = length, Width = s.Width, Height = s.Height,
                                                 FrameRate = s.FrameRate, PixelAspect = s.PixelAspect, Channels = s.Channels, SampleRate = s.SampleRate });
            Data.Media.Add(sub);
            mediaID = sub.ID;
            PoolChanged();
        }

        public void GetSubClipParent(uint mediaID, out uint parentID) { parentID = Data.MediaByID(mediaID).SubclipParent; }
        public void GetSubClipStart(uint mediaID, out long startNanos) { startNanos = Data.MediaByID(mediaID).SubclipStart; }
        public void GetSubClipReversed(uint mediaID, out bool isReversed) { isReversed = Data.MediaByID(mediaID).SubclipReversed; }

        /// <summary>Removes unused media; media still used by events stays and reports its use count.</summary>
        public void Remove(uint mediaID, out int lockCount)
        {
            GetUseCount(mediaID, out lockCount);
            if (lockCount > 0)
                return;
            Data.Media.Remove(Data.MediaByID(mediaID));
            foreach (BinData b in Data.Bins)
                b.Media.Remove(mediaID);
            PoolChanged();
        }

        public void RemoveUnusedMedia()
        {
            foreach (MediaData m in Data.Media.ToArray())
            {
                int lockCount;
                Remove(m.ID, out lockCount);
            }
        }

        /// <summary>Replaces a media by another everywhere it is used; the replaced media leaves the pool.</summary>
        public void Replace(uint mediaID, uint otherID)
        {
            MediaData old = Data.MediaByID(mediaID);
            Data.MediaByID(otherID);
            foreach (TrackData t in Data.Tracks)
                foreach (EventData e in t.Events)
                    foreach (TakeData take in e.Takes)
                        if (take.MediaID == mediaID)
                            take.MediaID = otherID;
            Data.Media.Remove(old);
            foreach (BinData b in Data.Bins)
                b.Media.Remove(mediaID);
            PoolChanged();
        }

        public void GetDefaultTakeName(uint mediaID, out string val) { val = Path.GetFileName(Data.MediaByID(mediaID).Path); }
        public void GetTitle(uint mediaID, out string value) { value = Path.GetFileNameWithoutExtension(Data.MediaByID(mediaID).Path); }
        public void GetMediaFileCount(uint mediaID, out uint count) { count = 1; }

        public void GetMediaFileDetails(uint mediaID, uint fileIndex, out MediaFileType fileType, out string path, out string pattern)
        {
            if (fileIndex != 0)
                throw new ArgumentOutOfRangeException("fileIndex");
            fileType = MediaFileType.Media;
            path = Data.MediaByID(mediaID).Path;
            pattern = "";
        }

        public void GetEffectCOM(uint mediaID, out IEffectCOM context)
        {
            context = ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "media:" + mediaID));
        }

        /// <summary>Generated media: a generator plug-in with a preset, one video stream of the project's format.</summary>
        public void CreateGenerated(string plugInUniqueID, string preset, out uint mediaID)
        {
            MediaData m = new MediaData { ID = myProject.NextID(), Path = plugInUniqueID, MetaType = MetaPathType.Generator, Length = 10 * ProjectEngine.UnitsPerSecond };
            m.Streams.Add(new StreamData { ID = myProject.NextID(), Type = MediaType.Video, Length = m.Length, Width = Data.Width, Height = Data.Height,
                                           FrameRate = Data.FrameRate, PixelAspect = Data.PixelAspect });
            Data.Media.Add(m);
            Data.Bins[0].Media.Add(m.ID);
            Data.Effects["generator:" + m.ID] = new List<EffectData> { new EffectData { SessionID = myProject.NextID(), PlugInUniqueID = plugInUniqueID, Preset = preset ?? "" } };
            mediaID = m.ID;
            PoolChanged();
        }

        public void GetGeneratorEffectCOM(uint mediaID, out IEffectCOM context)
        {
            context = Data.MediaByID(mediaID).MetaType == MetaPathType.Generator ? ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "generator:" + mediaID)) : null;
        }

        // ---- streams

        public void GetStreamCount(uint mediaID, MediaType type, out int count)
        {
            count = Data.MediaByID(mediaID).Streams.FindAll(s => type == MediaType.Unknown || s.Type == type).Count;
        }

        public void GetStreamByRawIndex(uint mediaID, int index, out uint streamID, out MediaType type)
        {
            StreamData s = Data.MediaByID(mediaID).Streams[index];
            streamID = s.ID;
            type = s.Type;
        }

        public void GetStreamByTypedIndex(uint mediaID, int index, MediaType type, out uint streamID, out int rawIndex)
        {
            List<StreamData> streams = Data.MediaByID(mediaID).Streams;
            List<StreamData> typed = streams.FindAll(s => s.Type == type);
            streamID = typed[index].ID;
            rawIndex = streams.IndexOf(typed[index]);
        }

        private StreamData Stream(uint mediaID, uint streamID)
        {
            StreamData s = Data.MediaByID(mediaID).Streams.Find(x => x.ID == streamID);
            if (s == null)
                throw new ArgumentException("no stream " + streamID);
            return s;
        }

        public void GetStreamMediaType(uint mediaID, uint streamID, out int type) { type = (int)Stream(mediaID, streamID).Type; }

        public void GetStreamRegion(uint mediaID, uint streamID, out long offset, out long length)
        {
            StreamData s = Stream(mediaID, streamID);
            offset = s.Offset;
            length = s.Length;
        }

        public void GetStreamSize(uint mediaID, uint streamID, out int width, out int height)
        {
            StreamData s = Stream(mediaID, streamID);
            width = s.Width;
            height = s.Height;
        }

        public void GetStreamFrameRate(uint mediaID, uint streamID, out double rate) { rate = Stream(mediaID, streamID).FrameRate; }
        public void GetStreamPixelAspectRatio(uint mediaID, uint streamID, out double ratio) { ratio = Stream(mediaID, streamID).PixelAspect; }
        public void SetStreamPixelAspectRatio(uint mediaID, uint streamID, double ratio) { Stream(mediaID, streamID).PixelAspect = ratio; myProject.Changed(); }
        public void GetStreamAudioChannels(uint mediaID, uint streamID, out int channels) { channels = Stream(mediaID, streamID).Channels; }
        public void GetStreamAudioSampleRate(uint mediaID, uint streamID, out uint rate) { rate = Stream(mediaID, streamID).SampleRate; }

        public void CreateDummyStream(uint mediaID, MediaType mediaType, out uint streamID, out int rawIndex)
        {
            MediaData m = Data.MediaByID(mediaID);
            StreamData s = new StreamData { ID = myProject.NextID(), Type = mediaType, Length = m.Length };
            m.Streams.Add(s);
            streamID = s.ID;
            rawIndex = m.Streams.Count - 1;
        }

        public void GetMarkerCOM(uint mediaID, MarkerType type, out IMarkerCOM markerCOM)
        {
            markerCOM = ComDispatch.Create<IMarkerCOM>(new MarkerEngine(myProject, type, mediaID));
        }

        // ---- UMID and custom metadata

        /// <summary>The media's UMID as the header of its file states it (none: size 0).</summary>
        public void GetUMID(uint mediaID, out UMIDType umidType, out int size, out IntPtr byteValues)
        {
            byte[] umid = Data.MediaByID(mediaID).Umid;
            umidType = umid != null && umid.Length > 32 ? UMIDType.EXTENDED : UMIDType.BASIC;
            size = umid == null ? 0 : umid.Length;
            byteValues = IntPtr.Zero;
            if (umid == null)
                return;
            lock (myUmidCopies)
            {
                if (!myUmidCopies.TryGetValue(mediaID, out byteValues))
                {
                    byteValues = Marshal.AllocHGlobal(64);
                    myUmidCopies[mediaID] = byteValues;
                }
            }
            Marshal.Copy(umid, 0, byteValues, umid.Length);
        }

        public int GetGenericMetadata(uint mediaID, Guid dataID, IStream dataStream)
        {
            return ReadMetadata(Data.MediaByID(mediaID).Metadata, dataID, dataStream);
        }

        public void SetGenericMetadata(uint mediaID, Guid dataID, UIntPtr cbData, IStream dataStream)
        {
            WriteMetadata(Data.MediaByID(mediaID).Metadata, dataID, cbData, dataStream);
            myProject.Changed();
        }

        /// <summary>Writes the bytes kept under dataID to the stream: S_OK, or S_FALSE when there are none.</summary>
        public static int ReadMetadata(Dictionary<Guid, byte[]> store, Guid dataID, IStream dataStream)
        {
            byte[] bytes;
            if (!store.TryGetValue(dataID, out bytes))
                return S_FALSE;
            dataStream.Write(bytes, bytes.Length, IntPtr.Zero);
            return S_OK;
        }

        /// <summary>Keeps cbData bytes read from the stream under dataID; zero bytes delete the entry.</summary>
        public static void WriteMetadata(Dictionary<Guid, byte[]> store, Guid dataID, UIntPtr cbData, IStream dataStream)
        {
            int count = (int)cbData.ToUInt64();
            if (count == 0 || dataStream == null)
            {
                store.Remove(dataID);
                return;
            }
            byte[] bytes = new byte[count];
            IntPtr read = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                int total = 0;
                while (total < count)
                {
                    byte[] chunk = new byte[count - total];
                    dataStream.Read(chunk, chunk.Length, read);
                    int n = Marshal.ReadInt32(read);
                    if (n <= 0)
                        break;
                    Array.Copy(chunk, 0, bytes, total, n);
                    total += n;
                }
                if (total < count)
                    Array.Resize(ref bytes, total);
            }
            finally
            {
                Marshal.FreeHGlobal(read);
            }
            store[dataID] = bytes;
        }

        // ---- file probing

        /// <summary>the custom data under which a proxy keeps the UMID of its original clip</summary>
        public static readonly Guid ProxyUmidDataID = new Guid("a420cccb-1d01-4081-94b7-b585302df8ad");

        /// <summary>
        /// Fills in what the engine reads from a media file: the first SMPTE UMID label
        /// 06 0A 2B 34 01 01 01 xx 01 01 .. .. in the file's header (32 or 64 bytes), an MXF's own UMID,
        /// in any other file (a proxy) its original's, kept as custom data; and its streams.
        /// </summary>
        public static void ProbeFile(MediaData m)
        {
            byte[] head = new byte[65536];
            int n;
            using (FileStream fs = File.OpenRead(m.Path))
                n = fs.Read(head, 0, head.Length);
            string ext = Path.GetExtension(m.Path).ToLowerInvariant();
            for (int i = 0; i + 13 <= n; i++)
            {
                if (head[i] == 0x06 && head[i + 1] == 0x0A && head[i + 2] == 0x2B && head[i + 3] == 0x34 &&
                    head[i + 4] == 0x01 && head[i + 5] == 0x01 && head[i + 6] == 0x01 && head[i + 8] == 0x01 && head[i + 9] == 0x01)
                {
                    int size = head[i + 12] == 0x33 ? 64 : 32;
                    if (i + size <= n)
                    {
                        byte[] umid = new byte[size];
                        Array.Copy(head, i, umid, 0, size);
                        if (ext == ".mxf")
                            m.Umid = umid;
                        else
                            m.Metadata[ProxyUmidDataID] = umid;
                    }
                    break;
                }
            }

            bool audioOnly = ext == ".wav" || ext == ".mp3" || ext == ".aif" || ext == ".flac" || ext == ".ogg";
            bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp" || ext == ".gif" || ext == ".tif";
            long waveLength = ext == ".wav" ? WaveLength(head, n) : 0;
            // In this stub a media file's length is ten seconds unless it is a wave file whose
            // length can be read from its header. Each video stream is 1920 by 1080 at 29.97
            // frames per second (0 for image files), and each audio stream is two channels at
            // 48000 Hz. The host application instead reads the length and stream formats from the
            // media file itself.
            m.Length = waveLength > 0 ? waveLength : 10 * ProjectEngine.UnitsPerSecond;
            if (!audioOnly)
                m.Streams.Add(new StreamData { ID = m.ID * 16 + 1, Type = MediaType.Video, Length = m.Length, Width = 1920, Height = 1080, FrameRate = image ? 0 : 29.97002997 });
            if (!image)
                m.Streams.Add(new StreamData { ID = m.ID * 16 + 2, Type = MediaType.Audio, Length = m.Length, Channels = 2, SampleRate = 48000 });
        }

        /// <summary>Length of a RIFF wave file (100 ns units) from its byte rate and data size; 0 if not found.</summary>
        private static long WaveLength(byte[] head, int n)
        {
            int byteRate = 0;
            for (int i = 12; i + 8 <= n && i >= 12;)
            {
                string id = System.Text.Encoding.ASCII.GetString(head, i, 4);
                int size = BitConverter.ToInt32(head, i + 4);
                if (id == "fmt " && i + 20 <= n)
                    byteRate = BitConverter.ToInt32(head, i + 16);
                else if (id == "data" && byteRate > 0)
                    return size * ProjectEngine.UnitsPerSecond / byteRate;
                i += 8 + size + (size & 1);
            }
            return 0;
        }
    }

    /// <summary>Walks the media pool for IMediaPoolIterator.</summary>
    public class MediaPoolIterator : EngineObject
    {
        private readonly ProjectEngine myProject;
        private int myIndex;

        public MediaPoolIterator(ProjectEngine project)
        {
            myProject = project;
        }

        public void GetCurrent(out uint mediaID, out MetaPathType metaType)
        {
            MediaData m = myProject.Data.Media[myIndex];
            mediaID = m.ID;
            metaType = m.MetaType;
        }

        public void MoveNext(out bool atEnd)
        {
            myIndex++;
            atEnd = myIndex >= myProject.Data.Media.Count;
        }

        public void Reset() { myIndex = 0; }
    }
}

// Stands in for: the host application's native project model (tracks, events, takes, media pool, markers,
// groups, effects, envelopes) that its engine keeps in memory. Serializable so that undo can keep whole copies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CalsaVel.Vegas;

namespace Host.Engine
{
    [Serializable]
    public class ProjectData
    {
        public List<TrackData> Tracks = new List<TrackData>();
        public List<MediaData> Media = new List<MediaData>();
        public List<MarkerData> Markers = new List<MarkerData>();
        public List<GroupData> Groups = new List<GroupData>();
        public List<BinData> Bins = new List<BinData> { new BinData { ID = 1, Name = "Project Media" } };
        public Dictionary<string, List<EffectData>> Effects = new Dictionary<string, List<EffectData>>();
        public Dictionary<string, List<EnvelopeData>> Envelopes = new Dictionary<string, List<EnvelopeData>>();
        public string FilePath = "";
        public string Title = "", Artist = "", Comments = "";
        public int Width = 1920, Height = 1080;
        public double PixelAspect = 1.0, FrameRate = 29.97002997;
        public PixelFormat PixelFormat = PixelFormat.Int8Bit;
        public Stereo3DOutputMode Stereo3DMode = Stereo3DOutputMode.Off;
        public bool Stereo3DSwap;
        public VideoFieldOrder FieldOrder = VideoFieldOrder.ProgressiveScan;
        public VideoOutputRotation Rotation = VideoOutputRotation.None;
        public RulerFormat RulerFormat = RulerFormat.Time;

        public ProjectData Copy()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, this);
                ms.Position = 0;
                return (ProjectData)bf.Deserialize(ms);
            }
        }

        public TrackData Track(uint id)
        {
            TrackData t = Tracks.Find(x => x.ID == id);
            if (t == null)
                throw new ArgumentException("no track " + id);
            return t;
        }

        public EventData Event(uint trackID, long eventID)
        {
            EventData e = Track(trackID).Events.Find(x => x.ID == eventID);
            if (e == null)
                throw new ArgumentException("no event " + eventID + " on track " + trackID);
            return e;
        }

        public MediaData MediaByID(uint id)
        {
            MediaData m = Media.Find(x => x.ID == id);
            if (m == null)
                throw new ArgumentException("no media " + id);
            return m;
        }

        public long Length
        {
            get
            {
                long end = 0;
                foreach (TrackData t in Tracks)
                    foreach (EventData e in t.Events)
                        end = Math.Max(end, e.Start + e.Length);
                return end;
            }
        }
    }

    [Serializable]
    public class TrackData
    {
        public uint ID;
        public MediaType Type;
        public string Name = "";
        public bool IsAdjustment;
        public List<EventData> Events = new List<EventData>();
        public Dictionary<Guid, byte[]> Metadata = new Dictionary<Guid, byte[]>();
    }

    [Serializable]
    public class EventData
    {
        public long ID;
        public long Start, Length;
        public string Name = "";
        public List<TakeData> Takes = new List<TakeData>();
        public int ActiveTake = -1;
        public uint GroupID;
        public Dictionary<Guid, byte[]> Metadata = new Dictionary<Guid, byte[]>();
    }

    [Serializable]
    public class TakeData
    {
        public uint MediaID;
        public int StreamIndex;
        public string Name = "";
        public long Offset;
    }

    [Serializable]
    public class StreamData
    {
        public uint ID;
        public MediaType Type;
        public long Offset, Length;
        public int Width, Height;
        public double FrameRate, PixelAspect = 1.0;
        public int Channels;
        public uint SampleRate;
    }

    [Serializable]
    public class MediaData
    {
        public uint ID;
        public string Path = "";
        public MetaPathType MetaType = MetaPathType.Media;
        public long Length;
        public byte[] Umid;
        public uint SubclipParent;
        public long SubclipStart;
        public bool SubclipReversed;
        public string Comment = "", TapeName = "";
        public List<StreamData> Streams = new List<StreamData>();
        public Dictionary<Guid, byte[]> Metadata = new Dictionary<Guid, byte[]>();
    }

    [Serializable]
    public class MarkerData
    {
        public uint ID;
        public uint MediaID;
        public MarkerType Type;
        public long Position, Length;
        public string Label = "", CommandType = "", CommandParam = "";
    }

    [Serializable]
    public class GroupData
    {
        public uint ID;
        public List<KeyValuePair<uint, long>> Events = new List<KeyValuePair<uint, long>>();
    }

    [Serializable]
    public class BinData
    {
        public uint ID, ParentID;
        public string Name = "";
        public List<uint> Bins = new List<uint>();
        public List<uint> Media = new List<uint>();
    }

    [Serializable]
    public class EffectData
    {
        public uint SessionID;
        public string PlugInUniqueID = "";
        public string Preset = "";
        public bool Bypass, ApplyBeforePanCrop, ApplyAfterComposite;
        public List<long> Keyframes = new List<long>();
        // OFX parameter values by name (unset = the plug-in's default)
        public Dictionary<string, object> Params = new Dictionary<string, object>();
    }

    [Serializable]
    public class EnvelopeData
    {
        public int Type;
        public List<EnvelopePointData> Points = new List<EnvelopePointData>();
    }

    [Serializable]
    public class EnvelopePointData
    {
        public long X;
        public double Y;
        public int Curve;
    }
}

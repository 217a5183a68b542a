// Stands in for: the host application's marker engine behind IMarkerCOM (project markers, regions, command
// markers and the markers of a media file), and its effect chains (IEffectCOM), envelopes (IEnvelopeCOM),
// event groups (IGroupCOM) and media bins (IMediaBinCOM).
using System;
using System.Collections.Generic;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class MarkerEngine : EngineObject
    {
        private readonly ProjectEngine myProject;
        private readonly MarkerType myType;
        private readonly uint myMediaID;

        public MarkerEngine(ProjectEngine project, MarkerType type, uint mediaID)
            : base(project.Values)
        {
            myProject = project;
            myType = type;
            myMediaID = mediaID;
        }

        private List<MarkerData> OfType()
        {
            List<MarkerData> list = myProject.Data.Markers.FindAll(m => m.Type == myType && m.MediaID == myMediaID);
            list.Sort((a, b) => a.Position.CompareTo(b.Position));
            return list;
        }

        private MarkerData Marker(uint sessionID)
        {
            MarkerData m = myProject.Data.Markers.Find(x => x.ID == sessionID);
            if (m == null)
                throw new ArgumentException("no marker " + sessionID);
            return m;
        }

        private void Changed()
        {
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.MarkersChanged, null);
        }

        public void GetType(out MarkerType type) { type = myType; }
        public void GetCount(out int count) { count = OfType().Count; }

        public void GetMarkerIDForTypeIndex(int typeIndex, out MarkerType type, out uint sessionID)
        {
            type = myType;
            sessionID = OfType()[typeIndex].ID;
        }

        public void GetTypeIndex(uint sessionID, out int typeIndex) { typeIndex = OfType().IndexOf(Marker(sessionID)); }
        public void GetPosition(uint sessionID, out long position) { position = Marker(sessionID).Position; }
        public void SetPosition(uint sessionID, long newPosition) { Marker(sessionID).Position = newPosition; Changed(); }
        public void GetLength(uint sessionID, out long length) { length = Marker(sessionID).Length; }
        public void SetLength(uint sessionID, long length) { Marker(sessionID).Length = length; Changed(); }
        public void GetLabel(uint sessionID, out string label) { label = Marker(sessionID).Label; }
        public void SetLabel(uint sessionID, string label) { Marker(sessionID).Label = label ?? ""; Changed(); }

        public void GetCommand(uint sessionID, out string type, out string param)
        {
            type = Marker(sessionID).CommandType;
            param = Marker(sessionID).CommandParam;
        }

        public void SetCommand(uint sessionID, string type, string param)
        {
            Marker(sessionID).CommandType = type ?? "";
            Marker(sessionID).CommandParam = param ?? "";
            Changed();
        }

        public void Add(long pos, long len, string label, out uint sessionID, out int typeIndex)
        {
            MarkerData m = new MarkerData { ID = myProject.NextID(), MediaID = myMediaID, Type = myType, Position = pos, Length = len, Label = label ?? "" };
            myProject.Data.Markers.Add(m);
            sessionID = m.ID;
            typeIndex = OfType().IndexOf(m);
            Changed();
        }

        public void Remove(uint sessionID)
        {
            myProject.Data.Markers.Remove(Marker(sessionID));
            Changed();
        }
    }

    /// <summary>An effect chain (of a track, event, fade or media), kept in the project under its owner key.</summary>
    public class EffectEngine : EngineObject
    {
        private readonly ProjectEngine myProject;
        private readonly string myOwner;

        public EffectEngine(ProjectEngine project, string owner)
            : base(project.Values)
        {
            myProject = project;
            myOwner = owner;
        }

        private List<EffectData> Chain
        {
            get
            {
                List<EffectData> chain;
                if (!myProject.Data.Effects.TryGetValue(myOwner, out chain))
                    myProject.Data.Effects[myOwner] = chain = new List<EffectData>();
                return chain;
            }
        }

        private EffectData Effect(uint sessionID)
        {
            EffectData e = Chain.Find(x => x.SessionID == sessionID);
            if (e == null)
                throw new ArgumentException("no effect " + sessionID);
            return e;
        }

        public void GetCount(out int count) { count = Chain.Count; }
        public void GetSessionID(int index, out uint sessionID) { sessionID = Chain[index].SessionID; }
        public void GetIndex(uint sessionID, out int index) { index = Chain.IndexOf(Effect(sessionID)); }

        public void Add(string plugInUniqueID, int index, out uint sessionID, out int newIndex)
        {
            EffectData e = new EffectData { SessionID = myProject.NextID(), PlugInUniqueID = plugInUniqueID ?? "" };
            newIndex = (index < 0 || index > Chain.Count) ? Chain.Count : index;
            Chain.Insert(newIndex, e);
            sessionID = e.SessionID;
            myProject.Changed();
        }

        public void Remove(uint sessionID) { Chain.Remove(Effect(sessionID)); myProject.Changed(); }
        public void GetPlugInUniqueID(uint sessionID, out string uniqueID) { uniqueID = Effect(sessionID).PlugInUniqueID; }
        public void GetBypass(uint sessionID, out bool value) { value = Effect(sessionID).Bypass; }
        public void SetBypass(uint sessionID, bool value) { Effect(sessionID).Bypass = value; myProject.Changed(); }
        public void GetApplyBeforePanCrop(uint sessionID, out bool value) { value = Effect(sessionID).ApplyBeforePanCrop; }
        public void SetApplyBeforePanCrop(uint sessionID, bool value) { Effect(sessionID).ApplyBeforePanCrop = value; myProject.Changed(); }
        public void SetApplyAfterComposite(uint sessionID, bool value) { Effect(sessionID).ApplyAfterComposite = value; myProject.Changed(); }
        public void GetOFXPlugCOM(uint sessionID, out IOFXPlugCOM ofxCOM)
        {
            EffectData e = Effect(sessionID);
            List<OFXParameterDef> set = OFXParameterSets.Of(e.PlugInUniqueID);
            ofxCOM = set == null ? null : ComDispatch.Create<IOFXPlugCOM>(new OFXPlugEngine(myProject, e, set));
        }

        public void GetPresetName(uint sessionID, out string preset) { preset = Effect(sessionID).Preset; }
        public void SetPresetName(uint sessionID, string preset) { Effect(sessionID).Preset = preset ?? ""; myProject.Changed(); }
        public void GetKeyframeCount(uint sessionID, out int count) { count = Effect(sessionID).Keyframes.Count; }
        public void GetKeyframePosition(uint sessionID, int index, out long position) { position = Effect(sessionID).Keyframes[index]; }
        public void GetKeyframeIndex(uint sessionID, long position, out int index) { index = Effect(sessionID).Keyframes.IndexOf(position); }

        public void AddKeyframe(uint sessionID, long position, out int index)
        {
            List<long> kf = Effect(sessionID).Keyframes;
            if (!kf.Contains(position))
            {
                kf.Add(position);
                kf.Sort();
            }
            index = kf.IndexOf(position);
            myProject.Changed();
        }

        public void RemoveKeyframe(uint sessionID, long position) { Effect(sessionID).Keyframes.Remove(position); myProject.Changed(); }

        public void SetKeyframePosition(uint sessionID, long position, long newPosition, out int index)
        {
            List<long> kf = Effect(sessionID).Keyframes;
            kf.Remove(position);
            AddKeyframe(sessionID, newPosition, out index);
        }
    }

    /// <summary>The envelopes of an owner (track, event, fade), kept in the project under its owner key.</summary>
    public class EnvelopeEngine : EngineObject
    {
        private readonly ProjectEngine myProject;
        private readonly string myOwner;

        public EnvelopeEngine(ProjectEngine project, string owner)
            : base(project.Values)
        {
            myProject = project;
            myOwner = owner;
        }

        private List<EnvelopeData> Set
        {
            get
            {
                List<EnvelopeData> set;
                if (!myProject.Data.Envelopes.TryGetValue(myOwner, out set))
                    myProject.Data.Envelopes[myOwner] = set = new List<EnvelopeData>();
                return set;
            }
        }

        private EnvelopeData Envelope(int type)
        {
            EnvelopeData e = Set.Find(x => x.Type == type);
            if (e == null)
                throw new ArgumentException("no envelope " + type);
            return e;
        }

        public void GetCount(out int count) { count = Set.Count; }
        public void GetEnvelopeID(int index, out int envelopeType) { envelopeType = Set[index].Type; }
        public void GetIndex(int envelopeType, out int index) { index = Set.FindIndex(x => x.Type == envelopeType); }

        public void AddEnvelope(int envelopeType, out int index)
        {
            if (Set.FindIndex(x => x.Type == envelopeType) < 0)
                Set.Add(new EnvelopeData { Type = envelopeType });
            index = Set.FindIndex(x => x.Type == envelopeType);
            myProject.Changed();
        }

        public void RemoveEnvelope(int envelopeType) { Set.Remove(Envelope(envelopeType)); myProject.Changed(); }
        public void GetPointCount(int envelopeType, out int count) { count = Envelope(envelopeType).Points.Count; }

        /// <summary>Points stay ordered by x; a point's ID is its index.</summary>
        public void AddPoint(int envelopeType, long x, double y, int curve, out int index)
        {
            List<EnvelopePointData> points = Envelope(envelopeType).Points;
            EnvelopePointData p = new EnvelopePointData { X = x, Y = y, Curve = curve };
            index = 0;
            while (index < points.Count && points[index].X < x)
                index++;
            points.Insert(index, p);
            myProject.Changed();
        }

        public void RemovePoint(int envelopeType, int pointID) { Envelope(envelopeType).Points.RemoveAt(pointID); myProject.Changed(); }
        public void ContainsPoint(int envelopeType, long x, out int pointID) { pointID = Envelope(envelopeType).Points.FindIndex(p => p.X == x); }
        public void GetPointX(int envelopeType, int pointID, out long x) { x = Envelope(envelopeType).Points[pointID].X; }

        public void SetPointX(int envelopeType, ref int pointID, long x)
        {
            List<EnvelopePointData> points = Envelope(envelopeType).Points;
            EnvelopePointData p = points[pointID];
            points.RemoveAt(pointID);
            p.X = x;
            int index = 0;
            while (index < points.Count && points[index].X < x)
                index++;
            points.Insert(index, p);
            pointID = index;
            myProject.Changed();
        }

        public void GetPointY(int envelopeType, int pointID, out double y) { y = Envelope(envelopeType).Points[pointID].Y; }
        public void SetPointY(int envelopeType, int pointID, double y) { Envelope(envelopeType).Points[pointID].Y = y; myProject.Changed(); }
        public void GetPointCurve(int envelopeType, int pointID, out int curve) { curve = Envelope(envelopeType).Points[pointID].Curve; }
        public void SetPointCurve(int envelopeType, int pointID, int curve) { Envelope(envelopeType).Points[pointID].Curve = curve; myProject.Changed(); }
    }

    /// <summary>Event groups of the project.</summary>
    public class GroupEngine : EngineObject
    {
        private readonly ProjectEngine myProject;

        public GroupEngine(ProjectEngine project)
            : base(project.Values)
        {
            myProject = project;
        }

        private GroupData Group(uint groupID)
        {
            GroupData g = myProject.Data.Groups.Find(x => x.ID == groupID);
            if (g == null)
                throw new ArgumentException("no group " + groupID);
            return g;
        }

        public void Add(out uint groupID, out int index)
        {
            GroupData g = new GroupData { ID = myProject.NextID() };
            myProject.Data.Groups.Add(g);
            groupID = g.ID;
            index = myProject.Data.Groups.Count - 1;
            myProject.Changed();
        }

        public void Remove(uint groupID)
        {
            GroupData g = Group(groupID);
            foreach (KeyValuePair<uint, long> p in g.Events)
                myProject.Data.Event(p.Key, p.Value).GroupID = 0;
            myProject.Data.Groups.Remove(g);
            myProject.Changed();
        }

        public void GetEventCount(uint groupID, out int count) { count = Group(groupID).Events.Count; }

        public void GetEventID(uint groupID, int index, out uint trackID, out long eventID, out int mediaType)
        {
            KeyValuePair<uint, long> p = Group(groupID).Events[index];
            trackID = p.Key;
            eventID = p.Value;
            mediaType = (int)myProject.Data.Track(trackID).Type;
        }

        public void AddTrackEvent(uint groupID, uint trackID, long eventID, out int index)
        {
            GroupData g = Group(groupID);
            EventData e = myProject.Data.Event(trackID, eventID);
            if (e.GroupID != 0 && e.GroupID != groupID)
                RemoveTrackEvent(e.GroupID, trackID, eventID);
            KeyValuePair<uint, long> p = new KeyValuePair<uint, long>(trackID, eventID);
            if (!g.Events.Contains(p))
                g.Events.Add(p);
            e.GroupID = groupID;
            index = g.Events.IndexOf(p);
            myProject.Changed();
        }

        public void RemoveTrackEvent(uint groupID, uint trackID, long eventID)
        {
            Group(groupID).Events.Remove(new KeyValuePair<uint, long>(trackID, eventID));
            myProject.Data.Event(trackID, eventID).GroupID = 0;
            myProject.Changed();
        }
    }

    /// <summary>Media bins of the project; bin 1 is the root.</summary>
    public class MediaBinEngine : EngineObject
    {
        private readonly ProjectEngine myProject;

        public MediaBinEngine(ProjectEngine project)
            : base(project.Values)
        {
            myProject = project;
        }

        private BinData Bin(uint binID)
        {
            BinData b = myProject.Data.Bins.Find(x => x.ID == binID);
            if (b == null)
                throw new ArgumentException("no bin " + binID);
            return b;
        }

        public void GetRoot(out uint binID) { binID = myProject.Data.Bins[0].ID; }
        public void GetCount(uint binID, out int count) { count = Bin(binID).Bins.Count + Bin(binID).Media.Count; }
        public void GetParentID(uint binID, out uint parentID) { parentID = Bin(binID).ParentID; }
        public void GetName(uint binID, out string name) { name = Bin(binID).Name; }
        public void SetName(uint binID, string name) { Bin(binID).Name = name ?? ""; myProject.Changed(); }

        public void GetChildID(uint binID, int index, out uint childID, out MediaBinNodeType type)
        {
            BinData b = Bin(binID);
            type = index < b.Bins.Count ? MediaBinNodeType.Bin : MediaBinNodeType.Media;
            childID = index < b.Bins.Count ? b.Bins[index] : b.Media[index - b.Bins.Count];
        }

        public void GetChildIndex(uint binID, uint childID, MediaBinNodeType type, out int index)
        {
            BinData b = Bin(binID);
            index = type == MediaBinNodeType.Bin ? b.Bins.IndexOf(childID) : b.Media.IndexOf(childID);
            if (type == MediaBinNodeType.Media && index >= 0)
                index += b.Bins.Count;
        }

        public void AddBin(uint binID, string name, out uint childID, out int index)
        {
            BinData child = new BinData { ID = myProject.NextID(), ParentID = binID, Name = name ?? "" };
            myProject.Data.Bins.Add(child);
            Bin(binID).Bins.Add(child.ID);
            childID = child.ID;
            index = Bin(binID).Bins.Count - 1;
            myProject.Changed();
        }

        public void RemoveBin(uint binID)
        {
            BinData b = Bin(binID);
            if (b.ParentID != 0)
                Bin(b.ParentID).Bins.Remove(binID);
            myProject.Data.Bins.Remove(b);
            myProject.Changed();
        }

        public void AddMedia(uint binID, uint mediaID, out int index)
        {
            BinData b = Bin(binID);
            if (!b.Media.Contains(mediaID))
                b.Media.Add(mediaID);
            index = b.Bins.Count + b.Media.IndexOf(mediaID);
            myProject.Changed();
        }

        public void RemoveMedia(uint binID, uint mediaID) { Bin(binID).Media.Remove(mediaID); myProject.Changed(); }
    }
}

// Stands in for: the host application's track engine behind ITrackCOM (tracks and the events on them).
using System;
using System.Runtime.InteropServices.ComTypes;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class TrackEngine : EngineObject
    {
        private readonly ProjectEngine myProject;

        public TrackEngine(ProjectEngine project)
        {
            myProject = project;
        }

        private ProjectData Data { get { return myProject.Data; } }

        public void GetMediaType(uint trackID, out MediaType mediaType) { mediaType = Data.Track(trackID).Type; }
        public void GetName(uint trackID, out string name) { name = Data.Track(trackID).Name; }
        public void SetName(uint trackID, string name) { Data.Track(trackID).Name = name ?? ""; myProject.Changed(); }
        public void GetIndex(uint trackID, out int index) { index = Data.Tracks.IndexOf(Data.Track(trackID)); }
        public void GetDisplayIndex(uint trackID, out int index) { GetIndex(trackID, out index); }
        public void IsAdjustmentTrack(uint trackID, out bool isAdjTrack) { isAdjTrack = Data.Track(trackID).IsAdjustment; }

        public void GetLength(uint trackID, out long length)
        {
            length = 0;
            foreach (EventData e in Data.Track(trackID).Events)
                length = Math.Max(length, e.Start + e.Length);
        }

        public void GetEventCount(uint trackID, out int count) { count = Data.Track(trackID).Events.Count; }
        public void GetEventID(uint trackID, int index, out long eventID) { eventID = Data.Track(trackID).Events[index].ID; }

        /// <summary>Adds an event; a track keeps its events ordered by start time.</summary>
        public void AddEvent(uint trackID, long start, long length, out long eventID, out int index)
        {
            TrackData t = Data.Track(trackID);
            EventData e = new EventData { ID = myProject.NextID(), Start = start, Length = length };
            index = 0;
            while (index < t.Events.Count && t.Events[index].Start <= start)
                index++;
            t.Events.Insert(index, e);
            eventID = e.ID;
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.TrackEventCountChanged, null);
        }

        public void AddAdjustmentEvent(uint trackID, long start, long length, out long eventID, out int index)
        {
            AddEvent(trackID, start, length, out eventID, out index);
        }

        public void RemoveEvent(uint trackID, long eventID)
        {
            TrackData t = Data.Track(trackID);
            t.Events.Remove(Data.Event(trackID, eventID));
            foreach (GroupData g in Data.Groups)
                g.Events.RemoveAll(p => p.Key == trackID && p.Value == eventID);
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.TrackEventCountChanged, null);
        }

        public void RemoveEventEx(uint trackID, long eventID) { RemoveEvent(trackID, eventID); }

        /// <summary>Puts a media's first stream on the first track of its type (made when missing).</summary>
        public void AddMediaEvent(uint mediaID, long start)
        {
            MediaData m = Data.MediaByID(mediaID);
            MediaType type = m.Streams.Count > 0 ? m.Streams[0].Type : MediaType.Video;
            TrackData t = Data.Tracks.Find(x => x.Type == type);
            if (t == null)
            {
                uint id;
                int ix;
                myProject.AddTrack(type, -1, out id, out ix);
                t = Data.Track(id);
            }
            long eventID;
            int index;
            AddEvent(t.ID, start, m.Length > 0 ? m.Length : 10 * ProjectEngine.UnitsPerSecond, out eventID, out index);
            EventData e = Data.Event(t.ID, eventID);
            e.Takes.Add(new TakeData { MediaID = mediaID, Name = System.IO.Path.GetFileName(m.Path) });
            e.ActiveTake = 0;
        }

        public int GetGenericMetadata(uint trackID, Guid dataID, IStream dataStream)
        {
            return MediaEngine.ReadMetadata(Data.Track(trackID).Metadata, dataID, dataStream);
        }

        public void SetGenericMetadata(uint trackID, Guid dataID, UIntPtr cbData, IStream dataStream)
        {
            MediaEngine.WriteMetadata(Data.Track(trackID).Metadata, dataID, cbData, dataStream);
            myProject.Changed();
        }

        public void GetEffectCOM(uint trackID, out IEffectCOM context)
        {
            context = ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "track:" + trackID));
        }

        /// <summary>The compositing mode of a video track (or of its parent), Add until set.</summary>
        public void GetCompositeMode(uint trackID, bool parentMode, out CompositeMode mode)
        {
            object value;
            mode = Values.TryGetValue("CompositeMode|" + trackID + "|" + parentMode, out value) ? (CompositeMode)value : CompositeMode.Add;
        }

        public int SetCompositeMode(uint trackID, CompositeMode mode, bool warnAboutCompositeModeSwitch, bool parentMode)
        {
            Values["CompositeMode|" + trackID + "|" + parentMode] = mode;
            myProject.Changed();
            return 0;
        }

        /// <summary>The video track's compositor (compositing mode effect), a chain of at most one plug-in.</summary>
        public void GetCompositeModeEffectCOM(uint trackID, out IEffectCOM context)
        {
            context = ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "composite:" + trackID));
        }

        public void GetEnvelopeCOM(uint trackID, out IEnvelopeCOM context)
        {
            context = ComDispatch.Create<IEnvelopeCOM>(new EnvelopeEngine(myProject, "track:" + trackID));
        }
    }
}

// Stands in for: the host application's event engine behind IEventCOM (events, their takes, fades, metadata).
using System;
using System.Runtime.InteropServices.ComTypes;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class EventEngine : EngineObject
    {
        private readonly ProjectEngine myProject;

        public EventEngine(ProjectEngine project)
        {
            myProject = project;
        }

        private ProjectData Data { get { return myProject.Data; } }

        private void TimeChanged()
        {
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.TrackEventTimeChanged, null);
        }

        public void GetIndex(uint trackID, long eventID, out int index)
        {
            index = Data.Track(trackID).Events.IndexOf(Data.Event(trackID, eventID));
        }

        public void GetName(uint trackID, long eventID, out string name) { name = Data.Event(trackID, eventID).Name; }
        public void SetName(uint trackID, long eventID, string name) { Data.Event(trackID, eventID).Name = name ?? ""; myProject.Changed(); }
        public void GetStart(uint trackID, long eventID, out long nanos) { nanos = Data.Event(trackID, eventID).Start; }
        public void GetLength(uint trackID, long eventID, out long nanos) { nanos = Data.Event(trackID, eventID).Length; }
        public void GetGroupID(uint trackID, long eventID, out uint groupID) { groupID = Data.Event(trackID, eventID).GroupID; }

        /// <summary>Moves an event; the track's events stay ordered by start time.</summary>
        public void SetStart(uint trackID, long eventID, long nanos)
        {
            TrackData t = Data.Track(trackID);
            EventData e = Data.Event(trackID, eventID);
            e.Start = nanos;
            t.Events.Sort((a, b) => a.Start.CompareTo(b.Start));
            TimeChanged();
        }

        public void SetLength(uint trackID, long eventID, long nanos)
        {
            Data.Event(trackID, eventID).Length = nanos;
            TimeChanged();
        }

        /// <summary>Splits an event at offset: the second part becomes a new event right after it.</summary>
        public int Split(uint trackID, long eventID, long offset, out long newEventID)
        {
            newEventID = 0;
            EventData e = Data.Event(trackID, eventID);
            if (offset <= 0 || offset >= e.Length)
                return unchecked((int)0x80070057);
            ProjectData copy = Data.Copy();
            EventData second = copy.Event(trackID, eventID);
            second.ID = myProject.NextID();
            second.Start = e.Start + offset;
            second.Length = e.Length - offset;
            second.GroupID = 0;
            foreach (TakeData take in second.Takes)
                take.Offset += offset;
            e.Length = offset;
            TrackData t = Data.Track(trackID);
            t.Events.Insert(t.Events.IndexOf(e) + 1, second);
            newEventID = second.ID;
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.TrackEventCountChanged, null);
            return 0;
        }

        /// <summary>Removes the event and closes the gap on its track.</summary>
        public void RemoveWithRipple(uint trackID, long eventID)
        {
            TrackData t = Data.Track(trackID);
            EventData e = Data.Event(trackID, eventID);
            t.Events.Remove(e);
            foreach (EventData later in t.Events)
                if (later.Start >= e.Start + e.Length)
                    later.Start -= e.Length;
            myProject.Changed();
            myProject.Host.Fire(VegasEventID.TrackEventCountChanged, null);
        }

        public void OpenEffectUI(uint trackID, long eventID, int kind)
        {
            // In this stub no effect window opens; the request is only written to the log.
            myProject.Host.LogEvent("Effect UI " + kind + " for event " + eventID);
        }

        // ---- takes

        public void GetTakeCount(uint trackID, long eventID, out int count) { count = Data.Event(trackID, eventID).Takes.Count; }

        public void GetTake(uint trackID, long eventID, int index, out uint mediaID, out int streamIndex, out string name, out long offset)
        {
            TakeData take = Data.Event(trackID, eventID).Takes[index];
            mediaID = take.MediaID;
            streamIndex = take.StreamIndex;
            name = take.Name;
            offset = take.Offset;
        }

        public void AddTake(uint trackID, long eventID, uint mediaID, int streamIndex, bool makeActive, out int index)
        {
            EventData e = Data.Event(trackID, eventID);
            MediaData m = Data.MediaByID(mediaID);
            e.Takes.Add(new TakeData { MediaID = mediaID, StreamIndex = streamIndex, Name = System.IO.Path.GetFileName(m.Path) });
            index = e.Takes.Count - 1;
            if (makeActive || e.ActiveTake < 0)
                e.ActiveTake = index;
            myProject.Changed();
        }

        public void RemoveTake(uint trackID, long eventID, int index)
        {
            EventData e = Data.Event(trackID, eventID);
            e.Takes.RemoveAt(index);
            if (e.ActiveTake >= e.Takes.Count || e.ActiveTake > index)
                e.ActiveTake--;
            if (e.ActiveTake < 0 && e.Takes.Count > 0)
                e.ActiveTake = 0;
            myProject.Changed();
        }

        public void GetActiveTake(uint trackID, long eventID, out int index) { index = Data.Event(trackID, eventID).ActiveTake; }

        public void SetActiveTake(uint trackID, long eventID, int index)
        {
            EventData e = Data.Event(trackID, eventID);
            if (index < 0 || index >= e.Takes.Count)
                throw new ArgumentOutOfRangeException("index");
            e.ActiveTake = index;
            myProject.Changed();
        }

        public void SetTakeName(uint trackID, long eventID, int index, string name) { Data.Event(trackID, eventID).Takes[index].Name = name ?? ""; myProject.Changed(); }
        public void SetTakeOffset(uint trackID, long eventID, int index, long offset) { Data.Event(trackID, eventID).Takes[index].Offset = offset; myProject.Changed(); }

        // ---- metadata, effects, envelopes

        public int GetGenericMetadata(uint trackID, long eventID, Guid dataID, IStream dataStream)
        {
            return MediaEngine.ReadMetadata(Data.Event(trackID, eventID).Metadata, dataID, dataStream);
        }

        public void SetGenericMetadata(uint trackID, long eventID, Guid dataID, UIntPtr cbData, IStream dataStream)
        {
            MediaEngine.WriteMetadata(Data.Event(trackID, eventID).Metadata, dataID, cbData, dataStream);
            myProject.Changed();
        }

        public void GetAudioEffectCOM(uint trackID, long eventID, out IEffectCOM context)
        {
            context = ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "event:" + eventID));
        }

        public void GetVideoEffectCOM(uint trackID, long eventID, out IEffectCOM context)
        {
            context = ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "event:" + eventID));
        }

        public void GetFadeEffectCOM(uint trackID, long eventID, OwnerType ownerType, out IEffectCOM context)
        {
            context = ComDispatch.Create<IEffectCOM>(new EffectEngine(myProject, "fade:" + eventID + ":" + ownerType));
        }

        public void GetTransitionEnvelopeCOM(uint trackID, long eventID, OwnerType ownerType, out IEnvelopeCOM context)
        {
            context = ComDispatch.Create<IEnvelopeCOM>(new EnvelopeEngine(myProject, "fade:" + eventID + ":" + ownerType));
        }

        public void GetEnvelopeCOM(uint trackID, long eventID, out IEnvelopeCOM context)
        {
            context = ComDispatch.Create<IEnvelopeCOM>(new EnvelopeEngine(myProject, "event:" + eventID));
        }
    }
}

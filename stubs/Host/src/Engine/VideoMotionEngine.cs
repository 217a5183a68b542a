// Stands in for: the host application's event pan/crop (video motion) keyframes behind IVideoMotionCOM. Each
// video event starts with one keyframe at its start framing the whole project frame; keyframes are kept in
// position order and named by their index.
using System;
using System.Collections.Generic;
using System.Drawing;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class VideoMotionEngine : EngineObject
    {
        [Serializable]
        public class Keyframe
        {
            public long Position;
            public PointF[] Corners = new PointF[4];   // top-left, top-right, bottom-right, bottom-left
            public VideoKeyframeType Type;
            public float Tension;
            public double Angle;
        }

        private readonly ProjectEngine myProject;
        private readonly Dictionary<string, List<Keyframe>> myLists;

        public VideoMotionEngine(ProjectEngine project) : base(project.Values)
        {
            myProject = project;
            lock (project.Values)
            {
                object lists;
                if (!project.Values.TryGetValue("VideoMotion", out lists))
                    project.Values["VideoMotion"] = lists = new Dictionary<string, List<Keyframe>>();
                myLists = (Dictionary<string, List<Keyframe>>)lists;
            }
        }

        private List<Keyframe> List(uint trackID, long eventID, VMKeyframeType listType)
        {
            myProject.Data.Event(trackID, eventID);
            string key = trackID + "|" + eventID + "|" + listType;
            List<Keyframe> list;
            if (!myLists.TryGetValue(key, out list))
            {
                float w = myProject.Data.Width, h = myProject.Data.Height;
                Keyframe first = new Keyframe { Corners = new[] { new PointF(0, 0), new PointF(w, 0), new PointF(w, h), new PointF(0, h) } };
                myLists[key] = list = new List<Keyframe> { first };
            }
            return list;
        }

        private Keyframe Get(uint trackID, long eventID, VMKeyframeType listType, int keyframeID)
        {
            List<Keyframe> list = List(trackID, eventID, listType);
            if (keyframeID < 0 || keyframeID >= list.Count)
                throw new ArgumentException("no keyframe " + keyframeID);
            return list[keyframeID];
        }

        private static PointF Center(Keyframe k)
        {
            return new PointF((k.Corners[0].X + k.Corners[2].X) / 2, (k.Corners[0].Y + k.Corners[2].Y) / 2);
        }

        private static int Insert(List<Keyframe> list, Keyframe k)
        {
            int i = list.FindIndex(x => x.Position > k.Position);
            if (i < 0)
                i = list.Count;
            list.Insert(i, k);
            return i;
        }

        public void GetKeyframeCount(uint trackID, long eventID, VMKeyframeType listType, out int count)
        {
            count = List(trackID, eventID, listType).Count;
        }

        /// <summary>A new keyframe takes the framing of the one before its position.</summary>
        public void AddKeyframe(uint trackID, long eventID, VMKeyframeType listType, long position, out int keyframeID)
        {
            List<Keyframe> list = List(trackID, eventID, listType);
            Keyframe before = list.FindLast(x => x.Position <= position) ?? list[0];
            Keyframe k = new Keyframe { Position = position, Corners = (PointF[])before.Corners.Clone(), Angle = before.Angle };
            keyframeID = Insert(list, k);
        }

        public int RemoveKeyframe(uint trackID, long eventID, VMKeyframeType listType, int keyframeID)
        {
            List<Keyframe> list = List(trackID, eventID, listType);
            if (keyframeID <= 0 || keyframeID >= list.Count)
                return unchecked((int)0x80070057);
            list.RemoveAt(keyframeID);
            return 0;
        }

        public void GetKeyframePosition(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, out long nanos)
        {
            nanos = Get(trackID, eventID, listType, keyframeID).Position;
        }

        public void SetKeyframePosition(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, long nanos, out int newKeyframeID)
        {
            List<Keyframe> list = List(trackID, eventID, listType);
            Keyframe k = Get(trackID, eventID, listType, keyframeID);
            list.Remove(k);
            k.Position = nanos;
            newKeyframeID = Insert(list, k);
        }

        public void GetKeyframeType(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, out VideoKeyframeType type) { type = Get(trackID, eventID, listType, keyframeID).Type; }
        public void SetKeyframeType(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, VideoKeyframeType type) { Get(trackID, eventID, listType, keyframeID).Type = type; }
        public void GetKeyframeTension(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, out float tension) { tension = Get(trackID, eventID, listType, keyframeID).Tension; }
        public void SetKeyframeTension(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, float tension) { Get(trackID, eventID, listType, keyframeID).Tension = tension; }
        public void GetKeyframeAngle(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, out double angle) { angle = Get(trackID, eventID, listType, keyframeID).Angle; }
        public void SetKeyframeAngle(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, double angle) { Get(trackID, eventID, listType, keyframeID).Angle = angle; }

        public int RotateKeyframe(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, double delta)
        {
            Get(trackID, eventID, listType, keyframeID).Angle += delta;
            return 0;
        }

        /// <summary>Vertex 0-3 are the corners (top-left clockwise), 4 the center.</summary>
        public void GetKeyframeVertex(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, int vertexID, out float x, out float y)
        {
            Keyframe k = Get(trackID, eventID, listType, keyframeID);
            PointF p = vertexID == 4 ? Center(k) : k.Corners[vertexID];
            x = p.X;
            y = p.Y;
        }

        /// <summary>Setting the center moves the whole frame; setting a corner moves that corner.</summary>
        public int SetKeyframeVertex(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, int vertexID, float x, float y)
        {
            Keyframe k = Get(trackID, eventID, listType, keyframeID);
            if (vertexID == 4)
            {
                PointF c = Center(k);
                return TranslateKeyframe(trackID, eventID, listType, keyframeID, x - c.X, y - c.Y);
            }
            k.Corners[vertexID] = new PointF(x, y);
            return 0;
        }

        public void GetKeyframeBounds(uint trackID, long eventID, VMKeyframeType listType, int keyframeID,
            out float topLeftX, out float topLeftY, out float topRightX, out float topRightY,
            out float bottomRightX, out float bottomRightY, out float bottomLeftX, out float bottomLeftY)
        {
            PointF[] c = Get(trackID, eventID, listType, keyframeID).Corners;
            topLeftX = c[0].X; topLeftY = c[0].Y; topRightX = c[1].X; topRightY = c[1].Y;
            bottomRightX = c[2].X; bottomRightY = c[2].Y; bottomLeftX = c[3].X; bottomLeftY = c[3].Y;
        }

        public int SetKeyframeBounds(uint trackID, long eventID, VMKeyframeType listType, int keyframeID,
            float topLeftX, float topLeftY, float topRightX, float topRightY,
            float bottomRightX, float bottomRightY, float bottomLeftX, float bottomLeftY)
        {
            Get(trackID, eventID, listType, keyframeID).Corners = new[] { new PointF(topLeftX, topLeftY), new PointF(topRightX, topRightY),
                                                                         new PointF(bottomRightX, bottomRightY), new PointF(bottomLeftX, bottomLeftY) };
            return 0;
        }

        public int TranslateKeyframe(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, float dx, float dy)
        {
            PointF[] c = Get(trackID, eventID, listType, keyframeID).Corners;
            for (int i = 0; i < 4; i++)
                c[i] = new PointF(c[i].X + dx, c[i].Y + dy);
            return 0;
        }

        /// <summary>Scales the frame about its center.</summary>
        public int ScaleKeyframe(uint trackID, long eventID, VMKeyframeType listType, int keyframeID, float sx, float sy)
        {
            Keyframe k = Get(trackID, eventID, listType, keyframeID);
            PointF m = Center(k);
            for (int i = 0; i < 4; i++)
                k.Corners[i] = new PointF(m.X + (k.Corners[i].X - m.X) * sx, m.Y + (k.Corners[i].Y - m.Y) * sy);
            return 0;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CalsaVel.Vegas {
    /// <summary>
    /// Holds four corner vertices that are never null; the vertex constructor and property setters
    /// reject null.
    /// </summary>
    public class VideoMotionBounds{
        private VideoMotionVertex myTopLeft;
        private VideoMotionVertex myTopRight;
        private VideoMotionVertex myBottomRight;
        private VideoMotionVertex myBottomLeft;

        /// <summary>
        /// Default constructor, will initialize each vertex to
        /// (0,0).
        /// </summary>
        internal VideoMotionBounds() {
            this.myTopLeft = new VideoMotionVertex(0.0f, 0.0f);
            this.myTopRight = new VideoMotionVertex(0.0f, 0.0f);
            this.myBottomLeft = new VideoMotionVertex(0.0f, 0.0f);
            this.myBottomRight = new VideoMotionVertex(0.0f, 0.0f);
        }

        /// <summary>
        /// Constructor, accepts the top-left, top-right, bottom-right
        /// and bottom-left vertices of the desired keyframe bounding box.
        /// </summary>
        /// <param name="topLeft">The desired top-left coordinate of the bounding box.</param>
        /// <param name="topRight">The desired top-right coordinate of the bounding box.</param>
        /// <param name="bottomRight">The desired bottom-right coordinate of the bounding box.</param>
        /// <param name="bottomLeft">The desired bottom-left coordinate of the bounding box.</param>
        public VideoMotionBounds(VideoMotionVertex topLeft, VideoMotionVertex topRight,
                                  VideoMotionVertex bottomRight, VideoMotionVertex bottomLeft) {
            // Keeps the caller's vertex objects by reference, so changing them later also changes
            // these bounds.
            this.myTopLeft = CheckVertex(topLeft);
            this.myTopRight = CheckVertex(topRight);
            this.myBottomRight = CheckVertex(bottomRight);
            this.myBottomLeft = CheckVertex(bottomLeft);
        }

        /// <summary>
        /// Constructor, accepts the x and y values of the desired 
        /// top-left, top-right, bottom-right and bottom-left vertices 
        /// of a keyframe's bounding box.
        /// </summary>
        /// <param name="topLeftX">The desired top-left x-axis location</param>
        /// <param name="topLeftY">The desired top-left y-axis location</param>
        /// <param name="topRightX">The desired top-right x-axis location</param>
        /// <param name="topRightY">The desired top-right y-axis location</param>
        /// <param name="bottomRightX">The desired bottom-right x-axis location</param>
        /// <param name="bottomRightY">The desired bottom-right y-axis location</param>
        /// <param name="bottomLeftX">The desired bottom-left x-axis location</param>
        /// <param name="bottomLeftY">The desired bottom-left y-axis location</param>
        public VideoMotionBounds(float topLeftX, float topLeftY, float topRightX, float topRightY,
                                 float bottomRightX, float bottomRightY, float bottomLeftX, float bottomLeftY) {
            this.myTopLeft = new VideoMotionVertex(topLeftX, topLeftY);
            this.myTopRight = new VideoMotionVertex(topRightX, topRightY);
            this.myBottomLeft = new VideoMotionVertex(bottomLeftX, bottomLeftY);
            this.myBottomRight = new VideoMotionVertex(bottomRightX, bottomRightY);
        }

        /// <summary>
        /// Sanity check routine that will throw an ArgumentNullException if the
        /// passed-in VideoMotionVertex is null. 
        /// </summary>
        /// <param name="value"></param>
        /// <returns>The passed-in value is valid</returns>
        private VideoMotionVertex CheckVertex(VideoMotionVertex value) {
            if (value == null) {
                throw new ArgumentNullException();
            }
            return value;
        }

        /// <summary>
        /// Top-Left bounding coordinate, (-Inf,+Inf)x(-Inf,+Inf) 
        /// </summary>
        public VideoMotionVertex TopLeft {
            get {
                return this.myTopLeft;
            }
            set {
                this.myTopLeft = CheckVertex(value);
            }
        }

        /// <summary>
        /// Top-Right bounding coordinate, (-Inf,+Inf)x(-Inf,+Inf) 
        /// </summary>
        public VideoMotionVertex TopRight {
            get {
                return this.myTopRight;
            }
            set {
                this.myTopRight = CheckVertex(value);
            }
        }

        /// <summary>
        /// Bottom-Right bounding coordinate, (-Inf,+Inf)x(-Inf,+Inf) 
        /// </summary>
        public VideoMotionVertex BottomRight {
            get {
                return this.myBottomRight;
            }
            set {
                this.myBottomRight = CheckVertex(value);
            }
        }

        /// <summary>
        /// Bottom-Left bounding coordinate, (-Inf,+Inf)x(-Inf,+Inf) 
        /// </summary>
        public VideoMotionVertex BottomLeft {
            get {
                return this.myBottomLeft;
            }
            set {
                this.myBottomLeft = CheckVertex(value);
            }
        }

        /// <summary>
        /// Copies the keyframe's bounding vertices from a COM interface object.
        /// </summary>
        /// <param name="com">A pointer to the IVideoMotionCOM CalsaVel.Vegas coclass.</param>
        /// <param name="trackID">The unique track ID for the current track.</param>
        /// <param name="eventID">The unique event ID for the current event.</param>
        /// <param name="listType">Identifies the type of event operation for this keyframe</param>
        /// <param name="keyframeID">The unique ID used the identify the desired keyframe.</param>
        internal void COMGet(IVideoMotionCOM com, uint trackID, Int64 eventID, VMKeyframeType listType, int keyframeID) {
            // Writes the COM results straight into the fields of the existing vertex objects, so
            // any caller holding those vertices sees the new values.
            com.GetKeyframeBounds(trackID, eventID, listType, keyframeID, out this.myTopLeft.myX, out this.myTopLeft.myY,
                                                             out this.myTopRight.myX, out this.myTopRight.myY,
                                                             out this.myBottomRight.myX, out this.myBottomRight.myY,
                                                             out this.myBottomLeft.myX, out this.myBottomLeft.myY);
        }


        /// <summary>
        /// Copies the keyframe's bounding vertices to a COM interface object.
        /// </summary>
        /// <param name="com">A pointer to the IVideoMotionCOM CalsaVel.Vegas coclass.</param>
        /// <param name="trackID">The unique track ID for the current track.</param>
        /// <param name="eventID">The unique event ID for the current event.</param>
        /// <param name="listType">Identifies the type of event operation for this keyframe</param>
        /// <param name="keyframeID">The unique ID used the identify the desired keyframe.</param>
        internal int COMSet(IVideoMotionCOM com, uint trackID, Int64 eventID, VMKeyframeType listType, int keyframeID) {
            // Returns the COM HRESULT; the Bounds setter treats any nonzero value as failure.
            return com.SetKeyframeBounds(trackID, eventID, listType, keyframeID,
                                                    myTopLeft.myX, myTopLeft.myY,
                                                    myTopRight.myX, myTopRight.myY,
                                                    myBottomRight.myX, myBottomRight.myY,
                                                    myBottomLeft.myX, myBottomLeft.myY);
        }

    }

    public class VideoMotionKeyframe {
        /// <summary>
        /// Marks a keyframe that is not in any list; the same value also stands for the event ID of
        /// an unattached keyframe.
        /// </summary>
        internal const int INVALID_VMKEYFRAME_ID = -1;

        private readonly Project myProject;
        private readonly IVideoMotionCOM myCOM;

        private uint myTrackID;
        private Int64 myEventID;
        private VMKeyframeType myListType;
        private int myKeyframeID;

        /// <summary>
        /// Time in nanoseconds used only by VideoMotionKeyframes.BaseAdd to place a keyframe that
        /// is not yet in a list; -1 unless set by the public constructors.
        /// </summary>
        internal Int64 addPosition = -1;

        internal VideoMotionKeyframe(Project project, uint trackID, Int64 eventID, VMKeyframeType listType, int keyframeID) {
            this.myProject = project;
            // Every keyframe object creates its own COM helper, including each one returned by the
            // list indexer.
            project.GetCOM().CreateVideoMotionCOM(out myCOM);

            this.myTrackID = trackID;
            this.myEventID = eventID;
            this.myListType = listType;
            this.myKeyframeID = keyframeID;
        }

        /// <summary>
        /// Constructor, will instantiate a new keyframe at the specified time.
        /// </summary>
        /// <param name="project">The project into which to add the new keyframe.</param>
        /// <param name="position">Specifies where in time the keyframe is located.</param>
        public VideoMotionKeyframe(Project project, Timecode position) : this(project, 0, INVALID_VMKEYFRAME_ID, VMKeyframeType.Position, INVALID_VMKEYFRAME_ID) {
            this.addPosition = position.Nanos;
        }

        /// <summary>
        /// Constructor, will instantiate a new keyframe at the specified time for
        /// the active project.
        /// </summary>
        /// <param name="position">Specifies where in time the keyframe is located.</param>
        public VideoMotionKeyframe(Timecode position) : this(Project.ActiveProject,position)
        {
        }

        /// <summary>
        /// Checks to see if this object represents a valid keyframe.
        /// </summary>
        public bool IsValid() {
            // Only the keyframe ID is checked; the track and event IDs are not.
            return myKeyframeID != INVALID_VMKEYFRAME_ID;
        }


        /// <summary>
        /// Validation routine to ensure that a given VMKeyframe object represents an
        /// valid entry in the keyframe list of the requested track and event.
        /// </summary>
        internal void Validate() {
            if (!IsValid()) {
                throw new System.ApplicationException(Vegas.LRZ("errInvalidVideoMotionKeyframe", null));
            }
        }

        /// <summary>
        /// Checks to see if this object is logically contained within the specified
        /// track, event and list type parameters.
        /// </summary>
        internal bool IsOwner(uint trackID, Int64 eventID, VMKeyframeType listType) {
            // A keyframe from another track, event or list type is never treated as owned, so
            // removing it from the wrong list returns false.
            return IsValid() && listType == this.myListType &&
                                eventID == this.myEventID && trackID == this.myTrackID;
        }

        /// <summary>
        /// Called by BaseAdd to bind a keyframe to its list after the COM add returns the new ID.
        /// </summary>
        internal void SetTo(uint trackID, Int64 eventID, VMKeyframeType listType, int keyframeID) {
            this.myTrackID = trackID;
            this.myEventID = eventID;
            this.myListType = listType;
            this.myKeyframeID = keyframeID;
        }

        /// <summary>
        /// Internal routine that will remove this object from the keyframe list.
        /// </summary>
        /// <returns></returns>
        internal bool RemoveSelf() {
            if (!IsValid()) {
                return false;
            }
            // The COM result is not checked; the object is marked invalid whether or not the
            // removal worked.
            myCOM.RemoveKeyframe(myTrackID, myEventID, myListType, myKeyframeID);
            this.myTrackID = 0;
            this.myEventID = INVALID_VMKEYFRAME_ID;
            this.myKeyframeID = INVALID_VMKEYFRAME_ID;
            return true;
        }

        /// <summary>
        /// Video motion keyframe position getter/setter.
        /// </summary>
        public Timecode Position {
            get {
                Validate();
                Int64 nanos = 0;
                myCOM.GetKeyframePosition(myTrackID, myEventID, myListType, myKeyframeID, out nanos);
                return ProjectTimecode.FromNanos(myProject, nanos);
            }
            set {
                Validate();
                int id = INVALID_VMKEYFRAME_ID;
                // Moving a keyframe can give it a new ID, for example when the keyframes are put
                // back in time order, so the returned ID replaces the old one.
                myCOM.SetKeyframePosition(myTrackID, myEventID, myListType, myKeyframeID, value.Nanos, out id);
                myKeyframeID = id;
            }
        }

        /// <summary>
        /// The percentage of the keyframe transition that is generated using tension weighted spline interpolation. 
        /// </summary>
        public float Smoothness {
            get {
                Validate();
                float outTension = 0.0f;
                myCOM.GetKeyframeTension(myTrackID, myEventID, myListType, myKeyframeID, out outTension);
                return outTension;
            }
            set {
                Validate();
                // Clamped to 0..1; for example 1.7 is stored as 1.0 and -0.2 as 0.0.
                if (value > 1.0) {
                    value = 1.0f;
                }
                if (value < 0.0) {
                    value = 0.0f;
                }
                myCOM.SetKeyframeTension(myTrackID, myEventID, myListType, myKeyframeID, value);
            }
        }

        /// <summary>
        /// Internal getter for a VideoMotionVertex.
        /// </summary>
        /// <param name="vertexID"><see ref="VertexID"/></param>
        internal VideoMotionVertex GetVertex(VertexID vertexID) {
            Validate();
            float x = 0.0f;
            float y = 0.0f;
            myCOM.GetKeyframeVertex(myTrackID, myEventID, myListType, myKeyframeID, (int)vertexID, out x, out y);
            // Returns a new vertex each time, so changing it does not change the keyframe; set
            // Center or Bounds to apply a change.
            return new VideoMotionVertex(x, y);
        }

        /// <summary>
        /// Internal setter for a VideoMotionVertex.
        /// </summary>
        /// <param name="vertexID"><see ref="VertexID"/></param>
        internal void SetVertex(VertexID vertexID, VideoMotionVertex loc) {
            Validate();
            myCOM.SetKeyframeVertex(myTrackID, myEventID, myListType, myKeyframeID, (int)vertexID, loc.X, loc.Y);
        }

        /// <summary>
        /// The Top-Left corner of the keyframe.
        /// </summary>
        public VideoMotionVertex TopLeft {
            get {
                return this.GetVertex(VertexID.TopLeft);
            }
        }

        /// <summary>
        /// The Top-Right corner of the keyframe.
        /// </summary>
        public VideoMotionVertex TopRight {
            get {
                return this.GetVertex(VertexID.TopRight);
            }
        }

        /// <summary>
        /// The Bottom-Right corner of the keyframe.
        /// </summary>
        public VideoMotionVertex BottomRight {
            get {
                return this.GetVertex(VertexID.BottomRight);
            }
        }

        /// <summary>
        /// The Bottom-Left corner of the keyframe.
        /// </summary>
        public VideoMotionVertex BottomLeft {
            get {
                return this.GetVertex(VertexID.BottomLeft);
            }
        }

        /// <summary>
        /// The Center of the keyframe.
        /// </summary>
        public VideoMotionVertex Center {
            get {
                return this.GetVertex(VertexID.Center);
            }
            set {
                this.SetVertex(VertexID.Center, value);
            }
        }

        /// <summary>
        /// Getter/Setter for the VideoMotionBounds object associated with this keyframe.
        /// </summary>
        public VideoMotionBounds Bounds {
            get {
                Validate();
                // Starts with zeroed vertices that COMGet then overwrites.
                VideoMotionBounds result = new VideoMotionBounds();
                result.COMGet(myCOM, myTrackID, myEventID, myListType, myKeyframeID);
                return result;
            }
            set {
                Validate();
                if (value == null) {
                    throw new ArgumentNullException();
                }
                // All four corners go in one COM call, so the bounds are set together.
                int set = value.COMSet(myCOM, myTrackID, myEventID, myListType, myKeyframeID);
                if (set != 0) {
                    throw new System.ApplicationException(Vegas.LRZ("errSetVideoMotionBounds", null));
                }
            }
        }

        /// <summary>
        /// The current rotation of the keyframe. Returns a degree value (-360..360).
        /// </summary>
        public double Rotation {
            get {
                Validate();
                double result = 0.0;
                myCOM.GetKeyframeAngle(myTrackID, myEventID, myListType, myKeyframeID, out result);
                return result;
            }
            set {
                Validate();
                myCOM.SetKeyframeAngle(myTrackID, myEventID, myListType, myKeyframeID, value);
            }
        }

        /// <summary>
        /// Method to move the keyframe along the two-dimensional plane by the passed in VideoMotionVertex delta.
        /// </summary>
        /// <param name="delta">x and y axis displacement of the keyframe movement.</param>
        public void MoveBy(VideoMotionVertex delta) {
            Validate();
            myCOM.TranslateKeyframe(myTrackID, myEventID, myListType, myKeyframeID, delta.X, delta.Y);
        }

        /// <summary>
        /// Method to scale the associated keyframe's bounding box by the passed in VideoMotionVertex delta.
        /// </summary>
        /// <param name="delta">x and y scale values to resize the keyframe's associated bounds.</param>
        public void ScaleBy(VideoMotionVertex delta) {
            Validate();
            myCOM.ScaleKeyframe(myTrackID, myEventID, myListType, myKeyframeID, delta.X, delta.Y);
        }

        /// <summary>
        /// Method to rotate this keyframe by the given angle.
        /// </summary>
        /// <param name="delta">A degree value (-360..360) of the desired rotation.</param>
        public void RotateBy(double delta) {
            Validate();
            myCOM.RotateKeyframe(myTrackID, myEventID, myListType, myKeyframeID, delta);
        }

        /// <summary>
        /// Getter/Setter method that sets/gets the interpolation method that occurs
        /// in the transition to and from this keyframe and it's adjacents.
        /// </summary>
        public VideoKeyframeType Type {
            get {
                Validate();
                VideoKeyframeType result = VideoKeyframeType.Linear;
                myCOM.GetKeyframeType(myTrackID, myEventID, myListType, myKeyframeID, out result);
                return result;
            }
            set {
                Validate();
                myCOM.SetKeyframeType(myTrackID, myEventID, myListType, myKeyframeID, value);
            }
        }
    }

    /// <summary>
    /// The list reads its keyframes live from COM; each index read builds a new wrapper that uses
    /// the index as the keyframe ID.
    /// </summary>
    public class VideoMotionKeyframes : BaseList<VideoMotionKeyframe> {
        private readonly Project myProject;
        private readonly IVideoMotionCOM myCOM;
        private readonly uint myTrackID;
        private readonly Int64 myEventID;
        private readonly VMKeyframeType myListType;

        /// <summary>
        /// Constructor, instantiates the keyframe list to operate on keyframes for the passed-in 
        /// track, event and keyframe list type. This does not add a keyframe to the keyframe list.
        /// </summary>
        /// <param name="project">The project to be operated on.</param>
        /// <param name="trackID">The desired track to operation on.</param>
        /// <param name="eventID">The desired event to be operated on.</param>
        /// <param name="listType">The desired operation to be operated on.</param>
        internal VideoMotionKeyframes(Project project, uint trackID, Int64 eventID, VMKeyframeType listType) {
            this.myProject = project;

            project.GetCOM().CreateVideoMotionCOM(out myCOM);

            this.myTrackID = trackID;
            this.myEventID = eventID;
            this.myListType = listType;
        }

        // Return the number of keyframes in the list.
        protected override int GetCount() {
            int result = 0;
            myCOM.GetKeyframeCount(myTrackID, myEventID, myListType, out result);
            return result;
        }

        // Return a single keyframe by index.
        protected override VideoMotionKeyframe GetItem(int index) {
            return new VideoMotionKeyframe(this.myProject, this.myTrackID, this.myEventID, this.myListType, index);
        }

        // Add a single keyframe to the list, returns the keyframe ID.
        protected override int BaseAdd(VideoMotionKeyframe item) {
            // A keyframe that already belongs to a list cannot be added again; only one built with
            // a position is accepted.
            if (item.IsValid()) {
                throw new System.ArgumentException(Vegas.LRZ("errVideoMotionKeyframeAdded", null)); 
            }

            int id = VideoMotionKeyframe.INVALID_VMKEYFRAME_ID;
            // The new keyframe is placed at the position given to the keyframe's constructor.
            myCOM.AddKeyframe(myTrackID, myEventID, myListType, item.addPosition, out id);
            item.SetTo(myTrackID, myEventID, myListType, id);
            return id;
        }

        // Remove a specific keyframe from the list.
        protected override bool BaseRemove(VideoMotionKeyframe item) {
            if (!item.IsOwner(myTrackID, myEventID, myListType)) {
                return false;
            }
            return item.RemoveSelf();
        }

        public override void Clear() {
            int count = Count;
            // Removes from the last index down so the lower indexes stay valid as keyframes go.
            // The loop stops at index 1, so the keyframe at index 0 is never removed.
            for (int i = (count-1); 1 <= i; i--) {
                this.Remove(GetItem(i));
            }
        }
    }

    /// <summary>
    /// Subclasses get the project and property type through these protected fields and must supply
    /// every property.
    /// </summary>
    public abstract class VideoProperties {

        protected readonly VideoPropertiesType myType;
        protected readonly Project myProject;

        /// <summary>
        /// Base constructor, abstract class not to be instantiated.
        /// </summary>
        internal VideoProperties(Project project, VideoPropertiesType type) {
            this.myProject = project;
            this.myType = type;
        }

        /// <summary>
        /// Setter/Getter for the video width property.
        /// </summary>
        public abstract int Width { get; set; }

        /// <summary>
        /// Setter/Getter for the video height property.
        /// </summary>
        public abstract int Height { get; set; }

        /// <summary>
        /// Setter/Getter for the frame rate property.
        /// </summary>
        public abstract double FrameRate { get; set; }

        /// <summary>
        /// Setter/Getter for the field order property.
        /// </summary>
        public abstract VideoFieldOrder FieldOrder { get; set; }

        /// <summary>
        /// Setter/Getter for the pixel aspect ratio property.
        /// </summary>
        public abstract Double PixelAspectRatio { get; set; }
    }

}

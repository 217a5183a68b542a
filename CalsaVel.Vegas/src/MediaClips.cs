/*
 * Wraps three kinds of media items as subclasses of Media, each passing its metadata path type to
 * the base constructor and reading its data through the base's COM object and media ID. Subclip
 * properties call Validate before each COM query. NestedProject loads the file at FilePath as a
 * separate Project, with optional progress reporting.
 */
using System;
using System.Windows.Forms;

namespace CalsaVel.Vegas
{
    public class Subclip : Media
    {
        internal Subclip(Project project, IMediaCOM com, uint mediaID)
            : base(project, com, mediaID, MetaPathType.Subclip)
        {
        }

        /// <summary>
        /// The base is given media ID 0; the real ID is written into myMediaID by the out parameter
        /// of AddSubClip, which receives the start and length in nanoseconds.
        /// </summary>
        public Subclip(Project project, string path, Timecode start, Timecode length, bool reverse, string displayName)
            : base(project, null, 0, MetaPathType.Subclip)
        {
            myCOM.AddSubClip(path, start.Nanos, length.Nanos, reverse, displayName, out myMediaID);
        }

        /// <summary>
        /// Creates the subclip in Project.ActiveProject.
        /// </summary>
        public Subclip(string path, Timecode start, Timecode length, bool reverse, string displayName)
            : this(Project.ActiveProject, path, start, length, reverse, displayName)
        {
        }

        #region Support of == != Equals GetHashCode

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Casting both sides to Media makes this use the Media operator instead of calling this
        /// operator again.
        /// </summary>
        public static bool operator ==(Subclip a, Subclip b)
        {
            return (Media)a == (Media)b;
        }

        public static bool operator !=(Subclip a, Subclip b)
        {
            return !(a == b);
        }

        #endregion

        public Media ParentMedia//Returns media the subclip was taken from
        {
            get
            {
                Validate();
                uint parentMediaId = 0;
                myCOM.GetSubClipParent(myMediaID, out parentMediaId);
                // Builds a Media object in the same project for the parent ID that the COM call
                // returns.
                return Media.CreateInstance(myProject, parentMediaId);
            }
        }

        public Timecode Start//Returns start of subclip
        {
            get
            {
                Validate();
                long start = 0;
                myCOM.GetSubClipStart(myMediaID, out start);
                // Converts the nanosecond value from COM back into a Timecode tied to this
                // project.
                return ProjectTimecode.FromNanos(myProject, start);
            }
        }

        public bool IsReversed//Returns if clip is reversed
        {
            get
            {
                Validate();
                bool reverse = false;
                myCOM.GetSubClipReversed(myMediaID, out reverse);
                return reverse;
            }
        }
    }// end of subclip class


    public class NestedProject : Media
    {
        internal NestedProject(Project project, IMediaCOM com, uint mediaID, MetaPathType metaPathType)
            : base(project, com, mediaID, metaPathType)
        {
        }

        public Project ReadProject()
        {
            return ReadProject(null);
        }

        public Project ReadProject(IProgressCallback callback)
        {
            IProjectCOM com = null;
            IProjectProgressUpdateCOM progressCom = null;
            // A progress adapter is created only when a callback is given; otherwise null is
            // passed to the read.
            if (callback != null)
            {
                progressCom = new ProgressManagerCallback(callback);
            }
            myProject.GetCOM().ReadProject(FilePath, progressCom, out com);
            // A null COM result means no project was read, so a localized error is thrown.
            if (com == null)
            {
                throw new System.ApplicationException(Vegas.LRZ("errCreateProj", null));
            }
            // The new Project shares this project's Vegas COM object.
            return new Project(myProject.GetVegasCOM(), com);
        }
    }

    public class GeneratedMedia : Media
    {
        internal GeneratedMedia(Project project, IMediaCOM com, uint mediaID)
            : base(project, com, mediaID, MetaPathType.Generator)
        {
        }
    }
}

/*
 * Wraps the host's project COM interface. Project holds the IProjectCOM and the host's IVegasCOM.
 * It hands out child wrappers (tracks, bus tracks, groups, media pool, and audio, video and CD
 * settings) that are created on first use and then reused, while Summary and Ruler are built anew
 * on each read. Scalar properties call straight through to the COM object with out parameters on
 * every access, so only the child wrappers are cached. GetCOM is the gate for all of this: once
 * Dispose has cleared the COM reference, every call that goes through it throws
 * ObjectDisposedException. The smaller classes below adapt progress callbacks and read summary,
 * ruler and video settings through the same project.
 */
using System;
using System.Windows.Forms;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// A project: its tracks, media pool, groups and settings, wrapped over the host's
	/// IProjectCOM.
	/// </summary>
	public class Project : IDisposable
	{
		/// <summary>
		/// Kept after Dispose and passed on to clones, so a cloned project talks to the same host.
		/// </summary>
		private readonly IVegasCOM myVegasCOM;
		/// <summary>
		/// Null only after Dispose; GetCOM checks this to tell a disposed project from a live one.
		/// </summary>
		private IProjectCOM myCOM;
		/// <summary>
		/// These child wrappers are created lazily by their properties and live as long as this
		/// Project object; each takes this project in its constructor.
		/// </summary>
		private Tracks myTracks;
		private BusTracks myBusTracks;
		private TrackEventGroups myGroups;
		private MediaPool myMediaPool;
		private ProjectVideoProperties myVideo;
		private ProjectAudioProperties myAudio;
		private AudioCDProperties myAudioCD;

		internal Project(IVegasCOM vegasCOM, IProjectCOM com)
		{
			myVegasCOM = vegasCOM;
			myCOM = com;
		}

		/// <summary>The project open in the host, null when none is.</summary>
		public static Project ActiveProject
		{
			get
			{
				Vegas vegas = Vegas.Instance;
				// Goes through the host singleton, so with no Vegas instance the answer is null
				// rather than an exception.
				return null == vegas ? null : vegas.Project;
			}
		}

		/// <summary>Calls on the active project that need no Project object.</summary>
		public static class COM
		{
			/// <summary>0 (S_OK) while an undo block is open.</summary>
			public static int GlobalIsInUndoBlock()
			{
				Project project = ActiveProject;
				// With no active project this returns 1, a non-zero code, so callers testing for 0
				// see no open undo block.
				return null == project ? 1 : project.GetCOM().IsInUndoBlock();
			}
		}

		public IProjectCOM GetCOM()
		{
			// Every COM call in this file and in the Track and TrackEvent wrappers goes through
			// here, so after Dispose they fail with ObjectDisposedException instead of a null
			// reference.
			if (null == myCOM)
				throw new ObjectDisposedException(GetType().Name);
			return myCOM;
		}

		public IVegasCOM GetVegasCOM() { return myVegasCOM; }

		public Tracks Tracks
		{
			get
			{
				if (null == myTracks)
					myTracks = new Tracks(this);
				return myTracks;
			}
		}

		public BusTracks BusTracks
		{
			get
			{
				if (null == myBusTracks)
					myBusTracks = new BusTracks(this);
				return myBusTracks;
			}
		}

		public TrackEventGroups TrackEventGroups
		{
			get
			{
				if (null == myGroups)
					myGroups = new TrackEventGroups(this);
				return myGroups;
			}
		}

		/// <summary>
		/// Alias of TrackEventGroups; both return the same cached object.
		/// </summary>
		public TrackEventGroups Groups { get { return TrackEventGroups; } }

		public MediaPool MediaPool
		{
			get
			{
				if (null == myMediaPool)
					myMediaPool = new MediaPool(this);
				return myMediaPool;
			}
		}

		public ProjectVideoProperties Video
		{
			get
			{
				if (null == myVideo)
					myVideo = new ProjectVideoProperties(this);
				return myVideo;
			}
		}

		public ProjectAudioProperties Audio
		{
			get
			{
				if (null == myAudio)
					myAudio = new ProjectAudioProperties(this);
				return myAudio;
			}
		}

		public AudioCDProperties AudioCD
		{
			get
			{
				if (null == myAudioCD)
					myAudioCD = new AudioCDProperties(this);
				return myAudioCD;
			}
		}

		/// <summary>
		/// Built on every read. ProjectSummary copies title, artist and comments in its
		/// constructor, so a held instance does not see later edits.
		/// </summary>
		public ProjectSummary Summary { get { return new ProjectSummary(this); } }

		/// <summary>
		/// Also new on every read, but ProjectRuler queries the format from the host each time
		/// Format is read.
		/// </summary>
		public ProjectRuler Ruler { get { return new ProjectRuler(this); } }

		public VideoTrack AddVideoTrack()
		{
			// Index -1 and a null name are the pending-add values; the same object is given to
			// Tracks.Add and then returned, so the caller holds the track that was added.
			VideoTrack track = new VideoTrack(this, -1, null);
			Tracks.Add(track);
			return track;
		}

		public AudioTrack AddAudioTrack()
		{
			AudioTrack track = new AudioTrack(this, -1, null);
			Tracks.Add(track);
			return track;
		}

		public Timecode Length
		{
			// The host reports the length in nanoseconds; ProjectTimecode.FromNanos turns that
			// into a Timecode tied to this project.
			get { long nanos; GetCOM().GetLength(out nanos); return ProjectTimecode.FromNanos(this, nanos); }
		}

		public string FilePath
		{
			get { string path; GetCOM().GetFilePath(out path); return path; }
		}

		public string DefaultRenderPath
		{
			get { string path; GetCOM().GetDefaultRenderPath(out path); return path; }
		}

		public bool IsModified
		{
			get { bool modified; GetCOM().GetIsModified(out modified); return modified; }
		}

		public bool IsUntitled
		{
			get { bool untitled; GetCOM().GetIsUntitled(out untitled); return untitled; }
		}

		public bool SaveProject(string path)
		{
			// The host's return code is reduced to a bool: only 0 counts as success, and any other
			// code gives false.
			return 0 == GetCOM().SaveProject(path);
		}

		public void InsertTime(Timecode start, Timecode length)
		{
			// Both values are required because only their Nanos are passed to the host.
			if (null == start || null == length)
				throw new ArgumentNullException();
			GetCOM().InsertTime(start.Nanos, length.Nanos);
		}

		public void Undo() { GetCOM().Undo(); }
		public void Redo() { GetCOM().Redo(); }

		/// <summary>
		/// A copy of this project. filePath, when given, is where the copy is saved.
		/// </summary>
		public Project CloneProject(string filePath, IProgressCallback callback)
		{
			IProjectCOM com;
			// A null callback is passed as null rather than wrapped, so the host gets no progress
			// sink.
			GetCOM().CloneProject(null == callback ? null : new ProgressManagerCallback(callback), out com);
			// A null interface from the host becomes an ApplicationException instead of a Project
			// with no COM object.
			if (null == com)
				throw new ApplicationException(Vegas.LRZ("errCreateProj"));
			// The clone shares this project's IVegasCOM but owns its own IProjectCOM, so its
			// Dispose acts on the clone's COM object, not this one's.
			Project clone = new Project(myVegasCOM, com);
			// Saving is optional; with a null path the clone is returned unsaved.
			if (null != filePath)
				clone.SaveProject(filePath);
			return clone;
		}

		/// <summary>
		/// Lets this (background) project stand in as the one scripts work on until the returned
		/// object is disposed.
		/// </summary>
		public IDisposable CreateBackgroundProjectActiveState()
		{
			return new BackgroundProjectState(this);
		}

		/// <summary>
		/// Sets the project's background flag on creation and clears it on the first Dispose; later
		/// Dispose calls return at once.
		/// </summary>
		private class BackgroundProjectState : IDisposable
		{
			private readonly Project myProject;
			private bool myDisposed;

			internal BackgroundProjectState(Project project)
			{
				myProject = project;
				myProject.myIsBackgroundActive = true;
			}

			public void Dispose()
			{
				if (myDisposed)
					return;
				myDisposed = true;
				myProject.myIsBackgroundActive = false;
			}
		}

		/// <summary>
		/// Exposed internally through IsBackgroundActive; in this file only BackgroundProjectState
		/// writes it.
		/// </summary>
		private bool myIsBackgroundActive;

		internal bool IsBackgroundActive { get { return myIsBackgroundActive; } }

		public DialogResult ShowMultichannelMappingDialog(IWin32Window owner)
		{
			// A null owner becomes IntPtr.Zero, so no owner handle is passed; the host's int
			// result is cast straight to DialogResult.
			return (DialogResult)GetCOM().ShowMultichannelMappingDialog(null == owner ? IntPtr.Zero : owner.Handle);
		}

		/// <summary>Closes a project read or cloned in the background.</summary>
		public void Dispose()
		{
			// A second Dispose finds myCOM null and does nothing.
			if (null == myCOM)
				return;
			Project active = ActiveProject;
			// The host's active project is never closed from here: Close runs only when no project
			// is active or the active one wraps a different COM object. In both cases myCOM is
			// cleared below, so this wrapper is unusable afterwards.
			if (null == active || !ReferenceEquals(active.myCOM, myCOM))
				myCOM.Close();
			myCOM = null;
		}

		public override bool Equals(object obj)
		{
			Project other = obj as Project;
			// Equality is identity of the wrapped COM object, so two Project wrappers over the
			// same IProjectCOM compare equal.
			return null != other && ReferenceEquals(other.myCOM, myCOM);
		}

		public override int GetHashCode()
		{
			// Matches Equals by hashing the COM object; a disposed project hashes to 0.
			return null == myCOM ? 0 : myCOM.GetHashCode();
		}
	}

	/// <summary>Adapts a script's IProgressCallback to the host's progress sink.</summary>
	internal class ProgressManagerCallback : IProjectProgressUpdateCOM
	{
		private readonly IProgressCallback myCallback;

		internal ProgressManagerCallback(IProgressCallback callback) { myCallback = callback; }

		/// <summary>
		/// Forwards the percentage unchanged to the script's callback.
		/// </summary>
		public void UpdatePercentComplete(int percentComplete) { myCallback.UpdatePercentComplete(percentComplete); }
	}

	/// <summary>The project's summary (title, artist, comments).</summary>
	public class ProjectSummary
	{
		private readonly string myTitle, myArtist, myComments;

		internal ProjectSummary(Project project)
		{
			// All three strings are read once here; the properties below return these copies.
			project.GetCOM().GetSummary(out myTitle, out myArtist, out myComments);
		}

		public string Title { get { return myTitle; } }
		public string Artist { get { return myArtist; } }
		public string Comments { get { return myComments; } }
	}

	/// <summary>The project's time ruler.</summary>
	public class ProjectRuler
	{
		private readonly Project myProject;

		internal ProjectRuler(Project project) { myProject = project; }

		public RulerFormat Format
		{
			get { RulerFormat format; myProject.GetCOM().GetRulerFormat(out format); return format; }
		}
	}

	/// <summary>The project's video settings.</summary>
	public class ProjectVideoProperties : VideoProperties
	{
		/// <summary>
		/// The base class receives the project and the Project kind; the myProject used below comes
		/// from it.
		/// </summary>
		internal ProjectVideoProperties(Project project) : base(project, VideoPropertiesType.Project)
		{
		}

		/// <summary>
		/// One host call returns all five settings, and every getter and setter below goes through
		/// it.
		/// </summary>
		private void Get(out int width, out int height, out double fps, out VideoFieldOrder order, out double par)
		{
			myProject.GetCOM().GetVideoProperties(out width, out height, out fps, out order, out par);
		}

		public override int Width
		{
			get { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); return w; }
			// Each setter reads all five values and writes them back with one replaced, because
			// the host sets them only together. For example, at 1920x1080, setting Width to 1280
			// sends (1280, 1080, fps, order, par) and leaves the other four values as they were.
			set { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); myProject.GetCOM().SetVideoProperties(value, h, fps, o, par); }
		}

		public override int Height
		{
			get { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); return h; }
			set { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); myProject.GetCOM().SetVideoProperties(w, value, fps, o, par); }
		}

		public override double FrameRate
		{
			get { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); return fps; }
			set { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); myProject.GetCOM().SetVideoProperties(w, h, value, o, par); }
		}

		public override VideoFieldOrder FieldOrder
		{
			get { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); return o; }
			set { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); myProject.GetCOM().SetVideoProperties(w, h, fps, value, par); }
		}

		public override double PixelAspectRatio
		{
			get { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); return par; }
			set { int w, h; double fps, par; VideoFieldOrder o; Get(out w, out h, out fps, out o, out par); myProject.GetCOM().SetVideoProperties(w, h, fps, o, value); }
		}

		public PixelFormat PixelFormat
		{
			// GetVideoFormat likewise returns four values at once; each of these three properties
			// keeps one and drops the rest.
			get { PixelFormat f; Stereo3DOutputMode m; bool s; VideoOutputRotation r; myProject.GetCOM().GetVideoFormat(out f, out m, out s, out r); return f; }
		}

		public Stereo3DOutputMode Stereo3DMode
		{
			get { PixelFormat f; Stereo3DOutputMode m; bool s; VideoOutputRotation r; myProject.GetCOM().GetVideoFormat(out f, out m, out s, out r); return m; }
		}

		public VideoOutputRotation OutputRotation
		{
			get { PixelFormat f; Stereo3DOutputMode m; bool s; VideoOutputRotation r; myProject.GetCOM().GetVideoFormat(out f, out m, out s, out r); return r; }
		}

		/// <summary>Whether left and right are swapped when the project renders in the given 3D mode.</summary>
		public bool GetStereo3DSwap(Stereo3DOutputMode mode)
		{
			PixelFormat f; Stereo3DOutputMode m; bool s; VideoOutputRotation r;
			myProject.GetCOM().GetVideoFormat(out f, out m, out s, out r);
			// The mode argument only gates the stored flag: Off always yields false, and any other
			// mode yields whatever swap flag the host holds for the project.
			return s && Stereo3DOutputMode.Off != mode;
		}
	}
}

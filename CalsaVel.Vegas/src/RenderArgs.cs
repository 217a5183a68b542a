using System;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// Represents information used to initialize a render operation.
	/// </summary>
	[Serializable]
	public class RenderArgs : IRenderArgs
	{
		#region Constructor

        /// <summary>
        /// Constructs a new RenderArgs instance for the given project.
        /// </summary>
        public RenderArgs(Project project)
		{
			// The project is fixed at construction. Start and Length convert their stored
			// nanoseconds into timecodes against it on every read.
			myProject = project;
		}

        /// <summary>
        /// Constructs a new RenderArgs instance for the active project.
        /// </summary>
        public RenderArgs() : this(Project.ActiveProject)
        {
        }
		
		#endregion
		#region Properties

        /// <summary>
        /// The output file name (including the path).
        /// </summary>
        public string OutputFile
        {
            get { return myOutputFile; }
            set {
                // Validation runs before the assignment, so a rejected path throws and leaves the
                // previous output file in place.
                Vegas.ValidateOutputFile(value);
                myOutputFile = value;
            }
        }

        /// <summary>
        /// The render file name (without the path).
        /// </summary>
        public string OutputFileName
        {
            // This is derived on each read and never stored. For example, "C:\out\clip.mp4" gives
            // "clip.mp4". A null output file gives null.
            get { return System.IO.Path.GetFileName(myOutputFile); }
        }

        /// <summary>
        /// The RenderTemplate to use (not serializable).
        /// </summary>
        public RenderTemplate RenderTemplate
        {
            get { return myRenderTemplate; }
            set {
                // Null and invalid templates are both rejected before any field changes, so a
                // failed set keeps the earlier template and IDs.
                if (null == value)
                    throw new System.ArgumentNullException();

                if (!value.IsValid())
                    throw new System.ArgumentException();

                myRenderTemplate = value;
                
                if (null == myRenderTemplate)
                {
                    myRendererID = Renderer.INVALID_ID;
                    myTemplateID = RenderTemplate.INVALID_ID;
                    return;
                }

                // The renderer and template IDs are copied once, when the template is set. They
                // are read from these fields afterward, not from the template.
                myRendererID = myRenderTemplate.RendererID;
                myTemplateID = myRenderTemplate.TemplateID;
            }
        }

        /// <summary>
        /// The RendererID.
        /// </summary>
        public uint RendererID
        {
            get { return myRendererID; }
        }

        /// <summary>
        /// The TemplateID.
        /// </summary>
        public uint TemplateID
        {
            get { return myTemplateID; }
        }

		/// <summary>
		/// The start time of the render region (does NOT account for user rounding).
		/// </summary>
		public Timecode Start
		{
			// A new timecode is built on each read, so changing it does not change StartNanos. Set
			// Start or StartNanos to change the region.
			get { return ProjectTimecode.FromNanos(myProject, StartNanos); }
            set {
                if (null == value)
                {
                    // A null start is treated as the beginning of the project, nanosecond zero.
                    StartNanos = 0;
                    return;
                }
                StartNanos = value.Nanos;
            }
        }

		/// <summary>
		/// The start time in nanoseconds of the render region (does NOT account for user rounding).
		/// </summary>
		public long StartNanos
		{
			get { return myStartTime; }
			set { myStartTime = value; }
		}

		/// <summary>
		/// The duration (length) of the render region (does NOT account for user rounding).
		/// </summary>
		public Timecode Length
		{
			get { return ProjectTimecode.FromNanos(myProject, LengthNanos); }
            set {
                if (null == value)
                {
                    // A null length is treated as zero, the same as setting LengthNanos to 0.
                    LengthNanos = 0;
                    return;
                }
                LengthNanos = value.Nanos;
            }
        }

		/// <summary>
		/// The duration (length) in nanoseconds of the render region (does NOT account for user rounding).
		/// </summary>
		public long LengthNanos
		{
			get { return myLengthTime; }
            set {
                // Negative lengths throw. Zero is accepted.
                if (0 > value)
                    throw new System.ArgumentOutOfRangeException();
                myLengthTime = value;
            }
        }

        /// <summary>
        /// Whether to render only the selected region.
        /// </summary>
        public bool UseSelection
        {
            get { return myUseSelection; }
            set { myUseSelection = value; }
        }

        /// <summary>
        /// Include marker file on render.
        /// </summary>
        public bool IncludeMarkers
        {
            get { return mySaveMarkers; }
            set { mySaveMarkers = value; }
        }

		/// <summary>
		/// Whether to stretch to fill in the output, or include borders.
		/// </summary>
		public bool StretchToFill
		{
			get { return myStretchToFill; }
			set { myStretchToFill = value; }
		}

		/// <summary>
		/// Whether to preserve the multi-channel streams (only applies to multi-channel project audio).
		/// </summary>
		public bool SaveAsMonoStreams
		{
			get { return mySaveAsMonoStreams; }
			set { mySaveAsMonoStreams = value; }
		}

		/// <summary>
		/// Whether to render as mono (only applies to stereo project audio).
		/// </summary>
		public bool SaveAsMono
		{
			get { return mySaveAsMono; }
			set { mySaveAsMono = value; }
		}

		/// <summary>
		/// Whether to use channel mapping (only applies to multi-channel project audio).
		/// </summary>
		public bool UseChannelMapping
		{
			get { return myUseChannelMapping; }
			set { myUseChannelMapping = value; }
		}

		/// <summary>
		/// Whether to use project rotation in rendered output.
		/// </summary>
		public bool UseProjectRotation
		{
			get { return myUseProjectRotation; }
			set { myUseProjectRotation = value; }
		}

		/// <summary>
		/// Whether to save the project path in a metadata key.
		/// </summary>
		public bool SaveProjectPathLink
		{
			get { return mySaveProjectPathLink; }
			set { mySaveProjectPathLink = value; }
		}

		#endregion
		#region Methods

        /// <summary>
        /// Gets the underlying COM interface for the RenderTemplate (helper).
        /// </summary>
        /// <param name="templateCOM"></param>
        public void GetTemplateCOM(out IRenderTemplateCOM templateCOM)
        {
            // The out value is cleared first, so it is null when the exception below is thrown.
            templateCOM = null;
            // This throws when no template has been assigned, or when the assigned template has no
            // COM object.
            if (null == myRenderTemplate || 
                null == myRenderTemplate.COM)
                throw new ApplicationException(Vegas.LRZ("errTemplateNotSet"));            
            templateCOM = myRenderTemplate.COM;
        }
		#endregion

        #region Properties

        /// <summary>
        /// Render in the executing thread.
        /// </summary>
        public bool WaitForIdle
        {
            get { return myWaitForIdle; }
            set { myWaitForIdle = value; }
        }

        /// <summary>
        /// Show buttons on complete (Play Video, Open Folder).
        /// </summary>
        public bool ShowOpenButtonsOnComplete
        {
            get { return myShowOpenButtonsOnComplete; }
            set { myShowOpenButtonsOnComplete = value; }
        }

        /// <summary>
        /// Cancel render in progress dialog.
        /// </summary>
        public bool CancelRender
        {
            get { return myCancelRender; }
            set { myCancelRender = value; }
        }

        /// <summary>
        /// Generate loudness log.
        /// </summary>
        public bool GenerateLoudnessLog
        {
            get { return myGenerateLoudnessLog; }
            set { myGenerateLoudnessLog = value; }
        }

        /// <summary>
        /// Stereoscopic 3D mode to render in instead of the project's; null keeps the project's.
        /// </summary>
        public Stereo3DOutputMode? Stereo3DModeOverride
        {
            get { return myStereo3DModeOverride; }
            set { myStereo3DModeOverride = value; }
        }

        #endregion
        #region Variables

        /// <summary>
        /// Project.
        /// </summary>
        protected readonly Project myProject;

        /// <summary>
        /// Render file name string with full path.
        /// </summary>
        protected string myOutputFile;

        /// <summary>
		/// The position where the render starts (in nanoseconds).
		/// </summary>
        protected long myStartTime;

		/// <summary>
		/// The duration of the render (in nanoseconds).
		/// </summary>
        protected long myLengthTime;

        /// <summary>
        /// Use the selected region.
        /// </summary>
        protected bool myUseSelection;
        
        /// <summary>
        /// Include marker file.
        /// </summary>
        protected bool mySaveMarkers;
        
		/// <summary>
		/// Stretch output video to fit output video size.
		/// </summary>
		protected bool myStretchToFill;

		/// <summary>
		/// Save audio as mono streams.
		/// </summary>
		protected bool mySaveAsMonoStreams;

		/// <summary>
		/// Save audio in mono.
		/// </summary>
		protected bool mySaveAsMono;

		/// <summary>
		/// Use channel mapping.
		/// </summary>
		protected bool myUseChannelMapping;

		/// <summary>
		/// Use the project rotation.
		/// </summary>
		protected bool myUseProjectRotation = true;
        
		/// <summary>
		/// Save project file path link in a metadata key.
		/// </summary>
		protected bool mySaveProjectPathLink;

		/// <summary>
		/// Render thread in the main thread rather than a separate one.
		/// </summary>
		protected bool myWaitForIdle;

		/// <summary>
		/// Show buttons for play video and open folder.
		/// </summary>
		protected bool myShowOpenButtonsOnComplete;

        /// <summary>
        /// Should the render in progress dialog be cancelable?
        /// </summary>
        protected bool myCancelRender = true;

        /// <summary>
        /// Generate loudness log file.
        /// </summary>
        protected bool myGenerateLoudnessLog;

        /// <summary>
        /// Stereoscopic 3D mode override, null for none.
        /// </summary>
        protected Stereo3DOutputMode? myStereo3DModeOverride;

        /// <summary>
        /// Which Render Template to use.
        /// </summary>
        [NonSerialized]
        protected RenderTemplate myRenderTemplate;

        /// <summary>
        /// Which Renderer to use.
        ///
        /// Note:
        /// Using NonSerialized so that transient instance id data remains invalid on reload.
        /// </summary>
        [NonSerialized]
        protected uint myRendererID = Renderer.INVALID_ID;
        
        /// <summary>
        /// Which Render Template to use.
        /// 
        /// Note:
        /// Using NonSerialized so that transient instance id data remains invalid on reload.
        /// </summary>
        [NonSerialized]
        protected uint myTemplateID = RenderTemplate.INVALID_ID;
        #endregion
    }
}

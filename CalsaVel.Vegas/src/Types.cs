/*
 * Declares the enumerations and delegate signatures that the rest of the CalsaVel.Vegas namespace
 * uses for preview sizes, track motion, keyframes, video properties, event identifiers and
 * unsigned preference keys. Most enums give explicit values, so their numbers stay fixed when
 * members are added. VegasEventID and the two preference enums number implicitly from zero, so
 * their values depend on member order.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace CalsaVel.Vegas
{
    public enum VideoPreviewSize
    {
        Full = 0,
        Auto = 1,
        PreserveAspect_NOT_USED = 2,
        Half = 3,
        Quarter = 4,
    }

    public enum TrackMotionType
    {
        /// <summary>
        /// Each Parent value is its own counterpart plus 3, so Motion 0 pairs with ParentMotion 3.
        /// Invalid comes next at 6.
        /// </summary>
        Motion = 0,
        Shadow = 1,
        Glow = 2,
        ParentMotion = 3,
        ParentShadow = 4,
        ParentGlow = 5,
        Invalid = 6
    };

    public enum VMKeyframeType
    {
        /// <summary>
        /// -1 lies outside the 0 to 1 range of the keyframe lists. Count follows Mask and so gets 2.
        /// </summary>
        None = -1,
        Position = 0,
        Mask = 1,
        /// <summary>
        /// Count has no explicit value and is counted after Mask.
        /// </summary>
        Count
    };

    public enum UMIDType
    {
        /// <summary>
        /// Numbering starts at 1, so default(UMIDType), which is 0, matches no named member.
        /// </summary>
        BASIC = 1,
        EXTENDED = 2,
    }

    public enum VegasEventID
    {
        /// <summary>
        /// First and Last bracket the real events: First is 0 and Last is one past ToolbarChanged.
        /// Inserting a member anywhere shifts every later value and moves Last.
        /// </summary>
        First,
        AppInitialized,
        AppActivated,
        AppDeactivate,
        AppSkinChanged,

        ProjectOpening,
        ProjectOpened,
        ProjectClosed,

        ProjectSaving,
        ProjectSaved,

        MissingMedia,

        RenderStarted,
        RenderProgress,
        RenderFinished,

        TrackCountChanged,
        TrackStateChanged,

        TrackEventCountChanged,
        TrackEventStateChanged,
        TrackEventTimeChanged,

        MarkersChanged,
        MediaPoolChanged,

        RulerFormatChanged,

        PlaybackStarted,
        PlaybackStopped,

        AppWindowChanged,

        UploadStarted,
        UploadProgress,
        UploadStatus,
        UploadFinished,

        TimeCursorPositionChanged,

        PreferencesUpdated,

        TrackSelectionChanged,
        MediaSelectionChanged,

        ColorGradingLevelChanged,

        StatusLogVideoPlayback,

        ProjectPropsChanged,
        TrackEventDataChanged,
        BinInformationChanged,
        PreviewStopped,
        RenderMode,
        CreateJumpList,
        ToolbarChanged,

        Last
    }

    /// <summary>
    /// The event id, an untyped argument object and the handler are all passed loosely typed, so
    /// the invoker must cast both to the types that event needs.
    /// </summary>
    internal delegate void VegasEventInvoker(VegasEventID id, object comArgs, Delegate handler);

    internal enum VertexID
    {
        /// <summary>
        /// The four corners run clockwise from top-left as 0 to 3, and Center follows at 4.
        /// </summary>
        TopLeft = 0,
        TopRight = 1,
        BottomRight = 2,
        BottomLeft = 3,
        Center = 4,
    }

    /// <summary>
    /// The getter hands the pixel back through an out parameter, and the matching setter takes one
    /// by value.
    /// </summary>
    internal delegate void VideoColorGetter(out SFDIBPIXEL value);

    internal delegate void VideoColorSetter(SFDIBPIXEL value);

    public enum VideoFieldOrder
    {
        /// <summary>
        /// -1 marks an unknown order and stays outside the 0 to 2 range of real orders.
        /// </summary>
        Unknown = -1,
        ProgressiveScan = 0,
        UpperFieldFirst = 1,
        LowerFieldFirst = 2
    }

    public enum VideoAlphaType
    {
        /// <summary>
        /// Undefined (-1) differs from None (0), so a zeroed value reads as no alpha, not as
        /// unknown.
        /// </summary>
        Undefined = -1,
        None = 0,
        Straight = 1,
        Premultiplied = 2,
        PremultipliedDirty = 3,
    }

    public enum VideoDeinterlaceMethod
    {
        None = 0,
        BlendFields = 1,
        InterpolateFields = 2,
    }

    public enum VIDEOPLUGINPOOLCONTEXT
    {
        TRANSITIONS = 0,
        FILTERS = 1,
        GENERATORS = 2,
        COMPOSITORS = 3,
    };

    public enum VideoKeyframeType
    {
        Linear = 0,
        Hold = 1,
        Slow = 2,
        Fast = 3,
        Smooth = 4,
        Sharp = 5
    };

    public enum VideoRenderQuality
    {
        /// <summary>
        /// Quality runs from 1 to 4, so a zero-initialized field matches no named level.
        /// </summary>
        Draft = 1,
        Preview = 2,
        Good = 3,
        Best = 4,
    }

    public enum VideoResampleMode
    {
        /// <summary>
        /// ProjectLevel uses -1, keeping it apart from the explicit modes 0 to 3.
        /// </summary>
        ProjectLevel = -1,
        Smart = 0,
        Force = 1,
        Disable = 2,
        OpticalFlow = 3,
    }

    public enum TimeStretchPitchShift
    {
        /// <summary>
        /// None is 3, not 0, so default(TimeStretchPitchShift) is Classic.
        /// </summary>
        Classic = 0,
        AcidStyle = 1,
        Elastique = 2,
        None = 3
    }

    public enum VideoOutputRotation
    {
        /// <summary>
        /// The value times 90 gives clockwise degrees, for example Inverted gives 2 × 90 = 180.
        /// </summary>
        None = 0,                 // zero degrees rotation
        QuarterTurnClockwise = 1, // 90 degrees clockwise rotation
        Inverted = 2,             // 180 degrees
        QuarterTurnCounterclockwise = 3  // 270 degrees clockwise (90 degrees counterclockwise)
    }

    public enum VideoPropertiesType
    {
        None = 0,
        Project = 1,
        Preview = 2,
        Stream = 3,
        Event = 4,

    }

    public enum TPreferenceUnsignedIntType
    {
	/// <summary>
	/// Members have no explicit values, so TPT_uLoopSlavery is 0 and each later member is one more
	/// than the one before it.
	/// </summary>
	TPT_uLoopSlavery,
	TPT_cQuickfileMaxFiles,
	TPT_uMTCInputSmpteType,
	TPT_uMTCOutputSmpteType,
	TPT_uInterfaceWrite,
	TPT_nCdrAdapterWrite,
	TPT_nCdrDeviceWrite,
	TPT_uSpeedWrite,
	TPT_uCDOptimization,
	TPT_uSpeedRead,
	TPT_uInterfaceRead,
	TPT_nCdrAdapterRead,
	TPT_nCdrDeviceRead,
	TPT_uCDInterfaceRead,
	TPT_nCDAdapterRead,
	TPT_nCDDeviceRead,
	TPT_uShowXFadeMode,
	TPT_uEnvelopeFollowType,
	TPT_uTimeDisplayType,
	TPT_cMaxPopupsAtInit,

	//
	// Indexers
	//
	TPT_cEngineMaxOutstandingIOs,
	TPT_cbEngineReadSize,
	TPT_cbEngineRenderingReadSize,
	TPT_cbEngineReadPoolMin,
	TPT_cbEngineReadPoolGrow,
	TPT_cbEngineReadPoolMax,
	TPT_cbEngineRenderingReadPoolMax,

	//
	// Template MRU
	//
	TPT_cMaxTemplateMRUEntries,

	TPT_uCmdPostRipple,

	TPT_nTrackGroupEventDrawHeight,
	TPT_cyTrackGroupHeader,
	TPT_cyTrackGroupHeaderWanted,

	TPT_iImportButtonDefaultCmd,

	TPT_displayPrimary_Red_x,
	TPT_displayPrimary_Red_y,
	TPT_displayPrimary_Green_x,
	TPT_displayPrimary_Green_y,
	TPT_displayPrimary_Blue_x,
	TPT_displayPrimary_Blue_y,
	TPT_displayPrimary_WP_x,
	TPT_displayPrimary_WP_y,

	TPT_maxLuminance,
	TPT_minLuminance,
	TPT_maxCLL,
	TPT_maxFALL,

	TPT_dwDrawKeyframes,
	TPT_uOptFlowBlending,

    TPT_idEnableShiftScrollLockCrashTestDummy,
	AutoRippleMode,
	/// <summary>
	/// QuickfileMaxFiles takes its value from TPT_cQuickfileMaxFiles, which is 1, so the two names
	/// share a value. Enum.GetName may then return either name. Because it comes last, it shifts no
	/// other member.
	/// </summary>
	QuickfileMaxFiles = TPT_cQuickfileMaxFiles,
    }

    public enum TPreferenceUnsignedIntVectorType
    {
	/// <summary>
	/// TPT_uEDLPresets is the only member and is 0.
	/// </summary>
	TPT_uEDLPresets
    }
}

/*
 * Enumerations whose numeric values are passed to and from the host, so the explicit numbers
 * matter. Envelope casts EnvelopeType to int for its COM calls and for its range tests. Enums
 * without explicit values are numbered from zero in declaration order.
 */
using System;

namespace CalsaVel.Vegas
{
    /// <summary>Look of the host's user interface.</summary>
    public enum InterfaceType { Dark = 0, Lite = 1, LiteLT = 2 }

    public enum MediaType { Unknown = 0, Audio = 1, Video = 2 }

    public enum MarkerType { Marker = 0, Region = 1, CommandMarker = 2, CDMarker = 3, CDRegion = 4, MediaMarker = 5, MediaRegion = 6, MediaCommandMarker = 7 }

    public enum MetaPathType { Unknown = 0, Media = 1, Subclip = 2, Generator = 3, NestedProject = 4, ImageSequence = 5 }

    public enum MediaBinNodeType { Bin = 0, Media = 1 }

    public enum MediaFileType { Media = 0, Proxy = 1, Metadata = 2, RAWCompanion = 3 }

    public enum MediaStreamType { Video = 0, Audio = 1, Image = 2, Generator = 3, NestedSequence = 4 }

    public enum MediaColorRange { Undefined = 0, Limited = 1, Full = 2 }

    public enum MediaStreamRotation { Rotate0 = 0, Rotate90 = 1, Rotate180 = 2, Rotate270 = 3 }

    /// <summary>
    /// Unknown is -1, so default(BusType) is All (0) rather than Unknown.
    /// </summary>
    public enum BusType { Unknown = -1, All = 0, SubBus = 1, FXBus = 2, VideoBus = 3 }

    /// <summary>
    /// The one-argument Effects constructor uses Normal.
    /// </summary>
    public enum BusTrackEffectsType { Normal = 0, FxBus = 1 }

    public enum AudioBusMode { Stereo = 0, Surround = 1 }

    public enum AudioResampleQuality { Draft = 0, Preview = 1, Good = 2, Best = 3 }

    public enum LowPassFilterQuality { Draft = 0, Preview = 1, Good = 2, Best = 3 }

    /// <summary>
    /// Invalid is -10, well below the valid curve values 0 to 5.
    /// </summary>
    public enum CurveType { Invalid = -10, None = 0, Linear = 1, Fast = 2, Slow = 3, Sharp = 4, Smooth = 5 }

    public enum ChannelRemapping { None = 0, DisableLeft = 1, DisableRight = 2, MuteLeft = 3, MuteRight = 4, Mono = 5, Swap = 6 }

    /// <summary>
    /// Values are one less than the number in each name; for example, A01 is 0 and A10 is 9.
    /// </summary>
    public enum ClassicStretchAttributes { A01 = 0, A02 = 1, A03 = 2, A04 = 3, A05 = 4, A06 = 5, A07 = 6, A08 = 7, A09 = 8, A10 = 9 }

    public enum ElastiqueStretchAttributes { Pro = 0, Efficient = 1, Soloist_Monophonic = 2, Soloist_Speech = 3 }

    /// <summary>
    /// No member has the value 0, so default(CompositeMode) matches no named mode.
    /// </summary>
    public enum CompositeMode { Invalid = -1, Add = 1, Subtract = 2, Cut = 3, Multiply = 4, SrcAlpha = 5, Screen = 6, Overlay = 7, HardLight = 8, Dodge = 9, Burn = 10, Darken = 11, Lighten = 12, Difference = 13, DifferenceSquared = 14, Custom = 15 }

    public enum AutomationControlAutomationState { Off = 0, Read = 1, Write = 2 }

    public enum AutomationReadWriteState { Off = 0, Read = 1, Write = 2 }

    public enum AutomationWritingMode { Off = 0, Touch = 1, Latch = 2 }

    /// <summary>
    /// Envelope kinds. Sub-bus sends start at 3 (one type a bus), FX-bus sends at 64.
    /// </summary>
    public enum EnvelopeType
    {
        Unknown = -1,
        Volume = 0,
        Pan = 1,
        Mute = 2,
        /// <summary>
        /// Envelope.IsSubBusType treats every value from here up to 63 as a sub-bus type, so
        /// unnamed values such as 4 count as well.
        /// </summary>
        BusA = 3,
        /// <summary>
        /// Envelope.IsFXBusType covers this value up to 127; values from 128 on fall in neither
        /// send range.
        /// </summary>
        FXBus1 = 64,
        Composite = 128,
        FadeToColor = 129,
        MotionBlurLength = 130,
        VideoSupersampling = 131,
        TransitionProgress = 132,
    }

    public enum CommandCategory { None = 0, File = 1, Edit = 2, View = 3, Insert = 4, Tools = 5, Options = 6, Help = 7, Tool = 8, AdvancedTools = 9, EditController = 10, Toolbar = 11, Window = 12, Other = 13 }

    public enum TPreferenceBOOLType
    {
        /// <summary>
        /// The members before LogWheelShowThresholdLines take the implicit values 0 to 10.
        /// </summary>
        AccelerationGPUPreview,
        AutoRippleEnabled,
        bConnectMediaPoolWithExplorer,
        bDoubleClickOpen2Trimmer,
        DialogControlsDisplayShowOnStartup,
        DisableFilesystemwatcher,
        EditingRippleActiveTrack,
        ExplorerFileSystemWatcherEnabled,
        Features__EnableStoryblocks,
        kPrefBOOL_ExplorerFileDblClickOpensTrim,
        kPrefBOOL_ExplorerShowUsedItems,
        /// <summary>
        /// Explicitly set to 411, so PreloadMediaInfoAtStartup that follows is 412.
        /// </summary>
        LogWheelShowThresholdLines = 411,
        PreloadMediaInfoAtStartup,
    }

    public enum TPreferenceIntType
    {
        /// <summary>
        /// Implicit values run from 0 in declaration order.
        /// </summary>
        ColorWheelLeftAltKeyModifier,
        DisplayColorWheelNonShiftCoarseAdjustment,
        DisplayColorWheelShiftCoarseAdjustment,
        DisplayPrinterLightsNonShiftCoarseAdjustment,
        DisplayPrinterLightsShiftCoarseAdjustment,
        Features__UnifiedExplorerAdvancedLogg,
        MouseWheelDampFactor,
        UIUpdateFrequency,
        WelcomeDialogNewProjectFrameRateIndex,
        WelcomeDialogNewProjectFrameRateTypeIndex,
        WelcomeDialogNewProjectResolutionIndex,
        WelcomeDialogNewProjectUseCaseIndex,
    }

    public enum TPreferenceStringType
    {
        /// <summary>
        /// Implicit values run from 0 in declaration order.
        /// </summary>
        DataFolder,
        FileIOManager__VegasContentDir,
        LastOpenedProject,
        MAGIXHUBDOWNLOADPATH,
        prefStr_MediaHubProductKey,
        RecognitionServiceHubUrl,
        RecognitionServiceProductKey,
        ts138_HubTransferDir,
    }
}

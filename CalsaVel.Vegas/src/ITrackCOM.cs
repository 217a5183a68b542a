/*
 * Declares the managed view of a native COM interface that reads and changes a track's properties,
 * events, compositing, track-motion keyframes and track groups. Every method takes a uint track or
 * group ID as its first parameter, so one interface pointer serves every track. Because the
 * interface derives from IUnknown with no IDispatch, calls go through the vtable by position. The
 * order of declarations must therefore match the native interface exactly. Methods without
 * PreserveSig have their failing HRESULTs turned into exceptions by the runtime, while PreserveSig
 * methods hand the raw HRESULT to the caller.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace CalsaVel.Vegas
{
    /// <summary>
    /// ComImport with this Guid makes a cast from a runtime-callable wrapper call QueryInterface
    /// with this IID. Inserting, removing or reordering any member shifts every later vtable slot,
    /// so each following call would reach the wrong native function.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("9C649133-DB04-4455-AF56-9CBE828B0918")]
    public interface ITrackCOM
    {
        /// <summary>
        /// Returns void because the runtime checks the native HRESULT and throws on failure, so
        /// callers catch exceptions instead of testing codes.
        /// </summary>
        void GetMediaType([In] uint trackID, out MediaType mediaType);

        /// <summary>
        /// With default COM interop marshalling, the out string arrives as a BSTR that the
        /// marshaller copies into a managed string and then frees.
        /// </summary>
        void GetName([In] uint trackID, out string name);

        void SetName([In] uint trackID, [In] string name);

        /// <summary>
        /// MarshalAs(UnmanagedType.Bool) marshals the flag as a 4-byte Win32 BOOL, where any
        /// nonzero value reads as true; a 1-byte bool here would misread the native value.
        /// </summary>
        void GetSelected([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetSelected([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetInvertPhase([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetInvertPhase([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetSolo([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetSolo([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetArmRecord([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetArmRecord([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetMute([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetMute([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        /// <summary>
        /// Float getters and setters in this group pass single-precision values by value, with no
        /// conversion in the marshaller.
        /// </summary>
        void GetAudioVolumeTrim([In] uint trackID, out float value);

        void SetAudioVolumeTrim([In] uint trackID, [In] float value);

        void GetAudioPanX([In] uint trackID, out float value);

        void SetAudioPanX([In] uint trackID, [In] float value);

        /// <summary>
        /// Reads the automation state of the X pan control as an enum; the enum's underlying size
        /// must match the native value for the out parameter to be read correctly.
        /// </summary>
        void GetPanXAutomationState([In] uint trackID, out AutomationControlAutomationState value);

        /// <summary>
        /// A setter with no matching getter; only the write direction of the touch flag is exposed.
        /// </summary>
        void SetPanXTouch([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void SetAutomationWritingMode([In] uint trackID, [In] AutomationWritingMode value);

        void SetAutomationState([In] uint trackID, [In] AutomationReadWriteState value);

        void GetAudioPanXTrim([In] uint trackID, out float value);

        void SetAudioPanXTrim([In] uint trackID, [In] float value);

        void GetAudioPanYTrim([In] uint trackID, out float value);

        void SetAudioPanYTrim([In] uint trackID, [In] float value);

        void GetAudioPanCenterTrim([In] uint trackID, out float value);

        void SetAudioPanCenterTrim([In] uint trackID, [In] float value);

        void GetBypassMotionBlur([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetBypassMotionBlur([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetVideoCompositeLevel([In] uint trackID, out float value);

        void SetVideoCompositeLevel([In] uint trackID, [In] float value);

        /// <summary>
        /// Length and the event start, length and ID values below are 64-bit, unlike the 32-bit
        /// counts and indexes.
        /// </summary>
        void GetLength([In] uint trackID, out long length);

        void GetEventCount([In] uint trackID, out int count);

        /// <summary>
        /// Maps a position in the track's event list to a stable 64-bit event ID; callers usually
        /// loop index from zero up to the result of GetEventCount.
        /// </summary>
        void GetEventID([In] uint trackID, [In] int index, out long eventID);

        /// <summary>
        /// Returns both the new event's ID and the index it took in the event list, so the caller
        /// does not need a second lookup.
        /// </summary>
        void AddEvent([In] uint trackID, [In] long start, [In] long length, out long eventID, out int index);

        void RemoveEvent([In] uint trackID, [In] long eventID);

        /// <summary>
        /// Has the same signature as RemoveEvent and takes an event ID, not an index.
        /// </summary>
        void RemoveEventEx([In] uint trackID, [In] long eventID);

        void AddAdjustmentEvent([In] uint trackID, [In] long start, [In] long length, out long eventID, out int index);

        void GetIndex([In] uint trackID, out int index);

        void GetDisplayIndex([In] uint trackID, out int index);

        /// <summary>
        /// Colors travel as the SFDIBPIXEL struct passed by value, so its managed layout must match
        /// the native pixel layout byte for byte.
        /// </summary>
        void GetTrackColor([In] uint trackID, out SFDIBPIXEL value);

        void GetTrackFadeTopColor([In] uint trackID, out SFDIBPIXEL value);

        void SetTrackFadeTopColor([In] uint trackID, [In] SFDIBPIXEL value);

        void GetTrackFadeBottomColor([In] uint trackID, out SFDIBPIXEL value);

        void SetTrackFadeBottomColor([In] uint trackID, [In] SFDIBPIXEL value);

        /// <summary>
        /// The bus track ID is a signed int here even though track IDs elsewhere are uint.
        /// </summary>
        void GetBusTrack([In] uint trackID, out int busTrackID);

        void SetBusTrack([In] uint trackID, [In] int busTrackID);

        void IsAdjustmentTrack([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool isAdjTrack);

        /// <summary>
        /// parentMode selects whether the track's own compositing mode or its parent's mode is
        /// read.
        /// </summary>
        void GetCompositeMode([In] uint trackID, [In, MarshalAs(UnmanagedType.Bool)] bool parentMode, out CompositeMode mode);

        /// <summary>
        /// PreserveSig returns the HRESULT instead of throwing, so a refused or warned mode switch
        /// reaches the caller as a status code it must check.
        /// </summary>
        [PreserveSig]
        int SetCompositeMode([In] uint trackID, [In] CompositeMode mode, [In, MarshalAs(UnmanagedType.Bool)] bool warnAboutCompositeModeSwitch, [In, MarshalAs(UnmanagedType.Bool)] bool parentMode);

        void GetCompositeNestingLevel([In] uint trackID, out int nestingLevel);

        /// <summary>
        /// The nesting level that results from the call comes back in newLevel, separate from the
        /// requested nestingLevel.
        /// </summary>
        void SetCompositeNestingLevel([In] uint trackID, [In] int nestingLevel, out int newLevel);

        void IsCompositingChild([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool isChild);

        void IsCompositingParent([In] uint trackID, [MarshalAs(UnmanagedType.Bool)] out bool isParent);

        /// <summary>
        /// Each effect and envelope getter hands back a COM interface pointer wrapped in a
        /// runtime-callable wrapper that the caller owns.
        /// </summary>
        void GetEffectCOM([In] uint trackID, out IEffectCOM context);

        void GetCompositeModeEffectCOM([In] uint trackID, out IEffectCOM context);

        void GetParentCompositeModeEffectCOM([In] uint trackID, out IEffectCOM context);

        void GetEnvelopeCOM([In] uint trackID, out IEnvelopeCOM context);

        /// <summary>
        /// The caller supplies the IStream, and dataID selects the metadata entry. Failure codes
        /// come back as the return value rather than as exceptions.
        /// </summary>
        [PreserveSig]
        int GetGenericMetadata([In] uint trackID, [In] Guid dataID, [In] System.Runtime.InteropServices.ComTypes.IStream dataStream);

        /// <summary>
        /// cbData is a pointer-sized unsigned byte count for the data in dataStream, so its width
        /// follows the process bitness.
        /// </summary>
        void SetGenericMetadata([In] uint trackID, [In] Guid dataID, [In] nuint cbData, [In] System.Runtime.InteropServices.ComTypes.IStream dataStream);

        /// <summary>
        /// Every track-motion method takes a TrackMotionType after the track ID, which selects one
        /// motion channel on the same track.
        /// </summary>
        void TrackMotionInitialize([In] uint trackID, [In] TrackMotionType type);

        void TrackMotionHasData([In] uint trackID, [In] TrackMotionType type, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void GetTrackMotionEnabled([In] uint trackID, [In] TrackMotionType type, [MarshalAs(UnmanagedType.Bool)] out bool value);

        /// <summary>
        /// PreserveSig: enabling or disabling track motion reports failure through the returned
        /// HRESULT, not through an exception.
        /// </summary>
        [PreserveSig]
        int SetTrackMotionEnabled([In] uint trackID, [In] TrackMotionType type, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetTrackMotionKeyframeCount([In] uint trackID, [In] TrackMotionType type, out int count);

        /// <summary>
        /// Converts a keyframe's index, from zero up to the keyframe count, into a session ID; the
        /// per-keyframe getters and setters below address keyframes by that ID, not by index.
        /// </summary>
        void GetTrackMotionKeyframeSessionID([In] uint trackID, [In] TrackMotionType type, [In] int ixKeyframe, out uint sessionID);

        /// <summary>
        /// Adds a keyframe at the given 64-bit position and returns its session ID for use with the
        /// per-keyframe accessors.
        /// </summary>
        void AddTrackMotionKeyframe([In] uint trackID, [In] TrackMotionType type, [In] long position, out uint sessionID);

        /// <summary>
        /// Removal takes the session ID and returns the HRESULT directly, so the caller checks the
        /// code.
        /// </summary>
        [PreserveSig]
        int RemoveTrackMotionKeyframe([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID);

        /// <summary>
        /// The reverse of GetTrackMotionKeyframeSessionID: maps a session ID back to its current
        /// index. The status comes back as the return value, and the index comes back through the
        /// out parameter.
        /// </summary>
        [PreserveSig]
        int GetTrackMotionKeyframeIndex([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out int value);

        void GetTrackMotionKeyframeNanos([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out long value);

        void SetTrackMotionKeyframeNanos([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] long value);

        void GetTrackMotionKeyframeSmoothness([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double value);

        void SetTrackMotionKeyframeSmoothness([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double value);

        void GetTrackMotionKeyframeType([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out VideoKeyframeType value);

        void SetTrackMotionKeyframeType([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] VideoKeyframeType value);

        void GetTrackMotionKeyframeSelected([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetTrackMotionKeyframeSelected([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetTrackMotionPosX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        /// <summary>
        /// Each Set of position, scale, rotation, origin, orientation, blur, intensity and color
        /// returns the raw HRESULT, while the matching Get throws on failure.
        /// </summary>
        [PreserveSig]
        int SetTrackMotionPosX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionPosY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionPosY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionPosZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionPosZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionSclX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionSclX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionSclY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionSclY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionSclZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionSclZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionRotX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionRotX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionRotY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionRotY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionRotZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionRotZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionOrgX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionOrgX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionOrgY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionOrgY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionOrgZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionOrgZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionOriX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionOriX([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionOriY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionOriY([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionOriZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionOriZ([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionBlur([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionBlur([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        void GetTrackMotionIntensity([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out double val);

        [PreserveSig]
        int SetTrackMotionIntensity([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] double val);

        /// <summary>
        /// Keyframe color uses the same SFDIBPIXEL struct as the track colors above.
        /// </summary>
        void GetTrackMotionColor([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, out SFDIBPIXEL val);

        [PreserveSig]
        int SetTrackMotionColor([In] uint trackID, [In] TrackMotionType type, [In] uint sessionID, [In] SFDIBPIXEL val);

        /// <summary>
        /// The 3D camera values take no session ID, so they belong to the motion channel as a whole
        /// rather than to a single keyframe.
        /// </summary>
        void GetTrackMotion3DCameraLensSeparation([In] uint trackID, [In] TrackMotionType type, out double val);

        [PreserveSig]
        int SetTrackMotion3DCameraLensSeparation([In] uint trackID, [In] TrackMotionType type, [In] double val);

        void GetTrackMotion3DCameraDepthAdjust([In] uint trackID, [In] TrackMotionType type, out double val);

        [PreserveSig]
        int SetTrackMotion3DCameraDepthAdjust([In] uint trackID, [In] TrackMotionType type, [In] double val);

        /// <summary>
        /// Group methods take a group ID in place of a track ID in the first parameter.
        /// </summary>
        void GetTrackGroupCount([In] uint groupID, out int count);

        /// <summary>
        /// Returns the member track's ID together with its media type, here as a raw int rather
        /// than the MediaType enum used by GetMediaType.
        /// </summary>
        void GetTrackGroupItem([In] uint groupID, [In] int index, out uint trackID, out int mediaType);

        /// <summary>
        /// The group name is marshalled the same way as the track name, through GetName and
        /// SetName.
        /// </summary>
        void GetTrackGroupName([In] uint groupID, out string value);

        void SetTrackGroupName([In] uint groupID, [In] string value);

        void GetTrackGroupMute([In] uint groupID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetTrackGroupMute([In] uint groupID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void GetTrackGroupSolo([In] uint groupID, [MarshalAs(UnmanagedType.Bool)] out bool value);

        void SetTrackGroupSolo([In] uint groupID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        void CollapseTrackGroup([In] uint groupID);

        void ExpandTrackGroup([In] uint groupID);

        /// <summary>
        /// PreserveSig: inserting a track at ixWhereToInsert reports success or failure as the
        /// returned HRESULT.
        /// </summary>
        [PreserveSig]
        int InsertTrackIntoGroup([In] uint groupID, [In] uint trackID, [In] int ixWhereToInsert);
    }
}

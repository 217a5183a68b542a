/*
 * Declares the managed views of the host's COM delegates and the managed contracts the API
 * exchanges with the host. Each ComImport interface is bound to its native interface by its Guid
 * and called through IUnknown vtable slots in declaration order, so the member order is the binary
 * contract: adding, removing or reordering a member, property getters included, sends every later
 * call to the wrong native method. Objects are addressed by IDs that one delegate hands out and
 * others take, such as the uint track ID and long event ID pairs. The interfaces in the last
 * region have no ComImport or Guid and are ordinary managed contracts.
 */
namespace CalsaVel.Vegas
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed interface to the host application COM delegate. The host hands one instance to
    /// the Vegas constructor; Vegas.COM and Project.GetVegasCOM reach the same object.
    /// </summary>
    [ComImport]
    [Guid("3B0C7A51-6C2E-4B7D-9E0F-2A51C7D3E801")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVegasCOM
    {
        /// <summary>
        /// String parameters on these IUnknown interfaces marshal as BSTR by default; [Out] strings
        /// are copied into managed strings and the native BSTR is freed by the marshaller.
        /// </summary>
        void LogEvent([In] string message);
        /// <summary>
        /// Without PreserveSig, a failing HRESULT is turned into an exception by the runtime, so
        /// void methods like this one report failure by throwing, not through a return code.
        /// </summary>
        void CreateRendererEnumCOM([Out] out IRendererEnumCOM enumCOM);
        void CreateRendererLoadCOM([Out] out IRendererLoadCOM loadCOM);
        /// <summary>The open project, null when none is open.</summary>
        void GetProjectCOM([Out] out IProjectCOM projectCOM);
        void NewProject([Out] out IProjectCOM projectCOM);
        /// <summary>
        /// PreserveSig hands back the raw HRESULT without throwing: 0 is S_OK, and failure codes
        /// have the top bit set, so E_FAIL (0x80004005) arrives as -2147467259 and must be tested
        /// by the caller.
        /// </summary>
        [PreserveSig] int OpenProject([In] string path);
        [PreserveSig] int OpenFile([In] string path);
        /// <summary>
        /// UnmanagedType.Bool sends a 4-byte Win32 BOOL; without it, COM interop would marshal bool
        /// as a 2-byte VARIANT_BOOL and the host would read a different value.
        /// </summary>
        [PreserveSig] int ImportFile([In] string path, [In, MarshalAs(UnmanagedType.Bool)] bool addToTimeline, [In, MarshalAs(UnmanagedType.Bool)] bool asTake);

        // strings, preferences and paths
        void LRZ([In] string key, [In] int lcid, [Out] out string value);
        void GetAppCultureName([Out] out string cultureName);
        void GetApplicationDataPath([In] int specialFolder, [Out] out string path);
        void GetInstallationDirectory([Out] out string path);
        void GetAppNames([Out] out string shortName, [Out] out string longName);
        void GetVersionInfo([Out] out int major, [Out] out int minor, [Out] out int patch);
        /// <summary>
        /// Three independent BOOL outs, each written through its own pointer.
        /// </summary>
        void GetLicenseState([Out, MarshalAs(UnmanagedType.Bool)] out bool isTrial, [Out, MarshalAs(UnmanagedType.Bool)] out bool isDemo, [Out, MarshalAs(UnmanagedType.Bool)] out bool isSubscription);
        void GetIsResetPrefs([Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetIsResetPrefs([In, MarshalAs(UnmanagedType.Bool)] bool value);
        /// <summary>
        /// Preferences are split by value type, each Get/Set pair taking an id from its own enum,
        /// so an id of one kind cannot be passed to another kind's accessor.
        /// </summary>
        void GetPreferenceBool([In] TPreferenceBOOLType id, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetPreferenceBool([In] TPreferenceBOOLType id, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetPreferenceInt([In] TPreferenceIntType id, [Out] out int value);
        void SetPreferenceInt([In] TPreferenceIntType id, [In] int value);
        void GetPreferenceUInt([In] TPreferenceUnsignedIntType id, [Out] out uint value);
        void SetPreferenceUInt([In] TPreferenceUnsignedIntType id, [In] uint value);
        void GetPreferenceString([In] TPreferenceStringType id, [Out] out string value);
        void SetPreferenceString([In] TPreferenceStringType id, [In] string value);
        /// <summary>
        /// Reads one recent project path per call, chosen by index.
        /// </summary>
        void GetRecentProjectPath([In] int index, [Out] out string path);
        void GetTrackColor([In] int colorID, [Out] out uint argb);

        // window, UI and dock views
        void GetMainWindowHandle([Out] out IntPtr hwnd);
        void GetScaleFactor([Out] out double scale);
        void GetInterfaceType([Out] out InterfaceType type);
        void GetSplitterWidth([Out] out int width);
        void ShowError([In] string message, [In] string details);
        /// <summary>
        /// Returns its HRESULT without throwing; hwnd is a raw window handle.
        /// </summary>
        [PreserveSig] int ShowHelp([In] IntPtr hwnd, [In] uint helpID);
        void ShowContextHelp([In] int helpID);
        void CreatePlexiglass([In, MarshalAs(UnmanagedType.Bool)] bool showProgress);
        void DestroyPlexiglass();
        /// <summary>Shows a dockable control (a DockableControl) in a window of the host.</summary>
        void ShowDockView([In, MarshalAs(UnmanagedType.IUnknown)] object dockView, [In, MarshalAs(UnmanagedType.Bool)] bool activate);
        /// <summary>
        /// Takes the object as its IUnknown; the runtime gives one managed object a single
        /// COM-callable wrapper, so passing the same object yields the same IUnknown as in
        /// ShowDockView.
        /// </summary>
        void CloseDockView([In, MarshalAs(UnmanagedType.IUnknown)] object dockView);
        void UpdateUI();
        void WaitForIdle();
        void PostFrameCommand([In] uint commandID);
        void SuppressUndoBlockCheck([In, MarshalAs(UnmanagedType.Bool)] bool suppress);
        /// <summary>
        /// PreserveSig makes the native return value the method's int result, unconverted.
        /// </summary>
        [PreserveSig] int GetLanguageID();
        /// <summary>
        /// The three handles come back as raw IntPtr values; the marshaller does nothing to manage
        /// what they refer to.
        /// </summary>
        void GetMainToolBarHIL([Out] out IntPtr standard, [Out] out IntPtr hot, [Out] out IntPtr disabled);
        void GetSlideshowToolBarHIL([Out] out IntPtr standard, [Out] out IntPtr hot, [Out] out IntPtr disabled, [Out] out IntPtr imageX, [Out] out IntPtr imageY);
        void GetLastAddPicturesDirectory([Out] out string path);
        void SetLastAddPicturesDirectory([In] string path);
        void GetReduceInterlaceSlideshowEvents([Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void GetSpecialPrefsPath([In] SpecialPrefsPathID id, [Out] out string path);
        void SetSpecialPrefsPath([In] SpecialPrefsPathID id, [In] string path);
        void SetSelectedEventFxId([In] int effectIndex);
        void TutorNotify([In] uint tutorID);
        void VATrack([In] string category, [In] string action, [In] string label, [In] string value);
        void CancelProgMan();
        void SignalNewListOfSyncFiles();
        /// <summary>
        /// The two thresholds are passed as doubles together with the BOOL that sets them active.
        /// </summary>
        void SetScopeThresholds([In, MarshalAs(UnmanagedType.Bool)] bool active, [In] double minThreshold, [In] double maxThreshold);

        // transport and selection (times in nanoseconds)
        void GetCursorPosition([Out] out long nanos);
        /// <summary>
        /// Times need a long: 3 seconds is 3,000,000,000 ns, already above int.MaxValue
        /// (2,147,483,647).
        /// </summary>
        void SetCursorPosition([In] long nanos);
        void GetPlayCursorPosition([Out] out long nanos);
        void GetIsPlaying([Out, MarshalAs(UnmanagedType.Bool)] out bool playing);
        void Play();
        void Pause();
        void Stop();
        void ViewCursor([In, MarshalAs(UnmanagedType.Bool)] bool center);
        /// <summary>
        /// The region comes as start and length, so its end is start + length: a start of
        /// 1,000,000,000 and length of 500,000,000 ends at 1,500,000,000 ns.
        /// </summary>
        void GetLoopRegion([Out] out long start, [Out] out long length, [Out, MarshalAs(UnmanagedType.Bool)] out bool loopMode);
        /// <summary>
        /// Same start-plus-length form as the loop region.
        /// </summary>
        void GetSelection([Out] out long start, [Out] out long length);
        void PreviewStart([In] string path);
        void PreviewStop();

        // plug-ins: the node tree of installed plug-ins; the root node is 0
        void GetPlugInChildCount([In] uint nodeID, [Out] out int count);
        /// <summary>
        /// Walk a node by calling GetPlugInChildCount, then this with index 0 to count - 1; each
        /// childID can be passed back in to go a level deeper.
        /// </summary>
        void GetPlugInChild([In] uint nodeID, [In] int index, [Out] out uint childID);
        /// <summary>
        /// Returns all of a node's descriptive fields in one call, including its class Guid and a
        /// flags word.
        /// </summary>
        void GetPlugInInfo([In] uint nodeID, [Out] out string name, [Out] out string uniqueID, [Out] out Guid classID, [Out] out string group, [Out] out PlugInType type, [Out] out uint flags);
        void GetPlugInPresetCount([In] uint nodeID, [Out] out int count);
        void GetPlugInPresetName([In] uint nodeID, [In] int index, [Out] out string name);
        /// <summary>
        /// Gives the tree node to start from for one plug-in type.
        /// </summary>
        void GetPlugInRoot([In] PlugInType type, [Out] out uint nodeID);

        // rendering and upload
        [PreserveSig] int Render([In] IRenderArgs args, [Out] out RenderStatus status);
        /// <summary>
        /// Takes the same IRenderArgs as Render but has no status out parameter; its HRESULT is
        /// returned, not thrown.
        /// </summary>
        [PreserveSig] int BeginRender([In] IRenderArgs args);
        /// <summary>
        /// bits is a raw pointer, so the marshaller neither copies nor checks the buffer; the
        /// caller owns that memory and keeps it valid for the call.
        /// </summary>
        [PreserveSig] int GetBestThumbForFile([In] string path, [In] IntPtr bits, [In] int width, [In] int height, [Out] out long frameNanos);
        /// <summary>
        /// The HRESULT comes back as an int; test it before relying on width and height.
        /// </summary>
        [PreserveSig] int GetVideoResolution([In] string path, [Out] out int width, [Out] out int height);
        void UploadToOFACommunity([In] uint communityID, [In] string file, [In] string title, [In] string description, [In] string tags, [In, MarshalAs(UnmanagedType.Bool)] bool isPrivate);
        void CancelUpload();
        /// <summary>
        /// owner is a raw window handle; the edited template's id comes back in newTemplateID.
        /// </summary>
        [PreserveSig] int ShowRenderTemplateEditDialog([In] IntPtr owner, [In] uint rendererID, [In] uint templateID, [Out] out uint newTemplateID);

        // file utilities: action is EditInVegas, OpenInAudioEditor, OpenInTrimmer or OpenProperties
        void FileAction([In] string action, [In] string path);
        /// <summary>
        /// Returns the whole extension list as a single string.
        /// </summary>
        void GetImageExtensions([Out] out string extensions);
        /// <summary>Every media type the host imports, comma-separated with dots.</summary>
        void GetFileExtensions([Out] out string extensions);
        /// <summary>Shows the host's open-project dialog; returns a System.Windows.Forms.DialogResult value.</summary>
        [PreserveSig] int ShowOpenFileDialog();

        // online hub account (sign-in service)
        void GetHubLoggedIn([Out, MarshalAs(UnmanagedType.Bool)] out bool loggedIn);
        /// <summary>Shows the host's sign-in dialog; S_OK when a user is signed in afterwards.</summary>
        [PreserveSig] int ShowHubLoginDialog();
    }

    /// <summary>
    /// Managed interface to the project COM delegate.
    /// </summary>
    [ComImport]
    [Guid("6E0B1F8A-91C4-4A8E-B5D2-0C3F7A9E4B12")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProjectCOM
    {
        /// <summary>
        /// Each Create…COM call returns a separate delegate for one kind of object; their methods
        /// take the uint and long IDs this project hands out.
        /// </summary>
        void CreateTrackCOM([Out] out ITrackCOM trackCOM);
        void CreateEventCOM([Out] out IEventCOM eventCOM);
        void CreateGroupCOM([Out] out IGroupCOM groupCOM);
        void CreateBusTrackCOM([Out] out IBusTrackCOM busTrackCOM);
        void CreateVideoMotionCOM([Out] out IVideoMotionCOM videoMotionCOM);
        void CreateMediaCOM([Out] out IMediaCOM mediaCOM);
        void CreateMediaBinCOM([Out] out IMediaBinCOM mediaBinCOM);
        /// <summary>
        /// Gives the delegate that BaseMarkerList.Initialize and BaseMediaMarkerList.Initialize
        /// take; every count and item those lists read goes through it.
        /// </summary>
        void GetMarkerCOM([In] MarkerType type, [Out] out IMarkerCOM markerCOM);
        /// <summary>Adds generated media (a generator plug-in with a preset) to the media pool.</summary>
        void CreateGeneratedMedia([In] string plugInUniqueID, [In] string presetName, [Out] out uint mediaID);

        // tracks
        void GetTrackCount([Out] out int count);
        /// <summary>
        /// mediaType arrives as a plain int, not as the MediaType enum that AddTrack takes.
        /// </summary>
        void GetTrackID([In] int index, [Out] out uint trackID, [Out] out int mediaType);
        /// <summary>
        /// Returns both the new track's ID and the index it was placed at.
        /// </summary>
        void AddTrack([In] MediaType type, [In] int index, [Out] out uint trackID, [Out] out int newIndex);
        /// <summary>
        /// index is ref, so the requested position goes in and the position used comes back in the
        /// same variable.
        /// </summary>
        void AddAdjustmentTrack([In, Out] ref int index, [Out] out uint trackID);
        void RemoveTrack([In] uint trackID);
        /// <summary>
        /// Gives the new track's ID and its media type as an int.
        /// </summary>
        void DuplicateTrack([In] uint trackID, [In] int index, [Out] out uint newTrackID, [Out] out int mediaType);
        void GetBusTrackCount([In] BusType type, [Out] out int count);
        /// <summary>
        /// busID is an int, the form IBusTrackCOM uses to address bus tracks.
        /// </summary>
        void GetBusTrackID([In] int index, [Out] out BusType type, [Out] out int busID);
        void GetTrackGroupsCount([Out] out int count);
        void GetTrackGroupID([In] int index, [Out] out uint groupID);
        void GetEventGroupCount([Out] out int count);
        void GetEventGroupID([In] int index, [Out] out uint groupID);

        // undo
        [PreserveSig] int IsInUndoBlock();
        /// <summary>
        /// The HRESULT is returned, not thrown, so a refused start shows up as a code to test.
        /// </summary>
        [PreserveSig] int StartUndoBlock([In] string label);
        /// <summary>
        /// Both flags are 4-byte BOOLs, passed in this order: cancel, then keep.
        /// </summary>
        void FinishUndoBlock([In, MarshalAs(UnmanagedType.Bool)] bool cancel, [In, MarshalAs(UnmanagedType.Bool)] bool keep);
        void Undo();
        void Redo();

        // time
        void StringToNano([In] string timestamp, [In] RulerFormat format, [In, MarshalAs(UnmanagedType.Bool)] bool isPosition, [Out] out long nanos);
        /// <summary>
        /// isPosition is passed with the ruler format, so the same nanos can be formatted as a
        /// position or as a length.
        /// </summary>
        void NanoToString([In] long nanos, [In] RulerFormat format, [In, MarshalAs(UnmanagedType.Bool)] bool isPosition, [Out] out string timestamp);
        /// <summary>
        /// Frame counts and nanoseconds are both longs.
        /// </summary>
        void FrameCountToNano([In] long frames, [Out] out long nanos);
        void NanoToFrameCount([In] long nanos, [Out] out long frames);
        /// <summary>
        /// nanos is ref: the value goes in and the snapped value comes back in the same variable,
        /// at the frame rate passed in fps.
        /// </summary>
        void SnapNanosToFrame([In, Out] ref long nanos, [In] double fps);
        void GetLength([Out] out long nanos);
        /// <summary>
        /// Takes the inserted span as start and length in nanoseconds.
        /// </summary>
        void InsertTime([In] long start, [In] long length);
        void GetRulerFormat([Out] out RulerFormat format);

        // file
        void GetFilePath([Out] out string path);
        void GetIsModified([Out, MarshalAs(UnmanagedType.Bool)] out bool modified);
        void GetIsUntitled([Out, MarshalAs(UnmanagedType.Bool)] out bool untitled);
        /// <summary>
        /// Returns the save's HRESULT without throwing.
        /// </summary>
        [PreserveSig] int SaveProject([In] string path);
        void GetDefaultRenderPath([Out] out string path);
        void GetSummary([Out] out string title, [Out] out string artist, [Out] out string comments);
        /// <summary>
        /// progress must be an IProjectProgressUpdateCOM, whose UpdatePercentComplete the host
        /// calls while reading; the read project comes back as a new delegate.
        /// </summary>
        void ReadProject([In] string path, [In] IProjectProgressUpdateCOM progress, [Out] out IProjectCOM projectCOM);
        /// <summary>
        /// Uses the same progress sink type as ReadProject and returns the copy as its own project
        /// delegate.
        /// </summary>
        void CloneProject([In] IProjectProgressUpdateCOM progress, [Out] out IProjectCOM projectCOM);
        /// <summary>Returns a System.Windows.Forms.DialogResult value.</summary>
        [PreserveSig] int ShowMultichannelMappingDialog([In] IntPtr owner);
        void Close();

        // video properties
        int ProjectVideoWidth { get; }
        /// <summary>
        /// Like ProjectVideoWidth, each get-only property takes one vtable slot for its getter, so
        /// these three keep their place between Close and GetVideoProperties.
        /// </summary>
        int ProjectVideoHeight { get; }
        double ProjectVideoPixelAspect { get; }
        /// <summary>
        /// Returns all five video settings in one call; SetVideoProperties takes them in the same
        /// order.
        /// </summary>
        void GetVideoProperties([Out] out int width, [Out] out int height, [Out] out double fps, [Out] out VideoFieldOrder fieldOrder, [Out] out double pixelAspect);
        void SetVideoProperties([In] int width, [In] int height, [In] double fps, [In] VideoFieldOrder fieldOrder, [In] double pixelAspect);
        /// <summary>
        /// The stereo swap flag is a 4-byte BOOL among enum outs.
        /// </summary>
        void GetVideoFormat([Out] out PixelFormat pixelFormat, [Out] out Stereo3DOutputMode stereo3DMode, [Out, MarshalAs(UnmanagedType.Bool)] out bool stereo3DSwap, [Out] out VideoOutputRotation rotation);

        // audio properties
        void GetMixerInfo([Out] out uint sampleRate, [Out] out uint bitDepth);
        /// <summary>
        /// Sample rate and bit depth are set together, in the order GetMixerInfo returns them.
        /// </summary>
        void SetMixerInfo([In] uint sampleRate, [In] uint bitDepth);
        void GetMasterBusMode([Out] out int mode);
        /// <summary>
        /// The mode is a plain int.
        /// </summary>
        void SetMasterBusMode([In] int mode);
        void GetAudioResampleQuality([Out] out uint quality);
        void SetAudioResampleQuality([In] uint quality);
        void GetLFELowpassEnable([Out, MarshalAs(UnmanagedType.Bool)] out bool enabled);
        void SetLFELowpassEnable([In, MarshalAs(UnmanagedType.Bool)] bool enabled);
        void GetLFELowpassCutoff([Out] out uint cutoff);
        void SetLFELowpassCutoff([In] uint cutoff);
        void GetLFELowpassQuality([Out] out uint quality);
        void SetLFELowpassQuality([In] uint quality);
        /// <summary>
        /// The folder is exchanged as a BSTR path.
        /// </summary>
        void GetRecordedFilesFolder([Out] out string path);
        void SetRecordedFilesFolder([In] string path);
        void GetAudioCDUPC([Out] out string upc);
        void SetAudioCDUPC([In] string upc);
        void GetAudioCDFirstTrack([Out] out uint index);
        void SetAudioCDFirstTrack([In] uint index);
    }

    /// <summary>
    /// Managed interface to the event COM delegate. Events are addressed by track ID and event ID.
    /// </summary>
    [ComImport]
    [Guid("A2D4C6E8-1B3D-4F5A-8C7E-9D0B2F4A6C31")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEventCOM
    {
        /// <summary>
        /// Every method here takes the (trackID, eventID) pair: uint for the track, long for the
        /// event.
        /// </summary>
        void GetIndex([In] uint trackID, [In] long eventID, [Out] out int index);
        void GetName([In] uint trackID, [In] long eventID, [Out] out string name);
        void SetName([In] uint trackID, [In] long eventID, [In] string name);
        void GetStart([In] uint trackID, [In] long eventID, [Out] out long nanos);
        /// <summary>
        /// Start and length are in nanoseconds.
        /// </summary>
        void SetStart([In] uint trackID, [In] long eventID, [In] long nanos);
        void GetLength([In] uint trackID, [In] long eventID, [Out] out long nanos);
        void SetLength([In] uint trackID, [In] long eventID, [In] long nanos);
        void GetSelected([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetSelected([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetMute([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetMute([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetGroupID([In] uint trackID, [In] long eventID, [Out] out uint groupID);
        /// <summary>
        /// Returns its HRESULT instead of throwing; test it before using newEventID.
        /// </summary>
        [PreserveSig] int Split([In] uint trackID, [In] long eventID, [In] long offset, [Out] out long newEventID);
        void RemoveWithRipple([In] uint trackID, [In] long eventID);
        /// <summary>
        /// kind is a plain int passed through to the host.
        /// </summary>
        void OpenEffectUI([In] uint trackID, [In] long eventID, [In] int kind);
        void GetReduceInterlace([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetReduceInterlace([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);

        // takes
        void GetTakeCount([In] uint trackID, [In] long eventID, [Out] out int count);
        /// <summary>
        /// A take is read by index and returns its media ID, stream index, name and offset in one
        /// call.
        /// </summary>
        void GetTake([In] uint trackID, [In] long eventID, [In] int index, [Out] out uint mediaID, [Out] out int streamIndex, [Out] out string name, [Out] out long offset);
        /// <summary>
        /// Returns the index the new take got; makeActive is a 4-byte BOOL.
        /// </summary>
        void AddTake([In] uint trackID, [In] long eventID, [In] uint mediaID, [In] int streamIndex, [In, MarshalAs(UnmanagedType.Bool)] bool makeActive, [Out] out int index);
        void RemoveTake([In] uint trackID, [In] long eventID, [In] int index);
        void GetActiveTake([In] uint trackID, [In] long eventID, [Out] out int index);
        void SetActiveTake([In] uint trackID, [In] long eventID, [In] int index);
        void SetTakeName([In] uint trackID, [In] long eventID, [In] int index, [In] string name);
        void SetTakeOffset([In] uint trackID, [In] long eventID, [In] int index, [In] long offset);

        /// <summary>
        /// The caller supplies the IStream; the HRESULT comes back as an int.
        /// </summary>
        [PreserveSig] int GetGenericMetadata([In] uint trackID, [In] long eventID, [In] Guid dataID, [In] System.Runtime.InteropServices.ComTypes.IStream dataStream);
        /// <summary>
        /// cbData is a pointer-sized unsigned count, 4 bytes in a 32-bit process and 8 in a 64-bit
        /// one; 1024 bytes go as new UIntPtr(1024).
        /// </summary>
        void SetGenericMetadata([In] uint trackID, [In] long eventID, [In] Guid dataID, [In] UIntPtr cbData, [In] System.Runtime.InteropServices.ComTypes.IStream dataStream);

        // effects and fades
        void GetAudioEffectCOM([In] uint trackID, [In] long eventID, [Out] out IEffectCOM context);
        /// <summary>
        /// Returns the event's video effect chain as its own IEffectCOM.
        /// </summary>
        void GetVideoEffectCOM([In] uint trackID, [In] long eventID, [Out] out IEffectCOM context);
        /// <summary>
        /// ownerType picks the end of the event whose fade effect is returned.
        /// </summary>
        void GetFadeEffectCOM([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [Out] out IEffectCOM context);
        void GetTransitionEnvelopeCOM([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [Out] out IEnvelopeCOM context);
        void GetEnvelopeCOM([In] uint trackID, [In] long eventID, [Out] out IEnvelopeCOM context);
        /// <summary>
        /// Fade lengths are nanoseconds, per owner type.
        /// </summary>
        void GetFadeLength([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [Out] out long nanos);
        void SetFadeLength([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [In] long nanos);
        /// <summary>
        /// reciprocal is passed as a plain int along with the owner type.
        /// </summary>
        void GetFadeCurve([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [In] int reciprocal, [Out] out int curve);
        void SetFadeCurve([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [In] int reciprocal, [In] int curve);
        /// <summary>
        /// Fade gain is a float, unlike the normalize gain, which is a double.
        /// </summary>
        void GetFadeGain([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [Out] out float gain);
        void SetFadeGain([In] uint trackID, [In] long eventID, [In] OwnerType ownerType, [In] float gain);

        // audio events
        void GetNormalize([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void GetNormalizeGain([In] uint trackID, [In] long eventID, [Out] out double gain);
        /// <summary>
        /// Sets the flags, the on/off state and the gain in one call.
        /// </summary>
        void SetNormalize([In] uint trackID, [In] long eventID, [In] NormalizeFlags flags, [In, MarshalAs(UnmanagedType.Bool)] bool normalize, [In] double gain);
        void GetInvertPhase([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetInvertPhase([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        /// <summary>
        /// The remapping is exchanged as a ChannelRemapping value.
        /// </summary>
        void GetChannelRemapping([In] uint trackID, [In] long eventID, [Out] out ChannelRemapping value);
        void SetChannelRemapping([In] uint trackID, [In] long eventID, [In] ChannelRemapping value);
        void GetTimeStretchPitchShift([In] uint trackID, [In] long eventID, [Out] out TimeStretchPitchShift value);
        void SetTimeStretchPitchShift([In] uint trackID, [In] long eventID, [In] TimeStretchPitchShift value);
        void GetPitchLock([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetPitchLock([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        /// <summary>
        /// Pitch is a double in semitone steps, as the name of the call gives it.
        /// </summary>
        void GetPitchSemis([In] uint trackID, [In] long eventID, [Out] out double value);
        void SetPitchSemis([In] uint trackID, [In] long eventID, [In] double value);
        void GetClassicStretchAttribute([In] uint trackID, [In] long eventID, [Out] out ClassicStretchAttributes value);
        void SetClassicStretchAttribute([In] uint trackID, [In] long eventID, [In] ClassicStretchAttributes value);
        /// <summary>
        /// The stretch attributes for each method have their own getter and setter.
        /// </summary>
        void GetElastiqueStretchAttribute([In] uint trackID, [In] long eventID, [Out] out ElastiqueStretchAttributes value);
        void SetElastiqueStretchAttribute([In] uint trackID, [In] long eventID, [In] ElastiqueStretchAttributes value);
        void GetFormantLock([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetFormantLock([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetFormantShift([In] uint trackID, [In] long eventID, [Out] out double value);
        void SetFormantShift([In] uint trackID, [In] long eventID, [In] double value);

        // adjustment events
        void GetUseAlternateAdjEventBehavior([In] uint trackID, [In] long eventID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetUseAlternateAdjEventBehavior([In] uint trackID, [In] long eventID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        /// <summary>
        /// Returns width, height and pixel aspect together; the setter takes them in the same
        /// order.
        /// </summary>
        void GetAdjEventDimensions([In] uint trackID, [In] long eventID, [Out] out int width, [Out] out int height, [Out] out double pixelAspect);
        void SetAdjEventDimensions([In] uint trackID, [In] long eventID, [In] int width, [In] int height, [In] double pixelAspect);
    }

    /// <summary>
    /// Managed interface to an effect chain COM delegate. Each effect in the chain has a
    /// session ID that stays valid while the effect exists.
    /// </summary>
    [ComImport]
    [Guid("C5E7A9B1-2D4F-4E6A-9B8C-1F3E5A7C9D42")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEffectCOM
    {
        /// <summary>
        /// Count of effects in the chain; valid indices run 0 to count - 1.
        /// </summary>
        void GetCount([Out] out int count);
        /// <summary>
        /// Converts a chain index to a session ID; the third effect is index 2. Keep the session
        /// ID, not the index, to refer to an effect later.
        /// </summary>
        void GetSessionID([In] int index, [Out] out uint sessionID);
        /// <summary>
        /// The reverse of GetSessionID: finds where a session ID now sits in the chain.
        /// </summary>
        void GetIndex([In] uint sessionID, [Out] out int index);
        /// <summary>index -1 appends; returns the new session ID and index.</summary>
        void Add([In] string plugInUniqueID, [In] int index, [Out] out uint sessionID, [Out] out int newIndex);
        /// <summary>
        /// Returns its HRESULT instead of throwing.
        /// </summary>
        [PreserveSig] int Remove([In] uint sessionID);
        void GetPlugInUniqueID([In] uint sessionID, [Out] out string uniqueID);
        void GetBypass([In] uint sessionID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetBypass([In] uint sessionID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetApplyBeforePanCrop([In] uint sessionID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetApplyBeforePanCrop([In] uint sessionID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void SetApplyAfterComposite([In] uint sessionID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetPresetName([In] uint sessionID, [Out] out string preset);
        void SetPresetName([In] uint sessionID, [In] string preset);
        /// <summary>
        /// Opens parameter-level access to one effect through IOFXPlugCOM.
        /// </summary>
        void GetOFXPlugCOM([In] uint sessionID, [Out] out IOFXPlugCOM ofxCOM);

        // keyframes
        void GetKeyframeCount([In] uint sessionID, [Out] out int count);
        /// <summary>
        /// Only this call takes a keyframe index; the others take the keyframe's position, which
        /// GetKeyframeIndex turns back into an index.
        /// </summary>
        void GetKeyframePosition([In] uint sessionID, [In] int index, [Out] out long position);
        void GetKeyframeIndex([In] uint sessionID, [In] long position, [Out] out int index);
        /// <summary>
        /// Returns the index of the keyframe added at position.
        /// </summary>
        void AddKeyframe([In] uint sessionID, [In] long position, [Out] out int index);
        /// <summary>
        /// Removes by position and returns the HRESULT unconverted.
        /// </summary>
        [PreserveSig] int RemoveKeyframe([In] uint sessionID, [In] long position);
        /// <summary>
        /// Moves the keyframe at position to newPosition and returns its index after the move.
        /// </summary>
        void SetKeyframePosition([In] uint sessionID, [In] long position, [In] long newPosition, [Out] out int index);
        void GetKeyframeType([In] uint sessionID, [In] long position, [Out] out VideoKeyframeType type);
        void SetKeyframeType([In] uint sessionID, [In] long position, [In] VideoKeyframeType type);
        /// <summary>
        /// Applies a named preset at one keyframe position.
        /// </summary>
        void SetPreset([In] uint sessionID, [In] long position, [In] string preset);
    }

    /// <summary>
    /// Managed interface to the parameters of an OFX plug-in instance.
    /// </summary>
    [ComImport]
    [Guid("D7F9B1C3-4E6A-4A8C-8D0E-3B5D7F9A1C53")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOFXPlugCOM
    {
        /// <summary>
        /// Number of parameters of this plug-in instance.
        /// </summary>
        void GetParameterCount([Out] out int count);
        /// <summary>
        /// Returns name, label and type together; the typed accessors below come in Get/Set pairs
        /// per value kind.
        /// </summary>
        void GetParameterInfo([In] int paramID, [Out] out string name, [Out] out string label, [Out] out OFXParameterType type);
        /// <summary>
        /// Looks up a parameter id by name.
        /// </summary>
        void FindParameter([In] string name, [Out] out int paramID);
        /// <summary>
        /// The SAFEARRAY of BSTRs is marshalled into a new string[], and the native array is freed
        /// by the marshaller.
        /// </summary>
        void GetChoices([In] int paramID, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] choices);
        /// <summary>
        /// Takes the id of the changed parameter.
        /// </summary>
        void ParameterChanged([In] int paramID);
        void GetKeyframeCount([In] int paramID, [Out] out int count);
        void GetBool([In] int paramID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetBool([In] int paramID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetChoice([In] int paramID, [Out] out int value);
        void SetChoice([In] int paramID, [In] int value);
        void GetInteger([In] int paramID, [Out] out int value);
        void SetInteger([In] int paramID, [In] int value);
        /// <summary>
        /// dimension selects which component of the double value is read or written.
        /// </summary>
        void GetDouble([In] int paramID, [In] int dimension, [Out] out double value);
        void SetDouble([In] int paramID, [In] int dimension, [In] double value);
        void GetString([In] int paramID, [Out] out string value);
        void SetString([In] int paramID, [In] string value);

        /// <summary>
        /// Each …Kf accessor mirrors the plain one with an added keyframeID, so it reads or writes
        /// the value at one keyframe.
        /// </summary>
        void GetBoolKf([In] int paramID, [In] int keyframeID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetBoolKf([In] int paramID, [In] int keyframeID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetChoiceKf([In] int paramID, [In] int keyframeID, [Out] out int value);
        void SetChoiceKf([In] int paramID, [In] int keyframeID, [In] int value);
        void GetIntegerKf([In] int paramID, [In] int keyframeID, [Out] out int value);
        void SetIntegerKf([In] int paramID, [In] int keyframeID, [In] int value);
        void GetDoubleKf([In] int paramID, [In] int keyframeID, [Out] out double value);
        void SetDoubleKf([In] int paramID, [In] int keyframeID, [In] double value);
        void GetStringKf([In] int paramID, [In] int keyframeID, [Out] out string value);
        void SetStringKf([In] int paramID, [In] int keyframeID, [In] string value);
        /// <summary>
        /// Custom values are exchanged as strings.
        /// </summary>
        void GetCustomKf([In] int paramID, [In] int keyframeID, [Out] out string value);
        void SetCustomKf([In] int paramID, [In] int keyframeID, [In] string value);
        /// <summary>
        /// A point is chosen by type and index and carries a long time and a double value.
        /// </summary>
        void GetControlPoint([In] int paramID, [In] int keyframeID, [In] OFXControlPointType type, [In] int index, [Out] out long time, [Out] out double value);
        void SetControlPoint([In] int paramID, [In] int keyframeID, [In] OFXControlPointType type, [In] int index, [In] long time, [In] double value);
    }

    /// <summary>
    /// Managed interface to an envelope set COM delegate. Envelopes are addressed by their
    /// EnvelopeType (as int), points by point ID.
    /// </summary>
    [ComImport]
    [Guid("E9B1D3F5-6A8C-4C0E-9F2A-5D7B9F1C3E64")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnvelopeCOM
    {
        /// <summary>
        /// Count of envelopes in the set; indices run 0 to count - 1.
        /// </summary>
        void GetCount([Out] out int count);
        /// <summary>
        /// Turns an index into the envelope type that all other calls here take.
        /// </summary>
        void GetEnvelopeID([In] int index, [Out] out int envelopeType);
        void GetIndex([In] int envelopeType, [Out] out int index);
        /// <summary>
        /// Returns the index the new envelope got.
        /// </summary>
        void AddEnvelope([In] int envelopeType, [Out] out int index);
        /// <summary>
        /// Returns its HRESULT instead of throwing.
        /// </summary>
        [PreserveSig] int RemoveEnvelope([In] int envelopeType);
        void GetPointCount([In] int envelopeType, [Out] out int count);
        /// <summary>
        /// x is a long, y a double and curve a plain int; the new point's index comes back.
        /// </summary>
        void AddPoint([In] int envelopeType, [In] long x, [In] double y, [In] int curve, [Out] out int index);
        void RemovePoint([In] int envelopeType, [In] int pointID);
        /// <summary>
        /// Gives the pointID found at position x.
        /// </summary>
        void ContainsPoint([In] int envelopeType, [In] long x, [Out] out int pointID);
        void GetPointX([In] int envelopeType, [In] int pointID, [Out] out long x);
        /// <summary>
        /// pointID is ref: the point's id goes in, and the id it has after the move comes back, so
        /// use the returned value afterwards.
        /// </summary>
        void SetPointX([In] int envelopeType, [In, Out] ref int pointID, [In] long x);
        void GetPointY([In] int envelopeType, [In] int pointID, [Out] out double y);
        /// <summary>
        /// Sets y on the point named by pointID.
        /// </summary>
        void SetPointY([In] int envelopeType, [In] int pointID, [In] double y);
        void GetPointCurve([In] int envelopeType, [In] int pointID, [Out] out int curve);
        void SetPointCurve([In] int envelopeType, [In] int pointID, [In] int curve);
    }

    /// <summary>
    /// Managed interface to the track event group COM delegate.
    /// </summary>
    [ComImport]
    [Guid("F1C3E5A7-8B0D-4E2A-A1B3-6F9D1B3E5A75")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGroupCOM
    {
        /// <summary>
        /// Returns the new group's ID and its index.
        /// </summary>
        void Add([Out] out uint groupID, [Out] out int index);
        void Remove([In] uint groupID);
        void GetEventCount([In] uint groupID, [Out] out int count);
        /// <summary>
        /// Gives each member as a (uint, long) track/event pair, the form IEventCOM takes, plus an
        /// int media type.
        /// </summary>
        void GetEventID([In] uint groupID, [In] int index, [Out] out uint trackID, [Out] out long eventID, [Out] out int mediaType);
        /// <summary>
        /// Adds one track event to the group and returns its index there.
        /// </summary>
        void AddTrackEvent([In] uint groupID, [In] uint trackID, [In] long eventID, [Out] out int index);
        void RemoveTrackEvent([In] uint groupID, [In] uint trackID, [In] long eventID);
    }

    /// <summary>
    /// Managed interface to the bus track COM delegate. Bus tracks are addressed by bus ID.
    /// </summary>
    [ComImport]
    [Guid("A3E5B7C9-0D2F-4A4C-B3D5-7A1F3D5B7C86")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBusTrackCOM
    {
        /// <summary>
        /// Creates a bus of the given type with the effect class Guid and returns its busID and
        /// index.
        /// </summary>
        void Add([In] BusType type, [In] Guid fxClassID, [Out] out int busID, [Out] out int index);
        /// <summary>
        /// Returns its HRESULT instead of throwing.
        /// </summary>
        [PreserveSig] int Remove([In] int busID);
        void GetIndex([In] int busID, [Out] out int index);
        void GetName([In] int busID, [Out] out string name);
        void GetDescription([In] int busID, [Out] out string description);
        void SetDescription([In] int busID, [In] string description);
        /// <summary>
        /// mix is a plain int that picks which render setting is read.
        /// </summary>
        void GetRenderEnabled([In] int busID, [In] int mix, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetRenderEnabled([In] int busID, [In] int mix, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        void GetRenderOrder([In] int busID, [In] int mix, [Out] out int value);
        /// <summary>
        /// Returns the bus's effect chain as an IEffectCOM.
        /// </summary>
        void GetEffectCOM([In] int busID, [Out] out IEffectCOM context);
        void GetEnvelopeCOM([In] int busID, [Out] out IEnvelopeCOM context);
        void GetBypass([In] int busID, [Out, MarshalAs(UnmanagedType.Bool)] out bool value);
        void SetBypass([In] int busID, [In, MarshalAs(UnmanagedType.Bool)] bool value);
        /// <summary>
        /// The colour struct is passed by value with no MarshalAs, so its declared layout decides
        /// what the host receives.
        /// </summary>
        void GetBusTrackFadeTopColor([In] int busID, [Out] out SFDIBPIXEL value);
        void SetBusTrackFadeTopColor([In] int busID, [In] SFDIBPIXEL value);
        void GetBusTrackFadeBottomColor([In] int busID, [Out] out SFDIBPIXEL value);
        void SetBusTrackFadeBottomColor([In] int busID, [In] SFDIBPIXEL value);
    }

    /// <summary>
    /// Managed interface to the video event pan/crop (video motion) COM delegate.
    /// </summary>
    [ComImport]
    [Guid("B5A7C9D1-2E4A-4B6C-C5E7-9B3A5C7D9E97")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoMotionCOM
    {
        /// <summary>
        /// Every call takes the track/event pair and a listType; keyframes are addressed by
        /// keyframeID within that list.
        /// </summary>
        void GetKeyframeCount([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [Out] out int count);
        /// <summary>
        /// Returns the keyframeID of the keyframe added at position.
        /// </summary>
        void AddKeyframe([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] long position, [Out] out int keyframeID);
        /// <summary>
        /// Returns its HRESULT instead of throwing.
        /// </summary>
        [PreserveSig] int RemoveKeyframe([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID);
        void GetKeyframePosition([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [Out] out long nanos);
        /// <summary>
        /// Returns newKeyframeID; use it after the move instead of the old id.
        /// </summary>
        void SetKeyframePosition([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] long nanos, [Out] out int newKeyframeID);
        void GetKeyframeType([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [Out] out VideoKeyframeType type);
        void SetKeyframeType([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] VideoKeyframeType type);
        /// <summary>
        /// Tension is a float, while angle is a double.
        /// </summary>
        void GetKeyframeTension([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [Out] out float tension);
        void SetKeyframeTension([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] float tension);
        void GetKeyframeAngle([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [Out] out double angle);
        void SetKeyframeAngle([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] double angle);
        /// <summary>
        /// vertexID picks one vertex; x and y come back as floats.
        /// </summary>
        void GetKeyframeVertex([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] int vertexID, [Out] out float x, [Out] out float y);
        /// <summary>
        /// Returns its HRESULT instead of throwing.
        /// </summary>
        [PreserveSig] int SetKeyframeVertex([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] int vertexID, [In] float x, [In] float y);
        /// <summary>
        /// Eight floats, the four corners in declared order: top-left, top-right, bottom-right,
        /// bottom-left, each as x then y.
        /// </summary>
        void GetKeyframeBounds([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID,
            [Out] out float topLeftX, [Out] out float topLeftY, [Out] out float topRightX, [Out] out float topRightY,
            [Out] out float bottomRightX, [Out] out float bottomRightY, [Out] out float bottomLeftX, [Out] out float bottomLeftY);
        /// <summary>
        /// Takes the corners in the same order as GetKeyframeBounds and returns the HRESULT.
        /// </summary>
        [PreserveSig] int SetKeyframeBounds([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID,
            [In] float topLeftX, [In] float topLeftY, [In] float topRightX, [In] float topRightY,
            [In] float bottomRightX, [In] float bottomRightY, [In] float bottomLeftX, [In] float bottomLeftY);
        /// <summary>
        /// dx and dy are floats; the HRESULT is returned, not thrown.
        /// </summary>
        [PreserveSig] int TranslateKeyframe([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] float dx, [In] float dy);
        /// <summary>
        /// Scales by sx and sy; the HRESULT is returned, not thrown.
        /// </summary>
        [PreserveSig] int ScaleKeyframe([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] float sx, [In] float sy);
        /// <summary>
        /// The rotation delta is a double; the HRESULT is returned, not thrown.
        /// </summary>
        [PreserveSig] int RotateKeyframe([In] uint trackID, [In] long eventID, [In] VMKeyframeType listType, [In] int keyframeID, [In] double delta);
    }

    /// <summary>
    /// Managed interface to a render template COM delegate.
    /// </summary>
    [ComImport]
    [Guid("C7B9D1E3-4F6B-4C8D-D7F9-1C5B7D9E1FA8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRenderTemplateCOM
    {
        /// <summary>
        /// Returns the ids, Guid, name and description in one call.
        /// </summary>
        void GetInfo([Out] out uint rendererID, [Out] out uint templateID, [Out] out Guid templateGuid, [Out] out string name, [Out] out string description);
        /// <summary>
        /// A rate in bits per second as a long; 8 Mbit/s reads as 8,000,000.
        /// </summary>
        void GetVideoDataRate([Out] out long bitsPerSecond);
        void GetAudioChannelCount([Out] out int count);
    }

    /// <summary>
    /// Managed interface to the renderer enumeration COM delegate.
    /// </summary>
    [ComImport]
    [Guid("D9C1E3F5-6A8C-4D0E-E9A1-3D7C9E1F3AB9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRendererEnumCOM
    {
        /// <summary>Returns 0 while index names a renderer, nonzero past the end.</summary>
        [PreserveSig] int GetNextInfo([In] int index, [Out] out uint rendererID, [Out] out Guid classID, [Out] out string name, [Out] out string path, [Out] out uint flags);
        void Detach();
    }

    /// <summary>
    /// Managed interface to the renderer loading COM delegate; also reaches each renderer's
    /// templates.
    /// </summary>
    [ComImport]
    [Guid("E1D3F5A7-8B0D-4E2A-F1B3-5E9D1F3A5BCA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRendererLoadCOM
    {
        /// <summary>
        /// Returns its HRESULT instead of throwing.
        /// </summary>
        [PreserveSig] int LoadRenderer([In] Guid classID);
        void GetTemplateCount([In] uint rendererID, [Out] out int count);
        /// <summary>
        /// Read templates by index 0 to GetTemplateCount - 1; each comes back as its own
        /// IRenderTemplateCOM.
        /// </summary>
        void GetTemplateCOM([In] uint rendererID, [In] int index, [Out] out IRenderTemplateCOM templateCOM);
        /// <summary>
        /// Returns one renderer's extensions as a single string.
        /// </summary>
        void GetFileExtensions([In] uint rendererID, [Out] out string extensions);
        /// <summary>Index of the template that best matches the wanted format, -1 if none.</summary>
        void GetOptimizedTemplate([In] uint rendererID, [In] uint formatFlags, [In] double fps, [Out] out int index);
    }

    /// <summary>
    /// Managed interface to the progress sink the host calls while reading a project.
    /// </summary>
    [ComImport]
    [Guid("F3E5A7B9-0D2F-4F4C-A3D5-7F1E3A5B7CDB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProjectProgressUpdateCOM
    {
        /// <summary>
        /// The host calls this with the percent done; it is the only member.
        /// </summary>
        void UpdatePercentComplete([In] int percentComplete);
    }

    /// <summary>Progress receiver handed to NestedProject.ReadProject and Project.CloneProject.</summary>
    public interface IProgressCallback
    {
        /// <summary>
        /// Same signature as the COM progress sink's method, but as a plain managed interface with
        /// no Guid it has no COM binding.
        /// </summary>
        void UpdatePercentComplete(int percentComplete);
    }

    #region eventargs
    /// <summary>
    /// Each event-args interface here is read through get-only properties, one vtable slot per
    /// getter in declared order.
    /// </summary>
    [ComImport]
    [Guid("A5F7B9C1-2E4A-4A6C-B5E7-9A3F5B7C9DEC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumEventArgs
    {
        int value { get; }
    }

    /// <summary>
    /// Four BSTR getters.
    /// </summary>
    [ComImport]
    [Guid("B7A9C1D3-4F6B-4B8C-C7F9-1B5A7C9D1EFD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IJumpListEventArgs
    {
        string CommandLineKeyString { get; }
        string MainString { get; }
        string DescString { get; }
        string CategoryString { get; }
    }

    [ComImport]
    [Guid("C9B1D3E5-6A8C-4C0D-D9A1-3C7B9D1E3F0E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRenderModeEventArgs
    {
        /// <summary>
        /// The getter's return is marked as a 4-byte BOOL; without it, COM interop would read a
        /// 2-byte VARIANT_BOOL.
        /// </summary>
        bool fCloseOnComplete { [return: MarshalAs(UnmanagedType.Bool)] get; }
    }

    [ComImport]
    [Guid("D1C3E5F7-8B0D-4D2E-E1B3-5D9C1E3F5A1F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISaveProjectEventArgs
    {
        /// <summary>
        /// The change type is a plain int.
        /// </summary>
        int ProjectChangeType { get; }
    }

    /// <summary>Status, percent and error text of a render or upload event.</summary>
    [ComImport]
    [Guid("E3D5F7A9-0D2F-4E4A-F3D5-7E1D3F5A7B20")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRenderStatusEventArgs
    {
        /// <summary>
        /// Status, percent and error text are separate getters, each its own vtable slot.
        /// </summary>
        RenderStatus Status { get; }
        int PercentComplete { get; }
        string ErrorMessage { get; }
    }
    #endregion

    #region managed argument contracts
    /// <summary>Render settings handed to the host by Vegas.Render.</summary>
    public interface IRenderArgs
    {
        /// <summary>
        /// OutputFile can be set; OutputFileName is read-only.
        /// </summary>
        string OutputFile { get; set; }
        string OutputFileName { get; }
        /// <summary>
        /// The template can be set; RendererID and TemplateID are read-only.
        /// </summary>
        RenderTemplate RenderTemplate { get; set; }
        uint RendererID { get; }
        uint TemplateID { get; }
        Timecode Start { get; set; }
        long StartNanos { get; set; }
        Timecode Length { get; set; }
        long LengthNanos { get; set; }
        bool UseSelection { get; set; }
        bool IncludeMarkers { get; set; }
        bool StretchToFill { get; set; }
        bool SaveAsMonoStreams { get; set; }
        bool SaveAsMono { get; set; }
        bool UseChannelMapping { get; set; }
        bool UseProjectRotation { get; set; }
        bool SaveProjectPathLink { get; set; }
        bool WaitForIdle { get; set; }
        bool ShowOpenButtonsOnComplete { get; set; }
        bool CancelRender { get; set; }
        bool GenerateLoudnessLog { get; set; }
        /// <summary>
        /// Nullable, so the override can be left unset.
        /// </summary>
        Stereo3DOutputMode? Stereo3DModeOverride { get; set; }
        /// <summary>
        /// Returns the template's COM delegate through an out parameter.
        /// </summary>
        void GetTemplateCOM(out IRenderTemplateCOM templateCOM);
    }

    /// <summary>Typed key/value bag exchanged with the host.</summary>
    public interface IDataExchange
    {
        /// <summary>
        /// Values are stored by string id, with one Add method per value type.
        /// </summary>
        void AddInt(string id, int data);
        void AddUInt(string id, uint data);
        void AddInt64(string id, long data);
        void AddUInt64(string id, ulong data);
        void AddFloat(string id, float data);
        void AddDouble(string id, double data);
        void AddString(string id, string data);
        /// <summary>
        /// Reads the value for id and removes it, so each value can be read once.
        /// </summary>
        void GetAndRemoveInt(string id, out int data);
        void GetAndRemoveUInt(string id, out uint data);
        void GetAndRemoveInt64(string id, out long data);
        void GetAndRemoveUInt64(string id, out ulong data);
        void GetAndRemoveFloat(string id, out float data);
        void GetAndRemoveDouble(string id, out double data);
        void GetAndRemoveString(string id, out string data);
    }

    /// <summary>File dialog settings and result exchanged with the host.</summary>
    public interface IFileDialogArgs
    {
        /// <summary>
        /// Dialog settings and result as plain get/set properties.
        /// </summary>
        string Title { get; set; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string FilePath { get; set; }
        /// <summary>
        /// A bool carrying the dialog's OK result.
        /// </summary>
        bool IsOK { get; set; }
        string DefaultName { get; set; }
        bool FileExists { get; set; }
    }

    /// <summary>Hub operation state exchanged with the host.</summary>
    public interface IHubOpArgs
    {
        /// <summary>
        /// State of one hub operation, as plain properties.
        /// </summary>
        string Filename { get; set; }
        string UniqueId { get; set; }
        string StatusText { get; set; }
        uint PercentComplete { get; set; }
        /// <summary>
        /// Settable, so a receiver can ask for the operation to be cancelled.
        /// </summary>
        bool CancelOp { get; set; }
    }
    #endregion
}

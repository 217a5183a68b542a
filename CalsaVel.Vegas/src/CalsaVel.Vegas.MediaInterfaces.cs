/*
 * Declares the managed side of COM interfaces for querying and editing media, media bins, markers
 * and streams, plus per-file properties, and two plain managed interfaces for wrapper objects.
 * Most calls pass uint IDs rather than object references: IMediaCOM produces media IDs,
 * IMediaBinCOM files them into a tree addressed by bin IDs, and stream IDs come from IMediaCOM's
 * stream lookups. GetMarkerCOM and CreateIterator hand back further COM objects for markers and
 * for walking media. The [ComImport] interfaces bind by vtable slot in declaration order, so their
 * members must not be reordered, inserted or removed. A failing HRESULT is thrown as an exception
 * except on the [PreserveSig] members, which return it as an int.
 */
namespace CalsaVel.Vegas
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed interface to media marker COM delegate
    /// </summary>
    [ComImport]
    [Guid("D9E7BC2F-B20A-42be-B713-E2C7AE01E8D6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMarkerCOM
    {
        /// <summary>
        /// The out parameter makes this a separate overload, so calling GetType() with no arguments
        /// on an IMarkerCOM reference still reaches Object.GetType.
        /// </summary>
        void GetType([Out] out MarkerType type);
        /// <summary>
        /// Pairs with GetMarkerIDForTypeIndex to walk this object's markers by index instead of by
        /// sessionID.
        /// </summary>
        void GetCount([Out] out int count);
        /// <summary>
        /// Turns an index-style address into the sessionID that the position, length, label,
        /// command and Remove members take; GetTypeIndex converts the other way.
        /// </summary>
        void GetMarkerIDForTypeIndex([In] int typeIndex, [Out] out MarkerType type, [Out] out uint sessionID);
        void GetTypeIndex([In] uint sessionID, [Out]out int typeIndex);
        void GetPosition([In] uint sessionID, [Out] out long position);
        void SetPosition([In] uint sessionID, [In] long newPosition);
        void GetLength([In] uint sessionID, [Out] out long length);
        void SetLength([In] uint sessionID, [In] long length);
        void GetLabel([In] uint sessionID, [Out] out string label);
        void SetLabel([In] uint sessionID, [In] string label);
        /// <summary>
        /// The command comes back as two strings, and SetCommand writes them as the same pair.
        /// </summary>
        void GetCommand([In] uint sessionID, [Out] out string type, [Out] out string param);
        void SetCommand([In] uint sessionID, [In] string type, [In] string param);
        /// <summary>
        /// Returns both forms of address for the new marker: the sessionID for later Get, Set and
        /// Remove calls and the typeIndex for index-based walks.
        /// </summary>
        void Add([In] long pos, [In] long len, [In] string label, [Out]out uint sessionID, [Out]out int typeIndex);
        void Remove([In] uint sessionID);
    }

    /// <summary>
    /// Managed interface to media bin COM delegate
    /// </summary>
    [ComImport]
    [Guid("FD19530B-FF31-4dfa-AA9A-ACD3C2B68F19")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaBinCOM
    {
        /// <summary>
        /// Every other member takes a bin ID, and this is where a caller obtains the first one to
        /// start walking the tree.
        /// </summary>
        void GetRoot([Out] out uint binID);
        void GetCount([In] uint binID, [Out] out Int32 count);
        void GetParentID([In] uint binID, [Out] out uint parentID);
        /// <summary>
        /// Pairs with GetCount to read a bin's children by index; the returned MediaBinNodeType is
        /// needed to know what kind of node childID names.
        /// </summary>
        void GetChildID([In] uint binID, [In] Int32 index, [Out] out uint childID, [Out] out MediaBinNodeType type);
        /// <summary>
        /// Takes the type as well as the ID, matching the pair GetChildID returns.
        /// </summary>
        void GetChildIndex([In] uint binID, [In] uint childID, [In] MediaBinNodeType type, [Out] out Int32 index);
        /// <summary>
        /// Returns the new bin's ID and its index under binID, so no second lookup is needed.
        /// </summary>
        void AddBin([In] uint binID, [In] string name, [Out] out uint childID, [Out] out Int32 index);
        void RemoveBin([In] uint binID);
        /// <summary>
        /// mediaID is the kind produced by IMediaCOM, for example by GetMediaID, AddToPool or the
        /// pool iterator.
        /// </summary>
        void AddMedia([In] uint binID, [In] uint mediaID, [Out] out Int32 index);
        void RemoveMedia([In] uint binID, [In] uint mediaID);
        void GetName([In] uint binID, [Out] out string name);
        void SetName([In] uint binID, [In] string name);
    }


    /// <summary>
    /// Managed interface to media bin node
    /// </summary>
    public interface IMediaBinNode
    {
        /// <summary>
        /// Not a COM import, so it is implemented in managed code and member order is free;
        /// NodeType and NodeID mirror the pair IMediaBinCOM.GetChildID returns.
        /// </summary>
        bool IsValid();

        MediaBinNodeType NodeType { get; }

        uint NodeID { get; }

    }

    /// <summary>
    /// Managed interface to media COM delegate
    /// </summary>
    [ComImport]
    [Guid("5A35F16D-DCD7-472b-A171-B7C4CB081C30")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaCOM
    {
        void GetCount([Out] out Int32 count);
        /// <summary>
        /// Looks media up by path and also returns its MetaPathType, the same pair that
        /// EnumSelectedMedia and the iterator yield.
        /// </summary>
        void GetMediaID([In] String path, [Out] out uint mediaID, [Out] out MetaPathType metaType);
        void EnumSelectedMedia([In] Int32 index, [Out] out uint mediaID, [Out] out MetaPathType metaType);
        void RemoveUnusedMedia();
        /// <summary>
        /// Returns a separate COM object, walked through IMediaPoolIterator, plus an Int32 state
        /// value alongside it.
        /// </summary>
        void CreateIterator([Out] out IMediaPoolIterator iterator, [Out] out Int32 currentState);
        void GetMetaPathType([In] uint mediaID, [Out] out MetaPathType metaType);
        void GetFilePath([In] uint mediaID, [Out] out String path);
        void GetKeyString([In] uint mediaID, [Out] out String path);
        void GetFlags([In] uint mediaID, [Out] out uint flags);
        void GetTimecodeIn([In] uint mediaID, [Out] out long timecode);
        void SetTimecodeIn([In] uint mediaID, [In] long timecode);
        /// <summary>
        /// Separate from SetTimecodeIn, so an earlier SetTimecodeIn can be undone without the
        /// caller keeping the old value.
        /// </summary>
        void RestoreTimecodeIn([In] uint mediaID);
        void GetTimecodeOut([In]uint mediaID, [Out] out long timecode);
        void SetTimecodeOut([In] uint mediaID, [In] long timecode);
        void GetLength([In] uint mediaID, [Out] out long length);
        void GetRulerFormat([In] uint mediaID, [Out] out RulerFormat format);
        void SetRulerFormat([In] uint mediaID, [In] RulerFormat format);
        void GetComment([In] uint mediaID, [Out] out String comment);
        void SetComment([In] uint mediaID, [In] String comment);
        void GetTitle([In] uint mediaID, [Out] out String value);
        void GetTapeName([In]uint mediaID, [Out] out String name);
        void GetRecordedDateTime([In] uint mediaID, [Out]out long value);
        void GetRating([In] uint mediaID, [Out] out String value);
        void GetVidCapComment([In] uint mediaID, [Out] out String value);
        void SetTapeName([In] uint mediaID, [In] String name);
        void GetAverageDataRate([In] uint mediaID, [Out] out long rate);
        void GetUseCount([In] uint mediaID, [Out] out Int32 useCount);
        /// <summary>
        /// MarshalAs(Bool) sends addToProperBin as a 4-byte Win32 BOOL; without it a bool in a COM
        /// interface defaults to a 2-byte VARIANT_BOOL, so removing the attribute changes the
        /// call's binary layout.
        /// </summary>
        void AddToPool([In] String path,
            [In, MarshalAs(UnmanagedType.Bool)]bool addToProperBin,
            [Out]out uint mediaID,
            [Out]out MetaPathType metaPathType);
        void AddImageSequence([In] String path,
            [In] Int32 frameCount,
            [In] Double fps,
            [In, MarshalAs(UnmanagedType.Bool)]bool addToProperBin,
            [Out] out uint mediaID,
            [Out]out MetaPathType metaPathType);
        /// <summary>
        /// The start, length and reverse flag given here are what GetSubClipParent, GetSubClipStart
        /// and GetSubClipReversed later read back for the returned mediaID.
        /// </summary>
        void AddSubClip([In] String path,
            [In] long start,
            [In] long length,
            [In, MarshalAs(UnmanagedType.Bool)]bool reverse,
            [In] String displayName,
            [Out] out uint mediaID);
        /// <summary>
        /// Reports a lockCount through its out parameter as part of removal.
        /// </summary>
        void Remove([In] uint mediaID, [Out] out Int32 lockCount);
        /// <summary>
        /// Counts streams of one MediaType; feed indexes up to that count into
        /// GetStreamByTypedIndex.
        /// </summary>
        void GetStreamCount([In]uint mediaID, [In] MediaType type, [Out] out Int32 count);
        void GetStreamByRawIndex([In] uint mediaID, [In] Int32 index, [Out] out uint streamID, [Out] out MediaType type);
        /// <summary>
        /// Gives both the streamID used by the GetStream* members and the rawIndex used by
        /// GetStreamByRawIndex and by IMediaProperties.
        /// </summary>
        void GetStreamByTypedIndex([In] uint mediaID, [In] Int32 index, [In] MediaType type, [Out] out uint streamID, [Out] out Int32 rawIndex);
        /// <summary>
        /// Uses the same 4-byte BOOL marshaling as AddToPool.
        /// </summary>
        void IsOffline([In]uint mediaID, [Out,MarshalAs(UnmanagedType.Bool)] out bool isOffline);
        void CreateDummyStream([In] uint mediaID, [In] MediaType mediaType, [Out] out uint streamID, [Out] out Int32 rawIndex);
        void Replace([In] uint mediaID, [In] uint otherID);

        /// <summary>Returns the video plugin, if any, attached to a video media.</summary>
        /// <param name="mediaID">The media ID.</param>
        /// <param name="context">The video plugin instance.</param>
        void GetEffectCOM([In] uint mediaID, [Out] out IEffectCOM context);

        /// <summary>Returns the associated generator, if any, attached to a video media.</summary>
        /// <param name="mediaID">The media ID.</param>
        /// <param name="context">The video plugin instance.</param>
        void GetGeneratorEffectCOM([In] uint mediaID, [Out] out IEffectCOM context);

        /// <summary>Sets the length of the generator media.</summary>
        /// <param name="mediaID">The media ID.</param>
        /// <param name="nanos">Length in nanoseconds.</param>
        void SetGeneratorLength([In] uint mediaID, [In] long nanos);

        /// <summary>Sets the size of the generator media.</summary>
        /// <param name="mediaID">The media ID.</param>
        /// <param name="streamID">The stream ID.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        void SetGeneratorSize([In] uint mediaID, [In] uint streamID, [In] Int32 width, [In] Int32 height);

        /// <summary>Gets the parent of a subclip media.</summary>
        /// <param name="mediaID">The media ID.</param>
        /// <param name="parentID">The ID of the subclip's parent.</param>
        void GetSubClipParent([In]uint mediaID, [Out] out uint parentID);
        void GetSubClipStart([In]uint mediaID, [Out] out long startNanos);
        void GetSubClipReversed([In]uint mediaID, [Out,MarshalAs(UnmanagedType.Bool)] out bool isReversed);
        /// <summary>
        /// Hands out an IMarkerCOM for one media and marker type; its markers, together with this
        /// mediaID, are what IMediaMarker.Initialize receives.
        /// </summary>
        void GetMarkerCOM([In] uint mediaID, [In] MarkerType type, [Out] out IMarkerCOM markerCOM);
        /// <summary>
        /// The identifier bytes arrive as a raw pointer and a byte count, not a managed array; copy
        /// them out with Marshal.Copy(byteValues, buffer, 0, size).
        /// </summary>
        void GetUMID([In] uint mediaID, [Out] out UMIDType umidType, [Out] out Int32 size, [Out] out IntPtr byteValues);

        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing; the caller supplies the
        /// IStream, and a negative return means failure under the HRESULT convention.
        /// </summary>
        [PreserveSig()]
        int GetGenericMetadata([In] uint mediaID, [In] Guid dataID, [In] System.Runtime.InteropServices.ComTypes.IStream dataStream);

        /// <summary>
        /// cbData is pointer-sized (4 bytes in a 32-bit process, 8 in a 64-bit one); build it with
        /// new UIntPtr((ulong)length).
        /// </summary>
        void SetGenericMetadata([In] uint mediaID, [In] Guid dataID, [In] UIntPtr cbData, [In] System.Runtime.InteropServices.ComTypes.IStream dataStream);
        /// <summary>
        /// Returns the stream's type as a raw Int32, whereas GetStreamByRawIndex returns a
        /// MediaType enum.
        /// </summary>
        void GetStreamMediaType([In] uint mediaID, [In] uint streamID, [Out] out Int32 type);
        void GetStreamRegion([In] uint mediaID, [In] uint streamID, [Out] out long offset, [Out] out long length);
        void GetStreamSize([In] uint mediaID, [In] uint streamID, [Out] out Int32 width, [Out] out Int32 height);
        void GetStreamFrameRate([In] uint mediaID, [In] uint streamID, [Out] out double rate);
        void GetStreamFieldOrder([In] uint mediaID, [In] uint streamID, [Out] out Int32 order);
        void SetStreamFieldOrder([In] uint mediaID, [In] uint streamID, [In] Int32 order);
        void GetStreamPixelAspectRatio([In] uint mediaID, [In] uint streamID, [Out] out double ratio);
        void SetStreamPixelAspectRatio([In] uint mediaID, [In] uint streamID, [In] double ratio);
        void GetStreamColorDepth([In] uint mediaID, [In] uint streamID, [Out] out Int32 depth);
        void GetStreamAlphaType([In] uint mediaID, [In] uint streamID, [Out] out Int32 alphaType);
        void SetStreamAlphaType([In] uint mediaID, [In] uint streamID, [In] Int32 alphaType);
        void GetStreamVideoDataRate([In] uint mediaID, [In] uint streamID, [Out] out long rate);
        void GetStreamVideoFormat([In] uint mediaID, [In] uint streamID, [Out] out String format);
        /// <summary>
        /// Uses one uint for the whole colour, and SetStreamVideoBackgroundColor takes the same
        /// form.
        /// </summary>
        void GetStreamVideoBackgroundColor([In] uint mediaID, [In] uint streamID, [Out] out uint argb);
        void SetStreamVideoBackgroundColor([In] uint mediaID, [In] uint streamID, [In] uint argb);
        void GetStreamVideoRotation([In] uint mediaID, [In] uint streamID, [Out] out VideoOutputRotation value);
        void SetStreamVideoRotation([In] uint mediaID, [In] uint streamID, [In] VideoOutputRotation value);
        void GetStreamAudioSampleRate([In] uint mediaID, [In] uint streamID, [Out] out uint rate);
        void GetStreamAudioBitDepth([In] uint mediaID, [In] uint streamID, [Out] out uint depth);
        void GetStreamAudioChannels([In] uint mediaID, [In] uint streamID, [Out] out Int32 channels);
        void GetStreamAudioFormat([In] uint mediaID, [In] uint streamID, [Out] out String format);
        void GetStreamAudioDataRate([In] uint mediaID, [In] uint streamID, [Out] out long rate);
        void GetStreamIsOffline([In] uint mediaID, [In] uint streamID, [Out,MarshalAs(UnmanagedType.Bool)] out bool isOffline);
        /// <summary>
        /// Addresses the file by path, not by media ID.
        /// </summary>
        void CloseMediaFile([In] String path);
        void OpenAllMedia();
        void GetStreamVideo3DMode([In] uint mediaID, [In] uint streamID, [Out] out Stereo3DInputMode rate);
        void SetStreamVideo3DMode([In] uint mediaID, [In] uint streamID, [In] Stereo3DInputMode rate);
        /// <summary>
        /// Uses the same 4-byte BOOL marshaling for the flag as SetStreamVideo3DSwap.
        /// </summary>
        void GetStreamVideo3DSwap([In] uint mediaID, [In] uint streamID, [Out,MarshalAs(UnmanagedType.Bool)] out bool rate);
        void SetStreamVideo3DSwap([In] uint mediaID, [In] uint streamID, [In,MarshalAs(UnmanagedType.Bool)] bool rate);

        /// <summary>
        /// The answer is carried by the returned HRESULT rather than an out parameter, and nothing
        /// is thrown; it takes the same two IDs as Create3DSubClip, so it can be checked first.
        /// </summary>
        [PreserveSig()]
        int CanCreate3DSubClip([In] uint leftMediaID, [In] uint rightMediaID);

        /// <summary>
        /// Nothing is thrown here either; read subclipID only when the returned HRESULT is not
        /// negative.
        /// </summary>
        [PreserveSig()]
        int Create3DSubClip([In] uint leftMediaID, [In] uint rightMediaID, [Out] out uint subclipID);
        void GetDefaultTakeName([In] uint mediaID, [Out] out String val);
        /// <summary>
        /// An explicit BStr is the same as the default for strings in a COM interface, so these
        /// members use the same string format as the earlier ones.
        /// </summary>
        void GetStreamCodecFourCC([In] uint mediaID, [In] uint streamID, [Out, MarshalAs(UnmanagedType.BStr)] out String codecFourCC);
        void GetStreamAttributesText([In] uint mediaID, [In] uint streamID, [Out, MarshalAs(UnmanagedType.BStr)] out String streamAttributesString);
        /// <summary>
        /// Pairs with GetImageSequencePath to read each path by index.
        /// </summary>
        void GetImageSequenceCount([In] uint mediaID, [Out] out UInt32 count);
        void GetImageSequencePath([In] uint mediaID, [In] UInt32 index, [Out, MarshalAs(UnmanagedType.BStr)] out String path);
        void GetImageSequenceBaseName([In] uint mediaID, [Out, MarshalAs(UnmanagedType.BStr)] out String path);
        /// <summary>
        /// Builds a path from a base name and an index, for example with the value from
        /// GetImageSequenceBaseName.
        /// </summary>
        void GenerateImageSequencePath([In] uint mediaID, [In] String baseName, [In] UInt32 index, [Out, MarshalAs(UnmanagedType.BStr)] out String path);
        /// <summary>
        /// Pairs with GetMediaFileDetails, which reads each file's type, path and pattern by index.
        /// </summary>
        void GetMediaFileCount([In] uint mediaID, [Out] out UInt32 count);
        void GetMediaFileDetails([In] uint mediaID, [In] UInt32 fileIndex, [Out] out MediaFileType fileType, [Out, MarshalAs(UnmanagedType.BStr)] out String path, [Out, MarshalAs(UnmanagedType.BStr)] out String pattern);
        void FixMetafileAttachedFilename([In] String metaFilename, [In] String mediaFilename);
        void IsNestableProject([In] uint mediaID, [Out, MarshalAs(UnmanagedType.Bool)] out bool isNestableProject);

        /// <summary>
        /// Returns the HRESULT as an int, so a failed write has to be detected from the return
        /// value.
        /// </summary>
        [PreserveSig()]
        int GetAudioAsFile([In] uint mediaID, [In] uint streamID, [In] String filename);

        void CreateVideoProxy([In] uint mediaID);
        void RefreshNeeded([In] uint mediaID);
        /// <summary>
        /// Takes no media ID.
        /// </summary>
        void CancelRenderProcess();
    }


    /// <summary>
    /// Managed interface to media markers
    /// </summary>
    public interface IMediaMarker
    {
        /// <summary>
        /// Receives an IMarkerCOM, which IMediaCOM.GetMarkerCOM supplies per media and marker type,
        /// plus a uint ID and the owning mediaID; the second overload omits the Project.
        /// </summary>
        void Initialize(Project Project, IMarkerCOM com, uint id, uint mediaID);
        void Initialize(IMarkerCOM com, uint id, uint mediaID);
        /// <summary>
        /// Takes the same kind of mediaID as Initialize.
        /// </summary>
        bool IsOwner(uint mediaID);
    }


    /// <summary>
    /// Managed interface to media pool iterator COM delegate
    /// </summary>
    [ComImport]
    [Guid("CD5F2465-60D6-44a6-998C-5721317B5F03")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaPoolIterator
    {
        void GetCurrent([Out] out uint mediaID, [Out] out MetaPathType metaType);
        /// <summary>
        /// atEnd is the reverse of IEnumerator.MoveNext's result: true means there is no further
        /// item. It is marshaled as a 4-byte BOOL.
        /// </summary>
        void MoveNext([Out, MarshalAs(UnmanagedType.Bool)] out bool atEnd);
        void Reset();
    }

    /// <summary>
    /// Managed interface to media properties COM delegate
    /// </summary>
    [ComImport]
    [Guid("D88B38C5-2212-4760-B4DD-E9E6E5F3D7D3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaProperties
    {
        /// <summary>
        /// A SafeArray of BSTRs becomes a managed string array.
        /// </summary>
        void GetMediaFiles([Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out String[] mediaFiles);
        /// <summary>
        /// Addresses media by file name rather than ID. showDebugInfo carries no MarshalAs, so it
        /// goes as a 2-byte VARIANT_BOOL, unlike the 4-byte BOOL flags in IMediaCOM.
        /// </summary>
        void GetMediaInfo([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out, MarshalAs(UnmanagedType.BStr)] out String mediaInfo, [In] bool showDebugInfo);
        void ShowMetaData([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out] out bool showMetaData);
        void GetMetaData([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out, MarshalAs(UnmanagedType.BStr)] out String metaData);

        void ShowDebugInfo([Out] out bool showDebugInfo);
        void ShowStreamInfo([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out] out bool showStreamInfo);
        void ShowMediaInfo([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out] out bool showMediaInfo);
        /// <summary>
        /// Gives the stream count for a file, and GetStreamDescription reads each stream by raw
        /// index.
        /// </summary>
        void GetStreamCount([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out] out uint streams);
        void GetFileDescription([In, MarshalAs(UnmanagedType.BStr)] string fileName, [Out, MarshalAs(UnmanagedType.BStr)] out String fileTitle);
        void GetStreamDescription([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint rawIndex, [Out, MarshalAs(UnmanagedType.BStr)] out String streamTitle, [Out] out MediaStreamType streamType);
        /// <summary>
        /// The audio getters that follow take no file or stream argument, so they can only report
        /// on the file and raw index last passed here; call this first.
        /// </summary>
        void PrepareAudio([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint rawIndex);
        void GetAudioFormat([Out, MarshalAs(UnmanagedType.BStr)] out String format);
        void GetAudioSamplingRate([Out] out uint samplingRate);
        void GetAudioBitRate([Out] out uint bitRate);
        void GetAudioChannels([Out, MarshalAs(UnmanagedType.BStr)] out String channels);
        void GetAudioBitDepth([Out] out uint bitDepth);
        void GetAudioDuration([Out, MarshalAs(UnmanagedType.BStr)] out String duration);
        /// <summary>
        /// Same arrangement as PrepareAudio: the video getters and setters below have no file
        /// argument and act on what was prepared here.
        /// </summary>
        void PrepareVideo([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint rawIndex);
        void GetVideoFormat([Out, MarshalAs(UnmanagedType.BStr)] out String format);
        void GetVideoResolution([Out] out uint x, [Out] out uint y);
        /// <summary>
        /// Takes a pixel aspect ratio together with the size, while GetVideoResolution returns only
        /// the size.
        /// </summary>
        void SetVideoResolution([In] uint x, [In] uint y, [In] double pixelAspectRatio);
        void GetVideoBitDepth([Out, MarshalAs(UnmanagedType.BStr)] out String bitDepth);
        void GetVideoPixelFormat([Out, MarshalAs(UnmanagedType.BStr)] out String pixelFormat);
        void GetVideoDuration([Out, MarshalAs(UnmanagedType.BStr)] out String duration);
        /// <summary>
        /// Returns the available frame rates, while GetVideoFrameRate returns the current one and
        /// an original one side by side.
        /// </summary>
        void GetVideoFrameRates([Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] out double[] frameRates);
        void GetVideoFrameRate([Out] out double frameRate, [Out] out double originalFrameRate);
        void SetVideoFrameRate([In] double frameRate);
        void GetVideoScanTypes([Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out Int32[] scanTypes);
        void GetVideoScanType([Out] out Int32 scanType, [Out] out Int32 originalScanType);
        void SetVideoScanType([In] Int32 scanType);
        void GetVideoPixelAspectRatios([Out,MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_R8)] out double[] pixelAspectRatios);
        void GetVideoPixelAspectRatio([Out] out double par, [Out] out double originalPar);
        void SetVideoPixelAspectRatio([In] double par);
        void GetVideoAlphaTypes([Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out Int32[] alphaTypes);
        void GetVideoAlphaType([Out] out Int32 alphaType, [Out] out Int32 originalAlphaType);
        void SetVideoAlphaType([In] Int32 alphaChannel);
        void GetVideoBackgroundColor([Out] out uint backgroundColor);
        void SetVideoBackgroundColor([In] uint backgroundColor);
        /// <summary>
        /// Names and numeric indices come back as two separate arrays; the setters take the numeric
        /// value, not the name.
        /// </summary>
        void GetVideoOcioColorSpaces(
            [Out, MarshalAs(UnmanagedType.SafeArray)] out String[] ocioColorSpaces,
            [Out, MarshalAs(UnmanagedType.SafeArray)] out Int32[] ocioColorSpacesIdx);
        void GetVideoOcioColorSpace([Out] out Int32 ocioColorSpaceIdx, [Out] out Int32 originalOcioColorSpaceIdx);
        /// <summary>
        /// Sets the colour space and the transfer in one call, while reading them takes two
        /// getters.
        /// </summary>
        void SetVideoOcioColorSpace([In] Int32 ocioColorSpaceIdx, [In] Int32 ocioTransfer);
        void GetVideoOcioTransfers(
            [Out, MarshalAs(UnmanagedType.SafeArray)] out String[] ocioTransfers,
            [Out, MarshalAs(UnmanagedType.SafeArray)] out Int32[] ocioTransfersIdx);
        void GetVideoOcioTransfer([Out] out Int32 ocioTransfer, [Out] out Int32 originalOcioTransfer);
        /// <summary>
        /// Plain out bools in this interface are marshaled as 2-byte VARIANT_BOOLs.
        /// </summary>
        void IsVideoOcioEnabled([Out] out bool isOcioEnabled);
        void IsVideoAces13([Out] out bool isAces13);
        /// <summary>
        /// Labels and values arrive as two arrays, and SetVideoColorPrimaries takes a value, not a
        /// label.
        /// </summary>
        void GetVideoColorPrimariesList(
            [Out, MarshalAs(UnmanagedType.SafeArray)] out String[] colorPrimariesLabels,
            [Out, MarshalAs(UnmanagedType.SafeArray)] out UInt32[] colorPrimariesList);
        void GetVideoColorPrimaries([Out] out UInt32 colorPrimaries, [Out] out UInt32 originalColorPrimaries);
        void SetVideoColorPrimaries([In] UInt32 colorPrimaries);
        void GetVideoTransferCharacteristicsList(
            [Out, MarshalAs(UnmanagedType.SafeArray)] out String[] transferCharacteristicsLabels,
            [Out, MarshalAs(UnmanagedType.SafeArray)] out UInt32[] transferCharacteristicsList);
        void GetVideoTransferCharacteristics([Out] out UInt32 transferCharacteristics, [Out] out UInt32 originalTransferCharacteristics);
        void SetVideoTransferCharacteristics([In] UInt32 transferCharacteristics);
        void GetVideoMatrixCoefficientsList(
            [Out, MarshalAs(UnmanagedType.SafeArray)] out String[] matrixCoefficientsLabels,
            [Out, MarshalAs(UnmanagedType.SafeArray)] out UInt32[] matrixCoefficientsList);
        void GetVideoMatrixCoefficients([Out] out UInt32 matrixCoefficients, [Out] out UInt32 originalMatrixCoefficients);
        void SetVideoMatrixCoefficients([In] UInt32 matrixCoefficients);
        /// <summary>
        /// Returns only values, with no label array as the other list getters have.
        /// </summary>
        void GetVideoColorRanges([Out, MarshalAs(UnmanagedType.SafeArray)] out UInt32[] colorRanges);
        void GetVideoColorRange([Out] out UInt32 colorRange, [Out] out UInt32 originalColorRange);
        void SetVideoColorRange([In] UInt32 colorRange);
        void GetVideoRotations([Out, MarshalAs(UnmanagedType.SafeArray)] out UInt32[] rotations);
        void GetVideoRotation([Out] out UInt32 rotation, [Out] out UInt32 originalRotation);
        void SetVideoRotation([In] UInt32 rotation);
        /// <summary>
        /// The tape-name and timecode getters take no file name and report on the file given here.
        /// </summary>
        void PrepareTimecode([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        void GetTapeName([Out, MarshalAs(UnmanagedType.BStr)] out String tapeName);
        void SetTapeName([In, MarshalAs(UnmanagedType.BStr)] string tapeName);
        void GetTimecodeMode([Out] out bool timecodeMode);
        /// <summary>
        /// Sets mode, format and offset in one call, while each is read by its own getter.
        /// </summary>
        void SetTimecode([In] bool timecodeMode, [In] int timecodeFormat, [In] long timecodeOffset);
        void GetTimecodeFormat([Out] out int timecodeFormat);
        void GetTimecodeOffset([Out] out long timecodeOffset);
        /// <summary>
        /// The Int32 values returned here are the form of timecodeFormat that TimecodeToString and
        /// StringToTimecode take.
        /// </summary>
        void GetTimecodeFormats(
            [Out, MarshalAs(UnmanagedType.SafeArray)] out String[] timecodeFormats,
            [Out, MarshalAs(UnmanagedType.SafeArray)] out Int32[] timecodeFormatsIdx);
        /// <summary>
        /// Together with StringToTimecode, converts between a long timecode and text in the given
        /// format.
        /// </summary>
        void TimecodeToString([In] long timecode, [In] int timecodeFormat, [Out, MarshalAs(UnmanagedType.BStr)] out String timecodeString);
        void StringToTimecode([In, MarshalAs(UnmanagedType.BStr)] string timecodeString, [In] int timecodeFormat, [Out] out long timecode);
        /// <summary>
        /// PrepareApply and FinishApply take no arguments, while the stream-level pair in between
        /// takes a file name and a raw index.
        /// </summary>
        void PrepareApply();
        void PrepareStreamApply([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint rawIndex);
        void FinishStreamApply();
        void FinishApply();
        /// <summary>
        /// Takes the file, the raw stream index and the pixel aspect ratio, scan type and alpha
        /// type values in one call.
        /// </summary>
        void SaveProfile([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint rawIndex, [In] double pixelaspectratio, [In] int scanType, [In] int alphaType);
    }

    #region eventargs
    /// <summary>
    /// Managed interface to message event args COM delegate
    /// </summary>
    [ComImport]
    [Guid("93624105-E106-4b34-99B2-B2CAC6499CCF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMessageEventArgs
    {
        /// <summary>
        /// A property in a COM interface takes a vtable slot for its getter, so it counts toward
        /// the declaration order like any method.
        /// </summary>
        string Message { get; }
    }
    /// <summary>
    /// Managed interface to missing media event args COM delegate
    /// </summary>
    [ComImport]
    [Guid("970D638A-F645-4c79-AC7F-D1E61FEED7A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMissingMediaEventArgs
    {
        string MissingMedia { get; }
        /// <summary>
        /// Set-only; the param target applies MarshalAs to the setter's implicit value parameter,
        /// making it a 4-byte BOOL.
        /// </summary>
        bool IgnoreMissingMedia { [param: MarshalAs(UnmanagedType.Bool)] set; }
    }
    #endregion
}

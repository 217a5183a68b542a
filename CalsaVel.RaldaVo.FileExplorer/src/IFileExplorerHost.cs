/*
 * Declares the IUnknown-based COM callback interface through which the explorer passes navigation
 * and selection events, file operations and media commands to its host. The same interface asks
 * the host for formatted times, associated file lists, media info, colors, image lists, fonts and
 * preferences. Strings go in as null-terminated UTF-16 pointers. Results come back in three ways:
 * through StringBuilder buffers bounded by a cch count, through list interfaces the host fills, or
 * through out and ref parameters. Clip arrays travel as C arrays whose length is the count
 * argument before them.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("AE39804B-E812-43CA-AEE9-91B8D4F2ABCD"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
	ComVisible(true)]
	public interface IFileExplorerHost
	{
		// Pass navigation events to the host
		void NavigationComplete([MarshalAs(UnmanagedType.LPWStr)] String path);
		void SelectionChanged();

		// Pass file-specific callbacks to the host.
		void FormatNanosAsPosition(Int64 nanos, 
									StringBuilder formattedNanos, 
									Int32 cch);
		void FormatNanosAsLength(Int64 nanos, 
									StringBuilder formattedNanos, 
									Int32 cch);
		/// <summary>
		/// The host adds entries to the list object passed in rather than returning a collection.
		/// </summary>
		void GetFileExtensions(IStringList fileList);
		void GetAssocFileList([MarshalAs(UnmanagedType.LPWStr)] String fileName, 
									IStringList fileList);
		void GetRenameAssocFileList([MarshalAs(UnmanagedType.LPWStr)] string fromFileName,
			[MarshalAs(UnmanagedType.LPWStr)] string toFileName,
									IRenameFileList fileList);
		void DeleteAndGetAssocFileList(IStringList fileList,
									out int abortDelete);
		void RenameAndGetAssocFileList([MarshalAs(UnmanagedType.LPWStr)] String fromFileName,
			[MarshalAs(UnmanagedType.LPWStr)] String toFileName,
									IRenameFileList fileList);
		/// <summary>
		/// PreserveSig is not set, so a failing HRESULT from the call itself becomes a
		/// COMException. realHR is a separate value the host reports next to the reader.
		/// </summary>
		void GetIVideoReader([MarshalAs(UnmanagedType.LPWStr)] String fileName,
									out IVideoReader reader, 
									out Int32 realHR);

		// open media in another view of the explorer (Trimmer, Project Media)
		void AddMedia([MarshalAs(UnmanagedType.LPWStr)] String fileName);
		void OpenMediaInTrimmer([MarshalAs(UnmanagedType.LPWStr)] String fileName);
		void AddMediaToProjectMedia([MarshalAs(UnmanagedType.LPWStr)] String fileName);
		void OpenMediaInAudioEditor([MarshalAs(UnmanagedType.LPWStr)] String fileName);

		// external handler commands
		void OpenProperties([MarshalAs(UnmanagedType.LPWStr)] String fileName);
		void OpenProjectFile([MarshalAs(UnmanagedType.LPWStr)] String fileName);
		void OpenInPlayer([MarshalAs(UnmanagedType.LPWStr)] String fileName);

		void EditInVegas([MarshalAs(UnmanagedType.LPWStr)] String fileName);

		// open media in another view of the explorer (Trimmer, Media Pool)
		void OpenMediaInTrimmerClips(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ClipInfo[] mediaClips);
		void AddMediaClips(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ClipInfo[] mediaClips);
		void AddMediaToProjectMediaClips(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] ClipInfo[] mediaClips);
		void OpenMediaInAudioEditorClips(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ClipInfo[] mediaClips);

		/// <summary>
		/// capabilities is filled for the given clips as a SelectionCapabilities struct of short
		/// flags plus a text buffer.
		/// </summary>
		void QueryCapabilities(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] ClipInfo[] mediaClips,
			out SelectionCapabilities capabilities);

		void GetMediaInfo([MarshalAs(UnmanagedType.LPWStr)] String fileName,
									 StringBuilder info, 
 									Int32 cch);

		void GetMediaInfoAndRegions([MarshalAs(UnmanagedType.LPWStr)] String fileName,
			StringBuilder info, Int32 cch, 
			IRegionList regions, out Int32 realHR);

		void IsProjectFile([MarshalAs(UnmanagedType.LPWStr)] String fileName,
			out UInt32 isprojectfile);

		void GetUsingCustomAppColors(out UInt32 val);
		/// <summary>
		/// syscolor is a plain UInt32, so Win32COLOR values must be cast to pass here.
		/// </summary>
		void GetCustomAppColor(UInt32 syscolor, out UInt32 argb);
		/// <summary>
		/// The three image-list handles arrive as raw IntPtr values with no managed wrapper.
		/// </summary>
		void GetExplorerCustomImageLists(out IntPtr hilBtns, out IntPtr hilBtnsHot, out IntPtr hilBtnsDis);
		/// <summary>
		/// fontInfo is ref, so the caller passes an initialized struct for the host to fill. fontID
		/// is a UInt32, so AppFontID values need a cast.
		/// </summary>
		void GetAppFont(UInt32 fontID, ref AppFontInfo fontInfo);
		/// <summary>
		/// prefID takes PrefID values cast to UInt32, and the answer comes back as an Int32.
		/// </summary>
		void GetPrefBool(UInt32 prefID, out Int32 val);

		// utilities.
		void ShowDragWarnings(IStringList fileList, out int didShowWarnings);
		void PerformUndo();
		void PerformRedo();
	}
}

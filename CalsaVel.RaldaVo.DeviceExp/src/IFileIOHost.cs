/*
 * Declares the file services the device explorer calls on the host: getting an IVideoReader,
 * reading a UMID, and filling ImportMediaDetails. It also covers ImportM2TFiles and
 * ImportMergeAVIFiles, which write a clip list into one destination file and report status through
 * IImportStatus.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// IFileIOHost interface
	/// </summary>
	[ComVisible(true) , 
		Guid("FAA6E062-5AE0-4a3d-B3C8-AB618FA3E695") , 
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFileIOHost
	{
		void GetIVideoReader([MarshalAs(UnmanagedType.LPWStr)]string fileName,	out IVideoReader reader, out int realHR);
		/// <summary>
		/// With PreserveSig the bool is the native return value rather than an HRESULT.
		/// </summary>
		[PreserveSig]bool GetUMID([MarshalAs(UnmanagedType.LPWStr)]string fileName, out RawUmid umid);

		// import support
		void GetMediaInfoDetails([MarshalAs(UnmanagedType.LPWStr)]string fileName, 
			[MarshalAs(UnmanagedType.Struct)]ref ImportMediaDetails details);

		// import staged media support
		void ImportM2TFiles(int count, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ImportFileInfo[] mediaClips,
			[MarshalAs(UnmanagedType.LPWStr)]string destFileName,
			IImportStatus statusCallback);
	
		// for merging AVI files which consist of sequences
		void ImportMergeAVIFiles(int count,  
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ImportFileInfo[] mediaClips,
			[MarshalAs(UnmanagedType.LPWStr)]string destFileName,
			IImportStatus statusCallback);

	}
}

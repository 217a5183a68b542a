/*
 * Defines the COM interface the host calls on the device explorer. Initialize receives the host's
 * general, file I/O, program manager and preview interfaces, and returns an IPreviewAdapter
 * through its out parameter. The remaining methods cover UI creation, import, export and
 * recapture.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// IDeviceExp interface
	/// </summary>
	[ComVisible(true) , 
		Guid("E6E200B2-BD40-49e0-87E9-3A63F4174039") ,  
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDeviceExp
	{
		// framework methods
		void Initialize([MarshalAs(UnmanagedType.LPWStr)] string hostLocalDataPath, 
			[MarshalAs(UnmanagedType.LPWStr)] string hostCommonAppDataPath, bool resetConfig, 
			int userLCID, [MarshalAs(UnmanagedType.IUnknown)] object scriptingDomainManager,
			IGeneralHost ghComObject, IFileIOHost fioComObject, CalsaVel.RaldaVo.Kernel.IProgManHost progManHostObject,
			IPreviewHost phComObject, out IPreviewAdapter paComObject);
		void ApplicationActivate(bool hasActivated);
		void Terminate();
		void SetAppFrame(IntPtr hwndAppFrame);
		void CreateUI(out IntPtr hwndChild);
		/// <summary>
		/// PreserveSig makes the bool the native return value, so the host reads the answer
		/// directly rather than an HRESULT.
		/// </summary>
		[PreserveSig]bool QueryDestroyUI();
		void SetXPThemeMode(bool isActive);

		// device exp explicit methods
		void ImportRequestedMedia(int count, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]ImportMediaInfo[] mediaList);
		[PreserveSig] bool FileNeedsToBeImported([MarshalAs(UnmanagedType.LPWStr)]string filePath);
		void GetImportMediaDetails([MarshalAs(UnmanagedType.LPWStr)]string filePath,
			[MarshalAs(UnmanagedType.Struct)]ref ImportMediaDetails details);
		void ExportToDevice();
		/// <summary>
		/// SizeParamIndex=0 ties the marshaled array length to count, so mediaList arrives with
		/// count elements.
		/// </summary>
		void RecaptureMedia(int count,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]CaptureMediaInfo[] mediaList,
			IVidCapFeedback feedback);
	}
}

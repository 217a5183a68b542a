using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// Holds SID and PV Record IDs for exported media managed by device explorer
	/// </summary>
	[ComVisible(true) ,
		Guid("DF9EAA20-5F98-4d0c-8298-61B86765ADF0") ,  
		StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct ImportFileInfo
	{
		public const int MAX_PATH = 260;

		/// <summary>
		/// Inline fixed buffer of 260 UTF-16 chars; the array must have exactly this length, or
		/// marshalling fails.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_PATH)]
		public char[] fileName;
		/// <summary>
		/// Field order and types fix the native struct layout (Sequential), so they must match the
		/// host's definition.
		/// </summary>
		public Int64 pcrFirst;
		public Int64 pcrLast;
		public int iGroup;
	}

	/// <summary>
	/// Holds calculated details for import media staged by device explorer
	/// </summary>
	[ComVisible(true) , 
		Guid("483F3BB1-AC93-40fc-99EA-FE17644B9ABF") ,  
		StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct ImportMediaDetails
	{
		public const int MAX_PATH = 260;

		/// <summary>
		/// Nanosecond units: a 2-second clip is 2,000,000,000.
		/// </summary>
		public long ntLength;	// complete length of media (in nano seconds)
		public short iAudioStreams;	// number of audio streams
		public short iVideoStreams;	// number of video streams
		public int iHeight;		// image height of video
		public int iWidth;		// image width of video
		public double dPixelAspectRatio;	// aspect ratio for pixels
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_PATH)]
		public char[] sourceFirstFileName;	// if there are sequences, this is the name of first file
	}

	/// <summary>
	/// Holds import staged media information to pass into device explorer for import
	/// </summary>
	[ComVisible(true) , 
		Guid("3595B02B-9570-4e77-8195-C450E14A6BAC") ,  
		StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct ImportMediaInfo
	{
		public const int MAX_PATH = 260;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_PATH)]
		public char[] fileName;
	}

	/// <summary>
	/// Information for camera file corresponding to media being captured
	/// </summary>
	[ComVisible(true), Guid("F29F1289-147B-419f-9665-07BAEEE1FF6D"),
		StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct CaptureMediaInfo
	{
		/// <summary>
		/// These sizes set the inline buffer lengths and so the struct size the host expects;
		/// changing one shifts every later field.
		/// </summary>
		public const int MAX_PATH=260;
		public const int MAX_TAPENAME=260;
		public const int MAX_UMID=64;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_PATH)]
		public char[] fileName;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_TAPENAME)]
		public char[] tapeName;
		public long ntStart;
		public long ntLength;
		public Guid mediaIdentity;
		public CaptureMediaMethod captureMethod;
		/// <summary>
		/// Fixed 64-byte buffer; a shorter UMID must still be passed in a 64-byte array.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_UMID)]
		public byte[] umid;
	};

	/// <summary>
	/// Enumerator type for media capture methods for capturing from tape
	/// </summary>
	[ComVisible(true) , 
		 Guid("D322606D-5485-42e2-A26E-53609427D693")]
	public enum CaptureMediaMethod
	{
		// file has not yet been captured or has no 
		Unknown=0,
		TapeCapture=1,			// file captured from tape
		XDCAM=2					// file captured from a local or network XDCAM source (device file imported via device mapping)
	}

    /// <summary>
    /// Preview status callback interface
    /// </summary>
    [ComVisible(true) , Guid("94D45183-23DF-4a70-8529-1A322B18F34A") ,  
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPreviewAdapter
	{
		void PreviewStopped(PreviewStopReason reason);
	};

	/// <summary>
	/// Values cross the COM boundary as integers, so the numbers must stay as they are.
	/// </summary>
	[ComVisible(true), Guid("00443F7C-B3B9-4e78-B9F8-049FC7E352C7")]
	public enum PreviewStopReason
	{
		EndOfMedia=0,
		HostTransportStopButtonPressed=1,
	};

	/// <summary>
	/// Raw Unique Media Identifier form matching SMPTE 330M
	/// </summary>
	[ComVisible(true) , 
		 Guid("4E86AFEE-BA6A-474e-AF04-382D7428AE45") ,  
		 StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	 public struct RawUmid
	{
		public const int MAX_UMID = 64;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_UMID)]
		public byte[] umid;
	}

	/// <summary>
	/// IVidCapFeedback allows VidCap to send confirmation messages to registered hosts
	/// subrev of IVidCapHost.
	/// </summary>
	[ComImport, Guid("4B3D872A-EFCF-4d28-8ED0-7EE074F835AD"),
		 InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVidCapFeedback
	{
		void MediaCaptureBeginning();
		void MediaCaptureEnded();
		// called once complete meta data has been prepared following successful capture
		void MediaCaptured(Guid mediaIdentity, [MarshalAs(UnmanagedType.LPWStr)]string fileName);
		// called by XDCAM (later - legacy XDCAM or AVCHD) where current implementation
		// can only provide a 32bit identity
		void LeagcyMediaCaptured(uint mediaIdentity, [MarshalAs(UnmanagedType.LPWStr)]string fileName);
		void MediaRenamedByCaptureApp(Guid mediaIdentity, 
			[MarshalAs(UnmanagedType.LPWStr)]string oldFileName,
			[MarshalAs(UnmanagedType.LPWStr)]string newFileName);
	}
}

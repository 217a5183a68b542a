using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MuxBase;


namespace FSCommon
{
	//----------------------------------------------------------------------
	// Class Informations
	//----------------------------------------------------------------------
	public class CCPInfo
	{
		public const short CMF_TYPE_SONY_CMF = 1;
		public const short CMF_TYPE_BD_CMF = 2;
		// Add for CPTBL 09/20/2006 start
		public const string CPTBL_VERSION_0920 = "0920";
		// Add for CPTBL 09/20/2006 end
		public const string CPTBL_VERSION_0933 = "0933";

		// Content Certificate File
		public const string CCERT_FILE_NAME_0 = "Content000.cer";
		public const string CCERT_FILE_NAME_1 = "Content001.cer";

		// Content Hash Table File
		public const string CHT_FILE_NAME_0 = "ContentHash000.tbl";
		public const string CHT_FILE_NAME_1 = "ContentHash001.tbl";

		// Content Revocation List File
		public const string CRL_FILE_NAME = "ContentRevocation.lst";

		// Unit Key INF File
		public const string UK_INF_FILE_NAME = "Unit_Key_RO.inf";

		// RO MKB INF File
		// Add for DCA ROM Mark support start
		public const string MKB_RO_FILE_NAME = "MKB_RO.inf";
		// Add for DCA ROM Mark support end

		// RW MKB INF File
		public const string MKB_RW_FILE_NAME = "MKB_RW.inf";

		// Manifest File
		public const string MANIFEST_FILE_NAME = "mcmf.xml";

		//BD-J file definition ---start
		public const string BDJ_ROOT_CERT_FILE_NAME = "app.discroot.crt";
		//BDJ file definition ---end

		// Byte Address Management(Segment_Key.inf) file definition -- start
		public const string SK_INF_FILE_NAME = "Segment_Key.inf";
		// Byte Address Management(Segment_Key.inf) file definition -- end

		public const string BDP_TEMP_CLIP_INFO_FOLDER_NAME = "TempClipInfo";
		public const string BDP_SYSDESC_POS_FILE_NAME = "bdsysdesc.pos";
		public const string BDP_VIDEO_CPI_FILE_NAME = "1011.cpi";

		/// <summary>
		/// Set only by callers, and false after construction.
		/// </summary>
		protected bool	m_isValid;					// CCP Enabled/Disabled	by User
		protected bool	m_busEncEnabled;			// Bus Encryption Enabled/Disabled
		protected short m_cmfType = CMF_TYPE_SONY_CMF;

		public CCPInfo()
		{
			m_isValid = false;
			m_busEncEnabled = false;
		}

		public bool IsValid
		{
			get{ return m_isValid; }
			set{ m_isValid = value; }
		}
		public bool BusEncryptionEnabled
		{
			get{ return m_busEncEnabled; }
			set{ m_busEncEnabled = value; }
		}
		public short CMFType
		{
			get{ return m_cmfType; }
			set{ m_cmfType = value; }
		}

		//--- ClipName2No ---//
		// Convert from Stream/xxxxx.m2ts to digit number(Stream/11111.m2ts -> 11111;Stream/00100.m2ts -> 100)
		// -------------------------------------------------------
		// Param		name		Stream Name
		// Return		uint		Digit Number
		// -------------------------------------------------------
		public static uint ClipName2No(string name)
		{
			uint nNo = 0;
			string pNo = null;
			// A name with no dot, or a dot only at index 0, gives 0. Otherwise everything before
			// the last dot must be a decimal number, or Convert throws. "00100.m2ts" gives 100.
			int ctr = name.LastIndexOf(".");
			if(ctr > 0)
			{
				pNo = name.Substring(0, ctr);
				nNo = Convert.ToUInt32(pNo);
			}
			return nNo;
		}

		// Returns the CPS unit # extracted from a .CCI file.
		public static ushort GetCCICPSUnitNo(string name)
		{
			ushort nNo = 0;
			string pNo = null;
			// Names shorter than 16 characters give 0. Otherwise the five characters from index 7
			// must be decimal digits, or Convert throws. "00012" at that place gives 12.
			if (name.Length >= 16)
			{
				pNo = name.Substring(7, 5);
				nNo = Convert.ToUInt16(pNo);
			}
			return nNo;
		}

		// This method retrieves the root directory of the AACS certificate files.
		public static string FindAACSPath(CBaseFile pFile)
		{
			string path = "";
			CAllocationDirectory pDir;
			if(pFile.FileType == (byte)CBaseFile.FILE_CHARACTERISTICS.FILE_CHAR_DIRECTORY)
			{
				pDir = (CAllocationDirectory)pFile;
				int nNumOfFiles = pDir.NumOfFilesAndDirectories;
				for(int i = 0; i < nNumOfFiles; i++)
				{
					CBaseFile pFileTmp = pDir.GetDirectoryOrFile(i);
					path = FSCommon.CCPInfo.FindAACSPath(pFileTmp);
					if(path.Length > 0) break;
				}
			}
			else
			{
				CAllocationFile pFile2 = (CAllocationFile)pFile;
				// String.Compare here is case-sensitive, so only this exact spelling matches.
				if(pFile2.IsAACSFile == true && pFile2.IsBackUpFile == false && String.Compare(pFile2.FileName, FSCommon.CCPInfo.CCERT_FILE_NAME_0) == 0)
				{
					path = System.IO.Path.GetDirectoryName(pFile2.FilePath);
				}
			}
			// Path.GetDirectoryName returns null for a root path, so callers always get a string.
			if(path == null)
				path = "";
			return path;
		}
	}


	//----------------------------------------------------------------------
	// AllocationDescriptor Class
	//----------------------------------------------------------------------
	public class CAllocationDescriptor : MuxBase.CMuxBase
	{
		private class FsIfItem
		{
			public uint LBN;
			public uint Size;
			public bool ExtSSOnly;
			public ulong SPN;
			public bool IsDependent;
		}

		public class FsIfADItem
		{
			public uint LBN;
			public uint Size;
			public bool IsMaxADSize;
			public bool ExtSSOnly;
		}

		public class FsIfExtentItem
		{
			public uint LBN;
			public uint Size;
			public ulong Offset;
		}

		private CVolumeManager m_volMan;
		private CAllocationFile m_File;
		private bool m_joint;

		private ArrayList m_List = new ArrayList();
		
		private uint m_Extent_num;
		private uint m_AD_num;
		private uint m_ExtentList_num;

		private CErrorDetail m_pError;
		private MuxBase.ErrorDelegate m_pED;
		private MuxBase.WarningDelegate m_pWD;

		public List<FsIfADItem> ADList = new List<FsIfADItem>();
		public List<FsIfExtentItem> ExtentList = new List<FsIfExtentItem>();

		//--- CAllocationDescriptor ---//
		// Constructor Function
		// -------------------------------------------------------
		public CAllocationDescriptor(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base(pED, pWD)
		{
			m_pError = new CErrorDetail();
			m_pED = pED;
			m_pWD = pWD;
		}

		//--- Init ---//
		// Build the extent list of a file
		// -------------------------------------------------------
		// Param		volMan			Volume Manager
		//				pFile			Target File
		//				joint			Join consecutive extents
		// Return		none
		// -------------------------------------------------------
		public void Init(CVolumeManager volMan, CAllocationFile pFile, bool joint)
		{
			m_volMan = volMan;
			m_File = pFile;
			m_joint = joint;

			m_Extent_num = (uint)pFile.NumOfExtents;
			m_AD_num = 0;
			m_ExtentList_num = 0;

			for (int i = 0; i < m_Extent_num; i++)
			{
				CExtent pExtent = pFile.GetExtent(i);
				FsIfItem item = new FsIfItem();
				item.LBN = pExtent.LBN;
				item.Size = pExtent.ExtentLength;
				item.ExtSSOnly = pExtent.ExtSSOnly;
				// Source packet numbers become byte offsets at 192 bytes per packet, so SPN 10
				// gives offset 1920.
				item.SPN = (ulong)pExtent.SPN * 192;
				m_List.Add(item);
			}

			// Dependent flags and joining apply only to SSIF files with joint set. Other files
			// keep one item per extent until Attach.
			if (pFile.IsSSIFFile)
			{
				if (joint)
				{
					SetDependentFlag();
					JointDependentAndBase();
				}
			}
		}

		private void SetDependentFlag()
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				// The early break when this item's LBN is below the dependent extent's LBN expects
				// the dependent file's extents to be in ascending LBN order. Otherwise a later
				// match would be missed.
				for (int j = m_File.FileDependent.NumOfExtents, k = 0; k < j; k++)
				{
					CExtent pExtentDep = m_File.FileDependent.GetExtent(k);
					if (((FsIfItem)m_List[i]).LBN == pExtentDep.LBN)
					{
						((FsIfItem)m_List[i]).IsDependent = true;
						pExtentDep = null;
						break;
					}
					else if (((FsIfItem)m_List[i]).LBN < pExtentDep.LBN)
					{
						pExtentDep = null;
						break;
					}
					pExtentDep = null;
				}
			}
		}

		private void JointDependentAndBase()
		{
			// Walks from the end so that RemoveAt only shifts items already visited. Each merge
			// folds a dependent extent and the base extent right after it into one item, and
			// m_Extent_num drops by one to stay equal to m_List.Count.
			for (int i = m_List.Count - 1; 0 < i; i--)
			{
				if (IsConsecutiveExtent((FsIfItem)m_List[i - 1], (FsIfItem)m_List[i])
					&& IsSSIFPairExtent((FsIfItem)m_List[i - 1], (FsIfItem)m_List[i]))
				{
					((FsIfItem)m_List[i - 1]).Size += ((FsIfItem)m_List[i]).Size;
					m_List.RemoveAt(i);
					m_Extent_num--;
				}
			}
		}

		private bool IsConsecutiveExtent(FsIfItem first, FsIfItem second)
		{
			// Sizes are in bytes and LBNs in 2048-byte sectors. An extent at LBN 100 of 4096 bytes
			// is followed directly by LBN 102. A size that is not a whole number of sectors rounds
			// down here.
			if (first.LBN + (first.Size / 2048) == second.LBN)
			{
				return true;
			}
			return false;
		}

		private bool IsConsecutiveExtent(FsIfADItem first, FsIfADItem second)
		{
			if (first.LBN + (first.Size / 2048) == second.LBN)
			{
				return true;
			}
			return false;
		}

		private bool IsSSIFPairExtent(FsIfItem first, FsIfItem second)
		{
			if (first.IsDependent && !second.IsDependent)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Needs m_volMan, so Init must run before Attach.
		/// </summary>
		private bool IsLayerBreakPlace(FsIfItem first, FsIfItem second)
		{
			if (m_volMan.LayerBreakSpec
				&& first.LBN < m_volMan.LayerBreakPoint && second.LBN >= m_volMan.LayerBreakPoint)
			{
				return true;
			}
			return false;
		}

		private bool IsLayerBreakPlace(FsIfADItem first, FsIfADItem second)
		{
			if (m_volMan.LayerBreakSpec
				&& first.LBN < m_volMan.LayerBreakPoint && second.LBN >= m_volMan.LayerBreakPoint)
			{
				return true;
			}
			return false;
		}

		public void Attach()
		{
			uint size = 0;
			int limit = 0;
			int span = 1;
			bool overflow = false;
			for (int i = 0; i < m_Extent_num; )
			{
				size = ((FsIfItem)m_List[i]).Size;
				overflow = false;
				span = 1;
				// span counts the extents gathered into the current descriptor and is at least 1,
				// so the outer loop always moves forward.
				for ( /* none */; (i + span) < m_Extent_num; span++)
				{
					// A run of extents ends when joining is off, when the next extent does not
					// start where the last one ends, or when the pair crosses the layer break.
					// Extents on the two layers are never joined into one descriptor.
					if (!(m_joint && IsConsecutiveExtent((FsIfItem)m_List[i + span - 1], (FsIfItem)m_List[i + span]) && !IsLayerBreakPlace((FsIfItem)m_List[i + span- 1], (FsIfItem)m_List[i + span])))
					{
						break;
					}
					else if (size + ((FsIfItem)m_List[i + span]).Size > 1073739776)
					{
						overflow = true;
						break;
					}
					else
					{
						size += ((FsIfItem)m_List[i + span]).Size;
					}
				}

				FsIfADItem item = new FsIfADItem();
				// limit always equals i at this point, so the descriptor starts at the first
				// extent of the run.
				item.LBN = ((FsIfItem)m_List[limit]).LBN;
				item.Size = size;
				item.IsMaxADSize = overflow;
				// When extents were joined, one descriptor can cover extents with different
				// ExtSSOnly flags, so the flag is only copied when each descriptor covers exactly
				// one extent.
				if (!m_joint)
				{
					item.ExtSSOnly = ((FsIfItem)m_List[limit]).ExtSSOnly;
				}

				ADList.Add(item);

				limit += span;
				i += span;
			}
			m_AD_num = (uint)ADList.Count;

			// For an SSIF file the extent list is built from the file's own extents flagged
			// ExtSSOnly, with offsets taken from their SPN. It does not come from the joined
			// descriptors.
			if (m_File.IsSSIFFile)
			{
				for (int i = m_File.NumOfExtents, j = 0; j < i; j++)
				{
					CExtent pExtent = m_File.GetExtent(j);
					if (pExtent.ExtSSOnly)
					{
						FsIfExtentItem item = new FsIfExtentItem();
						item.LBN = pExtent.LBN;
						item.Size = pExtent.ExtentLength;
						item.Offset = (ulong)pExtent.SPN * 192;

						ExtentList.Add(item);
					}
				}
			}
			else
			{
				// For other files, offsets add up descriptor sizes, so each descriptor starts
				// where the previous one ended in the file's byte stream.
				ulong offset = 0;
				for (int i = 0; i < ADList.Count; i++)
				{
					FsIfExtentItem item = new FsIfExtentItem();
					item.LBN = ((FsIfADItem)ADList[i]).LBN;
					item.Size = ((FsIfADItem)ADList[i]).Size;
					item.Offset = offset;

					ExtentList.Add(item);

					offset += item.Size;
				}

			}
			m_ExtentList_num = (uint)ExtentList.Count;
		}

		public uint AD_num
		{
			get{ return m_AD_num; }
		}

		public uint ExtentList_num
		{
			get{ return m_ExtentList_num; }
		}
	}


	//----------------------------------------------------------------------
	// Extent Class
	//----------------------------------------------------------------------
	public class CExtent
	{
		private byte	m_byLayer;		// Layer Number
		private uint	m_nLBN;			// Extent Start Address
		private uint	m_nExtentLength;// Extent Length(Byte)
		private uint	m_nExtentSector;// Extent Length(Sector)

		private bool	m_bExtSSOnly = false;
		private uint	m_nSPN = 0;

		private bool	mLongJumpCandidate = false;
		private bool	mLayerBreakCandidate = false;

		private ulong	mATCFirst = 0;
		private ulong	mATCLast = 0;

		public bool IsLongJumpCandidate
		{
			get { return mLongJumpCandidate; }
			set { mLongJumpCandidate = value; }
		}
		public bool IsLayerBreakCandidate
		{
			get { return mLayerBreakCandidate; }
			set { mLayerBreakCandidate = value; }
		}
		public ulong ATCFirst
		{
			get { return mATCFirst; }
			set { mATCFirst = value; }
		}
		public ulong ATCLast
		{
			get { return mATCLast; }
			set { mATCLast = value; }
		}

		//--- CExtent ---//
		// Constructor Function
		// -------------------------------------------------------
		// Param		byLayer			Layer Number
		//				nLBN			Extent Start Address
		//				nExtentLength	Extent Length(Byte)
		//				nExtentSector	Extent Length(Sector)
		// Return		none		
		// -------------------------------------------------------
		public CExtent(byte byLayer, uint nLBN, uint nExtentLength, uint nExtentSector)
		{
			m_byLayer = byLayer;
			m_nLBN = nLBN;
			m_nExtentLength = nExtentLength;
			m_nExtentSector = nExtentSector;

			m_bExtSSOnly = false;
			m_nSPN = 0;

			mLongJumpCandidate = false;
			mLayerBreakCandidate = false;
		}

		public CExtent(byte byLayer, uint nLBN, uint nExtentLength, uint nExtentSector,
			bool bExtSSOnly, uint nSPN
		)
		{
			m_byLayer = byLayer;
			m_nLBN = nLBN;
			m_nExtentLength = nExtentLength;
			m_nExtentSector = nExtentSector;

			m_bExtSSOnly = bExtSSOnly;
			m_nSPN = nSPN;

			mLongJumpCandidate = false;
			mLayerBreakCandidate = false;
		}


		//--- get Layer Property ---//
		// -------------------------------------------------------
		// Param		byLayer		Layer Number
		// Return		byte		set Layer Number
		// -------------------------------------------------------
		public byte Layer
		{
			get{ return m_byLayer; }
			set{ m_byLayer = value; }
		}

		//--- get LBN Property ---//
		// -------------------------------------------------------
		// Param		LBN			Extent Start Address
		// Return		uint		Extent Start Address
		// -------------------------------------------------------
		public uint LBN
		{
			get{ return m_nLBN; }
			set{ m_nLBN = value; }
		}
		//--- get Extent Length Property ---//
		// -------------------------------------------------------
		// Param		uint		Extent Length(Byte)
		// Return		uint		Extent Length(Byte)
		// -------------------------------------------------------
		public uint ExtentLength
		{
			get{ return m_nExtentLength; }
			set{ m_nExtentLength = value; }
		}

		//--- get Extent Length Property --//
		// -------------------------------------------------------
		// Param		uint		Extent Length(Sector)
		// Return		uint		Extent Length(Sector)
		// -------------------------------------------------------
		public uint ExtentSector
		{
			get{ return m_nExtentSector; }
			set{ m_nExtentSector = value; }
		}

		public bool ExtSSOnly
		{
			get{ return m_bExtSSOnly; }
			set{ m_bExtSSOnly = value; }
		}

		public uint SPN
		{
			get{ return m_nSPN; }
			set{ m_nSPN = value; }
		}


		/// <summary>
		/// Despite its name, this copies from pExtent into this object, including the private
		/// candidate flags and ATC values.
		/// </summary>
		public void CopyTo(CExtent pExtent)
		{
			m_byLayer            = pExtent.Layer;
			m_nLBN               = pExtent.LBN;
			m_nExtentLength      = pExtent.ExtentLength;
			m_nExtentSector      = pExtent.ExtentSector;
			m_bExtSSOnly         = pExtent.ExtSSOnly;
			m_nSPN               = pExtent.SPN;
			mLongJumpCandidate   = pExtent.mLongJumpCandidate;
			mLayerBreakCandidate = pExtent.mLayerBreakCandidate;
			mATCLast             = pExtent.mATCLast;
			mATCFirst            = pExtent.mATCFirst;
		}

	}

	//----------------------------------------------------------------------
	// ClipFileInfo Class
	//----------------------------------------------------------------------
	public class CClipFileInfo
	{
		public string m_pImfFolder;		// IMF Folder Name("", "CPI1/";"CPI2/";....)
		public uint m_nRecRate;			// Source Recording Rate(Byte/Sec)
		public MuxBase.DbInformation_SeenFromClip m_clpi;	// PiP Clip Infomation
		public ushort m_cpsUnitNo;		// CPS Unit number
		public byte m_cpsSkbNo;			// CPS Skb number
		public byte m_cpsSegNo;			// MBSeg number
		public byte m_cpsValNo;			// Valid Period number
		public bool m_isPlain;			// Plain / Encrypet
		public byte m_cpi;

		//--- CClipFileInfo ---//
		// Constructor Function
		// -------------------------------------------------------
		public CClipFileInfo()
		{
			m_pImfFolder = "";
			m_cpsUnitNo = 0;
			m_cpsSkbNo = 0;
			m_cpsSegNo = 0;
			m_cpsValNo = 0;
			m_isPlain = true;
			m_cpi = 0;
			m_clpi = null;
		}
	}


	//----------------------------------------------------------------------
	// FileInfo Class
	//----------------------------------------------------------------------
	public class CBaseFile
	{
		private byte	m_byType;		// File Type
		private uint	m_nFileId;		// File Id(File:No, Directory:No)
		private long	m_n64FileSize;	// File Size
		private string	m_pFileName;	// File Name
		private string	m_pFilePath;	// File Real Path Name
		private string	m_pFileExt;		// File Extention
		private DateTime m_dCreationDate; // the creation date
		private DateTime m_dModificationDate;
		private DateTime m_dAccessDate;
		private bool	m_bCreationDateValid;
		private bool	m_bModificationDateValid;
		private bool	m_bAccessDateValid;

		private uint	m_attrMask;
		private uint	m_attrFlags;
		public	enum	FILE_CHARACTERISTICS : int
		{
			FILE_CHAR_UNKNOWN	= 0x00, // unknown file type
			FILE_CHAR_DIRECTORY	= 0x01, // directory
			FILE_CHAR_FILE		= 0x02, // file
		};

		//--- CBaseFile ---//
		// Constructor Function
		// -------------------------------------------------------
		// Param		byFileType	FILE_CHAR_UNKNOWN = 0x00 unknown file type
		//								FILE_CHAR_DIRECTORY = 0x01 directory
		//								FILE_CHAR_FILE = 0x02 file
		//				nId			file or Dir ID	Inner Managed ID
		//				n64FileSize	Files Size
		//				pFileName	File Name
		//				pFilePath	Real File Path Name
		//				pFileExt	File Extention
		// Return		none		
		// -------------------------------------------------------
		public CBaseFile(byte byFileType, uint nId, long nFileSize, 
			string pFileName, string pFilePath, string pFileExt)
		{
			m_bCreationDateValid     = false;
			m_bModificationDateValid = false;
			m_bAccessDateValid       = false;

			m_byType = byFileType;
			m_nFileId = nId;
			m_n64FileSize = nFileSize;
			m_pFileName = pFileName;
			m_pFilePath = pFilePath;
			m_pFileExt = pFileExt;
			m_attrMask = 0;
			m_attrFlags = 0;
		}

		//--- FileType ---//
		// -------------------------------------------------------
		// Param		byte		byFileType
		//							FILE_CHAR_UNKNOWN = 0x00 unknown file type
		//							FILE_CHAR_DIRECTORY = 0x01 directory
		//							FILE_CHAR_FILE = 0x02 file
		// Return		byte		byFileType
		//							FILE_CHAR_UNKNOWN = 0x00 unknown file type
		//							FILE_CHAR_DIRECTORY = 0x01 directory
		//							FILE_CHAR_FILE = 0x02 file
		// -------------------------------------------------------
		public byte FileType
		{
			get{ return m_byType; }
			set{ m_byType = value; }
		}

		//--- FileId ---//
		// -------------------------------------------------------
		// Param		uint		nFileId		File ID
		// Return		uint		nFileId		File ID
		// -------------------------------------------------------
		public uint FileId
		{
			get{ return m_nFileId; }
			set{ m_nFileId = value; }
		}

		//--- FileSize ---//
		// -------------------------------------------------------
		// Param		long		n64FileSize	File Size
		// Return		long		n64FileSize	File Size
		// -------------------------------------------------------
		public long FileSize
		{
			get{ return m_n64FileSize; }
			set{ m_n64FileSize = value; }
		}

		//--- FileName ---//
		// -------------------------------------------------------
		// Param		string		pFileName	File Name
		// Return		string		pFileName	File Name
		// -------------------------------------------------------
		public string FileName
		{
			get{ return m_pFileName; }
			set{ m_pFileName = value; }
		}

		//--- FilePath ---//
		// -------------------------------------------------------
		// Param		string		pFileName	Real File Path Name
		// Return		string		pFileName	Real File Path Name
		// -------------------------------------------------------
		public string FilePath
		{
			get{ return m_pFilePath; }
			set{ m_pFilePath = value; }
		}

		//--- FileExt ---//
		// -------------------------------------------------------
		// Param		string		pFileExt	File Extention
		// Return		string		pFileExt	File Extention
		// -------------------------------------------------------
		public string FileExt
		{
			get{ return m_pFileExt; }
			set{ m_pFileExt = value; }
		}

		public DateTime CreationDate
		{
			get { return m_dCreationDate; }
			// Setting a date also marks it valid. Clearing the flag alone keeps the old value.
			set {
				m_dCreationDate = value;
				m_bCreationDateValid = true;
			}
		}
		public DateTime ModificationDate
		{
			get { return m_dModificationDate; }
			set {
				m_dModificationDate = value;
				m_bModificationDateValid = true;
			}
		}
		public DateTime AccessDate
		{
			get { return m_dAccessDate; }
			set {
				m_dAccessDate = value;
				m_bAccessDateValid = true;
			}
		}

		public bool IsCreationDateValid
		{
			get { return m_bCreationDateValid; }
			set { m_bCreationDateValid = value; }
		}
		public bool IsModificationDateValid
		{
			get { return m_bModificationDateValid; }
			set { m_bModificationDateValid = value; }
		}
		public bool IsAccessDateValid
		{
			get { return m_bAccessDateValid; }
			set { m_bAccessDateValid = value; }
		}

		public uint AttrMask
		{
			get { return m_attrMask; }
			set { m_attrMask = value; }
		}
		public uint AttrFlags
		{
			get { return m_attrFlags; }
			set { m_attrFlags = value; }
		}
	}

	//----------------------------------------------------------------------
	// DirInfo Class
	//----------------------------------------------------------------------
	public class CAllocationDirectory : CBaseFile
	{
		private int		m_nNumOfAllFiles;		// Files Number(Sub Dirs)
		private int		m_nNumOfAllDirectories;	// Directorys Number(Sub Dirs)
		private int		m_nNumOfFiles;		// Files Number
		private int		m_nNumOfDirectories;// Directorys Number
		private ArrayList	m_pChild;			// Child Files and Dir
		private CBaseFile	m_pParentDir;		// Parent Dir

		private string	m_pathInImage;

		//--- CAllocationDirectory ---//
		// Constructor Function
		// -------------------------------------------------------
		// Param		uint		nFileId		Directory ID
		//				string		pFileName	Directory Name
		//				CBaseFile	pParentDir	Parent Dir
		// Return		none		
		// -------------------------------------------------------
		public CAllocationDirectory(uint nFileId, string pFileName, CBaseFile pParentDir)
			: base(1, nFileId, 0, 
				 pFileName, null,  null)
		{
			m_nNumOfAllFiles = 0;
			m_nNumOfAllDirectories = 0;
			m_nNumOfFiles = 0;
			m_nNumOfDirectories = 0;

			// The parent must be set before SetPathInImage, which walks up through it.
			m_pParentDir = pParentDir;
			m_pChild = new ArrayList();

			SetPathInImage();
		}

		//--- NumOfAllFilesAndDirectories ---//
		// -------------------------------------------------------
		// Param		none	
		// Return		int		number of Child(Files and Dirs, Sub Dirs included)
		// -------------------------------------------------------
		public int NumOfAllFilesAndDirectories
		{
			get{ return m_nNumOfAllFiles + m_nNumOfAllDirectories;  }
		}
		public int NumOfAllFiles
		{
			get{ return m_nNumOfAllFiles; }
		}
		public int NumOfAllDirectories
		{
			get{ return m_nNumOfAllDirectories; }
		}

		//--- NumOfFilesAndDirectories ---//
		// -------------------------------------------------------
		// Param		none	
		// Return		int		number of Child(Files and Dirs)
		// -------------------------------------------------------
		public int NumOfFilesAndDirectories
		{
			get{ return m_nNumOfFiles + m_nNumOfDirectories;  }
		}
		public int NumOfFiles
		{
			get{ return m_nNumOfFiles; }
		}
		public int NumOfDirectories
		{
			get{ return m_nNumOfDirectories; }
		}

		//--- Child ---//
		// -------------------------------------------------------
		// Param		none	
		// Return		ArrayList	Child Files and Dirs
		// -------------------------------------------------------
		public ArrayList Child
		{
			get{ return m_pChild;	}
		}

		//--- ParentDir ---//
		// -------------------------------------------------------
		// Param		none	
		// Return		CBaseFile	Parent Dir
		// -------------------------------------------------------
		public CBaseFile ParentDir
		{
			get{ return m_pParentDir;	}
		}

		//--- PathInImage ---//
		// -------------------------------------------------------
		// Param		none	
		// Return		string		Path In Image
		// -------------------------------------------------------
		public string PathInImage
		{
			get{ return m_pathInImage; }
		}

		//--- Functions ---//
		public bool IsBackUpDirectory
		{
			get
			{
				if (null == m_pathInImage)
				{
					return false;
				}
				else if( m_pathInImage.IndexOf("\\BDMV\\BACKUP") == 0
					|| m_pathInImage.IndexOf("\\AACS\\DUPLICATE") == 0
					|| m_pathInImage.IndexOf("\\CERTIFICATE\\BACKUP") == 0
				)
				{
					return true;
				}
				return false;
			}
		}
		public bool IsAACSDirectory
		{
			get
			{
				if(m_pathInImage == null) 
				{
					return false;
				}
				else if (String.Compare(m_pathInImage, "\\AACS") == 0
					|| String.Compare(m_pathInImage, "\\AACS\\DUPLICATE") == 0)
				{
					return true;
				}
				return false;
			}
		}
		public bool IsCertDirectory
		{
			get
			{
				if(m_pathInImage == null) 
				{
					return false;
				}
				else if (String.Compare(m_pathInImage, "\\CERTIFICATE") == 0
					|| String.Compare(m_pathInImage, "\\CERTIFICATE\\BACKUP") == 0)
				{
					return true;
				}
				return false;
			}
		}
		public bool IsStreamDirectory
		{
			get
			{
				if(m_pathInImage == null) 
				{
					return false;
				}
				else if (String.Compare(m_pathInImage, "\\BDMV\\STREAM") != 0) return false;
				return true;
			}
		}
		public bool IsSSIFDirectory
		{
			get
			{
				if(m_pathInImage == null)
				{
					return false;
				}
				else if (String.Compare(m_pathInImage, "\\BDMV\\STREAM\\SSIF") != 0) return false;
				return true;
			}
		}

		//--- AddFile ---//
		// Add Files to Dir Child
		// -------------------------------------------------------
		public void AddFile(CBaseFile pFile)
		{
			m_pChild.Add(pFile);

			m_nNumOfFiles++;
			m_nNumOfAllFiles++;
			if (this.IsStreamDirectory)
			{
				if (String.Compare(pFile.FileExt, ".m2ts") == 0)
				{
					((CAllocationFile)pFile).IsStreamFile = true;
				}
			}
			if (this.IsSSIFDirectory)
			{
				if (String.Compare(pFile.FileExt, ".ssif") == 0)
				{
					((CAllocationFile)pFile).IsSSIFFile = true;
				}
			}
			((CAllocationFile)pFile).IsBackUpFile = this.IsBackUpDirectory;
			((CAllocationFile)pFile).IsAACSFile = this.IsAACSDirectory;
			// CPS unit numbers are read only from .cci files in an AACS folder.
			if(IsAACSDirectory == true && String.Compare(pFile.FileExt, ".cci") == 0)
				((CAllocationFile)pFile).CpsUnitNo = CCPInfo.GetCCICPSUnitNo(pFile.FileName);

			// This folder's own total was already raised above, and only the ancestors are raised
			// here. A parent that is not a CAllocationDirectory makes the cast throw.
			CAllocationDirectory pParentDir = (CAllocationDirectory)m_pParentDir;
			while(pParentDir != null)
			{
				pParentDir.m_nNumOfAllFiles++;
				pParentDir = (CAllocationDirectory)pParentDir.m_pParentDir;
			}
		}

		//--- AddDirectory ---//
		// Add Directorys to Dir Child
		// -------------------------------------------------------
		public void AddDirectory(CBaseFile pDir)
		{
			m_pChild.Add(pDir);

			m_nNumOfDirectories++;
			m_nNumOfAllDirectories++;

			// Same upward count as AddFile, but for directory totals.
			CAllocationDirectory pParentDir = (CAllocationDirectory)m_pParentDir;
			while(pParentDir != null)
			{
				pParentDir.m_nNumOfAllDirectories++;
				pParentDir = (CAllocationDirectory)pParentDir.m_pParentDir;
			}
		}

		//--- GetDirectoryOrFile ---//
		// Get the Directory or File;Offset by Child's Number
		// -------------------------------------------------------
		// Param		nIdx			Child's Number
		// Return		CBaseFile		Child Dir or File
		// -------------------------------------------------------
		public CBaseFile GetDirectoryOrFile(int nIdx)
		{
			// An index out of range returns null instead of throwing.
			if (nIdx < 0) return null;
			if (nIdx < NumOfFilesAndDirectories)
			{
				return (CBaseFile)m_pChild[nIdx];
			}
			return null;
		}

		// - SetPathInImage -
		void SetPathInImage()
		{
			m_pathInImage = "";
			if (FileName == null)
			{
				return;
			}
			string path = String.Copy(FileName);
			path = path.Insert(0, "\\");
			CBaseFile parentDir = m_pParentDir;
			// A chain with no FileId 0 runs to the top parent. The path is fixed at construction,
			// so later renames of this folder or its parents do not change it.
			while (parentDir != null && parentDir.FileId != 0)
			{
				if (parentDir.FileName == null)
				{
					return;
				}
				path = path.Insert(0, parentDir.FileName);
				path = path.Insert(0, "\\");
				if (parentDir.FileType == (byte)FILE_CHARACTERISTICS.FILE_CHAR_DIRECTORY)
				{
					parentDir = ((CAllocationDirectory)parentDir).ParentDir;
				}
				else
				{
					parentDir = ((CAllocationFile)parentDir).ParentDir;
				}
			}
			m_pathInImage = path;
		}

	}
}

/*
 * Holds an in-memory tree of directories and files rooted at directory id 0, a list of physical
 * allocation groups that refer to files in that tree, and the sector counts used to lay out a disc
 * volume. Callers build the tree with AddDirectory and AddFile (parents first), attach extents
 * with AddExtent, and order files physically with AddPhysicalFileGroup. They then size the
 * metadata (CalcMetaDataSectors or its AED variant), the UID mapping data and the per-layer file
 * areas. The layout getters combine those stored counts, so they must run after the sizing calls.
 * Lookups by id are recursive depth-first walks that return the first match.
 */
using System.Collections;
using System.Collections.Generic;
using MuxCommon;
using MuxBase;

namespace FSCommon
{
	public class CVolumeManager : CMuxBase
	{
		/// <summary>
		/// Null until SetError is called; AddPhysicalFileGroup and InsertContentHashFile report
		/// through it, and AddFile hands it to each new file, so it must be set before those calls.
		/// </summary>
		private CErrorDetail m_pError;
		
		// Volume and File Structure
		private byte m_byNumOfLayers;
		/// <summary>
		/// Sector count placed before the logical volume in GetVolumeSpaceLength and at the start
		/// of layer 0 in GetLayerLength.
		/// </summary>
		private uint m_nVolumeStructure;
		/// <summary>
		/// CalcMetaDataSectors and CalcMetaDataSectorsAED always write the same value here and into
		/// m_nMetadataMirrorFile.
		/// </summary>
		private uint m_nMetadataFile;
		private uint m_nUIDMappingDataFile;
		/// <summary>
		/// Accumulated file sectors for layer 0; CalcTotalFileSector rounds it up to a 32-sector
		/// multiple and stores it back.
		/// </summary>
		private uint m_nFiles_0;
		private uint m_nMetadataMirrorFile;
		/// <summary>
		/// Layer-1 counterpart of m_nFiles_0, rounded the same way by CalcTotalFileSector.
		/// </summary>
		private uint m_nFiles_1;
		private uint m_nRserveVolumeStructure;

		private string m_pVolumeId;
		private string m_pVolumeSetId;
		private string m_AppId;
		private string m_ImpId;
		private string m_ImpUse;
		private string m_pLogicalId;
		private string m_pFileSetId;
		private System.DateTime m_dRecordingDate;
		private bool m_bRecordingDateValid;
		private byte m_nMirrorLayerNo;
		/// <summary>
		/// Nullable so that "never assigned" can be told apart from id 0; IsMirrorSpec becomes true
		/// as soon as any value is set, including 0.
		/// </summary>
		private uint? m_nMirrorBeforeID = null;
        public bool IsMirrorSpec
        {
            get { return m_nMirrorBeforeID != null; }
        }
		private uint m_nMirrorLBN;
	    /// <summary>
	    /// Created in the constructor with id 0, no name and no parent, and never replaced, so the
	    /// recursive walks can start from it without a null check.
	    /// </summary>
	    private CAllocationDirectory   m_pLogicalRoot;
	    /// <summary>
	    /// Holds CPhysicalAllocationInfo items in the order they were added; GetPhysicalFileList
	    /// flattens them in this order, which is the order IsLayerOver walks.
	    /// </summary>
	    private ArrayList  m_pPhysicalGroup;
		private MuxDriveType m_driveType;

		// for SPAN function
		private bool m_layerBreakSpec;
		/// <summary>
		/// Read only by IsLayerOver here: when set, reaching the layer-break file as the target
		/// itself does not count as crossing the break.
		/// </summary>
		private bool m_layerBreakOver;
		private uint m_layerBreakFileID;
		private uint m_layerBreakStcID;
		private uint m_layerBreakPTS;
		private uint m_layerBreakRange;
		private uint m_layerBreakPoint;

		/// <summary>
		/// Stored for callers; no method here reads it.
		/// </summary>
		private uint m_layerMaxSize;

        /// <summary>
        /// Set only by CalcMetaDataSectorsAED and never cleared, so it stays true even if
        /// CalcMetaDataSectors is called afterwards.
        /// </summary>
        private bool m_bADisAED;

		//==============================================
		public CVolumeManager(ErrorDelegate pED, WarningDelegate pWD) : base(pED, pWD)
		{
			m_pError = null;
			m_pVolumeId = null;
			m_pVolumeSetId = null;
			m_AppId = null;
			m_ImpId = null;
			m_ImpUse = null;
			m_pLogicalId = null;
			m_pFileSetId = null;
			m_pLogicalRoot = null;
            m_driveType = MuxDriveType.BDR_SEQ_SRM;

			//==============================================
			// Volume and File Structure
			m_byNumOfLayers = 0; // 0 = (Single Layer), 1 = (Dual Layer)
			// Default size of the volume-structure area; the reserve area below gets the same
			// default.
			m_nVolumeStructure = 288;
			m_nMetadataFile = 0;
			m_nFiles_0 = 0;
			m_nUIDMappingDataFile = 0; // Unique ID Mapping Data File
			m_nMetadataMirrorFile = 0;
			m_nFiles_1 = 0;
			m_nRserveVolumeStructure = 288;

			m_nMirrorLayerNo = 0;
			m_bRecordingDateValid = false; // 2016-10-03 追加 RecordingDateValidフラグを初期化

			// The root uses id 0, which is why SearchDirectory(0) returns it directly and
			// GetLogicalFilePath stops climbing at id 0.
			m_pLogicalRoot = new CAllocationDirectory(0, null, null);
			m_pPhysicalGroup = new ArrayList();
            m_bADisAED = false;
		}

		//
		// Properties
		//
		public byte NumOfLayers
		{
			get { return m_byNumOfLayers; }
			set { m_byNumOfLayers = value; }
		}
		public uint VolumeStructure
		{
			get { return m_nVolumeStructure; }
			set { m_nVolumeStructure = value; }
		}
		public uint MetadataFile
		{
			get { return m_nMetadataFile; }
			set { m_nMetadataFile = value; }
		}
		public uint UIDMappingDataFile
		{
			get { return m_nUIDMappingDataFile; }
			set { m_nUIDMappingDataFile = value; }
		}
		public uint MetadataMirrorFile
		{
			get { return m_nMetadataMirrorFile; }
			set { m_nMetadataMirrorFile = value; }
		}
		public uint Files0
		{
			get { return m_nFiles_0; }
			set { m_nFiles_0 = value; }
		}
		public uint Files1
		{
			get { return m_nFiles_1; }
			set { m_nFiles_1 = value; }
		}
		public uint RserveVolumeStructure
		{
			get { return m_nRserveVolumeStructure; }
			set { m_nRserveVolumeStructure = value; }
		}
		public string VolumeID
		{
			get { return m_pVolumeId; }
			set { m_pVolumeId = value; }
		}
		public string VolumeSetID
		{
			get { return m_pVolumeSetId; }
			set { m_pVolumeSetId = value; }
		}
		public string ApplicationID
		{
			get { return m_AppId; }
			set { m_AppId = value; }
		}
		public string ImplementationID
		{
			get { return m_ImpId; }
			set { m_ImpId = value; }
		}
		public string ImplementationUse
		{
			get { return m_ImpUse; }
			set { m_ImpUse = value; }
		}
		public string LogicalVolumeID
		{
			get { return m_pLogicalId; }
			set { m_pLogicalId = value; }
		}
		public string FileSetID
		{
			get { return m_pFileSetId; }
			set { m_pFileSetId = value; }
		}
		public System.DateTime RecordingDate
		{
			get { return m_dRecordingDate; }
			set { m_dRecordingDate = value; }
		}
		public bool IsRecordingDateValid
		{
			get { return m_bRecordingDateValid; }
			set { m_bRecordingDateValid = value; }
		}
		public byte MirrorLayerNo
		{
			get { return m_nMirrorLayerNo; }
			set { m_nMirrorLayerNo = value; }
		}
		public uint? MirrorBeforeID
		{
			get { return m_nMirrorBeforeID; }
			set { m_nMirrorBeforeID = value; }
		}
		public uint MirrorLBN
		{
			get { return m_nMirrorLBN; }
			set { m_nMirrorLBN = value; }
		}
		public CAllocationDirectory LogicalRoot
		{
			get { return m_pLogicalRoot; }
		}
		public ArrayList  PhysicalGroupList
		{
			get { return m_pPhysicalGroup; }
		}
		public MuxDriveType DriveType
		{
			get { return m_driveType; }
			set { m_driveType = value; }
		}

		//
		// for SPAN function
		//
		public bool LayerBreakSpec
		{
			get { return m_layerBreakSpec; }
			set { m_layerBreakSpec = value; }
		}
		public bool LayerBreakOver
		{
			get { return m_layerBreakOver; }
			set { m_layerBreakOver = value; }
		}
		public uint LayerBreakFileID
		{
			get { return m_layerBreakFileID; }
			set { m_layerBreakFileID = value; }
		}
		public uint LayerBreakStcID
		{
			get { return m_layerBreakStcID; }
			set { m_layerBreakStcID = value; }
		}
		public uint LayerBreakPTS
		{
			get { return m_layerBreakPTS; }
			set { m_layerBreakPTS = value; }
		}
		public uint LayerBreakRange
		{
			get { return m_layerBreakRange; }
			set { m_layerBreakRange = value; }
		}
		public uint LayerBreakPoint
		{
			get { return m_layerBreakPoint; }
			set { m_layerBreakPoint = value; }
		}
		public uint LayerMaxSize
		{
			get { return m_layerMaxSize; }
			set { m_layerMaxSize = value; }
		}
        public bool IsAED
        {
            get { return m_bADisAED; }
        }
		//
		// Methods
		//
		public void SetError(CErrorDetail pError)
		{
			m_pError = pError;
		}

		public void SetDriveType(MuxDriveType type)
		{
			m_driveType = type;
		}

		public CAllocationDirectory GetLogicalRootDirectory()
		{
			return m_pLogicalRoot;
		}

		public uint GetNumOfAllFiles()
		{
			// The count comes from the root directory and is narrowed to uint.
			return (uint)m_pLogicalRoot.NumOfAllFiles;
 		}

		/// <summary>
		/// Flattens all groups into a new list, group by group and in each group's own file order;
		/// with no groups the result is an empty list. The list is a fresh container, so clearing
		/// it leaves the groups untouched.
		/// </summary>
		public ArrayList GetPhysicalFileList()
		{
			ArrayList pFileList;
			uint i;
			uint j;
			CPhysicalAllocationInfo pPhyInfo;

			if(m_pPhysicalGroup == null){
				return null;
			}

			pFileList = new ArrayList();
		
			for(i=0; i<m_pPhysicalGroup.Count; i++){
				pPhyInfo = (CPhysicalAllocationInfo)m_pPhysicalGroup[(int)i];
				for(j=0; j<pPhyInfo.NumOfFiles; j++){
					pFileList.Add(pPhyInfo.GetFile((int)j));
			}
		}
			
			return pFileList;
		}


		/// <summary>
		/// The parent must already be in the tree, so directories have to be added top-down; an
		/// unknown parent id returns null and nothing is added.
		/// </summary>
		public CAllocationDirectory AddDirectory(uint nParentDirId, uint nDirId, string pFilename)
		{
			CAllocationDirectory pParent = SearchDirectory(nParentDirId);
			CAllocationDirectory pAllocDir;

			if(pParent != null){
				pAllocDir = new CAllocationDirectory(nDirId, pFilename, pParent);
				if(pAllocDir == null){
					return null;
				}
				pParent.AddDirectory(pAllocDir);
				return pAllocDir;
			}

			return null;
		}


		/// <summary>
		/// Returns null when the parent id is unknown. Otherwise the file is created, given the
		/// shared error object, initialised, and appended to its parent.
		/// </summary>
		public CAllocationFile AddFile(uint nParentDirId, 
										uint nFileId, 
										string pFilename,
										string pFilePath,
										string pImfFolder)
		{
			long len = 0;
			System.IO.FileInfo info;
			CAllocationFile pAllocFile;
			string szExt;

			CAllocationDirectory pParent = SearchDirectory(nParentDirId);

			if(pParent != null)
			{
				szExt = System.IO.Path.GetExtension(pFilename);
				// GetExtension yields null only for a null name; this keeps szExt a usable string
				// for the compare below and the file constructor.
				if(szExt == null)
				{
					szExt = "";
				}

				// The size is read from disk unless the file is a .ssif (case-insensitive) inside
				// a directory flagged as an SSIF directory; such files keep length 0 and their
				// path is not opened. Every other path must exist, or FileInfo.Length throws.
				if(!pParent.IsSSIFDirectory || (string.Compare(szExt, ".ssif", true)!= 0))
				{
					info = new System.IO.FileInfo(pFilePath);
					len = (long)info.Length;
				}

				pAllocFile = new CAllocationFile(nFileId, len, pFilename, pFilePath, szExt, pParent, pImfFolder);

				pAllocFile.SetError(m_pError);
				pAllocFile.Init();

				pParent.AddFile(pAllocFile);
				return pAllocFile;
			}
			return null;
		}


		/// <summary>
		/// Searches the whole tree; returns false when the id is unknown, otherwise the file's own
		/// AddExtent result.
		/// </summary>
		public bool AddExtent(uint nFileId, byte byLayer, uint nLBN, uint nLength, uint nSectors)
		{
			CAllocationFile pFile = SearchFile(nFileId, m_pLogicalRoot);
			if(pFile != null)
			{
				return pFile.AddExtent(byLayer, nLBN, nLength, nSectors);
			}
			return false;
		}



		/// <summary>
		/// nFileId must hold at least nCount ids. On the first unknown id the error is reported and
		/// the group is not added, but files already visited in this call keep their new GroupType.
		/// </summary>
		public bool AddPhysicalFileGroup(byte byAllocationType, int nCount, uint[] nFileId)
		{
			CAllocationFile pFile;
			CPhysicalAllocationInfo pPhyAllocInfo;
			ushort i;
			string szMes = null;

			if(nCount <= 0){
				return false;
			}

			pPhyAllocInfo = new CPhysicalAllocationInfo(byAllocationType);
			if(pPhyAllocInfo == null){
				return false;
			}

			for(i=0; i<nCount; i++){
				pFile = SearchFile(nFileId[i]);
				if(pFile != null){
					pFile.GroupType = byAllocationType;
					pPhyAllocInfo.AddFile(pFile);
				}
				else
				{
					szMes = string.Format("Undefined FileID({0}) in <Logical_dir_struct>.", nFileId[i]);
					m_pError.SetErrorList(MuxStatusCode.INVALID_PLAYLIST_FORMAT,this,szMes);
					
					return false;
				}
			}

			m_pPhysicalGroup.Add(pPhyAllocInfo);
			return true;
		}



		/// <summary>
		/// Id 0 is the root; any other id is searched depth-first from the root, and a miss returns
		/// null.
		/// </summary>
		private CAllocationDirectory SearchDirectory(uint nDirId)
		{
			if(nDirId == 0){
				return m_pLogicalRoot;
			}
			return SearchDirectory(nDirId, m_pLogicalRoot);
		}


		/// <summary>
		/// FileType 1 marks a directory here; files are skipped. Children are checked in order and
		/// a subdirectory is descended into only when it has subdirectories of its own.
		/// </summary>
		private CAllocationDirectory SearchDirectory(uint nDirId, CAllocationDirectory pParent)
		{
			uint i;
			int nType;
			CAllocationDirectory pAllocDir;
			CBaseFile pDirFile;

			for(i=0; i<pParent.NumOfFilesAndDirectories; i++){
				pDirFile = pParent.GetDirectoryOrFile((int)i);
				if(pDirFile != null){
					nType = pDirFile.FileType;
					if(nType == 1){
						pAllocDir = (CAllocationDirectory)pDirFile;
						if(pAllocDir != null){
							if(pAllocDir.FileId == nDirId){
								return pAllocDir;
							}
							if(pAllocDir.NumOfDirectories > 0){
								pAllocDir = SearchDirectory(nDirId, pAllocDir);
								if(pAllocDir != null){
									return pAllocDir;
								}
							}
						}
					}
				}
			}
			return null;
		}
		//==============================================################################================================================
		public CAllocationFile SearchFile(uint nFileId) 
		{
			return SearchFile(nFileId, m_pLogicalRoot);
		}
		//==============================================================================================================================
		private CAllocationFile SearchFile(uint nFileId, CAllocationDirectory pParent)
		{
			uint i;
			int nType;
			CAllocationFile  pAllocFile = null;
			CAllocationDirectory pAllocDir;
			CBaseFile pDirFile;

			for(i=0; i<pParent.NumOfFilesAndDirectories; i++){

				pDirFile = pParent.GetDirectoryOrFile((int)i);
				if(pDirFile != null){
					nType = pDirFile.FileType;
					if(nType == 2){
						pAllocFile = (CAllocationFile)pDirFile;
						if(pAllocFile.FileId == nFileId){
							return pAllocFile;
						}
					}
					else{
						pAllocDir = (CAllocationDirectory)pDirFile;
						if(pAllocDir != null){
							pAllocFile = SearchFile(nFileId, pAllocDir);
							if(pAllocFile != null){
								return pAllocFile;
							}
						}
					}
				}
			}
			return null;
		}
		
		//==============================================================================================================================
		public int GetLogicalFileList(List<CAllocationFile> list)
		{
			return GetLogicalFileList(list, m_pLogicalRoot);
		}
		//==============================================================================================================================
		public int GetLogicalFileList(List<CAllocationFile> list, CAllocationDirectory parent)
		{
			for(uint i=0; i< parent.NumOfFilesAndDirectories; i++)
			{
				CBaseFile pDirFile = parent.GetDirectoryOrFile((int)i);
				if(pDirFile != null)
				{
					if(pDirFile.FileType == 2)
					{
						list.Add((CAllocationFile)pDirFile);
					}
					else
					{
						GetLogicalFileList(list, (CAllocationDirectory)pDirFile);
					}
				}
			}
			return list.Count;
		}
		//==============================================================================================================================
		public int GetLogicalFileIDs(System.Collections.ArrayList IDs)
		{
			return GetLogicalFileIDs(IDs, m_pLogicalRoot);
		}
		//==============================================================================================================================
		public int GetLogicalFileIDsWithoutClipOfSSIF(System.Collections.ArrayList IDs)
		{
			return GetLogicalFileIDsWithoutClipOfSSIF(IDs, m_pLogicalRoot);
		}
		//==============================================================================================================================
		private int GetLogicalFileIDs(System.Collections.ArrayList IDs, CAllocationDirectory pParent)
		{
			for(uint i=0; i< pParent.NumOfFilesAndDirectories; i++)
			{
				CBaseFile pDirFile = pParent.GetDirectoryOrFile((int)i);
				if(pDirFile != null)
				{
					if(pDirFile.FileType == 2)
					{
						IDs.Add(System.Convert.ToString(pDirFile.FileId));
					}
					else
					{
						GetLogicalFileIDs(IDs, (CAllocationDirectory)pDirFile);
					}
				}
			}
			return IDs.Count;
		}
		//==============================================================================================================================
		private int GetLogicalFileIDsWithoutClipOfSSIF(System.Collections.ArrayList IDs, CAllocationDirectory pParent)
		{
			for(uint i=0; i< pParent.NumOfFilesAndDirectories; i++)
			{
				CBaseFile pDirFile = pParent.GetDirectoryOrFile((int)i);
				if(pDirFile != null)
				{
					if(pDirFile.FileType == 2)
					{
						CAllocationFile file = (CAllocationFile)pDirFile;

						// Clipの場合
						if((file.IsStreamFile && GetSSIFFileFromClip(file, m_pLogicalRoot) == null)
							|| !file.IsStreamFile)
						{
							IDs.Add(System.Convert.ToString(pDirFile.FileId));
						}
					}
					else
					{
						GetLogicalFileIDsWithoutClipOfSSIF(IDs, (CAllocationDirectory)pDirFile);
					}
				}
			}
			return IDs.Count;
		}

		//
		public string GetLogicalFilePath(CAllocationFile pFile)
		{
			string szStr;
			CBaseFile pParentDir;

			if(pFile == null){
				return null;
			}

			szStr = string.Copy(pFile.FileName);
			szStr = szStr.Insert(0, "\\");
			pParentDir = pFile.ParentDir;
			while((pParentDir != null) && (pParentDir.FileId != 0)){
				if(pParentDir.FileName == null){
					return null;
				}
				szStr = szStr.Insert(0, pParentDir.FileName);
				szStr = szStr.Insert(0, "\\");

				if(pParentDir.FileType == 1){
					pParentDir = ((CAllocationDirectory)pParentDir).ParentDir;
				}
				else{
					pParentDir = ((CAllocationFile)pParentDir).ParentDir;
				}
			}

			return szStr;
		}


		/// <summary>
		/// Total starts at 1 for the FSD, adds the whole tree, adds the sectors for the root-level
		/// FIDs, adds 2 more, and is rounded up to a 32-sector ECC block. Example: tree 40 gives
		/// 41, FIDs add 1 to make 42, plus 2 is 44, rounded up to 64. Returns 0 without storing
		/// anything if the tree counts are inconsistent.
		/// </summary>
		public uint CalcMetaDataSectors()
		{
			uint nSectors = 1;// FSD

			if(CalcMetaDataSectors(ref nSectors, m_pLogicalRoot) == false){
				return 0;
			}

			// UDF Unique ID Mapping Data
			uint nRes = 0;
			// The empty name gives 38 bytes padded to 40; the 27-character name gives 38+28=66
			// padded to 68; 108 bytes fit in one 2048-byte sector.
			uint nFIDLength = GetFIDLength("") + GetFIDLength("*UDF Unique ID Mapping Data");
			nRes = nFIDLength/2048;
			if((nFIDLength%2048) != 0){
				nRes++;
			}

			nSectors += nRes;

			// Metadata PartitionMap
		    nSectors += 2;//MetaMap1 MetaMap2, IBDA Sparing Table
			
			// ECC Block
			nRes = nSectors/32;
			if(((nSectors)%32) != 0){
				nRes++;
			}
			nRes = nRes * 32;

			m_nMetadataFile = m_nMetadataMirrorFile = nRes;

			return nRes;
		}

        /// <summary>
        /// Same totals as CalcMetaDataSectors, except each file's extra descriptor sectors come
        /// from the extents actually added, not from its size. It also marks the volume as AED.
        /// Extents must therefore be added before calling it.
        /// </summary>
        public uint CalcMetaDataSectorsAED()
        {
            uint nSectors = 1;// FSD

            if (CalcMetaDataSectorsAED(ref nSectors, m_pLogicalRoot) == false)
            {
                return 0;
            }

            // UDF Unique ID Mapping Data
            uint nRes = 0;
            uint nFIDLength = GetFIDLength("") + GetFIDLength("*UDF Unique ID Mapping Data");
            nRes = nFIDLength / 2048;
            if ((nFIDLength % 2048) != 0)
            {
                nRes++;
            }

            nSectors += nRes;

	        // Metadata PartitionMap
		    nSectors += 2;//MetaMap1 MetaMap2, IBDA Sparing Table
			
			// ECC Block
			nRes = nSectors/32;
			if(((nSectors)%32) != 0){
				nRes++;
			}
			nRes = nRes * 32;

			m_nMetadataFile = m_nMetadataMirrorFile = nRes;
            m_bADisAED = true;
			return nRes;
		}


		/// <summary>
		/// For one directory, adds 1 file-entry sector, then 1 per file plus extra descriptor
		/// sectors. Subdirectories are then handled recursively, and finally the directory's FID
		/// area is added in 2048-byte sectors. The FID area starts at 38 bytes and grows by
		/// GetFIDLength of each child's name.
		/// </summary>
		private bool CalcMetaDataSectors(ref uint nSectors, CAllocationDirectory pParent)
		{
			uint i;
			uint nFileIdDescSize = 38;
			uint nFIDLength;
			int nNumOfFile;
			int nNumOfDir;
			CBaseFile pDirOrFile;

			if(pParent == null){
				return false;
			}

			nSectors += 1;//File Entry 

			nNumOfFile = 0;
			for(i=0; i<pParent.NumOfFilesAndDirectories; i++){
				pDirOrFile = pParent.GetDirectoryOrFile((int)i);
				if(pDirOrFile.FileType == 2){
					// File
					nFileIdDescSize += GetFIDLength(pDirOrFile.FileName);
					nSectors += 1;
					uint nPacketSize;
					// The maximum bytes per extent depend on the extension, compared
					// case-sensitively, so only ".m2ts" gets the smaller size. Example: a
					// 3221225472-byte .m2ts holds three full extents of 1073676288 plus a
					// 196608-byte remainder, so 4 extents.
					if(string.Compare(pDirOrFile.FileExt, ".m2ts") == 0)
						nPacketSize = 1073676288;		// 0x3FFF0000
					else
						nPacketSize = 1073739776;		// 0x3FFFF800

					uint nPacket = (uint)(pDirOrFile.FileSize / nPacketSize);
					uint nRes = 0;

					if(pDirOrFile.FileSize%nPacketSize != 0){
						nPacket++;
					}

					// Up to 112 extents need no extra sector; each further 124 started need one.
					// Example: 300 extents leave 188, which is 1 full 124 plus 64, so 2 extra
					// sectors.
					if(nPacket > 112){//Need Extended Alloc Descriptor
						nRes = ((nPacket - 112)/124);
						if(((nPacket - 112)%124) != 0){
							nRes++;
						}
					}

					nSectors += nRes;

					nNumOfFile++;
				}
			}
			// Guards against the tree's own counters disagreeing with what the loop found; a
			// mismatch fails the whole calculation.
			if(nNumOfFile != pParent.NumOfFiles){
				return false;
			}

			nNumOfDir = 0;
			for(i=0; i<pParent.NumOfFilesAndDirectories; i++){
				pDirOrFile = pParent.GetDirectoryOrFile((int)i);
				if(pDirOrFile.FileType == 1){
					//Directory
					nFileIdDescSize += GetFIDLength(pDirOrFile.FileName);
					if(CalcMetaDataSectors(ref nSectors, (CAllocationDirectory)pDirOrFile) == false){
						return false;
					}
					nNumOfDir++;
				}
			}
			if(nNumOfDir != pParent.NumOfDirectories){
				return false;
			}

			// FID bytes rounded up to sectors: 38 plus three 52-byte FIDs is 194 bytes, so 1
			// sector.
			nFIDLength = nFileIdDescSize/2048;
			if(nFileIdDescSize%2048 != 0){
				nFIDLength++;
			}
			nSectors += nFIDLength;

			return true;
		}

        private bool CalcMetaDataSectorsAED(ref uint nSectors, CAllocationDirectory pParent)
        {
            uint i;
            uint nFileIdDescSize = 38;
            uint nFIDLength;
            int nNumOfFile;
            int nNumOfDir;
            CAllocationFile pFile;
            CBaseFile pDirOrFile;

			if(pParent == null){
				return false;
			}

            nSectors += 1;//File Entry 

            nNumOfFile = 0;
            for(i=0; i<pParent.NumOfFilesAndDirectories; i++){
                pDirOrFile = pParent.GetDirectoryOrFile((int)i);
                if(pDirOrFile.FileType == 2){
                    // File
                    uint nRes = 0;
                    pFile = (CAllocationFile)pDirOrFile;
                    nFileIdDescSize += GetFIDLength(pFile.FileName);
                    nSectors += 1;

                    // NumOfExtents comes from the AddExtent calls, so the same 112/124 rule
                    // applies to real extents rather than a size estimate.
                    if(pFile.NumOfExtents > 112){     
	                    uint tempEAD = (uint)(pFile.NumOfExtents - 112);
                        nRes = (uint)(tempEAD / 124);
                        if((tempEAD % 124) != 0){
	                        nRes++;
                        }
                }

                nSectors += nRes;

                nNumOfFile++;
            }
        }
        if (nNumOfFile != pParent.NumOfFiles)
            {
                return false;
            }

            nNumOfDir = 0;
            for (i = 0; i < pParent.NumOfFilesAndDirectories; i++)
            {
                pDirOrFile = pParent.GetDirectoryOrFile((int)i);
                if (pDirOrFile.FileType == 1)
                {
                    //Directory
                    nFileIdDescSize += GetFIDLength(pDirOrFile.FileName);
                    if (CalcMetaDataSectorsAED(ref nSectors, (CAllocationDirectory)pDirOrFile) == false)
                    {
                        return false;
                    }
                    nNumOfDir++;
                }
            }
            // Same consistency check as the size-based version; a mismatch anywhere in the subtree
            // makes the public method return 0.
            if (nNumOfDir != pParent.NumOfDirectories)
            {
                return false;
            }



            nFIDLength = nFileIdDescSize / 2048;
            if (nFileIdDescSize % 2048 != 0)
            {
                nFIDLength++;
            }
            nSectors += nFIDLength;

            return true;
        }

		//
		// UDF Unique ID Mapping Data
		//
		public uint CalcUIDMappingDataSectors()
		{
			// Bytes are rounded up to sectors, then to a 32-sector block. Example: 200 entries
			// give 48+3200=3248 bytes, which is 2 sectors, stored as 32.
			uint unRes;
			uint unLSN = GetUIDMappingDataBytes();

			unRes = unLSN / 2048;
			if((unLSN % 2048) != 0){
				unRes++;
			}

            m_nUIDMappingDataFile = AdjustEccBlock(unRes, false);
			
			return m_nUIDMappingDataFile;
		}

		public uint GetUIDMappingDataBytes()
		{
			// A 48-byte base plus 16 bytes for every file and directory under the root.
			uint unRes = 48;

			unRes += (uint)(m_pLogicalRoot.NumOfAllFilesAndDirectories * 16);
			return unRes;
		}

		//
		//
		//
		private uint  GetLengthofFileIdentifier(string pFileIdentifier)
		{
			uint nLength = (uint)pFileIdentifier.Length;

			if(nLength == 0){
				return 0;
			}

			// Append 1 byte (CompressionID)
			nLength += 1;

			if(nLength > 255){
				nLength = 255;
			}

			return nLength;
		}


		//
		//
		//
		public uint CalcTotalFileSector(byte byLayer)
		{
			if(byLayer == 0)
			{
				m_nFiles_0 = AdjustEccBlock(m_nFiles_0, false);
				return m_nFiles_0;
			}
			else{
				m_nFiles_1 = AdjustEccBlock(m_nFiles_1, false);
				return m_nFiles_1;
			}
		}

        //
		// for GenVolume
		//
		public uint GetFileStartLBN()
		{
			// Start of the file area relative to the LBN origin. Example: metadata 64 and UID data
			// 32 give 32+64+32=128.
			return 32 + m_nMetadataFile + m_nUIDMappingDataFile;// 288(Volume Space) + Meta + UID
		}

		/// <summary>
		/// The UID mapping data starts directly after the 32 leading sectors and the metadata.
		/// </summary>
		public uint GetUIDMappingDataStartLBN()
		{
			return 32 + m_nMetadataFile;// 288(Volume Space) + Meta
		}

		//
		// For Recording Layer
		//
		public uint GetLogicalVolumeSpaceLength()
		{
			// The two 32-sector blocks, both metadata copies, the UID data and both layers' file
			// areas.
			return 32 + m_nMetadataFile + m_nUIDMappingDataFile + m_nFiles_0
				+ 32 + m_nMetadataMirrorFile + m_nFiles_1;
		}

		/// <summary>
		/// Adds the leading volume structure and the trailing reserve around the logical space.
		/// </summary>
		public uint GetVolumeSpaceLength()
		{
			return m_nVolumeStructure + GetLogicalVolumeSpaceLength() + m_nRserveVolumeStructure;
		}

		/// <summary>
		/// Layer 0 always holds the volume structure, 32 sectors, metadata, UID data and the
		/// layer-0 files. With NumOfLayers 1 it also takes the mirror block and the reserve;
		/// otherwise it takes the mirror only when MirrorLayerNo is 0. Any other layer value gets
		/// files 1 plus reserve, plus the mirror when MirrorLayerNo is 1.
		/// </summary>
		public uint GetLayerLength(byte byLayer)
		{
			uint nLength = 0;

			if(byLayer == 0){
				nLength = m_nVolumeStructure + 32 + m_nMetadataFile + m_nUIDMappingDataFile + m_nFiles_0;
				if(m_byNumOfLayers == 1){// DualLayer Disc(DVD-Video)
					nLength += 32 + m_nMetadataMirrorFile;
					nLength += m_nRserveVolumeStructure;
				}
				else{
					if(m_nMirrorLayerNo == 0){
						nLength += 32 + m_nMetadataMirrorFile;
					}
				}
			}
			else{//Layer 1
				nLength = m_nFiles_1 + m_nRserveVolumeStructure;
				if(m_nMirrorLayerNo == 1){
					nLength += 32 + m_nMetadataMirrorFile;
				}
			}

			return nLength;
		}


		/// <summary>
		/// Layer 0 returns the data zone size. Other layers return the bitwise complement of layer
		/// 0's LAU (HD_DVD) or of that LAU plus a fixed constant, in wrapping uint arithmetic. This
		/// does not recurse back here, because GetLayerLAU(0) does not use the FAU.
		/// </summary>
		public uint GetLayerFAU(byte byLayer)
		{
			uint nFAU = 0;

			if(byLayer == 0)
			{
				nFAU = GetDataZoneSize();
			}
			else
			{
				if(m_driveType == MuxDriveType.HD_DVD)
				{
					nFAU = ~GetLayerLAU(0);
				}
				else
				{
					nFAU = ~(GetLayerLAU(0) + 4261412865 );
				}
			}

			if(m_driveType == MuxDriveType.HD_DVD)
			{
				// HD_DVD addresses keep only the low 24 bits. Example: a layer-0 LAU of 0x0003FFFF
				// complements to 0xFFFC0000, which masks to 0x00FC0000.
				nFAU = nFAU & 0x00FFFFFF;
			}

			return nFAU;
		}

		/// <summary>
		/// Layer 0 ends at its length plus the data zone minus 1 (HD_DVD) or minus 2. Example,
		/// HD_DVD: 0x10000 + 0x30000 - 1 = 0x3FFFF. Other layers end at their FAU plus their length
		/// minus 1.
		/// </summary>
		public uint GetLayerLAU(byte byLayer)
		{
			uint nLAU = 0;

			if(byLayer == 0)
			{
				if(m_driveType == MuxDriveType.HD_DVD)
				{
					nLAU = GetLayerLength(0) + GetDataZoneSize() - 1;
				}
				else
				{
					nLAU = GetLayerLength(0) + GetDataZoneSize() - 2;
				}
			}
			else
			{
				nLAU = GetLayerFAU(1) + GetLayerLength(1) - 1;			// Layer1 FAU + Layer1 length - 1
			}

			if(m_driveType == MuxDriveType.HD_DVD)
			{
				nLAU = nLAU & 0x00FFFFFF;
			}
			
			return nLAU;
		}

		/// <summary>
		/// Fixed data zone size per drive type: one value for HD_DVD, another for every other type.
		/// </summary>
		public uint GetDataZoneSize()
		{
			if(m_driveType != MuxDriveType.HD_DVD)
			{
				return 0x00100000;		// 1048576 LBN is use 2009.02.12
			}
			else
			{
				return 0x00030000;		// 196608 LBN is use 2009.02.12
			}
		}
		//
		//
		public uint AdjustEccBlock(uint nSectors, bool driveTypeOn)
		{
			uint nRes = 0;

			if(driveTypeOn)
			{
				if(m_driveType == MuxDriveType.HD_DVD)
				{
					nRes = ((nSectors + 15) / 16) * 16;
				}
				else
				{
					nRes = ((nSectors + 31) / 32) * 32;
				}
			}
			else
			{
				nRes = ((nSectors + 31) / 32) * 32;
			}
			
			return nRes;
		}

		//
		//
		//
		public uint AdjustHashBlock(uint nSectors)
		{
			return ((nSectors + 95) / 96) * 96;
		}

		//
		//
		//
		public uint ConvertLBNToLSN(uint nLBN)
		{
			return (nLBN + 288);// Add VolumeStructure
		}


		//
		// Private Methods
		//
		public uint GetFIDLength(string pName)
		{
			uint nRes;

			nRes = 38 + GetLengthofFileIdentifier(pName);
			nRes = 4 * ((nRes + 3)/4);

			return nRes;
		}



		//
		//
		//
        public CAllocationFile SetCPSFileInfo(uint fileID, ushort cpsUnitNo, byte skbNo, byte segNo, byte valNo, bool isPlain)
		{
			CAllocationFile pAllocFile = SearchFile(fileID);
			if(pAllocFile == null)
			{
				return null;
			}
			pAllocFile.CpsUnitNo = cpsUnitNo;
			pAllocFile.CpsSkbNo = skbNo;
			pAllocFile.CpsSegNo = segNo;
			pAllocFile.CpsValNo = valNo;
			pAllocFile.IsPlain = isPlain;

			return pAllocFile;
		}

		//
		public uint GetMaxFileID(CAllocationDirectory parent)
		{
			uint nMax = 0;
			uint nID;

			if(parent == null)
			{
				parent = m_pLogicalRoot;
			}

			int nNum = (int)parent.NumOfFilesAndDirectories;

			for(int i = 0; i < nNum; i++)
			{
				CBaseFile pBaseFile = parent.GetDirectoryOrFile(i);

				if(nMax < pBaseFile.FileId)
				{
					nMax = pBaseFile.FileId;
				}

				if(pBaseFile.FileType == 1)
				{
					nID = GetMaxFileID((CAllocationDirectory)pBaseFile);
					if(nMax < nID)
					{
						nMax = nID;
					}
				}
			}

			return nMax;
		}

		//
		public uint GetAACSFolderID(CAllocationDirectory parent, bool bBack)
		{
			uint nID = 0;
			
			if(parent == null)
			{
				parent = m_pLogicalRoot;
			}

			int nNum = (int)parent.NumOfFilesAndDirectories;

			for(int i = 0; i < nNum; i++)
			{
				CBaseFile pBaseFile = parent.GetDirectoryOrFile(i);

				if(pBaseFile.FileType == 1)
				{
					CAllocationDirectory pDir = (CAllocationDirectory)pBaseFile;
					if(pDir.IsAACSDirectory && (pDir.IsBackUpDirectory == bBack))
					{
						nID = pDir.FileId;
						break;
					}
					else
					{
						nID = GetAACSFolderID(pDir, bBack);
						if(nID != 0)
						{
							break;
						}
					}
				}
			}

			return nID;
		}

		//
		public uint GetAACSCertFile(CAllocationDirectory parent, byte layer, bool bBack)
		{
			uint nID = 0;
			string tmp = null;

			if(layer == 0)
			{
				tmp = "Content000.cer";
			}
			else
			{
				tmp = "Content001.cer";
			}

			if(parent == null)
			{
				parent = m_pLogicalRoot;
			}

			int nNum = (int)parent.NumOfFilesAndDirectories;

			for(int i = 0; i < nNum; i++)
			{
				CBaseFile pBaseFile = parent.GetDirectoryOrFile(i);

				if(pBaseFile.FileType == 1)
				{
					CAllocationDirectory pDir = (CAllocationDirectory)pBaseFile;
					nID = GetAACSCertFile(pDir, layer, bBack);
					if(nID != 0)
					{
						break;
					}
				}
				else
				{
					CAllocationFile pFile = (CAllocationFile)pBaseFile;
					if(pFile.IsAACSFile && (pFile.IsBackUpFile == bBack) && (string.Compare(pFile.FileName, tmp) == 0))
					{
						nID = pFile.FileId;
						break;
					}
				}
			}

			return nID;
		}

		//

		private bool IsFromAfter(uint nFromID, uint nToID, ArrayList pList)
		{
			CAllocationFile pFile;
			uint nFrom = 0;
			uint nTo = 0;

			for(int i = 0; i < pList.Count; i++)
			{
				pFile = (CAllocationFile)pList[i];
				if(pFile.FileId == nFromID)
				{
					nFrom = (uint)i;
				}
				else if(pFile.FileId == nToID)
				{
					nTo = (uint)i;
				}
				if((nFrom > 0) && (nTo > 0))
				{
					break;
				}
			}

			return (nFrom > nTo);
		}

        // 2016-10-03 Swap 関数の競合をC側を変えずに誤魔化し
		private void SwapUInt32(ref uint n1, ref uint n2)
		{
            uint n1t = n1;
			n1 = n2;
			n2 = n1t;
		}
		//
		public bool IsLayerOver(uint nFromID, uint nToID)
		{
			bool found = false;

			if(!m_layerBreakSpec)
			{
				return false;
			}

			ArrayList list = GetPhysicalFileList();
			if(IsFromAfter(nFromID, nToID, list))
			{
				SwapUInt32(ref nFromID, ref nToID);
			}

			for(int i = 0; i < list.Count; i++)
			{
				CAllocationFile file = (CAllocationFile)list[i];
				if(file.FileId == nFromID)
				{
					found = true;
				}
				else
				{
					if(found && (m_layerBreakFileID == file.FileId))
					{
						if(!m_layerBreakOver)
						{
							return true;
						}
						else if(m_layerBreakFileID != nToID)
						{
							return true;
						}
						
					}
				}
				if(file.FileId == nToID)
				{
					break;
				}
			}

			return false;
		}

		//
		public CAllocationFile FindFile(uint nID)
		{
			for(int j = 0; j < m_pPhysicalGroup.Count; j++)
			{
				CPhysicalAllocationInfo pInfo = (CPhysicalAllocationInfo)m_pPhysicalGroup[j];
				
				for(int i = 0; i < pInfo.NumOfFiles; i++)
				{
					CAllocationFile file = pInfo.GetFile(i);
					if(file.FileId == nID)
					{
						return file;
					}
				}
			}
			return null;
		}

		//
		public int GetClipFileCount()
		{
			int count = 0;
			CAllocationFile file;

			ArrayList list = GetPhysicalFileList();
			if(list == null)
			{
				return 0;
			}

			for(int i = 0; i < list.Count; i++)
			{
				file = (CAllocationFile)list[i];
				if(file.IsStreamFile)
				{
					count++;
				}
				else if(file.IsSSIFFile)
				{
					count += 2;
				}
			}
			return count;
		}
		//
		public CPhysicalAllocationInfo GetPhysicalGroup(uint nFileID)
		{
			CPhysicalAllocationInfo pPhysicalGrp = null;
			for( int i=0; i < m_pPhysicalGroup.Count; i++ )
			{
				CPhysicalAllocationInfo pPhyAllocInfo = (CPhysicalAllocationInfo)m_pPhysicalGroup[ i ];
				int j;
				for( j = 0; j < pPhyAllocInfo.NumOfFiles; j++ )
				{
					if( pPhyAllocInfo.GetFile( j ).FileId == nFileID )
						break;
				}
				if( j < pPhyAllocInfo.NumOfFiles )
				{
					pPhysicalGrp = pPhyAllocInfo;
					break;
				}
			}
			return pPhysicalGrp;
		}

		//
		public uint InsertContentHashFile(string folder, string name, byte layer, bool backup)
		{
			//
			// Insert as a logical file
			//
			uint maxID = GetMaxFileID(null);
			uint folderID = GetAACSFolderID(null, backup);
			if((maxID <= 0) || (folderID <= 0))
			{
				m_pError.SetErrorList(MuxStatusCode.INVALID_PLAYLIST_FORMAT, 
										this, 
										"The definition of AACS or AACS/DUPLICATE folder is not found.");
				return 0;
			}

			// The file is added with this path, so unless the AddFile SSIF exception applies, it
			// must exist on disk for its length to be read.
			string pPath = string.Format("{0}\\{1}", folder, name);

			maxID++;
			CAllocationFile pFile = AddFile(folderID, maxID, name, pPath, null);

			//
			// Insert as a physical file
			//
			uint nCertFileID = GetAACSCertFile(null, layer, backup);
			if(nCertFileID <= 0)
			{
				m_pError.SetErrorList(MuxStatusCode.INVALID_PLAYLIST_FORMAT, 
										this, 
										"Definition of Contentxxx.cer or DUPLICATE/Contentxxx.cer file is not found.");
				return 0;
			}
			CPhysicalAllocationInfo pPhysicalGrp = GetPhysicalGroup(nCertFileID);
			if(pPhysicalGrp == null)
			{
				m_pError.SetErrorList(MuxStatusCode.INVALID_PLAYLIST_FORMAT, 
										this, 
										"Contentxxx.cer is not found in PhysicalGroup.");
				return 0;
			}

			pPhysicalGrp.InsertFile(nCertFileID, pFile);

			return maxID;
		}

		//
		public CAllocationFile GetSSIFFileFromClip(CAllocationFile srcFile, CAllocationDirectory parent)
		{
			CAllocationFile ssif = null;
			CBaseFile pBaseFile;
			CAllocationFile pFile;

			if(parent == null)
			{
				parent = m_pLogicalRoot;
			}

			if(parent == null)
			{
				return null;
			}

			int nNum = (int)parent.NumOfFilesAndDirectories;

			for(int i = 0; i < nNum; i++)
			{
				pBaseFile = parent.GetDirectoryOrFile(i);
				if(pBaseFile != null)
				{
					if(pBaseFile.FileType == 2)
					{
						pFile = (CAllocationFile)pBaseFile;
						if(pFile.IsSSIFFile)
						{
							if(srcFile == pFile.File2D)
							{
								ssif = pFile;
							}
							else if(srcFile == pFile.FileDependent)
							{
								ssif = pFile;
							}
						}
					}
					else
					{
						ssif = GetSSIFFileFromClip(srcFile, (CAllocationDirectory)pBaseFile);
					}
					if(ssif != null)
					{
						return ssif;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Clears extents on every grouped file and on its 2D and dependent parts. Clear only
		/// empties the temporary flattened list, so group membership is kept.
		/// </summary>
		public void RemoveAllExtentItem()
		{
			CAllocationFile pFile;
			ArrayList pFileList;

			pFileList = GetPhysicalFileList();

			for(int i = 0; i < pFileList.Count; i++){
				pFile = (CAllocationFile)pFileList[i];
				pFile.RemoveAllExtent();

				if(pFile.File2D != null)
				{
					pFile.File2D.RemoveAllExtent();
				}

				if(pFile.FileDependent != null)
				{
					pFile.FileDependent.RemoveAllExtent();
				}
			}

			pFileList.Clear();
		}

		/// <summary>
		/// Same as RemoveAllExtentItem but leaves the extents of the 2D and dependent parts of each
		/// file untouched.
		/// </summary>
		public void RemoveAllExtentItemWithoutBeseDependent()
		{
			CAllocationFile pFile;
			ArrayList pFileList;

			pFileList = GetPhysicalFileList();

			for(int i = 0; i < pFileList.Count; i++){
				pFile = (CAllocationFile)pFileList[i];
				pFile.RemoveAllExtent();
			}

			pFileList.Clear();
		}
	}// class
}// namespace

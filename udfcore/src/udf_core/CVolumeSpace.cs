/*
 * Plans and writes a whole image. Init builds a CLogicalVolume for the user area, reads back its
 * metadata locations, counts and sizes, and from them creates the VRS, two VDS copies, the LVIDS
 * and three anchors, each tagged with a starting LSN and listed in ascending LSN order. Write
 * opens the image file, writes an optional compressed header, then walks the list, filling each
 * gap before a table's LSN with null sectors so every table lands at its address. LastLSN and the
 * other properties must be set before Init, and Init must succeed before Write.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace udf_core
{
    //Control the output of the storage order of the volume space.
    public class CVolumeSpace
    {
        /// <summary>
        /// This error object is passed to the CLogicalVolume in Init and to the CImageFile in
        /// Write, so SetError belongs before both calls.
        /// </summary>
        private CErrorDetail m_pError;                         //error detail object

        /// <summary>
        /// Optional. When non-null it is given to the logical volume in Init and written ahead of
        /// all tables in Write.
        /// </summary>
        private CCompressedFileHeader m_compressedFile;
        //CTable list for each area class
        private ArrayList m_tables = new ArrayList();  

        #region LastLSN property
        /// <summary>
        /// LSN of the last sector of the image. Init derives the user area size and the reserve
        /// anchor and descriptor positions from it, and Write sizes the file as LastLSN + 1 sectors
        /// of 2048 bytes.
        /// </summary>
        private uint m_lastLSN = 0;       

        public uint LastLSN
        {
            set { m_lastLSN = value; }
            get { return m_lastLSN; }
        }
        #endregion LastLSN property
        #region VDS parameters

        /// <summary>
        /// CreateVDS copies these VDS identifiers into both descriptor copies.
        /// ImplementationIdentifier and ImplementationUse also go to the CLVIDS, and the identifier
        /// also goes to the logical volume.
        /// </summary>
        private string m_VolumeIdentifier = "";

        /// <summary>
        /// The  Volume Set Identifer
        /// </summary>
        private string m_VolumeSetIdentifier = "";

        /// <summary>
        /// The  Application Identifier
        /// </summary>
        private string m_ApplicationIdentifier = "";

        /// <summary>
        /// The  Implementation Identifier
        /// </summary>
        private string m_ImplementationIdentifier = "";

        /// <summary>
        /// The Implementation Use
        /// </summary>
        private string m_ImplementationUse = "";
        #endregion VDS parameters

        #region logicalvolume parameters
        /// <summary>
        /// The  Logical Volume Identifier
        /// </summary>
        private string m_LogicalVolumeIdentifier = "UDF image";

        /// <summary>
        /// The File Set Identifier
        /// </summary>
        private string m_FileSetIdentifer = "";

        /// <summary>
        /// The Duplicate Metadata Flag
        /// </summary>
        private bool m_DuplicateMetadataFlag;
        
        
        /// <summary>
        /// The LBNOfMetadataFE
        /// </summary>
        private uint m_LBNOfMetadataFE;
        /// <summary>
        /// The LBNOfMetadataMirrorFE
        /// </summary>
        private uint m_LBNOfMetadataMirrorFE;
        /// <summary>
        /// The LBNOfUnallocatedSpaceBitmap
        /// </summary>
        private uint m_LBNOfUnallocatedSpaceBitmap;
        /// <summary>
        /// The AccessType
        /// </summary>
        private uint m_AccessType;
        
        private DateTime m_CommonDate;

        /// <summary>
        /// The recording date of lvid
        /// </summary>
        private DateTime m_RecordingDate;


        /// <summary>
        /// The UIDMappingDataLBN Of LVE
        /// </summary>
        private uint m_UIDMappingDataLBN = 0;
        /// <summary>
        /// The UIDMappingDataLength
        /// </summary>
        private uint m_UIDMappingDataLen = 0;

        #endregion logicalvolume parameters

        public void SetError(CErrorDetail pError)
        {
            m_pError = pError;
        }
       
        public void SetCompressedFile(CCompressedFileHeader compressedFile)
        {
            m_compressedFile = compressedFile;
        }
        #region munipulate CTable
        /// <summary>
        /// Counts the tables added by Init, in the order Write emits them.
        /// </summary>
        public int GetNumberOfTable()
        {
            return m_tables.Count;
        }
        /// <summary>
        /// Returns null for an entry that is not a CTable, and Write skips such entries. An index
        /// outside 0 to GetNumberOfTable() - 1 makes ArrayList throw.
        /// </summary>
        public CTable GetTable(int number)
        {
            return m_tables[number] as CTable;
        }
        #endregion munipulate CTable

        //Free resource
        public void Dispose()
        {
            // Dispose leaves m_tables null, so this object cannot be initialised or written again
            // afterwards.
            if (m_tables != null)
            {
                m_tables.Clear();
                m_tables = null;
            }
        }

        #region property of vds
        public string VolumeIdentifier
        {
            get { return m_VolumeIdentifier; }
            set { m_VolumeIdentifier = value; }
        }
        public string VolumeSetIdentifier
        {
            get { return m_VolumeSetIdentifier; }
            set { m_VolumeSetIdentifier = value; }

        }
        public string ApplicationIdentifier
        {
            get { return m_ApplicationIdentifier; }
            set { m_ApplicationIdentifier = value; }
        }
        public string ImplementationIdentifier
        {
            get { return m_ImplementationIdentifier; }
            set { m_ImplementationIdentifier = value; }
        }
        public string ImplementationUse
        {
            get { return m_ImplementationUse; }
            set { m_ImplementationUse = value; }
        }
        public string LogicalVolumeIdentifier
        {
            get { return m_LogicalVolumeIdentifier; }
            set { m_LogicalVolumeIdentifier = value; }
        }

        public string FileSetIdentifer
        {
            get { return m_FileSetIdentifer; }
            set { m_FileSetIdentifer = value; }
        }
        public bool DuplicateMetadataFlag
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_DuplicateMetadataFlag; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_DuplicateMetadataFlag = value; }
        }
        public uint LBNOfMetadataFE
        {
            get { return m_LBNOfMetadataFE; }
            set { m_LBNOfMetadataFE = value; }
        }
        public uint LBNOfMetadataMirrorFE
        {
            get { return m_LBNOfMetadataMirrorFE; }
            set { m_LBNOfMetadataMirrorFE = value; }
        }
        public uint LBNOfUnallocatedSpaceBitmap
        {
            get { return m_LBNOfUnallocatedSpaceBitmap; }
            set { m_LBNOfUnallocatedSpaceBitmap = value; }
        }
        /// <summary>
        /// AccessType is written into both VDS copies. A value of 1 also makes Init zero the
        /// free-space counts and the unallocated bitmap extent, and set the metadata bitmap
        /// location to 0xffffffff.
        /// </summary>
        public uint AccessType
        {
            get { return m_AccessType; }
            set { m_AccessType = value; }
        }

        public DateTime CommonDate
        {
            get { return m_CommonDate; }
            set { m_CommonDate = value; }
        }
        public DateTime RecordingDate
        {
            get { return m_RecordingDate; }
            set { m_RecordingDate = value; }
        }

        /// <summary>
        /// This value and UIDMappingDataLen are passed unchanged to the logical volume in Init.
        /// </summary>
        public System.UInt32 UIDMappingDataLBN
        {
            get { return m_UIDMappingDataLBN; }
            set { m_UIDMappingDataLBN = value; }
        }

        public System.UInt32 UIDMappingDataLen
        {
            get { return m_UIDMappingDataLen; }
            set { m_UIDMappingDataLen = value; }
        }
        #endregion property of vds

        #region method of creating table parameters
        /// <summary>
        /// Allocate memory and construct class (CVRS)
        /// </summary>
        /// <param name="lsn">lsn</param>
        /// <returns>created class object</returns>
        protected virtual CVRS CreateVRS(uint lsn)
        {
            //new object
            CVRS pVRS = null;
            // Only the starting LSN is set; the rest of the VRS content comes from CVRS itself.
            pVRS = new CVRS();
            pVRS.LSN = lsn;
            return pVRS;
        }
        /// <summary>
        /// Allocate memory and construct class (CAVDP)
        /// </summary>
        /// <param name="lsn">lsn</param>
        /// <param name="VdsLen">VDS lenght</param>
        /// <param name="mainVdsLsn">main VDS lsn</param>
        /// <param name="reserveVdsLsn">reserve VDS lsn</param>
        /// <returns></returns>
        protected virtual CAVDP CreateAnchorPoint(uint lsn,
                                        uint VdsLen,
                                        uint mainVdsLsn,
                                        uint reserveVdsLsn)
        {
            // TagLocation equals LSN, so each anchor records its own sector. The main and reserve
            // extents share one length, so both descriptor sequences must fit within VdsLen.
            CAVDP pAVDP = null;
            pAVDP = new CAVDP();
            pAVDP.LSN = lsn;
            pAVDP.TagLocation = lsn;
            pAVDP.MainVDSExtentLength = VdsLen;
            pAVDP.MainVDSExtentLocation = mainVdsLsn;
            pAVDP.ReserveVDSExtentLength = VdsLen;
            pAVDP.ReserveVDSExtentLocation = reserveVdsLsn;
            return pAVDP;
        }
        /// <summary>
        /// Allocate memory and construct class (CVDS)
        /// </summary>
        /// <param name="lsn">lsn</param>
        /// <param name="recordingDateandTime">recording Dateandtime</param>
        /// <param name="accessType">access type</param>
        /// <param name="partitionLsn">partition lsn</param>
        /// <param name="partitionLen">partition lenght</param>
        /// <param name="fsdLen">FSD length</param>
        /// <param name="fsdLbn">LBN of FSD</param>
        /// <param name="fsdPrn">PRN of FSD</param>
        /// <param name="isLsn">integrity sequence lsn</param>
        /// <param name="isLen">integrity sequence length</param>
        /// <returns></returns>
        protected virtual CVDS CreateVDS(uint lsn,
                                DateTime recordingDateandTime,
                                uint accessType,
                                uint partitionLsn,
                                uint partitionLen,
                                uint UnallocatedSBStartingLbn,
                                uint UnallocatedSBLen,
                                uint fsdLen,
                                uint fsdLbn,
                                ushort fsdPrn,
                                uint isLsn,
                                uint isLen,
                                uint metadataLbn,
                                uint metadataMirrorLbn,
                                uint metadataBitmapLbn,
                                [MarshalAs(UnmanagedType.U1)]
                                bool duplicateMetadataFlag)
        {
            // Identifiers come from this object's properties, while locations and sizes come from
            // the arguments. Calling it twice with the same arguments therefore gives main and
            // reserve copies that differ only in LSN.
            CVDS pVDS = null;
            pVDS = new CVDS();
            pVDS.LSN = lsn;
            pVDS.VolumeIdentifier = VolumeIdentifier;
            pVDS.VolumeSetIdentifier = VolumeSetIdentifier;
            pVDS.ApplicationIdentifier = ApplicationIdentifier;
            pVDS.ImplementationIdentifier = ImplementationIdentifier;
            pVDS.ImplementationUse = ImplementationUse;
            pVDS.LogicalVolumeIdentifier = LogicalVolumeIdentifier;
            pVDS.RecordingDateandTime = recordingDateandTime;
            pVDS.AccessType = accessType;
            pVDS.PartitionStartingLocation = partitionLsn;
            pVDS.PartitionLength = partitionLen;
            pVDS.UnallocatedSBExtentLength = UnallocatedSBLen;
            pVDS.UnallocatedSBExtentPosition = UnallocatedSBStartingLbn;
            pVDS.FSDExtentLength = fsdLen;
            pVDS.LBNOfFSD = fsdLbn;
            pVDS.PRNOfFSD = fsdPrn;
            pVDS.IntegritySequenceExtentLocation = isLsn;
            pVDS.IntegritySequenceExtentLength = isLen;
            pVDS.MetadataFileLocation = metadataLbn;
            pVDS.MetadataMirrorFileLocation = metadataMirrorLbn;
            pVDS.MetadataBitmapFileLocation = metadataBitmapLbn;
            pVDS.DuplicateMetadataFlag = duplicateMetadataFlag;
        
            return pVDS;
        }
        /// <summary>
        /// Allocate memory and construct class (CLVIDS)
        /// </summary>
        /// <param name="lsn">lsn</param>
        /// <returns></returns>
        protected virtual CLVIDS CreateLVIDS(uint lsn,
                                    System.UInt64 UniqueID,
                                    uint ppFreeSpace,
                                    uint mpFreeSpace,
                                    uint ppSize,
                                    uint mpSize,
                                    uint files,
                                    uint directories)

        {
            // The recording date comes from m_RecordingDate, the same value Init gives to the VDS
            // copies and the logical volume, so all these tables share one timestamp.
            CLVIDS pLVIDS = null;
            pLVIDS = new CLVIDS();
            pLVIDS.LSN = lsn;
            pLVIDS.UniqueID = UniqueID;
            pLVIDS.PhysicalPartitionFreeSpace = ppFreeSpace;
            pLVIDS.MetadataPartitionFreeSpace = mpFreeSpace;
            pLVIDS.PhysicalPartitionSize = ppSize;
            pLVIDS.MetadataPartitionSize = mpSize;
            pLVIDS.ImplementationIdentifier = ImplementationIdentifier;
            pLVIDS.ImplementationUse = ImplementationUse;
            pLVIDS.NumberOfFiles = files;
            pLVIDS.NumberOfDirectories = directories;
            pLVIDS.RecordingDate = this.m_RecordingDate;
            return pLVIDS;
        }
        #endregion method of creating table parameters

        /// <summary>
        /// Initialize UDF file system
        /// </summary>
        /// <param name="filedata"></param>
        /// <param name="metadata"></param>
        /// <param name="metadataMirror"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Init(CFileData filedata, ArrayList metadata, ArrayList metadataMirror)
        {
            // tables
            CVRS pVRS = null;
            CVDS pVDS, pVDS2;
            CLVIDS pLVIDS;
            CLogicalVolume pLV = null;
            CAVDP pAVDP, pAVDP2, pAVDP3;

            //reserve LSN 288
            uint userLSN = 288;
            //user Size
            uint userSize = LastLSN - 287 - userLSN;

            // logical volume
            pLV = new CLogicalVolume();
            // Size and FreeSpace are read back from pLV after pLV.Init, so whatever pLV.Init
            // leaves there is what goes into the integrity tables.
            pLV.SetError(m_pError);
            pLV.SetCompressedFile(m_compressedFile);
            // Sectors below 288 hold the VRS at 16, the main VDS at 32, the LVIDS at 64 and the
            // main anchor at 256, so the user area starts at 288.
            pLV.LSN = userLSN;
            // userSize = LastLSN - 287 - 288 reserves the last 288 sectors, from LastLSN - 287 to
            // LastLSN. For LastLSN 10000, userSize is 9425, the user area is 288 to 9712, the
            // anchor is at 9744, the reserve VDS at 9745 and the final anchor at 10000. LastLSN
            // must be at least 575, or the unsigned subtraction wraps.
            pLV.Size = userSize;
            pLV.FreeSpace = userSize;
            
            pLV.LogicalVolumeIdentifier = this.LogicalVolumeIdentifier;
            pLV.FileSetIdentifer = this.FileSetIdentifer;
            pLV.DuplicateMetadataFlag = this.DuplicateMetadataFlag;
            pLV.LBNOfMetadataFE = this.LBNOfMetadataFE;
            pLV.LBNOfMetadataMirrorFE = this.LBNOfMetadataMirrorFE;
            pLV.LBNOfUnallocatedSpaceBitmap = this.LBNOfUnallocatedSpaceBitmap;
            pLV.AccessType = this.AccessType;
            pLV.RecordingDate = this.m_RecordingDate;
            pLV.ImplementationIdentifier = ImplementationIdentifier;
            pLV.UIDMappingDataLBN = this.UIDMappingDataLBN;
            pLV.UIDMappingDataLen = this.UIDMappingDataLen;
           
            // pLV.Init places the files and metadata. The locations, counts, FSD extent, unique ID
            // and bitmap extent read below are valid only after it succeeds; on failure no table
            // is added to the list.
            if (!pLV.Init(filedata, metadata, metadataMirror))
            {
                return false;
            }

            uint metadataLbn = pLV.LBNOfMetadataFE;
            uint metadataMirrorLbn = pLV.LBNOfMetadataMirrorFE;
            uint metadataBitmapLbn = pLV.LBNOfMetadataBitmapFE;
            // The three AccessType 1 checks override values taken from pLV before any table is
            // built, so both VDS copies and the LVIDS carry the overridden values.
            if (1 == AccessType)
            {
                metadataBitmapLbn = 0xffffffff;
            }
            //local values of the common parameter
            uint lvFiles = pLV.Files;
            uint lvDirectories = pLV.Directories;
            uint lvFreeSpace = pLV.FreeSpace;
            uint lvMpFreeSpace = pLV.MetadataFreeSpace;
            if (1 == AccessType)
            {
                lvFreeSpace = 0;
                lvMpFreeSpace = 0;
            }
            uint lvSize = pLV.Size;
            uint lvMpSize = pLV.MetadataSize;
            uint FSDLength = pLV.FSDExtentLength;
            uint FSDLsn = pLV.LBNOfFSD;
            ushort FSDprn = pLV.PRNOfFSD;
            // pLV's NextUniqueID is stored in the LVIDS as its UniqueID.
            System.UInt64 lvUniqueID = pLV.NextUniqueID;
            uint UnaslocBmLocation = pLV.LBNOfUnallocatedSpaceBitmap;
            uint UnaslocBmLength = pLV.UnallocatedSpaceBitmapLength;
            if (1 == AccessType)
            {
                UnaslocBmLocation = 0;
                UnaslocBmLength = 0;
            }

            //lsn for output table
            // VRS
            uint outputMainVRSLsn = 16;
            // Anchors
            uint outputMainVDSLsn = 256;
            // The main anchor is at 256, the reserve anchor at LastLSN - 256 and the final anchor
            // at LastLSN. All three point to the same main VDS at 32 and reserve VDS at LastLSN -
            // 255.
            uint outputReserveVDSLsn = LastLSN - 256;
            uint outputFinalVDSLsn = LastLSN;
            // main VDS
            uint outputReserveVRSLsn = 32;
            // reserve VDS
            uint outputReserveVDSLsn2 = LastLSN - 255;
           
            // Each anchor records this one length for both the main and the reserve sequence.
            uint VdsLen = 32768;
            // logical volume integrity sequence
            uint outputLogicalVolumeTableLsn = 64;
            // Each VDS records this as the integrity sequence length. 32768 is 16 × 2048, the span
            // of the 16-sector CLVIDS at the 2048-byte sector size that Write uses for FileSize.
            uint RvdsLen = 32768;
           
            DateTime tablerecordingdateandtime = m_RecordingDate;
            
            //create sectors
            pVRS = CreateVRS(outputMainVRSLsn);
            // Tables are added in ascending LSN order: 16, 32, 64, 256, 288, LastLSN - 256,
            // LastLSN - 255, LastLSN. Write only pads forward, so any new table must be inserted
            // at the position matching its LSN.
            m_tables.Add(pVRS);
            // The main VDS goes at outputReserveVRSLsn (32). Its partition covers the user area,
            // and its integrity sequence points at the LVIDS at 64.
            pVDS = CreateVDS(outputReserveVRSLsn,
                                tablerecordingdateandtime,
                                AccessType,
                                userLSN,
                                userSize,
                                UnaslocBmLocation,
                                UnaslocBmLength,
                                FSDLength,
                                FSDLsn,
                                FSDprn,
                                outputLogicalVolumeTableLsn,
                                RvdsLen,
                                metadataLbn,
                                metadataMirrorLbn,
                                metadataBitmapLbn,
                                DuplicateMetadataFlag);
            m_tables.Add(pVDS);
            pLVIDS = CreateLVIDS(outputLogicalVolumeTableLsn,
                                    lvUniqueID,
                                    lvFreeSpace,
                                    lvMpFreeSpace,
                                    lvSize,
                                    lvMpSize,
                                    lvFiles,
                                    lvDirectories);
            m_tables.Add(pLVIDS);
            pAVDP = CreateAnchorPoint(outputMainVDSLsn,
                                        VdsLen,
                                        outputReserveVRSLsn,
                                        outputReserveVDSLsn2);
            m_tables.Add(pAVDP);
            // The logical volume sits at 288, right after the main anchor. Its Size is the user
            // area, so Write reaches the reserve anchor only after 288 + userSize sectors.
            m_tables.Add(pLV);

            pAVDP2 = CreateAnchorPoint(outputReserveVDSLsn,
                                        VdsLen,
                                        outputReserveVRSLsn,
                                        outputReserveVDSLsn2);
            m_tables.Add(pAVDP2);
            // Built from exactly the same arguments as the first copy, differing only in its LSN.
            pVDS2 = CreateVDS(outputReserveVDSLsn2,
                                tablerecordingdateandtime,
                                AccessType,
                                userLSN,
                                userSize,
                                UnaslocBmLocation,
                                UnaslocBmLength,
                                FSDLength,
                                FSDLsn,
                                FSDprn,
                                outputLogicalVolumeTableLsn,
                                RvdsLen,
                                metadataLbn,
                                metadataMirrorLbn,
                                metadataBitmapLbn,
                                DuplicateMetadataFlag);
            m_tables.Add(pVDS2);
            pAVDP3 = CreateAnchorPoint(outputFinalVDSLsn,
                                        VdsLen,
                                        outputReserveVRSLsn,
                                        outputReserveVDSLsn2);
            m_tables.Add(pAVDP3);
            return true;
        }

        /// <summary>
        /// Create image file
        /// </summary>
        /// <param name="pImage">Output image file</param>
        /// <param name="n64LayerBreakPoint">Layer Break Point</param>
        /// <returns>true--success false--false</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Write(string pImage,
                                    string pImage0,
                                    string pImage1,
                                    string pImage_digest,
                                    string pImage0_digest,
                                    string pImage1_digest,
                                    System.Int64 n64LayerBreakPoint,
                                    MuxBase.FS.CNotice notice)
        {
            CImageFile pFile = null;                  //a file for image
            CTable tempTable;
            uint outputSector = 0;                      //sector serial number counter
            bool boRet = false;                         //fanction return value
            CNullSpace cNullSpace = null;               //a class for data between tables
            CDockFile pDockFile = null;

            //open image file
            pFile = new CImageFile();
            // pImage1 and its digest are passed to Init together with the layer break before any
            // file is opened.
            pFile.Init(pImage1, 
                       pImage1_digest,
                        n64LayerBreakPoint);
            // FileSize covers sectors 0 to LastLSN at 2048 bytes each; for example, LastLSN 10000
            // gives 20,482,048 bytes.
            pFile.FileSize = (LastLSN + 1) * 2048L;
            pFile.SetError(m_pError);
            pFile.SetNotice(notice);
            uint uiBreakPoint;
            // The break point passed to Open defaults to the full file size. It becomes the layer
            // break only when a second image name is given and the break is non-zero.
            long i64BreakPoint = pFile.FileSize;
            /* Dual Layer mode? */
            if ((pImage1 != null) && (pImage1.Length > 0) &&
                (n64LayerBreakPoint != 0))
            {
                i64BreakPoint = n64LayerBreakPoint;
            }
            // With a non-zero layer break and a non-empty pImage0, the first layer file is opened;
            // otherwise the single image name pImage is used.
            if ((n64LayerBreakPoint != 0) &&
                (0 != pImage0.Length))
            {
                pFile.Open(pImage0,
                        pImage0_digest,
                        i64BreakPoint);
            }
            else
            {
                pFile.Open(pImage,
                        pImage_digest,
                        i64BreakPoint);
            }
            // If opening fails, Write returns false before anything is written.
            if (!pFile.IsOpen())
            {
                return false;
            }

            // The compressed header is written before the tables, but outputSector still starts at
            // 0, so the header is not counted in the sector positions compared with table LSNs.
            if (m_compressedFile != null)
            {
                //write head 8k (optional)
                if (!m_compressedFile.Write(pFile))
                {
                    return false;
                }
            }
            outputSector = 0;
            for (int i = 0; i < m_tables.Count; i++)
            {
                tempTable = GetTable(i);
                // Null entries are skipped without moving outputSector.
                if (tempTable != null)
                {                                                                         //padding
                    uiBreakPoint = tempTable.LSN;
                    // The gap between the current position and the table's LSN is filled with a
                    // CNullSpace of that many sectors. For example, the LVIDS ends at 64 + 16 =
                    // 80, so 176 null sectors are written before the anchor at 256.
                    if (outputSector < uiBreakPoint)
                    {
                        cNullSpace = new CNullSpace();
                        cNullSpace.Size = uiBreakPoint - outputSector;
                        if (!cNullSpace.Write(pFile))
                        {
                            pFile.Close();
                            cNullSpace = null;
                            return false;
                        }
                        outputSector = outputSector + cNullSpace.Size;
                        cNullSpace = null;
                    }
                    else if (outputSector > uiBreakPoint)
                    {
                        // When the position is already past the table's LSN, only a console
                        // message is printed, and the table is then written at the current
                        // position.
                        System.Console.WriteLine("Sector Write Error LSN:{0}", outputSector);
                    }
                    //Write table to file
                    if (!tempTable.Write(pFile))
                    {
                        // On any padding or table failure, the file is closed before false is
                        // returned.
                        pFile.Close();
                        return false;
                    }
                    // The counter moves by the table's Size, and the next padding is computed from
                    // this counter.
                    outputSector += (tempTable.Size) ;
                }
            }
            //close image file
            if (!pFile.Close())
            {
                return false;
            }
            // Reached only when Close succeeds, so the digest step below never runs on an image
            // that failed to close.
            boRet = true;

            //Create a sha table file.
            if ((n64LayerBreakPoint != 0) &&
                (0 != pImage.Length) &&
                (0 != pImage0.Length) &&
                (0 != pImage1.Length))
            {
                // The digest table step runs only with a non-zero layer break and all three image
                // names non-empty. Its Execute result becomes the return value; otherwise the
                // result stays true.
                pDockFile = new CDockFile();
                pDockFile.Init(pImage,
                                pImage0,
                                pImage1,
                                pImage_digest);
                pDockFile.SetError(m_pError);
                pDockFile.SetNotice(notice);
                boRet = pDockFile.Execute();
            }

            return boRet;
        }
    }
}

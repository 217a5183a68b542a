/*
 * Writes a fixed-size integrity area. Write copies the properties into a CLVID and writes it at
 * LSN, writes a CTD in the next sector, then writes CNullSector sectors until Size sectors are
 * used. The constructor sets Size to 16, so the area is the LVID, the TD and 14 null sectors.
 * CVolumeSpace.Write relies on Size to advance its sector counter.
 */
using System;
using System.Runtime.InteropServices;

namespace udf_core
{
    public class CLVIDS : CTable
    {
        private System.UInt64 m_UniqueID;
        public System.UInt64 UniqueID
        {
            get { return m_UniqueID; }
            set { m_UniqueID = value; }
        }
        private System.UInt32 m_PhysicalPartitionFreeSpace;
        public System.UInt32 PhysicalPartitionFreeSpace
        {
            get { return m_PhysicalPartitionFreeSpace; }
            set { m_PhysicalPartitionFreeSpace = value; }
        }
        private System.UInt32 m_MetadataPartitionFreeSpace;
        public System.UInt32 MetadataPartitionFreeSpace
        {
            get { return m_MetadataPartitionFreeSpace; }
            set { m_MetadataPartitionFreeSpace = value; }
        }
        private System.UInt32 m_PhysicalPartitionSize;
        public System.UInt32 PhysicalPartitionSize
        {
            get { return m_PhysicalPartitionSize; }
            set { m_PhysicalPartitionSize = value; }
        }
        private System.UInt32 m_MetadataPartitionSize;
        public System.UInt32 MetadataPartitionSize
        {
            get { return m_MetadataPartitionSize; }
            set { m_MetadataPartitionSize = value; }
        }
        private System.String m_ImplementationIdentifier;
        public System.String ImplementationIdentifier
        {
            get { return m_ImplementationIdentifier; }
            set { m_ImplementationIdentifier = value; }
        }
        private System.String m_ImplementationUse;
        public System.String ImplementationUse
        {
            get { return m_ImplementationUse; }
            set { m_ImplementationUse = value; }
        }
        private System.UInt32 m_NumberOfFiles;
        public System.UInt32 NumberOfFiles
        {
            get { return m_NumberOfFiles; }
            set { m_NumberOfFiles = value; }
        }
        private System.UInt32 m_NumberOfDirectories;
        public System.UInt32 NumberOfDirectories
        {
            get { return m_NumberOfDirectories; }
            set { m_NumberOfDirectories = value; }
        }

        private DateTime m_RecordingDate;
        public DateTime RecordingDate
        {
            get { return m_RecordingDate; }
            set { m_RecordingDate = value; }
        }
        public CLVIDS()
        {
            // Size counts sectors and bounds the padding loop in Write; a value of 2 or less
            // leaves no padding at all.
            Size = 16;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Write(CFile file)
        {
            CLVID pLVID = null;
            uint sector = 0;
            CTD pLVIDTD = null;
            CNullSector pNullsector = null;

            // sector is the offset from LSN of the next sector to write, and also the count of
            // sectors written so far.
            sector = 0;
            //output LVID = 2048 byte
            pLVID = new CLVID();
            pLVID.RecordingDateandTime = this.RecordingDate;
            // TagLocation records the absolute sector each descriptor occupies, LSN plus its
            // offset, so the LVID is at LSN and the TD at LSN + 1.
            pLVID.TagLocation = this.LSN + sector;
            pLVID.UniqueID = this.UniqueID;
            pLVID.PhysicalPartitionFreeSpace = this.PhysicalPartitionFreeSpace;
            pLVID.MetadataPartitionFreeSpace = this.MetadataPartitionFreeSpace;
            pLVID.PhysicalPartitionSize = this.PhysicalPartitionSize;
            pLVID.MetadataPartitionSize = this.MetadataPartitionSize;
            pLVID.ImplementationIdentifier = this.ImplementationIdentifier;
            pLVID.ImplementationUse = this.ImplementationUse;
            pLVID.NumberOfFiles = this.NumberOfFiles;
            pLVID.NumberOfDirectories = this.NumberOfDirectories;

            // Any failing write stops the sequence at once and returns false, leaving the area
            // only partly written.
            if (!pLVID.Write(file))
            {
                return false;
            }
            sector++;

            //output TD = 2048 byte
            pLVIDTD = new CTD();
            pLVIDTD.TagLocation = this.LSN + sector;
            
            if (!pLVIDTD.Write(file))
            {
                return false;
            }
            sector++;

            //nullsector(2048byte)
            pNullsector = new CNullSector();
            //padding to Size
            while (sector < this.Size)
            {
                // One CNullSector instance writes every padding sector. With Size 16 and sector at
                // 2 after the LVID and TD, this runs 14 times and ends with sector equal to Size.
                if (!pNullsector.Write(file))
                {
                    return false;
                }
                sector++;
            }
            return true;
        }
    }
}

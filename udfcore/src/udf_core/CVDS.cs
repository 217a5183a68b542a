/*
 * Writes the volume descriptor sequence as one block of Size slots. Six descriptors come first, in
 * the order primary, implementation use, partition, logical volume, unallocated space and
 * terminating, and null sectors fill the rest. Every descriptor is built from this object's
 * properties at write time, so they must all be set before Write. Any failed write stops the
 * sequence and returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace udf_core
{
	/// <summary>
	/// Copies its identifiers, partition layout, FSD location, integrity extent and metadata file
	/// locations into the descriptors it emits.
	/// </summary>
	public class CVDS: CTable
	{
		string	m_VolumeIdentifier;
		string	m_VolumeSetIdentifier;
		string	m_ApplicationIdentifier;
		string	m_ImplementationIdentifier;
		string	m_ImplementationUse;
		string	m_LogicalVolumeIdentifier;
		System.DateTime	m_RecordingDateandTime;

		uint	m_AccessType;
		uint	m_PartitionStartingLocation;
		uint	m_PartitionLength;
		uint	m_UnallocatedSBExtentLength;
		uint	m_UnallocatedSBExtentPosition;

        uint    m_FSDExtentLength;
        uint    m_LBNOfFSD;
        ushort  m_PRNOfFSD;

        uint    m_IntegritySequenceExtentLength;
		uint    m_IntegritySequenceExtentLocation;
        uint    m_MetadataFileLocation;
        uint    m_MetadataMirrorFileLocation;
        uint    m_MetadataBitmapFileLocation;
        
        [MarshalAs(UnmanagedType.U1)]
		bool	m_DuplicateMetadataFlag;

		public string VolumeIdentifier
		{
			get{ return(m_VolumeIdentifier); }
			set{ m_VolumeIdentifier = value; }
		}

		public string VolumeSetIdentifier
		{
			get{ return(m_VolumeSetIdentifier); }
			set{ m_VolumeSetIdentifier = value; }
		}

		public string ApplicationIdentifier
		{
			get{ return(m_ApplicationIdentifier); }
			set{ m_ApplicationIdentifier = value; }
		}

		public string ImplementationIdentifier
		{
			get{ return(m_ImplementationIdentifier); }
			set{ m_ImplementationIdentifier = value; }
		}

		public string ImplementationUse
		{
			get{ return(m_ImplementationUse); }
			set{ m_ImplementationUse = value; }
		}

		public string LogicalVolumeIdentifier
		{
			get{ return(m_LogicalVolumeIdentifier); }
			set{ m_LogicalVolumeIdentifier = value; }
		}

		public System.DateTime RecordingDateandTime
		{
			get{ return(m_RecordingDateandTime); }
			set{ m_RecordingDateandTime = value; }
		}

		public uint AccessType
		{
			get{ return(m_AccessType); }
			set{ m_AccessType = value; }
		}

		public uint PartitionStartingLocation
		{
			get{ return(m_PartitionStartingLocation); }
			set{ m_PartitionStartingLocation = value; }
		}

		public uint PartitionLength
		{
			get{ return(m_PartitionLength); }
			set{ m_PartitionLength = value; }
		}

		public uint UnallocatedSBExtentLength
		{
			get{ return(m_UnallocatedSBExtentLength); }
			set{ m_UnallocatedSBExtentLength = value; }
		}

		public uint UnallocatedSBExtentPosition
		{
			get{ return(m_UnallocatedSBExtentPosition); }
			set{ m_UnallocatedSBExtentPosition = value; }
		}

        public uint FSDExtentLength
        {
            get{ return(m_FSDExtentLength); }
            set{ m_FSDExtentLength = value; }
        }

        public uint LBNOfFSD
        {
            get{ return(m_LBNOfFSD); }
            set{ m_LBNOfFSD = value; }
        }

        public ushort PRNOfFSD
        {
            get{ return(m_PRNOfFSD); }
            set{ m_PRNOfFSD = value; }
        }

        public uint IntegritySequenceExtentLength
		{
			get{ return(m_IntegritySequenceExtentLength); }
			set{ m_IntegritySequenceExtentLength = value; }
		}

		public uint IntegritySequenceExtentLocation
		{
			get{ return(m_IntegritySequenceExtentLocation); }
			set{ m_IntegritySequenceExtentLocation = value; }
		}

        public uint MetadataFileLocation
		{
			get{ return(m_MetadataFileLocation); }
			set{ m_MetadataFileLocation = value; }
		}

		public uint MetadataMirrorFileLocation
		{
			get{ return(m_MetadataMirrorFileLocation); }
			set{ m_MetadataMirrorFileLocation = value; }
		}

		public uint MetadataBitmapFileLocation
		{
			get{ return(m_MetadataBitmapFileLocation); }
			set{ m_MetadataBitmapFileLocation = value; }
		}

		public bool DuplicateMetadataFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get{ return(m_DuplicateMetadataFlag); }
			[param: MarshalAs(UnmanagedType.U1)]
			set{ m_DuplicateMetadataFlag = value; }
		}

		public CVDS()
		{
			// The sequence fills 16 slots: 6 descriptors plus 10 null sectors.
			Size = 16;
		}

		[return: MarshalAs(UnmanagedType.U1)]
        public override bool Write(CFile file)
		{
            uint            i;
            CLVD            lvd         = null;
            CPD             pd          = null;
            CPVD            pvd         = null;
            CIUVD           iuvd        = null;
            CUSD            usd         = null;
            CTD             td          = null;
            CNullSector     nullSector  = null;

            // i is both the offset from LSN for each descriptor's TagLocation and, once
            // incremented, its sequence number. The primary descriptor sits at LSN with number 1,
            // and the unallocated space descriptor sits at LSN+4 with number 5.
            i = 0;

   			pvd = new CPVD();
			pvd.TagLocation					= LSN + i;
			pvd.RecordingDateandTime		= RecordingDateandTime;
			pvd.VolumeIdentifier			= VolumeIdentifier;
			pvd.VolumeSetIdentifier			= VolumeSetIdentifier;
			pvd.ApplicationIdentifier		= ApplicationIdentifier;
			pvd.ImplementationIdentifier	= ImplementationIdentifier;
			pvd.ImplementationUse			= ImplementationUse;
            i++;
			pvd.VolumeDescriptorSequenceNumber	= i;
			// The primary volume descriptor is the only one here given a Flags value.
			pvd.Flags						= 0x00000001;

            if (!pvd.Write(file))
            {
	            return(false);
            }

            iuvd = new CIUVD();
			iuvd.TagLocation				= LSN + i;
			iuvd.LogicalVolumeIdentifier	= LogicalVolumeIdentifier;
			// The implementation use descriptor takes the same ImplementationIdentifier and
			// ImplementationUse as the others.
			iuvd.ImplementationID			= ImplementationIdentifier;
			iuvd.ImplementationUse			= ImplementationUse;
			i++;
			iuvd.VolumeDescriptorSequenceNumber = i;

            if (!iuvd.Write(file))
            {
	            return(false);
            }

            pd = new CPD();
			pd.TagLocation					= LSN + i;
			pd.ImplementationIdentifier		= ImplementationIdentifier;
			pd.ImplementationUse			= ImplementationUse;
			pd.AccessType					= AccessType;
			// The partition values here should agree with the locations set on the logical volume
			// descriptor below, since both are built from this object.
			pd.PartitionStartingLocation	= PartitionStartingLocation;
			pd.PartitionLength				= PartitionLength;
			pd.UnallocatedSBExtentLength	= UnallocatedSBExtentLength;
			pd.UnallocatedSBExtentPosition	= UnallocatedSBExtentPosition;
            i++;
			pd.VolumeDescriptorSequenceNumber	= i;

            if (!pd.Write(file))
            {
	            return(false);
            }

            lvd = new CLVD();
			lvd.TagLocation					= LSN + i;
			lvd.LogicalVolumeIdentifier		= LogicalVolumeIdentifier;
			lvd.FSDExtentLength				= FSDExtentLength;
			lvd.LBNOfFSD					= LBNOfFSD;
			lvd.PRNOfFSD					= PRNOfFSD;
			lvd.ImplementationIdentifier	= ImplementationIdentifier;
			lvd.ImplementationUse			= ImplementationUse;
			lvd.IntegritySequenceExtentLength	= IntegritySequenceExtentLength;
			lvd.IntegritySequenceExtentLocation	= IntegritySequenceExtentLocation;
            lvd.MetadataFileLocation        = MetadataFileLocation;
			lvd.MetadataMirrorFileLocation	= MetadataMirrorFileLocation;
			lvd.MetadataBitmapFileLocation	= MetadataBitmapFileLocation;
			// Metadata locations and the duplicate flag pass through unchanged from this object's
			// properties.
			lvd.DuplicateMetadataFlag		= DuplicateMetadataFlag;
            i++;
			lvd.VolumeDescriptorSequenceNumber	= i;

            if(!lvd.Write(file))
            {
	            return(false);
            }

			usd = new CUSD();
			usd.TagLocation = LSN + i;
			// No unallocated extents are recorded.
			usd.NumberofAllocationDescriptors = 0;
			i++;
			usd.VolumeDescriptorSequenceNumber	= i;

            if(!usd.Write(file))
            {
	            return(false);
            }

			// The terminating descriptor takes LSN+5 and, unlike the others, gets no sequence
			// number.
			td = new CTD();
            td.TagLocation = LSN + i;
            i++;

            if (!td.Write(file))
            {
	            return(false);
            }

            nullSector = new CNullSector();

		    // Starts at i = 6 and writes null sectors until the block reaches Size, so writing
		    // starts at the slot after the terminating descriptor.
		    while (i < Size)
		    {
                if (!nullSector.Write(file))
                {
                    return(false);
                }
                i++;
		    }

            return(true);
		}
	}
}

/*
 * Writes the volume-level descriptors of a UDF 2.50 image. Each Write clears a one-sector buffer
 * through InitBuffer and fills fields at fixed ECMA-167 offsets. Multi-byte fields go through
 * Swap16 and Swap32, and strings and identifiers go through the base class helpers. Each Write
 * ends with WriteDescriptor, passing the tag identifier and the descriptor's byte length. The
 * volume recognition descriptors do not use a tag and write their sector directly. The Logical
 * Volume Descriptor defines partition reference 0 as the physical partition and 1 as the metadata
 * partition. The FSD location and the integrity descriptor's two-entry tables rely on that order.
 */
using System;
using System.Runtime.InteropServices;

namespace udf_core
{
	//------------------------------------------------------------------------
	// Volume Structure Descriptors of the Volume Recognition Sequence (ECMA-167 2/9)
	//------------------------------------------------------------------------
	public abstract class CVolumeStructureDescriptor : CTable
	{
		protected abstract string StandardIdentifier { get; }

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			// Each recognition descriptor takes a full sector. Everything after byte 6 stays zero.
			if (!file.InitBuffer(CDescriptorTag.SECTOR))
			{
				return false;
			}
			file.Buf[0] = 0;									// structure type
			CopyString(file.Buf, 1, StandardIdentifier, 5);
			file.Buf[6] = 1;									// structure version
			return file.Write(CDescriptorTag.SECTOR);
		}
	}

	public class CBEA : CVolumeStructureDescriptor
	{
		/// <summary>
		/// Beginning Extended Area. It opens the recognition sequence, NSR03 marks the UDF 2.x
		/// content, and TEA01 closes the sequence.
		/// </summary>
		protected override string StandardIdentifier { get { return "BEA01"; } }
	}

	public class CNSR : CVolumeStructureDescriptor
	{
		protected override string StandardIdentifier { get { return "NSR03"; } }
	}

	public class CTEA : CVolumeStructureDescriptor
	{
		protected override string StandardIdentifier { get { return "TEA01"; } }
	}

	//------------------------------------------------------------------------
	// Anchor Volume Descriptor Pointer (tag 2)
	//------------------------------------------------------------------------
	public class CAVDP : CDescriptorTag
	{
		public uint MainVDSExtentLength;
		public uint MainVDSExtentLocation;
		public uint ReserveVDSExtentLength;
		public uint ReserveVDSExtentLocation;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			Swap32(file.Buf, 16, MainVDSExtentLength);
			Swap32(file.Buf, 20, MainVDSExtentLocation);
			Swap32(file.Buf, 24, ReserveVDSExtentLength);
			Swap32(file.Buf, 28, ReserveVDSExtentLocation);
			// 512 is the whole descriptor length. The main and reserve sequence extents are the
			// only fields in the body.
			return WriteDescriptor(file, 2, 512);
		}
	}

	//------------------------------------------------------------------------
	// Primary Volume Descriptor (tag 1)
	//------------------------------------------------------------------------
	public class CPVD : CDescriptorTag
	{
		public uint VolumeDescriptorSequenceNumber;
		public DateTime RecordingDateandTime;
		public string VolumeIdentifier;
		public string VolumeSetIdentifier;
		public string ApplicationIdentifier;
		public string ImplementationIdentifier;
		public string ImplementationUse;
		public UInt16 Flags;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			byte[] sffix = new byte[8];
			byte[] b = file.Buf;
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			// The buffer is read again after InitBuffer, because InitBuffer can swap in a larger
			// array and the earlier reference would then point to a discarded buffer.
			b = file.Buf;
			Swap32(b, 16, VolumeDescriptorSequenceNumber);
			Swap32(b, 20, 0);								// primary volume descriptor number
			CopyDstring(b, 24, VolumeIdentifier, 32);
			Swap16(b, 56, 1);								// volume sequence number
			Swap16(b, 58, 1);								// maximum volume sequence number
			// Interchange level 2 is written both as the level and as the maximum level.
			Swap16(b, 60, 2);								// interchange level
			Swap16(b, 62, 2);								// maximum interchange level
			Swap32(b, 64, 1);								// character set list
			Swap32(b, 68, 1);								// maximum character set list
			CopyDstring(b, 72, VolumeSetIdentifier, 128);
			CopyCharspec(b, 200);							// descriptor character set
			CopyCharspec(b, 264);							// explanatory character set
			// Each entity identifier gets its own suffix. A new 8-byte array is made before the
			// second suffix, so nothing from the first one carries over.
			GetApplicationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 344, ApplicationIdentifier, sffix, sffix.Length);
			CopyTimestamp(b, 376, ref RecordingDateandTime);
			sffix = new byte[8];
			GetImplementationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 388, ImplementationIdentifier, sffix, sffix.Length);
			CopyString(b, 420, ImplementationUse, 64);
			Swap16(b, 488, Flags);
			return WriteDescriptor(file, 1, 512);
		}
	}

	//------------------------------------------------------------------------
	// Implementation Use Volume Descriptor (tag 4, UDF 2.2.7)
	//------------------------------------------------------------------------
	public class CIUVD : CDescriptorTag
	{
		public uint VolumeDescriptorSequenceNumber;
		public string LogicalVolumeIdentifier;
		public string ImplementationID;
		public string ImplementationUse;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			byte[] sffix = new byte[8];
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			byte[] b = file.Buf;
			Swap32(b, 16, VolumeDescriptorSequenceNumber);
			GetUDFIdentifierSuffix(sffix, sffix.Length);
			// UDF's Implementation Use Volume Descriptor is marked by the "*UDF LV Info" entity
			// and carries the logical volume identifier and its charset.
			CopyEntityID(b, 20, "*UDF LV Info", sffix, sffix.Length);
			CopyCharspec(b, 52);							// LVI charset
			CopyDstring(b, 116, LogicalVolumeIdentifier, 128);
			sffix = new byte[8];
			GetImplementationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 352, ImplementationID, sffix, sffix.Length);
			CopyString(b, 384, ImplementationUse, 128);
			return WriteDescriptor(file, 4, 512);
		}
	}

	//------------------------------------------------------------------------
	// Partition Descriptor (tag 5)
	//------------------------------------------------------------------------
	public class CPD : CDescriptorTag
	{
		public uint VolumeDescriptorSequenceNumber;
		public string ImplementationIdentifier;
		public string ImplementationUse;
		public uint AccessType;
		public uint PartitionStartingLocation;
		public uint PartitionLength;
		public uint UnallocatedSBExtentLength;
		public uint UnallocatedSBExtentPosition;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			byte[] sffix = new byte[8];
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			byte[] b = file.Buf;
			Swap32(b, 16, VolumeDescriptorSequenceNumber);
			Swap16(b, 20, 1);								// partition flags: allocated
			Swap16(b, 22, 0);								// partition number
			// The contents identifier is written with a suffix length of 0, so its suffix bytes
			// stay zero.
			CopyEntityID(b, 24, "+NSR03", sffix, 0);
			// partition header descriptor: unallocated space bitmap (short_ad)
			Swap32(b, 56 + 8, UnallocatedSBExtentLength);
			Swap32(b, 56 + 12, UnallocatedSBExtentPosition);
			Swap32(b, 184, AccessType);
			Swap32(b, 188, PartitionStartingLocation);
			Swap32(b, 192, PartitionLength);
			GetImplementationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 196, ImplementationIdentifier, sffix, sffix.Length);
			CopyString(b, 228, ImplementationUse, 128);
			return WriteDescriptor(file, 5, 512);
		}
	}

	//------------------------------------------------------------------------
	// Logical Volume Descriptor (tag 6) with a type 1 (physical) and a type 2
	// (metadata, UDF 2.2.10) partition map
	//------------------------------------------------------------------------
	public class CLVD : CDescriptorTag
	{
		public uint VolumeDescriptorSequenceNumber;
		public string LogicalVolumeIdentifier;
		public uint FSDExtentLength;
		public uint LBNOfFSD;
		public UInt16 PRNOfFSD;
		public string ImplementationIdentifier;
		public string ImplementationUse;
		public uint IntegritySequenceExtentLength;
		public uint IntegritySequenceExtentLocation;
		public uint MetadataFileLocation;
		public uint MetadataMirrorFileLocation;
		public uint MetadataBitmapFileLocation;
		public bool DuplicateMetadataFlag;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			byte[] sffix = new byte[8];
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			byte[] b = file.Buf;
			Swap32(b, 16, VolumeDescriptorSequenceNumber);
			CopyCharspec(b, 20);
			CopyDstring(b, 84, LogicalVolumeIdentifier, 128);
			// The logical block size is one sector. Every LBN and block count in this image is
			// counted in these blocks.
			Swap32(b, 212, SECTOR);							// logical block size
			GetDomainIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 216, "*OSTA UDF Compliant", sffix, sffix.Length);
			// logical volume contents use: long_ad of the File Set Descriptor
			Swap32(b, 248, FSDExtentLength);
			Swap32(b, 252, LBNOfFSD);
			Swap16(b, 256, PRNOfFSD);
			// The map table is 70 bytes: a 6-byte type 1 map followed by a 64-byte type 2 map,
			// starting at byte 440.
			Swap32(b, 264, 6 + 64);							// map table length
			Swap32(b, 268, 2);								// number of partition maps
			sffix = new byte[8];
			GetImplementationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 272, ImplementationIdentifier, sffix, sffix.Length);
			CopyString(b, 304, ImplementationUse, 128);
			Swap32(b, 432, IntegritySequenceExtentLength);
			Swap32(b, 436, IntegritySequenceExtentLocation);
			// type 1 partition map
			b[440] = 1;
			b[441] = 6;
			Swap16(b, 442, 1);								// volume sequence number
			Swap16(b, 444, 0);								// partition number
			// type 2 partition map: metadata partition
			b[446] = 2;
			b[447] = 64;
			sffix = new byte[8];
			GetUDFIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 450, "*UDF Metadata Partition", sffix, sffix.Length);
			Swap16(b, 482, 1);								// volume sequence number
			Swap16(b, 484, 0);								// partition number
			Swap32(b, 486, MetadataFileLocation);
			Swap32(b, 490, MetadataMirrorFileLocation);
			Swap32(b, 494, MetadataBitmapFileLocation);
			// The allocation and alignment units are both 32 blocks.
			Swap32(b, 498, 32);								// allocation unit size (blocks)
			Swap16(b, 502, 32);								// alignment unit size (blocks)
			b[504] = (byte)(DuplicateMetadataFlag ? 1 : 0);
			// 510 bytes in all: 440 bytes of header and fields plus the 70-byte map table.
			return WriteDescriptor(file, 6, 440 + 6 + 64);
		}
	}

	//------------------------------------------------------------------------
	// Unallocated Space Descriptor (tag 7)
	//------------------------------------------------------------------------
	public class CUSD : CDescriptorTag
	{
		public uint VolumeDescriptorSequenceNumber;
		public uint NumberofAllocationDescriptors;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			Swap32(file.Buf, 16, VolumeDescriptorSequenceNumber);
			Swap32(file.Buf, 20, NumberofAllocationDescriptors);
			// The length counts 24 header bytes plus 8 bytes per allocation descriptor. With 0
			// descriptors it is 24.
			return WriteDescriptor(file, 7, 24 + (int)NumberofAllocationDescriptors * 8);
		}
	}

	//------------------------------------------------------------------------
	// Terminating Descriptor (tag 8)
	//------------------------------------------------------------------------
	public class CTD : CDescriptorTag
	{
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			// Only the tag is written. The rest of the 512-byte descriptor is zero.
			return WriteDescriptor(file, 8, 512);
		}
	}

	//------------------------------------------------------------------------
	// Logical Volume Integrity Descriptor (tag 9), closed, two partitions
	//------------------------------------------------------------------------
	public class CLVID : CDescriptorTag
	{
		public DateTime RecordingDateandTime;
		public UInt64 UniqueID;
		public uint PhysicalPartitionFreeSpace;
		public uint MetadataPartitionFreeSpace;
		public uint PhysicalPartitionSize;
		public uint MetadataPartitionSize;
		public string ImplementationIdentifier;
		public string ImplementationUse;
		public uint NumberOfFiles;
		public uint NumberOfDirectories;

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			byte[] sffix = new byte[8];
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			byte[] b = file.Buf;
			CopyTimestamp(b, 16, ref RecordingDateandTime);
			Swap32(b, 28, 1);								// integrity type: close
			// The logical volume header carries the unique ID. UDF requires this ID to be higher
			// than every unique ID used in the file system.
			CopyLogicalVolumeHeaderDescriptor(b, 40, UniqueID);
			Swap32(b, 72, 2);								// number of partitions
			// 46 bytes of implementation use, from offset 96 up to 142: a 32-byte entity
			// identifier, the file and directory counts, and three 2-byte UDF revisions.
			Swap32(b, 76, 46);								// length of implementation use
			// There is one free space entry and one size entry for each partition, in partition
			// reference order: physical first, metadata second.
			Swap32(b, 80, PhysicalPartitionFreeSpace);
			Swap32(b, 84, MetadataPartitionFreeSpace);
			Swap32(b, 88, PhysicalPartitionSize);
			Swap32(b, 92, MetadataPartitionSize);
			GetImplementationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 96, ImplementationIdentifier, sffix, sffix.Length);
			Swap32(b, 128, NumberOfFiles);
			Swap32(b, 132, NumberOfDirectories);
			// Revisions are stored as BCD, so 0x0250 means UDF 2.50.
			Swap16(b, 136, 0x0250);							// minimum UDF read revision
			Swap16(b, 138, 0x0250);							// minimum UDF write revision
			Swap16(b, 140, 0x0250);							// maximum UDF write revision
			// 142 bytes: the fixed fields end at 80, the two tables take 16 bytes, and the
			// implementation use takes 46.
			return WriteDescriptor(file, 9, 142);
		}
	}
}

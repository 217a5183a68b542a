/*
 * Lays out the UDF 2.50 partition as a list of tables, each at a logical block number, and writes
 * them in block order. Init gives locations inside the metadata partition to the File Set
 * Descriptor and the tree's tables. It then places the metadata file entry, the metadata contents,
 * the optional mirror copy and every file's data extents. Write goes through the sorted list,
 * fills gaps with zero sectors and refuses overlaps. SetError must be called before Init or Write,
 * because both report through m_pError.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace udf_core
{
	//========================================================================
	// ; Member          : CLogicalVolume
	// ; Description     : the partition (UDF 2.50): metadata file entries, the metadata
	//                     partition (File Set Descriptor, ICBs, directories) and its
	//                     mirror, and the file data, each at its LBN
	//========================================================================
	public class CLogicalVolume : CTable
	{
		/// <summary>
		/// Pairs a table with its starting block. Sorting orders these by LBN, which is the order
		/// Write needs.
		/// </summary>
		private class Placed : IComparable
		{
			public uint LBN;
			public CTable Table;
			public int CompareTo(object o) { return LBN.CompareTo(((Placed)o).LBN); }
		}

		private CErrorDetail m_pError;
		private CCompressedFileHeader m_compressedFile;
		private ArrayList m_placed = new ArrayList();
		private CFSD m_fsd;

		public uint FreeSpace;
		public string LogicalVolumeIdentifier;
		public string FileSetIdentifer;
		public bool DuplicateMetadataFlag;
		public uint LBNOfMetadataFE;
		public uint LBNOfMetadataMirrorFE;
		/// <summary>
		/// Starts at 0xFFFFFFFF. Nothing in this class changes it.
		/// </summary>
		public uint LBNOfMetadataBitmapFE = 0xFFFFFFFF;
		public uint LBNOfUnallocatedSpaceBitmap;
		public uint UnallocatedSpaceBitmapLength;
		public uint AccessType;
		public DateTime RecordingDate;
		public string ImplementationIdentifier;
		public uint UIDMappingDataLBN;
		public uint UIDMappingDataLen;
		public uint Files;
		public uint Directories;
		public uint MetadataFreeSpace;
		public uint MetadataSize;
		/// <summary>
		/// The File Set Descriptor long_ad points at one sector at block 0 of partition reference
		/// 1. That reference is the metadata partition map that CLVD writes second.
		/// </summary>
		public uint FSDExtentLength = CDescriptorTag.SECTOR;
		public uint LBNOfFSD = 0;
		public UInt16 PRNOfFSD = 1;
		public UInt64 NextUniqueID;

		public void SetError(CErrorDetail pError)
		{
			m_pError = pError;
		}

		public void SetCompressedFile(CCompressedFileHeader compressedFile)
		{
			m_compressedFile = compressedFile;
		}

		private void Place(uint lbn, CTable table)
		{
			Placed p = new Placed();
			p.LBN = lbn;
			p.Table = table;
			m_placed.Add(p);
		}

		/// <summary>
		/// The metadata or mirror file entry. It has one short_ad for each extent, and its times
		/// are set to the recording date.
		/// </summary>
		private CFileEntry MetadataFileEntry(byte type, uint lbn, ArrayList extents)
		{
			CFileEntry fe = new CFileEntry();
			fe.FileType = type;
			fe.TagLocation = lbn;
			fe.ImplementationIdentifier = ImplementationIdentifier;
			fe.AccessTime = fe.ModificationTime = fe.CreationTime = RecordingDate;
			fe.Permissions = 0;
			foreach (CAllocationDescriptor ad in extents)
			{
				CShortAD sad = new CShortAD();
				sad.ExtentLength = ad.ExtentLength;
				sad.ExtentPosition = ad.LBN;
				fe.ADs.Add(sad);
			}
			return fe;
		}

		// metadata: CAllocationDescriptor extents of the metadata file; metadataMirror: of its mirror
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Init(CFileData filedata, ArrayList metadata, ArrayList metadataMirror)
		{
			if (metadata == null || metadata.Count == 0)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_METADATA_LENGTH, this, "no metadata extent");
				return false;
			}
			// File Set Descriptor at block 0 of the metadata partition, the tree from block 1
			m_fsd = new CFSD();
			// The FSD takes block 0 of the metadata partition, which is why the numbering of tree
			// tables starts at block 1.
			m_fsd.TagLocation = 0;
			m_fsd.RecordingDateandTime = RecordingDate;
			m_fsd.InterchangeLevel = 3;
			m_fsd.MaximumInterchangeLevel = 3;
			m_fsd.CharacterSetList = 1;
			m_fsd.MaximumCharacterSetList = 1;
			m_fsd.LogicalVolumeIdentifier = LogicalVolumeIdentifier;
			m_fsd.FileSetIdentifer = FileSetIdentifer;

			ArrayList tables = new ArrayList();
			// The tree's entries must be created before SetICB collects them into tables.
			if (!filedata.CreateEntries(ImplementationIdentifier, null))
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_UDF_XML, this, filedata.ErrStr);
				return false;
			}
			filedata.SetICB(tables);
			// Each table gets the next free block, and the counter grows by the table's Size in
			// sectors. Example: sizes 1, 1 and 3 get blocks 1, 2 and 3, and block ends at 6.
			uint block = 1;
			foreach (CTable t in tables)
			{
				if (t is CFileEntry)
				{
					((CFileEntry)t).TagLocation = block;
				}
				else if (t is CDirectory)
				{
					((CDirectory)t).TagLocationBase = block;
				}
				else if (t is CNamedStream)
				{
					((CNamedStream)t).SetLocation(0, block);
				}
				block += t.Size;
			}
			m_fsd.LBNOfRootDirectoryICB = filedata.ICB.TagLocation;

			uint metaBytes = 0;
			foreach (CAllocationDescriptor ad in metadata)
			{
				metaBytes += ad.ExtentLength;
			}
			// MetadataSize adds up every metadata extent. The fit check below uses only the first
			// extent, because all tables are placed contiguously from that extent's LBN.
			MetadataSize = metaBytes / CDescriptorTag.SECTOR;
			if (block > ((CAllocationDescriptor)metadata[0]).ExtentLength / CDescriptorTag.SECTOR)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_METADATA_LENGTH, this,
					string.Format("metadata needs {0} blocks, the metadata extent holds {1}", block, ((CAllocationDescriptor)metadata[0]).ExtentLength / CDescriptorTag.SECTOR));
				return false;
			}
			MetadataFreeSpace = MetadataSize - block;

			// physical partition: metadata (and mirror) file entries and contents, file data
			Place(LBNOfMetadataFE, MetadataFileEntry(CFileEntry.FT_METADATA, LBNOfMetadataFE, metadata));
			PlaceMetadata(((CAllocationDescriptor)metadata[0]).LBN, tables);
			if (metadataMirror != null && metadataMirror.Count > 0)
			{
				Place(LBNOfMetadataMirrorFE, MetadataFileEntry(CFileEntry.FT_METADATA_MIRROR, LBNOfMetadataMirrorFE, metadataMirror));
				PlaceMetadata(((CAllocationDescriptor)metadataMirror[0]).LBN, tables);
			}
			else
			{
				// Without a mirror, the mirror file entry location is set to the main metadata
				// file entry.
				LBNOfMetadataMirrorFE = LBNOfMetadataFE;
			}
			PlaceFileData(filedata);
			m_placed.Sort();

			uint used = 0;
			foreach (Placed p in m_placed)
			{
				used += p.Table.Size;
			}
			// Size is the partition size in sectors. Free space is the sectors no placed table
			// covers, and it stops at 0 rather than going negative.
			FreeSpace = (Size > used) ? Size - used : 0;
			uint files = 0, dirs = 0, maxID = 0;
			filedata.GetFiles(&files, &dirs);
			filedata.GetMaxUniqueID(&maxID);
			Files = files;
			Directories = dirs;
			// The next unique ID is at least 16, or one more than the largest ID in the tree if
			// that is larger.
			NextUniqueID = Math.Max(16u, maxID + 1u);
			UnallocatedSpaceBitmapLength = 0;
			return true;
		}

		private void PlaceMetadata(uint lbn, ArrayList tables)
		{
			// The FSD and the tables keep the same relative offsets at lbn as the block numbers
			// given in Init. This is how one list serves both the main metadata and the mirror.
			Place(lbn, m_fsd);
			uint block = 1;
			foreach (CTable t in tables)
			{
				Place(lbn + block, t);
				block += t.Size;
			}
		}

		private void PlaceFileData(CFileData data)
		{
			for (int i = 0; i < data.GetNumberOfExtent(); i++)
			{
				CExtent e = data.GetExtent(i);
				CFileExtent fe = new CFileExtent();
				fe.FilePath = data.FilePath;
				fe.LBN = e.LBN;
				fe.BP = e.BP;
				fe.ExtentLength = e.ExtentLength;
				// Byte lengths are rounded up to whole sectors, so a 1-byte extent takes one
				// sector. Zero-length extents are not placed.
				fe.Size = (e.ExtentLength + CDescriptorTag.SECTOR - 1) / CDescriptorTag.SECTOR;
				if (fe.Size > 0)
				{
					Place(e.LBN, fe);
				}
			}
			for (int i = 0; i < data.GetNumberOfNamedStreamData(); i++)
			{
				CNamedStreamData nsd = data.GetNamedStreamData(i);
				CFileExtent fe = new CFileExtent();
				fe.FilePath = nsd.FilePath;
				fe.LBN = nsd.LBN;
				fe.ExtentLength = nsd.ExtentLength;
				fe.Size = (nsd.ExtentLength + CDescriptorTag.SECTOR - 1) / CDescriptorTag.SECTOR;
				if (fe.Size > 0)
				{
					Place(nsd.LBN, fe);
				}
			}
			// Recurses through the children, so file data from the whole tree ends up in m_placed.
			for (int i = 0; i < data.GetNumberOfChild(); i++)
			{
				PlaceFileData(data.GetChild(i));
			}
		}

		// writes the partition: each placed table at its LBN, zeros between, Size sectors in all
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			uint pos = 0;
			foreach (Placed p in m_placed)
			{
				// Because the list is sorted, each table must start at or after the end of the one
				// before it. Otherwise the layout overlaps and nothing further is written.
				if (p.LBN < pos)
				{
					m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_UDF_XML, this,
						string.Format("LBN {0} overlaps the data before it (up to {1})", p.LBN, pos));
					m_pError.SetErrorInfo(MuxCommon.MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList());
					return false;
				}
				// Example: a table at LBN 10 with Size 2 and the next at LBN 15. This writes 10
				// zero sectors, the first table, 3 zero sectors, then the second table.
				if (!Pad(file, p.LBN - pos) || !p.Table.Write(file))
				{
					return false;
				}
				pos = p.LBN + p.Table.Size;
			}
			// The tail is padded out to Size sectors. If the placed tables run past Size, the
			// write fails.
			return (pos <= Size) && Pad(file, Size - pos);
		}

		private static bool Pad(CFile file, uint sectors)
		{
			if (sectors == 0)
			{
				return true;
			}
			CNullSpace space = new CNullSpace();
			space.Size = sectors;
			return space.Write(file);
		}
	}
}

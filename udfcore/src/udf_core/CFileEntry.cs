using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace udf_core
{
	//========================================================================
	// ; Member          : CFileEntry
	// ; Description     : Extended File Entry (ECMA-167 4/14.17, tag 266), one block
	//========================================================================
	public class CFileEntry : CDescriptorTag
	{
		public const byte FT_DIRECTORY = 4;
		public const byte FT_FILE = 5;
		public const byte FT_STREAM_DIRECTORY = 13;
		public const byte FT_METADATA = 250;
		public const byte FT_METADATA_MIRROR = 251;
		public const byte FT_METADATA_BITMAP = 252;

		public byte FileType;
		public UInt64 UniqueID;
		/// <summary>
		/// Starts with the same base value that CFileData uses.
		/// </summary>
		public uint Permissions = 0x00001084;
		/// <summary>
		/// CreateEntries adds one to this for each child directory.
		/// </summary>
		public UInt16 FileLinkCount = 1;
		public DateTime AccessTime;
		public DateTime ModificationTime;
		public DateTime CreationTime;
		public string ImplementationIdentifier;
		// short_ad (partition of this entry) when false, long_ad when true
		public bool LongAD;
		public ArrayList ADs = new ArrayList();			// CAD
		public CDirectory DirectoryData;				// directory contents, short_ad to it
		public CFileEntry StreamDirectory;				// named stream directory ICB
		/// <summary>
		/// Used only when the descriptors' lengths sum to 0.
		/// </summary>
		public UInt64 InformationLengthOverride;		// length when ADs do not give it

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			byte[] sffix = new byte[8];
			if (!file.InitBuffer(SECTOR))
			{
				return false;
			}
			byte[] b = file.Buf;
			ArrayList ads = ADs;
			// A directory's data is always described by one short_ad pointing at its FIDs. The
			// short_ad replaces ADs, so any entries in ADs are not written.
			if (DirectoryData != null)
			{
				CShortAD ad = new CShortAD();
				ad.ExtentLength = DirectoryData.DataLength;
				ad.ExtentPosition = DirectoryData.TagLocationBase;
				ads = new ArrayList();
				ads.Add(ad);
			}
			UInt64 infoLength = 0, blocks = 0;
			foreach (CAD ad in ads)
			{
				infoLength += ad.ExtentLength;
				// For example, lengths 5000 and 2048 give infoLength 7048 and blocks 3 + 1 = 4.
				blocks += (ad.ExtentLength + (uint)SECTOR - 1) / (uint)SECTOR;
			}
			if (infoLength == 0)
			{
				infoLength = InformationLengthOverride;
			}
			// The first descriptor alone selects the AD type in the ICB tag: 0 for short_ad, 1 for
			// long_ad.
			UInt16 flags = (UInt16)((ads.Count > 0 && ads[0] is CLongAD) ? 1 : 0);
			CopyICBTag(b, 16, FileType, flags);
			Swap32(b, 36, 0xFFFFFFFF);						// uid
			Swap32(b, 40, 0xFFFFFFFF);						// gid
			Swap32(b, 44, Permissions);
			Swap16(b, 48, FileLinkCount);
			Swap64(b, 56, infoLength);
			Swap64(b, 64, infoLength);						// object size
			Swap64(b, 72, blocks);
			CopyTimestamp(b, 80, ref AccessTime);
			CopyTimestamp(b, 92, ref ModificationTime);
			CopyTimestamp(b, 104, ref CreationTime);
			CopyTimestamp(b, 116, ref ModificationTime);	// attribute time
			Swap32(b, 128, 1);								// checkpoint
			if (StreamDirectory != null)
			{
				Swap32(b, 152, SECTOR);
				Swap32(b, 156, StreamDirectory.TagLocation);
				Swap16(b, 160, 1);
			}
			GetImplementationIdentifierSuffix(sffix, sffix.Length);
			CopyEntityID(b, 168, ImplementationIdentifier, sffix, sffix.Length);
			Swap64(b, 200, UniqueID);
			Swap32(b, 208, 0);								// L_EA
			uint bp = 216;
			// Only the first 114 descriptors fit, because (2048 - 216) / 16 = 114.
			int max = (SECTOR - 216) / 16;
			for (int i = 0; i < ads.Count && i < max; i++)
			{
				unsafe
				{
					((CAD)ads[i]).Copy(b, &bp);
				}
			}
			// L_AD is the number of bytes the Copy calls advanced bp past 216. The descriptor
			// length passed below covers the header plus these.
			Swap32(b, 212, bp - 216);						// L_AD
			return WriteDescriptor(file, 266, (int)bp);
		}
	}

	//========================================================================
	// ; Member          : CDirectory
	// ; Description     : directory contents: File Identifier Descriptors (tag 257)
	//                     of the parent and of each child
	//========================================================================
	public class CDirectory : CDescriptorTag
	{
		public class Entry
		{
			public string Name;				// null: parent entry
			public CFileEntry ICB;
			public bool IsDir;
			public bool Hidden;
		}

		private ArrayList m_entries = new ArrayList();

		// block of the first sector (tag locations of the FIDs count from it)
		public uint TagLocationBase;

		public void AddEntry(string name, CFileEntry icb, bool isDir, bool hidden)
		{
			Entry e = new Entry();
			e.Name = name;
			e.ICB = icb;
			e.IsDir = isDir;
			e.Hidden = hidden;
			m_entries.Add(e);
			// Size is recomputed on every add, so it always covers DataLength rounded up to whole
			// sectors.
			Size = (DataLength + (uint)SECTOR - 1) / (uint)SECTOR;
		}

		public static byte[] EncodeName(string name)
		{
			bool wide = false;
			foreach (char c in name)
			{
				// One character above 0xFF makes the whole name 16-bit. "a.txt" encodes to 6
				// bytes; a 3-character name with such a character encodes to 7.
				if (c > 0xFF) wide = true;
			}
			byte[] d = new byte[1 + name.Length * (wide ? 2 : 1)];
			d[0] = (byte)(wide ? 16 : 8);
			for (int i = 0; i < name.Length; i++)
			{
				if (wide)
				{
					d[1 + i * 2] = (byte)(name[i] >> 8);
					d[2 + i * 2] = (byte)name[i];
				}
				else
				{
					d[1 + i] = (byte)name[i];
				}
			}
			return d;
		}

		private static int FidLength(Entry e)
		{
			int lfi = (e.Name == null) ? 0 : EncodeName(e.Name).Length;
			// The 38-byte fixed part plus the name is rounded up to a multiple of 4. A parent
			// entry takes 40 bytes and "a.txt" takes 44.
			return (38 + lfi + 3) & ~3;
		}

		public uint DataLength
		{
			get
			{
				uint len = 0;
				foreach (Entry e in m_entries)
				{
					len += (uint)FidLength(e);
				}
				return len;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			// The buffer is whole sectors, so it relies on Size as kept by AddEntry.
			int total = (int)(Size * SECTOR);
			if (!file.InitBuffer(total))
			{
				return false;
			}
			byte[] b = file.Buf;
			uint bp = 0;
			foreach (Entry e in m_entries)
			{
				byte[] name = (e.Name == null) ? new byte[0] : EncodeName(e.Name);
				int len = FidLength(e);
				Swap16(b, bp + 16, 1);						// file version number
				byte ch = 0;
				if (e.Hidden) ch |= 0x01;
				if (e.IsDir) ch |= 0x02;
				if (e.Name == null) ch |= 0x08;				// parent
				b[bp + 18] = ch;
				// This length counts the compression ID byte too, so "a.txt" stores 6.
				b[bp + 19] = (byte)name.Length;
				Swap32(b, bp + 20, SECTOR);					// ICB long_ad
				// Every referenced ICB must have its TagLocation set before this is written.
				Swap32(b, bp + 24, e.ICB.TagLocation);
				Swap16(b, bp + 28, 1);
				Swap16(b, bp + 36, 0);						// L_IU
				Array.Copy(name, 0, b, bp + 38, name.Length);
				// TagLocation is set before SetTag for each FID, as the sector the FID starts in.
				// For example, an FID starting at byte 2100 gets TagLocationBase + 1.
				TagLocation = TagLocationBase + bp / (uint)SECTOR;
				SetTag(b, bp, 257, len);
				bp += (uint)len;
			}
			return file.Write(total);
		}
	}

	//------------------------------------------------------------------------
	// a named stream of a file: its data extent in the physical partition
	//------------------------------------------------------------------------
	public class CNamedStreamData
	{
		public string FileName;
		public string FilePath;
		public uint LBN;
		public uint ExtentLength;
	}

	//========================================================================
	// ; Member          : CNamedStream
	// ; Description     : stream directory of a file: its Extended File Entry,
	//                     the FIDs and one Extended File Entry per stream
	//========================================================================
	public class CNamedStream : CTable
	{
		public CFileEntry StreamDirectoryICB = new CFileEntry();
		public CDirectory Directory = new CDirectory();
		public ArrayList StreamICBs = new ArrayList();

		public CNamedStream(CFileEntry owner, ArrayList streams, UInt64 firstUniqueID)
		{
			StreamDirectoryICB.FileType = CFileEntry.FT_STREAM_DIRECTORY;
			StreamDirectoryICB.DirectoryData = Directory;
			StreamDirectoryICB.ImplementationIdentifier = owner.ImplementationIdentifier;
			// The owner's times must be set before construction, because they are copied here.
			StreamDirectoryICB.AccessTime = StreamDirectoryICB.ModificationTime = StreamDirectoryICB.CreationTime = owner.ModificationTime;
			Directory.AddEntry(null, owner, false, false);
			foreach (CNamedStreamData data in streams)
			{
				CFileEntry fe = new CFileEntry();
				fe.FileType = CFileEntry.FT_FILE;
				// The first stream takes firstUniqueID itself, and each later stream takes one
				// more.
				fe.UniqueID = firstUniqueID++;
				fe.ImplementationIdentifier = owner.ImplementationIdentifier;
				fe.AccessTime = fe.ModificationTime = fe.CreationTime = owner.ModificationTime;
				CLongAD ad = new CLongAD();
				ad.ExtentLBN = data.LBN;
				ad.ExtentLength = data.ExtentLength;
				fe.ADs.Add(ad);
				StreamICBs.Add(fe);
				Directory.AddEntry(data.FileName, fe, false, false);
			}
			// The owner's entry now refers to the stream directory, so the owner must be written
			// after SetLocation places it.
			owner.StreamDirectory = StreamDirectoryICB;
			// Size is in blocks: one for the stream directory ICB, the directory's sectors, and
			// one per stream ICB. Two short-named streams give 1 + 1 + 2 = 4.
			Size = 1 + Directory.Size + (uint)StreamICBs.Count;
		}

		// places the parts from block `block` of the metadata partition
		public void SetLocation(uint lsn, uint block)
		{
			LSN = lsn;
			StreamDirectoryICB.TagLocation = block;
			Directory.TagLocationBase = block + 1;
			// The layout follows the order in Write: stream directory ICB, FIDs, then the stream
			// ICBs.
			uint n = block + 1 + Directory.Size;
			foreach (CFileEntry fe in StreamICBs)
			{
				fe.TagLocation = n++;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			if (!StreamDirectoryICB.Write(file) || !Directory.Write(file))
			{
				return false;
			}
			foreach (CFileEntry fe in StreamICBs)
			{
				if (!fe.Write(file))
				{
					return false;
				}
			}
			return true;
		}
	}
}

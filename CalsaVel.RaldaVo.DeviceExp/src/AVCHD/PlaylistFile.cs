/*
 * Reads a playlist file and walks its nested, length-prefixed records. PlaylistFile checks for
 * "MPLS", reads three section offsets, and jumps to the PlayList offset. PlayList then parses its
 * PlayItems and SubPaths back to back, and each SubPath parses its SubPlayItems. The next record
 * is always found from the previous record's Length plus the size of its length field, not from
 * the fields actually read.
 */
using System.IO;

namespace CalsaVel.RaldaVo.DeviceExp.AVCHD {
	class PlaylistFile {
		DataBlock m_data;
		public string TypeIndicator;
		public string TypeIndicator2;
		public uint PlayListStartAddress;
		public uint PlayListMarkStartAddress;
		public uint ExtensionDataStartAddress;
		public PlayList blkPlayList;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			TypeIndicator = block.GetFixedString(addr, 4);
			addr += 4;
			TypeIndicator2 = block.GetFixedString(addr, 4);
			addr += 4;

			if (TypeIndicator != "MPLS") {
				throw new IOException("not a valid play list file");
			}
			PlayListStartAddress = block.GetUint32(addr);
			addr += 4;
			PlayListMarkStartAddress = block.GetUint32(addr);
			addr += 4;
			ExtensionDataStartAddress = block.GetUint32(addr);
			addr += 4;
			addr += 20;

			// PlayListStartAddress is absolute from the block base; the offsets read before it
			// only move addr.
			blkPlayList = new PlayList(block, PlayListStartAddress);
		}
		
		public PlaylistFile(string filename) {
			m_data = new DataBlock(filename);
			Parse(m_data, 0);
		}

	}

	public class PlayList {
		public uint Length;
		public uint NumberOfPlayItems;
		public uint NumberOfSubPaths;
		public PlayItem[] blkPlayItems;
		public SubPath[] blkSubPaths;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint32(addr);
			// Skips the 32-bit length and two bytes, so the item count is at start+6 and the
			// subpath count at start+8.
			addr += 4 + 2;
			NumberOfPlayItems = block.GetUint16(addr);
			addr += 2;
			NumberOfSubPaths = block.GetUint16(addr);
			addr += 2;
			
			// Arrays stay null, not empty, when their count is zero; callers must check.
			blkPlayItems = null;
			blkSubPaths = null;

			if (NumberOfPlayItems > 0) {
				blkPlayItems = new PlayItem[NumberOfPlayItems];
				
				for (uint i = 0; i < NumberOfPlayItems; i++) {
					blkPlayItems[i] = new PlayItem(block, addr);
					// PlayItem lengths are 16-bit, so 2 is added; e.g. Length 80 advances 82
					// bytes.
					addr += blkPlayItems[i].Length + 2u;
				}
			}

			if (NumberOfSubPaths > 0) {
				blkSubPaths = new SubPath[NumberOfSubPaths];

				for (uint i = 0; i < NumberOfSubPaths; i++) {
					blkSubPaths[i] = new SubPath(block, addr);
					// SubPath lengths are 32-bit, so 4 bytes of length field are added instead.
					addr += blkSubPaths[i].Length + 4;
				}
			}
		}

        public PlayList(DataBlock block, uint start) {
			Parse(block, start);
		}
	}

	public class PlayItem {
		public ushort Length;
		public string ClipInformationFileName;
		public string ClipCodecIdentifier;
		public uint ConnectionCondition;
		public byte RefToSTCID;
		public uint INTime;
		public uint OUTTime;
		public UOMaskTable blkUOMaskTable;
		public bool PlayItemRandomAccessFlag;
		public byte StillMode;
		public ushort StillTime;
		public STNTable blkSTNTable;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint16(addr);
			addr += 2;
			ClipInformationFileName = block.GetFixedString(addr, 5);
			addr += 5;
			ClipCodecIdentifier = block.GetFixedString(addr, 4);
			addr += 4;
			// One byte is skipped; the connection condition is the low nibble of the next byte.
			addr++;
			ConnectionCondition = (uint)(block.GetByte(addr) & 0x0f);
			addr++;
			RefToSTCID = block.GetByte(addr++);
			INTime = block.GetUint32(addr);
			addr += 4;
			OUTTime = block.GetUint32(addr);
			addr += 4;
			blkUOMaskTable = new UOMaskTable(block, addr);
			// The mask table occupies 8 bytes that are stepped over here regardless of what
			// UOMaskTable reads.
			addr += 8;
			// Random access is the top bit of this byte.
			PlayItemRandomAccessFlag = ((block.GetByte(addr) & 0x80) != 0);
			addr++;
			StillMode = block.GetByte(addr++);
			StillTime = block.GetUint16(addr);
			addr += 2;
			// Only the STN table length is read; the enclosing PlayList uses PlayItem.Length to
			// find the next item, so nothing after this is needed.
			blkSTNTable = new STNTable(block, addr);

		}

        public PlayItem(DataBlock block, uint start) {
			Parse(block, start);
		}
	}

	public class UOMaskTable {
		public void Parse(DataBlock block, uint start) {
		}

        public UOMaskTable(DataBlock block, uint start) {
			Parse(block, start);
		}
	}

	public class STNTable {
		public ushort Length;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint16(addr);
			addr += 2;
		}

        public STNTable(DataBlock block, uint start) {
			Parse(block, start);
		 }
	}

	public class SubPath {
		public uint Length;
		public byte SubPathType;
		public uint NumberOfSubPlayItems;
		public SubPlayItem[] blkSubPlayItems;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint32(addr);
			addr += 4;
			// One byte is skipped before the type, and three after it, so the sub-item count is at
			// start+9.
			addr++;
			SubPathType = block.GetByte(addr++);
			addr += 3;
			// The count is a single byte, so at most 255 sub-items.
			NumberOfSubPlayItems = block.GetByte(addr++);
			
			blkSubPlayItems = null;

			if (NumberOfSubPlayItems > 0) {
				blkSubPlayItems = new SubPlayItem[NumberOfSubPlayItems];
				
				for (uint i = 0; i < NumberOfSubPlayItems; i++) {
					blkSubPlayItems[i] = new SubPlayItem(block, addr);
					// SubPlayItem lengths are 16-bit, hence the added 2.
					addr += blkSubPlayItems[i].Length + 2u;
				}
			}
		}

        public SubPath(DataBlock block, uint start) {
			Parse(block, start);
		}
	}

	public class SubPlayItem {
		public ushort Length;
		public string ClipInformationFileName;
		public string ClipCodecIdentifier;
		public byte RefToSTCID;
		public uint SubPlayItemINTime;
		public uint SubPlayItemOUTTime;
		
		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint16(addr);
			addr += 2;
			ClipInformationFileName = block.GetFixedString(addr, 5); ;
			addr += 5;
			ClipCodecIdentifier = block.GetFixedString(addr, 4); ;
			addr += 4;
			// Four bytes between the codec identifier and the STC reference are skipped.
			addr += 4;
			RefToSTCID = block.GetByte(addr++);
			SubPlayItemINTime = block.GetUint32(addr);
			addr += 4;
			SubPlayItemOUTTime = block.GetUint32(addr);
			addr += 4;
		}

        public SubPlayItem(DataBlock block, uint start) {
			Parse(block, start);
		}
	}
}

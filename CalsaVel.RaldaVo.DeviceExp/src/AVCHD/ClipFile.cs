/*
 * Reads a whole clip file into memory and decodes its header, then hands the same DataBlock to
 * ClipInfo and ProgramInfo. DataBlock holds a byte array plus a base offset, and every getter
 * reads big-endian relative to that base. The header is two 4-character type strings, then five
 * 32-bit section start offsets, then 12 skipped bytes. ClipInfo is parsed right after those
 * skipped bytes, while ProgramInfo is located through its stored start offset.
 */
using System.IO;

namespace CalsaVel.RaldaVo.DeviceExp.AVCHD {
	public class ClipFile {
		DataBlock m_data;
		public string TypeIndicator;
		public string TypeIndicator2;
		public uint SequenceInfoStartAddress;
		public uint ProgramInfoStartAddress;
		public uint CPIStartAddress;
		public uint ClipMarkStartAddress;
		public uint ExtensionDataStartAddress;
		public ClipInfo blkClipInfo;
		public ProgramInfo blkProgramInfo;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			TypeIndicator = block.GetFixedString(addr, 4);
			addr += 4;
			TypeIndicator2 = block.GetFixedString(addr, 4);
			addr += 4;

			// Only the first type string is checked; the second is kept but never validated.
			if (TypeIndicator != "HDMV") {
				throw new IOException("not a valid clip file");
			}
			SequenceInfoStartAddress = block.GetUint32(addr);
			addr += 4;
			ProgramInfoStartAddress = block.GetUint32(addr);
			addr += 4;
			CPIStartAddress = block.GetUint32(addr);
			addr += 4;
			ClipMarkStartAddress = block.GetUint32(addr);
			addr += 4;
			ExtensionDataStartAddress = block.GetUint32(addr);
			addr += 4;
			// 8 bytes of type strings plus 20 bytes of offsets plus these 12 bring addr to 40,
			// where ClipInfo begins when start is 0.
			addr += 12;
            blkClipInfo = new ClipInfo(block, addr);
            // ProgramInfoStartAddress is an absolute offset from the block's base, not from the
            // current addr.
            blkProgramInfo = new ProgramInfo(block, ProgramInfoStartAddress);
			
		}
		
		public ClipFile(string filename) {
			m_data = new DataBlock(filename);
			Parse(m_data, 0);
		}

	}

	public class DataBlock {
		private byte[] m_data;
		private uint m_base;
		
        /// <summary>
        /// Big-endian: bytes 00 00 01 2C yield 0x12C = 300; any read past the array end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public uint GetUint32(uint addr) {
			return ((uint)m_data[m_base + addr] << 24) | ((uint)m_data[m_base + addr + 1] << 16) | ((uint)m_data[m_base + addr + 2] << 8) | ((uint)m_data[m_base + addr + 3]);
		}
		
        public ushort GetUint16(uint addr) {
            uint res = ((uint)m_data[m_base + addr] << 8) | ((uint)m_data[m_base + addr + 1]);
            return (ushort)res;
        }
		
        /// <summary>
        /// Packs three bytes into the low 24 bits, e.g. 01 02 03 gives 0x010203.
        /// </summary>
        public uint GetLangCode(uint addr) {
			return ((uint)m_data[m_base + addr] << 16) | ((uint)m_data[m_base + addr + 1] << 8) | ((uint)m_data[m_base + addr + 2]);
		}

		
		/// <summary>
		/// Each byte becomes one char by its numeric value, so no text encoding is applied.
		/// </summary>
		public string GetFixedString(uint addr, uint length) {
			char[] str = new char[length];

			for (int i = 0; i < length; i++) {
				str[i] = (char)m_data[m_base + addr + i];
			}

			return new string(str);
		}

		public byte[] GetFixedByteArray(uint addr, uint length) {
			byte[] res = new byte[length];

			for (int i = 0; i < length; i++) {
                res[i] = m_data[m_base + addr + i];
			}

			return res;
		}

        public byte GetByte(uint addr) {
            return m_data[m_base + addr];
        }

        /// <summary>
        /// Wraps an existing array without copying; offset shifts every later read.
        /// </summary>
        public DataBlock(byte[] data, uint offset) {
            m_data = data;
            m_base = offset;
		}
		
		public DataBlock(string filename) {
			m_data = File.ReadAllBytes(filename);
            m_base = 0;
		}

        /// <summary>
        /// Compares the first four chars of typeid with the four bytes at offset; typeid must have
        /// at least four characters.
        /// </summary>
        public bool CheckType(string typeid, uint offset) {
            return (typeid[0] == m_data[m_base + offset] &&
                    typeid[1] == m_data[m_base + offset + 1] &&
                    typeid[2] == m_data[m_base + offset + 2] &&
                    typeid[3] == m_data[m_base + offset + 3]);
        }
	}

}

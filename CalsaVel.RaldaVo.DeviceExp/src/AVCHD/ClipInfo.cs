/*
 * Decodes the clip information section at fixed offsets from its start. ClipInfo reads its fixed
 * fields, skips a 128-byte gap, and then reads a TSTypeInfoBlock. The lowest bit of a 32-bit flags
 * word decides whether a trailing group describing a following clip is present.
 */
namespace CalsaVel.RaldaVo.DeviceExp.AVCHD {
	public class ClipInfo {
		public uint Length;
		public byte ClipStreamType;
		public byte ApplicationType;
		public bool IsCC5;
		public uint TSRecordingRate;
		public uint NumberOfSourcePackets;
		public TSTypeInfoBlock TSTypeInfoBlock;
		public byte FollowingClipStreamType;
		public string FollowingClipInformationFileName;
		public uint ClipCodecIdentifier;
		
		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			this.Length = block.GetUint32(addr);
			// Skips the 32-bit length and two more bytes, so stream type sits at start+6.
			addr += 4 + 2;
			this.ClipStreamType = block.GetByte(addr++);
			this.ApplicationType = block.GetByte(addr++);
			this.IsCC5 = ((block.GetUint32(addr) & 0x00000001) != 0);
			addr += 4;
			this.TSRecordingRate = block.GetUint32(addr);
			addr += 4;
			this.NumberOfSourcePackets = block.GetUint32(addr);
			addr += 4;
			// Fields end at start+20, so the TS block starts at start+148.
			addr += 128;
			this.TSTypeInfoBlock = new TSTypeInfoBlock(block, addr);
			// The block's Length excludes its own 2-byte length field, e.g. Length 30 moves addr
			// to start+180.
			addr += this.TSTypeInfoBlock.Length + 2u;

			if (this.IsCC5 == true) {
				addr++;
				this.FollowingClipStreamType = block.GetByte(addr++);
				addr += 4;
				this.FollowingClipInformationFileName = block.GetFixedString(addr, 5);
				addr += 5;
				this.ClipCodecIdentifier = block.GetUint32(addr);
				addr += 4;
				addr++;
			}
		}

        public ClipInfo(DataBlock block, uint start) {
			Parse(block, start);
		}
	}

	public class TSTypeInfoBlock {
		public ushort Length;
		public byte ValidityFlags;
		public uint FormatIdentifier;
		public byte[] NetworkInformation;
		public byte[] StreamFormatName;

		/// <summary>
		/// Reads 2+1+4+9+16 = 32 bytes in fixed order.
		/// </summary>
		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint16(addr);
			addr += 2;
			ValidityFlags = block.GetByte(addr++);
			FormatIdentifier = block.GetUint32(addr);
			addr += 4;
			NetworkInformation = block.GetFixedByteArray(addr, 9);
			addr += 9;
			StreamFormatName = block.GetFixedByteArray(addr, 16);
			addr += 16;
		}

        public TSTypeInfoBlock(DataBlock block, uint start) { 
            Parse(block, start);
        }
	}

}

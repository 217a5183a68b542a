/*
 * Decodes the program information section: a fixed header, then one 16-bit stream PID followed by
 * one StreamCodingInfo for each stream. StreamCodingInfo reads a length byte and a type byte, then
 * type-specific fields chosen by a switch. The loop advances by each entry's Length, so unread
 * bytes inside an entry do not misalign the next one.
 */
using System;

namespace CalsaVel.RaldaVo.DeviceExp.AVCHD {
	public class ProgramInfo {
		public uint Length;
		public uint SPNProgramSequenceStart;
		public ushort ProgramMapPID;
		public uint NumberOfStreamsInPS;
		public ushort[] StreamPIDs;
		public StreamCodingInfo[] blkStreamCodingInfos;

		public void Parse(DataBlock block, uint start) {
			uint addr = start;

			Length = block.GetUint32(addr);
			// Skips the 32-bit length and two bytes, so the sequence start is at start+6, the map
			// PID at start+10 and the stream count at start+12.
			addr += 4 + 2;
			SPNProgramSequenceStart = block.GetUint32(addr);
			addr += 4;
			ProgramMapPID = block.GetUint16(addr);
			addr += 2;
			NumberOfStreamsInPS = block.GetByte(addr++);
			// One byte after the count is skipped, so the first stream PID is at start+14.
			addr += 1;
			// Arrays are always allocated, so zero streams gives empty arrays rather than null.
			StreamPIDs = new ushort[NumberOfStreamsInPS];
			blkStreamCodingInfos = new StreamCodingInfo[NumberOfStreamsInPS];
			
			for (uint i = 0; i < NumberOfStreamsInPS; i++) {
				StreamPIDs[i] = block.GetUint16(addr);
				addr += 2;
				blkStreamCodingInfos[i] = new StreamCodingInfo(block, addr);
				// Length counts the bytes after its own 1-byte length field, hence the added 1.
				addr += blkStreamCodingInfos[i].Length + 1;
			}
		}

        public ProgramInfo(DataBlock block, uint start) {
			Parse(block, start);
		}
	}

	public class StreamCodingInfo {
		public uint Length;
		public StreamCodingType Type;
		public VideoFormat VideoFormat;
		public FrameRate FrameRate;
		public AspectRatio AspectRatio;
		public bool CCFlag;
		public AudioPresentationType AudioPresentationType;
		public SamplingFrequency SamplingFrequency;
		public uint AudioLanguageCode;
		public uint OBLanguageCode;        //Overlay Bitmap Subtitle
		public uint MBLanguageCode;        //Menu Bitmap Subtitle

		public void Parse(DataBlock block, uint start) {
			uint addr = start;
			byte b;

			Length = block.GetByte(addr++);
			Type = (StreamCodingType)block.GetByte(addr++);
			
			// Enum casts do not validate, so unknown byte values are stored as they are; types not
			// matched here leave only Length and Type set.
			switch (Type) {
			case StreamCodingType.MPEG4_AVC_VideoStream:
				b = block.GetByte(addr++);
				// High nibble is the format and low nibble the rate, e.g. 0x63 gives format 6 and
				// rate 3.
				this.VideoFormat = (VideoFormat)((b & 0xF0) >> 4);
				this.FrameRate = (FrameRate)((b & 0x0F));
				b = block.GetByte(addr++);
				this.AspectRatio = (AspectRatio)((b & 0xF0) >> 4);
				// Aspect ratio is the high nibble of the second byte; the CC flag is bit 1.
				this.CCFlag = ((b & 0x02) != 0);
				break;
			case StreamCodingType.AVCHD_LPCM_AudioStream:
			case StreamCodingType.DolbyDigital_AC3_AudioStream:
				b = block.GetByte(addr++);
				this.AudioPresentationType = (AudioPresentationType)((b & 0xF0) >> 4);
				this.SamplingFrequency = (SamplingFrequency)((b & 0x0F));
				// The language code is the three bytes right after the presentation and frequency
				// byte.
				this.AudioLanguageCode = block.GetLangCode(addr);
				break;
			case StreamCodingType.Overlay_BitmapStream:
				this.OBLanguageCode = block.GetLangCode(addr);
				break;
			case StreamCodingType.Menu_BitmapStream:
				this.MBLanguageCode = block.GetLangCode(addr);
				break;
			}
		}
		
        public StreamCodingInfo(DataBlock block, uint start) {
			Parse(block, start);
		}
	}
	
}

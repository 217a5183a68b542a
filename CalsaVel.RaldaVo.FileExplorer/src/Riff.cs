/*
 * Reads fixed-layout structs from RIFF files by marshaling raw bytes, then uses them to pull track
 * details out of CD audio track files. ReadHeader checks the RIFF tag and leaves the stream after
 * the 12-byte header. FindChunkHeader then walks chunk headers until a matching id, leaving the
 * stream at that chunk's data so ReadStruct can read the payload. RiffCdda.ReadFile runs these
 * calls in that order and accepts the result only when the chunk size and version match.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class Riff
	{
		public struct FourCC
		{
			public byte c1;
			public byte c2;
			public byte c3;
			public byte c4;

			public FourCC(String id)
			{
				this.c1 = (byte)id[0];
				this.c2 = (byte)id[1];
				this.c3 = (byte)id[2];
				this.c4 = (byte)id[3];
			}

			public FourCC(Char ic1, Char ic2, Char ic3, Char ic4)
			{
				this.c1 = (byte)ic1;
				this.c2 = (byte)ic2;
				this.c3 = (byte)ic3;
				this.c4 = (byte)ic4;
			}

			public override bool Equals(object obj)
			{
				// A boxed FourCC unboxes through the nullable; any other type or null gives null
				// and so false.
				FourCC? v = obj as FourCC?;
				if (v == null) return false;
				else return this.Equals(v.Value);
			}

			public bool Equals(FourCC other)
			{
				return other.c1 == this.c1 && other.c2 == this.c2 && other.c3 == this.c3 && other.c4 == this.c4;
			}

			public static bool operator ==(FourCC f1, FourCC f2)
			{
				return f1.Equals(f2);
			}

			public static bool operator !=(FourCC f1, FourCC f2)
			{
				return !f1.Equals(f2);
			}

			public override int GetHashCode()
			{
				// Packs the bytes with c1 most significant, so bytes 1, 2, 3, 4 give 0x01020304.
				return (c1 << 24) + (c2 << 16) + (c3 << 8) + c4;
			}

			public override string ToString()
			{
				return string.Format("'{0}{1}{2}{3}'", (Char)c1, (Char)c2, (Char)c3, (Char)c4);
			}

		}

		private static FourCC FourCCRIFF = new FourCC("RIFF");

		public struct ChunkHeader
		{
			public FourCC id;
			public uint size;
		}

		public struct Header
		{
			public FourCC id;
			public uint size;
			public FourCC filetype;
		}

		/// <summary>
		/// Reads exactly Marshal.SizeOf(T) bytes, advancing the stream by that much, and copies
		/// them into T through a pinned buffer.
		/// </summary>
		public static T ReadStruct<T>(FileStream fs)
		{
			byte[] aBuffer = new byte[Marshal.SizeOf(typeof(T))];

			T res = default(T);

			fs.Read(aBuffer, 0, aBuffer.Length);

			GCHandle handle = GCHandle.Alloc(aBuffer, GCHandleType.Pinned);

			res = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(),
				typeof(T));

			handle.Free();

			return res;
		}

		private static void WriteStruct<T>(FileStream fs, T obj)
		{
			byte[] aBuffer = new byte[Marshal.SizeOf(typeof(T))];

			GCHandle handle = GCHandle.Alloc(aBuffer, GCHandleType.Pinned);

			Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), false);

			handle.Free();

			fs.Write(aBuffer, 0, aBuffer.Length);
		}

		public static Header ReadHeader(FileStream fs)
		{
			Header h = ReadStruct<Header>(fs);
			// Only the leading id is checked; size and filetype are returned as read.
			if (h.id != FourCCRIFF)
			{
				throw new RiffFileException("Not a valid RIFF file");
			}

			return h;
		}

		public static ChunkHeader ReadChunkHeader(FileStream fs)
		{
			ChunkHeader ch = ReadStruct<ChunkHeader>(fs);

			return ch;
		}

		public static uint SkipChunk(FileStream fs, ChunkHeader chunk)
		{
			// if chunk size is odd, it is padded to even (according to spec)
			uint size = ((chunk.size & 1) == 1) ? (chunk.size + 1) : chunk.size;
			fs.Seek(size, SeekOrigin.Current);

			// Returns the padded length so FindChunkHeader can subtract it from its remaining
			// budget, e.g. size 9 seeks and returns 10.
			return size;
		}

		/// <summary>
		/// Returns null once the byte budget is used up without a match.
		/// </summary>
		public static ChunkHeader? FindChunkHeader(FileStream fs, FourCC id, uint size)
		{
			int s = (int)size;
			while (s > 0)
			{
				ChunkHeader ch = ReadChunkHeader(fs);

				if (ch.id == id)
				{
					return ch;
				}

				// A ChunkHeader marshals to 8 bytes, a 4-byte id plus a 4-byte size.
				s = s - Marshal.SizeOf(typeof(ChunkHeader));
				if (s <= 0)
				{
					break;
				}

				s = s - (int)SkipChunk(fs, ch);

			}

			return null;
		}
	}

	[Serializable]
	public class RiffFileException : Exception
	{
		public RiffFileException() { }
		public RiffFileException(string message) : base(message) { }
		public RiffFileException(string message, Exception inner) : base(message, inner) { }
		protected RiffFileException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context) { }
	}

	public class RiffCdda
	{
		private const int Version = 1;

		private static Riff.FourCC FourCCCDDA = new Riff.FourCC("CDDA");
		private static Riff.FourCC FourCCfmt = new Riff.FourCC("fmt ");

		public struct TrackTime
		{
			public byte frames;
			public byte secs;
			public byte mins;
			public byte fill;

			public uint TotalFrames 
			{
				// Counts 75 frames per second, so 2 min 3 s 10 frames gives 2*4500 + 3*75 + 10 =
				// 9235.
				get { return (uint)mins * 60 * 75 + (uint)secs * 75 + (uint)frames; }
			}

			public override string ToString()
			{
				return string.Format("{0:00}:{1:00}.{2:00}", mins, secs, frames);
			}
		}

		public struct TrackInfo
		{
			public ushort wVersion;
			public ushort idTrack;
			public uint dwCDSerial;
			public uint cfPreroll;
			public uint cfLength;
			public TrackTime start;
			public TrackTime length;
		}

		/// <summary>
		/// Throws RiffFileException when the file is not RIFF, and returns null when no fmt chunk
		/// is found, its size differs, or the version is not 1.
		/// </summary>
		public static TrackInfo? ReadFile(String filename)
		{
			Riff.Header h;

			using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
			{
				h = Riff.ReadHeader(fs);

				// Must follow ReadHeader, which leaves the stream just after the 12-byte header
				// where the first chunk begins.
				Riff.ChunkHeader? chunk = Riff.FindChunkHeader(fs, FourCCfmt, h.size);
				if (chunk == null)
				{
					// cdda track not found
					return null;
				}

				// TrackInfo marshals to 24 bytes, two ushorts, three uints and two 4-byte
				// TrackTimes, so any other chunk size is rejected.
				if (chunk.Value.size != Marshal.SizeOf(typeof(TrackInfo)))
				{
					// unexpected chunk size
					return null;
				}

				// found one, read it in
				TrackInfo ti = Riff.ReadStruct<TrackInfo>(fs);

				// also check the validity
				if (ti.wVersion != Version)
				{
					// unexpected file version
					return null;
				}

				return ti;

			}
		}

	}
}

/*
 * Holds extent records. CLongAD turns an ECMA-167 long_ad into 16 bytes. CAllocationDescriptor
 * holds a block number and a byte length taken from the XML. CExtent adds the offset in the source
 * file where an extent's bytes begin. Copy can write several long_ads one after another into a
 * buffer. Write writes a single long_ad on its own.
 */
using System;
using System.Runtime.InteropServices;

namespace udf_core
{
	//------------------------------------------------------------------------
	// long_ad (ECMA-167 4/14.14.2): extent length, lb_addr, implementation use
	//------------------------------------------------------------------------
	public class CLongAD : CAD
	{
		private uint m_ExtentLBN;
		private UInt16 m_ExtentPRN;
		/// <summary>
		/// Six bytes that end the long_ad. They stay zero until SetImplementationUse is called.
		/// </summary>
		private byte[] m_ImplementationUse = new byte[6];

		public CLongAD()
		{
			ByteSize = 16;
		}

		public uint ExtentLBN
		{
			get { return m_ExtentLBN; }
			set { m_ExtentLBN = value; }
		}

		public UInt16 ExtentPRN
		{
			get { return m_ExtentPRN; }
			set { m_ExtentPRN = value; }
		}

		public void SetImplementationUse(byte[] buf, uint size)
		{
			// A fresh zeroed array is used, so input shorter than 6 bytes leaves the remaining
			// bytes zero, and any bytes past 6 are dropped.
			m_ImplementationUse = new byte[6];
			Array.Copy(buf, m_ImplementationUse, Math.Min(6, (int)size));
		}

		public unsafe override void Copy(byte[] buf, uint* bp)
		{
			// Layout: length at 0, block number at 4, partition reference at 8, implementation use
			// at 10 to 15.
			Swap32(buf, *bp + 0, GetExtentLength());
			Swap32(buf, *bp + 4, ExtentLBN);
			Swap16(buf, *bp + 8, ExtentPRN);
			Array.Copy(m_ImplementationUse, 0, buf, *bp + 10, 6);
			*bp += ByteSize;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			// Only 16 bytes are cleared and written, so the output is a 16-byte record and not a
			// whole sector.
			if (!file.InitBuffer(ByteSize))
			{
				return false;
			}
			uint bp = 0;
			unsafe
			{
				Copy(file.Buf, &bp);
			}
			return file.Write(ByteSize);
		}
	}

	//------------------------------------------------------------------------
	// allocation descriptor of a file: where its bytes are in the physical partition
	//------------------------------------------------------------------------
	public class CAllocationDescriptor
	{
		public uint LBN;
		/// <summary>
		/// Length in bytes. Anything that turns it into sectors rounds up.
		/// </summary>
		public uint ExtentLength;

		public CAllocationDescriptor(uint lbn, uint extentLength)
		{
			LBN = lbn;
			ExtentLength = extentLength;
		}
	}

	//------------------------------------------------------------------------
	// extent to write: ExtentLength bytes of the source file from byte BP, at LBN
	//------------------------------------------------------------------------
	public class CExtent
	{
		public uint LBN;
		public ulong BP;
		public uint ExtentLength;

		public CExtent(uint lbn, ulong bp, uint extentLength)
		{
			LBN = lbn;
			BP = bp;
			ExtentLength = extentLength;
		}
	}
}

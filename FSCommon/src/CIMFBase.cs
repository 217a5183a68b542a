/*
 * Reads the intermediate files the TS muxer writes. A shared base opens either a binary file,
 * checking its 10-byte header and taking its version, or a text file. It also reads fixed-size
 * records and extracts big-endian bit fields from them. Subclasses fix the path and record size:
 * alignment.ifo with access by record number, cpi.list as text lines of PIDs and CPI file names,
 * and the CPI files named in that list. A caller opens, reads until a read returns false, then
 * closes; closeDB releases whatever reader the shared fields hold.
 */
using System;
using System.IO;

namespace FSCommon
{
	//----------------------------------------------------------------------
	// Reader base of the TS muxer's intermediate files (IMF):
	//   10-byte header ("$BDROMA", type, big-endian version), then big-endian records
	//----------------------------------------------------------------------
	public class CIMFBase
	{
		public const int HEADER_SIZE = 0xA;

		protected FileType		m_fileType;
		protected string		m_pPath;		// IMF folder
		protected byte			m_bySTC_id;		// SSQ number
		protected int			m_nRecordSize;
		protected FileStream	m_pStream;
		protected BinaryReader	m_pBinReader;
		protected StreamReader	m_pTxtReader;
		protected ushort		m_nVersion;

		public CIMFBase(FileType fileType, string pPath, byte bySTC_id, int nRecordSize)
		{
			m_fileType = fileType;
			m_pPath = pPath;
			m_bySTC_id = bySTC_id;
			m_nRecordSize = nRecordSize;
		}

		public ushort Version
		{
			get { return m_nVersion; }
		}

		public static uint CVT_ENDIAN32(uint val)
		{
			// Byte swap for values from BinaryReader, which reads little-endian; e.g. 0x11223344
			// becomes 0x44332211.
			return ((val & 0x000000FF) << 24) | ((val & 0x0000FF00) << 8)
				| ((val & 0x00FF0000) >> 8) | ((val & 0xFF000000) >> 24);
		}

		public static ushort CVT_ENDIAN16(ushort val)
		{
			return (ushort)(((val & 0x00FF) << 8) | ((val & 0xFF00) >> 8));
		}

		public static ulong CVT_ENDIAN64(ulong val)
		{
			// Swaps each 32-bit half and exchanges the halves, reversing all eight bytes.
			return ((ulong)CVT_ENDIAN32((uint)val) << 32) | CVT_ENDIAN32((uint)(val >> 32));
		}

		protected bool openDB(string pFileName)
		{
			try
			{
				// cpi.list is text, so it gets a StreamReader and no header or version check.
				if (m_fileType == FileType.FileType_cpilist)
				{
					m_pTxtReader = new StreamReader(pFileName);
					return true;
				}
				m_pStream = new FileStream(pFileName, FileMode.Open, FileAccess.Read);
				m_pBinReader = new BinaryReader(m_pStream);
				// A file shorter than the header cannot hold the version, so it counts as not
				// opened.
				if (m_pStream.Length < HEADER_SIZE)
				{
					closeDB();
					return false;
				}
				// The version is the 16-bit big-endian value in header bytes 8 and 9; reading it
				// leaves the stream at HEADER_SIZE, the first record.
				m_pStream.Seek(8, SeekOrigin.Begin);
				m_nVersion = CVT_ENDIAN16(m_pBinReader.ReadUInt16());
				return true;
			}
			catch (Exception)
			{
				closeDB();
				return false;
			}
		}

		protected void closeDB()
		{
			if (m_pBinReader != null)
			{
				m_pBinReader.Close();
				m_pBinReader = null;
			}
			if (m_pStream != null)
			{
				m_pStream.Close();
				m_pStream = null;
			}
			if (m_pTxtReader != null)
			{
				m_pTxtReader.Close();
				m_pTxtReader = null;
			}
		}

		// reads one record; false at the end of the file
		protected bool readRecord(byte[] buff)
		{
			if (m_pBinReader == null)
			{
				return false;
			}
			// A short read, such as a partial record at the end of the file, is treated as the
			// end.
			return m_pBinReader.Read(buff, 0, m_nRecordSize) == m_nRecordSize;
		}

		// big-endian field of bitLength bits starting at bit startBit (0 = MSB of byte 0)
		protected static ulong get_bit(byte[] buff, int startBit, int bitLength)
		{
			// Bits are shifted in from the most significant end; e.g. startBit 8 and bitLength 4
			// with byte 1 = 0xA5 read 1010 and return 0xA. At most 64 bits fit in the result.
			ulong val = 0;
			for (int i = startBit; i < startBit + bitLength; i++)
			{
				val = (val << 1) | (ulong)((buff[i >> 3] >> (7 - (i & 7))) & 1);
			}
			return val;
		}
	}

	//----------------------------------------------------------------------
	// <imf>/alignment.ifo : one record (start ATC, end ATC; 2 x u64) per alignment unit
	//----------------------------------------------------------------------
	public class CIMF_alignment : CIMFBase
	{
		public const string FILE_NAME = "alignment.ifo";
		public const int RECORD_SIZE = 16;

		public CIMF_alignment(string pPath, byte bySTC_id)
			: base(FileType.FileType_alignment, pPath, bySTC_id, RECORD_SIZE)
		{
		}

		public string GetFullPath()
		{
			return Path.Combine(m_pPath, FILE_NAME);
		}

		public bool Open()
		{
			return openDB(GetFullPath());
		}

		public void Close()
		{
			closeDB();
		}

		public long GetRecordCount()
		{
			if (m_pStream == null)
			{
				return 0;
			}
			// Trailing bytes that do not fill a whole record are not counted; e.g. a 50-byte file
			// gives (50 - 10) / 16 = 2 records.
			return (m_pStream.Length - HEADER_SIZE) / RECORD_SIZE;
		}

		// returns the record number, -1 when out of range
		public long SeekRecord(long nRecNo)
		{
			if (m_pStream == null || nRecNo < 0 || nRecNo >= GetRecordCount())
			{
				return -1;
			}
			// Record n starts right after the header, at 10 + n * 16.
			m_pStream.Seek(HEADER_SIZE + nRecNo * RECORD_SIZE, SeekOrigin.Begin);
			return nRecNo;
		}

		public bool ReadRecord(ref IMFData_Alignment pData)
		{
			byte[] buff = new byte[RECORD_SIZE];
			if (!readRecord(buff))
			{
				return false;
			}
			pData.uiStartATC = get_bit(buff, 0, 64);
			pData.uiEndATC = get_bit(buff, 64, 64);
			return true;
		}
	}

	//----------------------------------------------------------------------
	// <imf>/SSQn/CPI/cpi.list : lines  <PID hex> <stream_coding_type hex> "<CPI file name>"
	//----------------------------------------------------------------------
	public class CIMF_cpilist : CIMFBase
	{
		public CIMF_cpilist(string pPath, byte bySTC_id)
			: base(FileType.FileType_cpilist, pPath, bySTC_id, 0)
		{
		}

		public bool Open()
		{
			return openDB(Path.Combine(Path.Combine(Path.Combine(m_pPath, "SSQ" + m_bySTC_id), "CPI"), "cpi.list"));
		}

		public void Close()
		{
			closeDB();
		}

		// false at the end of the list (or when the list cannot be read)
		public bool ReadLine(ref IMFData_CPIList pData)
		{
			// The list opens on first use, so calling Open beforehand is optional. After the end
			// or a parse error the list is closed, and the next call reopens it from the top.
			if (m_pTxtReader == null && !Open())
			{
				return false;
			}
			string pLine;
			// Blank and whitespace-only lines are skipped.
			while ((pLine = m_pTxtReader.ReadLine()) != null && pLine.Trim().Length == 0)
			{
			}
			if (pLine == null)
			{
				closeDB();
				return false;
			}
			try
			{
				int q1 = pLine.IndexOf('"');
				int q2 = (q1 >= 0) ? pLine.IndexOf('"', q1 + 1) : -1;
				// The two hex words come only from the text before the first quote, so spaces
				// inside the quoted name do not split it.
				string[] words = ((q1 >= 0) ? pLine.Substring(0, q1) : pLine).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				IMFData_CPIList wCpiList = new IMFData_CPIList();
				// A missing word or bad hex throws, and the catch below ends the list.
				wCpiList.uiPID = Convert.ToUInt16(words[0], 16);
				wCpiList.byStream_coding_type = Convert.ToByte(words[1], 16);
				// Without a closing quote the file name is null, which CIMF_cpi.Open rejects.
				wCpiList.pCPIFileName = (q2 > q1) ? pLine.Substring(q1 + 1, q2 - q1 - 1) : null;
				pData = wCpiList;
				return true;
			}
			catch (Exception)
			{
				closeDB();
				return false;
			}
		}
	}

	//----------------------------------------------------------------------
	// <imf>/SSQn/CPI/<name> : 17-byte records
	//   type 8, PTS 33, size 24, start SPN 32, end SPN 32, angle change 1,
	//   sequence end 1, start of GOP 1, composition state 2
	//----------------------------------------------------------------------
	public class CIMF_cpi : CIMFBase
	{
		public const int RECORD_SIZE = 17;

		public CIMF_cpi(string pPath, byte bySTC_id)
			: base(FileType.FileType_cpi, pPath, bySTC_id, RECORD_SIZE)
		{
		}

		public bool Open(byte bySTC_id, string pFileName)
		{
			if (pFileName == null)
			{
				return false;
			}
			m_bySTC_id = bySTC_id;
			if (!openDB(Path.Combine(Path.Combine(Path.Combine(m_pPath, "SSQ" + bySTC_id), "CPI"), pFileName)))
			{
				return false;
			}
			// Positions the stream at the first record, just after the version field that openDB
			// read.
			m_pStream.Seek(HEADER_SIZE, SeekOrigin.Begin);
			return true;
		}

		public void Close()
		{
			closeDB();
		}

		public bool ReadRecord(ref IMFData_CPI pData)
		{
			byte[] buff = new byte[RECORD_SIZE];
			if (!readRecord(buff))
			{
				return false;
			}
			// The fields follow each other without gaps: 8+33+24+32+32 bits reach bit 129, and
			// four flags end at bit 134. The last 2 bits of the 136-bit record are left unread.
			pData.byType = (byte)get_bit(buff, 0, 8);
			pData.uiPTS = get_bit(buff, 8, 33);
			pData.uiSize = (uint)get_bit(buff, 41, 24);
			pData.uiStartSPN = (uint)get_bit(buff, 65, 32);
			pData.uiEndSPN = (uint)get_bit(buff, 97, 32);
			pData.bIsAngleChangePoint = get_bit(buff, 129, 1) == 1;
			pData.bIsSequenceEnd = get_bit(buff, 130, 1) == 1;
			pData.bIsStartGop = get_bit(buff, 131, 1) == 1;
			pData.byCompositionState = (byte)get_bit(buff, 132, 2);
			return true;
		}
	}
}

/*
 * Writes a disc image to one file or splits it over two files, and concatenates two split files
 * back into one image. CImageFile writes everything through CDM_Hash, which can also produce a
 * SHA-1 digest. When a write crosses the break point, it closes the first file and opens the
 * second one within that same call. Init has to be called before any write crosses the break
 * point. CDockFile reads the two parts in order and rewrites them as a single hashed file.
 * CCompressedFileHeader places its 8 KiB header into the shared buffer of any CFile and writes it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using DM_Hash;
using MuxCommon;

namespace udf_core
{
	//========================================================================
	// ; Member          : CImageFile
	// ; Description     : the image file(s). Bytes up to the layer break point go to the
	//                     file given to Open, the rest to the file given to Init; each file
	//                     is written through CDM_Hash, which writes its SHA-1 digest file.
	//========================================================================
	public class CImageFile : CFile
	{
		/// <summary>
		/// Null means no file is open, so IsOpen reports false and writes are refused.
		/// </summary>
		private CDM_Hash m_hash;
		private string m_pImage1;
		private string m_pImage1Digest;
		/// <summary>
		/// Number of bytes that go to the first file. Past this count, bytes go to m_pImage1.
		/// </summary>
		private long m_breakPoint;
		/// <summary>
		/// Set to true after the switch to the second file, which stops any further splitting.
		/// </summary>
		private bool m_bLayer1;
		/// <summary>
		/// Name of the file that is open now, used in error reports.
		/// </summary>
		private string m_current;

		public CImageFile()
		{
			// Default shared buffer of 2 MiB. InitBuffer replaces it only when a caller asks for
			// more.
			m_buf = new byte[2 * 1024 * 1024];
		}

		// second layer file, its digest and the layer break point (bytes)
		public void Init(string pImage1, string pImage1Digest, long n64LayerBreakPoint)
		{
			m_pImage1 = pImage1;
			m_pImage1Digest = pImage1Digest;
			m_breakPoint = n64LayerBreakPoint;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Open(string fileName)
		{
			// Passes the whole FileSize as the break point, so no write splits and everything goes
			// to fileName.
			return Open(fileName, null, FileSize);
		}

		// first (or only) file, its digest and the byte count it takes
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Open(string fileName, string digest, long breakPoint)
		{
			// Resets the byte position and layer state, so each Open starts a new image from byte
			// 0.
			m_breakPoint = breakPoint;
			m_bLayer1 = false;
			Bp = 0;
			return OpenHash(fileName, digest);
		}

		private bool OpenHash(string fileName, string digest)
		{
			byte[] none = null;
			m_hash = new CDM_Hash();
			m_current = fileName;
			// A null or empty digest name selects the no-hash mode, which gives a plain write with
			// no digest file.
			bool hash = !string.IsNullOrEmpty(digest);
			if (m_hash.init(hash ? (int)DM_MODE.SHA1 : (int)DM_MODE.NOHASH, hash ? digest : "", ref none) != 0
				|| m_hash.open(fileName, (int)DM_OFLAG.WRITE) != 0)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_FILE_OPEN_FAIL, this, m_hash.GetLastError());
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, fileName);
				// Drops the hash object after a failure, so IsOpen returns false and later writes
				// fail at once.
				m_hash = null;
				return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsOpen()
		{
			return m_hash != null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Close()
		{
			if (m_hash == null)
			{
				// Closing when nothing is open counts as success, so Close can be called twice.
				return true;
			}
			// Closing the hash object is also what finishes the digest, so a failure is reported
			// as a hash creation error.
			bool ok = m_hash.close() == 0;
			if (!ok)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_HASH_CREATE_FAIL, this, m_hash.GetLastError());
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, m_current);
			}
			m_hash = null;
			return ok;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(int size)
		{
			return Write(m_buf, size);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(byte[] buf)
		{
			return Write(buf, buf.Length);
		}

		private bool Write(byte[] buf, int size)
		{
			if (m_hash == null)
			{
				return false;
			}
			if (m_notice != null && m_notice.IsAborted())
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_CREATE_FILE_ABORTED, this);
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_CREATE_FILE_ABORTED, m_pError.GetErrorList(), -1, m_current);
				return false;
			}
			// Example: m_breakPoint 3,000,000, Bp 2,097,152, size 2,097,152. The sum 4,194,304
			// passes the break, so first becomes 902,848 bytes and the remaining 1,194,304 go to
			// the second file.
			int first = size;
			if (!m_bLayer1 && Bp + size > m_breakPoint)
			{
				first = (int)(m_breakPoint - Bp);
			}
			// When first is 0, the whole chunk starts the second file and nothing is written to
			// the first.
			if (first > 0 && !WriteHash(buf, 0, first))
			{
				return false;
			}
			if (first < size)
			{
				// layer break: the rest goes to the second file
				if (!Close() || !OpenHash(m_pImage1, m_pImage1Digest))
				{
					return false;
				}
				m_bLayer1 = true;
				if (!WriteHash(buf, first, size - first))
				{
					return false;
				}
			}
			// Bp counts bytes across both files, so it keeps growing after the switch and drives
			// the progress report.
			Bp += size;
			if (m_notice != null)
			{
				// Progress is reported in sectors, as sectors written out of the total sectors in
				// FileSize.
				m_notice.ProgressNotice((uint)(Bp / CDescriptorTag.SECTOR), (uint)(FileSize / CDescriptorTag.SECTOR));
			}
			return true;
		}

		private bool WriteHash(byte[] buf, int offset, int count)
		{
			byte[] data = buf;
			// The hash write only takes data from the start of an array, so a tail that starts at
			// an offset is first copied into a new array.
			if (offset != 0)
			{
				data = new byte[count];
				Array.Copy(buf, offset, data, 0, count);
			}
			if (m_hash.write(ref data, (uint)count) != 0)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_FILE_WRITE_FAIL, this, m_hash.GetLastError());
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, m_current);
				return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool InitBuffer(int size)
		{
			if (m_buf.Length < size)
			{
				// The buffer only ever grows, and its new length is rounded up to a whole number
				// of sectors.
				m_buf = new byte[((size + CDescriptorTag.SECTOR - 1) / CDescriptorTag.SECTOR) * CDescriptorTag.SECTOR];
			}
			// Only the first size bytes are zeroed. Callers fill at most that many bytes and write
			// at most that many.
			Array.Clear(m_buf, 0, size);
			return true;
		}
	}

	//========================================================================
	// ; Member          : CDockFile
	// ; Description     : joins the two layer images into the whole image and writes
	//                     the whole image's digest
	//========================================================================
	public class CDockFile
	{
		/// <summary>
		/// Output image, first part, second part and the output digest name. A null or empty digest
		/// name means no hash.
		/// </summary>
		private string m_pImage, m_pImage0, m_pImage1, m_pImageDigest;
		private CErrorDetail m_pError;
		private MuxBase.FS.CNotice m_notice;

		public void Init(string pImage, string pImage0, string pImage1, string pImageDigest)
		{
			m_pImage = pImage;
			m_pImage0 = pImage0;
			m_pImage1 = pImage1;
			m_pImageDigest = pImageDigest;
		}

		public void SetError(CErrorDetail pError)
		{
			m_pError = pError;
		}

		public void SetNotice(MuxBase.FS.CNotice notice)
		{
			m_notice = notice;
		}

		/// <summary>
		/// Fail writes to m_pError, so SetError must be called before Execute.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute()
		{
			byte[] none = null;
			CDM_Hash output = new CDM_Hash();
			bool hash = !string.IsNullOrEmpty(m_pImageDigest);
			if (output.init(hash ? (int)DM_MODE.SHA1 : (int)DM_MODE.NOHASH, hash ? m_pImageDigest : "", ref none) != 0
				|| output.open(m_pImage, (int)DM_OFLAG.WRITE) != 0)
			{
				return Fail(CErrorDetail.FSBuilderErrorCode.STS_HASH_INIT_FAIL, output.GetLastError(), m_pImage);
			}
			byte[] buf = new byte[0x200000];
			// The parts are appended in a fixed order, first part then second part, so the output
			// has the same bytes as the unsplit image.
			foreach (string part in new string[] { m_pImage0, m_pImage1 })
			{
				try
				{
					using (FileStream fs = File.OpenRead(part))
					{
						int n;
						// Copies in chunks of up to 2 MiB. The abort flag is checked before each
						// chunk is written.
						while ((n = fs.Read(buf, 0, buf.Length)) > 0)
						{
							if (m_notice != null && m_notice.IsAborted())
							{
								// The output is closed on every failure path before the error is
								// returned.
								output.close();
								return Fail(CErrorDetail.FSBuilderErrorCode.STS_CREATE_FILE_ABORTED, null, m_pImage);
							}
							if (output.write(ref buf, (uint)n) != 0)
							{
								output.close();
								return Fail(CErrorDetail.FSBuilderErrorCode.STS_FILE_WRITE_FAIL, output.GetLastError(), m_pImage);
							}
						}
					}
				}
				catch (Exception e)
				{
					output.close();
					return Fail(CErrorDetail.FSBuilderErrorCode.STS_FILE_OPEN_FAIL, e.Message, part);
				}
			}
			// The digest is complete only when close succeeds, so a close failure fails the whole
			// join.
			if (output.close() != 0)
			{
				return Fail(CErrorDetail.FSBuilderErrorCode.STS_HASH_CREATE_FAIL, output.GetLastError(), m_pImage);
			}
			return true;
		}

		private bool Fail(CErrorDetail.FSBuilderErrorCode code, string detail, string file)
		{
			m_pError.SetErrorList(code, this, detail);
			m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, file);
			return false;
		}
	}

	//========================================================================
	// ; Member          : CCompressedFileHeader
	// ; Description     : optional 8 KiB header in front of the image: the LSN range
	//                     (LSNss..LSNse) and the name of the original image file
	//========================================================================
	public class CCompressedFileHeader
	{
		public const int HEADER_SIZE = 8192;
		public uint LSNss;
		public uint LSNse;
		public string OriginalFileName;

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Write(CFile file)
		{
			if (!file.InitBuffer(HEADER_SIZE))
			{
				return false;
			}
			byte[] b = file.Buf;
			// Both LSNs are stored as little-endian values. For example, LSNss 0x00012345 is
			// written as the bytes 45 23 01 00 at offsets 0 to 3.
			b[0] = (byte)LSNss; b[1] = (byte)(LSNss >> 8); b[2] = (byte)(LSNss >> 16); b[3] = (byte)(LSNss >> 24);
			b[4] = (byte)LSNse; b[5] = (byte)(LSNse >> 8); b[6] = (byte)(LSNse >> 16); b[7] = (byte)(LSNse >> 24);
			byte[] name = System.Text.Encoding.UTF8.GetBytes(OriginalFileName ?? "");
			// The name is written as UTF-8 starting at byte 8 and is cut at 8184 bytes. InitBuffer
			// has already zeroed the rest of the header.
			Array.Copy(name, 0, b, 8, Math.Min(name.Length, HEADER_SIZE - 8));
			return file.Write(HEADER_SIZE);
		}
	}
}

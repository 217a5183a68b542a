/*
 * Represents one file in the allocation tree, with the ordered list of extents it occupies; each
 * extent holds a layer, start LBN, length and sector count. Clip data such as the IMF folder,
 * recording rate, CLPI and CPS numbers live in a CClipFileInfo that Init creates, and the matching
 * properties read and write through it. Init or the ClipFileInfo setter must therefore run before
 * those properties are used. Flags mark stream, SSIF, AACS and backup files, and an SSIF file
 * links to its 2D and dependent m2ts files. The LBN and size helpers read the first or last
 * extents and return 0 when the list is empty.
 */
using System;
using System.Collections;
using MuxCommon;

namespace FSCommon
{
	//----------------------------------------------------------------------
	// FileInfo Class (file with its extents)
	//----------------------------------------------------------------------
	public class CAllocationFile : CBaseFile
	{
		private CAllocationDirectory m_pParentDir;	// Parent Dir
		/// <summary>
		/// Kept so Init can copy it into each new CClipFileInfo.
		/// </summary>
		private string		m_pImfFolderName;		// IMF Folder given at creation
		private CClipFileInfo m_pClipFileInfo;		// Clip information of a stream file
		private ArrayList	m_pExtentList;			// CExtent list
		private CErrorDetail m_pError;
		private byte		m_byGroupType;			// Physical group type

		private bool		m_bIsStreamFile;
		private bool		m_bIsSSIFFile;
		private bool		m_bIsAACSFile;
		private bool		m_bIsBackUpFile;

		private CAllocationFile m_pFile2D;			// SSIF: 2D (base) m2ts
		private CAllocationFile m_pFileDependent;	// SSIF: dependent m2ts

		//--- CAllocationFile ---//
		// Constructor Function
		// -------------------------------------------------------
		public CAllocationFile(uint nFileId, long nFileSize, string pFileName, string pFilePath,
			string pFileExt, CAllocationDirectory pParentDir, string pImfFolder)
			: base(2, nFileId, nFileSize, pFileName, pFilePath, pFileExt)
		{
			m_pParentDir = pParentDir;
			m_pImfFolderName = pImfFolder;
			m_pExtentList = new ArrayList();
		}

		public void SetError(CErrorDetail pError)
		{
			m_pError = pError;
		}

		//--- Init ---//
		// Clip information for the IMF folder; extents cleared
		// -------------------------------------------------------
		public void Init()
		{
			// Replaces any previous clip information and drops all extents, so calling Init again
			// restarts the file's layout.
			m_pClipFileInfo = new CClipFileInfo();
			m_pClipFileInfo.m_pImfFolder = m_pImfFolderName;
			m_pExtentList.Clear();
		}

		public CAllocationDirectory ParentDir
		{
			get { return m_pParentDir; }
		}

		public CClipFileInfo ClipFileInfo
		{
			get { return m_pClipFileInfo; }
			set { m_pClipFileInfo = value; }
		}

		public string ImfFolder
		{
			// Throws NullReferenceException if m_pClipFileInfo has not yet been created by Init or
			// set.
			get { return m_pClipFileInfo.m_pImfFolder; }
			set { m_pClipFileInfo.m_pImfFolder = value; }
		}

		public uint RecRate
		{
			get { return m_pClipFileInfo.m_nRecRate; }
			set { m_pClipFileInfo.m_nRecRate = value; }
		}

		public MuxBase.DbInformation_SeenFromClip CLPI
		{
			get { return m_pClipFileInfo.m_clpi; }
			set { m_pClipFileInfo.m_clpi = value; }
		}

		// end time (90kHz) of the clip's last STC sequence, 0 without clip information
		public ulong PresentationEndTime
		{
			get
			{
				// Also needs clip information; only the last STC sequence is read, e.g. sequences
				// ending at 900000 and 1800000 give 1800000.
				MuxBase.DbInformation_SeenFromClip clpi = m_pClipFileInfo.m_clpi;
				if (clpi == null || clpi.STC_sequence == null || clpi.STC_sequence.Count == 0)
				{
					return 0;
				}
				return clpi.STC_sequence[clpi.STC_sequence.Count - 1].presentation_end_time;
			}
		}

		public ushort CpsUnitNo
		{
			get { return m_pClipFileInfo.m_cpsUnitNo; }
			set { m_pClipFileInfo.m_cpsUnitNo = value; }
		}
		public byte CpsSkbNo
		{
			get { return m_pClipFileInfo.m_cpsSkbNo; }
			set { m_pClipFileInfo.m_cpsSkbNo = value; }
		}
		public byte CpsSegNo
		{
			get { return m_pClipFileInfo.m_cpsSegNo; }
			set { m_pClipFileInfo.m_cpsSegNo = value; }
		}
		public byte CpsValNo
		{
			get { return m_pClipFileInfo.m_cpsValNo; }
			set { m_pClipFileInfo.m_cpsValNo = value; }
		}
		public bool IsPlain
		{
			get { return m_pClipFileInfo.m_isPlain; }
			set { m_pClipFileInfo.m_isPlain = value; }
		}

		public byte GroupType
		{
			get { return m_byGroupType; }
			set { m_byGroupType = value; }
		}

		public bool IsStreamFile
		{
			get { return m_bIsStreamFile; }
			set { m_bIsStreamFile = value; }
		}
		public bool IsSSIFFile
		{
			get { return m_bIsSSIFFile; }
			set { m_bIsSSIFFile = value; }
		}
		public bool IsAACSFile
		{
			get { return m_bIsAACSFile; }
			set { m_bIsAACSFile = value; }
		}
		public bool IsBackUpFile
		{
			get { return m_bIsBackUpFile; }
			set { m_bIsBackUpFile = value; }
		}

		public CAllocationFile File2D
		{
			get { return m_pFile2D; }
			set { m_pFile2D = value; }
		}
		public CAllocationFile FileDependent
		{
			get { return m_pFileDependent; }
			set { m_pFileDependent = value; }
		}

		//--- Extents ---//
		public int NumOfExtents
		{
			get { return m_pExtentList.Count; }
		}

		public CExtent GetExtent(int nIdx)
		{
			// Out-of-range indexes return null instead of throwing.
			if (nIdx < 0 || nIdx >= m_pExtentList.Count)
			{
				return null;
			}
			return (CExtent)m_pExtentList[nIdx];
		}

		public bool AddExtent(byte byLayer, uint nLBN, uint nLength, uint nSectors)
		{
			// This overload always returns true; the CExtent overload returns false only for null.
			m_pExtentList.Add(new CExtent(byLayer, nLBN, nLength, nSectors));
			return true;
		}

		public bool AddExtent(CExtent pExtent)
		{
			if (pExtent == null)
			{
				return false;
			}
			m_pExtentList.Add(pExtent);
			return true;
		}

		public void RemoveAllExtent()
		{
			m_pExtentList.Clear();
		}

		public uint GetTopLBN()
		{
			// Extents stay in the order they were added, so the first one added gives the file's
			// top LBN.
			if (m_pExtentList.Count <= 0)
			{
				return 0;
			}
			return ((CExtent)m_pExtentList[0]).LBN;
		}

		// last sector occupied (inclusive)
		public uint GetLastLBN()
		{
			if (m_pExtentList.Count <= 0)
			{
				return 0;
			}
			CExtent pExt = (CExtent)m_pExtentList[m_pExtentList.Count - 1];
			// The end is inclusive: an extent at LBN 1000 with 32 sectors ends at 1031.
			return pExt.LBN + pExt.ExtentSector - 1;
		}

		// size of the last extent, or of the trailing run of contiguous extents
		public long GetLastExtentSize(bool continuous)
		{
			long aSize = 0;
			CExtent endExt = null;
			int cnt = m_pExtentList.Count;

			if (!continuous)
			{
				// Without continuous, only the last extent's length counts.
				return (cnt > 0) ? ((CExtent)m_pExtentList[cnt - 1]).ExtentLength : 0;
			}
			for (int i = cnt - 1; i >= 0; i--)
			{
				CExtent pExt = (CExtent)m_pExtentList[i];
				// Walks back while each earlier extent ends exactly where the later one starts:
				// extents at 100 (10 sectors) and 110 (5 sectors) both count, and the first gap
				// stops the sum.
				if (endExt != null && pExt.LBN + pExt.ExtentSector != endExt.LBN)
				{
					break;
				}
				endExt = pExt;
				aSize += pExt.ExtentLength;
			}
			return aSize;
		}
	}
}

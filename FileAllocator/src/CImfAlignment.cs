/*
 * Reads an alignment file of fixed records and answers lookups by record number, by SPN and by
 * ATS. Each record holds a start and an end ATC and stands for 32 consecutive SPNs. Open must
 * succeed first. It closes any earlier file, checks the version, derives the last SPN and the last
 * record number from the record count, and caches the first and last records for range checks.
 * GetAlignNoByATS narrows its search with a coarse list of every 32nd record, built on first use,
 * then scans records one by one. Errors are stored in ErrorStr and CmnErrCode rather than thrown,
 * and m_data holds the record read by the latest lookup.
 */
using System;
using MuxCommon;
using System.IO;
using FSCommon;

namespace FileAllocator {
    internal class CImfAlignment {
        #region Private Member Variables

			/// <summary>
			/// Each record covers this many SPNs, so SPN s is in record s / 32 and SPN 70 is in
			/// record 2. The same value is the stride between coarse list entries.
			/// </summary>
			private const int SPN_IN_ALIGNMENT = 32;

			private string m_path;
			private FSCommon.IMFData_Alignment m_data;
			private FSCommon.IMFData_Alignment m_firstData;
			private FSCommon.IMFData_Alignment m_lastData;
			/// <summary>
			/// Highest valid SPN, 32 × record count − 1; it is −1 while no file is open, which
			/// makes every SPN lookup fail.
			/// </summary>
			private long m_lastSPN;
			/// <summary>
			/// Highest valid record number, record count − 1.
			/// </summary>
			private long m_lastAU;
			/// <summary>
			/// Holds records 0, 32, 64 and so on; CreateCoarseList builds it lazily and Close
			/// clears it.
			/// </summary>
			private FSCommon.IMFData_Alignment[] m_coarseList;
			private FSCommon.CIMF_alignment m_file;
			private string m_errorStr;
			private MuxCommon.MuxStatusCode m_cmnErrCode;

			public String Path{
				get {
					return m_path;
				}
				set {
					m_path = value;
				}
			}
			public FSCommon.IMFData_Alignment Data{
				get {
					return m_data;
				}
				set {
					m_data = value;
				}
			}
			public FSCommon.IMFData_Alignment FirstData{
				get {
					return m_firstData;
				}
				set {
					m_firstData = value;
				}
			}
			public FSCommon.IMFData_Alignment LastData{
				get {
					return m_lastData;
				}
				set {
					m_lastData = value;
				}
			}
			public long LastSPN{
				get {
					return m_lastSPN;
				}
				set {
					m_lastSPN = value;
				}
			}
			public long LastAU{
				get {
					return m_lastAU;
				}
				set {
					m_lastAU = value;
				}
			}
			public FSCommon.IMFData_Alignment[] CoarseList{
				get {
					return m_coarseList;
				}
				set {
					m_coarseList = value;
				}
			}
			public FSCommon.CIMF_alignment File{
				get {
					return m_file;
				}
				set {
					m_file = value;
				}
			}
			public string ErrorStr{
				get {
					return m_errorStr;
				}
				set {
					m_errorStr = value;
				}
			}
			public MuxCommon.MuxStatusCode CmnErrCode{
				get {
					return m_cmnErrCode;
				}
				set {
					m_cmnErrCode = value;
				}
			}
        #endregion

        #region Public Constructors

        public CImfAlignment()
        {
            this.m_lastAU = 0;
            this.m_path = "";
            this.m_lastSPN = -1;
            this.m_file = null;
            this.m_errorStr = "";
            this.m_cmnErrCode = MuxCommon.MuxStatusCode.E_OK;
            this.m_coarseList = null;
            this.m_data = new IMFData_Alignment();
            this.m_firstData = new IMFData_Alignment();
            this.m_lastData = new IMFData_Alignment();
        }
        #endregion


        #region Public Properties

        /// <summary>
        /// Reads the same field as ErrorStr, but without a setter.
        /// </summary>
        public String ErrorString
        {
            get
            {
                return m_errorStr;
            }
        }

        /// <summary>
        /// Reads the same field as CmnErrCode, but without a setter.
        /// </summary>
        public MuxCommon.MuxStatusCode cmnErrCode
        {
            get
            {
                return m_cmnErrCode;
            }
        }

        #endregion
        //------------------------------------------------------------------------
        #region Public Methods

        public bool Open(String path)
        {
            String msg = null;

            // The error state is cleared first so that a failure from an earlier file does not
            // carry over into this open.
            SetErrorMsg(MuxCommon.MuxStatusCode.E_OK, "");
            // Releases any file already open on this instance before replacing it.
            Close();

            if (path == null)
            {
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, "Path of an intermediate file is null.");
                return false;
            }
            m_file = new FSCommon.CIMF_alignment(path, 0);
            // Later error messages use the full path reported by the file object rather than the
            // argument.
            m_path = m_file.GetFullPath();
            if (!m_file.Open())
            {
                msg = String.Format("Open error. {0}.", m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return false;
            }
            // Only version 0x0100 is accepted; on any other version the file is closed again.
            if (m_file.Version != 0x0100)
            {
                msg = String.Format("File version is not 0x{0:X4}. (0x{1:X4}). {2}", 0x0100, m_file.Version, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                Close();
                return false;
            }
            // SetLastSPN must run before the record reads, because SeekBySPN rejects any SPN above
            // m_lastSPN. A file with zero records gives m_lastSPN = −1, so reading SPN 0 fails and
            // Open returns false.
            if (!SetLastSPN())
            {
                Close();
                return false;
            }
            // The first and last records fix the ATS range that GetAlignNoByATS accepts.
            if (!ReadFirstRecord() || !ReadLastRecord())
            {
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the file, path, last SPN and coarse list, but keeps m_firstData, m_lastData and
        /// m_lastAU, so those still hold values from the previous file after a reopen.
        /// </summary>
        public void Close()
        {
            // Open also calls Close before anything is opened, so m_file may be null here.
            if (m_file != null)
            {
                m_file.Close();
            }
            m_file = null;
            m_path = "";
            m_lastSPN = -1;
            m_coarseList = null;
            // Only the timing values of m_data are cleared; the object itself is kept for reuse.
            m_data.uiStartATC = 0;
            m_data.uiEndATC = 0;
        }

        /// <summary>
        /// Returns the record count, one more than LastAU; it needs an open file, since m_file is
        /// null after Close.
        /// </summary>
        public long GetAUCount()
        {
            return m_file.GetRecordCount();
        }

        /// <summary>
        /// Returns the start ATC of record 0, which Open cached.
        /// </summary>
        public ulong GetFirstATS()
        {
            return m_firstData.uiStartATC;
        }

        public ulong GetLastATS()
        {
            return m_lastData.uiEndATC;
        }

        /// <summary>
        /// nAU is a record number in 0..m_lastAU. An out-of-range value or a failed read returns 0
        /// and records E_FILE.
        /// </summary>
        public ulong GetStartATSByAU(long nAU)
        {
            String msg = null;

            if (nAU < 0 || nAU > m_lastAU)
            {
                msg = String.Format("Reading start ATS failed. Align No={0}, {1}.", nAU, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            // The record read is left in m_data, replacing whatever an earlier lookup put there.
            if (!SeekByRecNo(nAU) || !ReadRecord(ref m_data))
            {
                msg = String.Format("Reading start ATS failed. Align No={0}, {1}.", nAU, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            return m_data.uiStartATC;
        }

        /// <summary>
        /// Uses the same bounds and failure value as GetStartATSByAU, but returns the record's end
        /// ATC.
        /// </summary>
        public ulong GetEndATSByAU(long nAU)
        {
            String msg = null;

            if (nAU < 0 || nAU > m_lastAU)
            {
                msg = String.Format("Reading end ATS failed. Align No={0}, {1}.", nAU, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            if (!SeekByRecNo(nAU) || !ReadRecord(ref m_data))
            {
                msg = String.Format("Reading end ATS failed. Align No={0}, {1}.", nAU, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            return m_data.uiEndATC;
        }

        /// <summary>
        /// SeekBySPN turns the SPN into its record, so SPNs 0 to 31 all give record 0's value.
        /// </summary>
        public ulong GetStartATSBySPN(long nSPN)
        {
            String msg = null;

            if (nSPN < 0 || nSPN > m_lastSPN)
            {
                msg = String.Format("Reading start ATS failed. SPN={0}, {1}.", nSPN, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            if (!SeekBySPN(nSPN) || !ReadRecord(ref m_data))
            {
                msg = String.Format("Reading start ATS failed. SPN={0}, {1}.", nSPN, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            return m_data.uiStartATC;
        }

        /// <summary>
        /// Same as GetStartATSBySPN, but returns the end ATC.
        /// </summary>
        public ulong GetEndATSBySPN(long nSPN)
        {
            String msg = null;
            if (nSPN < 0 || nSPN > m_lastSPN)
            {
                msg = String.Format("Reading end ATS failed. SPN={0}, {1}.", nSPN, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            if (!SeekBySPN(nSPN) || !ReadRecord(ref m_data))
            {
                msg = String.Format("Reading end ATS failed. SPN={0}, {1}.", nSPN, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return 0;
            }
            return m_data.uiEndATC;
        }

        /// <summary>
        /// Returns the number of the record whose ATC range holds nATS, or −1 on failure. When nATS
        /// falls in a gap between records, it returns the record just before the gap.
        /// </summary>
        public long GetAlignNoByATS(ulong nATS)
        {
            String msg = null;

            // Values below the first record's start or above the last record's end are rejected
            // before any search.
            if (nATS < m_firstData.uiStartATC || nATS > m_lastData.uiEndATC)
            {
                msg = String.Format("SPN corresponding to ATS is not found. ATS={0}, {1}", nATS, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return (-1);
            }
            // The coarse list is built once per open file and then reused for every later lookup.
            if (!CreateCoarseList())
            {
                msg = String.Format("Because extent size reached minimum extent size, Interleave cannot be done any further. File={0}", m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return (-1);
            }
            // The coarse entry picked is the last one starting at or before nATS, so the scan can
            // begin at its record.
            int index = FindCoarseList(nATS);
            if (index < 0)
            {
                msg = String.Format("SPN corresponding to ATS is not found. ATS={0}, {1}", nATS, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return (-1);
            }
            // Coarse entry k stands for record k × 32, so index 3 starts the scan at record 96.
            // The scan may run to the last record but stops at the first match.
            long start = index * SPN_IN_ALIGNMENT;
            long end = m_file.GetRecordCount() - 1;
            long spn = FindRecordSequence(nATS, start, end);

            if (spn < 0)
            {
                // If the narrowed scan finds nothing, the whole file is scanned again from record
                // 0.
                spn = FindRecordSequence(nATS, 0, end);      // 広域検索
            }
            if (spn < 0)
            {
                msg = String.Format("SPN corresponding to ATS is not found. ATS={0}, {1}", nATS, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return (-1);
            }
            return spn;
        }

        #endregion
        //------------------------------------------------------------------------
        #region Private Methods

        private bool SetLastSPN()
        {
            // Reports an unopened file as an error instead of dereferencing null.
            if (m_file == null)
            {
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, "alignment.ifo file has not been opened.");
                return false;
            }
            long n = m_file.GetRecordCount();
            if (n < 0)
            {
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, "Failed in reading the alignment.ifo file.");
                return false;
            }
            // With 100 records, m_lastSPN is 3199 and m_lastAU is 99.
            m_lastSPN = (n * SPN_IN_ALIGNMENT) - 1;
            m_lastAU = n - 1;
            return true;
        }

        private bool ReadFirstRecord()
        {
            // SPN 0 maps to record 0.
            if (!SeekBySPN(0) || !ReadRecord(ref m_firstData))
            {
                String msg = String.Format("Reading first ATS failed. SPN=0, {0}.", m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return false;
            }
            return true;
        }

        private bool ReadLastRecord()
        {
            // m_lastSPN maps to record (32n − 1) / 32 = n − 1, the last record.
            if (!SeekBySPN(m_lastSPN) || !ReadRecord(ref m_lastData))
            {
                String msg = String.Format("Reading last ATS failed. SPN={0}, {1}.", m_lastSPN, m_path);
                SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
                return false;
            }
            return true;
        }

        private bool CreateCoarseList()
        {
            // The list is already built for this file; Close sets it to null so that a newly
            // opened file gets its own.
            if (m_coarseList != null)
            {
                return true;
            }
            long n = m_file.GetRecordCount();
            // Rounds up: 100 records give (100 + 31) / 32 = 4 entries, read from records 0, 32, 64
            // and 96.
            uint i, nNumList = (uint)((n + SPN_IN_ALIGNMENT - 1) / SPN_IN_ALIGNMENT);
            if (nNumList > 0)
            {
                m_coarseList = new IMFData_Alignment[nNumList];
            }
            long nAU = 0;
            for (i = 0; i < nNumList; i++)
            {
                nAU = i * SPN_IN_ALIGNMENT;
                if (!SeekByRecNo(nAU) || !ReadRecord(ref m_coarseList[i]))
                {
                    break;
                }
            }
            // A failed seek or read ends the loop early, and the build then reports failure.
            if (i < nNumList)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Halves the range, comparing nATS with the middle record's end ATC, until at most 4096
        /// records remain; it then scans them with FindRecordSequence.
        /// </summary>
        private long FindRecord(ulong nATS, long nStartRecNo, long nEndRecNo)
        {
            IMFData_Alignment data = new IMFData_Alignment();
            long result = -1;

            if ((nEndRecNo - nStartRecNo) <= 64 * 64)
            {
                result = FindRecordSequence(nATS, nStartRecNo, nEndRecNo);
                return result;
            }
            long f_half = (nEndRecNo - nStartRecNo) / 2;
            f_half += nStartRecNo;
            if (!SeekByRecNo(f_half) || !ReadRecord(ref data))
            {
                return -1;
            }
            // A value past the middle record's end lies in the upper half; otherwise the lower
            // half, middle record included, is searched.
            if (nATS > data.uiEndATC)
            {
                result = FindRecord(nATS, f_half, nEndRecNo);
            }
            else
            {
                result = FindRecord(nATS, nStartRecNo, f_half);
            }
            return result;
        }
        /// <summary>
        /// Reads forward from nStartRecNo and stops at the first record whose range contains nATS,
        /// or at the first record that starts after nATS. In the second case it selects the record
        /// before that one, or record 0 if that one is the very first. Example: with records 0 to 2
        /// covering 100–199, 200–299 and 350–449, nATS 320 stops at record 2 and returns 1.
        /// </summary>
        private long FindRecordSequence(ulong nATS, long nStartRecNo, long nEndRecNo)
        {
            IMFData_Alignment data = new IMFData_Alignment();
            long index = -1;

            if (!SeekByRecNo(nStartRecNo))
            {
                return -1;
            }
            long i = 0;
            for (i = nStartRecNo; i <= nEndRecNo; i++)
            {
                // The match check sits at the top of the next pass, so the loop ends one step
                // after index is set. A failed read also ends the loop, and the result is −1 if
                // nothing was found.
                if (index >= 0 || !ReadRecord(ref data))
                {
                    break;
                }
                if (nATS >= data.uiStartATC && nATS <= data.uiEndATC)
                {
                    index = i;
                }
                if (nATS < data.uiStartATC)
                {
                    index = (i == 0) ? 0 : i - 1;
                }
            }
            if (index >= 0)
            {
                // The found record is read again into m_data so callers can read its ATC values
                // without another lookup; if that read fails, the result becomes −1.
                if (!SeekByRecNo(index) || !ReadRecord(ref m_data))
                {
                    index = -1;
                }
            }
            return index;
        }
        /// <summary>
        /// Returns the index of the entry just before the first entry whose start ATC exceeds nATS;
        /// when no entry does, it returns the last index.
        /// </summary>
        private int FindCoarseList(ulong nATS)
        {
            int nNum = m_coarseList.Length;
            int result = -1;
            for (int i = 0; i < nNum; i++)
            {
                if (m_coarseList[i].uiStartATC > nATS)
                {
                    result = i - 1;
                    break;
                }
            }
            if (result < 0)
            {
                result = nNum - 1;
            }
            return result;
        }

        /// <summary>
        /// Rejects SPNs outside 0..m_lastSPN before dividing, so every call fails on a closed
        /// instance, where m_lastSPN is −1.
        /// </summary>
        private bool SeekBySPN(long nSPN)
        {
            if (nSPN < 0 || nSPN > m_lastSPN)
            {
                return false;
            }
            long rec_no = nSPN / SPN_IN_ALIGNMENT;
            if (m_file.SeekRecord(rec_no) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Public so that CImfAlignment3D can read records directly; a negative result from
        /// SeekRecord counts as failure.
        /// </summary>
        public bool SeekByRecNo(long nRecNo)
        {
            if (m_file.SeekRecord(nRecNo) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads at whatever position the last seek or read left, so callers seek first.
        /// </summary>
        public bool ReadRecord(ref IMFData_Alignment data)
        {
            if (m_file.ReadRecord(ref data))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Overwrites both error fields, so only the latest error is kept.
        /// </summary>
        private void SetErrorMsg(MuxCommon.MuxStatusCode cmnErrCode, String msg)
        {
            m_cmnErrCode = cmnErrCode;
            m_errorStr = msg;
        }
        #endregion
        //------------------------------------------------------------------------
    }
}

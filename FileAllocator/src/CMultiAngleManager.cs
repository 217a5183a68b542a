/*
 * Lays out several stream files as interleaved multi-angle extents on one layer. Files are
 * registered with AddFile, then CalcExtent reads each file's extent list from an extent.ifo file
 * in its intermediate folder. It then assigns sectors round by round: extent 0 of every file in
 * registration order, then extent 1, and so on, from a running LBN that starts at the
 * constructor's value. Each placed piece is recorded on its file through AddExtent, and the next
 * free LBN is kept for GetLastLBN. Failures go to the error detail given by SetError, so that must
 * be set before CalcExtent runs.
 */
using System;
using System.Linq;
using System.Collections;
using System.IO;

using FSCommon;
using MuxCommon;


namespace FileAllocator {
    /// <summary>
    /// Pairs a registered stream file with the extent records that ReadExtentInfo appends from its
    /// extent.ifo.
    /// </summary>
    class CMultiAngleFileInfo {
        public CAllocationFile m_pFile;
        public ArrayList m_pExtentList;

        //========================================
        //  Constructor
        //========================================
        public CMultiAngleFileInfo(CAllocationFile pFile) {
            m_pFile = pFile;
            m_pExtentList = new ArrayList();
        }  
    }

    /// <summary>
    /// One record from extent.ifo, held after byte-order conversion; CalcExtent multiplies m_nSize
    /// by 192 to get the byte count it places.
    /// </summary>
    class CMultiAngleExtent {
        public UInt32 m_nStart;
        public UInt32 m_nSize;

        //========================================
        //  Constructor
        //========================================
        public CMultiAngleExtent() { }
    }

    class CMultiAngleManager : MuxBase.CMuxBase {
        /// <summary>
        /// Starting LBN for placement; after a successful CalcExtent it holds the first LBN after
        /// the last placed sector.
        /// </summary>
        public UInt32 m_nLBN;
        public byte m_nLayer;
        public ArrayList m_pFileList;
        public CAllocator m_pAlloc;
        private CErrorDetail m_pError;

        //========================================
        // コンストラクタ
        //========================================
        public CMultiAngleManager(UInt32 nLBN, byte nLayer, 
                                     MuxBase.ErrorDelegate pED,
                                     MuxBase.WarningDelegate pWD)
                                     : base(pED, pWD) {
            m_pAlloc = null;
            m_pError = null;

            m_nLBN = nLBN;
            m_nLayer = nLayer;
            m_pFileList = new ArrayList();
        }
        
        public void SetError(CErrorDetail pError) { m_pError = pError; }
        public string GetLastError() { return m_pError.GetLastErrorDescription(); }

        public void SetAllocator(CAllocator pAlloc) {
            m_pAlloc = pAlloc;
        }

        //========================================
        // マルチアングル処理対象のストリームファイルを登録
        //========================================
        public void AddFile(CAllocationFile pFile) {
            CMultiAngleFileInfo pTemp = new CMultiAngleFileInfo(pFile);
            m_pFileList.Add(pTemp);
        }

        /// <summary>
        /// Returns null when the index is at or past the number of registered files.
        /// </summary>
        public CMultiAngleFileInfo GetFile(int nIdx) {
            if (m_pFileList.Count <= nIdx) return null;
            return (CMultiAngleFileInfo)m_pFileList[nIdx];
        }

        public CMultiAngleExtent GetExtent(int nFile, int nIdx) {
            CMultiAngleFileInfo pFile = GetFile(nFile);
            if (null == pFile) return null;
            if (nIdx >= pFile.m_pExtentList.Count) return null;
            return (CMultiAngleExtent)pFile.m_pExtentList[nIdx];
        }

        public int GetFileCount() { return m_pFileList.Count; }
        public bool CalcExtent() {
            CMultiAngleExtent pExtent;
            CMultiAngleFileInfo pFile;
            UInt32 nLBN, nLBNSize;
            UInt32 nSector;
            UInt32 nSize;
            int length = GetFileCount();
            int nMaxExtent;
            int i, j;
            long nFileSize;

            // A file whose IFO is missing, unreadable or empty stops the whole run before any LBN
            // is assigned.
            for (i = 0; i < length; i++) {
                if (0 == ReadExtentInfo(GetFile(i))) return false;
            }

            nLBN = m_nLBN;
            nMaxExtent = GetMaxExtentCount();

            // Rounds run to the longest extent list. A file with no extent at this index is
            // skipped in this round, and the remaining files are still placed.
            for (i = 0; i < nMaxExtent; i++) {
                for (j = 0; j < length; j++) {
                    pExtent = GetExtent(j, i);
                    pFile = GetFile(j);

                    if (null == pExtent || null == pFile) continue;
                    
                    // For example, m_nSize 10 gives 1920 bytes; the 64-bit multiply keeps large
                    // sizes from overflowing UInt32.
                    nFileSize = (long)pExtent.m_nSize * 192;

                //
                //  2048 * 2047  >  FFFFE800(4294948864) になるため 
                //  マルチアングルに入れることができない
                //
                   if (length > 1 && nFileSize > 1073676288L) {
                       // This check fires only when two or more files are interleaved, and the
                       // message gives the limit in 2048-byte sectors (524256).
                       string strErrMsg = string.Format("Because Extent exceeds {0} blocks, Interleave cannot be done. {1}",
                                                                 1073676288u / 2048u,
                                                                 pFile.m_pFile.FileName);

                        m_pError.SetErrorList(FSCommon.CFileSysStatusCode.MFS_ERROR_MULTIANGLE_INVALID_IFO, this, strErrMsg);
                        return false; 
                    }


                    // With a single file, an oversized extent is split instead: 1073676388 bytes
                    // become a 1073676288-byte piece of 524256 sectors, then a 100-byte piece of 1
                    // sector.
                    while (nFileSize > 0) {
                        nSize = (1073676288L < nFileSize) ? 1073676288u : (uint)nFileSize;
                        nSector = nSize / 2048u;
                        // Rounds a partial sector up, so 1920 bytes take 1 sector and 2049 bytes
                        // take 2.
                        if (nSize % 2048u != 0) {
                            nSector++;
                        }

                        //  登録
                        pFile.m_pFile.AddExtent(m_nLayer, nLBN, nSize, nSector);

                        // Pieces sit back to back, so each file's next piece starts right after
                        // the last sector of the previous file's piece in this round.
                        nLBN += nSector;
                        nFileSize -= nSize;
                    }
                }
            }

            // Reached only on success; an early return leaves m_nLBN unchanged even though earlier
            // files may already have received extents.
            m_nLBN = nLBN;
            return true;
        }

        public uint GetLastLBN() { return m_nLBN; }
        public byte GetLayerNo() { return m_nLayer; }

        //********************************************************************
        //  IFO から Extent の情報を取得する
        //********************************************************************
        private int ReadExtentInfo(CMultiAngleFileInfo pFile) {
            //_ TS の情報ファイルを特定する
            if (pFile.m_pFile.ImfFolder == null) {
                string strErrMsg = "TS_Intermediatefile_dir is not specified.";

                m_pError.SetErrorList(FSCommon.CFileSysStatusCode.MFS_ERROR_MULTIANGLE_INVALID_IFO,
                                              this, strErrMsg);

                return 0;
            }

            //_ IFOファイルを開く

            try {
                // Each file's extent list comes from a fixed name, extent.ifo, inside its
                // ImfFolder.
                string strPathName = string.Format("{0}/extent.ifo", pFile.m_pFile.ImfFolder);

                CMultiAngleExtent pExtent = null;
                FileStream fs = new FileStream(strPathName, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);

                long length = fs.Length;
                // The first 10 bytes are a header and are not read as extents.
                br.ReadBytes(10);    // Header
                length -= 10;

                // Each record is 8 bytes, two UInt32 values; a trailing partial record makes a
                // read throw, which the catch reports, returning 0.
                for (; length > 0; length -= 8) {
                    //  Read data
                    pExtent = new CMultiAngleExtent();
                    pExtent.m_nStart = br.ReadUInt32();
                    pExtent.m_nSize = br.ReadUInt32();

                    // CVT_ENDIAN32 converts each value's byte order after the raw read.
                    pExtent.m_nStart = FSCommon.CIMFBase.CVT_ENDIAN32(pExtent.m_nStart);
                    pExtent.m_nSize = FSCommon.CIMFBase.CVT_ENDIAN32(pExtent.m_nSize);

                    pFile.m_pExtentList.Add(pExtent);
                }

                br.Close();
                fs.Close();

                // An IFO with only a header yields 0 extents; an error is recorded and the 0
                // returned makes CalcExtent fail.
                if (pFile.m_pExtentList.Count <= 0) {
                    string strErrMsg = string.Format("Not found extent information in {0}", strPathName);
                    m_pError.SetErrorList(FSCommon.CFileSysStatusCode.MFS_ERROR_MULTIANGLE_INVALID_IFO,
                                                  this, strErrMsg);
                }
                    
                return pFile.m_pExtentList.Count;

            } catch (Exception e) {
                // Any I/O or read exception is reported with its message and counted as 0 extents.
                m_pError.SetErrorList(FSCommon.CFileSysStatusCode.MFS_ERROR_MULTIANGLE_INVALID_IFO,
                                              this, e.Message);
                return 0;

            }
        }

        //========================================
        // 登録されているストリームファイル情報の中で、
        // 最大の Extent 数を返す
        //========================================
        private int GetMaxExtentCount() {
            // With no registered files the count stays 0, so CalcExtent places nothing and still
            // returns true.
            int nCount = m_pFileList.Count;

            int Max = 0;
            CMultiAngleFileInfo pFile = null;
            for (int i = 0; i < nCount; i++) {
                pFile = (CMultiAngleFileInfo)m_pFileList[i];

                if (Max < pFile.m_pExtentList.Count) {
                    Max = pFile.m_pExtentList.Count;
                }
            }

            return Max;
        }
    }
}

using System;
using System.Collections;
using MuxCommon;
using MuxBase;
using FSCommon;

namespace FileAllocator
{
    /// <summary>
    /// Compute LBN at Layer break further
    /// </summary>
    public class CLayerBreak : CMuxBase
    {
        private bool m_bLayerOver;          // If layer break point has exceeded 1GB (when Pts=0) or User specify it (when Pts>0), =True
        private uint m_nLayerBreakPoint;    // The post exceeding point of layers 1GB, display LayerBreak by LBN
        private uint m_nLayerBreak_FileId;	// File number obtaining the PTS position of layerbreak
        private uint m_nLayerBreak_StcId;	// STC-ID obtaining the PTS position of layerbreak
        private uint m_nLayerBreak_Pts;	// PTS position of layerbreak (unit 45KHz)
        private CAllocationFile m_pFile;
        private CVolumeManager m_pVolume;
        private uint m_nRange;		// Range of effective PTS
        private uint m_nLBN;            // Serial LBN
        private uint m_nWidth;		// Jump width of Layer0 terminating arrangement block and Layer1 starting arranging block
        private long m_nLastExtSize;	// Sized last, Layer0 block extent
        private bool m_bMirrorSpec;		// Mirrorのデフォルト吸収を無効とする
        private MuxBase.MuxDriveType m_driveType;			// Drive Type
        private ArrayList	m_pCpiList;		// CPI file list
        private uint        m_nMirrorLBN;    // LD mirror LBN
		private uint m_nMirrorLBNGap;		// layerbreak周辺でのmirrorとの距離(sector数)
		private uint m_nLayerBreakLBNGap;	// layerbreak先頭位置とそこまで保存されているmirrorとの距離(sector数)
        private	CErrorDetail	m_pError;

        // BDSP modify start
        private bool m_layerBreakSSIF = false;
        public bool LayerBreakSSIF
        {
            get { return (m_layerBreakSSIF); }
        }
        // BDSP modify end
 		/// <summary>
		/// Return layer break file
		/// </summary>
		public CAllocationFile LayerBreakFile
		{
			get { return m_pFile; }
		}

        /// <summary>
        /// Constrictor (with an aditional 'pFile' parameter)
        /// </summary> 
        public CLayerBreak(CAllocationFile pFile, uint nLayerBreak_FileId, uint nLayerBreak_StcId, uint nLayerBreak_Pts, ErrorDelegate pED, WarningDelegate pWD)
			: base (pED, pWD)
        {
            m_bLayerOver = false;
            m_nLayerBreakPoint = 0;
            m_pVolume = null;
            m_nRange = 0;
            m_nLBN = 0;
            m_nWidth = 0;
            m_nLastExtSize = 0;
            m_pCpiList = null;
            m_pError = null;
            m_nMirrorLBN = 0;
            m_nMirrorLBNGap = 0;
            m_nLayerBreakLBNGap = 0;
            // A nonzero PTS means the user chose the break point, so the layer is marked as
            // exceeded from the start.
            if (nLayerBreak_Pts > 0)
            {
                m_bLayerOver = true;
            }

            m_pFile = pFile;
            m_nLayerBreak_FileId = nLayerBreak_FileId;
            m_nLayerBreak_StcId = nLayerBreak_StcId;
            m_nLayerBreak_Pts = nLayerBreak_Pts;
            // Left false so the mirror area is placed at the break by default.
            m_bMirrorSpec = false;					// Set “TRUE” when layerbreak check is put before MirrorSpec

            m_driveType = MuxBase.MuxDriveType.ODMuxTypeBD25;
        }
        /// <summary>
        /// LayerbreakPoint property 
        /// </summary>
        public uint LayerBreakPoint
        {
            get
            {
                return m_nLayerBreakPoint;
            }
            set
            {
                m_nLayerBreakPoint = value;
            }
        }
        
		/// <summary>
        /// LayerOver property
        /// </summary>
        public bool LayerOver
        {
            get
            {
                return m_bLayerOver;
            }
            set
            {
                m_bLayerOver = value;
            }
        }

        /// <summary>
        /// LayerBreak_FileId property
        /// </summary> 
        public uint LayerBreak_FileId
        {
            get
            {
                return m_nLayerBreak_FileId;
            }
            set
            {
                m_nLayerBreak_FileId = value;
            }
        }

        /// <summary>
        /// LayerBreak_StcId property
        /// </summary>
        public uint LayerBreak_StcId
        {
            get
            {
                return m_nLayerBreak_StcId;
            }
            set
            {
                m_nLayerBreak_StcId = value;
            }
        }

        /// <summary>
        /// LayerBreak_Pts property
        /// </summary>
        public uint LayerBreak_Pts
        {
            get
            {
                return m_nLayerBreak_Pts;
            }
            set
            {
                m_nLayerBreak_Pts = value;
            }
        }

        /// <summary>
        /// MirrorSpec property with an additional flag for the default absorption
        /// </summary>
        public bool MirrorSpec
        {
            get
            {
                return m_bMirrorSpec;
            }
            set
            {
                m_bMirrorSpec = value;
            }
        }

        /// <summary>
        /// MirrorLBN property
        /// </summary>
        public uint MirrorLBN
        {
            get
            {
                return m_nMirrorLBN;
            }
        }

        /// <summary>
        /// MirrorLBNGap property
        /// </summary>
        public uint MirrorLBNGap
        {
            get
            {
                return m_nMirrorLBNGap;
            }
        }

        /// <summary>
        /// LayerBreakLBNGap property
        /// </summary>
        public uint LayerBreakLBNGap
        {
            get
            {
                return m_nLayerBreakLBNGap;
            }
        }

        /// <summary>
        /// Set volume manager
        /// </summary>
        /// <param name="pVol'>VolumeManager instance</param>
        public void SetVolumeManager(CVolumeManager pVol)
        {
            m_pVolume = pVol;
        }
        
		/// <summary>
        /// Set LayerBreak range (unit 45KHz)
        /// </summary>
        /// <param name="nRange'>Range to search</param>
        public void SetRange(uint nRange)
        {
            m_nRange = nRange;
        }

        /// <summary>
        /// Set drive type
        /// </summary>
        /// <param name="type'>Drive type</param>
        public void SetDriveType(MuxDriveType type)
        {
            m_driveType = type;
        }

        /// <summary>
        /// Set start LBN
        /// </summary>
        /// <param name="nLBN'>LBN to start arrangement</param>
        public void SetStartLBN(uint nLBN)
        {
            m_nLBN = nLBN;
        }

        /// <summary>
        /// Get final LBN
        /// </summary>
        /// <returns>Final LBN</returns>
        public uint GetLastLBN()
        {
            return m_nLBN;
        }

        /// <summary>
        /// Set LeyerBreak object to CErrorDetail object for error information management
        /// </summary>
        /// <param name="pError'>CErrorDetail object</param>
        public void SetError ( CErrorDetail pError )
        {
            m_pError = pError;
        }
        /// <summary>
        /// Return last error information
        /// </summary>
        /// <returns>Last error information</returns>
        public string GetLastError ( )
        {
			// Needs SetError to have been called first.
			return m_pError.GetLastErrorDescription ();
        }

        /// <summary>
        /// Make Layer0 Layer1 layerbreak by SSIF arrengement
        /// </summary>
        /// <param name="nLBN'>LBN to arrange (sector)</param>
        /// <returns>success: true</returns>
        public bool SetSSIFLayer ( uint nLBN )
        {
            // Halves the sector position and rounds up to compare it with the extent LBN.
            uint nNextBlock = (nLBN + 1) / 2; // Round off 1 in LB unit
            // Extents alternate, odd indices being 2D and even ones dependent; each pair (ii,
            // ii+1) is tested, and the break goes before the dependent extent that follows a 2D
            // candidate.
            for (int ii=1 ; ii+1<LayerBreakFile.NumOfExtents ; ii+=2)
            {
                CExtent pExtentEx = LayerBreakFile.GetExtent (ii+1);
                CExtent pExtent = LayerBreakFile.GetExtent (ii);       // File2D

                if ( pExtentEx.LBN>nNextBlock && pExtent.IsLayerBreakCandidate )
                {// Can adopt to layerbreak candidate (regeneration detectable)
                    uint nBreakLBN = m_pVolume.AdjustEccBlock ( pExtentEx.LBN, true );
					if (!m_bMirrorSpec)
					{
						m_nMirrorLBN = nBreakLBN;
						// The gap is the number of sectors the ECC alignment added.
						m_nMirrorLBNGap = nBreakLBN - pExtentEx.LBN;
						m_nLayerBreakLBNGap = 0;
						nBreakLBN += 32;
						nBreakLBN += m_pVolume.MetadataMirrorFile;
					}

                    m_nLayerBreakPoint = nBreakLBN;

                    // Every extent from the break on is moved up by the same gap and marked
                    // Layer1, so their spacing is kept.
                    uint nGap = nBreakLBN - pExtentEx.LBN;
                    for ( int ij = ii+1 ; ij<LayerBreakFile.NumOfExtents ; ij++ )
                    {
                        CExtent pJoin = LayerBreakFile.GetExtent (ij);
                        pJoin.LBN += nGap;
                        pJoin.Layer = 1;

                        // Even SSIF indices map to dependent-file extents and odd ones to 2D-file
                        // extents at half the index, and these are moved as well so both views
                        // agree.
                        if ( (ij&1) == 0 )
                        {
                            pJoin = LayerBreakFile.FileDependent.GetExtent ( ij/2 );
                        }
                        else
                        {
                            pJoin = LayerBreakFile.File2D.GetExtent ( ij/2 );
                        }
                        pJoin.LBN += nGap;
                        pJoin.Layer = 1;
                    }

                    return true;
                }
            }
            return false;       // Could not reach
        }

		//////////////////////////////////////////////////////////////////////
		//
		//	SSIF専用に、layer1アイテム配置開始位置を求める
		//
		/*
				LeyerBreakの開始位置のLBNを求める
				nLBNは、LeyerBreakにしたいAU-IDに対応しているSSIFのLBNの次のアイテムの値としてくることを想定している
		*/

		public bool DoPtsBreakSSIF(CAllocationFile pFile, ref uint nLBN, ref byte byLayer)
		{
            // BDSP modify start 
            //
            // Hash size is about 192KB collected for possible fast authentication initiation.
            // However, we accept an input with the size smaller than that.
            // As a result, part of the Hash is supposed to be sent out soon after the begining of the playback.
            // This can cause the problem of brokeup of playback if we directly merge it with other streams.
            // To avoid it, we use the smallest LBN offset equal to or larger than the size of 192KB for LBN offset of Layer1.

            if (pFile.File2D.NumOfExtents < 2)
            {
                m_pError.SetErrorList(MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, "File " + pFile.FileName + " too short for layer break.");
                return (false);
            }
            //
            if (1 > byLayer)
            {
                byLayer = 1;
            }

            m_layerBreakSSIF = true;

            // The offset is the mirror area, the metadata mirror file and 31 more sectors; it is
            // raised to at least 256 sectors, which is 512 KB and covers the 192 KB hash.
            uint LayerBreakOffset = 32 + m_pVolume.MetadataMirrorFile + 32 - 1; // (4 (Primary Volume Descriptor) + 4 (unallocated Volume Descriptor) + 4 (Anchor))x2 + 32(Mirror Backup Anchor)
            if (256 > LayerBreakOffset) // 32 * 8
            {
                LayerBreakOffset = 256;
            }
            else
            {
                // The mirror gap is cleared only when the computed offset is already 256 sectors
                // or more.
                m_nMirrorLBNGap = 0;
            }
            nLBN += LayerBreakOffset;
            // BDSP modify end 

            return (true);
 		}

		//////////////////////////////////////////////////////////////////////
		//
		//		Do PTS LayerBreak
		//
		//////////////////////////////////////////////////////////////////////
		/// <summary>
        /// Do LayerBreak by PTS
        /// </summary>
        /// <returns>success: true</returns>
        public bool DoPtsBreak ()
        {
            // 192*1024 is the hash size; a smaller clip cannot hold a full hash before the break.
            if ( m_pFile.FileSize<192*1024 )
            {
				m_pError.SetErrorList ( MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, 
					"Size of the Clip file is smaller than the Hash size." );
                return false;
            }
            int nCpi = GetCpiList ();
            if ( nCpi<=0 )
            {
                m_pError.SetErrorList ( MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, 
					"PTS LayerBreak: Cannot get CPI list." );
                return false;
            }

            // Obtain corresponding SPN from the specified PTS
            uint nSPN = PtsToSpn ( m_nLayerBreak_Pts );
            // PtsToSpn has already recorded the error when it returns 0.
            if ( nSPN==0 )
            {
                return false;
            }
            // PTS range check
            uint nPTS, nStartPTS, nEndPTS;
            if ( m_nRange>0 )
            {
                nPTS = SpnToPts ( nSPN );
                nStartPTS = 0;
                // Guards the unsigned subtraction; a break PTS inside the first half range gives a
                // window starting at 0. Example: range 90000 and PTS 30000 gives a window of 0 to
                // 75000.
                if ( m_nLayerBreak_Pts>m_nRange/2 )
                {
                    nStartPTS = m_nLayerBreak_Pts - m_nRange/2;
                }
                nEndPTS = m_nLayerBreak_Pts + m_nRange/2;
                if ( nPTS<nStartPTS || nPTS>nEndPTS )
                {
                    m_pError.SetErrorList(MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, "PTS LayerBreak: Effective range over.");
                    return false;
                }
            }
            // File size check
            long nPos = nSPN*192L;
            if ( nPos>m_pFile.FileSize )
            {
                m_pError.SetErrorList(MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, "PTS LayerBreak: PTS position exceeded it to the length of the file. ");
                return false;
            }
            // Rounds the byte offset up to whole 2048-byte sectors. Example: offset 196800 is
            // 96.09 sectors, so the break is at sector 97.
            uint nBreakLBN = (uint)(nPos/2048);
            if ( nPos%2048!=0 )
            {
                nBreakLBN ++;
            }
            // Layer break
            if ( !CreateExtent ( nBreakLBN ) )
            {
                return false;
            }
            // Size check
            if ( !CheckMinSize() )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// From PTS position to SPN
        /// </summary>
        /// <param name="nPTS'>PTS position</param>
        /// <returns>SPN (if error, 0)</returns>
        private uint PtsToSpn(uint nPTS)
        {
            string	pCpiName = null;
            uint	nSPN = 0;		// Final result
            // Starts at the largest uint so the first valid candidate always wins.
            uint	nDiff = 0xFFFFFFFF;
            for ( int ii=0 ; ii<m_pCpiList.Count ; ii++ )
            {
                // Get SPN corresponds to a specified position from CPI
                pCpiName = (string)m_pCpiList [ii];
                uint	nDiffTmp = 0;
                uint	nSPNTmp = GetSpn ( pCpiName, nPTS, ref nDiffTmp );
                // Keeps the candidate from the CPI file whose entry point is nearest the requested
                // PTS; a zero SPN from GetSpn means no match and is skipped.
                if ( nSPNTmp>0 && nDiff>nDiffTmp )
                {
                    nSPN = nSPNTmp;
                    nDiff = nDiffTmp;
                }
            }
            if ( nSPN ==0 )
            {
                string	strPTS;
                strPTS = "PTS LayerBreak: Specified PTS is not in the range of Clip.";
                m_pError.SetErrorList(MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR , this, strPTS);
                return 0;
            }
            uint	nNext = AdjustPacket   ( nSPN );
            uint	nPrev = AdjustPacketPrev ( nSPN );
            // Prefers the lower boundary only when it is strictly closer and nonzero; a zero
            // previous boundary means the start of the clip and is never chosen, so ties go to the
            // next boundary.
            if ( (nSPN-nPrev)<(nNext-nSPN) && nPrev>0 )
            {// Previous is closer
                nSPN = nPrev;
            }
            else
            {// Next is closer or previous cannot be searched
                nSPN = nNext;
            }
            // File size recheck
            if ( nSPN*192L>=m_pFile.FileSize && nPrev>0 )
            {// Over the limit of the file size
                nSPN = nPrev;
            }
            return nSPN;
        }

        /// <summary>
        /// From SPN to PTS position
        /// </summary>
        /// <param name="nSPN'>SPN</param>
        /// <returns>PTS position (if error, 0)</returns>
        private uint SpnToPts(uint nSPN)
        {
            string pCpiName = null;

            uint nPTS = 0;
            uint nPTSw;     // working
            // Get SPN corresponds to a specified position from CPI
            for (int ii = 0; ii < m_pCpiList.Count; ii++)
            {
                pCpiName = (string)m_pCpiList[ii];
                nPTSw = GetPts(pCpiName, nSPN);
                if (nPTSw > nPTS)
                {
                    nPTS = nPTSw;
                }
            }
            if (nPTS == 0)
            {
                // When no CPI gives a PTS, the clip end time in 45 kHz units is used, so the range
                // check compares against the end of the clip.
                nPTS = (uint)(m_pFile.PresentationEndTime >> 1) & 0x7fffffff;   // Calculated by 135k/2
            }
            return nPTS;
        }

        /// <summary>
		/// Return the CPI ID (STMID) list
        /// </summary>
		/// <returns>The number of CPI ID</returns>
        private int GetCpiList()
        {
			IMFData_CPIList	pData = new IMFData_CPIList();

			m_pCpiList = new ArrayList();
			if ( m_pFile.ImfFolder==null ) return 0;

			CIMF_cpilist	pCpiList = new CIMF_cpilist ( m_pFile.ImfFolder, (Byte)m_nLayerBreak_StcId );
			while ( pCpiList.ReadLine ( ref pData ) )
			{
				m_pCpiList.Add ( pData.pCPIFileName );
			}

			return m_pCpiList.Count;
        }

        /// <summary>
        /// Return specified PTS's SPN
        /// </summary>
        /// <param name="pCpiName'>CPI full name</param>
        /// <param name="nPTS'>PTS position</param>
        /// <param name="nDiff'>POS difference (Fine tuning width)</param>
		/// <returns>SPN</returns>
        private uint GetSpn ( string pCpiName, uint nPTS, ref uint nDiff )
        {
            uint nSPN = 0;
            uint nSaveSPN = 0;
            uint nBeforePTS = 0;
            IMFData_CPI ImfDataWork;
			ImfDataWork = new IMFData_CPI ();
            // May be inaccurate for the case where I picture is not available at the tail portion of data
            uint nEndPTS = (uint)(m_pFile.PresentationEndTime>>1) & 0x7fffffff;

			if ( m_pFile.ImfFolder==null ) return 0;

			CIMF_cpi		pCpi = new CIMF_cpi ( m_pFile.ImfFolder, (byte)m_nLayerBreak_StcId );
			if ( !pCpi.Open ( (Byte)m_nLayerBreak_StcId, pCpiName ) )
			{
				return 0;
			}
			nSaveSPN = 0;
			nSPN = 0;
            while ( pCpi.ReadRecord(ref ImfDataWork) )
            {
                // CPI PTS values are shifted right by one and masked to 31 bits, which converts
                // the stored clock to the 45 kHz unit used by m_nLayerBreak_Pts.
                nBeforePTS = (uint)(ImfDataWork.uiPTS >> 1) & 0x7fffffff;    // Calculated by 135k/2
                // A record of type 0xFF is the last one; there the PTS is compared with the clip
                // end time instead of the record's own PTS.
                if ( ( ImfDataWork.byType!=0xFF && nPTS<=nBeforePTS ) ||    // Sought except for the last record
                     ( ImfDataWork.byType==0xFF && nPTS<=nEndPTS ) )        // Last record
                {
                    // Returns the end SPN of the record before the match, so the split falls at
                    // the end of the previous entry; a match on the first record returns 0, which
                    // callers read as not found.
                    nSPN = nSaveSPN;
                    // The difference is taken through int, so it is only meaningful while both PTS
                    // values stay below 2^31, which the 31-bit mask keeps.
                    nDiff = (uint)Math.Abs ( (int)(nBeforePTS - nPTS) );
                    break;
                }
                nSaveSPN = ImfDataWork.uiEndSPN;
            }
            pCpi.Close ();
            return nSPN;
        }
		
		//////////////////////////////////////////////////////////////////////
		//
		//		内部関数
		//
		//////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Return the corresponding PTS from SPNs
		/// </summary>
		/// <param name="pCpiName'>CPI full path name</param>
		/// <param name="nSPN'>The SPN to search</param>
		/// <returns>PTS if the PTS was found or 0 if it was not found</returns>
		private uint GetPts ( string pCpiName, uint nSPN )
        {
            uint nPTS = 0;
            uint nBeforePTS = 0;
            IMFData_CPI	ImfDataWork;
			ImfDataWork = new IMFData_CPI ();

			if ( m_pFile.ImfFolder==null ) return 0;

			CIMF_cpi		pCpi = new CIMF_cpi ( m_pFile.ImfFolder, (byte)m_nLayerBreak_StcId );
			if ( !pCpi.Open ( (Byte)m_nLayerBreak_StcId, pCpiName ) )
			{
				return 0;
			}
            nBeforePTS = 0;
            nPTS = 0;
            while ( pCpi.ReadRecord(ref ImfDataWork) )
            {
                // The PTS of the last record that starts before nSPN is the answer; if nSPN lies
                // before the first record, or past all records, 0 is returned.
                if ( nSPN<=ImfDataWork.uiStartSPN )
                {
                    nPTS = nBeforePTS;
                    break;
                }
                nBeforePTS = (uint)(ImfDataWork.uiPTS >> 1) & 0x7fffffff;   // Calculated by 135k/2
            }
            pCpi.Close ();
            return nPTS;
        }

        /// <summary>
        /// Set layerbreak in creating an extent for the STC range
        /// </summary>
        /// <param name="nLBN'>LBN of LayerBreak</param>
        /// <returns>success: true</returns>
        private bool CreateExtent(uint nBreakLBN)
        {
            // PTS position spacing to two extents
            long[] nTotal = new long[2];
            nTotal[0] = nBreakLBN * 2048L;                          // Layer0
            nTotal[1] = m_pFile.FileSize - nTotal[0];               // Layer1
            // The Layer0 part must hold at least the 192 KB hash.
            if ( nTotal[0]<192*1024 )
            {
                m_pError.SetErrorList ( MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, 
					"PTS LayerBreak: Clip size allocated in Layer0 is smaller than the HASH size." );
                return false;
            }
            long	nMinSize = 1024*6;
            if ( nTotal[1]<nMinSize )
            {
                string		strMsg;
                strMsg = string.Format("PTS LayerBreak: Clip size allocated in Layer1 is smaller than {0} bytes.", nMinSize.ToString()); 
                m_pError.SetErrorList ( MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, strMsg );
                return false;
            }
            for ( int ii=0 ; ii<nTotal.Length ; ii++ )
            {
                long nSize = nTotal[ii];
                while ( nSize>0 )
                {
                    uint nLength;
                    // Each extent is capped 64 KB short of 1 GB; a longer layer part is split into
                    // several extents.
                    const uint nMax = 1024*1024*1024 - 64*1024;    // Every 1 Block
                    if ( nMax < nSize )
                    {
                        nLength = nMax;
                    }
                    else
                    {
                        nLength = (uint)nSize;
                    }
                    uint nBlock = nLength / 2048;
                    if ( (nLength%2048)!=0 )
                    {
                        nBlock ++;
                    }
                    if ( !m_pFile.AddExtent ( (byte)ii, m_nLBN, nLength, nBlock ) )
                    {
                        m_pError.SetErrorList ( MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, 
							"PTS LayerBreak: Extent calculation error." );
                        return false;
                    }
                    nSize -= nLength;
                    m_nLBN += nBlock;
                }

                //==============================================
                //Add 32LB for Layerbreak

                if (0 == ii)
                {
                    uint nPrevLBN = m_nLBN;
                    // Two sectors are skipped before the ECC alignment.
                    m_nLBN += 2;	// CUBS protection

                    uint nVolumeLBN;
                    uint nVolumeLBNBefore;

                    nVolumeLBNBefore = m_nLBN;
                    // Aligns to an ECC block boundary; the sectors added are kept as the mirror
                    // gap.
                    m_nLBN = m_pVolume.AdjustEccBlock(m_nLBN, false);
                    // Unless MirrorSpec is set, the mirror area of 32 sectors plus the metadata
                    // mirror file is placed here, and Layer1 starts after it.
                    if (!m_bMirrorSpec)
                    {
                        m_nMirrorLBN = m_nLBN;
                        m_nMirrorLBNGap = m_nLBN - nVolumeLBNBefore;
                        m_nLayerBreakLBNGap = 0;
                        m_nLBN += 32;
                        m_nLBN += m_pVolume.MetadataMirrorFile;	// Out when Metadata was packed
                    }
                    m_nLayerBreakPoint = m_nLBN;
                    nVolumeLBN = m_nLBN;

                    m_nLastExtSize = nTotal[0];
                    // Jump width is counted from the end of the Layer0 data to the Layer1 start,
                    // including the padding, alignment and mirror area.
                    m_nWidth = nVolumeLBN - nPrevLBN;
                    // Check on the length of jump
                    uint nLimitWidth;
                    // Recorder drives allow a jump under 8000 sectors; all other drive types allow
                    // under 40000.
                    nLimitWidth = (uint)(m_driveType == MuxBase.MuxDriveType.ODMuxTypeRecorder ?
                                                      8000   // DVR
                                                    : 40000);  // Server(BD)

                    if (m_nWidth >= nLimitWidth)
                    {
                    	string		strMsg;
                     	strMsg = "PTS LayerBreak: Jump distance is too large."; 
                        m_pError.SetErrorList(MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR,this, strMsg);
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Check on minimum limit for allocation of the extent before layer break
        /// </summary>
        /// <returns>success: true</returns>
        private bool CheckMinSize ()
        {
			CExtentInfo		pExtInfo = new CExtentInfo ();

			for ( int ii=0 ; ii<m_pFile.NumOfExtents ; ii++ )
			{
				CExtent	pExt = m_pFile.GetExtent ( ii );
				// Only the leading Layer0 extents are used; the scan stops at the first Layer1
				// extent.
				if ( pExt.Layer!=0 ) break;
				pExtInfo.Add ( pExt );
			}
			long	nFirst = pExtInfo.GetFirstAUNo ();
			long	nLast = pExtInfo.GetLastAUNo ();

			CSeamlessExtentSize	pSize = new CSeamlessExtentSize ( m_pFile, m_nWidth, true, m_driveType );
			pSize.SetTargetAU ( nFirst, nLast );
			long	nMinSize = pSize.CalcMinSize ();
			// A size of 0 or less means the calculation failed; its own message is passed on.
			if ( nMinSize<=0 )
			{
				m_pError.SetErrorList ( MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, pSize.m_errorStr);
				return false;
			}

            if ( m_nLastExtSize < nMinSize )
            {
                uint nLastBlocks = (uint)(m_nLastExtSize / 2048);
                uint nMinBlocks = (uint)(nMinSize / 2048);
                string strMsg = string.Format("PTS LayerBreak: Previous extent size is too small. size={0} blocks, Minimum size={1} blocks.",
                    nLastBlocks, nMinBlocks);
                m_pError.SetErrorList(MuxStatusCode.ERR_CODE_CHECK_DATA_ERROR, this, strMsg);
                return false;
            }
            return true;
        }
 
        /// <summary>
        /// Adjust SPN to be multiple of 6144 of the file size
        /// </summary>
        /// <param name="nSPN'>Given SPN</param>
        /// <returns>SPN to be adjusted</returns>
        private uint AdjustPacket(uint nSPN)
        {
            // Adjust upward
            ulong nOffset = (ulong)nSPN * 192;
            uint nSize = (uint)(nOffset/2048);
            if ( nOffset%2048!=0 )
            {
                nSize ++;
            }
            // Rounds the sector count up to a multiple of 96 sectors, which is 96*2048 = 196608
            // bytes = 1024 packets of 192 bytes, so the returned SPN always lies on a 6144-byte
            // boundary. Example: SPN 1000 is 192000 bytes, 94 sectors, rounded to 96 sectors,
            // giving SPN 1024.
            nSize = ((nSize + 96 - 1)/96) * 96;

            // Initial SPN
            nSPN = (uint)(( (ulong)nSize * 2048 )/192);
            return nSPN;
        }

        /// <summary>
        /// Adjust SPN to be multiple of 6144 of the file size
        /// </summary>
        /// <param name="nSPN'>Given SPN</param>
        /// <returns>SPN to be adjusted (anterior scanning)</returns>
        private uint AdjustPacketPrev(uint nSPN)
        {
            // Adjust downward
            long nOffset = (long)nSPN * 192;
            uint nSize = (uint)(nOffset/2048);
            if ( nOffset%2048!=0 )
            {
                nSize ++;
            }

            // Sufficiently close to the previous
            nSize -= 96;
            nSize = ((nSize + 96 - 1)/96) * 96;

            // Initial SPN
            nOffset = (long)nSize * 2048;
            nSPN = (uint)(nOffset/192);
            return nSPN;
        }
    }
}

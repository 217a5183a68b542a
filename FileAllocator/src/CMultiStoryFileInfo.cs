/*
 * Splits one file into nPart extents, either by evenly dividing the file size or by cutting at
 * alignment numbers looked up from evenly spaced ATS positions in the IMF alignment data. Each
 * mode clears and refills m_pExtList, with lengths in bytes and sector counts at 2048 bytes per
 * sector, and returns one of the CALC_EXTENT codes. A RETRY code asks the caller to try again with
 * different extent sizing, and CALC_EXTENT_ERROR usually leaves a message in m_errStr. The
 * alignment data is opened lazily and cached in m_imfAln until CloseAlignmentFile releases it.
 */
using System;
using System.Collections;
using FSCommon;

namespace FileAllocator
{
	class CMultiStoryFileInfo
	{
        #region 定数定義部
        public const int CALC_EXTENT_ERROR = -1;                //計算処理失敗
        public const int CALC_EXTENT_NORMAL = 0;                    //計算成功
        public const int CALC_EXTENT_RETRY_LARGE_EXTENT = 1;        //エラーならリトライ要求（より大きなextentで）
        public const int CALC_EXTENT_RETRY_MIN_EXTENT = 2;          //最小extentで再度リトライ要求
        #endregion

        #region メンバ
		public CAllocationFile m_pFile;             //ベースファイル情報
		/// <summary>
		/// Filled by the CalcExtent methods with CExtent items in file order; their LBN stays as
		/// constructed here.
		/// </summary>
		public ArrayList m_pExtList;                //Extent情報
		public byte m_nLayer;                       //レイヤ数
        public CImfAlignment m_imfAln;              //IMFアラインメント情報
        public string	m_errStr;                   //エラー文字列
        #endregion
 
        #region メソッド定義部
        public CMultiStoryFileInfo(CAllocationFile pFile, byte nLayer)
		{
			m_pFile = pFile;
			m_pExtList = new ArrayList();
			m_nLayer = nLayer;
            m_imfAln = null;
            m_errStr = "";
		}
		/// <summary>
		/// With no extents yet computed, the base file's own first LBN is returned.
		/// </summary>
		public UInt32 GetTopLBN()
		{
			CExtent pExt;
			if (m_pExtList.Count <= 0) {
				return m_pFile.GetTopLBN();
			}
			pExt = (CExtent)m_pExtList[0];
			return(pExt.LBN);
		}
		public UInt32 GetLastLBN()
		{
			CExtent pExt;
			int	cnt = m_pExtList.Count;

			if (cnt <= 0) {
				return m_pFile.GetLastLBN();
			}
			pExt = (CExtent)m_pExtList[cnt - 1];
			// Last sector of the final extent: an extent at LBN 100 with 8 sectors ends at 107.
			return(pExt.LBN + pExt.ExtentSector - 1);
		}
        public int CalcExtent(int nPart, bool fileSizeMode)
        {
            int ret=0;                  //計算結果
            if (fileSizeMode)
            {
                ret = CalcExtent_FileSizeMode(nPart);
            }
            else
            {
                ret = CalcExtent_ATSMode(nPart);
            }
            return ret;
        }
        /// <summary>
        /// Each extent except the last ends at the alignment number found for an ATS step boundary,
        /// and the last ends at the final 6144-byte unit of the file size. Example: with ten units
        /// and a boundary at number 4, the extents cover units 0 to 4 and 5 to 9, 30720 bytes and
        /// 15 sectors each.
        /// </summary>
        public int CalcExtent_ATSMode(int nPart)
		{
            m_pExtList.Clear();
            if (!OpenAlignmentFile())
            {
                return(CALC_EXTENT_ERROR);
            }
            UInt64 fATS = m_imfAln.GetFirstATS();
            UInt64 lATS = m_imfAln.GetLastATS();

            UInt64 slen = lATS - fATS;

            // The ATS lookups report failure through ErrorString rather than a return value, so it
            // is checked after each call.
            m_errStr = m_imfAln.ErrorString;
            if (m_errStr.Length > 0)
            {
                return(CALC_EXTENT_ERROR);
            }

            CExtent	pExtent=null;							//作業用Extent
			long	alLen = 0;								//Extent長(バイト数)
			long	calc_fLen=0;							//ファイル長総計

            long fSumLN = m_pFile.FileSize / 6144L;                        //スタートアラインメント

            long et_val_al;
            long wk_al=0;
            UInt64 wstep_len = slen / (ulong)nPart;
            UInt64 pos = wstep_len;

            pos = fATS + pos;
            // A step of zero, when the ATS span is shorter than nPart, leaves pos at fATS, so the
            // caller is asked to retry with the minimum extent.
            if (pos <= fATS)
            {
                return (CALC_EXTENT_RETRY_MIN_EXTENT);
            }
            for (int i = 0; i < nPart; i++)
            {
                if (i < nPart - 1)
                {
                    et_val_al = m_imfAln.GetAlignNoByATS(pos);
                }
                else
                {
                    et_val_al = fSumLN - 1;
                }
                 m_errStr = m_imfAln.ErrorString;
                if (m_errStr.Length > 0)
                {
                    return(CALC_EXTENT_ERROR);
                }
                pExtent = new CExtent(m_nLayer, 0, 0, 0);
                alLen = (et_val_al - wk_al + 1) * 6144L;
                // calc_fLen is accumulated but not read later in this method.
                calc_fLen = calc_fLen + alLen;
                // Any extent over this size stops the calculation and asks for a retry with a
                // larger extent.
                if (alLen > 1073676288L)
                {
                    return (CALC_EXTENT_RETRY_LARGE_EXTENT);
                }
                pExtent.ExtentLength = (uint)alLen;
                pExtent.ExtentSector = (uint)(pExtent.ExtentLength / 2048);
                m_pExtList.Add(pExtent);
                // The next extent starts one unit after this one's end, so extents are contiguous
                // in alignment numbers.
                wk_al = et_val_al + 1;
                pos = pos + wstep_len;
                // Clamped so that boundary lookups never go past the last ATS.
                if (pos > lATS)
                {
                    pos = lATS;
                }
            }
			return(CALC_EXTENT_NORMAL);
		}

        /// <summary>
        /// Every extent but the last gets an equal length that is a multiple of 6144, and the last
        /// takes the remainder.
        /// </summary>
        public int CalcExtent_FileSizeMode(int nPart)
	    {
		    CExtent	pExtent=null;							//作業用Extent
		    long	partLen;								//Extent一つ当たりの長さ
			long	calcLen;								//Extent1つ当たりの計算結果
			long	calcLen2;								//Extent合計
			long	calcErr;								//計算誤差
			UInt32	extSector;								//セクタ長

		    m_pExtList.Clear();

		    partLen = m_pFile.FileSize / nPart;
            if (partLen < 6144L)
            {
                m_errStr = String.Format("Interleave processing failed. Because extent size reached minimum extent size, Interleave cannot be done any further. {0}", m_pFile.FileName);
                return (CALC_EXTENT_ERROR);
            }
            // Rounds partLen down to a multiple of 6144; an exact multiple is left unchanged.
            // Example: FileSize 20000 and nPart 3 give 6666, which becomes 6144.
            if ((partLen % 6144L) != 0)
            {
                partLen = ((partLen + 6144L - 1) / 6144L) * 6144L;
                partLen -= 6144L;
                if (partLen < 0)
                {
                    partLen = 0;
                }
            }

            if (partLen > 1073676288L)
            {
                return (CALC_EXTENT_RETRY_LARGE_EXTENT);
            }
            // Continuing the example, 3 × 6144 = 18432 falls short by 1568, so the last extent is
            // 7712 bytes.
            calcLen2 = partLen * nPart;
		     if(calcLen2 > m_pFile.FileSize) {
		        calcErr = calcLen2 - m_pFile.FileSize;
		        calcLen = partLen - calcErr;
		    } else {
		        calcErr = m_pFile.FileSize - calcLen2;
		        calcLen = partLen + calcErr;
		    }
            // The last extent can exceed the cap even when partLen does not, because it absorbs
            // the remainder.
            if (calcLen > 1073676288L)
            {
                return (CALC_EXTENT_RETRY_LARGE_EXTENT);                 
            }

		    for (int i = 0; i < nPart; i++) {
		        if( i < (nPart - 1) ) {
		            calcLen2 = partLen;
		        } else {
		            calcLen2 = calcLen;
		        }
		        // Sector counts round up. The last extent's unaligned tail bytes occupy a final
		        // partial sector, which is counted in ExtentSector.
		        extSector = (uint)((calcLen2 + 2047) / 2048);
		        pExtent = new CExtent(m_nLayer, 0, 0, 0);
		        pExtent.ExtentLength  = (uint)calcLen2;
		        pExtent.ExtentSector = extSector;
		        m_pExtList.Add(pExtent);
		    }
			return(CALC_EXTENT_NORMAL);
		}
        /// <summary>
        /// With continuous false, returns only the last extent's byte length, or 0 when the list is
        /// empty. Otherwise it walks backwards and adds lengths while each earlier extent ends
        /// exactly at the later one's LBN. For example, extents at LBN 0 with 10 sectors, LBN 20
        /// with 5 sectors and LBN 25 give the last two lengths.
        /// </summary>
        public long GetLastExtentSize(bool continuous)
        {
            long aSize = 0;
            CExtent pExt = null;
            CExtent endExt = null;
            int cnt = m_pExtList.Count;

            if (!continuous)
            {
                if (cnt > 0)
                {
                    pExt = (CExtent)m_pExtList[cnt - 1];
                }
                if (pExt != null)
                {
                    aSize = pExt.ExtentLength;
                }
                return(aSize);
            }

            for (int i = cnt - 1; i >= 0; i--)
            {
                pExt = (CExtent)m_pExtList[i];
                if (endExt != null)
                {
                    if (pExt.LBN + pExt.ExtentSector != endExt.LBN)
                    {
                        break;
                    }
                }
                endExt = pExt;
                aSize = aSize + pExt.ExtentLength;
            }
            return(aSize);
        }
        /// <summary>
        /// The reader is reused once opened, so repeated ATS-mode calculations share one open
        /// alignment source.
        /// </summary>
        public bool OpenAlignmentFile()
        {
            if (m_imfAln != null)
            {
                return(true);
            }
            m_imfAln = new CImfAlignment();
            bool ret = m_imfAln.Open(m_pFile.ImfFolder);
            if (!ret)
            {
                m_errStr = m_imfAln.ErrorString;
            }
            return ret;
        }
        /// <summary>
        /// Clearing m_imfAln lets the next OpenAlignmentFile call create a new reader.
        /// </summary>
        public void CloseAlignmentFile()
        {
            if (m_imfAln != null)
            {
                m_imfAln.Close();
                m_imfAln = null;
            }
        }
        #endregion	
	}
}
